/*
 * Tests of login and startup: ValidateTaxCode's check digit, the login form creating a company
 * index, frmMain's private ConvertData copying the shared index, and quitting from the first login
 * window. Statics on frmMain and frmDeclaration are set before any form is built, because the
 * forms read them. Private members are reached by reflection. The last test runs ObleRo.exe as a
 * child process through UpdateHelpTests.StartObleRo and sends key presses to it with xdotool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// P2: logging in by tax code, as frmMain's KhoiTao runs it; P11: quitting at the first login.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ValidateTaxCode_ChecksTheTenthDigit()
        {
            // "0123456787" passes, and changing only its tenth digit to 8 fails.
            Assert.True(TVANClientXmlDBUtility.ValidateTaxCode("0123456787"));
            Assert.False(TVANClientXmlDBUtility.ValidateTaxCode("0123456788"));
            // A branch suffix is accepted with three digits ("-001") and refused with two ("-01").
            Assert.True(TVANClientXmlDBUtility.ValidateTaxCode("0123456787-001"));
            Assert.False(TVANClientXmlDBUtility.ValidateTaxCode("0123456787-01"));
        }

        [Fact]
        public void Login_WithAValidTaxCode_CreatesTheRecordFile()
        {
            string mst = "0123456787";
            string dir = Path.Combine(Path.GetTempPath(), "oblero-login-" + Guid.NewGuid().ToString("N"));
            // The placeholder "MST" in both the static and the path is what the login is expected
            // to replace with the entered code: the test then looks for the file under Data\<mst>.
            frmMain.MSTDoanhNghiep = "MST";
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            frmDeclaration.xmlDatabasePath = dir + @"\Data\MST\ManageDatabase.xml";
            using (FenroTix.frmLogin frm = new FenroTix.frmLogin())
            {
                // The form is shown so its controls are created before the private fields are
                // used.
                frm.Show();
                ((ComboBox)Field(frm, "cmbMST")).Text = mst;
                ((Button)Field(frm, "btLogin")).PerformClick();
                // isClose stays false after a successful login.
                Assert.False(frm.isClose);
            }
            Assert.Equal(mst, frmMain.MSTDoanhNghiep);
            string db = Path.Combine(dir, "Data", mst, "ManageDatabase.xml");
            Assert.True(File.Exists(db));
            XmlDocument doc = new XmlDocument();
            doc.Load(db);
            // The created index has the Years node under /Envelope/Database.
            Assert.NotNull(doc.SelectSingleNode("/Envelope/Database/Years"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Login_CopiesTheOldSharedDataIntoAnEmptyCompanyDatabaseOnly()
        {
            string mst = "0123456787";
            // Both paths sit under the test host's folder, where ConvertData looks.
            string db = Path.Combine(Application.StartupPath, "Data", mst, "ManageDatabase.xml");
            string shared = Path.Combine(Application.StartupPath, "Data", "ManageDatabase.xml");
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            MethodInfo convert = typeof(frmMain).GetMethod("ConvertData", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                TVANClientXmlDBUtility.CreateDataXml(db);
                // Record "cu" is written to the company file first, so copying that file gives a
                // shared index containing it.
                TVANClientXmlDBUtility.AppendFileToDataTraVeXML(db, new TVANClientXmlDB_File { id = "cu", _status = "0" });
                // Copied outside Mono: beside a "data" folder, Mono's path mapping may put a new
                // file of "Data" there.
                Process.Start("cp", "\"" + db + "\" \"" + shared + "\"").WaitForExit();
                // The company's database as the login makes it: empty.
                TVANClientXmlDBUtility.CreateDataXml(db);
                using (frmMain main = new frmMain())
                {
                    convert.Invoke(main, new object[] { mst });
                    // The first call copied the shared record into the empty company file.
                    Assert.NotNull(TVANClientXmlDBUtility.GetFileFromID(db, "cu"));
                    // The company file now holds only "moi". The second call must leave a
                    // non-empty database as it is.
                    TVANClientXmlDBUtility.CreateDataXml(db);
                    TVANClientXmlDBUtility.AppendFileToDataTraVeXML(db, new TVANClientXmlDB_File { id = "moi", _status = "0" });
                    convert.Invoke(main, new object[] { mst });
                }
                Assert.NotNull(TVANClientXmlDBUtility.GetFileFromID(db, "moi"));
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so the shared file cannot leak into
                // later tests.
                File.Delete(shared);
                Directory.Delete(Path.GetDirectoryName(db), true);
            }
        }

        [Fact]
        public void P11_QuitAtTheFirstLogin_EndsTheProgramWithNoErrorBox()
        {
            // ObleRo.exe runs as a child under mono, driven through X as a user clicks: "Đóng" (Alt+G)
            // in "Đăng nhập", then "Có" (after "Không") in "Thông báo". An error box would keep it open.
            string reg = Path.Combine(Path.GetTempPath(), "oblero-reg-" + Guid.NewGuid().ToString("N"));
            using (Process p = UpdateHelpTests.StartObleRo(reg))
            {
                // The searches use ASCII substrings of the two window titles. --sync waits until
                // the login window exists.
                Assert.True(Xdotool("search --sync --name \"ng nh\""));
                // Alt+G is pressed up to 10 times, one second apart, until the confirmation window
                // is found.
                for (int i = 0; i < 10 && !Xdotool("search --name \"ng b\""); i++)
                {
                    Xdotool("key alt+g");
                    System.Threading.Thread.Sleep(1000);
                }
                Xdotool("key Tab space");
                // The wait is 20 seconds. A process that has not ended is killed so the test
                // leaves nothing running.
                bool ended = p.WaitForExit(20000);
                if (!ended) p.Kill();
                Assert.True(ended);
                Assert.Equal(0, p.ExitCode);
            }
            if (Directory.Exists(reg)) Directory.Delete(reg, true);
        }

        static bool Xdotool(string args)
        {
            // Standard output is read to the end before waiting, so a full pipe cannot block the
            // child.
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                x.StandardOutput.ReadToEnd();
                // Only a zero exit code within 60 seconds counts as success.
                if (!x.WaitForExit(60000)) x.Kill();
                return x.HasExited && x.ExitCode == 0;
            }
        }

        internal static object Field(object o, string name)
        {
            // The field is looked up whether public or not. An unknown name gives null from
            // GetField and an exception on GetValue.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }
    }
}
