using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CreatePDF
{
    /// <summary>
    /// Renders a declaration (its body XML and its HTM template) to PDF, with its PDF417 barcodes.
    /// </summary>
    public class clsCreatePDF
    {
        public static int maxBarCodeLength = 800;

        public bool KhaiThu;
        public string sPathDatabase;
        public string StartupPath;
        public string sKey_MADN;

        /// <summary>
        /// The barcodes stamped on one page of the PDF.
        /// </summary>
        public class PDFBarCodeValue
        {
            public int Page;
            public List<string> Values = new List<string>();
        }

        public string CreateFilePDF(string id, ref string filePath)
        {
            throw new NotImplementedException("issue 7");
        }

        public string getContentFileHTML(string path)
        {
            throw new NotImplementedException("issue 7");
        }

        public string joinContentFileHTML(string html, string content, string placeholder)
        {
            throw new NotImplementedException("issue 7");
        }

        public void createFolder(string path)
        {
            throw new NotImplementedException("issue 7");
        }

        public void AddFielDocPDF(Document document, PdfWriter writer, string xmlPath, string html)
        {
            throw new NotImplementedException("issue 7");
        }

        public static void CreateBarcode(string xmlPath, int maxLen, int page, ref List<PDFBarCodeValue> barCodes)
        {
            throw new NotImplementedException("issue 7");
        }

        public static void AddImage(string pdfPath, List<PDFBarCodeValue> barCodes)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
