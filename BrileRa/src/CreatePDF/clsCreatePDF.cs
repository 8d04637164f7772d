using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.html.simpleparser;

namespace CreatePDF
{
    /// <summary>
    /// Renders a declaration to PDF: the body XML (Envelope/BarCode, Envelope/DataToPDF/Header and
    /// Envelope/DataToPDF/Fields/ToKhai/Tables, as clsImportPDF.createXMLData writes it) fills the
    /// HtmFile template, and the BarCode text is stamped on the pages as PDF417 images.
    /// Template placeholders are $name$: the header and table fields by FieldName, values beyond
    /// the names by position as $VALUEn$ (n counts from 0 in the header's FieldValue list). The
    /// rows of a table repeat the text between $BEGIN_id$ and $END_id$ (id is the TableID).
    /// Placeholders left without a value are printed empty.
    /// Each barcode holds UTF-8 bytes; the pieces read page by page, left to right, join back to
    /// the BarCode text.
    /// </summary>
    public class clsCreatePDF
    {
        /// <summary>
        /// The most characters one PDF417 barcode carries (300 fit even when every one takes three
        /// UTF-8 bytes).
        /// </summary>
        public static int maxBarCodeLength = 300;

        public bool KhaiThu;
        public string sPathDatabase;
        public string StartupPath;
        public string sKey_MADN;

        /// <summary>
        /// The barcodes stamped on one page of the PDF, from left to right.
        /// </summary>
        public class PDFBarCodeValue
        {
            public int Page;
            public List<string> Values = new List<string>();
        }

        /// <summary>
        /// Writes the PDF of the record id of sPathDatabase into the FilePDF folder beside it and
        /// sets filePath to its path relative to StartupPath. Returns "" or the error message.
        /// </summary>
        public string CreateFilePDF(string id, ref string filePath)
        {
            Document document = null;
            FileStream stream = null;
            try
            {
                XmlDocument xmlDB = new XmlDocument();
                xmlDB.Load(sPathDatabase);
                XmlNode nFile = xmlDB.SelectSingleNode("Envelope/Database/Years/File[id='" + id + "']");
                if (nFile == null)
                    return "Không tìm thấy tờ khai có mã " + id + " trong dữ liệu của doanh nghiệp " + sKey_MADN;
                string xmlPath = StartupPath + nFile.SelectSingleNode("xmlPath").InnerText;
                string htmPath = StartupPath + nFile.SelectSingleNode("pathHTM").InnerText;
                if (!File.Exists(xmlPath))
                    return "Không tồn tại tệp dữ liệu tờ khai: " + xmlPath;
                if (!File.Exists(htmPath))
                    return "Không tồn tại tệp mẫu tờ khai: " + htmPath;

                string sFolder = sPathDatabase.Substring(0, sPathDatabase.LastIndexOfAny(new char[] { '\\', '/' })) + "\\FilePDF\\" + nFile.SelectSingleNode("year").InnerText;
                createFolder(sFolder);
                string sName = nFile.SelectSingleNode("xmlName").InnerText;
                sName = sName.Length > 0 ? Path.GetFileNameWithoutExtension(sName) : id;
                string sPDFPath = sFolder + "\\" + sName + "_" + DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + ".pdf";

                bool ngang = nFile.SelectSingleNode("typeIn") != null && nFile.SelectSingleNode("typeIn").InnerText == "1";
                document = new Document(ngang ? PageSize.A4.Rotate() : PageSize.A4);
                document.SetMargins(36, 36, 60, 36);
                stream = new FileStream(sPDFPath, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();

                string html = getContentFileHTML(htmPath);
                string sHtmFolder = StartupPath + "\\HtmFile\\";
                html = joinContentFileHTML(html, getContentFileHTML(sHtmFolder + "Footer.htm"), "$FOOTER$");
                html = joinContentFileHTML(html, ngang ? "" : getContentFileHTML(sHtmFolder + "Header.htm"), "$HEADER$");
                html = joinContentFileHTML(html, ngang ? getContentFileHTML(sHtmFolder + "Header_800.htm") : "", "$HEADER_800$");
                AddFielDocPDF(document, writer, xmlPath, html);
                // Ends the last page; the writer is then on a new page, which is written only if
                // something goes on it.
                document.NewPage();

                List<PDFBarCodeValue> barCodes = new List<PDFBarCodeValue>();
                CreateBarcode(xmlPath, maxBarCodeLength, writer.PageNumber - 1, ref barCodes);
                document.Close();
                stream.Close();
                AddImage(sPDFPath, barCodes);

                filePath = sPDFPath.Replace(StartupPath, "");
                return "";
            }
            catch (Exception ex)
            {
                // A document left without pages cannot be closed, so its file is closed here.
                try { if (document != null && document.IsOpen()) document.Close(); } catch { }
                if (stream != null) stream.Close();
                return ex.Message;
            }
        }

        /// <summary>
        /// The text of a template file, or "" when there is none.
        /// </summary>
        public string getContentFileHTML(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return "";
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// Puts content in place of the placeholder.
        /// </summary>
        public string joinContentFileHTML(string html, string content, string placeholder)
        {
            return html.Replace(placeholder, content);
        }

        public void createFolder(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Fills the template's placeholders from the declaration XML at xmlPath and adds the HTML
        /// to the open document.
        /// </summary>
        public void AddFielDocPDF(Document document, PdfWriter writer, string xmlPath, string html)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(xmlPath);

            XmlNode nHeader = xml.SelectSingleNode("Envelope/DataToPDF/Header");
            if (nHeader != null)
                html = FillFields(html, nHeader, true);
            foreach (XmlNode nTable in xml.SelectNodes("Envelope/DataToPDF/Fields/ToKhai/Tables/Table"))
            {
                XmlNode nID = nTable.SelectSingleNode("TableID");
                XmlNodeList nRows = nTable.SelectNodes("Row");
                string sBegin = nID == null ? null : "$BEGIN_" + nID.InnerText + "$";
                string sEnd = nID == null ? null : "$END_" + nID.InnerText + "$";
                int iBegin = sBegin == null ? -1 : html.IndexOf(sBegin);
                int iEnd = iBegin < 0 ? -1 : html.IndexOf(sEnd, iBegin);
                if (iEnd > 0)
                {
                    string sRow = html.Substring(iBegin + sBegin.Length, iEnd - iBegin - sBegin.Length);
                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode nRow in nRows)
                        sb.Append(FillFields(sRow, nRow, false));
                    html = html.Substring(0, iBegin) + sb.ToString() + html.Substring(iEnd + sEnd.Length);
                }
                else
                {
                    foreach (XmlNode nRow in nRows)
                        html = FillFields(html, nRow, false);
                }
            }
            html = Regex.Replace(html, @"\$[A-Za-z0-9_\-]+\$", "");

            StyleSheet style = new StyleSheet();
            string sFace = RegisterFont();
            if (sFace != null)
            {
                style.LoadTagStyle("body", "face", sFace);
                style.LoadTagStyle("body", "encoding", BaseFont.IDENTITY_H);
            }
            style.LoadTagStyle("body", "size", "10");
            foreach (IElement element in HtmlWorker.ParseToList(new StringReader(html), style))
            {
                // A table would otherwise start over the last line of the text before it.
                if (element is PdfPTable)
                    ((PdfPTable)element).SpacingBefore = 6f;
                document.Add(element);
            }
        }

        private static string FillFields(string html, XmlNode node, bool byPosition)
        {
            XmlNode nName = node.SelectSingleNode("FieldName");
            XmlNode nValue = node.SelectSingleNode("FieldValue");
            if (nName == null || nValue == null)
                return html;
            string[] names = nName.InnerText.Split('|');
            string[] values = nValue.InnerText.Split('|');
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i].Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                if (i < names.Length && names[i].Length > 0)
                    html = html.Replace("$" + names[i] + "$", value);
                if (byPosition)
                    html = html.Replace("$VALUE" + i + "$", value);
            }
            return html;
        }

