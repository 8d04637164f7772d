using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace ObleRo
{
    /// <summary>
    /// Shows an XML file through the stylesheet that its xml-stylesheet instruction names (a path
    /// relative to the file, as ViewFileXml writes it). The stylesheet's HTML result is shown as
    /// text: rows on their own lines and cells separated by tabs.
    /// </summary>
    public class frmViewXml : Form
    {
        private TextBox txtNoiDung;
        private Panel pnlDuoi;
        private Button btDong;

        public frmViewXml(string path)
        {
            InitializeComponent();
            txtNoiDung.Text = ApDungXsl(path);
            txtNoiDung.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.txtNoiDung = new System.Windows.Forms.TextBox();
            this.pnlDuoi = new System.Windows.Forms.Panel();
            this.btDong = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtNoiDung
            // 
            this.txtNoiDung.BackColor = System.Drawing.SystemColors.Window;
            this.txtNoiDung.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtNoiDung.Multiline = true;
            this.txtNoiDung.Name = "txtNoiDung";
            this.txtNoiDung.ReadOnly = true;
            this.txtNoiDung.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtNoiDung.WordWrap = false;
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
            // frmViewXml
            // 
            this.ClientSize = new System.Drawing.Size(880, 600);
            this.Controls.Add(this.txtNoiDung);
            this.Controls.Add(this.pnlDuoi);
            this.CancelButton = this.btDong;
            this.Name = "frmViewXml";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Xem tờ khai";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static string ApDungXsl(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            string href = "";
            foreach (XmlNode n in doc.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.ProcessingInstruction && n.Name == "xml-stylesheet")
                {
                    Match m = Regex.Match(n.Value, "href\\s*=\\s*['\"]([^'\"]+)['\"]");
                    if (m.Success) href = m.Groups[1].Value;
                }
            }
            if (href.Length == 0) return doc.OuterXml;
            XslCompiledTransform xsl = new XslCompiledTransform();
            xsl.Load(Path.Combine(Path.GetDirectoryName(path), href));
            XDocument html = new XDocument();
            using (XmlWriter w = html.CreateWriter())
                xsl.Transform(doc, w);
            StringBuilder sb = new StringBuilder();
            VietVanBan(html.Root, sb);
            return Regex.Replace(sb.ToString(), "(\r\n){3,}", "\r\n\r\n").Trim();
        }

        /// <summary>
        /// Writes the text of an HTML element: a new line after each block and row, a tab after
        /// each cell.
        /// </summary>
        private static void VietVanBan(XElement e, StringBuilder sb)
        {
            string ten = e.Name.LocalName.ToLower();
            if (ten == "head" || ten == "style" || ten == "script") return;
            foreach (XNode n in e.Nodes())
            {
                if (n is XText) sb.Append(Regex.Replace(((XText)n).Value, "\\s+", " "));
                else if (n is XElement) VietVanBan((XElement)n, sb);
            }
            if (ten == "td" || ten == "th") sb.Append('\t');
            else if (Regex.IsMatch(ten, "^(br|p|div|tr|table|h[1-6]|li|title)$")) sb.Append("\r\n");
        }
    }
}
