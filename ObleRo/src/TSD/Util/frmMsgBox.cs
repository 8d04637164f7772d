using System;
using System.Drawing;
using System.Windows.Forms;

namespace TSD.Util
{
    /// <summary>
    /// The program's message box: StyleMessage 4 asks Yes (ResultMessage 6) or No (7); any other
    /// style shows the message with an OK button (1).
    /// </summary>
    public class frmMsgBox : Form
    {
        private Label lblMessage;
        private FlowLayoutPanel pnlButtons;

        /// <summary>
        /// Styles are compared as ints; any value but MsgBoxQuestion gives the OK button.
        /// </summary>
        public int StyleMessage = (int)MsgBoxStyle.MsgBoxOK;
        /// <summary>
        /// Stays 0 when the box is closed without a button, for example from the title bar.
        /// </summary>
        public int ResultMessage = 0;

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public frmMsgBox()
        {
            lblMessage = new Label();
            pnlButtons = new FlowLayoutPanel();
            SuspendLayout();
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.Padding = new Padding(12);
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Height = 40;
            Controls.Add(lblMessage);
            Controls.Add(pnlButtons);
            ClientSize = new Size(420, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Thông báo";
            Load += new EventHandler(frmMsgBox_Load);
            ResumeLayout(false);
        }

        /// <summary>
        /// Buttons are made at Load, so StyleMessage must be set before the form is shown.
        /// </summary>
        private void frmMsgBox_Load(object sender, EventArgs e)
        {
            if (StyleMessage == (int)MsgBoxStyle.MsgBoxQuestion)
            {
                // The panel flows right to left, so "Không", added first, is rightmost and "Có"
                // sits to its left. Enter answers Yes.
                AddButton("Không", MessageBoxResult.No);
                AcceptButton = AddButton("Có", MessageBoxResult.Yes);
            }
            else
                AcceptButton = AddButton("Đồng ý", MessageBoxResult.OK);
        }

        private Button AddButton(string text, int result)
        {
            Button b = new Button();
            b.Text = text;
            b.Width = 90;
            b.Click += delegate { ResultMessage = result; Close(); };
            pnlButtons.Controls.Add(b);
            return b;
        }
    }
}
