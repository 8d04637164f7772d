/*
 * Tests that import HTKK declarations through clsImportPDF into a company index kept under the
 * test host's own folder. MakePdf builds PDFs with iTextSharp whose barcode text is split across
 * PDF417 images. The XML tests write small declaration files instead. The constructor writes
 * Header_01.xml and creates an empty index with CreateDataXml, and Dispose removes the work
 * folder, the company folder and any BarCode folder the import left next to the host. Every import
 * uses a fresh object from NewImport. The tests check results by loading the index, the body XML
 * at each record's xmlPath, and for PDFs the text that ReadPdfFile decodes.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ImportPDF;
using iTextSharp.text;
using iTextSharp.text.pdf;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// L1 and L2: importing HTKK declarations (PDF with PDF417 barcodes, and XML) into the
    /// company's Data\&lt;MST&gt;\ManageDatabase.xml through clsImportPDF, as 001's ImportFromHTKK
    /// and the web callers run it.
    /// </summary>
    public class ImportPDFTests : IDisposable
    {
        const string MST = "0100109106";
        /// <summary>
        /// The trailing separator is trimmed so that appending "\\Data\\" gives exactly one. Paths
        /// use backslashes because the code under test stores them that way.
        /// </summary>
        readonly string startup = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        readonly string work = Path.Combine(Path.GetTempPath(), "oblero-import-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The data goes under the startup folder, not under work, because the import writes below
        /// StartupPath.
        /// </summary>
        string DataDir { get { return startup + "\\Data\\" + MST; } }
        string Db { get { return DataDir + "\\ManageDatabase.xml"; } }

        // HTKK barcode: kyLan, version, form code, 13-character tax code, period, rest of the
        // 53-character header, then the form's <S..> data.
        const string TB03 = "aa32567" + "0100109106   " + "032023" + "15/03/202315/03/20230000000"
            + "<S01><S>Chi cục Thuế Quận 1~Cắt góc~30~15/03/2023~10</S>"
            + "<S>Hóa đơn giá trị gia tăng~01GTKT3/001~AA/22E~0000101~0000150~50~</S>"
            + "<S>Nguyễn Văn An~Trần Thị Bình~16/03/2023</S></S01>";
        /// <summary>
        /// Form code 15. The month period "042023" ends up stored as period "04" under Years value
        /// 2023.
        /// </summary>
        const string PHXD = "aa32515" + "0100109106   " + "042023" + "01/04/202330/04/20230000000"
            + "<S01><S></S><S>100~50~0~3000~1500~0~0~0~0~0~0~0~0</S>"
            + "<S>~Trần Thị Bình~~05/05/2023~1~~</S></S01>";

        public ImportPDFTests()
        {
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(DataDir + "\\Header_01.xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><HeaderDN><TenDN>Công ty TNHH Hoa Sen</TenDN>"
                + "<DiaChi>12 Lê Lợi</DiaChi><TinhThanh>Hà Nội</TinhThanh><MaChiCuc>10101</MaChiCuc>"
                + "<TenChiCuc>Chi cục Thuế Quận Hoàn Kiếm</TenChiCuc></HeaderDN>", Encoding.UTF8);
            // The index must exist before an import, since the import adds File records to it.
            Assert.True(TVANClientXmlDBUtility.CreateDataXml(Db));
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
            Directory.Delete(DataDir, true);
            // The import creates a BarCode folder beside the host, so it is removed only when
            // present.
            if (Directory.Exists(startup + "\\BarCode"))
                Directory.Delete(startup + "\\BarCode", true);
        }

        clsImportPDF NewImport()
        {
            clsImportPDF imp = new clsImportPDF();
            imp.Key_MADN = MST;
            // The static folder name from frmDeclaration keeps the import's paths the same as the
            // application's.
            imp.DataFolderName = frmDeclaration.DataFolderName;
            imp.StartupPath = startup;
            // No message boxes in a test run: errors come back in errorText.
            imp.isUseForWeb = true;
            return imp;
        }

        /// <summary>
        /// A PDF as HTKK prints it: a page of text and the barcode text as PDF417 images (UTF-8),
        /// cut into pieces.
        /// </summary>
        string MakePdf(string name, string barcode)
        {
            string path = work + "\\" + name;
            // The FileStream is not disposed separately. Closing the Document closes the writer
            // and flushes the file before ReadPdfFile or an import opens it.
            Document doc = new Document(PageSize.A4);
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.Open();
            doc.Add(new Paragraph("HTKK " + name));
            // Each image carries at most 200 characters. A 450-character text gives images for
            // 0–199, 200–399 and 400–449. An empty text adds no image, which the nobarcode case
            // depends on.
            for (int i = 0; i < barcode.Length; i += 200)
            {
                BarcodePdf417 pdf417 = new BarcodePdf417();
                // Forced binary mode on UTF-8 bytes keeps the Vietnamese letters intact as bytes
                // inside the barcode.
                pdf417.Options = BarcodePdf417.PDF417_FORCE_BINARY;
                pdf417.Text = Encoding.UTF8.GetBytes(barcode.Substring(i, Math.Min(200, barcode.Length - i)));
                doc.Add(pdf417.GetImage());
            }
            doc.Close();
            return path;
        }

        [Fact]
        public void L1_ImportPdfHtkk_AddsRecordsWithBodyXmlAndPdf_AndRefusesOthers()
        {
            clsImportPDF imp = NewImport();
            // errorText is passed as the assertion message, so a failed import shows its reason.
            Assert.True(imp.ImportPDFHTKK(MakePdf("tb03.pdf", TB03)), imp.errorText);
            // A new importer for each file means no state carries over between imports.
            imp = NewImport();
            Assert.True(imp.ImportPDFHTKK(MakePdf("phxd.pdf", PHXD)), imp.errorText);

            // The declaration window's list (frmDeclaration's GetDataFromXML) shows both.
            SortedList list = TVANClientXmlDBUtility.GetDataFromXML(Db, "", "", "", "", "");
            Assert.Equal(2, list.Count);
            XmlDocument db = new XmlDocument();
            db.Load(Db);
            // TB03's period is the full date from its data, not a month.
            XmlNode tb03 = db.SelectSingleNode("/Envelope/Database/Years/File[type='67']");
            Assert.Equal("15/03/2023", tb03.SelectSingleNode("period").InnerText);
            Assert.Equal("Thông báo kết quả hủy hóa đơn (TB03/AC)", tb03.SelectSingleNode("name").InnerText);
            XmlNode phxd = db.SelectSingleNode("/Envelope/Database/Years[@value='2023']/File[type='15']");
            Assert.Equal("04", phxd.SelectSingleNode("period").InnerText);

            // Body XML: the fee table with its computed columns ([0]*[3], [6]+[7]+[8]).
            XmlDocument body = new XmlDocument();
            body.Load(startup + phxd.SelectSingleNode("xmlPath").InnerText);
            string table = body.SelectSingleNode("//Table[Row/FieldName[starts-with(.,'soLuongXang')]]/Row/FieldValue").InnerText;
            // Worked: 100*3000 = 300000 and 50*1500 = 75000 fill columns 6 and 7. Column 8 is 0*0,
            // and 300000 + 75000 + 0 = 375000.
            Assert.Equal("100|50|0|3000|1500|0|300000|75000|0|375000|0|0|0", table);

            // The rendered PDF carries the declaration's values and its barcode.
            string pdf = phxd.SelectSingleNode("pdfPath").InnerText;
            Assert.True(File.Exists(pdf));
            // Decoding the rendered PDF must give back the same 53-character header that was
            // imported.
            Assert.StartsWith(PHXD.Substring(0, 53), imp.ReadPdfFile(pdf));

            imp = NewImport();
            // Only the tax code inside the barcode changes, and that alone gets the declaration
            // refused.
            Assert.False(imp.ImportPDFHTKK(MakePdf("other.pdf", TB03.Replace("0100109106", "0309999999"))));
            Assert.StartsWith("Tờ khai không phải của doanh nghiệp!", imp.errorText);
            imp = NewImport();
            Assert.False(imp.ImportPDFHTKK(MakePdf("nobarcode.pdf", "")));
            Assert.StartsWith("Tờ khai bạn chọn không phải tờ khai được kết xuất từ HTKK", imp.errorText);
            // Still two records: neither refused import added anything.
            Assert.Equal(2, TVANClientXmlDBUtility.GetDataFromXML(Db, "", "", "", "", "").Count);

            // The web call starts a fresh record file and returns what it imported.
            SortedList web = NewImport().ImportPDFHTKKForWeb(MakePdf("tb03web.pdf", TB03));
            // The SortedList holds one entry for the single declaration imported.
            Assert.Single(web);
            // A file that is not a PDF: nothing imported, and the reason in errorText.
            File.WriteAllText(work + "\\notpdf.pdf", "not a PDF");
            imp = NewImport();
            // Text that is not a PDF gives an empty list, not an exception.
            Assert.Empty(imp.ImportPDFHTKKForWeb(work + "\\notpdf.pdf"));
            Assert.NotEmpty(imp.errorText);
        }

        [Fact]
        public void ImportPdf_01TAIN_ComputesColumnsNamesResourcesAndTotals()
        {
            // Rows of 10 cells; the tax [6] is [2]*[5] when the unit tax [5] is set, else
            // [2]*[3]*[4]/100; [8] = [6]-[7]; [9] is the name of the resource code [0].
            string tain = "aa32506" + MST + "   032023" + "01/03/202331/03/20230000000"
                + "<S01><S></S><S>II2 Đá~m3~100~50000~10~0~0~0~0~~VII2~kWh~1000~0~0~20~0~5000~0~</S>"
                + "<S>~~~~~~~~~</S><S>~~~~~~~~~</S><S>~~Trần Thị Bình~20/04/2023~1~~~0~</S></S01>";
            clsImportPDF imp = NewImport();
            Assert.True(imp.ImportPDFHTKK(MakePdf("tain.pdf", tain)), imp.errorText);

            XmlDocument db = new XmlDocument();
            db.Load(Db);
            XmlDocument body = new XmlDocument();
            body.Load(startup + db.SelectSingleNode("//File[type='06']/xmlPath").InnerText);
            XmlNodeList rows = body.SelectNodes("//Table[TableID='1']/Row/FieldValue");
            // Worked: unit tax [5] is 0, so [6] = 100*50000*10/100 = 500000 and [8] = 500000 - 0.
            // Column 9 names code II2.
            Assert.Equal("II2|m3|100|50000|10|0|500000|0|500000|Đá, sỏi", rows[0].InnerText);
            // Here [5] = 20, so [6] = 1000*20 = 20000 and [8] = 20000 - 5000 = 15000.
            Assert.Equal("VII2|kWh|1000|0|0|20|20000|5000|15000|Nước thiên nhiên dùng cho sản xuất thủy điện", rows[1].InnerText);
            // The declaration's totals close the last table.
            string[] names = body.SelectSingleNode("//Table[TableID='3']/Row[last()]/FieldName").InnerText.Split('|');
            string[] values = body.SelectSingleNode("//Table[TableID='3']/Row[last()]/FieldValue").InnerText.Split('|');
            // 500000 + 15000 = 515000, the sum of column 8 over both rows.
            Assert.Equal("515000", values[Array.IndexOf(names, "tongThuePNop")]);
            names = body.SelectSingleNode("//Table[TableID='81']/Row/FieldName").InnerText.Split('|');
            values = body.SelectSingleNode("//Table[TableID='81']/Row/FieldValue").InnerText.Split('|');
            // Period "032023" is shown as month 03 of 2023 with its box marked.
            Assert.Equal("[X] Tháng 03 năm 2023", values[Array.IndexOf(names, "kyKKhaiText")]);
        }

        [Fact]
        public void ImportPdf_03TNDN_WritesAppendix03_5AndTable6OfAppendix07()
        {
            // The 29 tildes give 30 empty fields. Period "002023" is the whole year, and it
            // appears as 002023 in the appendix file names.
            string tndn = "aa32503" + MST + "   002023" + "01/01/202331/12/20230000000"
                + "<S03><S></S><S>" + new string('~', 29) + "</S><S></S><S>~</S><S></S><S>~Trần Thị Bình~~31/03/2024~x~~0~~</S></S03>"
                + "<S03-5><S>1~2~3~4~5~6~7~8~9~10~11~12~13~14~15~16~17~18</S></S03-5>"
                + "<S03-7><S>VND~0~0</S><S></S><S></S><S></S><S></S><S>Công ty Liên Kết~1000~500~PP1~PP2</S><S></S><S></S><S></S><S></S><S></S></S03-7>";
            clsImportPDF imp = NewImport();
            Assert.True(imp.ImportPDFHTKK(MakePdf("tndn.pdf", tndn)), imp.errorText);
            string dir = DataDir + "\\XML\\2023\\";
            // On failure the message lists the folder's files, to show which name was written
            // instead.
            Assert.True(File.Exists(dir + "PL03_5_TNDN_002023_Import.xml"), string.Join(" ", Directory.GetFiles(dir.Replace('\\', '/'))));
            XmlDocument pl07 = new XmlDocument();
            pl07.Load(dir + "PL_GCN_01_QLT_002023_Import.xml");
            XmlNode row = pl07.SelectSingleNode("//Table[TableID='6']/Row");
            Assert.True(row != null, pl07.OuterXml);
            Assert.EndsWith("|tongGTriDThu_ctII_2_3|tongGTriCPhi_ctII_2_3", row["FieldName"].InnerText);
            // The row's five input fields are followed by 1000 and 500 again in the two total
            // columns named above.
            Assert.Equal("Công ty Liên Kết|1000|500|PP1|PP2|1000|500", row["FieldValue"].InnerText);
        }

        [Fact]
        public void ImportPdf_AgainReplacesTheUnsignedRecord_AndKeepsASignedOne()
        {
            Assert.True(NewImport().ImportPDFHTKK(MakePdf("a.pdf", TB03)));
            // The same declaration is imported twice while the first record is still unsigned.
            Assert.True(NewImport().ImportPDFHTKK(MakePdf("b.pdf", TB03)));
            XmlDocument db = new XmlDocument();
            db.Load(Db);
            XmlNodeList files = db.SelectNodes("//File[type='67']");
            // A single record remains, and it is still filing 1, so the second import replaced the
            // first.
            Assert.Equal(1, files.Count);
            Assert.Equal("1", files[0].SelectSingleNode("lanKeKhai").InnerText);

            // Once signed (status 2) it stays, under file names of its own, and the new import is
            // the second filing.
            files[0].SelectSingleNode("status").InnerText = "2";
            db.Save(Db);
            Assert.True(NewImport().ImportPDFHTKK(MakePdf("c.pdf", TB03)));
            db.Load(Db);
            files = db.SelectNodes("//File[type='67']");
            Assert.Equal(2, files.Count);
            // The kept record's body file name ends in 1.xml.
            Assert.EndsWith("1.xml", files[0].SelectSingleNode("xmlPath").InnerText);
            Assert.Equal("2", files[1].SelectSingleNode("lanKeKhai").InnerText);
        }

        [Fact]
        public void ImportPdf_RefusesOtherHtkkVersionsAndUnsupportedForms()
        {
            clsImportPDF imp = NewImport();
            // Only the characters after "aa3" change. The version part makes the first refusal,
            // and the form code in the second case makes the other.
            Assert.False(imp.ImportPDFHTKK(MakePdf("v320.pdf", TB03.Replace("aa32567", "aa32067"))));
            Assert.StartsWith("Tờ khai của bạn được kết xuất từ phiên bản HTKK 3.2.0", imp.errorText);
            imp = NewImport();
            Assert.False(imp.ImportPDFHTKK(MakePdf("f99.pdf", TB03.Replace("aa32567", "aa32599"))));
            Assert.StartsWith("Chức năng nhập tờ khai từ HTKK chưa hỗ trợ tờ khai này.", imp.errorText);
            // Neither refused import left a record.
            Assert.Empty(TVANClientXmlDBUtility.GetDataFromXML(Db, "", "", "", "", ""));
        }

        [Fact]
        public void L2_ImportXmlHtkk_AddsARecord_AndRefusesAnotherTaxCode()
        {
            // A minimal declaration XML, with the placeholder "MST" swapped for each case's tax
            // code.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><HSoThueDTu xmlns=\"http://kekhaithue.gdt.gov.vn/TKhaiThue\">"
                + "<HSoKhaiThue><TTinChung><TTinTKhaiThue><TKhaiThue><maTKhai>42</maTKhai><loaiTKhai>C</loaiTKhai>"
                + "<KyKKhaiThue><kieuKy>Y</kieuKy><kyKKhai>2023</kyKKhai></KyKKhaiThue><soLan>0</soLan></TKhaiThue>"
                + "<NNT><mst>MST</mst></NNT></TTinTKhaiThue></TTinChung></HSoKhaiThue></HSoThueDTu>";
            File.WriteAllText(work + "\\qt05.xml", xml.Replace("MST", MST));
            File.WriteAllText(work + "\\other.xml", xml.Replace("MST", "0309999999"));

            clsImportPDF imp = NewImport();
            Assert.True(imp.ImportXMLHTKK(work + "\\qt05.xml"), imp.errorText);
            XmlDocument db = new XmlDocument();
            db.Load(Db);
            // The record's type is the XML's maTKhai value, 42.
            XmlNode f = db.SelectSingleNode("/Envelope/Database/Years/File[type='42']");
            Assert.Equal("3", f.SelectSingleNode("fileType").InnerText);
            Assert.Equal("Tờ khai quyết toán thuế thu nhập cá nhân 05", f.SelectSingleNode("name").InnerText);
            // filePath is relative to the startup folder and points at the stored copy of the
            // imported XML.
            Assert.True(File.Exists(startup + f.SelectSingleNode("filePath").InnerText));

            imp = NewImport();
            Assert.False(imp.ImportXMLHTKK(work + "\\other.xml"));
            Assert.StartsWith("Tờ khai không phải của doanh nghiệp!", imp.errorText);

            // A declaration code not in DanhSachToKhai: refused with its message, no record.
            File.WriteAllText(work + "\\unknown.xml", xml.Replace("MST", MST).Replace("<maTKhai>42<", "<maTKhai>999<"));
            imp = NewImport();
            Assert.Empty(imp.ImportXMLHTKKForWeb(work + "\\unknown.xml"));
            Assert.Equal("Không tìm thấy tờ khai có mã 999", imp.errorText);
        }

        [Fact]
        public void Records_WithoutStatusTypeFunctionOrErrorText_ReadBackWhatIsStored()
        {
            // As the declaration window's grids read them (frmDeclaration binds lists of these).
            Assert.Null(new TVANClientXmlDB_File().status);
            TVANClientXmlDB_KetQua reply = new TVANClientXmlDB_KetQua { ResultText = "Chấp nhận" };
            Assert.Null(reply.status);
            Assert.Null(reply.type);
            Assert.Null(reply.sendFunction);
            Assert.Equal("Chấp nhận", reply.ResultText);
        }
    }
}
