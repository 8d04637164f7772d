using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace LibraryExample
{
    /// <summary>
    /// L5: the workbook L4 made, filled, formatted, merged and saved through BrileRa.clsExcelInterop
    /// (Excel is the stand-in of stubs/ExcelInterop), then signed with AddDigitalSignature when
    /// the user's certificate store holds a certificate with its key.
    /// </summary>
    static class ExcelInterop
    {
        public static bool Run(string startupPath)
        {
            if (ExcelAppendix.FilePath == null) return false;
            BrileRa.clsExcelInterop oExcel = new BrileRa.clsExcelInterop();
            oExcel.ExcelOpenSpreadsheets(ExcelAppendix.FilePath);
            Excel.Worksheet sheet = (Excel.Worksheet)oExcel.workBook.Worksheets[1];
            oExcel.AddValueToCell(sheet, "Đã đối chiếu", "L", "19", 2);
            oExcel.AddValueToCell(sheet, "20000000", "J", "25", 3);
            oExcel.SetStyle1(sheet, "B", "25", "I", "25", 5);
            oExcel.MergeCells(sheet, "", "25", "B", "I");
            Excel.Range cell = sheet.get_Range("J25", "J25");
            Console.WriteLine("   J25 = " + cell.Value2 + ", format " + cell.NumberFormat + ", L19 bold " + sheet.get_Range("L19", "L19").Font.Bold);
            oExcel.SaveAndClose();
            oExcel.Quit();
            Console.WriteLine("   saved " + ExcelAppendix.FilePath);
            Console.WriteLine("   AddDigitalSignature: " + BrileRa.clsExcelInterop.AddDigitalSignature(ExcelAppendix.FilePath));
            return "20000000".Equals(cell.Value2) && "#,##0".Equals(cell.NumberFormat);
        }
    }
}
