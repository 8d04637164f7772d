namespace ObleRo
{
    partial class frmTienTrinhGui
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTienTrinhGui));
            this.prBar = new System.Windows.Forms.ProgressBar();
            this.lbTKDangGui = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.lbKetQua = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // prBar
            // 
            this.prBar.Location = new System.Drawing.Point(7, 40);
            this.prBar.Name = "prBar";
            this.prBar.Size = new System.Drawing.Size(451, 15);
            this.prBar.TabIndex = 0;
            // 
            // lbTKDangGui
            // 
            this.lbTKDangGui.AutoSize = true;
            this.lbTKDangGui.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTKDangGui.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lbTKDangGui.Location = new System.Drawing.Point(4, 21);
            this.lbTKDangGui.Name = "lbTKDangGui";
            this.lbTKDangGui.Size = new System.Drawing.Size(216, 13);
            this.lbTKDangGui.TabIndex = 1;
            this.lbTKDangGui.Text = "Đang gửi tờ khai: abc tới chi cục xyz";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(407, 61);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(51, 25);
            this.button1.TabIndex = 2;
            this.button1.Text = "&Dừng";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // lbKetQua
            // 
            this.lbKetQua.AutoSize = true;
            this.lbKetQua.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbKetQua.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lbKetQua.Location = new System.Drawing.Point(4, 62);
            this.lbKetQua.Name = "lbKetQua";
            this.lbKetQua.Size = new System.Drawing.Size(150, 13);
            this.lbKetQua.TabIndex = 3;
            this.lbKetQua.Text = "Đã gửi thành công 3/5 tờ khai";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Đang xử lý:";
            // 
            // frmTienTrinhGui
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(463, 88);
            this.Controls.Add(this.lbKetQua);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbTKDangGui);
            this.Controls.Add(this.prBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTienTrinhGui";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tiến trình gửi";
            this.Load += new System.EventHandler(this.frmTienTrinhGui_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.ProgressBar prBar;
        public System.Windows.Forms.Label lbTKDangGui;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.Label lbKetQua;
        public System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.Label label1;
    }
}
