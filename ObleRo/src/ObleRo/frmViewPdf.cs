using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ObleRo
{
    /// <summary>
    /// The program's own PDF viewer. The pages are drawn to images by poppler's pdftoppm and shown
    /// one under the other. The constructor throws when the pages cannot be drawn, and ViewFile then
    /// opens the file with the desktop's program for .pdf.
    /// </summary>
    public class frmViewPdf : Form
    {
        private FlowLayoutPanel pnlTrang;
        private Panel pnlDuoi;
        private Button btDong;

        public frmViewPdf(string path)
        {
            InitializeComponent();
            this.Text = "Xem tờ khai - " + Path.GetFileName(path);
            foreach (Image trang in VeTrang(path))
            {
                PictureBox pic = new PictureBox();
                pic.Image = trang;
                pic.Size = trang.Size;
                pnlTrang.Controls.Add(pic);
            }
        }

        private void InitializeComponent()
        {
            this.pnlTrang = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlDuoi = new System.Windows.Forms.Panel();
            this.btDong = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlTrang
            // 
            this.pnlTrang.AutoScroll = true;
            this.pnlTrang.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnlTrang.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTrang.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlTrang.Name = "pnlTrang";
            this.pnlTrang.WrapContents = false;
            // 
            // pnlDuoi
            // 
            this.pnlDuoi.Controls.Add(this.btDong);
            this.pnlDuoi.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDuoi.Name = "pnlDuoi";
            this.pnlDuoi.Size = new System.Drawing.Size(880, 36);
            // 
            // btDong
            // 
            this.btDong.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btDong.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btDong.Location = new System.Drawing.Point(787, 6);
            this.btDong.Name = "btDong";
            this.btDong.Size = new System.Drawing.Size(85, 25);
            this.btDong.Text = "Đón&g";
            // 
            // frmViewPdf
            // 
            this.ClientSize = new System.Drawing.Size(880, 680);
            this.Controls.Add(this.pnlTrang);
            this.Controls.Add(this.pnlDuoi);
            this.CancelButton = this.btDong;
            this.Name = "frmViewPdf";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Xem tờ khai";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Draws every page at 100 dpi into a temporary folder and reads the images back.
        /// </summary>
        private static Image[] VeTrang(string path)
        {
            string thuMuc = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(thuMuc);
            try
            {
                // pdftoppm reads a copy in the temporary folder, a path it can take as it is.
                File.Copy(path, Path.Combine(thuMuc, "tokhai.pdf"));
                ProcessStartInfo si = new ProcessStartInfo("pdftoppm", "-r 100 -png tokhai.pdf trang");
                si.WorkingDirectory = thuMuc;
                si.UseShellExecute = false;
                si.CreateNoWindow = true;
                si.RedirectStandardError = true;
                using (Process p = Process.Start(si))
                {
                    string loi = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new Exception("Không đọc được tệp PDF: " + loi);
                }
                string[] files = Directory.GetFiles(thuMuc, "*.png");
                if (files.Length == 0) throw new Exception("Tệp PDF không có trang nào.");
                Array.Sort(files, StringComparer.Ordinal);
                Image[] trang = new Image[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    using (Image img = Image.FromFile(files[i]))
                        trang[i] = new Bitmap(img);
                }
                return trang;
            }
            finally
            {
                Directory.Delete(thuMuc, true);
            }
        }
    }
}
