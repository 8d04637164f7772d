/*
 * A settings dialog that edits the TVAN service URL and the proxy mode kept in the executable's
 * config file. On load it shows the URL held in ObleRo.frmDeclaration.TVANUrl and reads the proxy
 * mode and fields from appSettings. Every text or radio edit raises isDataChange. ThuHien
 * validates the input, writes the URL as raw XML and then the proxy values through the
 * Configuration API, and refreshes the cached sections. The save button, the close button and the
 * test button all go through ThuHien, and each acts on its true or false result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration;

namespace FenroTix
{
    public class frmCauHinh : Form
    {
        /// <summary>
        /// Tracks unsaved edits. The text and radio handlers set it. It is cleared at the end of
        /// Load and after a successful ThuHien. btDong_Click reads it to decide whether to ask
        /// about saving.
        /// </summary>
        bool isDataChange = false;
        public frmCauHinh()
        {
            InitializeComponent();
        }

        private void textBox2_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the URL from the shared static, not from the config file. Only the proxy mode and
        /// the proxy fields are read from appSettings here.
        /// </summary>
        private void frmCauHinh_Load(object sender, EventArgs e)
        {
            ObleRo.frmDeclaration.myApp.SetTitleFont(this, true);
            txtTVANServiceUrl.Text = ObleRo.frmDeclaration.TVANUrl;
            System.Configuration.Configuration configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The UseProxy key must exist, or .Value throws. Any value other than "1" or "2" keeps
            // the designer default of a direct connection.
            if (configFile.AppSettings.Settings["UseProxy"].Value == "2")
                radioAutoProxy.Checked = true;
            else if (configFile.AppSettings.Settings["UseProxy"].Value == "1")
                radioProxy.Checked = true;
            // Proxy fields are filled only in manual mode and stay empty for the other modes.
            if (radioProxy.Checked)
            {
                // These key names must match the ones ThuHien writes. A missing key makes .Value
                // throw, and Load has no catch around it.
                txtProxyUserName.Text = configFile.AppSettings.Settings["ProxyUseName"].Value;
                txtProxyPass.Text = configFile.AppSettings.Settings["ProxyPass"].Value;
                txtProxyName.Text = configFile.AppSettings.Settings["ProxyIp"].Value;
                txtProxyPort.Text = configFile.AppSettings.Settings["ProxyPort"].Value;
            }
            // Setting Text and Checked above fires the change handlers, so the flag is cleared
            // after loading.
            isDataChange = false;
        }

        /// <summary>
        /// The boxes are only disabled, so their text is kept. ThuHien writes the proxy fields only
        /// in manual mode, so after switching to another mode the previously stored proxy values
        /// stay in the file.
        /// </summary>
        private void radioProxy_CheckedChanged(object sender, EventArgs e)
        {
            isDataChange = true;
            // All three radios share this handler, which fires for both the radio being unchecked
            // and the one being checked.
            txtProxyName.Enabled = txtProxyPass.Enabled = txtProxyPort.Enabled = txtProxyUserName.Enabled = radioProxy.Checked;
        }

        /// <summary>
        /// The form closes only when the save succeeds. On failure ThuHien has already shown its
        /// message and focused the field to correct.
        /// </summary>
        private void btThucHien_Click(object sender, EventArgs e)
        {
            if (ThuHien())
                this.Close();
        }

        /// <summary>
        /// If nothing has changed, the form closes at once. Answering No also closes it and
        /// discards the edits.
        /// </summary>
        private void btDong_Click(object sender, EventArgs e)
        {
            if (isDataChange)
            {
				// The prompt is a modal yes/no box kept on top. ShowDialog blocks until the user
				// answers, and then ResultMessage is read.
				TSD.Util.frmMsgBox frmMsg = new TSD.Util.frmMsgBox();
				frmMsg.TopMost = true;
                frmMsg.StyleMessage = TSD.Util.MessageBoxStyle.MsgBoxYesNo;
                frmMsg.Message = "Cấu hình đã thay đổi" + System.Environment.NewLine + "Bạn có muốn ghi lại không?";
				ObleRo.frmDeclaration.myApp.SetTitleFont(frmMsg, false);
				frmMsg.ShowDialog();
                if (frmMsg.ResultMessage == TSD.Util.MessageBoxResult.Yes)
                {
                    // A failed save keeps the form open for the correction.
                    if (!ThuHien())
                        return;
                }
            }
            this.Close();
        }

        /// <summary>
        /// ThuHien catches its own exceptions. The catch here therefore handles failures from
        /// creating or calling the service, and finally restores the cursor in every case. If the
        /// save fails, no test runs and no success message appears.
        /// </summary>
        private void btKiemTraService_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Testing saves the settings first, so the service is created from what was just
                // written.
                if (ThuHien())
                {
                    FenroTix.TVAN.TVANService hd = ObleRo.TVANClientXmlDBUtility.CreateTVANService();
                    // The timeout is 30000 ms, which is 30 seconds.
                    hd.Timeout = 30000;
                    // The returned value is not used. The call only checks that a round trip
                    // succeeds.
                    hd.GetCurrentDateTime();
                    ObleRo.TVANClientXmlDBUtility.MsgBox("Kết nối TVAN thành công");
                }
            }
            catch (Exception ex)
            {
                ObleRo.TVANClientXmlDBUtility.ErrorBox(ex, "Không kết nối được TVAN Service");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Validates and saves the settings. It returns true and clears isDataChange only when
        /// everything has been saved.
        /// </summary>
        private bool ThuHien()
        {
            try
            {
                // Input that is only whitespace counts as empty. The URL is stored trimmed.
                if (txtTVANServiceUrl.Text.Trim().Length == 0)
                {
                    ObleRo.TVANClientXmlDBUtility.MsgBox("Bạn chưa nhập địa chỉ TVAN");
                    txtTVANServiceUrl.Focus();
                    return false;
                }
                System.Configuration.Configuration configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                System.Xml.XmlDocument myXml = new System.Xml.XmlDocument();
                myXml.Load(configFile.FilePath);
                // The service URL is stored under applicationSettings rather than appSettings, so
                // it is edited as raw XML. If this setting node is absent, myNode is null and the
                // exception ends in the catch below.
                string path = "/configuration/applicationSettings/FenroTix.Properties.Settings/setting[@name = 'FenroTix_TVAN_TVANService']/value";
                System.Xml.XmlNode myNode = myXml.SelectSingleNode(path);
                myNode.InnerText = txtTVANServiceUrl.Text.Trim();
                ObleRo.frmDeclaration.TVANUrl = myNode.InnerText;
                myXml.Save(configFile.FilePath);
                
                // Reopened after the raw XML save so that the object saved below already holds the
                // new URL and does not write back the content loaded before it.
                configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Stored codes are "2" for automatic, "0" for direct, "1" for manual proxy, and ""
                // when no radio is checked.
                configFile.AppSettings.Settings["UseProxy"].Value = radioAutoProxy.Checked ? "2" : radioNoProxy.Checked ? "0" : radioProxy.Checked ? "1" : "";
                if (radioProxy.Checked)
                {
                    // The URL has already been written to disk at this point. Returning false here
                    // leaves the UseProxy and proxy values unsaved.
                    if (txtProxyName.Text.Trim().Length == 0)
                    {
                        ObleRo.TVANClientXmlDBUtility.MsgBox("Bạn chưa nhập địa chỉ Proxy");
                        txtProxyName.Focus();
                        return false;
                    }
                    // The port only has to be non-blank. Its text is stored as typed after
                    // trimming, with no numeric check here.
                    if (txtProxyPort.Text.Trim().Length == 0)
                    {
                        ObleRo.TVANClientXmlDBUtility.MsgBox("Bạn chưa nhập cổng Proxy");
                        txtProxyPort.Focus();
                        return false;
                    }
                    // Username and password may be blank. They are stored trimmed, like the other
                    // fields.
                    configFile.AppSettings.Settings["ProxyUseName"].Value = txtProxyUserName.Text.Trim();
                    configFile.AppSettings.Settings["ProxyPass"].Value = txtProxyPass.Text.Trim();
                    configFile.AppSettings.Settings["ProxyIp"].Value = txtProxyName.Text.Trim();
                    configFile.AppSettings.Settings["ProxyPort"].Value = txtProxyPort.Text.Trim();
                }
                // ConfigurationSaveMode.Modified writes only the settings that were changed on
                // this object.
                configFile.Save(ConfigurationSaveMode.Modified);
                // Reloads both sections so that later ConfigurationManager reads in this process
                // see the values just saved.
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                System.Configuration.ConfigurationManager.RefreshSection("applicationSettings");
                // The flag is cleared only on this path. Every early return and exception leaves
                // it set, so closing afterwards still asks about saving.
                isDataChange = false;
                return true;
            }
            catch (Exception ex)
            {
                // Covers a missing setting node or appSettings key and any load or save failure.
                // The user sees one error message and the method returns false.
                ObleRo.TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi ghi cấu hình");
                return false;
            }
        }

        private void txtTVANServiceUrl_TextChanged(object sender, EventArgs e)
        {
            // The URL box and all four proxy boxes share this handler.
            isDataChange = true;
        }

        /// <summary>
        /// The components container is disposed only when disposing is true. The base class handles
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region " Windows Form Designer generated code "

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btKiemTraService;
        private System.Windows.Forms.TextBox txtTVANServiceUrl;
        private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// The three radios sit in groupBox1 and form one exclusive group. Their shared
        /// CheckedChanged handler enables the proxy boxes.
        /// </summary>
        private System.Windows.Forms.RadioButton radioProxy;
        private System.Windows.Forms.RadioButton radioAutoProxy;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The four proxy boxes start disabled and become editable only while radioProxy is
        /// checked.
        /// </summary>
        private System.Windows.Forms.TextBox txtProxyPass;
        private System.Windows.Forms.TextBox txtProxyUserName;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.TextBox txtProxyName;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btDong;
        private System.Windows.Forms.Button btThucHien;
        private System.Windows.Forms.RadioButton radioNoProxy;
        /// <summary>
        /// radioNoProxy starts checked, so direct connection is the mode shown when UseProxy holds
        /// no recognised code. AcceptButton is btDong, so pressing Enter takes the close path with
        /// its prompt rather than saving directly.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCauHinh));
            btKiemTraService = new System.Windows.Forms.Button();
            txtTVANServiceUrl = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            radioProxy = new System.Windows.Forms.RadioButton();
            radioNoProxy = new System.Windows.Forms.RadioButton();
            radioAutoProxy = new System.Windows.Forms.RadioButton();
            label4 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            txtProxyPass = new System.Windows.Forms.TextBox();
            txtProxyUserName = new System.Windows.Forms.TextBox();
            txtProxyPort = new System.Windows.Forms.TextBox();
            txtProxyName = new System.Windows.Forms.TextBox();
            panel1 = new System.Windows.Forms.Panel();
            btDong = new System.Windows.Forms.Button();
            btThucHien = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btKiemTraService
            // 
            btKiemTraService.Location = new System.Drawing.Point(0, 3);
            btKiemTraService.Name = "btKiemTraService";
            btKiemTraService.Size = new System.Drawing.Size(95, 25);
            btKiemTraService.TabIndex = 9;
            btKiemTraService.Text = "&Kiểm tra";
            btKiemTraService.UseVisualStyleBackColor = true;
            btKiemTraService.Click += new System.EventHandler(btKiemTraService_Click);
            // 
            // txtTVANServiceUrl
            // 
            txtTVANServiceUrl.Location = new System.Drawing.Point(12, 41);
            txtTVANServiceUrl.Name = "txtTVANServiceUrl";
            txtTVANServiceUrl.Size = new System.Drawing.Size(320, 20);
            txtTVANServiceUrl.TabIndex = 1;
            txtTVANServiceUrl.Text = "http://192.168.0.252/service.tvan.example/TVANService.asmx";
            txtTVANServiceUrl.TextChanged += new System.EventHandler(txtTVANServiceUrl_TextChanged);
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(12, 25);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(75, 13);
            label7.TabIndex = 3;
            label7.Text = "Địa chỉ TVAN:";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(radioProxy);
            groupBox1.Controls.Add(radioNoProxy);
            groupBox1.Controls.Add(radioAutoProxy);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(txtProxyPass);
            groupBox1.Controls.Add(txtProxyUserName);
            groupBox1.Controls.Add(txtProxyPort);
            groupBox1.Controls.Add(txtProxyName);
            groupBox1.Controls.Add(txtTVANServiceUrl);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox1.Location = new System.Drawing.Point(3, 3);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(344, 207);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            // 
            // radioProxy
            // 
            radioProxy.AutoSize = true;
            radioProxy.Location = new System.Drawing.Point(12, 116);
            radioProxy.Name = "radioProxy";
            radioProxy.Size = new System.Drawing.Size(51, 17);
            radioProxy.TabIndex = 4;
            radioProxy.Text = "Proxy";
            radioProxy.UseVisualStyleBackColor = true;
            radioProxy.CheckedChanged += new System.EventHandler(radioProxy_CheckedChanged);
            // 
            // radioNoProxy
            // 
            radioNoProxy.AutoSize = true;
            radioNoProxy.Checked = true;
            radioNoProxy.Location = new System.Drawing.Point(12, 70);
            radioNoProxy.Name = "radioNoProxy";
            radioNoProxy.Size = new System.Drawing.Size(99, 17);
            radioNoProxy.TabIndex = 2;
            radioNoProxy.TabStop = true;
            radioNoProxy.Text = "Kết nối trực tiếp";
            radioNoProxy.UseVisualStyleBackColor = true;
            radioNoProxy.CheckedChanged += new System.EventHandler(radioProxy_CheckedChanged);
            // 
            // radioAutoProxy
            // 
            radioAutoProxy.AutoSize = true;
            radioAutoProxy.Location = new System.Drawing.Point(12, 93);
            radioAutoProxy.Name = "radioAutoProxy";
            radioAutoProxy.Size = new System.Drawing.Size(154, 17);
            radioAutoProxy.TabIndex = 3;
            radioAutoProxy.Text = "Tự động tìm cấu hình proxy";
            radioAutoProxy.UseVisualStyleBackColor = true;
            radioAutoProxy.CheckedChanged += new System.EventHandler(radioProxy_CheckedChanged);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(178, 171);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(56, 13);
            label4.TabIndex = 3;
            label4.Text = "Password:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(199, 143);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(35, 13);
            label2.TabIndex = 3;
            label2.Text = "Cổng:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 171);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(58, 13);
            label3.TabIndex = 3;
            label3.Text = "Username:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 143);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(43, 13);
            label1.TabIndex = 3;
            label1.Text = "Địa chỉ:";
            // 
            // txtProxyPass
            // 
            txtProxyPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtProxyPass.Enabled = false;
            txtProxyPass.Location = new System.Drawing.Point(236, 166);
            txtProxyPass.Name = "txtProxyPass";
            txtProxyPass.Size = new System.Drawing.Size(96, 20);
            txtProxyPass.TabIndex = 8;
            txtProxyPass.TextChanged += new System.EventHandler(txtTVANServiceUrl_TextChanged);
            // 
            // txtProxyUserName
            // 
            txtProxyUserName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtProxyUserName.Enabled = false;
            txtProxyUserName.Location = new System.Drawing.Point(71, 166);
            txtProxyUserName.Name = "txtProxyUserName";
            txtProxyUserName.Size = new System.Drawing.Size(105, 20);
            txtProxyUserName.TabIndex = 7;
            txtProxyUserName.TextChanged += new System.EventHandler(txtTVANServiceUrl_TextChanged);
            // 
            // txtProxyPort
            // 
            txtProxyPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtProxyPort.Enabled = false;
            txtProxyPort.Location = new System.Drawing.Point(236, 140);
            txtProxyPort.Name = "txtProxyPort";
            txtProxyPort.Size = new System.Drawing.Size(96, 20);
            txtProxyPort.TabIndex = 6;
            txtProxyPort.TextChanged += new System.EventHandler(txtTVANServiceUrl_TextChanged);
            // 
            // txtProxyName
            // 
            txtProxyName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtProxyName.Enabled = false;
            txtProxyName.Location = new System.Drawing.Point(71, 140);
            txtProxyName.Name = "txtProxyName";
            txtProxyName.Size = new System.Drawing.Size(105, 20);
            txtProxyName.TabIndex = 5;
            txtProxyName.TextChanged += new System.EventHandler(txtTVANServiceUrl_TextChanged);
            // 
            // panel1
            // 
            panel1.Controls.Add(btDong);
            panel1.Controls.Add(btThucHien);
            panel1.Controls.Add(btKiemTraService);
            panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(3, 210);
            panel1.Margin = new System.Windows.Forms.Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(344, 31);
            panel1.TabIndex = 7;
            // 
            // btDong
            // 
            btDong.Location = new System.Drawing.Point(269, 3);
            btDong.Name = "btDong";
            btDong.Size = new System.Drawing.Size(75, 25);
            btDong.TabIndex = 11;
            btDong.Text = "&Đóng";
            btDong.UseVisualStyleBackColor = true;
            btDong.Click += new System.EventHandler(btDong_Click);
            // 
            // btThucHien
            // 
            btThucHien.Location = new System.Drawing.Point(191, 3);
            btThucHien.Name = "btThucHien";
            btThucHien.Size = new System.Drawing.Size(75, 25);
            btThucHien.TabIndex = 10;
            btThucHien.Text = "&Thực hiện";
            btThucHien.UseVisualStyleBackColor = true;
            btThucHien.Click += new System.EventHandler(btThucHien_Click);
            // 
            // frmCauHinh
            // 
            this.AcceptButton = btDong;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 241);
            this.Controls.Add(groupBox1);
            this.Controls.Add(panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCauHinh";
            this.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Thiết lập địa chỉ khai thuế";
            this.Load += new System.EventHandler(this.frmCauHinh_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

}
