using System;
using System.Drawing;
using System.Windows.Forms;

namespace TSD.Util
{
    /// <summary>
    /// The program's error box: the message for the user, with the exception's details below it.
    /// </summary>
    public class frmErrHandle : Form
    {
        public string msgError;
        public Exception ex;

        private Label lblMessage;
        private TextBox txtDetail;
        private Button btnDong;

        public frmErrHandle()
        {
            lblMessage = new Label();
            txtDetail = new TextBox();
            btnDong = new Button();
            SuspendLayout();
            lblMessage.Dock = DockStyle.Top;
            lblMessage.Height = 60;
            lblMessage.Padding = new Padding(12, 8, 12, 0);
            txtDetail.Dock = DockStyle.Fill;
            txtDetail.Multiline = true;
            txtDetail.ReadOnly = true;
            txtDetail.ScrollBars = ScrollBars.Both;
            btnDong.Dock = DockStyle.Bottom;
            btnDong.Text = "Đóng";
            btnDong.Click += delegate { Close(); };
            // Docking runs from the last added control back to the first. The Fill box is added
            // first, so it gets the space left between the top label and the bottom button.
            Controls.Add(txtDetail);
            Controls.Add(lblMessage);
            Controls.Add(btnDong);
            AcceptButton = btnDong;
            ClientSize = new Size(480, 260);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Text = "Lỗi";
            Load += new EventHandler(frmErrHandle_Load);
            ResumeLayout(false);
        }

        private void frmErrHandle_Load(object sender, EventArgs e)
        {
            // msgError wins whenever it is non-empty. ex.Message is used only when msgError is
            // null or empty and ex is set. Both fields are read once at Load, so set them before
            // showing the form.
            lblMessage.Text = string.IsNullOrEmpty(msgError) && ex != null ? ex.Message : msgError;
            if (ex != null)
                txtDetail.Text = ex.ToString();
        }
    }
}
