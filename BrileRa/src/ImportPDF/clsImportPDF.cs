/*
 * Imports a tax declaration, given either as an XML file or as a PDF that carries barcode text,
 * into the company's XML database file under StartupPath + DataFolderName + Key_MADN. The two web
 * entry points delete and recreate ManageDatabase.xml, run the matching import, and then read that
 * file back into a SortedList. ImportXMLHTKK checks the XML, builds a DBNodeFile record, copies
 * the source into a per-year FilePDF folder and appends the record's node to the database.
 * ImportPDFHTKK pulls barcode text out of the PDF, saves it under a BarCode folder and hands it to
 * parseStrBarcode. On failure a method puts the reason in errorText and returns false, and shows a
 * message box only while isUseForWeb is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using ObleRo;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Xml.XMLGen;
using BrileRa;
using iTextSharp;
using CreatePDF;
using BrileRa.XsdToXml;

namespace ImportPDF
{
    public partial class clsImportPDF
    {

        #region desclaration
        // kyKKhaiTuThang|kyKKhaiDenThang|mstDLyThue|ct21|ct22|ct23|ct24|ct25|ct26|ct27|ct28|ct29|ct30|ct31|ct32|ct33|ct34|ct35|ct36|ct37|ct38|ct39|ct40|ct40a|ct40b|ct41|ct42|ct43|tenNV|soChungChi|nguoiKy|ngayKy|chinhThuc|BoSung|soLan|AA
        private const string sFieldNameToKhaiGTGT01 =
            @"kyKKhaiTuThang|kyKKhaiDenThang|mstDLyThue|ct21|ct22|ct23|ct24|ct25|ct26|ct27|ct28|ct29|ct30|ct31|ct32|ct33|ct34|ct35|ct36|ct37|ct38|ct39|ct40|ct40a|ct40b|ct41|ct42|ct43|tenNV|soChungChi|nguoiKy|ngayKy|chinhThuc|BoSung|soLan|AA";
        private const string strHeaderReplace = "$HEADER$";
        private const string strHeader800Replace = "$HEADER_800$";
        private const string strFooterReplace = "$FOOTER$";

        /// <summary>
        /// danh sách mã code
        /// </summary>
        private List<clsCreatePDF.PDFBarCodeValue> barCodes;

        public SortedList DanhMucGhiChuHoaDon;
        public SortedList DanhMucCoQuanThue;
        public SortedList DanhMucHangHoaTTDB;
        public SortedList DanhMucKhoangSan;
        public SortedList DanhMucKhoangSanTAIN;
        public SortedList DanhMucKhoangSanTAIN1;
        public SortedList DanhMucNhom_NNKD;
        public SortedList DanhMucLyDoChayHongHD;

        /// <summary>
        /// Replaced with an empty list at the start of every ImportPDFHTKK call, so entries from an
        /// earlier PDF import are dropped.
        /// </summary>
        public List<Tokhai> arrTokhaiImport = new List<Tokhai>();
        /// <summary>
        /// Cleared by the web entry points and by ImportPDFHTKK, but not by ImportXMLHTKK itself.
        /// It is set to a user-facing message on every failure path shown here.
        /// </summary>
        public string errorText;
        public string errorCode;
        #endregion


        #region Import XML từ HTKK
        /// <summary>
        /// kết xuất 1 file xml là tờ khai nhưng được xuất từ HTKK
        /// </summary>
        /// <param name="sPathPDF"></param>
        /// <returns></returns>
        public SortedList ImportPDFHTKKForWeb(string sPathPDF)
        {
            errorText = "";
            // Nothing shown here resets this flag, so later imports on the same instance also skip
            // message boxes.
            isUseForWeb = true;

            SortedList tokhai = new SortedList();
            // kiểm tra đủ 2 file barcadecode.txt và ManageDatabase tồn tại trước khi thực hiện
            string sPathXMLData = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";

            // Starting from a freshly created database file means the read-back at the end sees
            // only what this import adds.
            if (File.Exists(sPathXMLData))
                File.Delete(sPathXMLData);

            // If the file cannot be created, the caller gets an empty list, with the reason in
            // errorText.
            if (!TVANClientXmlDBUtility.CreateDataXml(sPathXMLData))
            {
                errorText = "Lỗi tạo file DB";
                return tokhai;
            }

                var kqImportPdf = ImportPDFHTKK(sPathPDF);
                                
                // Runs whether or not the import succeeded, so a caller must look at errorText to
                // tell a failed import from an empty result.
                tokhai = ObleRo.TVANClientXmlDBUtility.GetDataFromXML(sPathXMLData, "", "", "", "", "");


            return tokhai;
        }

        /// <summary>
        /// kết xuất 1 file xml là tờ khai nhưng được xuất từ HTKK
        /// </summary>
        /// <param name="sPathXML"></param>
        /// <returns></returns>
        public SortedList ImportXMLHTKKForWeb(string sPathXML)
        {
            errorText = "";
            isUseForWeb = true;
            SortedList tokhai = new SortedList();
            // kiểm tra đủ 2 file barcadecode.txt và ManageDatabase tồn tại trước khi thực hiện

            string sPathXMLData = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";

            // Same reset of the database file as the PDF entry point, so the returned list
            // reflects only this XML import.
            if (File.Exists(sPathXMLData))
                File.Delete(sPathXMLData);

            if (!TVANClientXmlDBUtility.CreateDataXml(sPathXMLData))
            {
                errorText = "Lỗi tạo file DB";
                return tokhai;
            }

            var kqimportXml = ImportXMLHTKK(sPathXML);
            tokhai = ObleRo.TVANClientXmlDBUtility.GetDataFromXML(sPathXMLData, "", "", "", "", "");


            return tokhai;
        }

        /// <summary>
        /// kết xuất 1 file xml là tờ khai nhưng được xuất từ HTKK
        /// </summary>
        /// <param name="sPathXML"></param>
        /// <returns></returns>
        public bool ImportXMLHTKK(string sPathXML)
        {
            // Any exception below ends in the outer catch. A missing mst, loaiTKhai, kyKKhai,
            // kieuKy or soLan element, or a non-numeric totalFile, would raise one.
            try
            {
                SortedList dsTokhai = new SortedList();
                dsTokhai.Add("42", "Tờ khai quyết toán thuế thu nhập cá nhân 05");
                dsTokhai.Add("43", "Tờ khai quyết toán thuế thu nhập cá nhân 02/KK-BH");
                dsTokhai.Add("44", "Tờ khai quyết toán thuế thu nhập cá nhân 02/KK-XS");
                dsTokhai.Add("103", "Tờ khai quyết toán thuế thu nhập cá nhân - Mẫu 06KK/TNCN");
                sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";
                // The database is loaded before any checks so that totalFile can be read when the
                // record id is assigned.
                oXmlDatabase.Load(sPathDatabase);
                sHeaderPath = StartupPath + DataFolderName + Key_MADN.Trim() + "\\Header_01.xml";
                if (!readImformationCompany(sHeaderPath))
                {
                    errorText = "Lỗi đọc file header";
                    return false;
                }
                
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the file.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(sPathXML);
                }
                catch (Exception ex)
                {
                    errorText = "Tờ khai bạn chọn không đúng định dạng XML" + Environment.NewLine + ex.Message;
                    if (!isUseForWeb)
                        TVANClientXmlDBUtility.MsgBox(errorText);
                    return false;
                }

                // The presence of maTKhai in the TKhaiThue namespace is the only test that the
                // file has the expected declaration layout.
                if (XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/maTKhai") == null)
                {
                    errorText = "Tờ khai bạn chọn không đúng định dạng HTKK XML";
                    if (!isUseForWeb)
                        TVANClientXmlDBUtility.MsgBox(errorText);
                    return false;
                }

                string maTK = XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/maTKhai").InnerText;

                string nnt_Mst = XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/NNT/mst").InnerText;

                // For every declaration code other than 41 and 74, the taxpayer code on the form
                // must equal Key_MADN once all hyphens and outer spaces are removed. For example,
                // 0101234567-001 matches 0101234567001.
                if(!(maTK == "41" || maTK == "74"))
                {
                    if (nnt_Mst.Replace("-", "").Trim() != Key_MADN.Replace("-", "").Trim())
                    {
                        errorText = "Tờ khai không phải của doanh nghiệp!" + Environment.NewLine + "Mã số thuế của doanh nghiệp là: " + Key_MADN + ". Trên tờ khai là: " + nnt_Mst;
                        if (!isUseForWeb)
                            TVANClientXmlDBUtility.MsgBox(errorText);
                        return false;
                    }
                }

                DBNodeFile fileObj = new DBNodeFile();
                FileInfo fileInfo = new FileInfo(sPathXML);
                // The new id is the database's totalFile count plus one; for example, totalFile 12
                // gives id "13".
                fileObj.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();
                fileObj.idParent = "";
                HSoThueDTu oToKhai = XmlSampleGenerator.GetDanhSachToKhai(StartupPath).Find(x => x.maTKhai == maTK);

                // A declaration code missing from the known list shows a message box and the import
                // goes on with no name set on the record; a web caller, with no one to see the box,
                // is refused with the message instead.
                if (oToKhai == null)
                {
                    if (isUseForWeb)
                    {
                        errorText = "Không tìm thấy tờ khai có mã " + maTK;
                        return false;
                    }
                    TVANClientXmlDBUtility.MsgBox("Không tìm thấy tờ khai có mã " + maTK);
                }
                else
                    fileObj.name = oToKhai.tenTKhai;
                    
                
                fileObj.version = Version;
                fileObj.Ref = Guid.NewGuid().ToString();
                fileObj.sendType = "G3";
                fileObj.sendFunction = "0006";
                fileObj.toCode = Key_MaChiCuc;
                fileObj.toName = Key_TenChiCuc;
                fileObj.addition = XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/loaiTKhai").InnerText;
                fileObj.type = maTK;
                fileObj.period = XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/KyKKhaiThue/kyKKhai").InnerText;
                // Takes four characters after the last '/', or from the start when there is none.
                // So "03/2024" gives "2024" and "2024" gives "2024", while a shorter tail throws
                // and is caught below.
                fileObj.year = fileObj.period.Substring(fileObj.period.LastIndexOf("/") + 1, 4);
                string kieuKy = XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/KyKKhaiThue/kieuKy").InnerText;
                // The period is rewritten by kieuKy. Q turns "2/2024" into "Q2", M turns "07/2024"
                // into "07", Y gives an empty period, and K adds a K prefix. Any other kieuKy
                // keeps the full kyKKhai text.
                if (kieuKy == "Q")
                {
                    fileObj.period = "Q" + fileObj.period.Substring(0, fileObj.period.IndexOf("/"));
                }
                else if (kieuKy == "M")
                {
                    fileObj.period = fileObj.period.Substring(0, fileObj.period.IndexOf("/"));
                }
                else if (kieuKy == "Y")
                {
                    fileObj.period = "";
                }
                else if (kieuKy == "K")
                {
                    fileObj.period = "K" + fileObj.period.Substring(0, fileObj.period.IndexOf("/"));
                }

                // Files are grouped by the year derived above, and the folder is created on first
                // use.
                sPathFolderPDF = StartupPath + DataFolderName + Key_MADN.Trim() + "\\FilePDF\\" + fileObj.year + "\\";
                if (!Directory.Exists(sPathFolderPDF))
                    Directory.CreateDirectory(sPathFolderPDF);

                // Replace swaps every occurrence of the extension text in the name, not just the
                // ending. The timestamp keeps repeated imports of the same file from sharing a
                // name, and the copy overwrites any existing file.
                string newPath = sPathFolderPDF + fileInfo.Name.Replace(fileInfo.Extension, DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + "_Import.xml");
                File.Copy(sPathXML, newPath, true);

                // From here on, the path refers to the stored copy. pdfName becomes relative to
                // the year folder and filePath relative to StartupPath.
                sPathXML = newPath;

                fileObj.pdfName = sPathXML.Replace(sPathFolderPDF, "");
                fileObj.isSign = "0"; // chưa ký
                fileObj.dateCreate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                fileObj.ngayKeKhai = fileObj.dateCreate;
                fileObj.status = "1"; // đã in
                fileObj.statusText = "Đã in";
                fileObj.filePath = sPathXML.Replace(StartupPath, "");
                fileObj.fileType = "3"; // Import từ HTKK phiên bản khác nên ko biết đang ở trang nào 
                fileObj.isImport = "1";

                // Defaults to 1 and stays 1 when soLan is not a whole number; a missing soLan
                // element throws instead.
                fileObj.lanKeKhai = 1;

                int lanKK = 1;
                if (int.TryParse(XmlSampleGenerator.GetXmlNode(doc, "http://kekhaithue.gdt.gov.vn/TKhaiThue", "HSoThueDTu/HSoKhaiThue/TTinChung/TTinTKhaiThue/TKhaiThue/soLan").InnerText, out lanKK))
                    fileObj.lanKeKhai = lanKK;

                XmlNode newNode = null;

                // The record is turned into an XML node and then appended under its year, so year
                // must be set before this point.
                newNode = createNodeFile(fileObj);

                AddNodeFileToDatabase(newNode, fileObj.year);

                return true;

            }
            catch (Exception ex)
            {
                // Keeps the exception message for web callers; desktop callers also get an error
                // box.
                errorText = ex.Message;
                if(!isUseForWeb)
                    TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi import tờ khai Xml từ HTKK");

                return false;
            }
            
        }

        #endregion
        #region Import PDF từ HTKK

        /// <summary>
        /// kết xuất 1 hàng import tờ khai 
        /// </summary>
        /// <param name="sPathPDF"></param>
        /// <returns></returns>
        public bool ImportPDFHTKK(string sPathPDF)
        {
            errorText = "";
            // Cleared before parsing so this list holds only declarations from this PDF.
            arrTokhaiImport = new List<Tokhai>();

            bool kqParse = false;

            string FileName = "";
            try
            {
                // The name keeps its leading backslash, so "C:\a\TK.pdf" gives "\TK.pdf". A path
                // with no backslash makes Substring(-1) throw, which is caught below.
                FileName = sPathPDF.Substring(sPathPDF.LastIndexOf("\\"));
                sPDFPath = FileName;


                //begin...read barcode in PDF file
                string barcodeStr = ReadPdfFile(sPathPDF);

                // An empty result after parsing is taken to mean the PDF carries no barcode text
                // in the supported layout, so the import is refused.
                string parsedBarcode = ParseBacodeStr(barcodeStr);

                if (parsedBarcode.Length == 0)
                {
                    errorText = "Tờ khai bạn chọn không phải tờ khai được kết xuất từ HTKK 3.2.5" + Environment.NewLine + "Chương trình chỉ hỗ trợ nhập dữ liệu tờ khai từ phiên bản HTKK 3.2.5." + Environment.NewLine + "Ngoài ra, bạn có thể sử dụng ETAX để lập tờ khai này, thao tác tương tự như phần mềm HTKK.";
                    if (!isUseForWeb)
                        TVANClientXmlDBUtility.MsgBox(errorText);
                    return false;
                }
                
                var checkDir = new DirectoryInfo(StartupPath + "\\BarCode");
                if (!checkDir.Exists)
                    checkDir.Create();
                // The parsed barcode text is saved next to the program, overwriting any earlier
                // copy. The name is lower-cased and every "pdf" becomes "txt", so "\TK.PDF" is
                // saved as "\tk.txt".
                File.WriteAllText(checkDir.FullName + "\\" + FileName.ToLower().Replace("pdf", "txt"), parsedBarcode);

                // The overall result is whatever parseStrBarcode reports for the parsed text.
                kqParse = parseStrBarcode(parsedBarcode);

                return kqParse;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
                if (!isUseForWeb)
                    TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi import tờ khai từ HTKK");

                return false;
            }
            
        }
        #endregion

    }

}
