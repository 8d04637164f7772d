namespace ETAXSIGNManualUpdate
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class frmSYS_UpdateOnline : System.Windows.Forms.Form
    {
        // Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            GroupBox1 = new System.Windows.Forms.GroupBox();
            Label1 = new System.Windows.Forms.Label();
            txtMsg = new System.Windows.Forms.TextBox();
            lblTotalByte = new System.Windows.Forms.Label();
            ProgressBar1 = new System.Windows.Forms.ProgressBar();
            cmdRefresh = new System.Windows.Forms.Button();
            cmdRefresh.Click += new System.EventHandler(btnHelp_Click);
            cmdCapNhat = new System.Windows.Forms.Button();
            cmdCapNhat.Click += new System.EventHandler(btnCapNhat_Click);
            cmdDong = new System.Windows.Forms.Button();
            cmdDong.Click += new System.EventHandler(btnDong_Click);
            Timer1 = new System.Windows.Forms.Timer(components);
            Timer1.Tick += new System.EventHandler(Timer1_Tick);
            GroupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(Label1);
            GroupBox1.Controls.Add(txtMsg);
            GroupBox1.Controls.Add(lblTotalByte);
            GroupBox1.Controls.Add(ProgressBar1);
            GroupBox1.Location = new System.Drawing.Point(4, 0);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new System.Drawing.Size(508, 280);
            GroupBox1.TabIndex = 0;
            GroupBox1.TabStop = false;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
            Label1.Location = new System.Drawing.Point(3, 14);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(351, 13);
            Label1.TabIndex = 1;
            Label1.Text = "Lưu ý: Bạn phải kết nối Internet để thực hiện chức năng này";
            // 
            // txtMsg
            // 
            txtMsg.BackColor = System.Drawing.Color.Lavender;
            txtMsg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtMsg.ForeColor = System.Drawing.Color.Blue;
            txtMsg.Location = new System.Drawing.Point(6, 32);
            txtMsg.Multiline = true;
            txtMsg.Name = "txtMsg";
            txtMsg.ReadOnly = true;
            txtMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtMsg.Size = new System.Drawing.Size(494, 240);
            txtMsg.TabIndex = 0;
            // 
            // lblTotalByte
            // 
            lblTotalByte.Location = new System.Drawing.Point(408, 249);
            lblTotalByte.Name = "lblTotalByte";
            lblTotalByte.Size = new System.Drawing.Size(94, 23);
            lblTotalByte.TabIndex = 3;
            // 
            // ProgressBar1
            // 
            ProgressBar1.Location = new System.Drawing.Point(6, 249);
            ProgressBar1.Name = "ProgressBar1";
            ProgressBar1.Size = new System.Drawing.Size(389, 23);
            ProgressBar1.TabIndex = 2;
            ProgressBar1.Visible = false;
            // 
            // cmdRefresh
            // 
            cmdRefresh.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            cmdRefresh.Location = new System.Drawing.Point(4, 285);
            cmdRefresh.Name = "cmdRefresh";
            cmdRefresh.Size = new System.Drawing.Size(77, 25);
            cmdRefresh.TabIndex = 4;
            cmdRefresh.Text = "Refresh";
            cmdRefresh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            cmdRefresh.UseVisualStyleBackColor = true;
            // 
            // cmdCapNhat
            // 
            cmdCapNhat.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            cmdCapNhat.Location = new System.Drawing.Point(356, 285);
            cmdCapNhat.Name = "cmdCapNhat";
            cmdCapNhat.Size = new System.Drawing.Size(79, 25);
            cmdCapNhat.TabIndex = 3;
            cmdCapNhat.Text = "&Cập nhật";
            cmdCapNhat.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            cmdCapNhat.UseVisualStyleBackColor = true;
            // 
            // cmdDong
            // 
            cmdDong.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            cmdDong.Location = new System.Drawing.Point(438, 285);
            cmdDong.Name = "cmdDong";
            cmdDong.Size = new System.Drawing.Size(74, 25);
            cmdDong.TabIndex = 2;
            cmdDong.Text = "Đó&ng";
            cmdDong.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            cmdDong.UseVisualStyleBackColor = true;
            // 
            // Timer1
            // 
            Timer1.Enabled = true;
            Timer1.Interval = 2000;
            // 
            // frmSYS_UpdateOnline
            // 
            AcceptButton = cmdCapNhat;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(516, 315);
            Controls.Add(cmdRefresh);
            Controls.Add(cmdCapNhat);
            Controls.Add(cmdDong);
            Controls.Add(GroupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSYS_UpdateOnline";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Cập nhật phiên bản mới";
            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            ResumeLayout(false);
        }

        internal virtual System.Windows.Forms.GroupBox GroupBox1 { get; set; }
        internal virtual System.Windows.Forms.Button cmdRefresh { get; set; }
        internal virtual System.Windows.Forms.Button cmdCapNhat { get; set; }
        internal virtual System.Windows.Forms.Button cmdDong { get; set; }
        internal virtual System.Windows.Forms.TextBox txtMsg { get; set; }
        internal virtual System.Windows.Forms.Label Label1 { get; set; }
        internal virtual System.Windows.Forms.ProgressBar ProgressBar1 { get; set; }
        internal virtual System.Windows.Forms.Label lblTotalByte { get; set; }
        internal virtual System.Windows.Forms.Timer Timer1 { get; set; }
    }
}
