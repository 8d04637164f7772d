/*
 * Runs the Excel appendix writer end to end against a temporary company folder. Record, Cells and
 * Body build a record database and body XML, and the constructor writes the header file and copies
 * the PhuLucExcel.xml template beside them. CreateExcelFile is then run, either directly through
 * Create or through TVANClientXmlDBUtility.CreateFileXlsx. The resulting .xlsx is reopened with
 * the Open XML SDK, and Text and Merged check cell texts and merged ranges. The last test drives
 * clsExcelInterop on a blank workbook and checks the formats through Excel itself.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using CreateExcel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace ObleRo.Tests
{
    // L4: clsCreateExcel.CreateExcelFile makes the Excel appendix of a record of ManageDatabase.xml
    // from its body XML (Envelope/Body/Section/Cells/Cell), as 001's CreateFileXlsx calls it.
    // L5: BrileRa.clsExcelInterop fills, formats, merges and saves a workbook through Excel (stand-in).
    public class CreateExcelTests : IDisposable
    {
        /// <summary>
        /// MST is both the company folder under Data and the sKey_MADN passed to the writer, so
        /// every path built below must agree with it.
        /// </summary>
        const string MST = "0100231226";
        /// <summary>
        /// A new GUID-named folder for each test instance keeps tests from seeing one another's
        /// files; Dispose deletes it whole.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "oblero-excel-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built by concatenation with backslashes, in the same form as the xmlPath values the
        /// records store, rather than with Path.Combine.
        /// </summary>
        string Db { get { return dir + @"\Data\" + MST + @"\ManageDatabase.xml"; } }

        public CreateExcelTests()
        {
            // The xml subfolder must exist before Body writes into it, since File.WriteAllText
            // does not create folders.
            Directory.CreateDirectory(Path.Combine(dir, "Data", MST, "xml"));
            Directory.CreateDirectory(Path.Combine(dir, "HtmFile"));
            // The template comes from the test output folder and is copied under dir, which is the
            // StartupPath the writer is given.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HtmFile", "PhuLucExcel.xml"), Path.Combine(dir, "HtmFile", "PhuLucExcel.xml"));
            File.WriteAllText(Path.Combine(dir, "Data", MST, "Header_01.xml"), "<HeaderDN><TenDN>Công ty Thử Nghiệm</TenDN></HeaderDN>");
            // Records 1 to 3 point at body XML files that each test writes later with Body; record
            // 4 has an empty xmlPath and only a filePath, which the second test expects back
            // unchanged.
            File.WriteAllText(Path.Combine(dir, "Data", MST, "ManageDatabase.xml"), "<Envelope><Database><Years>" +
                Record("1", "Bảng kê hóa đơn, chứng từ hàng hóa, dịch vụ bán ra (PL01-1/GTGT)", @"\Data\" + MST + @"\xml\PL01_1_GTGT_122014_Import.xml", "") +
                Record("2", "Bảng kê thu nhập chịu thuế (05B/BK-TNCN)", @"\Data\" + MST + @"\xml\05B_BK_TNCN_2014_Import.xml", "") +
                Record("3", "Bảng kê hàng hóa mua vào chịu thuế TTĐB (01-1/TTĐB)", @"\Data\" + MST + @"\xml\01_1_TTDB_122014_Import.xml", "") +
                Record("4", "Phụ lục nhận từ TVAN", "", @"\Data\" + MST + @"\TVAN\pl.xlsx") +
                "</Years></Database></Envelope>");
        }

        public void Dispose() { Directory.Delete(dir, true); }

        static string Record(string id, string name, string xmlPath, string filePath)
        {
            // Every record shares type 842, period 12, year 2014 and fileType 1, and only id, name
            // and the two paths vary; the ngayKeKhai and userCreate values are the ones expected
            // in the PL01-1 footer (H33, H41).
            return "<File><id>" + id + "</id><type>842</type><name>" + name + "</name><period>12</period><year>2014</year><xmlPath>" + xmlPath +
                "</xmlPath><filePath>" + filePath + "</filePath><fileType>1</fileType><ngayKeKhai>20/01/2015</ngayKeKhai><userCreate>Nguyễn Văn An</userCreate></File>";
        }

        static string Cells(params string[] values)
        {
            // Each value becomes a Cell whose CellID is c_ plus its position, so Cells("a", "b")
            // gives c_0 and c_1. A null value drops the Value attribute, while "" keeps Value="".
            // Values are not XML-escaped, so they must hold no quotes or angle brackets.
            return "<Cells>" + string.Concat(values.Select((v, i) => v == null ? "<Cell CellID=\"c_" + i + "\"/>" : "<Cell CellID=\"c_" + i + "\" Value=\"" + v + "\"/>")) + "</Cells>";
        }

        // header: the Header the import puts before the Body (its ngayKy, nguoiKy go to the footer).
        void Body(string file, string header, params string[] sections)
        {
            // Each section string is wrapped in its own Section element, in order; one section may
            // hold several Cells groups, as the first test's first section holds a data row and
            // then its totals. UTF-8 keeps the Vietnamese text intact.
            File.WriteAllText(Path.Combine(dir, "Data", MST, "xml", file),
                "<Envelope>" + header + "<Body>" + string.Concat(sections.Select(s => "<Section>" + s + "</Section>")) + "</Body></Envelope>", Encoding.UTF8);
        }

        static string Text(SpreadsheetDocument doc, string reference)
        {
            // Only the first worksheet is searched, by A1 reference; null comes back when the cell
            // is absent or has no value.
            Cell c = doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Cell>().FirstOrDefault(x => x.CellReference == reference);
            if (c == null || c.CellValue == null) return null;
            // A shared-string cell stores an index into the shared string table, so the text is
            // looked up at that index; other cells carry their text in CellValue.
            if (c.DataType != null && c.DataType.Value == CellValues.SharedString)
                return doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(c.CellValue.Text)).InnerText;
            return c.CellValue.Text;
        }

        static bool Merged(SpreadsheetDocument doc, string range)
        {
            // The MergeCell reference is compared as exact text, so a range must be given as Excel
            // writes it, for example "B31:L31".
            return doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<MergeCell>().Any(m => m.Reference == range);
        }

        string Create(string id, out string mess)
        {
            string filePath = "";
            // The writer returns a message that is empty on success and reports the relative
            // output path through ref; filePath stays "" when nothing is written, which the
            // failure cases check.
            mess = new clsCreateExcel { sPathDatabase = Db, StartupPath = dir, sKey_MADN = MST }.CreateExcelFile(id, ref filePath);
            return filePath;
        }

        [Fact]
        public void CreateFileXlsx_WritesTwoAppendixTypesWithTheirRowsAndFooter()
        {
            // The PL01-1 body holds six sections. The first has one invoice row followed by its
            // totals group, the next four hold only zero totals, and the last holds the grand
            // totals. The row's "1500000.4" is expected back as "1500000" in J19, so the amount is
            // rounded to a whole number.
            Body("PL01_1_GTGT_122014_Import.xml", "",
                Cells("", "01GTKT3/001", "AA/14P", "0000123", "15/12/2014", "Công ty Bình An", "0101234567", "Xi măng", "1500000.4", "150000", "") + Cells("1500000", "150000"),
                Cells("0", "0"), Cells("0", "0"), Cells("0", "0"), Cells("0", "0"),
                Cells("0", "1500000", "150000"));
            // The Header's FieldName and FieldValue are parallel pipe-separated lists; ngayKy and
            // nguoiKy are expected in the 05B footer at H25 and H33.
            Body("05B_BK_TNCN_2014_Import.xml", "<Header><FieldName>mst|kyKKhai|namKKhai|ngayKy|nguoiKy</FieldName><FieldValue>" + MST + "|12|2014|2015-02-10|Lê Văn Cường</FieldValue></Header>",
                Cells("1", "Trần Thị Bình", "8012345678", "012345678", "0", "24000000", "0", "2400000", "0") + Cells("24000000", "0", "2400000", "0"));

            string filePath = "";
            Assert.True(TVANClientXmlDBUtility.CreateFileXlsx(Db, dir, MST, "1", ref filePath));
            // The output keeps the body file's folder and name, with .xml replaced by .xlsx.
            Assert.Equal(@"\Data\" + MST + @"\xml\PL01_1_GTGT_122014_Import.xlsx", filePath);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(Path.Combine(dir, "Data", MST, "xml", "PL01_1_GTGT_122014_Import.xlsx"), false))
            {
                // The expected layout puts the first section's title at row 18, its single row at
                // 19 and its totals at 20, the grand total at row 30, the commitment text at 31
                // and the signature block from row 33.
                Assert.Equal("[03] Mã số thuế: " + MST, Text(doc, "B10"));
                Assert.StartsWith("1. Hàng hóa, dịch vụ không chịu thuế", Text(doc, "B18"));
                Assert.Equal("1", Text(doc, "B19"));
                Assert.Equal("01GTKT3/001", Text(doc, "C19"));
                Assert.Equal("1500000", Text(doc, "J19"));
                Assert.Equal("Tổng", Text(doc, "B20"));
                Assert.Equal("150000", Text(doc, "K20"));
                Assert.StartsWith("Tổng số thuế GTGT", Text(doc, "B30"));
                Assert.Equal("150000", Text(doc, "J30"));
                Assert.StartsWith("Tôi cam đoan", Text(doc, "B31"));
                Assert.True(Merged(doc, "B31:L31"));
                // The day and month are taken from the record's ngayKeKhai and kept two-digit.
                Assert.Equal("......., ngày 20 tháng 01 năm 2015", Text(doc, "H33"));
                Assert.Equal("NGƯỜI NỘP THUẾ hoặc", Text(doc, "H34"));
                Assert.Equal("Nguyễn Văn An", Text(doc, "H41"));
                Assert.Equal("Ghi chú", Text(doc, "B48"));
            }

            filePath = "";
            Assert.True(TVANClientXmlDBUtility.CreateFileXlsx(Db, dir, MST, "2", ref filePath));
            // The relative path uses backslashes and is turned into forward slashes before being
            // appended to dir, so it opens where a backslash is not a path separator.
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(dir + filePath.Replace('\\', '/'), false))
            {
                Assert.Equal("1", Text(doc, "B22"));
                Assert.Equal("X", Text(doc, "C22"));
                Assert.Equal("Trần Thị Bình", Text(doc, "D22"));
                Assert.Equal("", Text(doc, "G22"));
                Assert.Equal("24000000", Text(doc, "H22"));
                Assert.Equal("Tổng cộng", Text(doc, "B23"));
                Assert.True(Merged(doc, "B23:G23"));
                Assert.Equal("2400000", Text(doc, "J23"));
                Assert.Equal("NGƯỜI NỘP THUẾ hoặc", Text(doc, "H26"));
                Assert.True(Merged(doc, "H26:K26"));
                Assert.Equal("......., ngày 10 tháng 02 năm 2015", Text(doc, "H25"));
                Assert.Equal("Lê Văn Cường", Text(doc, "H33"));
            }
        }

        [Fact]
        public void CreateExcelFile_ReportsMissingRecordsAndFailedSheetsAndKeepsAPlainRecordsFile()
        {
            string mess;
            Assert.Equal("", Create("9", out mess));
            // Id 9 is in no record of ManageDatabase.xml, so a message is returned and no path.
            Assert.Contains("Không tìm thấy tờ khai", mess);

            // Record 2 exists, but its body XML has not been written yet.
            Assert.Equal("", Create("2", out mess));
            Assert.Contains("Không tìm thấy tệp dữ liệu", mess);

            // A Cell without Value stops the writer: its own catch must not turn into success.
            Body("05B_BK_TNCN_2014_Import.xml", "", Cells("1", null, "8012345678") + Cells("0", "0", "0", "0"));
            Assert.Equal("", Create("2", out mess));
            Assert.StartsWith("Lỗi tạo phụ lục 05B/BK-TNCN", mess);
            // A failed sheet must leave no partial .xlsx behind.
            Assert.False(File.Exists(Path.Combine(dir, "Data", MST, "xml", "05B_BK_TNCN_2014_Import.xlsx")));

            // Record 4 has no xmlPath, so its stored filePath is returned as it is, with an empty
            // message.
            Assert.Equal(@"\Data\" + MST + @"\TVAN\pl.xlsx", Create("4", out mess));
            Assert.Equal("", mess);
        }

        [Fact]
        public void CreateExcelFile_WritesNumbersInvariantUnderACommaCulture()
        {
            // The body writes decimals with a comma, and the writer then runs under de-DE, whose
            // decimal separator is also a comma.
            Body("01_1_TTDB_122014_Import.xml", "",
                Cells("AA/14P", "0000456", "10/12/2014", "Công ty Bia", "0101234567", "Bia lon", "100", "12,5", "3,25", "1250000,6"),
                Cells("100", "12,5", "3,25", "1250000,6"));
            // The culture is restored in finally so that later code on this thread is unaffected
            // even when the writer throws.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            string mess, filePath;
            try { filePath = Create("3", out mess); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
            Assert.Equal("", mess);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(dir + filePath.Replace('\\', '/'), false))
            {
                // Output must use a dot whatever the culture: "12,5" becomes 12.5 in J, and
                // "1250000,6" becomes 1250001 in L. So the L amount is rounded while J and K keep
                // their decimals.
                Assert.Equal("12.5", Text(doc, "J17"));
                Assert.Equal("1250001", Text(doc, "L17"));
                // With one data row at row 17, the totals row follows at row 18.
                Assert.Equal("TỔNG CỘNG", Text(doc, "H18"));
                Assert.Equal("3.25", Text(doc, "K18"));
            }
        }

        [Fact]
        public void CreateExcelFile_01_1_TTDB_KeepsABlankAmountAsTextAndPutsALoneTotalsRowUnderTheHeader()
        {
            string mess, filePath;
            Body("01_1_TTDB_122014_Import.xml", "",
                Cells("AA/14P", "0000456", "10/12/2014", "Công ty Bia", "0101234567", "Bia lon", "100", "", "3,25", "1250000,6"),
                Cells("100", "", "3,25", "1250000,6"));
            // The value at index 7 is "" instead of a number; J17 is expected to be empty text
            // rather than 0 or a parse failure.
            filePath = Create("3", out mess);
            Assert.Equal("", mess);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(dir + filePath.Replace('\\', '/'), false))
                Assert.Equal("", Text(doc, "J17"));

            // Only the totals section: its row is the first table row, the header stays.
            Body("01_1_TTDB_122014_Import.xml", "", Cells("100", "12,5", "3,25", "1250000,6"));
            filePath = Create("3", out mess);
            Assert.Equal("", mess);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(dir + filePath.Replace('\\', '/'), false))
            {
                Assert.Equal("TỔNG CỘNG", Text(doc, "H17"));
                Assert.Equal("3.25", Text(doc, "K17"));
                Assert.StartsWith("BẢNG KÊ HÀNG HOÁ MUA VÀO", Text(doc, "B4"));
            }
        }

        [Fact]
        public void ExcelInterop_WritesFormatsMergesAndSavesTheWorkbook()
        {
            // A minimal one-sheet workbook is built with the Open XML SDK, giving
            // ExcelOpenSpreadsheets an existing file to open.
            string path = Path.Combine(dir, "book.xlsx");
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                wb.Workbook = new Workbook();
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData());
                wb.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Sheet1" });
            }
            // The culture is captured so that the test can check clsExcelInterop leaves the thread
            // culture as it found it.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            BrileRa.clsExcelInterop x = new BrileRa.clsExcelInterop();
            x.ExcelOpenSpreadsheets(path);
            Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)x.workBook.Worksheets[1];
            // The expected results are that B2 is bold with text format "@", and that C2 gets
            // "#,##0", is right-aligned and still stores 1234567.8 unrounded.
            x.AddValueToCell(sheet, "Tổng", "B", "2", 2);
            x.AddValueToCell(sheet, "1234567.8", "C", "2", 3);
            // The style applied to B4:D5 is expected to give continuous borders, checked on D5.
            // MergeCells then joins B4:D4, whose content is expected to be centred.
            x.SetStyle1(sheet, "B", "4", "D", "5", 5);
            x.MergeCells(sheet, "", "4", "B", "D");
            x.SetStyle(sheet, "B", 8);
            Microsoft.Office.Interop.Excel.Workbook book = x.workBook;
            x.SaveAndClose();
            x.Quit();

            Assert.Equal(old, Thread.CurrentThread.CurrentCulture);
            Assert.Equal(true, sheet.get_Range("B2", "B2").Font.Bold);
            Assert.Equal("@", sheet.get_Range("B2", "B2").NumberFormat);
            Assert.Equal("#,##0", sheet.get_Range("C2", "C2").NumberFormat);
            Assert.Equal(Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight, sheet.get_Range("C2", "C2").HorizontalAlignment);
            Assert.Equal(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, sheet.get_Range("D5", "D5").Borders.LineStyle);
            Assert.Equal(Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter, sheet.get_Range("C4", "C4").HorizontalAlignment);
            // Reopening the file with the SDK shows that the values and the merge reached the file
            // on disk, not only Excel's copy in memory.
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, false))
            {
                Assert.Equal("Tổng", doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Cell>().First(c => c.CellReference == "B2").InnerText);
                Assert.Equal("1234567.8", doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Cell>().First(c => c.CellReference == "C2").InnerText);
                Assert.True(Merged(doc, "B4:D4"));
            }
        }
    }
}
