namespace ObleRo
{
    partial class frmLayKetQua
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle tienTrinhStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLayKetQua));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.btXemKetQua = new System.Windows.Forms.Button();
            this.txtLuuY = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.grdKetQua = new System.Windows.Forms.DataGridView();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.prBar = new System.Windows.Forms.ProgressBar();
            this.colLoaiTK = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colToKhai = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTienTrinh = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTepKQDinhKem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdKetQua)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.btXemKetQua);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(3, 406);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(618, 28);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(4, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 1;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(541, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(76, 25);
            this.button2.TabIndex = 0;
            this.button2.Text = "&Đóng";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // btXemKetQua
            // 
            this.btXemKetQua.Location = new System.Drawing.Point(462, 3);
            this.btXemKetQua.Name = "btXemKetQua";
            this.btXemKetQua.Size = new System.Drawing.Size(76, 25);
            this.btXemKetQua.TabIndex = 0;
            this.btXemKetQua.Text = "&Xem kết quả";
            this.btXemKetQua.UseVisualStyleBackColor = true;
            this.btXemKetQua.Click += new System.EventHandler(this.btXemKetQua_Click);
            // 
            // txtLuuY
            // 
            this.txtLuuY.BackColor = System.Drawing.SystemColors.Control;
            this.txtLuuY.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLuuY.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLuuY.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.txtLuuY.Location = new System.Drawing.Point(3, 16);
            this.txtLuuY.Multiline = true;
            this.txtLuuY.Name = "txtLuuY";
            this.txtLuuY.Size = new System.Drawing.Size(612, 56);
            this.txtLuuY.TabIndex = 17;
            this.txtLuuY.Text = "//Lưu ý: ";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtLuuY);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(618, 75);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Lưu ý";
            // 
            // grdKetQua
            // 
            this.grdKetQua.AllowUserToAddRows = false;
            this.grdKetQua.AllowUserToDeleteRows = false;
            this.grdKetQua.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdKetQua.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.grdKetQua.BackgroundColor = System.Drawing.SystemColors.Control;
            headerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdKetQua.ColumnHeadersDefaultCellStyle = headerStyle;
            this.grdKetQua.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colLoaiTK,
            this.colToKhai,
            this.colTienTrinh,
            this.colTepKQDinhKem});
            this.grdKetQua.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdKetQua.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grdKetQua.Location = new System.Drawing.Point(3, 16);
            this.grdKetQua.MultiSelect = false;
            this.grdKetQua.Name = "grdKetQua";
            rowHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            rowHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            rowHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            rowHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdKetQua.RowHeadersDefaultCellStyle = rowHeaderStyle;
            this.grdKetQua.RowHeadersVisible = false;
            this.grdKetQua.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdKetQua.Size = new System.Drawing.Size(612, 309);
            this.grdKetQua.TabIndex = 15;
            this.grdKetQua.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdKetQua_CellDoubleClick);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.prBar);
            this.groupBox1.Controls.Add(this.grdKetQua);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 78);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(618, 328);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Danh sách tờ khai lấy kết quả";
            // 
            // prBar
            // 
            this.prBar.BackColor = System.Drawing.SystemColors.Control;
            this.prBar.Location = new System.Drawing.Point(4, 313);
            this.prBar.Name = "prBar";
            this.prBar.Size = new System.Drawing.Size(610, 10);
            this.prBar.TabIndex = 17;
            this.prBar.Value = 5;
            // 
            // colLoaiTK
            // 
            this.colLoaiTK.HeaderText = "Loại tờ khai";
            this.colLoaiTK.Name = "colLoaiTK";
            this.colLoaiTK.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colLoaiTK.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colLoaiTK.Visible = false;
            // 
            // colToKhai
            // 
            this.colToKhai.FillWeight = 142.15F;
            this.colToKhai.HeaderText = "Tờ khai";
            this.colToKhai.Name = "colToKhai";
            // 
            // colTienTrinh
            // 
            this.colTienTrinh.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            tienTrinhStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.colTienTrinh.DefaultCellStyle = tienTrinhStyle;
            this.colTienTrinh.FillWeight = 110.1343F;
            this.colTienTrinh.HeaderText = "Kết quả";
            this.colTienTrinh.Name = "colTienTrinh";
            this.colTienTrinh.Width = 266;
            // 
            // colTepKQDinhKem
            // 
            this.colTepKQDinhKem.HeaderText = "Duong dan Tep dinh kem";
            this.colTepKQDinhKem.Name = "colTepKQDinhKem";
            this.colTepKQDinhKem.Visible = false;
            // 
            // frmLayKetQua
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 437);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLayKetQua";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tiến trình lấy kết quả";
            this.Load += new System.EventHandler(this.frmLayKetQua_Load);
            this.MdiChildActivate += new System.EventHandler(this.frmLayKetQua_MdiChildActivate);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdKetQua)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btXemKetQua;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridView grdKetQua;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtLuuY;
        public System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.ProgressBar prBar;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLoaiTK;
        private System.Windows.Forms.DataGridViewTextBoxColumn colToKhai;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTienTrinh;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTepKQDinhKem;
    }
}
