/*
 * Checks whether a newer release exists and installs it. The installed date in lastUpdate is
 * compared with the date published by the version page, and on request the installer is downloaded
 * into the Update folder and started. The check runs once by itself through Timer1, which the
 * designer enables with a 2000 ms interval, again on Refresh, and again before each download in
 * btnCapNhat_Click. The network calls block the UI thread, so the handlers disable buttons and
 * show the wait cursor, and both their normal and error paths restore them.
 */
using System;
using System.Windows.Forms;
using ETAXSIGNUpdater;

namespace ETAXSIGNManualUpdate
{
    public partial class frmSYS_UpdateOnline
    {
        /// <summary>
        /// Load is hooked and myApp is created before InitializeComponent. The Load handler only
        /// runs once the form is shown, and myApp must exist by then for checkFont, SetTitleFont
        /// and AppStartupPath.
        /// </summary>
        public frmSYS_UpdateOnline()
        {
            Load += new EventHandler(frmSYS_UpdateOnline_Load);
            myApp = new TSD.Util.clsMyApp();
            InitializeComponent();
        }

        /// <summary>
        /// Ngay cap nhat cua phien ban dang cai (dd/MM/yyyy), frmMain truyen vao.
        /// </summary>
        public string lastUpdate;
        private DateTime CurrentDateUpdate;
        private DateTime NewDateUpdate;
        private TSD.Util.clsMyApp myApp;
        /// <summary>
        /// Culture fr-FR parses dates day-first, which matches the dd/MM/yyyy form of lastUpdate
        /// and of the version page, so day and month are not swapped.
        /// </summary>
        private IFormatProvider culture = new System.Globalization.CultureInfo("fr-FR", true);
        private const string ETAXSIGN_URL_VERSION = "http://update.example/etaxsign/ETAXSIGNVersion.txt";
        private const string ETAXSIGN_URL_DOWNLOAD = "https://update.example/etaxsign/ETAXSIGNUpdate.exe";
        public const string ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE = "ETAXSIGNUpdate.exe";
        /// <summary>
        /// The download lands under this name first and is copied to the complete name only after
        /// DownloadFile returns. A download that fails part way therefore never carries the name
        /// that btnCapNhat_Click checks and runs.
        /// </summary>
        private const string ETAXSIGN_UPDATE_DOWNLOAD_FILE_TEMP = "ETAXSIGNUpdateTempt.exe";

