/*
 * Builds the Excel purchases appendix for one declaration record and checks it. It writes a body
 * XML of two cell sections and a register, ManageDatabase_Excel.xml, whose single record points at
 * that XML. It then has clsCreateExcel make the workbook for record id 1, and also for an id the
 * register lacks. On success the workbook path is kept in FilePath, which ExcelInterop.Run needs
 * and which Program runs after this job. The workbook is then opened read-only with the Open XML
 * SDK and its rows 17 to 24 are printed.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace LibraryExample
{
    /// <summary>
    /// L4: the Excel appendix PL01-2/GTGT (purchases) of a record, made by clsCreateExcel from the
    /// record's body XML as the import writes it; the record sits in its own ManageDatabase file
    /// beside the company's Header_01.xml.
    /// </summary>
    static class ExcelAppendix
    {
        /// <summary>
        /// Stays null unless CreateExcelFile returned an empty message; ExcelInterop.Run returns
        /// false at once while it is null.
        /// </summary>
        public static string FilePath;

        public static bool Run(string startupPath)
        {
            string folder = Path.Combine(startupPath, "Data", Program.MST);
            Directory.CreateDirectory(Path.Combine(folder, "xml"));
            // Kept with backslashes and a leading one because it goes into the register's xmlPath
            // as a path under startupPath; only the write below swaps the separators.
            string xmlPath = @"\Data\" + Program.MST + @"\xml\PL01_2_GTGT_052013_Import.xml";
            File.WriteAllText(startupPath + xmlPath.Replace('\\', Path.DirectorySeparatorChar),
                "<Envelope><Body>" +
                "<Section><Cells>" + Cells("", "01GTKT3/001", "AB/13P", "0000789", "12/05/2013", "Công ty Vật tư Hà Nội", "0100109106", "Thép cuộn", "20000000", "10", "2000000", "") + "</Cells>" +
                "<Cells>" + Cells("20000000", "2000000") + "</Cells></Section>" +
                "<Section><Cells>" + Cells("20000000", "2000000") + "</Cells></Section>" +
                "</Body></Envelope>");
            string db = Path.Combine(folder, "ManageDatabase_Excel.xml");
            File.WriteAllText(db, "<Envelope><Database><totalFile>1</totalFile><Years><File><id>1</id><type>842</type>" +
                "<name>Bảng kê hóa đơn, chứng từ hàng hóa, dịch vụ mua vào (PL01-2/GTGT)</name><period>05</period><year>2013</year>" +
                "<xmlPath>" + xmlPath + "</xmlPath><filePath></filePath><fileType>1</fileType><ngayKeKhai>20/06/2013</ngayKeKhai>" +
                "<userCreate>Nguyễn Văn An</userCreate></File></Years></Database></Envelope>");

            CreateExcel.clsCreateExcel oCreateExcel = new CreateExcel.clsCreateExcel();
            oCreateExcel.sPathDatabase = db;
            oCreateExcel.StartupPath = startupPath;
            oCreateExcel.sKey_MADN = Program.MST;
            string filePath = "";
            // An empty message is taken as success, and filePath comes back relative, to be
            // appended straight to startupPath.
            string mess = oCreateExcel.CreateExcelFile("1", ref filePath);
            Console.WriteLine("   CreateExcelFile: '" + mess + "', file " + filePath);
            string missing = "";
            // Id 7 is not in the register, so its message is only printed; a separate variable
            // keeps filePath from being overwritten.
            Console.WriteLine("   a record that is not there: " + oCreateExcel.CreateExcelFile("7", ref missing));
            if (mess != "") return false;

            FilePath = startupPath + filePath.Replace('\\', Path.DirectorySeparatorChar);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(FilePath, false))
            {
                SharedStringTable sst = doc.WorkbookPart.SharedStringTablePart.SharedStringTable;
                // Shared-string cells hold an index into the string table, so their text is looked
                // up; other cells print their stored text.
                foreach (Row row in doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Row>().Where(r => r.RowIndex >= 17 && r.RowIndex <= 24))
                    Console.WriteLine("   row " + row.RowIndex + ": " + string.Join(" | ", row.Elements<Cell>().Where(c => c.CellValue != null).Select(c =>
                        c.CellReference + "=" + (c.DataType != null && c.DataType.Value == CellValues.SharedString ? sst.ElementAt(int.Parse(c.CellValue.Text)).InnerText : c.CellValue.Text))));
            }
            return true;
        }

        static string Cells(params string[] values)
        {
            return string.Concat(values.Select((v, i) => "<Cell CellID=\"c_" + i + "\" Value=\"" + v + "\"/>"));
        }
    }
}
