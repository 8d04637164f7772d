using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using ETAXSIGNManualUpdate;
using ETAXSIGNUpdater;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// P1 (the update step at start), P12 "Cập nhật phiên bản mới", P13 "Trợ giúp qua TeamViewer",
    /// P14 "Hướng dẫn". The update and download sites are stubs/UpdateSite, reached through
    /// http_proxy as ./start does; the programs they serve are the Launcher stand-in. The forms
    /// run in this process, whose Application.StartupPath is the test host's folder: the files the
    /// program keeps beside itself are put there for the test and taken away after it.
    /// </summary>
    public class UpdateHelpTests
    {
        /// <summary>
        /// Downloaded updates and their logs land in this folder beside the test host.
        /// </summary>
        static readonly string Upd = Path.Combine(Application.StartupPath, "Update");
        /// <summary>
        /// The program's own build output (ObleRo.exe, Update\ETAXSIGNUpdater.exe, huongdan\).
        /// </summary>
        static readonly string Prog = Path.Combine(Root(), "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name);
        /// <summary>
        /// Every download is a copy of this file. A byte comparison shows a download arrived, and a
        /// line in its log shows it was started.
        /// </summary>
        static readonly string Launcher = Path.Combine(Prog, "Update", "ETAXSIGNUpdater.exe");

        [Fact]
        public void P12_NewerUpdate_IsDownloadedRecordedAndStarted()
        {
            // The site advertises 15/06/2021 as the newest date, and the form is expected to
            // download the update and store that date as DateDownload.
            string www = Site("15/06/2021");
            // The current value is kept so the finally block can restore it.
            string saved = GlobalProject.RegReadRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "DateDownload");
            using (new Beside(Upd))
            using (UpdateSite site = new UpdateSite(www))
            {
                try
                {
                    // An empty result means no window other than the update form appeared, so
                    // there was no error box.
                    Assert.Empty(Menu("cậpNhậtPhiênBảnMớiToolStripMenuItem1_Click", f => Call(f, "btnCapNhat_Click")));
                    Assert.Contains("GET https://update.example/etaxsign/ETAXSIGNUpdate.exe -> 200 OK", site.Log);
                    Assert.Equal("15/06/2021", GlobalProject.RegReadRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "DateDownload"));
                    Assert.Equal(File.ReadAllBytes(Launcher), File.ReadAllBytes(Path.Combine(Upd, "ETAXSIGNUpdate.exe")));
                    // One line means the downloaded program was started exactly once.
                    Assert.Equal(1, LogLines("ETAXSIGNUpdate"));
                }
                finally
                {
                    // The value is restored if one existed, and otherwise deleted so the machine
                    // is left as it was.
                    if (saved.Length > 0)
                        GlobalProject.RegWriteRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "DateDownload", saved);
                    else
                        using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + GlobalProject.Reg_Key_ECUSVAR, true))
                            k.DeleteValue("DateDownload", false);
                    // These are the files the download and its launch left in the Update folder.
                    Clean("ETAXSIGNUpdate.exe", "ETAXSIGNUpdateTempt.exe", "ETAXSIGNUpdate.log");
                }
            }
        }

        [Fact]
        public void P12_NoNewerUpdate_SaysSo_SiteDown_ShowsErrorAndStaysUsable()
        {
            using (new Beside(Upd))
            using (UpdateSite site = new UpdateSite(Site("01/01/2020")))
            {
                string msg = null;
                // The message is read inside act because Menu closes the form after act returns.
                Assert.Empty(Menu("cậpNhậtPhiênBảnMớiToolStripMenuItem1_Click", f =>
                {
                    Call(f, "btnCapNhat_Click");
                    msg = Control(f, "txtMsg").Text;
                }));
                Assert.Contains("đã là phiên bản mới nhất, không cần cập nhật", msg);
                // When the date is not newer, nothing is downloaded.
                Assert.False(File.Exists(Path.Combine(Upd, "ETAXSIGNUpdate.exe")));

                // After Stop the proxy points at a port where nothing answers, so the next check
                // fails.
                site.Stop();
                bool usable = false;
                string[] errors = Menu("cậpNhậtPhiênBảnMớiToolStripMenuItem1_Click", f =>
                {
                    Call(f, "btnCapNhat_Click");
                    // The form must still be open with both buttons enabled after the error.
                    usable = !f.IsDisposed && Control(f, "cmdCapNhat").Enabled && Control(f, "cmdDong").Enabled;
                });
                // The error window is recognised by its type name, which Menu records.
                Assert.Contains(errors, e => e.StartsWith("frmErrHandle"));
                Assert.True(usable);
            }
        }

        [Fact]
        public void P13_TeamViewer_DownloadedAndStarted_ThenStartedAtOnce()
        {
            // With no version file in the site, only the download folder matters.
            string www = Site(null);
            Directory.CreateDirectory(Path.Combine(www, "downloads.example"));
            File.Copy(Launcher, Path.Combine(www, "downloads.example", "TeamViewerQS.exe"));
            using (new Beside(Upd))
            {
                // The program's forms run with an entry assembly (ObleRo.exe); the test domain gets
                // one by running the Launcher stand-in in it.
                if (Assembly.GetEntryAssembly() == null)
                {
                    AppDomain.CurrentDomain.ExecuteAssembly(Launcher);
                    File.Delete(Path.ChangeExtension(Launcher, ".log"));
                }
                using (UpdateSite site = new UpdateSite(www))
                {
                    Assert.Empty(Menu("trợGiúpQuaTeamViewerToolStripMenuItem_Click", f => Call(f, "btnCapNhat_Click")));
                    Assert.Contains("GET https://downloads.example/TeamViewerQS.exe -> 200 OK", site.Log);
                }
                // The first click downloaded the file and started it once.
                Assert.Equal(1, LogLines("TeamViewerQS"));

                // The site is already disposed and no act is given, so a second log line shows the
                // saved file was started without a download.
                string[] dialogs = Menu("trợGiúpQuaTeamViewerToolStripMenuItem_Click", null);
                Assert.Equal(2, LogLines("TeamViewerQS"));
                Assert.Empty(dialogs);
                Clean("TeamViewerQS.exe", "TeamViewerQS.log");
            }
        }

        [Fact]
        public void P1_RecordedNewerDownload_StartsUpdaterAndEnds_OnlyOnce()
        {
            // ObleRo.exe runs as a child under mono, with its own registry folder.
            string reg = Path.Combine(Path.GetTempPath(), "oblero-reg-" + Guid.NewGuid().ToString("N"));
            // This follows mono's registry layout: the value file for
            // LocalMachine\software\ecusvar, which the child reads for DateDownload.
            string key = Path.Combine(reg, "LocalMachine", "software", "ecusvar");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"DateDownload\" type=\"string\">15/06/2021</value></values>");
            string upd = Path.Combine(Prog, "Update");
            File.Copy(Launcher, Path.Combine(upd, "ETAXSIGNUpdateAuto.exe"), true);
            try
            {
                using (Process p = StartObleRo(reg))
                {
                    bool ended = p.WaitForExit(60000);
                    if (!ended) p.Kill();
                    Assert.True(ended);
                    Assert.Equal(0, p.ExitCode);
                }
                // Exactly one start after the first run.
                Assert.Equal(1, LogLines(upd, "ETAXSIGNUpdateAuto", 10));
                // The first run wrote an UpdateDownload value. That is what keeps the second start
                // from running the update again.
                Assert.Contains("UpdateDownload", File.ReadAllText(Path.Combine(key, "values.xml")));

                using (Process p = StartObleRo(reg))
                {
                    // The second start goes on to the main window, which starts the auto-updater.
                    bool loaded = LogLines(upd, "ETAXSIGNUpdater", 60) > 0;
                    if (!p.HasExited) p.Kill();
                    Assert.True(loaded);
                }
                // Still one line, so the second start did not run the auto-update again.
                Assert.Equal(1, LogLines(upd, "ETAXSIGNUpdateAuto", 10));
            }
            finally
            {
                foreach (string f in new[] { "ETAXSIGNUpdateAuto.exe", "ETAXSIGNUpdateAuto.log", "ETAXSIGNUpdater.log" })
                    File.Delete(Path.Combine(upd, f));
                Directory.Delete(reg, true);
            }
        }

        [Fact]
        public void P14_Help_OpensTheDocumentWithTheDesktopsProgram()
        {
            // The desktop's program for .doc is a recorder registered in temporary XDG folders.
            string xdg = Path.Combine(Path.GetTempPath(), "oblero-xdg-" + Guid.NewGuid().ToString("N"));
            string opened = Path.Combine(xdg, "opened.txt");
            Directory.CreateDirectory(Path.Combine(xdg, "data", "applications"));
            Directory.CreateDirectory(Path.Combine(xdg, "config"));
            // The .desktop entry's Exec copies the opened file to opened.txt. mimeapps.list makes
            // it the default for .doc and RTF types.
            File.WriteAllText(Path.Combine(xdg, "data", "applications", "oblero-doc.desktop"),
                "[Desktop Entry]\nType=Application\nName=Doc\nExec=/bin/cp %f " + opened + "\nMimeType=application/msword;text/rtf;application/rtf;\n");
            File.WriteAllText(Path.Combine(xdg, "config", "mimeapps.list"),
                "[Default Applications]\napplication/msword=oblero-doc.desktop\ntext/rtf=oblero-doc.desktop\napplication/rtf=oblero-doc.desktop\n");
            string[] vars = { "XDG_DATA_HOME", "XDG_CONFIG_HOME" };
            // The old values are saved so the finally block can put them back, including unset
            // (null) ones.
            string[] old = vars.Select(Environment.GetEnvironmentVariable).ToArray();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(xdg, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(xdg, "config"));
            string help = Path.Combine(Application.StartupPath, "huongdan");
            try
            {
                using (new Beside(help))
                {
                    // The program's help document is copied into the huongdan folder beside the
                    // host, where the menu handler opens it.
                    File.Copy(Path.Combine(Prog, "huongdan", "huongdan.doc"), Path.Combine(help, "huongdan.doc"), true);
                    Call(new frmMain(), "mnuHelp_Click");
                    // Polls up to 100 × 200 ms, about 20 seconds, for the recorder's copy.
                    for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(200);
                }
                // The content is RTF even though the file is named .doc. The next check looks for
                // the title in RTF's Unicode escapes.
                Assert.StartsWith(@"{\rtf1", File.ReadAllText(opened));
                Assert.Contains(@"H\u431?\u7898?NG D\u7850?N", File.ReadAllText(opened));
            }
            finally
            {
                for (int i = 0; i < vars.Length; i++) Environment.SetEnvironmentVariable(vars[i], old[i]);
                Directory.Delete(xdg, true);
            }
        }

        /// <summary>
        /// A site folder: update.example/etaxsign holds the newest version's date and the update.
        /// </summary>
        static string Site(string newestDate)
        {
            // Each host name is a subfolder, so a request to update.example/etaxsign/X is served
            // from www/update.example/etaxsign/X.
            string www = Path.Combine(Path.GetTempPath(), "oblero-www-" + Guid.NewGuid().ToString("N"));
            string dir = Path.Combine(www, "update.example", "etaxsign");
            Directory.CreateDirectory(dir);
            // Passing null leaves the version file out.
            if (newestDate != null) File.WriteAllText(Path.Combine(dir, "ETAXSIGNVersion.txt"), newestDate);
            File.Copy(Launcher, Path.Combine(dir, "ETAXSIGNUpdate.exe"));
            return www;
        }

        /// <summary>
        /// Clicks a menu item of the main window and acts on the update / TeamViewer form it opens
        /// (then closes it); any other window that shows meanwhile is closed and returned.
        /// </summary>
        static string[] Menu(string handler, Action<Form> act)
        {
            Form target = null;
            List<string> others = new List<string>();
            // Two timers: the one running act is not re-entered while act waits on an error box.
            System.Windows.Forms.Timer open = new System.Windows.Forms.Timer { Interval = 100 };
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 100 };
            open.Tick += delegate
            {
                // The first visible update or remote-help form is the one acted on.
                Form f = Application.OpenForms.OfType<Form>().FirstOrDefault(x => x.Visible && (x is frmSYS_UpdateOnline || x is frmUpdateTeamview));
                // target is set before act runs, so act runs at most once even if ticks continue.
                if (target != null || act == null || f == null) return;
                target = f;
                act(f);
                // The form is closed unless act or the form itself already closed it.
                if (!f.IsDisposed) f.Close();
            };
            close.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible || f is frmMain || f == target) continue;
                    // While act is still waiting for its target, that form is not closed.
                    if (act != null && target == null && (f is frmSYS_UpdateOnline || f is frmUpdateTeamview)) continue;
                    // Each window closed here is reported by type name and title.
                    others.Add(f.GetType().Name + ": " + f.Text);
                    f.Close();
                }
            };
            open.Start();
            close.Start();
            using (open)
            using (close)
            using (frmMain main = new frmMain())
                Call(main, handler);
            // When act is given, the handler must have opened the expected form.
            Assert.True(act == null || target != null);
            return others.ToArray();
        }

        static void Call(object o, string method)
        {
            // Handlers are invoked with a null sender and EventArgs.Empty, and only non-public
            // instance methods are found.
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        static Control Control(Form f, string name)
        {
            // The controls are read as non-public properties, not fields.
            return (Control)f.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
        }

        /// <summary>
        /// Lines the Launcher stand-in logged under this name, waiting for them to appear.
        /// </summary>
        static int LogLines(string name)
        {
            return LogLines(Upd, name, 10);
        }

        static int LogLines(string dir, string name, int seconds)
        {
            string log = Path.Combine(dir, name + ".log");
            // Polls seconds × 5 times at 200 ms, so 10 seconds is 50 polls, then waits another 500
            // ms so that lines written right after creation are counted.
            for (int i = 0; i < seconds * 5 && !File.Exists(log); i++) Thread.Sleep(200);
            Thread.Sleep(500);
            // A log that never appeared counts as 0.
            return File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        }

        static void Clean(params string[] files)
        {
            foreach (string f in files) File.Delete(Path.Combine(Upd, f));
        }

        internal static Process StartObleRo(string registry)
        {
            ProcessStartInfo si = new ProcessStartInfo("mono", "\"" + Path.Combine(Prog, "ObleRo.exe") + "\"");
            si.UseShellExecute = false;
            si.WorkingDirectory = Prog;
            // Under mono, registry reads come from this folder, and MONO_IOMAP=all maps
            // backslashes and letter case in the program's paths.
            si.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(si);
        }

        /// <summary>
        /// Makes a folder beside the program for the test; takes it away after if it was not there.
        /// </summary>
        sealed class Beside : IDisposable
        {
            private string made;

            public Beside(string dir)
            {
                // A folder is marked for removal only if this test created it, so an existing
                // folder is never deleted.
                if (!Directory.Exists(dir)) made = dir;
                Directory.CreateDirectory(dir);
            }

            public void Dispose()
            {
                if (made != null) Directory.Delete(made, true);
            }
        }

        static string Root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ObleRo.csproj"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>
        /// stubs/UpdateSite on a free port of 127.0.0.1 serving the folder www (taken away after),
        /// with http_proxy pointing at it as ./start sets it, and its certificate trusted for https
        /// as ./start trusts it.
        /// </summary>
        class UpdateSite : IDisposable
        {
            private Process server;
            public readonly List<string> Log = new List<string>();
            private string proxy = Environment.GetEnvironmentVariable("http_proxy");
            private string www;

            public UpdateSite(string www)
            {
                this.www = www;
                int port = FreePort();
                string proj = Path.Combine(Root(), "stubs", "UpdateSite");
                // The stub is built on every construction, with up to five minutes for the build.
                using (Process build = Process.Start(new ProcessStartInfo("dotnet", "build \"" + proj + "\" -nologo -v q") { UseShellExecute = false }))
                    Assert.True(build.WaitForExit(300000) && build.ExitCode == 0);
                ProcessStartInfo si = new ProcessStartInfo("dotnet", "\"" + Path.Combine(proj, "bin", "Debug", "net10.0", "UpdateSite.dll") + "\" " + port + " \"" + www + "\"");
                si.UseShellExecute = false;
                si.RedirectStandardOutput = true;
                ManualResetEvent ready = new ManualResetEvent(false);
                server = new Process { StartInfo = si };
                // Output arrives on another thread, so Log is locked. The first line starting with
                // "UpdateSite:" signals that the server is ready.
                server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); if (e.Data != null && e.Data.StartsWith("UpdateSite:")) ready.Set(); };
                server.Start();
                server.BeginOutputReadLine();
                // If the server is not ready within 60 seconds it is stopped, and the next
                // assertion fails.
                if (!ready.WaitOne(60000)) Stop();
                Assert.False(server.HasExited);
                // The site certificate's hash is read from site.cer in the served folder. The
                // callback accepts a certificate that is either valid or matches that hash.
                string site = new X509Certificate2(Path.Combine(www, "site.cer")).GetCertHashString();
                ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, errors) => errors == SslPolicyErrors.None || c.GetCertHashString() == site;
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
                // The proxy is re-read from the environment so WebRequest uses the new http_proxy.
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }

            /// <summary>
            /// Stops the site. The proxy address moves to another free port, where nothing
            /// answers: Mono may hang on a kept-alive connection to the killed server.
            /// </summary>
            public void Stop()
            {
                if (!server.HasExited) server.Kill();
                server.WaitForExit(10000);
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + FreePort());
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }

            static int FreePort()
            {
                // Port 0 lets the system choose a free port. The listener is stopped at once so
                // the caller can use the port.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            public void Dispose()
            {
                // Teardown order: stop the server, delete the served folder, then restore the
                // callback, the old http_proxy and the default proxy.
                Stop();
                server.Dispose();
                Directory.Delete(www, true);
                ServicePointManager.ServerCertificateValidationCallback = null;
                Environment.SetEnvironmentVariable("http_proxy", proxy);
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }
        }
    }
}