        private void btnDong_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnCapNhat_Click(object sender, EventArgs e)
        {
            try
            {
                cmdRefresh.Enabled = false;
                cmdCapNhat.Enabled = false;
                cmdDong.Enabled = false;
                myMouseBusy(this);
                // The version is checked again here rather than trusting the earlier check. This
                // call also sets NewDateUpdate, which CopyURLToFile writes to the registry, so it
                // must come before the download.
                if (!KiemTraPhienBanMoi())
                {
                    txtMsg.Text = txtMsg.Text + "\r\nPhiên bản bạn đang dùng đã là phiên bản mới nhất, không cần cập nhật.";
                }
                else
                {
                    txtMsg.Text = txtMsg.Text + "\r\nThực hiện download... ";
                    lblTotalByte.Visible = true;
                    ProgressBar1.Visible = true;
                    // DownloadFile inside CopyURLToFile blocks and reports no progress, so the bar
                    // is only shown and then filled to Maximum once the call returns.
                    CopyURLToFile(ETAXSIGN_URL_DOWNLOAD);
                    ProgressBar1.Value = ProgressBar1.Maximum;
                    if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE))
                    {
                        // The form is closed before the installer starts, and Shell starts it
                        // without waiting for it to finish.
                        Close();
                        Microsoft.VisualBasic.Interaction.Shell(myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE, Microsoft.VisualBasic.AppWinStyle.NormalFocus);
                    }
                }
                cmdRefresh.Enabled = true;
                cmdCapNhat.Enabled = true;
                cmdDong.Enabled = true;
                myMouseFree(this);
            }
            catch (Exception ex)
            {
                cmdRefresh.Enabled = true;
                cmdCapNhat.Enabled = true;
                cmdDong.Enabled = true;
                myMouseFree(this);
                // Logging has its own empty catch, so a failure while reporting the error cannot
                // escape the click handler.
                try
                {
                    ErrorLog.ErrHandle(ex, "Save", this);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Hoi trang cap nhat ngay cua phien ban moi nhat; true khi moi hon phien ban dang cai.
        /// </summary>
        private bool KiemTraPhienBanMoi()
        {
            // DateTime.Parse throws on a null or badly formed lastUpdate or version text, and each
            // caller catches and logs that.
            CurrentDateUpdate = DateTime.Parse(lastUpdate, culture);
            var wc = new System.Net.WebClient();
            string currentStatus = wc.DownloadString(ETAXSIGN_URL_VERSION);
            // The page body is split on "|" and only its first field, trimmed, is read as the
            // published date. The comparison is strict, so equal dates mean no update.
            NewDateUpdate = DateTime.Parse(Microsoft.VisualBasic.Strings.Split(currentStatus, "|")[0].Trim(), culture);
            return NewDateUpdate > CurrentDateUpdate;
        }

        /// <summary>
        /// Tai ban cap nhat ve Update\ETAXSIGNUpdateTempt.exe, chep sang Update\ETAXSIGNUpdate.exe
        /// va ghi ngay tai ve (DateDownload) de Program.CapNhatPhienBan doc.
        /// </summary>
        public void CopyURLToFile(string URL)
        {
            // A temp file left by an earlier run is deleted first; the Update folder must already
            // exist under the startup path for DownloadFile to write there.
            string sTempt = myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_TEMP;
            var wc = new System.Net.WebClient();
            if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(sTempt))
                Microsoft.VisualBasic.FileSystem.Kill(sTempt);
            wc.DownloadFile(URL, sTempt);
            // The size is shown in whole KB: a 1536000-byte file gives 1536000 / 1024 = 1500 KB.
            lblTotalByte.Text = Math.Round(new System.IO.FileInfo(sTempt).Length / 1024d) + " KB";
            // CopyFile without an overwrite flag throws when the target exists, so the previous
            // installer is deleted first.
            if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE))
                Microsoft.VisualBasic.FileSystem.Kill(myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE);
            Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(sTempt, myApp.AppStartupPath + @"\Update\" + ETAXSIGN_UPDATE_DOWNLOAD_FILE_COMPLETE);
            // NewDateUpdate comes from the last KiemTraPhienBanMoi call and is stored day-first,
            // in the same form as lastUpdate.
            GlobalProject.RegWriteRegistry(GlobalProject.Reg_Key_LocalMachine, GlobalProject.Reg_Key_ECUSVAR, "DateDownload", NewDateUpdate.ToString("dd/MM/yyyy"));
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ThongBaoPhienBanMoi();
        }

        public void ThongBaoPhienBanMoi()
        {
            try
            {
                myMouseBusy(this);
                cmdRefresh.Enabled = false;
                // The text is replaced here, whereas btnCapNhat_Click appends to whatever this
                // left.
                txtMsg.Text = "Phiên bản bạn đang dùng: cập nhật ngày " + lastUpdate + "\r\nĐang kiểm tra phiên bản mới... ";
                // Both branches show NewDateUpdate, which the check has just set.
                if (KiemTraPhienBanMoi())
                    txtMsg.Text = txtMsg.Text + "\r\nCó phiên bản mới cập nhật ngày " + NewDateUpdate.ToString("dd/MM/yyyy") + ". Chọn Cập nhật để tải về và cài đặt.";
                else
                    txtMsg.Text = txtMsg.Text + "\r\nPhiên bản mới nhất: ngày " + NewDateUpdate.ToString("dd/MM/yyyy") + ". Bạn đang dùng phiên bản mới nhất.";
                cmdRefresh.Enabled = true;
                myMouseFree(this);
            }
            catch (Exception ex)
            {
                myMouseFree(this);
                cmdRefresh.Enabled = true;
                try
                {
                    ErrorLog.ErrHandle(ex, "ThongBaoPhienBanMoi", this);
                }
                catch (Exception)
                {
                }
            }
        }

        private void frmSYS_UpdateOnline_Load(object sender, EventArgs e)
        {
            try
            {
                myApp.checkFont();
                myApp.SetTitleFont(this);
                txtMsg.Text = "Phiên bản bạn đang dùng: cập nhật ngày " + lastUpdate;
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
            // Disabled first, so the timer leads to only one automatic check.
            Timer1.Enabled = false;
            ThongBaoPhienBanMoi();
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
