using System;
using System.Windows.Forms;

namespace ObleRo
{
    /// <summary>
    /// Asks for the TVAN account (and its password) when the service refuses the one in use.
    /// taiKhoan stays empty when the user closes the dialog without entering an account.
    /// </summary>
    public class frmNhapTaiKhoan : Form
    {
        public string taiKhoan = string.Empty;
        private Label label1;
        private Label label2;
        private TextBox txtTaiKhoan;
        private TextBox txtMatKhau;
        private Button btnDongY;
        private Button btnHuy;

        public frmNhapTaiKhoan()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtTaiKhoan = new System.Windows.Forms.TextBox();
            this.txtMatKhau = new System.Windows.Forms.TextBox();
            this.btnDongY = new System.Windows.Forms.Button();
            this.btnHuy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 19);
            this.label1.Name = "label1";
            this.label1.Text = "Tài khoản TVAN:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 49);
            this.label2.Name = "label2";
            this.label2.Text = "Mật khẩu:";
            // 
            // txtTaiKhoan
            // 
            this.txtTaiKhoan.Location = new System.Drawing.Point(120, 16);
            this.txtTaiKhoan.Name = "txtTaiKhoan";
            this.txtTaiKhoan.Size = new System.Drawing.Size(200, 20);
            this.txtTaiKhoan.TabIndex = 0;
            // 
            // txtMatKhau
            // 
            this.txtMatKhau.Location = new System.Drawing.Point(120, 46);
            this.txtMatKhau.Name = "txtMatKhau";
            this.txtMatKhau.PasswordChar = '*';
            this.txtMatKhau.Size = new System.Drawing.Size(200, 20);
            this.txtMatKhau.TabIndex = 1;
            // 
            // btnDongY
            // 
            this.btnDongY.Location = new System.Drawing.Point(120, 80);
            this.btnDongY.Name = "btnDongY";
            this.btnDongY.Size = new System.Drawing.Size(95, 25);
            this.btnDongY.TabIndex = 2;
            this.btnDongY.Text = "Đồn&g ý";
            this.btnDongY.Click += new System.EventHandler(this.btnDongY_Click);
            // 
            // btnHuy
            // 
            this.btnHuy.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnHuy.Location = new System.Drawing.Point(225, 80);
            this.btnHuy.Name = "btnHuy";
            this.btnHuy.Size = new System.Drawing.Size(95, 25);
            this.btnHuy.TabIndex = 3;
            this.btnHuy.Text = "&Hủy";
            // 
            // frmNhapTaiKhoan
            // 
            this.AcceptButton = this.btnDongY;
            this.CancelButton = this.btnHuy;
            this.ClientSize = new System.Drawing.Size(340, 118);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtTaiKhoan);
            this.Controls.Add(this.txtMatKhau);
            this.Controls.Add(this.btnDongY);
            this.Controls.Add(this.btnHuy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNhapTaiKhoan";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nhập tài khoản giao dịch TVAN";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Keeps the account entered, and also in frmMain.TaiKhoan / MatKhau for the session.
        /// </summary>
        private void btnDongY_Click(object sender, EventArgs e)
        {
            taiKhoan = txtTaiKhoan.Text.Trim();
            frmMain.TaiKhoan = taiKhoan;
            frmMain.MatKhau = txtMatKhau.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
