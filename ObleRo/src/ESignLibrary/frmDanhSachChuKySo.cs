/*
 * Builds a fixed-size certificate picker entirely in code and shows one row per certificate in the
 * given collection. Each row keeps its certificate object. The OK button, the Enter key or a
 * double-click copies the selected certificate into Certificate and closes the dialog with OK.
 * Cancel or Escape closes it with Cancel and leaves Certificate null. Callers should read
 * Certificate only after the dialog returns OK.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace ESignLibrary
{
    /// <summary>
    /// Certificate pick of ESign.GetCertificate: lists the given certificates, OK returns the
    /// selected one in Certificate.
    /// </summary>
    public class frmDanhSachChuKySo : Form
    {
        private ListView lvCert;
        private Label lbMessage;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Stays null unless btnOK_Click runs while a row is selected.
        /// </summary>
        public X509Certificate2 Certificate = null;

        public frmDanhSachChuKySo(X509Certificate2Collection certs, string title, string message)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 260);
            lbMessage = new Label();
            lbMessage.Text = message;
            lbMessage.Location = new Point(10, 10);
            lbMessage.Size = new Size(540, 20);
            lvCert = new ListView();
            lvCert.View = View.Details;
            lvCert.FullRowSelect = true;
            lvCert.MultiSelect = false;
            lvCert.HideSelection = false;
            lvCert.Location = new Point(10, 35);
            lvCert.Size = new Size(540, 180);
            lvCert.Columns.Add("Cấp cho", 160);
            lvCert.Columns.Add("Cấp bởi", 130);
            lvCert.Columns.Add("Hiệu lực đến", 80);
            lvCert.Columns.Add("Số serial", 165);
            foreach (X509Certificate2 c in certs)
            {
                // The columns hold the subject's simple name, the issuer's simple name (the second
                // argument true selects the issuer), the expiry date and the serial number.
                ListViewItem item = new ListViewItem(new string[] { c.GetNameInfo(X509NameType.SimpleName, false), c.GetNameInfo(X509NameType.SimpleName, true), c.NotAfter.ToString("dd/MM/yyyy"), c.SerialNumber });
                // btnOK_Click returns the Tag object, so a row's text never has to be matched back
                // to a certificate.
                item.Tag = c;
                lvCert.Items.Add(item);
            }
            // Selecting the first row lets OK work at once; with an empty collection nothing is
            // selected and OK does nothing.
            if (lvCert.Items.Count > 0) lvCert.Items[0].Selected = true;
            lvCert.DoubleClick += new EventHandler(btnOK_Click);
            btnOK = new Button();
            btnOK.Text = "Đồng ý";
            btnOK.Location = new Point(394, 225);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel = new Button();
            btnCancel.Text = "Bỏ qua";
            btnCancel.Location = new Point(475, 225);
            btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.Add(lbMessage);
            Controls.Add(lvCert);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Without a selection the click is ignored and the dialog stays open.
            if (lvCert.SelectedItems.Count == 0) return;
            Certificate = (X509Certificate2)lvCert.SelectedItems[0].Tag;
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
