/*
 * Tests the PDF writer against a temporary company folder. The constructor writes a
 * ManageDatabase.xml with three records and the body XML of record 1, and copies the shipped .htm
 * templates into root/HtmFile. NewCreatePDF points clsCreatePDF at that folder. CreateFilePDF
 * returns a message, empty on success, and a relative path through ref. The result is checked by
 * extracting its text with the pdftotext tool and reading its barcode back with clsImportPDF.
 * Record 2 names a body file that is never written, and record 3's template and body are written
 * by the test that uses them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using CreatePDF;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// L3: the PDF of a declaration record (CreatePDF.clsCreatePDF), set up the way 001's
    /// TVANClientXmlDBUtility.CreateFile sets it up.
    /// </summary>
    public class CreatePdfTests : IDisposable
    {
        const string MST = "0100231226";
        /// <summary>
        /// The barcode is embedded in the body XML and is expected back unchanged from the PDF;
        /// here it is opaque text.
        /// </summary>
        const string BarCode = "aa320150100231226   012015000000000000000000000000000<S01><S>~</S><S>1000~500~0~3000~1500~0~3000000~750000~0~3750000~0~0~0</S><S>~Nguyễn Văn An~~20/02/2015~1~0~0</S></S01>";
        readonly string root = Path.Combine(Path.GetTempPath(), "oblero-pdf-" + Guid.NewGuid().ToString("N"));

        public CreatePdfTests()
        {
            // The record and its body XML as the import writes them; the template is the shipped one.
            string folder = Path.Combine(root, "Data", MST, "XML", "2015");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(root, "HtmFile"));
            // Only .htm files are copied, and a test may add its own template, such as Rows.htm,
            // afterwards.
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HtmFile"), "*.htm"))
                File.Copy(f, Path.Combine(root, "HtmFile", Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(root, "Data", MST, "ManageDatabase.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Envelope><Database><totalFile>3</totalFile><Years value=\"2015\">" +
                "<File><id>1</id><year>2015</year><xmlName>01_PHXD012015_Import.xml</xmlName><xmlPath>\\Data\\" + MST + "\\XML\\2015\\01_PHXD012015_Import.xml</xmlPath><pathHTM>\\HtmFile\\01_PHXD.htm</pathHTM><typeIn>0</typeIn><filePath></filePath></File>" +
                "<File><id>2</id><year>2015</year><xmlName>gone.xml</xmlName><xmlPath>\\Data\\" + MST + "\\XML\\2015\\gone.xml</xmlPath><pathHTM>\\HtmFile\\01_PHXD.htm</pathHTM><typeIn>0</typeIn><filePath></filePath></File>" +
                "<File><id>3</id><year>2015</year><xmlName>rows.xml</xmlName><xmlPath>\\Data\\" + MST + "\\XML\\2015\\rows.xml</xmlPath><pathHTM>\\HtmFile\\Rows.htm</pathHTM><typeIn>0</typeIn><filePath></filePath></File>" +
                "</Years></Database></Envelope>");
            File.WriteAllText(Path.Combine(folder, "01_PHXD012015_Import.xml"),
                "<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><BarCode>" + BarCode + "</BarCode><DataToPDF>" +
                "<Header><FieldName>ngayKyText|tenTKhai|fullName|mst|nguoiKy</FieldName><FieldValue>20/02/2015|TỜ KHAI PHÍ XĂNG DẦU|Công ty Cổ phần Xăng dầu Đại Việt|" + MST + "|Nguyễn Văn An</FieldValue></Header>" +
                "<Fields><ToKhai><Tables><Table><TableID>20</TableID><Row><FieldName>soLuongXang|soLuongDau|mucPhiXang</FieldName><FieldValue>1000|500|3000</FieldValue></Row></Table></Tables></ToKhai></Fields></DataToPDF></Envelope>");
        }

        public void Dispose()
        {
            // Delete failures are ignored, so a file still held open does not fail the run.
            try { Directory.Delete(root, true); } catch { }
        }

        clsCreatePDF NewCreatePDF()
        {
            clsCreatePDF oCreatePDF = new clsCreatePDF();
            oCreatePDF.KhaiThu = false;
            oCreatePDF.sPathDatabase = root + "\\Data\\" + MST + "\\ManageDatabase.xml";
            oCreatePDF.StartupPath = root;
            oCreatePDF.sKey_MADN = MST;
            return oCreatePDF;
        }

        static string PdfText(string pdf)
        {
            // With "-" as the output, pdftotext writes the text to standard output. The output is
            // read to the end before WaitForExit, so a full pipe cannot stall the child process.
            ProcessStartInfo psi = new ProcessStartInfo("pdftotext", "\"" + pdf.Replace('\\', '/') + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            psi.StandardOutputEncoding = System.Text.Encoding.UTF8;
            using (Process p = Process.Start(psi))
            {
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void CreateFilePDF_WritesTheDeclarationWithItsValuesAndBarcode()
        {
            string filePath = "";
            string mess = NewCreatePDF().CreateFilePDF("1", ref filePath);

            Assert.Equal("", mess);
            // The file goes to FilePDF under the record's year and is named after the body XML
            // plus a varying suffix, so only the prefix is compared.
            Assert.StartsWith("\\Data\\" + MST + "\\FilePDF\\2015\\01_PHXD012015_Import_", filePath);
            string pdf = root + filePath;
            Assert.True(File.Exists(pdf));
            string text = PdfText(pdf);
            Assert.Contains("Công ty Cổ phần Xăng dầu Đại Việt", text);
            Assert.Contains("Nguyễn Văn An", text);
            Assert.Contains("3000", text);
            // No "$" left in the text means every placeholder in the template was filled.
            Assert.DoesNotContain("$", text);
            Assert.Equal(BarCode, new ImportPDF.clsImportPDF().ReadPdfFile(pdf));
        }

        [Fact]
        public void CreateFilePDF_MissingRecordOrBody_ReturnsTheMessage()
        {
            string filePath = "unchanged";
            // A missing record id and a missing body file each give a message that names them; the
            // ref path stays as it was passed.
            Assert.Contains("99", NewCreatePDF().CreateFilePDF("99", ref filePath));
            Assert.Contains("gone.xml", NewCreatePDF().CreateFilePDF("2", ref filePath));
            Assert.Equal("unchanged", filePath);
        }

        [Fact]
        public void CreateFilePDF_BodyFillingItsLastPageExactly_BarcodeReadsBackWhole()
        {
            // 39 one-line rows fill the first page exactly: the writer then stands on a second
            // page that is never written.
            StringBuilder rows = new StringBuilder();
            for (int i = 1; i <= 39; i++)
                rows.Append("<Row><FieldName>c</FieldName><FieldValue>dong " + i + "</FieldValue></Row>");
            // The header field t appears once, and the block between $BEGIN_1$ and $END_1$ is
            // expected to repeat once for each row of table 1.
            File.WriteAllText(Path.Combine(root, "HtmFile", "Rows.htm"), "<p>$t$</p>$BEGIN_1$<p>$c$</p>$END_1$");
            File.WriteAllText(Path.Combine(root, "Data", MST, "XML", "2015", "rows.xml"),
                "<Envelope><BarCode>" + BarCode + "</BarCode><DataToPDF><Header><FieldName>t</FieldName><FieldValue>x</FieldValue></Header>" +
                "<Fields><ToKhai><Tables><Table><TableID>1</TableID>" + rows + "</Table></Tables></ToKhai></Fields></DataToPDF></Envelope>");
            string filePath = "";
            Assert.Equal("", NewCreatePDF().CreateFilePDF("3", ref filePath));
            // The PDF must have exactly one page, so the empty second page is not kept, and the
            // barcode must still read back whole.
            Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(root + filePath).NumberOfPages);
            Assert.Equal(BarCode, new ImportPDF.clsImportPDF().ReadPdfFile(root + filePath));
        }
    }
}
