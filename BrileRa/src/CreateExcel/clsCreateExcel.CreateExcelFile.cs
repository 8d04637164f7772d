/*
 * Builds the appendix Excel workbook for one declaration record. CreateExcelFile finds the record
 * in the database XML and picks a template from PhuLucExcel.xml whose code appears in the record's
 * names. It then writes the template's header cells and hands the sheet to the body writer chosen
 * by that code. The body writers report errors through strError, and the footer reads sLastColumn,
 * sNgayKy and sNguoiKy, so CreateExcelFile must set all four before any writer runs.
 * InsertCellInWorksheet and MergerCells keep rows, cells and merged ranges in column order, and
 * the style indices refer to the order of CreateStylesheet's CellFormats.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace CreateExcel
{
    public partial class clsCreateExcel
    {
        public bool KhaiThu;
        /// <summary>
        /// Path of the database XML; Header_01.xml is read from the same folder.
        /// </summary>
        public string sPathDatabase;
        /// <summary>
        /// Joined directly to the stored relative paths with no separator added, so those paths
        /// carry their own leading separator, as ExcelTemplateFile does.
        /// </summary>
        public string StartupPath;
        /// <summary>
        /// Replaces the {MST} placeholder in the header.
        /// </summary>
        public string sKey_MADN;

        // Chỉ số kiểu ô trong Stylesheet do CreateStylesheet tạo (thứ tự CellFormat)
        public static uint sKeyCellFormat_Boder = 1;
        /// <summary>
        /// Public and not readonly, so any change must keep each value equal to its position in
        /// CreateStylesheet's CellFormats.
        /// </summary>
        public static uint sKeyCellFormat_Boder_Bold = 2;
        public static uint sKeyCellFormat_Boder_Normal_Center = 3;
        public static uint sKeyCellFormat_Left = 4;
        /// <summary>
        /// Formats 5 and 6 use the built-in number formats 3 and 4, thousands separators with zero
        /// or two decimals.
        /// </summary>
        public static uint sKeyCellFormat_Number = 5;
        public static uint sKeyCellFormat_NumberDouble = 6;
        public static uint sKeyCellFormat_Title = 7;
        public static uint sKeyCellFormat_Center = 8;
        public static uint sKeyCellFormat_Bold_Center = 9;

        /// <summary>Mẫu đầu trang các phụ lục, trong HtmFile của thư mục chương trình.</summary>
        public const string ExcelTemplateFile = "\\HtmFile\\PhuLucExcel.xml";

        // Lỗi của hàm ghi phụ lục (các hàm ghi tự bắt lỗi), cột cuối của bảng và thông tin chân trang
        private string strError = "";
        /// <summary>
        /// Overwritten on each call from the template's cotCuoi attribute; the footer merges its
        /// right-hand block from column H up to this column.
        /// </summary>
        private string sLastColumn = "L";
        /// <summary>
        /// Set by each CreateExcelFile call before the writers run and read only by AppendFooter.
        /// </summary>
        private string sNgayKy = "";
        private string sNguoiKy = "";

        /// <summary>
        /// Tạo tệp Excel phụ lục của tờ khai id theo dữ liệu thân (xmlPath) của bản ghi. filePath nhận
        /// đường dẫn tệp (tính từ StartupPath, như bản ghi lưu); tờ khai không có dữ liệu phụ lục để
        /// tạo thì giữ tệp của chính nó. Trả về "" hoặc thông báo lỗi.
        /// </summary>
        public string CreateExcelFile(string id, ref string filePath)
        {
            // The writers may change the thread culture, so it is saved here and restored in
            // finally on every exit path.
            CultureInfo oldCI = Thread.CurrentThread.CurrentCulture;
            try
            {
                XmlDocument docDB = new XmlDocument();
                docDB.Load(sPathDatabase);
                // Quotes are stripped so the id cannot close the XPath string literal; an id a'b
                // is looked up as ab.
                XmlNode nodeFile = docDB.SelectSingleNode("/Envelope/Database/Years/File[id='" + id.Replace("'", "") + "']");
                if (nodeFile == null)
                    return "Không tìm thấy tờ khai có mã " + id + " trong dữ liệu.";

                string sXmlPath = GetText(nodeFile, "xmlPath");
                // Name, xmlName and xmlPath are joined so a template code found in any of them
                // selects the template; an empty xmlPath skips the lookup.
                XmlNode nodePhuLuc = sXmlPath.Length == 0 ? null : FindTemplate(GetText(nodeFile, "name") + "|" + GetText(nodeFile, "xmlName") + "|" + sXmlPath);
                if (nodePhuLuc == null)
                {
                    // With no appendix to build, the record's own filePath is returned with
                    // success and no file is written.
                    filePath = GetText(nodeFile, "filePath");
                    return "";
                }
                if (!File.Exists(StartupPath + sXmlPath))
                    return "Không tìm thấy tệp dữ liệu của tờ khai: " + sXmlPath;

                XmlDocument oXml = new XmlDocument();
                oXml.Load(StartupPath + sXmlPath);

                // The record's stored path is reused only when fileType is 1 and it ends in .xlsx.
                // Otherwise the data path gets the extension, so \Data\x.xml becomes \Data\x.xlsx.
                string sFile = GetText(nodeFile, "fileType") == "1" ? GetText(nodeFile, "filePath") : "";
                if (!sFile.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                    sFile = Path.ChangeExtension(sXmlPath, ".xlsx");
                // Creates the target's folder, which is the text before the last slash or
                // backslash of the full path.
                Directory.CreateDirectory((StartupPath + sFile).Substring(0, (StartupPath + sFile).LastIndexOfAny(new[] { '\\', '/' })));

                // A template without cotCuoi throws here, and the catch turns that into the
                // returned message.
                sLastColumn = nodePhuLuc.Attributes["cotCuoi"].Value;
                // Ngày ký, người ký: từ Header của dữ liệu (như phần nhập ghi), không có thì từ bản ghi
                sNgayKy = GetHeaderValue(oXml, "ngayKy", GetText(nodeFile, "ngayKeKhai"));
                sNguoiKy = GetHeaderValue(oXml, "nguoiKy", GetText(nodeFile, "userCreate"));
                // Cleared before the writers run, because a leftover error from an earlier call
                // would delete this file.
                strError = "";
                // Số trong ô số được ghi dạng bất biến (dấu chấm thập phân) với mọi thiết lập vùng của máy
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Create overwrites any existing file at this path.
                using (SpreadsheetDocument doc = SpreadsheetDocument.Create(StartupPath + sFile, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = doc.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();
                    WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                    stylesPart.Stylesheet = CreateStylesheet();
                    stylesPart.Stylesheet.Save();
                    SharedStringTablePart shareStringPart = workbookPart.AddNewPart<SharedStringTablePart>();
                    shareStringPart.SharedStringTable = new SharedStringTable();

                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    Columns columns = new Columns();
                    // The template's doRong attribute holds semicolon-separated widths in sheet
                    // order, so "5;30;12" sets columns A, B and C to 5, 30 and 12.
                    string[] arrWidth = nodePhuLuc.Attributes["doRong"].Value.Split(';');
                    for (int i = 0; i < arrWidth.Length; i++)
                        columns.Append(new Column { Min = (uint)(i + 1), Max = (uint)(i + 1), Width = double.Parse(arrWidth[i], CultureInfo.InvariantCulture), CustomWidth = true });
                    worksheetPart.Worksheet = new Worksheet(columns, new SheetData());
                    workbookPart.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "PhuLuc" });

                    // The header is written first so the body writers add their rows after it.
                    AppendHeader(nodePhuLuc, nodeFile, shareStringPart, worksheetPart);
                    // A code with no case here yields a workbook that holds only the header.
                    switch (nodePhuLuc.Attributes["ma"].Value)
                    {
                        case "PL01-1/GTGT":
                            CreateExcelPhuLuc01GTGT(oXml, worksheetPart, shareStringPart);
                            break;
                        case "PL01-2/GTGT":
                            CreateExcelPhuLuc02GTGT2(oXml, worksheetPart, shareStringPart);
                            break;
                        case "05A/BK-TNCN":
                            CreateExcelPhuLuc05AKK_TNCN(oXml, worksheetPart, shareStringPart);
                            break;
                        case "05B/BK-TNCN":
                            CreateExcelPhuLuc05BKK_TNCN(oXml, worksheetPart, shareStringPart);
                            break;
                        case "01-1/TTĐB":
                            CreateExcelPhuLuc01_1_TTDB(oXml, worksheetPart, shareStringPart);
                            break;
                        case "01-2/TTĐB":
                            CreateExcelPhuLuc01_2_TTDB(oXml, worksheetPart, shareStringPart);
                            break;
                    }
                    shareStringPart.SharedStringTable.Save();
                    workbookPart.Workbook.Save();
                }
                // On a writer error, the partly written file is deleted, only the first line of
                // the error is returned, and filePath keeps its old value.
                if (strError.Length > 0)
                {
                    File.Delete(StartupPath + sFile);
                    return "Lỗi tạo phụ lục " + nodePhuLuc.Attributes["ma"].Value + ": " + strError.Split(new[] { '\r', '\n' })[0];
                }
                filePath = sFile;
                return "";
            }
            catch (Exception ex)
            {
                // Exceptions are returned as text and filePath is not changed.
                return ex.Message;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCI;
            }
        }

        private static string GetText(XmlNode node, string name)
        {
            // Returns the trimmed text of the named child, or "" when it is missing, so callers
            // never see null.
            XmlNode n = node.SelectSingleNode(name);
            return n == null ? "" : n.InnerText.Trim();
        }

        private static string GetHeaderValue(XmlDocument oXml, string name, string defaultValue)
        {
            // The header stores names and values as parallel pipe-separated lists. With names
            // "a|ngayKy" and values "x|y", ngayKy gives y.
            int i = Array.IndexOf(GetText(oXml.DocumentElement, "Header/FieldName").Split('|'), name);
            string[] arrValue = GetText(oXml.DocumentElement, "Header/FieldValue").Split('|');
            // A missing name, a missing value or a blank value all fall back to defaultValue.
            return i >= 0 && i < arrValue.Length && arrValue[i].Trim().Length > 0 ? arrValue[i].Trim() : defaultValue;
        }

        /// <summary>Mẫu phụ lục có mã (ví dụ "PL01-1/GTGT", hay "PL01_1_GTGT" trong tên tệp) nằm trong text; null khi không có.</summary>
        private XmlNode FindTemplate(string text)
        {
            XmlDocument docTemplate = new XmlDocument();
            // The template file is loaded again on every lookup.
            docTemplate.Load(StartupPath + ExcelTemplateFile);
            foreach (XmlNode node in docTemplate.SelectNodes("PhuLucExcel/PhuLuc"))
            {
                string ma = node.Attributes["ma"].Value;
                // A code also matches in its file-name form: "PL01-1/GTGT" as PL01_1_GTGT and
                // "01-1/TTĐB" as 01_1_TTDB. The first match in document order wins.
                if (text.Contains(ma) || text.Contains(ma.Replace("-", "_").Replace("/", "_").Replace("Đ", "D")))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Đầu trang của phụ lục theo mẫu: mỗi Cell (o = ô hoặc vùng gộp, kieu = kiểu ô) với các chỗ
        /// {TenNNT} {MST} {Ky} {Nam} {TenTK} lấy từ Header_01.xml và bản ghi tờ khai.
        /// </summary>
        private void AppendHeader(XmlNode nodePhuLuc, XmlNode nodeFile, SharedStringTablePart shareStringPart, WorksheetPart worksheetPart)
        {
            string sTenNNT = "";
            // Header_01.xml is taken from the folder of the database file; without it, {TenNNT} is
            // replaced by "".
            string sHeaderPath = sPathDatabase.Substring(0, sPathDatabase.LastIndexOfAny(new[] { '\\', '/' }) + 1) + "Header_01.xml";
            if (File.Exists(sHeaderPath))
            {
                XmlDocument docHeader = new XmlDocument();
                docHeader.Load(sHeaderPath);
                XmlNode n = docHeader.SelectSingleNode("HeaderDN/TenDN");
                if (n != null) sTenNNT = n.InnerText.Trim();
            }
            string sKy = GetText(nodeFile, "period");
            foreach (XmlNode node in nodePhuLuc.SelectNodes("Cell|Dong"))
            {
                string sText = node.InnerText.Replace("{TenNNT}", sTenNNT).Replace("{MST}", sKey_MADN)
                    .Replace("{Ky}", sKy).Replace("{Nam}", GetText(nodeFile, "year")).Replace("{TenTK}", GetText(nodeFile, "name"));
                uint iStyle;
                // An unknown or missing kieu gives the left-aligned style without a border.
                switch (node.Attributes["kieu"] == null ? "" : node.Attributes["kieu"].Value)
                {
                    case "TieuDe": iStyle = sKeyCellFormat_Title; break;
                    case "Giua": iStyle = sKeyCellFormat_Center; break;
                    case "Cot": iStyle = sKeyCellFormat_Boder_Bold; break;
                    case "SoCot": iStyle = sKeyCellFormat_Boder_Normal_Center; break;
                    default: iStyle = sKeyCellFormat_Left; break;
                }
                // A Dong node fills a whole row: its pipe-separated parts go to columns B, C, D
                // and on, in the row given by its so attribute.
                if (node.Name == "Dong")
                {
                    string[] arrText = sText.Split('|');
                    for (int i = 0; i < arrText.Length; i++)
                    {
                        // ColumnName(i + 2) turns part 0 into column B.
                        Cell cellCot = InsertCellInWorksheet(ColumnName(i + 2), uint.Parse(node.Attributes["so"].Value), worksheetPart, iStyle);
                        cellCot.CellValue = new CellValue(InsertSharedStringItem(arrText[i], shareStringPart).ToString());
                        cellCot.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                    }
                    continue;
                }
                // The o attribute is a single cell such as B3 or a range such as B3:L3. For B3:L3
                // the column is B, the row is 3 and the end column is L.
                string[] arrRange = node.Attributes["o"].Value.Split(':');
                string sCol = new string(arrRange[0].TakeWhile(char.IsLetter).ToArray());
                uint iRow = uint.Parse(arrRange[0].Substring(sCol.Length));
                string sEndCol = arrRange.Length > 1 ? new string(arrRange[1].TakeWhile(char.IsLetter).ToArray()) : sCol;
                // Every cell from the start to the end column is created with the same style, so
                // the merged area shows a full border.
                Cell cell = InsertCellInWorksheet(sCol, iRow, worksheetPart, iStyle, sCol[0], sEndCol[0]);
                cell.CellValue = new CellValue(InsertSharedStringItem(sText, shareStringPart).ToString());
                cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                if (arrRange.Length > 1)
                    MergerCells(worksheetPart, node.Attributes["o"].Value);
            }
        }

        /// <summary>
        /// Chân trang từ dòng irowIndex + 2: bên trái nhân viên đại lý thuế, bên phải (cột H đến cột
        /// cuối) ngày ký và người nộp thuế; các dòng ghi chú bắt đầu từ irowIndex + 17.
        /// </summary>
        private void AppendFooter(SharedStringTablePart shareStringPart, WorksheetPart worksheetPart, int irowIndex)
        {
            // Used when sNgayKy is empty or in none of the three formats; otherwise the day, month
            // and year are filled in.
            string sNgay = "......., ngày ....... tháng ....... năm .......";
            DateTime dNgayKy;
            if (DateTime.TryParseExact(sNgayKy, new[] { "dd/MM/yyyy", "yyyy-MM-dd", "dd/MM/yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dNgayKy))
                sNgay = "......., ngày " + dNgayKy.ToString("dd") + " tháng " + dNgayKy.ToString("MM") + " năm " + dNgayKy.ToString("yyyy");
            string[,] arrFooter = {
                { "2", "H", sNgay, "Center" },
                { "3", "B", "NHÂN VIÊN ĐẠI LÝ THUẾ", "Bold" },
                { "3", "H", "NGƯỜI NỘP THUẾ hoặc", "Bold" },
                { "4", "B", "Họ và tên:", "Left" },
                { "4", "H", "ĐẠI DIỆN HỢP PHÁP CỦA NGƯỜI NỘP THUẾ", "Bold" },
                { "5", "B", "Chứng chỉ hành nghề số:", "Left" },
                { "5", "H", "Ký, ghi rõ họ tên; chức vụ và đóng dấu (nếu có)", "Center" },
                { "10", "H", sNguoiKy, "Bold" } };
            for (int i = 0; i < arrFooter.GetLength(0); i++)
            {
                // Offsets are relative to irowIndex, so with irowIndex 20 the date goes on row 22
                // and the signer's name on row 30.
                uint iRow = Convert.ToUInt32(irowIndex + int.Parse(arrFooter[i, 0]));
                string sCol = arrFooter[i, 1];
                // Left-block entries merge from B to F, and right-block entries merge from H to
                // the template's last column.
                string sEndCol = sCol == "B" ? "F" : sLastColumn;
                // Left uses style 4, Bold uses style 9, and anything else uses style 8.
                uint iStyle = arrFooter[i, 3] == "Left" ? sKeyCellFormat_Left : arrFooter[i, 3] == "Bold" ? sKeyCellFormat_Bold_Center : sKeyCellFormat_Center;
                Cell cell = InsertCellInWorksheet(sCol, iRow, worksheetPart, iStyle, sCol[0], sEndCol[0]);
                cell.CellValue = new CellValue(InsertSharedStringItem(arrFooter[i, 2], shareStringPart).ToString());
                cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                MergerCells(worksheetPart, sCol + iRow + ":" + sEndCol + iRow);
            }
        }

        /// <summary>Chỉ số của text trong bảng chuỗi dùng chung; thêm vào khi chưa có.</summary>
        private static int InsertSharedStringItem(string text, SharedStringTablePart shareStringPart)
        {
            // Creates the table if the part has none, so the search below always has a table to
            // walk.
            if (shareStringPart.SharedStringTable == null)
                shareStringPart.SharedStringTable = new SharedStringTable();
            int i = 0;
            // The search is linear, so an equal text reuses its index and each distinct text is
            // stored once.
            foreach (SharedStringItem item in shareStringPart.SharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == text)
                    return i;
                i++;
            }
            // After the loop, i equals the item count, which is the index of the appended item.
            // Preserve keeps leading and trailing spaces.
            shareStringPart.SharedStringTable.AppendChild(new SharedStringItem(new Text(text) { Space = SpaceProcessingModeValues.Preserve }));
            return i;
        }

        /// <summary>Gộp vùng (ví dụ "B18:L18"); vùng gộp trước đó chồng lên vùng này thì bỏ, như Excel làm.</summary>
        private static void MergerCells(WorksheetPart worksheetPart, string range)
        {
            Worksheet worksheet = worksheetPart.Worksheet;
            MergeCells mergeCells = worksheet.Elements<MergeCells>().FirstOrDefault();
            // The merge list is created right after SheetData, because the worksheet schema
            // requires mergeCells to follow sheetData.
            if (mergeCells == null)
                mergeCells = worksheet.InsertAfter(new MergeCells(), worksheet.Elements<SheetData>().First());
            uint r1, r2; int c1, c2;
            ParseRange(range, out c1, out r1, out c2, out r2);
            // ToList copies the list so items can be removed while looping.
            foreach (MergeCell old in mergeCells.Elements<MergeCell>().ToList())
            {
                uint o1, o2; int d1, d2;
                ParseRange(old.Reference.Value, out d1, out o1, out d2, out o2);
                // Rectangle overlap test. An existing B18:L18 against a new H18:L18 shares row 18
                // and columns 8 to 12, so the old range is removed.
                if (o1 <= r2 && o2 >= r1 && d1 <= c2 && d2 >= c1)
                    old.Remove();
            }
            mergeCells.Append(new MergeCell { Reference = new StringValue(range) });
        }

        private static void ParseRange(string range, out int col1, out uint row1, out int col2, out uint row2)
        {
            string[] arr = range.Split(':');
            string s1 = new string(arr[0].TakeWhile(char.IsLetter).ToArray());
            // For a single cell such as B3, the first and last parts are the same, so both corners
            // are B3.
            string s2 = new string(arr[arr.Length - 1].TakeWhile(char.IsLetter).ToArray());
            col1 = ColumnNumber(s1); row1 = uint.Parse(arr[0].Substring(s1.Length));
            col2 = ColumnNumber(s2); row2 = uint.Parse(arr[arr.Length - 1].Substring(s2.Length));
        }

        private static int ColumnNumber(string columnName)
        {
            int n = 0;
            foreach (char ch in columnName.ToUpperInvariant())
                n = n * 26 + (ch - 'A' + 1);
            return n;
        }

        private static string ColumnName(int n)
        {
            string s = "";
            // The inverse of ColumnNumber. For 28: (27 % 26) gives B, then n becomes 27 / 26 = 1,
            // which gives A, so the result is AB.
            for (; n > 0; n = (n - 1) / 26) s = (char)('A' + (n - 1) % 26) + s;
            return s;
        }

        /// <summary>
        /// Ô columnName rowIndex với kiểu styleIndex (tạo dòng, ô khi chưa có). Các ô còn thiếu từ
        /// startCol đến endCol của dòng được tạo cùng kiểu, để vùng gộp hay dòng bảng có đủ khung.
        /// </summary>
        public static Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart, UInt32Value styleIndex, char startCol, char endCol)
        {
            SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
            // Rows stay sorted by index: a missing row is inserted before the first row with a
            // higher index, or appended when none has one.
            Row row = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex.Value >= rowIndex);
            if (row == null || row.RowIndex.Value != rowIndex)
            {
                Row newRow = new Row { RowIndex = rowIndex };
                row = row == null ? sheetData.AppendChild(newRow) : sheetData.InsertBefore(newRow, row);
            }
            int iTarget = ColumnNumber(columnName);
            int iStart = ColumnNumber(startCol.ToString()), iEnd = ColumnNumber(endCol.ToString());
            Cell target = null;
            // The loop spans the fill range and the target column. Columns between them that lie
            // outside the range are skipped, so target A with the range H to L creates A and H to
            // L.
            for (int c = Math.Min(iStart, iTarget); c <= Math.Max(iEnd, iTarget); c++)
            {
                if ((c < iStart || c > iEnd) && c != iTarget) continue;
                string sRef = ColumnName(c) + rowIndex;
                // The new cell goes before the first cell at or past column c, which keeps the
                // cells in column order as the format requires.
                Cell cell = row.Elements<Cell>().FirstOrDefault(x => ColumnNumber(new string(x.CellReference.Value.TakeWhile(char.IsLetter).ToArray())) >= c);
                if (cell == null || cell.CellReference.Value != sRef)
                {
                    Cell newCell = new Cell { CellReference = sRef, StyleIndex = styleIndex };
                    cell = cell == null ? row.AppendChild(newCell) : row.InsertBefore(newCell, cell);
                }
                // Existing cells in the range keep their style, and only the target cell is
                // restyled.
                if (c == iTarget)
                {
                    cell.StyleIndex = styleIndex;
                    target = cell;
                }
            }
            return target;
        }

        /// <summary>
        /// Kiểu ô theo thứ tự các chỉ số sKeyCellFormat_*: 0 mặc định, 1 khung, 2 khung đậm, 3 khung
        /// giữa, 4 trái không khung, 5 số nguyên có khung, 6 số hai chữ số thập phân có khung,
        /// 7 tiêu đề, 8 giữa không khung, 9 đậm giữa không khung.
        /// </summary>
        private static Stylesheet CreateStylesheet()
        {
            // Font 0 is regular, font 1 is bold and font 2 is bold 14 point, all in Times New
            // Roman 11 except the title size.
            Fonts fonts = new Fonts(
                new Font(new FontSize { Val = 11 }, new FontName { Val = "Times New Roman" }),
                new Font(new Bold(), new FontSize { Val = 11 }, new FontName { Val = "Times New Roman" }),
                new Font(new Bold(), new FontSize { Val = 14 }, new FontName { Val = "Times New Roman" }));
            // Fills 0 and 1 are the two fills a stylesheet reserves, and every format uses fill 0.
            Fills fills = new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 }));
            // Border 0 has no lines and border 1 has thin lines on all four sides.
            Borders borders = new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()),
                new Border(new LeftBorder { Style = BorderStyleValues.Thin }, new RightBorder { Style = BorderStyleValues.Thin },
                    new TopBorder { Style = BorderStyleValues.Thin }, new BottomBorder { Style = BorderStyleValues.Thin }, new DiagonalBorder()));
            // The entries here are read by position, so adding or reordering one shifts every
            // sKeyCellFormat_* index after it.
            CellFormats formats = new CellFormats(
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0 },
                Format(0, 1, 0, HorizontalAlignmentValues.Left),
                Format(1, 1, 0, HorizontalAlignmentValues.Left),
                Format(0, 1, 0, HorizontalAlignmentValues.Center),
                Format(0, 0, 0, HorizontalAlignmentValues.Left),
                Format(0, 1, 3, HorizontalAlignmentValues.Right),
                Format(0, 1, 4, HorizontalAlignmentValues.Right),
                Format(2, 0, 0, HorizontalAlignmentValues.Center),
                Format(0, 0, 0, HorizontalAlignmentValues.Center),
                Format(1, 0, 0, HorizontalAlignmentValues.Center));
            return new Stylesheet(fonts, fills, borders, formats);
        }

        private static CellFormat Format(uint fontId, uint borderId, uint numberFormatId, HorizontalAlignmentValues horizontal)
        {
            // Every custom format wraps text and centres it vertically, and the Apply flags make
            // Excel use the font, border, number format and alignment.
            return new CellFormat(new Alignment { Horizontal = horizontal, Vertical = VerticalAlignmentValues.Center, WrapText = true })
            {
                FontId = fontId, FillId = 0, BorderId = borderId, NumberFormatId = numberFormatId,
                ApplyFont = true, ApplyBorder = true, ApplyNumberFormat = true, ApplyAlignment = true
            };
        }
    }
}
