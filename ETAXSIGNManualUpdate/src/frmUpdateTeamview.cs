/*
 * Downloads a TeamViewer QuickSupport executable into the Update folder and starts it from a small
 * dialog. The execute button locks the buttons and calls CopyURLToFile. That method reads the
 * remote text, compares its first "|"-separated field with the product version, and saves the file
 * only when the remote field sorts higher. The handler then launches the executable if it is
 * present. A one-shot timer and the hidden refresh button both call ThongBaoPhienBanMoi.
 * CopyURLToFile1 is a separate chunked download through mdUpdateOnline handles that replaces
 * ETAXSIGNUpdate.exe and writes a registry value.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ETAXSIGNManualUpdate
{
    public partial class frmUpdateTeamview
    {
        /// <summary>
        /// The handlers are attached and myApp is created before InitializeComponent, so myApp is
        /// ready when Load runs.
        /// </summary>
        public frmUpdateTeamview()
        {
            Load += new EventHandler(frmUpdateTeamview_Load);
            Shown += new EventHandler(frmUpdateTeamview_Shown);
            myApp = new TSD.Util.clsMyApp();
            InitializeComponent();
        }

        private DateTime CurrentDateUpdate;
        /// <summary>
        /// CopyURLToFile1 writes this to the registry formatted as dd/MM/yyyy, with day and month
        /// padded to two digits.
        /// </summary>
        private DateTime NewDateUpdate;
        private TSD.Util.clsMyApp myApp;
        private const long TEAMVIEW_UPDATE_DOWNLOAD_FILE_SIZE = 3500L;
        private const string TEAMVIEW_URL_DOWNLOAD = "https://downloads.example/TeamViewerQS.exe";
        public const string TEAMVIEW_UPDATE_DOWNLOAD_FILE_COMPLETE = "TeamViewerQS.exe";
        private const string TEAMVIEW_UPDATE_DOWNLOAD_FILE_TEMP = "TeamViewerQSTempt.exe";

        private void btnDong_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Set by btnCapNhat_Click to the message text as it stood when the download began.
        /// </summary>
        private string strMsg;

        private void btnCapNhat_Click(object sender, EventArgs e)
        {
            try
            {
                // All three buttons are disabled so a second click or a close cannot interrupt the
                // download. Afterwards only cmdDong is re-enabled, on success or failure alike, so
                // the execute button stays disabled.
                cmdRefresh.Enabled = false;
                cmdCapNhat.Enabled = false;
                cmdDong.Enabled = false;
                myMouseBusy(this);
                txtMsg.Text = txtMsg.Text + "\r\nThực hiện download... ";
                strMsg = txtMsg.Text;
                lblTotalByte.Visible = true;
                // The returned flag is not checked. The existence test below decides what is
                // launched, so a TeamViewerQS.exe left from an earlier run is started even when
                // this download was skipped or failed.
                CopyURLToFile(TEAMVIEW_URL_DOWNLOAD);
                ProgressBar1.Value = ProgressBar1.Maximum;
                if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(myApp.AppStartupPath + @"\Update\TeamViewerQS.exe"))
                {
                    // The dialog is closed first. Interaction.Shell then starts the program
                    // without waiting for it to exit.
                    Close();
                    Microsoft.VisualBasic.Interaction.Shell(myApp.AppStartupPath + @"\Update\TeamViewerQS.exe", Microsoft.VisualBasic.AppWinStyle.NormalFocus);
                }
                cmdDong.Enabled = true;
                myMouseFree(this);
            }
            catch (Exception ex)
            {
                // Gives the user a way out of the dialog again. A failure inside ErrorLog is
                // ignored so the handler itself never throws.
                cmdDong.Enabled = true;
                myMouseFree(this);
                try
                {
                    ErrorLog.ErrHandle(ex, "Save");
                }
                catch (Exception)
                {
                }
            }
        }

        public void CopyURLToFile1(string URL)
        {
            long totalBytes = default;
            string sTempt;
            bool isOpenFile = false;
            int cur_file_no = 0;
            long hOpen = 0L;
            long hFile = default;
            bool readOk;
            long bytesRead = 0;
            try
            {
                sTempt = myApp.AppStartupPath + @"\Update\ETAXSIGNUpdateTempt.exe";
                bool readFailed = false;
                // Raise(5) fires when the URL or temp path is empty. Like every error in this
                // method, it ends in the empty catch, so the method simply returns.
                if (Microsoft.VisualBasic.Strings.Len(URL) == 0 | Microsoft.VisualBasic.Strings.Len(sTempt) == 0)
                    Microsoft.VisualBasic.Information.Err().Raise(5);

                string sProxyName = null;
                string sProxyBypass = null;
                hOpen = mdUpdateOnline.InternetOpen(ref myApp.APP_NAME, 0L, ref sProxyName, ref sProxyBypass, 0L);
                if (hOpen == 0L)
                    Microsoft.VisualBasic.Information.Err().Raise(-2147220504, null, "An error occurred calling InternetOpen function");

                string sHeaders = null;
                hFile = mdUpdateOnline.InternetOpenUrl(hOpen, ref URL, ref sHeaders, 0L, 0x20000000L, 0L);
                if (hFile == 0L)
                    Microsoft.VisualBasic.Information.Err().Raise(-2147220504, null, "An error occurred calling InternetOpenUrl function");

                // The old temp file is deleted first because Binary mode writes from the start
                // without truncating. A longer leftover file would otherwise keep its trailing
                // bytes.
                if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(sTempt))
                    Microsoft.VisualBasic.FileSystem.Kill(sTempt);

                cur_file_no = Microsoft.VisualBasic.FileSystem.FreeFile();
                Microsoft.VisualBasic.FileSystem.FileOpen(cur_file_no, sTempt, Microsoft.VisualBasic.OpenMode.Binary, Microsoft.VisualBasic.OpenAccess.ReadWrite);
                isOpenFile = true;
                // A 4096-character buffer that InternetReadFile fills. bytesRead gives how much is
                // valid, so only that prefix is written.
                string sChunk = Microsoft.VisualBasic.Strings.Space(4096);
                do
                {
                    readOk = mdUpdateOnline.InternetReadFile(hFile, ref sChunk, sChunk.Length, ref bytesRead) != 0;
                    if (!readOk) readFailed = true;
                    // The loop ends on zero bytes (end of data) or on a failed read. readFailed
                    // marks the second case so that a partial download is never installed.
                    if (bytesRead == 0L | !readOk)
                        break;
                    Microsoft.VisualBasic.FileSystem.FilePut(cur_file_no, sChunk.Substring(0, checked((int)bytesRead)));
                    totalBytes = checked(totalBytes + bytesRead);
                    // Math.Round rounds halves to even: 1536 bytes (1.5) shows "2 KB", and 2560
                    // bytes (2.5) also shows "2 KB".
                    lblTotalByte.Text = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Math.Round(totalBytes / 1024d)) + " KB";
                    // Value is an int, so each chunk adds 4 (0, 4, 8, and so on). The bar stops
                    // growing once another step would reach Maximum.
                    if (ProgressBar1.Value + 4.1d < ProgressBar1.Maximum)
                        ProgressBar1.Value = checked((int)Math.Round(ProgressBar1.Value + 4.1d));
                }
                while (true);
                Microsoft.VisualBasic.FileSystem.FileClose(cur_file_no);
                isOpenFile = false;

                // Only a complete read replaces ETAXSIGNUpdate.exe and records NewDateUpdate under
                // ECUSVAR in LocalMachine.
                if (!readFailed)
                {
                    if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(myApp.AppStartupPath + @"\Update\ETAXSIGNUpdate.exe"))
                        Microsoft.VisualBasic.FileSystem.Kill(myApp.AppStartupPath + @"\Update\ETAXSIGNUpdate.exe");
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(sTempt, myApp.AppStartupPath + @"\Update\ETAXSIGNUpdate.exe");
                    myApp.RegWriteRegistry(Microsoft.Win32.RegistryHive.LocalMachine, "ECUSVAR", "DateDownloadOnline", Microsoft.VisualBasic.Strings.Format(NewDateUpdate, "dd/MM/yyyy"));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Resources are released in reverse order of opening. Each guard covers an
                // exception that occurred before that resource existed.
                if (isOpenFile)
                    Microsoft.VisualBasic.FileSystem.FileClose(cur_file_no);
                if (hFile != 0L)
                    mdUpdateOnline.InternetCloseHandle(hFile);
                if (hOpen != 0L)
                    mdUpdateOnline.InternetCloseHandle(hOpen);
            }
        }

        public bool CopyURLToFile(string RemoteUri)
        {
            string[] s;
            string entryAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
            bool DownStatus = false;
            try
            {
                using (var wc = new System.Net.WebClient())
                {
                    string currentStatus;
                    // The whole response body is read as text for the version check.
                    using (var reader = new StreamReader(wc.OpenRead(RemoteUri)))
                        currentStatus = reader.ReadToEnd();
                    if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(currentStatus, "", false) != 0)
                    {
                        s = Microsoft.VisualBasic.Strings.Split(currentStatus, "|");
                        // CompareString with false is an ordinal text comparison, not a numeric
                        // one. For a remote field "10.0" against ProductVersion "9.0", "1" sorts
                        // before "9", so nothing is downloaded.
                        if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(s[0], Application.ProductVersion, false) > 0)
                        {
                            // The same URI is fetched a second time, now saved as the executable
                            // under Application.StartupPath.
                            wc.DownloadFile(RemoteUri, Application.StartupPath + @"\Update\TeamViewerQS.exe");
                            DownStatus = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DownStatus = false;
                try
                {
                    ErrorLog.ErrHandle(ex, "CopyURLFile");
                }
                catch (Exception)
                {
                }
            }
            // True only when the remote field sorted higher and the file was saved. An empty body,
            // an equal or lower field, or any exception gives false.
            return DownStatus;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ThongBaoPhienBanMoi();
        }

        /// <summary>
        /// Sets the wait cursor and then restores the default at once. If either step throws, the
        /// refresh button is re-enabled.
        /// </summary>
        public void ThongBaoPhienBanMoi()
        {
            try
            {
                myMouseBusy(this);
                myMouseFree(this);
            }
            catch (Exception)
            {
                myMouseFree(this);
                cmdRefresh.Enabled = true;
            }
        }

        /// <summary>
        /// Font setup failures are logged under the "BindingData" tag and otherwise ignored, so the
        /// form still opens.
        /// </summary>
        private void frmUpdateTeamview_Load(object sender, EventArgs e)
        {
            try
            {
                myApp.checkFont();
                myApp.SetTitleFont(this);
            }
            catch (Exception ex)
            {
                try
                {
                    ErrorLog.ErrHandle(ex, "BindingData");
                }
                catch (Exception)
                {
                }
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            // The timer is enabled in the designer with a 2000 ms interval. Turning it off first
            // makes it fire once, about two seconds after the form starts running.
            Timer1.Enabled = false;
            ThongBaoPhienBanMoi();
        }

        private void frmUpdateTeamview_Shown(object sender, EventArgs e)
        {
        }

        private void myMouseFree(Form f)
        {
            f.Cursor = Cursors.Default;
        }

        private void myMouseBusy(Form f)
        {
            f.Cursor = Cursors.WaitCursor;
        }
    }
}