        /// <summary>
        /// Registers a Unicode font for the Vietnamese text and returns its name, or null when
        /// none is found.
        /// </summary>
        private static string RegisterFont()
        {
            string[] fonts = { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf") };
            foreach (string sPath in fonts)
            {
                if (!File.Exists(sPath))
                    continue;
                FontFactory.Register(sPath, "font_unicode");
                return "font_unicode";
            }
            return null;
        }

        /// <summary>
        /// Adds one entry for each of the page pages of the declaration at xmlPath, holding its
        /// barcode text cut into pieces of at most maxLen characters. The pieces are spread over
        /// the pages in order, so a page may hold none, one or several.
        /// </summary>
        public static void CreateBarcode(string xmlPath, int maxLen, int page, ref List<PDFBarCodeValue> barCodes)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(xmlPath);
            XmlNode nBarCode = xml.SelectSingleNode("Envelope/BarCode");
            string sBarCode = nBarCode == null ? "" : nBarCode.InnerXml;
            if (page < 1) page = 1;
            int nPieces = Math.Max(page, (sBarCode.Length + maxLen - 1) / maxLen);
            int pieceLen = (sBarCode.Length + nPieces - 1) / nPieces;
            int first = barCodes.Count + 1;
            for (int i = 0; i < page; i++)
                barCodes.Add(new PDFBarCodeValue { Page = first + i });
            for (int j = 0; j < nPieces && j * pieceLen < sBarCode.Length; j++)
            {
                barCodes[first - 1 + j * page / nPieces].Values.Add(
                    sBarCode.Substring(j * pieceLen, Math.Min(pieceLen, sBarCode.Length - j * pieceLen)));
            }
        }

        /// <summary>
        /// Stamps the barcodes onto the pages of the PDF at pdfPath, in the top margin.
        /// </summary>
        public static void AddImage(string pdfPath, List<PDFBarCodeValue> barCodes)
        {
            PdfReader reader = new PdfReader(File.ReadAllBytes(pdfPath));
            using (FileStream stream = new FileStream(pdfPath, FileMode.Create))
            {
                PdfStamper stamper = new PdfStamper(reader, stream);
                foreach (PDFBarCodeValue barCode in barCodes)
                {
                    if (barCode.Page > reader.NumberOfPages)
                        continue;
                    Rectangle size = reader.GetPageSizeWithRotation(barCode.Page);
                    float x = 36f;
                    foreach (string value in barCode.Values)
                    {
                        BarcodePdf417 pdf417 = new BarcodePdf417();
                        pdf417.Options = BarcodePdf417.PDF417_FORCE_BINARY;
                        pdf417.Text = Encoding.UTF8.GetBytes(value);
                        Image image = pdf417.GetImage();
                        image.ScaleToFit(size.Width, 54f);
                        image.SetAbsolutePosition(x, size.Height - 57f);
                        stamper.GetOverContent(barCode.Page).AddImage(image);
                        x += image.ScaledWidth + 10f;
                    }
                }
                stamper.Close();
            }
            reader.Close();
        }
    }
}
