/*
 * Drives the client's declaration and settings windows against a separate TVAN server process.
 * TVANServerFixture starts the TVANServer build on a free loopback port, and tests queue files in
 * its inbox or read what the client sent from its outbox. The test constructor makes a per-run
 * Data folder, points frmDeclaration's static paths and TVANUrl at it and at the server, and
 * creates an empty database. Record, Reply and Queue then seed records, replies and queued files.
 * Open shows the window while Dialogs, a timer-driven helper, answers each modal window and keeps
 * its text in Messages for the assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ESignLibrary;
using Microsoft.Win32;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// Starts stubs/TVANServer (built by the test project) on a free loopback port with its own
    /// inbox and outbox folders, and stops it at the end.
    /// </summary>
    public class TVANServerFixture : IDisposable
    {
        /// <summary>
        /// Set by the constructor and read by the tests: Url is the service address, Inbox and
        /// Outbox are the server's folders, and Root is the folder that holds stubs.
        /// </summary>
        public string Url, Inbox, Outbox, Root;
        private readonly string dir;
        private readonly Process server;

        public TVANServerFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(Root, "stubs", "TVANServer"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "TVANServer", "bin"), "TVANServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            dir = Path.Combine(Path.GetTempPath(), "oblero-tvan-" + Guid.NewGuid().ToString("N"));
            Inbox = Path.Combine(dir, "inbox");
            Outbox = Path.Combine(dir, "outbox");
            // Binding to port 0 lets the system pick a free port; it is released at once so the
            // server can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --inbox \"{2}\" --outbox \"{3}\"", dll, port, Inbox, Outbox)) { UseShellExecute = false });
            Url = "http://127.0.0.1:" + port + "/TVANService.asmx";
            // Polls up to 300 times at 100 ms, about 30 seconds, until a connection succeeds; if
            // the server never listens, the constructor simply returns and later calls fail.
            for (int i = 0; i < 300; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // The server is stopped and waited for before its folders are deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// P3: the TVAN settings window (frmCauHinh); P4-P6, P8-P11: the declaration window ("Tờ khai
    /// trình ký"); against the TVAN stand-in, with a test certificate of the tax code in the
    /// current user's store.
    /// </summary>
    public class DeclarationWindowTests : IClassFixture<TVANServerFixture>, IDisposable
    {
        const string MST = "0105555555";
        private readonly TVANServerFixture tvan;
        private readonly X509Certificate2 cert;
        private readonly string dir, run;

        public DeclarationWindowTests(TVANServerFixture tvan)
        {
            this.tvan = tvan;
            cert = Certificate(MST);
            // The fixture and its server are shared by every test in the class, so this tax code's
            // leftover inbox and outbox folders are cleared first.
            foreach (string d in new[] { Path.Combine(tvan.Inbox, MST), Path.Combine(tvan.Outbox, MST) })
                if (Directory.Exists(d)) Directory.Delete(d, true);
            // These static fields are shared by every window and test, so each test resets them to
            // the same start.
            frmMain.MSTDoanhNghiep = MST;
            frmMain.isFirstRun = false;
            frmDeclaration.isTest = false;
            frmDeclaration.isFastView = true;
            frmDeclaration.TVANUrl = tvan.Url;
            ClientConfiguration();
            // The company's folder as frmLogin sets it, under a folder of this run's own.
            run = @"\Data\run-" + Guid.NewGuid().ToString("N");
            // The database path is absolute, while filePDFpath stays relative to
            // Application.StartupPath, the form in which records store filePath.
            frmDeclaration.xmlDatabasePath = Application.StartupPath + run + @"\" + MST + @"\ManageDatabase.xml";
            frmDeclaration.filePDFpath = run + @"\" + MST + @"\FilePDF\";
            dir = Application.StartupPath + frmDeclaration.filePDFpath;
            Directory.CreateDirectory(dir);
            // Creates the empty database that the window loads.
            TVANClientXmlDBUtility.CreateDataXml(frmDeclaration.xmlDatabasePath);
            // The program reads HtmFile beside its start folder, which is the test host's here.
            Directory.CreateDirectory(Application.StartupPath + @"\HtmFile");
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HtmFile")))
                File.Copy(f, Path.Combine(Application.StartupPath, "HtmFile", Path.GetFileName(f)), true);
        }

        public void Dispose()
        {
            // Removes this run's folder and the HtmFile folder copied in the constructor.
            Directory.Delete(Application.StartupPath + run, true);
            Directory.Delete(Application.StartupPath + @"\HtmFile", true);
        }

        [Fact]
        public void P3_KiemTra_SavesTheAddressAndReachesTheServiceThere_OrSaysItCannot()
        {
            // The application's .config is saved as bytes and restored in finally, because the
            // check writes the URL into it.
            string config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
            byte[] saved = File.ReadAllBytes(config);
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // A port that was free a moment ago gives an address where nothing listens, for the
            // failing check.
            string nowhere = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/TVANService.asmx";
            l.Stop();
            // Program.Main makes myApp before any window.
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            try
            {
                using (Dialogs dialogs = new Dialogs())
                using (FenroTix.frmCauHinh frm = new FenroTix.frmCauHinh())
                {
                    frm.Show();
                    ((TextBox)Field(frm, "txtTVANServiceUrl")).Text = tvan.Url;
                    ((Button)Field(frm, "btKiemTraService")).PerformClick();
                    // A successful check shows exactly one message and also saves the URL into the
                    // config file.
                    Assert.Equal(new[] { "Kết nối TVAN thành công" }, dialogs.Messages);
                    Assert.Contains("<value>" + tvan.Url + "</value>", File.ReadAllText(config));

                    dialogs.Messages.Clear();
                    ((TextBox)Field(frm, "txtTVANServiceUrl")).Text = nowhere;
                    ((Button)Field(frm, "btKiemTraService")).PerformClick();
                    // The failure is shown through frmErrHandle, which Dialogs records prefixed
                    // with its type name.
                    Assert.StartsWith("frmErrHandle: Không kết nối được TVAN Service", Assert.Single(dialogs.Messages));
                }
            }
            finally
            {
                File.WriteAllBytes(config, saved);
            }
        }

        [Fact]
        public void P3_Dong_YesToSaveWithTheProxyAddressMissing_KeepsTheWindowOpen()
        {
            string config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
            byte[] saved = File.ReadAllBytes(config);
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            try
            {
                using (Dialogs dialogs = new Dialogs())
                using (FenroTix.frmCauHinh frm = new FenroTix.frmCauHinh())
                {
                    frm.Show();
                    ((RadioButton)Field(frm, "radioProxy")).Checked = true;
                    ((TextBox)Field(frm, "txtProxyName")).Text = "";
                    ((Button)Field(frm, "btDong")).PerformClick();
                    // Dialogs answers Yes to save, the missing proxy name is reported, and the
                    // window must stay open instead of closing.
                    Assert.Contains("Bạn chưa nhập địa chỉ Proxy", dialogs.Messages);
                    Assert.True(frm.Visible && !frm.IsDisposed);
                }
            }
            finally
            {
                File.WriteAllBytes(config, saved);
            }
        }

        [Fact]
        public void P4_Open_ListsPendingAndCompletedDeclarations()
        {
            // Arguments are id, isSign, status, sendType, year and period. Records 1 (status 0)
            // and 2 (status 1) are expected in the pending grid, 3 (status 2) in the completed
            // grid, and 4 (status -3) in neither.
            Record("1", "0", "0", "G1", "2025", "Q1");
            Record("2", "1", "1", "G1", "2025", "Q2");
            Record("3", "1", "2", "G1", "2025", "Q3");
            Record("4", "0", "-3", "G1", "2025", "Q4");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                Assert.Equal(new[] { "1", "2" }, Ids(frm, "dtgDeclaration"));
                Assert.Equal(new[] { "3" }, Ids(frm, "dtgDeclarationSend"));
                // The group box title carries the pending count, 2 here.
                Assert.Equal("Danh sách tờ khai trình ký (2)", ((GroupBox)Field(frm, "grbTKChuaNop")).Text);
            }
        }

        [Fact]
        public void P5_LayToKhai_FetchesQueuedDeclarationsOnce_AndShowsARefusedToken()
        {
            byte[] pdf = Pdf("to khai 1");
            byte[] xlsx = Encoding.ASCII.GetBytes("PK xlsx");
            // Each queued file gets a .info file of key=value lines; reference becomes the
            // record's REF.
            Queue("a.pdf", pdf, "name=Tờ khai GTGT\ntype=842\nyear=2025\nperiod=Q1\nreference=R1");
            Queue("b.xlsx", xlsx, "name=Phụ lục\ntype=842\nyear=2025\nperiod=Q1\nreference=R2");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, cert))
            {
                DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
                // Rows are sorted by REF because the grid's order is not under test.
                List<TVANClientXmlDB_File> files = grid.Rows.Cast<DataGridViewRow>().Select(r => (TVANClientXmlDB_File)r.DataBoundItem).OrderBy(f => f.REF).ToList();
                Assert.Equal(new[] { "R1", "R2" }, files.Select(f => f.REF));
                // Each fetched file is stored under filePDFpath with its bytes unchanged and its
                // extension kept.
                Assert.Equal(pdf, File.ReadAllBytes(Application.StartupPath + files[0].filePath));
                Assert.Equal(xlsx, File.ReadAllBytes(Application.StartupPath + files[1].filePath));
                Assert.StartsWith(frmDeclaration.filePDFpath, files[1].filePath);
                Assert.EndsWith(".xlsx", files[1].filePath);
                // The server moves delivered files into delivered, so a second fetch finds nothing
                // new and the grid keeps 2 rows.
                Assert.True(File.Exists(Path.Combine(tvan.Inbox, MST, "delivered", "a.pdf")));
                Assert.True(File.Exists(Path.Combine(tvan.Inbox, MST, "delivered", "b.xlsx")));

                dialogs.Pick = cert;
                ((Button)Field(frm, "btnLayTrinhky")).PerformClick();
                Assert.Contains("Không có tờ khai trình ký", dialogs.Messages);
                Assert.Equal(2, grid.Rows.Count);

                // A certificate issued for a different tax code is expected to give the
                // certificate message instead of a fetch.
                dialogs.Pick = Certificate("KHONGCO");
                ((Button)Field(frm, "btnLayTrinhky")).PerformClick();
                Assert.Contains("Chứng thư số không có mã số thuế", dialogs.Messages);
            }
        }

        [Fact]
        public void P5_Register_AppendedRecordReadsBackItsXmlNameXmlPathDateSignAndName()
        {
            // The name holds an ampersand, so the round trip also covers XML escaping.
            TVANClientXmlDB_File f = new TVANClientXmlDB_File { id = "1", REF = "R1", name = "Tờ khai A & B", xmlName = "tk.xml", xmlPath = @"\XML\tk.xml", dateSign = "01/01/2026 14:00:00", _status = "0" };
            TVANClientXmlDBUtility.AppendFileToDataTraVeXML(frmDeclaration.xmlDatabasePath, f);
            TVANClientXmlDB_File back = TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "1");
            Assert.Equal(new[] { "tk.xml", @"\XML\tk.xml", "01/01/2026 14:00:00", "Tờ khai A & B" }, new[] { back.xmlName, back.xmlPath, back.dateSign, back.name });
        }

        [Fact]
        public void P6_Xem_ShowsAFetchedPdfInTheViewer()
        {
            File.WriteAllBytes(dir + "a.pdf", Pdf("to khai 1"));
            // The viewer message counts the pages of the viewer's first control, as Dialogs
            // records it.
            Record("1", "0", "0", "G1", "2025", "Q1", "a.pdf", "0");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                ((Button)Field(frm, "btnView")).PerformClick();
                Assert.Contains("frmViewPdf: 1 trang", dialogs.Messages);
            }
        }

        [Fact]
        public void P6_Xem_XmlGoesToTheViewerOrNotice_ReplyThroughItsStylesheetOr999Variant_MissingFileSaysSo()
        {
            File.WriteAllText(dir + "tk.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><HSoThueDTu/>");
            File.WriteAllText(dir + "tb.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><DATA><HEADER><TRAN_CODE>TBAO</TRAN_CODE><MSG_ID>1</MSG_ID></HEADER><BODY><NOI_DUNG>Chấp nhận tờ khai</NOI_DUNG></BODY></DATA>");
            // Records 1, 2 and 4 are XML files (fileType 3) with different sendType values; record
            // 3 points at a pdf that does not exist.
            Record("1", "0", "0", "G1", "2025", "Q1", "tk.xml", "3");
            Record("2", "0", "0", "G14", "2025", "Q1", "tb.xml", "3");
            Record("3", "0", "0", "G1", "2025", "Q1", "gone.pdf", "0");
            File.WriteAllText(dir + "loi.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><DATA><HEADER><TRAN_CODE>TBAO</TRAN_CODE><MSG_ID>999</MSG_ID></HEADER><BODY><LOI>Sai mã số thuế</LOI></BODY></DATA>");
            Record("4", "0", "0", "G15", "2025", "Q1", "loi.xml", "3");
            string viewer = Path.Combine(Path.GetTempPath(), "iTaxViewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(viewer);
            // A copy of the Launcher stub named iTaxViewer.exe serves as the viewer, and the test
            // later waits for an iTaxViewer.log beside it.
            File.Copy(Directory.GetFiles(Path.Combine(tvan.Root, "stubs", "Launcher", "bin"), "Launcher.exe", SearchOption.AllDirectories)[0], Path.Combine(viewer, "iTaxViewer.exe"));
            const string key = @"SOFTWARE\Classes\iTaxViewerFile\DefaultIcon";
            object registered = null;
            // Any existing default value of the key is kept and put back in finally; the key tree
            // is deleted first so that the first click finds no viewer registered.
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                if (k != null) registered = k.GetValue("");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\iTaxViewerFile", false);
            try
            {
                using (Dialogs dialogs = new Dialogs())
                using (frmDeclaration frm = Open(dialogs, null))
                {
                    DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
                    Button xem = (Button)Field(frm, "btnView");
                    grid.Rows[0].Selected = true;
                    xem.PerformClick();
                    Assert.Contains("frmThongBaoCaiDatITaxViewer: Thông báo cài đặt iTaxViewer", dialogs.Messages);

                    using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                        k.SetValue("", Path.Combine(viewer, "iTaxViewer.exe") + ",0");
                    xem.PerformClick();
                    string log = Path.Combine(viewer, "iTaxViewer.log");
                    // Waits up to about 10 seconds for the launched process to write its log.
                    for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(100);
                    Assert.Contains(frmDeclaration.filePDFpath + "tk.xml", File.ReadAllText(log));

                    grid.Rows[1].Selected = true;
                    xem.PerformClick();
                    // The reply with MSG_ID 1 opens frmViewXml, whose control text lists element
                    // paths with tab-separated values.
                    Assert.Contains(dialogs.Messages, m => m.StartsWith("frmViewXml: Thông báo của cơ quan thuế") && m.Contains("BODY/NOI_DUNG\tChấp nhận tờ khai"));

                    grid.Rows[2].Selected = true;
                    xem.PerformClick();
                    Assert.Equal("Không có file đính kèm", dialogs.Messages.Last());

                    grid.Rows[3].Selected = true;
                    xem.PerformClick();
                    // The reply with MSG_ID 999 gives the error notice instead.
                    Assert.StartsWith("frmViewXml: Thông báo lỗi", dialogs.Messages.Last());
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\iTaxViewerFile", false);
                if (registered != null)
                    using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.SetValue("", registered);
                Directory.Delete(viewer, true);
            }
        }

        [Fact]
        public void P8_GuiKetQua_ReturnsTickedSignedDeclarations_AndNothingWhenNoneTicked()
        {
            byte[] signed = Pdf("da ky");
            File.WriteAllBytes(dir + "a.pdf", signed);
            Record("1", "1", "1", "G1", "2025", "Q1", "a.pdf", "0");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                Button gui = (Button)Field(frm, "btnGuiketQua");
                gui.PerformClick();
                // With nothing ticked nothing is sent, so the outbox folder is never created.
                Assert.False(Directory.Exists(Path.Combine(tvan.Outbox, MST)));

                ((DataGridView)Field(frm, "dtgDeclaration")).Rows[0].Cells[0].Value = true;
                // An account that the service refuses asks for the account, and sends nothing.
                Directory.CreateDirectory(Path.Combine(tvan.Inbox, MST));
                File.WriteAllText(Path.Combine(tvan.Inbox, MST, "account"), "mat khau khac");
                gui.PerformClick();
                Assert.Contains(dialogs.Messages, m => m.StartsWith("frmNhapTaiKhoan"));
                Assert.False(Directory.Exists(Path.Combine(tvan.Outbox, MST)));
                // Removing the account file lets the next send through.
                File.Delete(Path.Combine(tvan.Inbox, MST, "account"));

                ((DataGridView)Field(frm, "dtgDeclaration")).Rows[0].Cells[0].Value = true;
                gui.PerformClick();
                Assert.True(Directory.Exists(Path.Combine(tvan.Outbox, MST)), string.Join("|", dialogs.Messages));
                // Exactly one pdf must be sent, byte for byte the signed file, together with an
                // .envelope.xml carrying the REF and a .confirmed marker.
                string[] sent = Directory.GetFiles(Path.Combine(tvan.Outbox, MST), "*.pdf");
                Assert.Single(sent);
                Assert.Equal(signed, File.ReadAllBytes(sent[0]));
                XmlDocument envelope = new XmlDocument();
                envelope.Load(sent[0].Replace(".pdf", ".envelope.xml"));
                Assert.Equal("REF-1", envelope.SelectSingleNode("Envelope/Header/Subject/reference").InnerText);
                Assert.True(File.Exists(sent[0].Replace(".pdf", ".confirmed")));
                // After sending, the status becomes 2, which moves the record from the pending
                // grid to the completed one.
                Assert.Equal("2", TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "1")._status);
                Assert.Empty(Ids(frm, "dtgDeclaration"));
                ((TabControl)Field(frm, "tabControl1")).SelectedIndex = 1;
                Assert.Equal(new[] { "1" }, Ids(frm, "dtgDeclarationSend"));
            }
        }

        [Fact]
        public void P8_GuiKetQua_SignsATickedUnsignedXmlBeforeReturningIt()
        {
            File.WriteAllText(dir + "tk.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><HSoThueDTu><maTKhai>842</maTKhai></HSoThueDTu>");
            Record("1", "0", "0", "G1", "2025", "Q1", "tk.xml", "3");
            // Signing asks the service for the time first.
            new FenroTix.TVAN.TVANService { Url = tvan.Url }.GetCurrentDateTime();
            // The TVANService call above brings in System.Web, so the client configuration system
            // is put back before the window reads its settings.
            ClientConfiguration();
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                ((DataGridView)Field(frm, "dtgDeclaration")).Rows[0].Cells[0].Value = true;
                dialogs.Pick = cert;
                ((Button)Field(frm, "btnGuiketQua")).PerformClick();
                Assert.True(Directory.Exists(Path.Combine(tvan.Outbox, MST)), string.Join("|", dialogs.Messages));
                string sent = Directory.GetFiles(Path.Combine(tvan.Outbox, MST), "*.xml").Single(p => !p.EndsWith(".envelope.xml"));
                XmlDocument doc = new XmlDocument();
                doc.Load(sent);
                // Exactly one XML-DSig Signature element must be in the sent file.
                Assert.Equal(1, doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#").Count);
            }
        }

        [Fact]
        public void P8_KiemTraNghiepVu_FirstRegistrationWithNoReplyYet_SaysSo()
        {
            // One type 200 record of sendType G12 with no reply file written.
            Record("1", "0", "0", "G12", "2025", "Q1", type: "200");
            frmDeclaration.xmlKetQuaDatabasePath = Application.StartupPath + run + @"\KetQua";
            Assert.Equal("Chua dang ky nop ho so thue qua TVAN", TVANClientXmlDBUtility.KiemTraNghiepVu(Sending("1")));
        }

        [Fact]
        public void P8_KiemTraNghiepVu_TakesTheLatestFilingByDayFirstDates_OnAMonthFirstCulture()
        {
            // Both filed records carry day-first ngayKeKhai values, and the first one's day is
            // above 12, so it cannot be read month-first under en-US. Record 2 is the later one
            // and its reply carries errorCode E01, while record 1's carries none; the expected
            // message follows from record 2 being taken.
            Record("1", "1", "10", "G12", "2025", "Q1", type: "200", ngayKeKhai: "13/01/2026 08:00:00");
            Record("2", "1", "10", "G12", "2025", "Q1", type: "200", ngayKeKhai: "20/01/2026 14:00:00");
            Record("3", "0", "0", "G12", "2025", "Q1", type: "201");
            frmDeclaration.xmlKetQuaDatabasePath = Application.StartupPath + run + @"\KetQua";
            Reply("REF-1", "", "");
            Reply("REF-2", "", "E01");
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("Chua dang ky su dung TVAN", TVANClientXmlDBUtility.KiemTraNghiepVu(Sending("3")));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void P8_SoSanhKyKeKhai_ComparesPeriodNumbers()
        {
            // The period in parentheses is compared as a number: 10 against 9 gives false and 9
            // against 10 gives true. As text, "10" sorts before "9", which would reverse both
            // results.
            Assert.False(TVANClientXmlDBUtility.SoSanhKyKeKhai("842:02(10/2025)", "842", "9", "2025"));
            Assert.True(TVANClientXmlDBUtility.SoSanhKyKeKhai("842:02(9/2025)", "842", "10", "2025"));
        }

        [Fact]
        public void P9_TuChoiKy_RefusesTickedDeclarationsAtTheService()
        {
            Queue("a.pdf", Pdf("to khai"), "reference=R1");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, cert))
            {
                Button tuChoi = (Button)Field(frm, "btTuChoi");
                tuChoi.PerformClick();
                // With nothing ticked the window only warns.
                Assert.Contains("Bạn phải chọn các tờ khai từ chối ký.", dialogs.Messages);

                DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
                string id = Ids(frm, "dtgDeclaration").Single();
                grid.Rows[0].Cells[0].Value = true;
                dialogs.Pick = cert;
                tuChoi.PerformClick();
                Assert.Contains("Đã từ chối ký các tờ khai được chọn", dialogs.Messages);
                // The server moves refused files into refused, and the record's status becomes -3,
                // which keeps it out of the pending grid as in P4.
                Assert.True(File.Exists(Path.Combine(tvan.Inbox, MST, "refused", "a.pdf")));
                Assert.Equal("-3", TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, id)._status);
                Assert.Empty(Ids(frm, "dtgDeclaration"));
            }
        }

        [Fact]
        public void P10_LocToKhai_NarrowsTheCompletedListByYearPeriodAndType()
        {
            Record("1", "1", "2", "G1", "2025", "Q1");
            Record("2", "1", "2", "G1", "2024", "Q1");
            Record("3", "1", "2", "G1", "2025", "Q2");
            Record("4", "1", "2", "G2", "2025", "Q1");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                // Only record 1 matches 2025, Q1 and the type at index 1: record 2 differs by
                // year, 3 by period and 4 by sendType.
                Assert.Equal(new[] { "1", "2", "3", "4" }, Ids(frm, "dtgDeclarationSend").OrderBy(i => i));
                ((ComboBox)Field(frm, "cmbNam")).SelectedItem = 2025;
                ((ComboBox)Field(frm, "cmbKy")).SelectedItem = "Q1";
                ((ComboBox)Field(frm, "cmbLoaiTK")).SelectedIndex = 1;
                ((Button)Field(frm, "btLoc")).PerformClick();
                Assert.Equal(new[] { "1" }, Ids(frm, "dtgDeclarationSend"));
            }
        }

        [Fact]
        public void P10_Replies_FilteredByResultCode()
        {
            Record("1", "1", "2", "G1", "2025", "Q1");
            frmDeclaration.xmlKetQuaDatabasePath = Application.StartupPath + run + @"\KetQua";
            Reply("REF-1", "842:02", "");
            TVANClientXmlDB_File f = TVANClientXmlDBUtility.GetFileFromID(frmDeclaration.xmlDatabasePath, "1");
            // The filter is a condition on the reply's result code: "842:02" matches the one reply
            // and "842:03" matches none.
            Assert.Single(TVANClientXmlDBUtility.GetDataTraVeFromXML(f, "='842:02'"));
            Assert.Empty(TVANClientXmlDBUtility.GetDataTraVeFromXML(f, "='842:03'"));
        }

        [Fact]
        public void P11_Chon_TicksAllThenNone_AndDongCloses()
        {
            Record("1", "0", "0", "G1", "2025", "Q1");
            Record("2", "0", "0", "G1", "2025", "Q2");
            using (Dialogs dialogs = new Dialogs())
            using (frmDeclaration frm = Open(dialogs, null))
            {
                DataGridView grid = (DataGridView)Field(frm, "dtgDeclaration");
                // The select-all link has no button to click, so its handler is found by name and
                // invoked with null sender and arguments; each call flips every tick.
                MethodInfo chon = frm.GetType().GetMethod("linkLabel1_LinkClicked", BindingFlags.Instance | BindingFlags.NonPublic);
                chon.Invoke(frm, new object[] { null, null });
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.True((bool)r.Cells[0].Value));
                chon.Invoke(frm, new object[] { null, null });
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.False((bool)r.Cells[0].Value));
                ((Button)Field(frm, "btDong")).PerformClick();
                Assert.True(frm.IsDisposed || !frm.Visible);
            }
        }

        /// <summary>
        /// Under the test host, Mono's System.Web (first used by TVANService) puts in a
        /// configuration system that finds no appSettings, which TaoMsg reads; ObleRo.exe reads
        /// them from its .config. The client one is put back.
        /// </summary>
        static void ClientConfiguration()
        {
            // configSystem is a private static field of ConfigurationManager. When it holds
            // another system type, a new ClientConfigurationSystem is made through its non-public
            // constructor.
            FieldInfo system = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            if (system != null && system.GetValue(null).GetType().Name != "ClientConfigurationSystem")
                system.SetValue(null, Activator.CreateInstance(typeof(System.Configuration.ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
        }

        /// <summary>
        /// Opens the window as the menu does; its load-time fetch picks pick (cancelled when null).
        /// </summary>
        static frmDeclaration Open(Dialogs dialogs, X509Certificate2 pick)
        {
            // Pick must be set before Show because the fetch runs while the window loads. It is
            // cleared afterwards so that later pickers cancel unless a test sets Pick again.
            dialogs.Pick = pick;
            frmDeclaration frm = new frmDeclaration();
            frm.Show();
            dialogs.Pick = null;
            return frm;
        }

        /// <summary>
        /// Adds a record the way GetTrinhKy stores a fetched declaration.
        /// </summary>
        static void Record(string id, string isSign, string status, string sendType, string year, string period, string file = "", string fileType = "0", string type = "842", string ngayKeKhai = null)
        {
            TVANClientXmlDB_File f = new TVANClientXmlDB_File();
            f.id = id;
            f.REF = "REF-" + id;
            f.fileType = fileType;
            // filePath is filePDFpath plus file, so an empty file leaves just the folder path.
            f.filePath = frmDeclaration.filePDFpath + file;
            f.sendType = sendType;
            f.type = type;
            f.sendFunction = "";
            f.name = "Tờ khai " + id;
            f.year = year;
            f.period = period;
            // The default ngayKeKhai varies its last digit with the id, so records with one-digit
            // ids differ in time.
            f.ngayKeKhai = ngayKeKhai ?? "01/01/2026 08:00:0" + id;
            f._isSign = isSign;
            f._status = status;
            TVANClientXmlDBUtility.AppendFileToDataTraVeXML(frmDeclaration.xmlDatabasePath, f);
        }

        /// <summary>
        /// Writes the TVAN replies to the record REF: one reply with these codes.
        /// </summary>
        static void Reply(string REF, string resultCode, string errorCode)
        {
            Directory.CreateDirectory(frmDeclaration.xmlKetQuaDatabasePath);
            // One reply file per REF is written under xmlKetQuaDatabasePath, with resultCode both
            // at the top and in the single content entry.
            File.WriteAllText(frmDeclaration.xmlKetQuaDatabasePath + @"\" + REF + ".xml", "<DeclarationGets><ref>" + REF + "</ref><resultCode>" + resultCode + "</resultCode><Contents><content><loai>;200</loai><Root/><path/><ngaynhan/><resultText/><resultCode>"
                + resultCode + "</resultCode><errorText/><errorCode>" + errorCode + "</errorCode></content></Contents></DeclarationGets>");
        }

        /// <summary>
        /// The send list KiemTraNghiepVu takes, holding the record id.
        /// </summary>
        static SortedList Sending(string id)
        {
            SortedList list = new SortedList();
            // Keyed by the id; the ArrayList holds an empty string, an empty byte array, the name
            // and the id again, in that order.
            list.Add(id, new ArrayList { "", new byte[0], "Tờ khai " + id, id });
            return list;
        }

        void Queue(string name, byte[] content, string info)
        {
            string d = Path.Combine(tvan.Inbox, MST);
            Directory.CreateDirectory(d);
            File.WriteAllBytes(Path.Combine(d, name), content);
            // The .info file sits beside the queued file under the same name plus .info.
            File.WriteAllText(Path.Combine(d, name + ".info"), info);
        }

        static string[] Ids(frmDeclaration frm, string grid)
        {
            // Reads each row's bound TVANClientXmlDB_File in grid order.
            return ((DataGridView)Field(frm, grid)).Rows.Cast<DataGridViewRow>().Select(r => ((TVANClientXmlDB_File)r.DataBoundItem).id).ToArray();
        }

        static byte[] Pdf(string text)
        {
            // Builds a one-page PDF in memory with iTextSharp; the bytes are taken after Close has
            // finished the document.
            MemoryStream ms = new MemoryStream();
            iTextSharp.text.Document doc = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph(text));
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// The test certificate whose subject holds "MST:" + mst (tests/make-test-cert.sh).
        /// </summary>
        static X509Certificate2 Certificate(string mst)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "tests", "make-test-cert.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            // The script runs to completion before the store is read; First throws when no
            // certificate with a private key has "MST:" plus the code in its subject.
            Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "tests", "make-test-cert.sh") + "\" " + mst) { UseShellExecute = false }).WaitForExit();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2 c = store.Certificates.Cast<X509Certificate2>().First(x => x.Subject.Contains("MST:" + mst) && x.HasPrivateKey);
            store.Close();
            return c;
        }

        static object Field(object o, string name)
        {
            // Reads a private instance field, such as a designer control, by name; an unknown name
            // makes GetField return null and the call throw.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Answers the windows the declaration window opens: the certificate pick (Pick, or cancel
        /// when null), the message boxes (Yes), and closes every other window, keeping what each
        /// showed in Messages.
        /// </summary>
        class Dialogs : IDisposable
        {
            public X509Certificate2 Pick;
            public List<string> Messages = new List<string>();
            /// <summary>
            /// A System.Windows.Forms.Timer, so Tick runs on the UI thread, including while a modal
            /// window's loop is running.
            /// </summary>
            private Timer timer = new Timer();

            public Dialogs()
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // OpenForms is copied to a list because closing forms changes the collection
                    // while it is walked.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Only visible modal windows are handled, so the window under test is left
                        // alone.
                        if (!f.Visible || !f.Modal) continue;
                        if (f is frmDanhSachChuKySo)
                        {
                            ListView list = f.Controls.OfType<ListView>().Single();
                            foreach (ListViewItem item in list.Items)
                                item.Selected = Pick != null && ((X509Certificate2)item.Tag).SerialNumber == Pick.SerialNumber;
                            (Pick != null ? f.AcceptButton : f.CancelButton).PerformClick();
                            continue;
                        }
                        if (f is TSD.Util.frmMsgBox)
                        {
                            Messages.Add(((TSD.Util.frmMsgBox)f).Message);
                            ((TSD.Util.frmMsgBox)f).ResultMessage = 6;
                        }
                        else if (f is TSD.Util.frmErrHandle)
                            Messages.Add("frmErrHandle: " + ((TSD.Util.frmErrHandle)f).msgError + ": " + ((TSD.Util.frmErrHandle)f).ex);
                        else if (f is frmViewPdf)
                            Messages.Add("frmViewPdf: " + f.Controls[0].Controls.Count + " trang");
                        else
                            Messages.Add(f.GetType().Name + ": " + (f is frmViewXml ? f.Controls[0].Text : f.Text));
                        // Every recorded window is closed after its text is taken, so the modal
                        // call returns to the code under test.
                        f.Close();
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
