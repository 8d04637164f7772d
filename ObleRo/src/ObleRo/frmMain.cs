/*
 * Main MDI window that prepares shared state and then hosts the declaration window. On load it
 * creates the shared frmDeclaration.myApp, makes sure the updater is running or exits if its file
 * is missing, and reads the service address from the exe's config into frmDeclaration.TVANUrl. It
 * then runs KhoiTao, which shows the login, retitles the window and copies legacy data into the
 * current tax code's folder. The menu opens at most one frmDeclaration child and can switch tax
 * code, which closes every child before KhoiTao runs again. Static fields such as MSTDoanhNghiep,
 * LastUpdate and frmDec are the state shared with other forms.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using FenroTix;
using System.Diagnostics;
using System.Xml;
using System.IO;

namespace ObleRo
{
    /// <summary>
    /// Summary description for frmMain.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {

        public System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem mnuSend;
        private System.Windows.Forms.ToolStripMenuItem mnuSupport;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem hToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem thoátToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem chuyeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cậpNhậtPhiênBảnMớiToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Build date shown in the window title and passed to the manual update form.
        /// </summary>
        public static string LastUpdate = "01/01/2020";
        /// <summary>
        /// Used in the title and as the Data sub-folder name in ConvertData, so if it still holds
        /// "MST" after login, the data goes to Data\MST\.
        /// </summary>
        public static string MSTDoanhNghiep = "MST";
        public static string TaiKhoan = string.Empty;
        public static string MatKhau = string.Empty;
        /// <summary>
        /// frmLayKetQua brings this window back into focus when it hides itself.
        /// </summary>
        public static frmDeclaration frmDec = null;
        private ToolStripMenuItem trợGiúpQuaTeamViewerToolStripMenuItem;

        public static bool isFirstRun = true;

        #region Contructor
        public frmMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so here it stays null and only the
            // base Dispose runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three top-level menus: a system menu with switch tax code, connection address,
        /// separator and exit; the send item; and a support menu with update, guide and remote
        /// help. IsMdiContainer must stay true, or setting MdiParent in mnuSend_Click throws.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.hToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chuyeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.thoátToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSend = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.trợGiúpQuaTeamViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hToolStripMenuItem,
            this.mnuSend,
            this.mnuSupport});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(892, 24);
            this.mnuMain.TabIndex = 1;
            this.mnuMain.Text = "menuStrip1";
            // 
            // hToolStripMenuItem
            // 
            this.hToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chuyeToolStripMenuItem,
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem,
            this.toolStripSeparator2,
            this.thoátToolStripMenuItem});
            this.hToolStripMenuItem.Name = "hToolStripMenuItem";
            this.hToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.hToolStripMenuItem.Text = "Hệ thống";
            // 
            // chuyeToolStripMenuItem
            // 
            this.chuyeToolStripMenuItem.Name = "chuyeToolStripMenuItem";
            this.chuyeToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.chuyeToolStripMenuItem.Text = "Chuyển &mã số thuế";
            this.chuyeToolStripMenuItem.Click += new System.EventHandler(this.chuyeToolStripMenuItem_Click);
            // 
            // thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem
            // 
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem.Name = "thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem";
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem.Text = "Thiết &lập địa chỉ kết nối TVAN";
            this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem.Click += new System.EventHandler(this.thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(209, 6);
            // 
            // thoátToolStripMenuItem
            // 
            this.thoátToolStripMenuItem.Name = "thoátToolStripMenuItem";
            this.thoátToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.thoátToolStripMenuItem.Text = "&Thoát";
            this.thoátToolStripMenuItem.Click += new System.EventHandler(this.thoátToolStripMenuItem_Click);
            // 
            // mnuSend
            // 
            this.mnuSend.Name = "mnuSend";
            this.mnuSend.Size = new System.Drawing.Size(92, 20);
            this.mnuSend.Text = "Tờ khai trình ký";
            this.mnuSend.Click += new System.EventHandler(this.mnuSend_Click);
            // 
            // mnuSupport
            // 
            this.mnuSupport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1,
            this.mnuHelp,
            this.trợGiúpQuaTeamViewerToolStripMenuItem});
            this.mnuSupport.Name = "mnuSupport";
            this.mnuSupport.Size = new System.Drawing.Size(58, 20);
            this.mnuSupport.Text = "Trợ giúp";
            // 
            // cậpNhậtPhiênBảnMớiToolStripMenuItem1
            // 
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1.Name = "cậpNhậtPhiênBảnMớiToolStripMenuItem1";
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1.Size = new System.Drawing.Size(195, 22);
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1.Text = "Cập nhật phiên bản mới";
            this.cậpNhậtPhiênBảnMớiToolStripMenuItem1.Click += new System.EventHandler(this.cậpNhậtPhiênBảnMớiToolStripMenuItem1_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(195, 22);
            this.mnuHelp.Text = "Hướng dẫn";
            this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
            // 
            // trợGiúpQuaTeamViewerToolStripMenuItem
            // 
            this.trợGiúpQuaTeamViewerToolStripMenuItem.Name = "trợGiúpQuaTeamViewerToolStripMenuItem";
            this.trợGiúpQuaTeamViewerToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.trợGiúpQuaTeamViewerToolStripMenuItem.Text = "Trợ giúp qua TeamViewer";
            this.trợGiúpQuaTeamViewerToolStripMenuItem.Click += new System.EventHandler(this.trợGiúpQuaTeamViewerToolStripMenuItem_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::FenroTix.Properties.Resources.GiaodienTrinhkyV5;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(892, 619);
            this.Controls.Add(this.mnuMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnuMain;
            this.Name = "frmMain";
            this.RightToLeftLayout = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tờ khai trình ký";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Xử lý sự kiện
        private void mnuEsign_Click(object sender, System.EventArgs e)
        {
        }

        private void mnuSend_Click(object sender, System.EventArgs e)
        {
            frmDeclaration frm = new frmDeclaration();
            // The new form is built only to read its Name. If a child of that name is already
            // open, that one is brought forward and the new instance is disposed.
            if (FormIsOpened(frm.Name)) { frm.Dispose(); return; }
            frm.MdiParent = this;
            // Only this path records the child in frmDec, which frmLayKetQua focuses when it hides
            // itself.
            frmDec = frm;
            frm.Show();
        }

        /// <summary>
        /// Restores and focuses the first MDI child whose Name matches, then returns true. Returns
        /// false when none matches, and the caller opens one.
        /// </summary>
        private bool FormIsOpened(string frmName)
        {
            bool isOpend = false;
            // Matches by Name only, so the first child with that name wins.
            foreach (Form f in this.MdiChildren)
            {
                if (f.Name == frmName)
                {
                    // A minimized child is restored first, or Focus would leave it as an icon.
                    if (f.WindowState == FormWindowState.Minimized)
                        f.WindowState = FormWindowState.Normal;
                    f.Focus();
                    isOpend = true;
                    break;
                }
            }
            return isOpend;
        }

        private void mnuManage_Click(object sender, System.EventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// Order matters: myApp must exist before SetTitleFont, the updater check can end the
        /// program before any config read, and the login in KhoiTao comes only after TVANUrl is
        /// set. Any exception in these steps shows an error and closes this window.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                //Tao Form MyApp
                frmDeclaration.myApp = new TSD.Util.clsMyApp();
                frmDeclaration.myApp.checkFont();

                // Title without a tax code, shown until KhoiTao rewrites it after login.
                this.Text = "Tờ khai trình ký Update: " + LastUpdate;

                frmDeclaration.myApp.SetTitleFont(this, true);



                // Lay TVAN URL o file cau hinh 
                Process process;

                // The updater runs alongside the tool. It is started only when no process of that
                // name is running, so reopening the tool does not launch a second copy.
                if (File.Exists(Application.StartupPath + @"\Update\ETAXSIGNUpdater.exe"))
                {
                    process = GetaProcess("ETAXSIGNUpdater");
                    if (process == null)
                        Process.Start(Application.StartupPath + @"\Update\ETAXSIGNUpdater.exe");
                }
                else
                {

                    TVANClientXmlDBUtility.MsgBox("Chương trình không thể chạy vì thiếu file liên quan!" + Environment.NewLine + Application.StartupPath + @"\Update\ETAXSIGNUpdater.exe");
                    // return stops the rest of Load, so no config read or login happens while the
                    // exit is under way.
                    Application.Exit();
                    return;
                }
                // ConfigurationUserLevel.None gives the exe's own config file, which is then
                // parsed as plain XML.
                System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(config.FilePath);

                // The service address is read straight from the exe's config XML. If the setting
                // is absent, SelectSingleNode returns null and the next line throws. The catch
                // below then shows the error and closes the window.
                string TVANUrlXpath = "/configuration/applicationSettings/FenroTix.Properties.Settings/setting[@name = 'FenroTix_TVAN_TVANService']";

                XmlNode TVANUrlNode;
                TVANUrlNode = xmlConfig.SelectSingleNode(TVANUrlXpath);
                // TVANUrl is static on frmDeclaration, so every declaration window uses this
                // address.
                frmDeclaration.TVANUrl = TVANUrlNode.InnerText;
                KhoiTao();
               

            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khởi tạo chương trình");
                Close();
            }
        }



        /// <summary>
        /// Takes the process name without the .exe extension. Returns the first match, or null when
        /// none is running.
        /// </summary>
        private Process GetaProcess(String processname)
        {
            // GetProcessesByName returns an empty array, not null, when nothing matches.
            Process[] procList = Process.GetProcessesByName(processname);
            if (procList.Length > 0)
                return procList[0];
            else
                return null;
        }

        /// <summary>
        /// Runs the modal login, then puts the tax code left in MSTDoanhNghiep in the title. It
        /// also moves old data into that code's folder. Used at startup and on every tax code
        /// switch.
        /// </summary>
        void KhoiTao()
        {
            // A new myApp replaces the one made in Load, and on a tax-code switch it replaces the
            // previous session's instance.
            frmDeclaration.myApp = new TSD.Util.clsMyApp();
            frmDeclaration.myApp.checkFont();

            FenroTix.frmLogin frm = new FenroTix.frmLogin();
            // Modal, so the title and data steps below run only after the login dialog closes.
            frm.ShowDialog(this);
            // With MST 0100000001 and LastUpdate 01/01/2020 the title becomes "Tờ khai trình ký
            // Update: 01/01/2020 - MST: 0100000001".
            if (MSTDoanhNghiep.Length > 0)
                this.Text = "Tờ khai trình ký Update: " + LastUpdate + " - MST: " + MSTDoanhNghiep;
            else
                this.Text = "Tờ khai trình ký Update: " + LastUpdate;

            frmDeclaration.myApp.SetTitleFont(this, true);

            // Runs after login, so the copy goes to the folder of the code just chosen.
            ConvertData(MSTDoanhNghiep);
        }

        /// <summary>
        /// Copies the old shared data into Data\&lt;mst&gt;\. For tax code 0100000001 this gives
        /// Data\0100000001\ManageDatabase.xml. The shared originals are kept, so this is tried on
        /// every login, but a per-company database that holds records is not overwritten. Errors
        /// are shown but do not stop the tool.
        /// </summary>
        private void ConvertData(string mst)
        {
            try
            {
                // Copies only when the shared file exists and the per-company file is missing or
                // has no records, as read by GetDataFromXML with every filter empty.
                if (File.Exists(Application.StartupPath + @"\Data\ManageDatabase.xml")
                    && (!File.Exists(Application.StartupPath + @"\Data\" + mst + @"\ManageDatabase.xml") || TVANClientXmlDBUtility.GetDataFromXML(Application.StartupPath + @"\Data\" + mst + @"\ManageDatabase.xml", "", "", "", "", "").Count == 0))
                {
                    // The folder is created first because File.Copy does not create missing
                    // directories.
                    if (!Directory.Exists(Application.StartupPath + @"\Data\" + mst))
                    {
                        Directory.CreateDirectory(Application.StartupPath + @"\Data\" + mst);
                    }

                    // Overwrite is true because the target may already exist but be empty.
                    File.Copy(Application.StartupPath + @"\Data\ManageDatabase.xml", Application.StartupPath + @"\Data\" + mst + @"\ManageDatabase.xml", true);
                    // PDFs are copied only when the shared FilePDF folder exists.
                    if (Directory.Exists(Application.StartupPath + @"\Data\FilePDF"))
                        TVANClientXmlDBUtility.copyDirectory(Application.StartupPath + @"\Data\FilePDF", Application.StartupPath + @"\Data\" + mst + @"\FilePDF");

                }
            }
            catch (Exception ex)
            {
                TVANClientXmlDBUtility.ErrorBox(ex, "Không chuyển đổi được dữ liệu sang hệ thống mới.");
            }
           

        }

        private void button1_Click(object sender, EventArgs e)
        {
            frmDeclaration frm = new frmDeclaration();
            // Same single-instance check as mnuSend_Click, but frmDec is not updated here.
            if (FormIsOpened(frm.Name)) { frm.Dispose(); return; }
            frm.MdiParent = this;
            frm.Show();
        }

        private void mnuHelp_Click(object sender, EventArgs e)
        {
            // Mono cannot hand a document to the desktop by Process.Start ("Access denied"):
            // there the desktop's opener, xdg-open, opens it.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + Application.StartupPath + "/huongdan/huongdan.doc\"");
            else
                Process.Start(Application.StartupPath + "//huongdan/huongdan.doc");
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // Passes the path straight to Process.Start, with no Unix branch as in mnuHelp_Click.
            Process.Start(Application.StartupPath + "//huongdan/gioithieu.doc");
        }

        private void chuyenMSTMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void thiếtLậpĐịaChỉKếtNốiTVANToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal, so the main window waits until the address dialog closes.
            frmCauHinh frm = new frmCauHinh();
            frm.ShowDialog(this);
        }

        private void thoátToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Ends the whole program, not just this window.
            Application.Exit();
        }

        private void cậpNhậtPhiênBảnMớiToolStripMenuItem_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Every child window is closed before logging in again, so none stays open on the previous
        /// company's data.
        /// </summary>
        private void chuyeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // MdiChildren returns a new array, so closing children inside the loop does not change
            // the collection being walked.
            foreach (Form frm in this.MdiChildren)
            {
                frm.Close();
            }
            // Login runs again only after every child has been asked to close.
            KhoiTao();
        }

        private void cậpNhậtPhiênBảnMớiToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Receives the same LastUpdate shown in the title.
            ETAXSIGNManualUpdate.frmSYS_UpdateOnline frm = new ETAXSIGNManualUpdate.frmSYS_UpdateOnline();
            frm.lastUpdate = LastUpdate;
            frm.ShowDialog(this);
        }

        private void trợGiúpQuaTeamViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the bundled quick-support client if present; otherwise frmUpdateTeamview opens
            // above other windows.
            if (File.Exists(Application.StartupPath + @"\Update\TeamViewerQS.exe"))
            {
                Process.Start(Application.StartupPath + @"\Update\TeamViewerQS.exe");
            }
            else 
            {
                ETAXSIGNManualUpdate.frmUpdateTeamview frm = new ETAXSIGNManualUpdate.frmUpdateTeamview();
                // TopMost keeps the fallback dialog above the maximized main window.
                frm.TopMost = true;
                frm.ShowDialog();
            }



        }





    }
}
