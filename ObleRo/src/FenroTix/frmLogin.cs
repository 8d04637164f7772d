/*
 * Presents a login dialog for choosing a tax code from the folders under the startup folder's Data
 * directory, and switches the program to that code. On a valid choice it rewrites the static data
 * and PDF paths held by frmDeclaration so they point at the new code's folder, stores the code in
 * frmMain.MSTDoanhNghiep, creates a missing data file and the PDF folder, then closes. Every close
 * runs through FormClosing, and isClose decides whether that close is checked. While no code has
 * been chosen yet, any close other than a successful login asks whether to quit the whole program.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using TSD.Util;
using System.Drawing;
namespace FenroTix
{
    public class frmLogin : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbMST;
        private System.Windows.Forms.Button btDong;
        private System.Windows.Forms.Button btLogin;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Stays true until a login succeeds; while it is true, closing goes through
        /// DongChuongTrinh's check.
        /// </summary>
        public bool isClose = true;
        private System.ComponentModel.IContainer components = null;

        public frmLogin()
        {
            InitializeComponent();
        }
        private void btLogin_Click(object sender, System.EventArgs e)
        {
            // Text made only of spaces counts as empty, and the trimmed text is what gets
            // validated and stored.
            if (cmbMST.Text.Trim().Length > 0)
            {
                string mst = cmbMST.Text.Trim();
                if(ObleRo.TVANClientXmlDBUtility.ValidateTaxCode(mst))
                {
                    // The old code is swapped for the new one only where it is a whole path
                    // segment, so this step and the next must run before MSTDoanhNghiep is
                    // reassigned. If the old code is not in the path, the path stays unchanged.
                    ObleRo.frmDeclaration.xmlDatabasePath = ObleRo.frmDeclaration.xmlDatabasePath.Replace("\\" + ObleRo.frmMain.MSTDoanhNghiep + "\\", "\\" + mst + "\\");
                    // For example, with MSTDoanhNghiep still "MST" and mst "0101234567", a path
                    // "\Data\MST\a.xml" becomes "\Data\0101234567\a.xml".
                    ObleRo.frmDeclaration.filePDFpath = ObleRo.frmDeclaration.filePDFpath.Replace("\\" + ObleRo.frmMain.MSTDoanhNghiep + "\\", "\\" + mst + "\\");
                    ObleRo.frmMain.MSTDoanhNghiep = mst;
                    // An existing data file is kept as it is; a new one is created only when the
                    // file is absent.
                    if (!File.Exists(ObleRo.frmDeclaration.xmlDatabasePath))
                    {                        
                        // The paths and code are already switched here, so a failure leaves them
                        // switched and keeps the window open with isClose still true.
                        if (!ObleRo.TVANClientXmlDBUtility.CreateDataXml(ObleRo.frmDeclaration.xmlDatabasePath))
                        {
                            ObleRo.TVANClientXmlDBUtility.MsgBox("Không tìm thấy tệp dữ liệu " + ObleRo.frmDeclaration.xmlDatabasePath + "!");
                            return ;
                        }
                    }
                    // filePDFpath is appended to the startup folder, while xmlDatabasePath is used
                    // as it stands.
                    if(!Directory.Exists(Application.StartupPath + ObleRo.frmDeclaration.filePDFpath)) Directory.CreateDirectory(Application.StartupPath + ObleRo.frmDeclaration.filePDFpath);
                    // This must be cleared before Close so that FormClosing lets the window close
                    // without asking.
                    isClose = false;
                    this.Close();
                }
                else
                {
                    // Validation runs before any assignment, so a rejected code leaves the paths
                    // and MSTDoanhNghiep untouched and the dialog open.
                    ObleRo.TVANClientXmlDBUtility.MsgBox("Mã số thuế không tồn tại");
                    cmbMST.Focus();
                }
            }
            else
            {
                ObleRo.TVANClientXmlDBUtility.MsgBox("Bạn chưa chọn mã số thuế đăng nhập");
                cmbMST.Focus();
            }
        }

        private void btDong_Click(object sender, System.EventArgs e)
        {
            // Close raises FormClosing, so this button gets the same check as the title-bar close.
            this.Close();
        }

        /// <summary>
        /// Returns whether the close may go ahead.
        /// </summary>
        private bool DongChuongTrinh()
        {
            // A successful login has already cleared the flag, so that close goes ahead without
            // asking.
            if (!isClose)
                return true;
            // Only while the code is still "MST" does closing ask before quitting. Otherwise it
            // closes freely.
            if (ObleRo.frmMain.MSTDoanhNghiep == "MST")
            {
                TSD.Util.frmMsgBox f = new frmMsgBox();
                f.TopMost = true;
                f.StyleMessage = MessageBoxStyle.MsgBoxYesNo;
                f.Message = "Bạn có chắc chắn muốn thoát khỏi chương trình không?";
                ObleRo.frmDeclaration.myApp.SetTitleFont(f, false);
                f.ShowDialog();
                if (f.ResultMessage == MessageBoxResult.Yes)
                {
                    // Ends the process at once: Application.Exit inside this modal login would let
                    // frmMain's KhoiTao and Program.Main go on with the disposed main window.
                    System.Environment.Exit(0);
                }
                else
                    return false;
                return true;
            }
            else
                return true;
        }
        /// <summary>
        /// Cancelling keeps the login window open when the user answers No to quitting.
        /// </summary>
        private void frmLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(!DongChuongTrinh())
                e.Cancel = true;
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            ObleRo.frmDeclaration.myApp.SetTitleFont(this, true);
            // Each subfolder whose name passes as a tax code becomes a choice. If Data does not
            // exist, the list stays empty.
            DirectoryInfo dirinfo = new DirectoryInfo(Application.StartupPath + "\\Data");
            if (dirinfo.Exists)
            {
                DirectoryInfo[] _dirs = dirinfo.GetDirectories();
                for (int i = 0; i < _dirs.Length; i++)
                {
                    if (ObleRo.TVANClientXmlDBUtility.ValidateTaxCode(_dirs[i].Name))
                    {
                        // Only valid folder names of at most 10 characters, or exactly 14, are
                        // listed.
                        if(_dirs[i].Name.Length <= 10 | _dirs[i].Name.Length == 14)
                            cmbMST.Items.Add(_dirs[i].Name);
                    }
                }
            }
            if (!ObleRo.frmMain.MSTDoanhNghiep.Equals("MST"))
            {
                // SelectedText writes into the edit box rather than picking a list item, so the
                // current code shows even when no folder matches it.
                cmbMST.SelectedText = ObleRo.frmMain.MSTDoanhNghiep ;
            }
            else
            {
                // If no folders qualify, nothing is preselected.
                if (cmbMST.Items.Count > 0)
                {
                    cmbMST.SelectedIndex = 0;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the picture at the top and the button panel at the bottom. AcceptButton makes
        /// Enter act as a login click. The Load and FormClosing handlers are hooked up here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLogin));
            panel1 = new System.Windows.Forms.Panel();
            btDong = new System.Windows.Forms.Button();
            btLogin = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            cmbMST = new System.Windows.Forms.ComboBox();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            panel1.Controls.Add(btDong);
            panel1.Controls.Add(btLogin);
            panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 154);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(374, 29);
            panel1.TabIndex = 0;
            btDong.Location = new System.Drawing.Point(295, 1);
            btDong.Name = "btDong";
            btDong.Size = new System.Drawing.Size(75, 25);
            btDong.TabIndex = 3;
            btDong.Text = "Đón&g";
            btDong.UseVisualStyleBackColor = true;
            btDong.Click += new System.EventHandler(btDong_Click);
            btLogin.Location = new System.Drawing.Point(218, 1);
            btLogin.Name = "btLogin";
            btLogin.Size = new System.Drawing.Size(75, 25);
            btLogin.TabIndex = 2;
            btLogin.Text = "&Truy nhập";
            btLogin.UseVisualStyleBackColor = true;
            btLogin.Click += new System.EventHandler(btLogin_Click);
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(33, 98);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(63, 13);
            label1.TabIndex = 1;
            label1.Text = "Mã số thuế:";
            cmbMST.FormattingEnabled = true;
            cmbMST.Location = new System.Drawing.Point(102, 95);
            cmbMST.Name = "cmbMST";
            cmbMST.Size = new System.Drawing.Size(234, 21);
            cmbMST.TabIndex = 1;
            pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(374, 66);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 3;
            pictureBox1.TabStop = false;
            AcceptButton = btLogin;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(374, 183);
            Controls.Add(pictureBox1);
            Controls.Add(cmbMST);
            Controls.Add(label1);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmLogin";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Đăng nhập";
            Load += new System.EventHandler(frmLogin_Load);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(frmLogin_FormClosing);
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
