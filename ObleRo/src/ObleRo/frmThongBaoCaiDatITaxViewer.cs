using System;
using System.Windows.Forms;

namespace ObleRo
{
    /// <summary>
    /// The notice that ViewFile shows when no viewer for XML declarations (iTaxViewer) is registered.
    /// </summary>
    public class frmThongBaoCaiDatITaxViewer : Form
    {
        protected Label lbThongBao;
        private Button btDong;

        public frmThongBaoCaiDatITaxViewer()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lbThongBao = new System.Windows.Forms.Label();
            this.btDong = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbThongBao
            // 
            this.lbThongBao.Location = new System.Drawing.Point(12, 12);
            this.lbThongBao.Name = "lbThongBao";
            this.lbThongBao.Size = new System.Drawing.Size(376, 60);
            this.lbThongBao.Text = "Máy tính của bạn chưa cài đặt phần mềm iTaxViewer của Tổng cục Thuế để xem tờ khai dạng XML." + Environment.NewLine + "Hãy cài đặt iTaxViewer rồi xem lại tờ khai.";
            // 
            // btDong
            // 
            this.btDong.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btDong.Location = new System.Drawing.Point(303, 80);
            this.btDong.Name = "btDong";
            this.btDong.Size = new System.Drawing.Size(85, 25);
            this.btDong.TabIndex = 0;
            this.btDong.Text = "Đón&g";
            // 
            // frmThongBaoCaiDatITaxViewer
            // 
            this.AcceptButton = this.btDong;
            this.CancelButton = this.btDong;
            this.ClientSize = new System.Drawing.Size(400, 116);
            this.Controls.Add(this.lbThongBao);
            this.Controls.Add(this.btDong);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmThongBaoCaiDatITaxViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Thông báo cài đặt iTaxViewer";
            this.ResumeLayout(false);
        }
    }
}
