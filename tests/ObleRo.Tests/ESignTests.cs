/*
 * Drives the declaration window's signing button end to end. Each test builds a fresh database and
 * files for one tax code, opens the form, ticks every row and clicks sign, while a Dialogs timer
 * answers the certificate pick and the message boxes from the UI message loop. The first test
 * reopens the signed PDF, workbook package and XML files and checks each signature against the
 * picked certificate. The second checks that cancelling or refusing leaves files untouched and
 * that a broken file is counted as failed. The helpers share static state on frmMain and
 * frmDeclaration, so NewDatabase must run before AddDeclaration and OpenAndSign, and each test
 * deletes its Data folder at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using ESignLibrary;
using ObleRo;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace ObleRo.Tests
{
    /// <summary>
    /// P7: "Ký điện tử" in the declaration window signs the ticked declarations in place with a
    /// certificate of the current user's store (put there by tests/make-test-cert.sh).
    /// </summary>
    public class ESignTests
    {
        /// <summary>
        /// MST is the tax code the database and the main certificate are made for; OtherMST gets a
        /// certificate whose subject lacks MST, which triggers the mismatch question.
        /// </summary>
        const string MST = "0109999991";
        const string OtherMST = "0108888882";

        [Fact]
        public void KyDienTu_SignsTickedPdfXlsxAndXmlInPlace()
        {
            X509Certificate2 cert = TestCertificate(MST);
            string dir = NewDatabase(MST);
            // The third argument picks the file AddDeclaration writes: "0" a PDF, "1" a workbook,
            // anything else an XML declaration; the last two arguments become sendFunction and
            // type.
            AddDeclaration("1", "a.pdf", "0", "", "");
            AddDeclaration("2", "b.xlsx", "1", "", "");
            AddDeclaration("3", "c.xml", "3", "", "");
            // Same XML as c.xml but with a send function and type set; its check below looks for
            // the Signature as a child of DKY_NTHUE.
            AddDeclaration("4", "d.xml", "3", "30", "06005");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = OpenAndSign(dialogs, cert))
            {
                // With 4 signed and none failed, the summary ends in a newline with nothing after
                // it (compare the two-line text in the second test).
                Assert.Contains("Đã ký thành công 4 tờ khai." + Environment.NewLine, dialogs.Messages);
                // The private grid is read by reflection; each row is bound to its database
                // record, so the flags seen are those the form wrote back after signing.
                DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
                Assert.Equal(4, grid.Rows.Count);
                foreach (DataGridViewRow row in grid.Rows)
                {
                    TVANClientXmlDB_File f = (TVANClientXmlDB_File)row.DataBoundItem;
                    Assert.Equal("1", f._isSign);
                    Assert.Equal("1", f._status);
                    Assert.False(string.IsNullOrEmpty(f.dateSign));
                }
            }

            // Verify checks the first signature field of the signed PDF, and its signing
            // certificate must be byte-equal to the picked one.
            iTextSharp.text.pdf.PdfReader pdf = new iTextSharp.text.pdf.PdfReader(File.ReadAllBytes(dir + "a.pdf"));
            string name = pdf.AcroFields.GetSignatureNames()[0];
            iTextSharp.text.pdf.PdfPkcs7 pkcs7 = pdf.AcroFields.VerifySignature(name);
            Assert.True(pkcs7.Verify());
            Assert.Equal(cert.RawData, pkcs7.SigningCertificate.GetEncoded());

            // Opened read-only so the checks cannot alter the package.
            using (Package package = Package.Open(dir + "b.xlsx", FileMode.Open, FileAccess.Read))
            {
                XmlDocument sig = LoadXml(package.GetPart(new Uri("/_xmlsignatures/sig1.xml", UriKind.Relative)).GetStream());
                Assert.True(CheckSignature(sig, cert));
                // The manifest holds the digest of the sheet as it is in the package.
                XmlElement reference = sig.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>()
                    .Single(r => r.GetAttribute("URI").StartsWith("/xl/worksheets/sheet1.xml?"));
                // Copying the sheet part whole gives exactly the bytes the manifest covers; their
                // SHA-256 in Base64 must equal the Reference's text.
                byte[] sheet = new byte[0];
                using (Stream s = package.GetPart(new Uri("/xl/worksheets/sheet1.xml", UriKind.Relative)).GetStream())
                using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); sheet = m.ToArray(); }
                Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(sheet)), reference.InnerText);
            }

            Assert.True(CheckSignature(LoadXml(File.OpenRead(dir + "c.xml")), cert));
            XmlDocument ntdt = LoadXml(File.OpenRead(dir + "d.xml"));
            Assert.True(CheckSignature(ntdt, cert));
            Assert.NotNull(ntdt.SelectSingleNode("//DKY_NTHUE_NH/DKY_NTHUE/*[local-name()='Signature']"));
            // Removes the whole per-tax-code folder, database and files included, so the next test
            // starts again from NewDatabase.
            Directory.Delete(Path.Combine(Application.StartupPath, "Data", MST), true);
        }

        [Fact]
        public void KyDienTu_SignsNothing_WhenPickCancelled_OrOtherTaxCodeRefused_AndCountsAFileThatFails()
        {
            X509Certificate2 cert = TestCertificate(MST);
            X509Certificate2 other = TestCertificate(OtherMST);
            string dir = NewDatabase(MST);
            AddDeclaration("1", "a.pdf", "0", "", "");
            // Snapshot of the unsigned PDF, used to prove the refused runs left its bytes
            // unchanged.
            byte[] before = File.ReadAllBytes(dir + "a.pdf");
            using (Dialogs dialogs = new Dialogs())
            {
                // Cancelling the pick returns before anything is signed.
                using (frmDeclaration frm = OpenAndSign(dialogs, null)) { }
                // With Pick null, Dialogs presses the pick window's cancel button.
                Assert.DoesNotContain(dialogs.Messages, m => m.StartsWith("Đã ký"));
                // A certificate whose subject lacks the tax code is questioned; No stops.
                dialogs.No.Add("Chữ ký số không phải");
                using (frmDeclaration frm = OpenAndSign(dialogs, other)) { }
                // The question names MST, the code NewDatabase stored in frmMain.MSTDoanhNghiep.
                Assert.Contains(dialogs.Messages, m => m.StartsWith("Chữ ký số không phải của doanh nghiệp có mã số thuế " + MST));
                Assert.DoesNotContain(dialogs.Messages, m => m.StartsWith("Đã ký"));
                Assert.Equal(before, File.ReadAllBytes(dir + "a.pdf"));
                // The record is read fresh from the database file, so the flag comes from disk
                // rather than from the grid.
                Assert.Equal("0", TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "1")._isSign);

                // A file that is no PDF fails to sign and stays unsigned; the other one is signed.
                AddDeclaration("2", "broken.pdf", "0", "", "");
                File.WriteAllText(dir + "broken.pdf", "no pdf");
                using (frmDeclaration frm = OpenAndSign(dialogs, cert)) { }
                // Row 1 signs and row 2 fails, so the summary has a success line of 1 and a
                // failure line of 1.
                Assert.Contains("Đã ký thành công 1 tờ khai." + Environment.NewLine + "1 tờ khai gặp lỗi khi ký.", dialogs.Messages);
                Assert.Equal("0", TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "2")._isSign);
                Assert.Equal("1", TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "1")._isSign);
            }
            Directory.Delete(Path.Combine(Application.StartupPath, "Data", MST), true);
        }

        /// <summary>
        /// Opens the declaration window (its load-time pick is cancelled), ticks every pending row
        /// and clicks "Ký điện tử", picking cert (cancelling when null).
        /// </summary>
        static frmDeclaration OpenAndSign(Dialogs dialogs, X509Certificate2 cert)
        {
            // Pick is set only after Show returns; setting it before would answer the load-time
            // pick with cert instead of cancelling it.
            dialogs.Pick = null;
            frmDeclaration frm = new frmDeclaration();
            frm.Show();
            dialogs.Pick = cert;
            DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
            // Sets the first cell, the tick box, on all rows loaded from the database.
            foreach (DataGridViewRow row in grid.Rows) row.Cells[0].Value = true;
            ((Button)Field(frm, "btnSign")).PerformClick();
            // The form is returned still open; callers dispose it through using, which closes it.
            return frm;
        }

        static string NewDatabase(string mst)
        {
            // These statics are read by the forms, so setting them points the program at a folder
            // under Application.StartupPath\Data\ named after the tax code.
            frmMain.MSTDoanhNghiep = mst;
            frmMain.isFirstRun = false;
            frmDeclaration.isTest = false;
            // Nothing listens there: the signing time falls back to the local clock.
            frmDeclaration.TVANUrl = "http://127.0.0.1:1/TVANService.asmx";
            frmDeclaration.xmlDatabasePath = Application.StartupPath + @"\Data\" + mst + @"\ManageDatabase.xml";
            // filePDFpath starts with a backslash and is joined to StartupPath by concatenation,
            // here and in AddDeclaration.
            frmDeclaration.filePDFpath = @"\Data\" + mst + @"\FilePDF\";
            string dir = Application.StartupPath + frmDeclaration.filePDFpath;
            // Deleting first gives each test an empty file folder even if an earlier run stopped
            // before its cleanup.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            TVANClientXmlDBUtility.CreateDataXml(frmDeclaration.xmlDatabasePath);
            return dir;
        }

        /// <summary>
        /// Adds a pending record the way GetTrinhKy does, with a small file of its type.
        /// </summary>
        static void AddDeclaration(string id, string file, string fileType, string sendFunction, string type)
        {
            string path = Application.StartupPath + frmDeclaration.filePDFpath + file;
            if (fileType == "0")
            {
                // A one-paragraph PDF; closing the document while the stream is open completes the
                // file.
                iTextSharp.text.Document doc = new iTextSharp.text.Document();
                using (FileStream fs = File.Create(path))
                {
                    iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs);
                    doc.Open();
                    doc.Add(new iTextSharp.text.Paragraph("To khai " + id));
                    doc.Close();
                }
            }
            else if (fileType == "1")
            {
                // Minimal workbook: one worksheet part linked from the Sheets list by its
                // relationship id; disposing saves the package, and the first test reads the part
                // back as /xl/worksheets/sheet1.xml.
                using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument x = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    DocumentFormat.OpenXml.Packaging.WorkbookPart wb = x.AddWorkbookPart();
                    wb.Workbook = new S.Workbook();
                    DocumentFormat.OpenXml.Packaging.WorksheetPart ws = wb.AddNewPart<DocumentFormat.OpenXml.Packaging.WorksheetPart>();
                    ws.Worksheet = new S.Worksheet(new S.SheetData());
                    wb.Workbook.AppendChild(new S.Sheets()).AppendChild(new S.Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "PL" });
                }
            }
            else
                File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><HSoThueDTu><DKY_NTHUE_NH><DKY_NTHUE><maSoThue>" + MST + "</maSoThue></DKY_NTHUE></DKY_NTHUE_NH></HSoThueDTu>");
            // The record mirrors a pending one, unsigned with status "0"; sendType joins a fixed
            // prefix with type, e.g. "06005" gives "G01;06005" and "" gives "G01;".
            TVANClientXmlDB_File f = new TVANClientXmlDB_File();
            f.id = id;
            f.REF = "REF-" + id;
            f.fileType = fileType;
            f.filePath = frmDeclaration.filePDFpath + file;
            f.sendType = "G01;" + type;
            f.sendFunction = sendFunction;
            f.type = type;
            f.name = "Tờ khai " + id;
            f._isSign = "0";
            f._status = "0";
            TVANClientXmlDBUtility.AppendFileToDataTraVeXML(frmDeclaration.xmlDatabasePath, f);
        }

        static X509Certificate2 TestCertificate(string mst)
        {
            // Walks up from the test binaries until a folder holding tests/make-test-cert.sh is
            // found; TrimEnd makes "/r/bin/Debug/" step to "/r/bin" instead of just losing its
            // slash.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "tests", "make-test-cert.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            // Runs the script under bash with the tax code and waits, so the store holds the
            // certificate before it is searched.
            Process p = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(dir, "tests", "make-test-cert.sh") + "\" " + mst) { UseShellExecute = false });
            p.WaitForExit();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // Takes the first certificate in the store whose subject has "MST:" plus the code and
            // that has a private key; First throws if there is none.
            X509Certificate2 cert = store.Certificates.Cast<X509Certificate2>().First(c => c.Subject.Contains("MST:" + mst) && c.HasPrivateKey);
            store.Close();
            return cert;
        }

        static XmlDocument LoadXml(Stream s)
        {
            XmlDocument doc = new XmlDocument();
            // Whitespace is kept so the canonical form matches what was signed; dropping it would
            // make the digests fail.
            doc.PreserveWhitespace = true;
            // The stream passed in is disposed here, so callers can pass File.OpenRead or a part
            // stream inline.
            using (s) doc.Load(s);
            return doc;
        }

        /// <summary>
        /// Checks the first ds:Signature in the document against the given certificate; passing
        /// true checks only the signature value and references, not the chain or validity.
        /// </summary>
        static bool CheckSignature(XmlDocument doc, X509Certificate2 cert)
        {
            SignedXml signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            return signed.CheckSignature(cert, true);
        }

        static object Field(object o, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null and
            // the call throw.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Answers the windows a signing run opens: the certificate pick (Pick, or cancel when
        /// null) and the program's message boxes (No when the message holds a text of No, else
        /// Yes), and keeps every message shown.
        /// </summary>
        class Dialogs : IDisposable
        {
            /// <summary>
            /// Read on each tick, so changing it between steps changes how the next pick is
            /// answered.
            /// </summary>
            public X509Certificate2 Pick;
            /// <summary>
            /// A message containing any listed text gets No; "proxy" is listed from the start.
            /// </summary>
            public List<string> No = new List<string> { "proxy" };
            public List<string> Messages = new List<string>();
            /// <summary>
            /// A WinForms Timer ticks on the UI thread's message loop, which keeps running inside
            /// modal dialogs, so it can answer windows opened during PerformClick.
            /// </summary>
            private Timer timer = new Timer();

            public Dialogs()
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // The list is copied because closing a form changes Application.OpenForms
                    // during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Only visible modal windows are answered; the declaration window is shown
                        // non-modal and left alone.
                        if (!f.Visible || !f.Modal) continue;
                        if (f is frmDanhSachChuKySo)
                        {
                            // The pick window must hold exactly one ListView whose items carry
                            // their certificate in Tag; the matching serial number is selected,
                            // then OK or Cancel is pressed.
                            ListView list = f.Controls.OfType<ListView>().Single();
                            foreach (ListViewItem item in list.Items)
                                item.Selected = Pick != null && ((X509Certificate2)item.Tag).SerialNumber == Pick.SerialNumber;
                            (Pick != null ? f.AcceptButton : f.CancelButton).PerformClick();
                        }
                        else if (f is TSD.Util.frmMsgBox)
                        {
                            TSD.Util.frmMsgBox box = (TSD.Util.frmMsgBox)f;
                            Messages.Add(box.Message);
                            // 7 and 6 are the values of DialogResult.No and DialogResult.Yes.
                            box.ResultMessage = No.Any(m => box.Message.Contains(m)) ? 7 : 6;
                            box.Close();
                        }
                        else
                        {
                            // Any other modal window is recorded by type name and title and
                            // closed, so it shows up in Messages instead of blocking the test.
                            Messages.Add(f.GetType().Name + ": " + f.Text);
                            f.Close();
                        }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                // Once disposed, the timer stops, and dialogs opened later are no longer answered.
                timer.Dispose();
            }
        }
    }
}
