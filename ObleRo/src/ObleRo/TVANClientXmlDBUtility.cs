/*
 * Keeps a per-company XML register of tax filings, each a File record under
 * /Envelope/Database/Years. Records are read into TVANClientXmlDB_File objects, and single fields
 * are rewritten in place, with every call loading the whole file and saving it back. Replies for a
 * filing live in a separate file named after its ref under frmDeclaration.xmlKetQuaDatabasePath,
 * and the result readers join them to the filing's fields as TVANClientXmlDB_KetQua objects.
 * KiemTraNghiepVu, DaDangKySuDungDichVuTVAN and DaDuocPhepNopToKhai pick the latest G12 filing of
 * each kind and judge it by the error or result code of its last reply. Display helpers open
 * filings as PDF, Excel or XML, and CreateTVANService builds the service client with proxy
 * settings from the application config, all sharing static state on frmDeclaration such as the
 * database paths, isFastView, isTest and myApp.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using Microsoft.Win32;
using BrileRa.XsdToXml;

using TSD.Util;
using Microsoft.Xml.XMLGen;
namespace ObleRo
{
    public partial class TVANClientXmlDBUtility
    {
        /// <summary>
        /// Configures the importer from the company tax code held in frmMain and the data folder
        /// held in frmDeclaration, both read at call time, and returns the importer's own result.
        /// Any failure reaches the caller as a plain Exception carrying only the original message,
        /// so callers cannot catch it by the original exception type.
        /// </summary>
        public static bool ImportFromHTKK(string fileName,string startPath)
        {
            try
            {
                ImportPDF.clsImportPDF oImportPDF = new ImportPDF.clsImportPDF();
                oImportPDF.Key_MADN = ObleRo.frmMain.MSTDoanhNghiep;
                oImportPDF.DataFolderName = ObleRo.frmDeclaration.DataFolderName;
                oImportPDF.StartupPath = startPath;
                return oImportPDF.ImportPDFHTKK(fileName);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when the generator returns an empty message. A non-empty message or an
        /// exception is shown in an error dialog and gives false, so callers get no exception. Test
        /// mode comes from frmDeclaration.isTest, and filePath enters the generator with whatever
        /// value the caller gave it.
        /// </summary>
        public static bool CreateFile(string xmlDatabasePath, string startUpPath, string mstDN, string id, ref string filePath)
        {
            try
            {
                CreatePDF.clsCreatePDF oCreatePDF = new CreatePDF.clsCreatePDF();
                oCreatePDF.KhaiThu = frmDeclaration.isTest;
                oCreatePDF.sPathDatabase = xmlDatabasePath;
                oCreatePDF.StartupPath = startUpPath;
                oCreatePDF.sKey_MADN = mstDN;
                
                // The generator reports failure through the returned text rather than an
                // exception, and sets the output path through filePath.
                string mess = oCreatePDF.CreateFilePDF(id,ref filePath);
                if (mess.Length > 0)
                {
                    ErrorBox(new Exception(mess), "Lỗi tạo tờ khai dạng PDF");
                }
                return mess.Length == 0;
            }
            catch (Exception ex)
            {
                ErrorBox(ex, "Lỗi tạo tờ khai dạng PDF");
                return false;
            }
        }

        /// <summary>
        /// Same contract as CreateFile, for an Excel file: true on an empty message, otherwise an
        /// error dialog and false.
        /// </summary>
        public static bool CreateFileXlsx(string xmlDatabasePath, string startUpPath, string mstDN, string id, ref string filePath)
        {
            try
            {
                CreateExcel.clsCreateExcel oCreateExcel = new CreateExcel.clsCreateExcel();
                oCreateExcel.KhaiThu = frmDeclaration.isTest;
                oCreateExcel.sPathDatabase = xmlDatabasePath;
                oCreateExcel.StartupPath = startUpPath;
                oCreateExcel.sKey_MADN = mstDN;
                // Cleared first, so a path left from an earlier call is not handed to the
                // generator.
                filePath = "";
                string mess = oCreateExcel.CreateExcelFile(id, ref filePath);
                if (mess.Length > 0)
                {
                    ErrorBox(new Exception(mess), "Lỗi tạo tờ khai/phụ lục dạng Excel");
                }
                return mess.Length == 0;
            }
            catch (Exception ex)
            {
                ErrorBox(ex, "Lỗi tạo tờ khai/phụ lục dạng Excel");
                return false;
            }
        }

        
        /// <summary>
        /// Shows a saved XML filing through an XSL stylesheet. The template record comes from maTK,
        /// unless the file's DATA/HEADER/TRAN_CODE names another one, which then wins. The
        /// stylesheet is copied to HtmFile\tempToKhaiXSL.xsl. The filing, with a processing
        /// instruction pointing at that copy and its namespaces removed, goes to
        /// HtmFile\tempToKhai.xml, which frmViewXml shows. A missing file does nothing, and any
        /// error goes to an error dialog.
        /// </summary>
        public static void ViewFileXml(string filePath,string maTK)
        {
            try
            {
                HSoThueDTu tk = XmlSampleGenerator.DanhSachToKhai.Find(item => item.maTKhai == maTK);


                if (File.Exists(filePath))
                {
                    // The raw text is kept for the string edits below, while the parsed document
                    // serves only for reading header fields.
                    string s = File.ReadAllText(filePath);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filePath);
                    string maTKThongBao = "";
                    // A missing element makes SelectSingleNode return null and InnerText throw.
                    // The empty catch turns that into an empty code, so files without this header
                    // keep the lookup by maTK.
                    try
                    { maTKThongBao = doc.SelectSingleNode("DATA/HEADER/TRAN_CODE").InnerText; }
                    catch (Exception ex)
                    {

                    }
                    if (maTKThongBao.Length > 0)
                    {
                        tk = XmlSampleGenerator.DanhSachToKhai.Find(item => item.maTKhai == maTKThongBao);
                    }
                    // Either lookup can fail: maTK may not be in the list, or TRAN_CODE may name
                    // an unknown template.
                    if (tk == null)
                    {
                        MsgBox("Không tìm thấy tờ khai trong danh sách tờ khai");
                        return;
                    }
                    string msgID = "";
                    try
                    { msgID = doc.SelectSingleNode("DATA/HEADER/MSG_ID").InnerText; }
                    catch (Exception ex)
                    {

                    }
                    string xslName = tk.xslName;
                    // Example: xslName "tk.xsl" becomes "tk-999.xsl". Only the first two
                    // dot-separated parts are kept, so a name like "a.b.xsl" would give "a-999.b".
                    if (msgID == "999")
                    {
                        xslName = xslName.Split('.')[0] + "-999." + xslName.Split('.')[1];
                    }
                     // The stylesheet must exist under HtmFile in the startup folder. Otherwise a
                     // message names the full path and nothing is written.
                     if (!File.Exists(Application.StartupPath + "\\HtmFile\\" + xslName))
                    {
                        MsgBox("Không tìm thấy file : " + Application.StartupPath + "\\HtmFile\\" + xslName);
                        return;
                    }
               FileInfo f = new FileInfo(filePath);

                    
                string xslFileFullPath = Application.StartupPath + "\\HtmFile\\" + xslName;
                        CreatePDF.clsCreatePDF oCreatePDF = new CreatePDF.clsCreatePDF();
                        // The content is written under a fixed name, so the href in the processing
                        // instruction inserted below points to it whatever the template's own file
                        // name is.
                        string xslFileContent = oCreatePDF.getContentFileHTML(xslFileFullPath);


                        xslFileFullPath = Application.StartupPath + "\\HtmFile\\tempToKhaiXSL.xsl";

                        File.WriteAllText(xslFileFullPath, xslFileContent);
                        // The processing instruction is added only when the declaration matches
                        // one of these two exact texts; a declaration written any other way leaves
                        // the file without a stylesheet link. The second form is also rewritten
                        // with a lowercase encoding name.
                        s = s.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><?xml-stylesheet type='text/xsl' href='tempToKhaiXSL.xsl'?>");
                        s = s.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?><?xml-stylesheet type='text/xsl' href='tempToKhaiXSL.xsl'?>");
                        // Dropping these declarations leaves the elements in no namespace. Only
                        // these three exact attribute strings are removed.
                        s = s.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://kekhaithue.gdt.gov.vn/TKhaiThue\"", "");
                        s = s.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://kekhaithue.gdt.gov.vn/HSoDKy\"", "");
                        s = s.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://kekhaithue.gdt.gov.vn/TBaoThue\"", "");
                       
                        // Without this, an xsi:nil left behind would use a prefix whose
                        // declaration was removed above, and the text would not parse as
                        // namespace-aware XML.
                        s = s.Replace("xsi:nil=\"false\"", "");
                        s = s.Replace("xsi:nil=\"true\"", "");

                        // Fixed temp name, overwritten on every call. The viewer reads this copy,
                        // not the original file.
                        File.WriteAllText(Application.StartupPath + "\\HtmFile\\tempToKhai.xml", s);

                        // Both branches open the same viewer. Outside fast view, a missing .xml
                        // association only adds a warning first, and a registry error adds an
                        // error dialog, before the viewer still opens.
                        if (!frmDeclaration.isFastView)
                        {
                            try
                            {
                                RegistryKey registryKey = Registry.ClassesRoot;
                                RegistryKey typeKey = registryKey.OpenSubKey(".xml");
                                if (typeKey != null)
                                {
                                    typeKey.Close();
                                }
                                else
                                {
                                    MsgBox("Máy tính của bạn chưa cài đặt phần mềm đọc file xml!");
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorBox(ex, "Lỗi mở file xml");
                            }
                            frmViewXml fViewXml = new frmViewXml(Application.StartupPath + "\\HtmFile\\tempToKhai.xml");
                            fViewXml.ShowDialog();
                        }
                        else
                        {
                            
                            frmViewXml fViewXml = new frmViewXml(Application.StartupPath + "\\HtmFile\\tempToKhai.xml");
                            fViewXml.ShowDialog();
                        }

                }
            }
            catch (Exception ex)
            {
                ErrorBox(ex, "ViewFileXml");
            }

        }
        /// <summary>
        /// Shortcut with no template code and no send type, so fileType "3" takes the
        /// external-viewer path.
        /// </summary>
        public static void ViewFile(string filePath,string fileType)
        {
            ViewFile(filePath, fileType, "","");
        }
         /// <summary>
         /// Shortcut with no send type, so the G14/G15 handling in the full overload is not reached
         /// from here.
         /// </summary>
         public static void ViewFile(string filePath, string fileType, string maTK)
        {
            ViewFile(filePath, fileType, maTK, "");
        }
        /// <summary>
        /// Picks the viewer by fileType: "0" is PDF, "3" is XML, and every other value, including
        /// empty, is treated as Excel. XML with sendType "G14" or "G15" goes to ViewFileXml, and
        /// other XML opens in the program registered under iTaxViewerFile. A missing file shows a
        /// message, and errors at this level end in a plain MessageBox.
        /// </summary>
        public static  void ViewFile(string filePath, string fileType, string maTK,string sendType)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    if (fileType == "0")
                    {
                        // When the built-in PDF form fails, isFastView is switched off for the
                        // whole application. This call then falls through to the external program
                        // below, and later calls skip the form.
                        if (frmDeclaration.isFastView)
                        {
                            try
                            {
                                frmViewPdf fViewPdf = new frmViewPdf(filePath);
                                fViewPdf.ShowDialog();
                            }
                            catch (Exception ex)
                            {
                                frmDeclaration.isFastView = false; 
                            }
                        }
                        // Reached both when fast view is off and right after it failed in this
                        // same call.
                        if (!frmDeclaration.isFastView)
                        {
                            try
                            {
                                // The .pdf key under HKEY_CLASSES_ROOT is only checked for
                                // existence. The file itself is then started by its path, so the
                                // program associated with it opens it.
                                RegistryKey registryKey = Registry.ClassesRoot;
                                RegistryKey typeKey =
                               registryKey.OpenSubKey(".pdf");
                                if (typeKey != null)
                                {
                                    typeKey.Close();
                                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                                    p.StartInfo.FileName = filePath;
                                    p.Start();
                                }
                                else
                                {
                                    MsgBox("Máy tính của bạn chưa cài đặt phần mềm đọc file pdf!");
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorBox(ex, "Lỗi mở file pdf");

                            }
                        }                        
                    }
                    else if (fileType == "3")
                    {
                        if (sendType == "G14" || sendType == "G15")
                        {
                            ViewFileXml(filePath, maTK);
                        }
                        else
                        {

                            try
                            {
                                // The viewer is looked up under HKEY_LOCAL_MACHINE. A missing key,
                                // or any failure including a value without the expected form,
                                // shows the install notice form instead.
                                RegistryKey registryKey = Registry.LocalMachine;
                                RegistryKey typeKey =
                               registryKey.OpenSubKey(@"SOFTWARE\Classes\iTaxViewerFile\DefaultIcon\");
                                if (typeKey != null)
                                {
                                    // The DefaultIcon value has the form "viewer.exe,0". The text
                                    // before the comma is the program path. The file path goes
                                    // quoted, as one argument.
                                    string viewerPath = typeKey.GetValue("").ToString().Split(',')[0];
                                    typeKey.Close();
                                    System.Diagnostics.Process.Start(viewerPath, "\"" + filePath + "\"");
                                }

                                else
                                {
                                    frmThongBaoCaiDatITaxViewer fViewer = new frmThongBaoCaiDatITaxViewer();
                                    fViewer.ShowDialog();
                                }
                            }
                            catch (Exception ex)
                            {
                                frmThongBaoCaiDatITaxViewer fViewer = new frmThongBaoCaiDatITaxViewer();
                                fViewer.ShowDialog();
                            }

                        }

                    }
                    else
                    {
                        try
                        {
                            // As for PDF, a .xlsx association is checked first. When it is missing
                            // or anything fails, the Excel install notice is shown.
                            RegistryKey registryKey = Registry.ClassesRoot;
                            RegistryKey typeKey =
                           registryKey.OpenSubKey(".xlsx");
                            if (typeKey != null)
                            {
                                typeKey.Close();
                                System.Diagnostics.Process p = new System.Diagnostics.Process();
                                p.StartInfo.FileName = filePath;
                                p.Start();
                            }
                            else
                            {
                                frmThongBaoCaiDatExcel fExcel = new frmThongBaoCaiDatExcel();
                                fExcel.ShowDialog();
                            }
                        }
                        catch (Exception ex)
                        {
                            frmThongBaoCaiDatExcel fExcel = new frmThongBaoCaiDatExcel();
                            fExcel.ShowDialog();
                        }

                    }
                }
                else
                {
                    MsgBox("Không có file đính kèm");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Shows a modal, topmost message form. frmDeclaration.myApp must already be set, since
        /// fonts are applied through it before showing.
        /// </summary>
        public  static void MsgBox(string strMess)
        {
            TSD.Util.frmMsgBox f = new frmMsgBox();

            frmDeclaration.myApp.checkFont();
            frmDeclaration.myApp.SetTitleFont(f, false);

            f.Message = strMess;

            f.TopMost = true;
            f.ShowDialog();
        }
        /// <summary>
        /// Modal, topmost error form holding both the caption text and the exception. Like MsgBox,
        /// it needs frmDeclaration.myApp.
        /// </summary>
        public  static void ErrorBox(Exception ex,string strMess)
        {
            TSD.Util.frmErrHandle f = new frmErrHandle();
            frmDeclaration.myApp.checkFont();
            frmDeclaration.myApp.SetTitleFont(f, false);
            f.msgError = strMess;
            f.ex = ex;
            f.TopMost = true;
            f.ShowDialog();

        }


        /// <summary>
        /// Each filter argument is an XPath fragment with its operator included, such as type
        /// "='G12'", and only arguments longer than three characters are used. Trace for type
        /// "='G12'" with the rest empty: "[ and (sendType ='G12') and ]" loses its leading and
        /// trailing " and " to give "[(sendType ='G12')]". Each fragment is wrapped in parentheses,
        /// so an argument like "='10' or status = '-3'" keeps its "or" inside the test. Matching
        /// records become objects keyed 0, 1, 2 in document order, and load errors propagate.
        /// </summary>
        public static SortedList GetDataFromXML(string filePath, string year, string period, string type, string status, string function)
        {
            SortedList dataList = new SortedList();
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode docNode = null;

            docNode = doc.SelectSingleNode(@"/Envelope/Database");

            string whereOption = "[ and ";
            if (year.Length > 3)
                whereOption = whereOption + "(year " + year + ") and ";

            if (period.Length > 3)
                whereOption = whereOption + "(period " + period + ") and ";

            if (type.Length > 3)
                whereOption = whereOption + "(sendType " + type + ") and ";

            if (status.Length > 3)
                whereOption = whereOption + "(status " + status + ") and ";

            if (function.Length > 3)
                whereOption = whereOption + "(sendFunction " + function + ") and ";
            whereOption += "]";
            whereOption = whereOption.Replace("[ and ", "[");
            whereOption = whereOption.Replace(" and ]", "]");

            // With every argument exactly three characters long, the filter is dropped outright.
            // All-empty arguments reach the same result through the "[]" check below.
            if (year.Length == 3 & period.Length == 3 &
                type.Length == 3 & status.Length == 3 & function.Length == 3)
                whereOption = "";
            if (whereOption == "[]")
                whereOption = "";
            XmlNodeList nodeList = null;
            if (docNode != null)
            {
                // The path is absolute, so docNode serves only to confirm that the register has a
                // Database element.
                nodeList = docNode.SelectNodes(
                    @"/Envelope/Database/Years/File" + whereOption);

                int i = 0;
                // Keys count only kept records, so they stay consecutive even when GetFileFromNode
                // rejects one. KiemTraNghiepVu and the other checks index the list by these keys.
                foreach (XmlNode n in nodeList)
                {
                    TVANClientXmlDB_File f = GetFileFromNode(n);
                    if (f != null)
                        dataList.Add(i++, f);
                }
            }
            return dataList;
        }

        /// <summary>
        /// Returns the first File whose id child equals id, or null when there is none or the
        /// register has no Database element. Load and XPath errors propagate to the caller.
        /// </summary>
        public static TVANClientXmlDB_File GetFileFromID(string filePath, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode docNode = null;

            docNode = doc.SelectSingleNode(@"/Envelope/Database");
            XmlNode nodeList = null;
            if (docNode != null)
            {
                nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id='" + id + @"']");
                if (nodeList != null)
                {
                    return GetFileFromNode(nodeList);
                }
            }
            return null;
            
        }

        /// <summary>
        /// Maps one File element to an object, or returns null when any required child is missing,
        /// since SelectSingleNode then yields null and the catch swallows the resulting exception.
        /// sendType is built as "&lt;sendType&gt;;&lt;type&gt;", so "G12" and "200" give "G12;200",
        /// the form the checks below compare against. Optional children have defaults: ngayKeKhai
        /// and ghiChu become "", version becomes "1.0", and lanKeKhai becomes "1". pdfName is set
        /// to "", and loaiToKhai comes from the addition element.
        /// </summary>
        private static TVANClientXmlDB_File GetFileFromNode(XmlNode n)
        {
            try
            {
                TVANClientXmlDB_File f = new TVANClientXmlDB_File();
                f.id = n.SelectSingleNode(@"id").InnerText;
                f.idParent = n.SelectSingleNode(@"idParent").InnerText;
                f.sendType = n.SelectSingleNode(@"sendType").InnerText + ";" + n.SelectSingleNode(@"type").InnerText;
                f.type = n.SelectSingleNode(@"type").InnerText;
                f.name = n.SelectSingleNode(@"name").InnerText;
                f.REF = n.SelectSingleNode(@"ref").InnerText;
                f.period = n.SelectSingleNode(@"period").InnerText;
                f.year = n.SelectSingleNode(@"year").InnerText;
                f.xmlName = n.SelectSingleNode(@"xmlName").InnerText;
                f.xmlPath = n.SelectSingleNode(@"xmlPath").InnerText;
                f.pdfName = "";
                f.filePath = n.SelectSingleNode(@"filePath").InnerText;

                f.isSign = n.SelectSingleNode(@"isSign").InnerText;
                f.dateSign = n.SelectSingleNode(@"dateSign").InnerText;

                try
                {
                    // Parsed with the current culture. Text that does not parse is kept as stored
                    // instead of being turned into dd/MM/yyyy HH:mm:ss.
                    DateTime dt = DateTime.Parse(n.SelectSingleNode(@"dateCreate").InnerText);
                    f.dateCreate = dt.ToString("dd/MM/yyyy HH:mm:ss");
                }
                catch
                {
                    f.dateCreate = n.SelectSingleNode(@"dateCreate").InnerText;
                }
                f.userCreate = n.SelectSingleNode(@"userCreate").InnerText;

                f.dateEdit = n.SelectSingleNode(@"dateEdit").InnerText;
                f.userEdit = n.SelectSingleNode(@"userEdit").InnerText;
                f.ngayKeKhai = (n.SelectSingleNode(@"ngayKeKhai") == null ? "" : n.SelectSingleNode(@"ngayKeKhai").InnerText);
                f.status = n.SelectSingleNode(@"status").InnerText;

                f.sendFunction = n.SelectSingleNode(@"sendFunction").InnerText;

                f.toCode = n.SelectSingleNode(@"toCode").InnerText;
                f.toName = n.SelectSingleNode(@"toName").InnerText;
                f.statusText = n.SelectSingleNode(@"statusText").InnerText;
                f.fileType = n.SelectSingleNode(@"fileType").InnerText;
                f.loaiToKhai = n.SelectSingleNode(@"addition").InnerText;
                f.isImport = n.SelectSingleNode(@"isImport").InnerText;
                if (n.SelectSingleNode(@"ghiChu") != null)
                    f.ghiChu = n.SelectSingleNode(@"ghiChu").InnerText;
                else
                    f.ghiChu = "";
                if (n.SelectSingleNode(@"version") != null)
                    f.version = n.SelectSingleNode(@"version").InnerText;
                else
                    f.version = "1.0";
                if (n.SelectSingleNode(@"lanKeKhai") != null)
                    f.lanKeKhai = n.SelectSingleNode(@"lanKeKhai").InnerText;
                else
                    f.lanKeKhai = "1";

                return f;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Setting status "0" also resets isSign to "0". The two changes are separate load-and-save
        /// rounds on the file.
        /// </summary>
        public static void UpdateStatusDataFromXMLByRef(string filePath, string refValue, string newStatus)
        {
            UpdateNodeFromXMLByRef(filePath, refValue, "status", newStatus);
            if (newStatus == "0")
            {
                UpdateNodeFromXMLByRef(filePath, refValue, "isSign", "0");
            }
        }

        public static void UpdateStatusTextDataFromXMLByRef(string filePath, string refValue, string newStatusText)
        {
            UpdateNodeFromXMLByRef(filePath, refValue, "statusText", newStatusText);
        }


        /// <summary>
        /// Changes the named child of the first File whose ref matches, then saves. With no match,
        /// the file is still saved unchanged. A missing Database or missing child throws before
        /// saving, and the error is rethrown as a plain Exception with the original message.
        /// </summary>
        public static void UpdateNodeFromXMLByRef(string filePath, string refValue,string nodeName, string newValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[ref ='" + refValue + @"']");
                if (nodeList != null)
                {
                    // nodeName is a child name relative to the record, such as "status", and only
                    // the first child with that name changes.
                    nodeList.SelectSingleNode(nodeName).InnerText = newValue;
                }
                doc.Save(filePath);

            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Copies the filing's files to names carrying its lanKeKhai number and points xmlName,
        /// xmlPath, pathHTM, filePath and pdfName at the copies. Example: with lanKeKhai 2,
        /// "\Data\tk.xml" becomes "\Data\tk2.xml". All five children must exist, or the exception
        /// skips the save and no stored path changes. Copies made before the failure stay on disk.
        /// </summary>
        public static void SaoLuuToKhai(string filePath, string refValue)
        {

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[ref ='" + refValue + @"']");
                if (nodeList != null)
                {
                    // A missing or non-numeric lanKeKhai counts as 1.
                    int lanKeKhai = 1;
                    if (nodeList.SelectSingleNode("lanKeKhai") != null)
                    {
                        try
                        {
                            lanKeKhai = int.Parse(nodeList.SelectSingleNode("lanKeKhai").InnerText);
                        }
                        catch
                        {
                            lanKeKhai = 1;
                        }
                    }

                    // Each call copies when the stored path exists under the startup folder. On
                    // failure it returns the old path, so that field keeps its value while the
                    // others still change.
                    nodeList.SelectSingleNode("xmlName").InnerText = ThayDoiDuongDan(nodeList.SelectSingleNode("xmlName").InnerText, lanKeKhai, false);
                    nodeList.SelectSingleNode("xmlPath").InnerText = ThayDoiDuongDan(nodeList.SelectSingleNode("xmlPath").InnerText, lanKeKhai, true);
                    nodeList.SelectSingleNode("pathHTM").InnerText = ThayDoiDuongDan(nodeList.SelectSingleNode("pathHTM").InnerText, lanKeKhai, true);
                    nodeList.SelectSingleNode("filePath").InnerText = ThayDoiDuongDan(nodeList.SelectSingleNode("filePath").InnerText, lanKeKhai, true);
                    nodeList.SelectSingleNode("pdfName").InnerText = ThayDoiDuongDan(nodeList.SelectSingleNode("pdfName").InnerText, lanKeKhai, false);

                }
              
                doc.Save(filePath);
              

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        /// <summary>
        /// Inserts the index before every "." in the path, so "\Data\tk.xml" with 2 becomes
        /// "\Data\tk2.xml", and a dotted folder name changes too. The stored path is appended
        /// directly to StartupPath, so it must begin with a separator. The target is overwritten.
        /// On failure the original path is returned, so the caller keeps it.
        /// </summary>
        public static string ThayDoiDuongDan(string s,int index,bool copy)
        {
            try
            {
                string newPath = s.Replace(".", index.ToString()+ ".");
                if (File.Exists(Application.StartupPath + s))
                {
                    File.Copy(Application.StartupPath + s, Application.StartupPath + newPath, true);
                }

                return newPath;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Không sao lưu được tệp:" + s);
                return s;
            }

        }
        /// <summary>
        /// Returns the type child of the File whose id equals idParent, or "" when there is none.
        /// Errors are rethrown as a plain Exception.
        /// </summary>
        public static string GetParentType(string filePath, string idParent)
        {
            string parentType = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id ='" + idParent + @"']");
                if (nodeList != null)
                {
                    parentType = nodeList.SelectSingleNode("type").InnerText;
                }

                return parentType;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        /// <summary>
        /// Like UpdateNodeFromXMLByRef for status, but keyed by id. isSign is not touched, and the
        /// file is saved even when no record matches.
        /// </summary>
        public static void UpdateStatusDataFromXMLByID(string filePath, string idValue, string newStatus)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id ='" + idValue + @"']");
                if(nodeList!=null)
                    nodeList.SelectSingleNode("status").InnerText = newStatus;
                doc.Save(filePath);

            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Creates the ngayKeKhai child when missing, as the last child of the record. Older
        /// records thus gain the field that GetFileFromNode otherwise defaults to "".
        /// </summary>
        public static void UpdateNgayKeKhaiFromXMLByID(string filePath, string idValue, string ngayKeKhai)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id ='" + idValue + @"']");
                if (nodeList != null)
                {
                    if (nodeList.SelectSingleNode("ngayKeKhai") == null)
                    {
                        XmlNode n = doc.CreateNode(XmlNodeType.Element, "ngayKeKhai", null);
                        nodeList.AppendChild(n);
                    }
                    nodeList.SelectSingleNode("ngayKeKhai").InnerText = ngayKeKhai;
                }
                doc.Save(filePath);

            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns a two-element array of toCode and toName for the record with this id. When no
        /// record matches, both elements stay null, but the array itself is not null.
        /// </summary>
        public static string[] GetChiCucFromXML(string filePath, string idToKhai)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode docNode = null;

                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id = '" + idToKhai + @"']");
                string[] ret = new string[2];
                if (nodeList != null)
                {
                    ret[0] = nodeList.SelectSingleNode("toCode").InnerText;
                    ret[1] = nodeList.SelectSingleNode("toName").InnerText;
                }
                return ret;
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Counts all reply entries for the filing's ref, with no result-code filter. The filing is
        /// found again in the register by REF, so a REF missing from the register gives a null
        /// record and a NullReferenceException in the next call.
        /// </summary>
        public static int GetSoPhanHoi(string filePath, TVANClientXmlDB_File f)
        {
            SortedList dataList = GetDataTraVeFromXML(filePath, f.REF, "");
            return dataList.Count;
        }
        /// <summary>
        /// Same lookup as GetFileFromID, but keyed by the ref child, with errors rethrown as a
        /// plain Exception.
        /// </summary>
        public static TVANClientXmlDB_File GetDataFromXML(string filePath, string refValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode docNode = null;
                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[ref ='" + refValue + @"']");
                if (nodeList != null)
                {
                    return GetFileFromNode(nodeList);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            
        }

        /// <summary>
        /// Same as GetFileFromID, except that errors are rethrown as a plain Exception with the
        /// original message.
        /// </summary>
        public static TVANClientXmlDB_File GetDataFromXMLByID(string filePath, string idValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode docNode = null;
                docNode = doc.SelectSingleNode(@"/Envelope/Database");
                XmlNode nodeList = docNode.SelectSingleNode(
                @"/Envelope/Database/Years/File[id ='" + idValue + @"']");
                if (nodeList != null)
                {
                    return GetFileFromNode(nodeList);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Runs the same filter as GetDataFromXML, then concatenates the replies of every matching
        /// filing. They go under keys 0, 1, 2 across filings, in filing order and then reply order.
        /// </summary>
        public static SortedList GetDataTraVeFromXML(string filePath, string year, string period,
            string type, string status, string function, string resultCode)
        {
            SortedList retList = new SortedList();
            SortedList toKhai = GetDataFromXML(filePath, year, period, type, status, function);
            int k = 0;
            for (int i = 0; i < toKhai.Count; i++)
            {
                TVANClientXmlDB_File f = (TVANClientXmlDB_File)toKhai.GetByIndex(i);
                SortedList list = GetDataTraVeFromXML(filePath, f.REF, resultCode);
                for (int j = 0; j < list.Count; j++)
                    retList.Add(k++, list.GetByIndex(j));
            }
            return retList;
        }

        /// <summary>
        /// Resolves REF to its register record, then reads that record's replies.
        /// </summary>
        public static SortedList GetDataTraVeFromXML(string filePath,
            string REF, string resultCode)
        {
            TVANClientXmlDB_File file = GetDataFromXML(filePath, REF);
            return GetDataTraVeFromXML(file, resultCode);
        }

        /// <summary>
        /// Reads replies from xmlKetQuaDatabasePath\&lt;REF&gt;.xml, and returns an empty list when
        /// that file is missing or its root ref child differs from REF. resultCode, when given, is
        /// an XPath fragment with its operator, tested against the root's resultCode child. Keys
        /// follow document order, so the last key holds the last reply, which the checks below read
        /// as the latest.
        /// </summary>
        public static SortedList GetDataTraVeFromXML(TVANClientXmlDB_File toKhai, string resultCode)
        {
            SortedList retlist = new SortedList();

            TVANClientXmlDB_File f = toKhai;
            if (!File.Exists(frmDeclaration.xmlKetQuaDatabasePath + "\\" + f.REF + ".xml"))
                return retlist;

            XmlDocument doc = new XmlDocument();
            doc.Load(frmDeclaration.xmlKetQuaDatabasePath + "\\" + f.REF + ".xml");
            XmlNode docNode = null;
            string query = "";
            if (resultCode.Length != 0)
                query = @" and resultCode " + resultCode + "";
            docNode = doc.SelectSingleNode(@"/DeclarationGets[ref ='" + f.REF + "'" + query + @"]");
            if (docNode != null)
            {
                XmlNode contentRoot =
                    doc.SelectSingleNode(@"/DeclarationGets/Contents");
                XmlNodeList contents =
                    doc.SelectNodes(@"/DeclarationGets/Contents/content");
                // A single entry is kept whatever its loai. With more, entries whose loai is
                // ';100' are dropped. Under XPath rules, an entry with no loai child is dropped
                // too, because a comparison with an empty node-set is false.
                if (contents.Count > 1)
                {
                    contents = doc.SelectNodes(@"/DeclarationGets/Contents/content[loai !=';100']");
                }
                for (int j = 0; j < contents.Count; j++)
                {
                    TVANClientXmlDB_KetQua data = new TVANClientXmlDB_KetQua();
                    data.Root = contents[j].SelectSingleNode(@"Root").InnerText;
                    data.path = contents[j].SelectSingleNode(@"path").InnerText;
                    string dateTra = contents[j].SelectSingleNode(@"ngaynhan").InnerText;
                    try
                    {
                        // Reformatted to day/month/year. A date that does not parse with the
                        // current culture becomes "".
                        data.ngaynhan = DateTime.Parse(dateTra).ToString("dd/MM/yyyy");
                    }
                    catch
                    {
                        data.ngaynhan = "";
                    }
                    data.ResultText = contents[j].SelectSingleNode(@"resultText").InnerText;
                    data.ResultCode = contents[j].SelectSingleNode(@"resultCode").InnerText;
                    data.ErrorText = contents[j].SelectSingleNode(@"errorText").InnerText;
                    data.ErrorCode = contents[j].SelectSingleNode(@"errorCode").InnerText;

                    // type receives the combined "sendType;type" text from the filing.
                    data.name = f.name;
                    data.REF = f.REF;
                    data.period = f.period;
                    data.status = f.status;
                    data.type = f.sendType;
                    data.year = f.year;
                    data.sendFunction = f.sendFunction;
                    data.toName = f.toName;
                    data.loaiToKhai = f.loaiToKhai;
                    data.ngayKeKhai = f.ngayKeKhai;
                    retlist.Add(j, data);

                }

            }
            return retlist;
        }

        /// <summary>
        /// Field values go into the markup unescaped, except the names, so they must contain no
        /// XML markup characters. Otherwise InnerXml throws and nothing is saved. The new record
        /// goes last under Years.
        /// </summary>
        public static void AppendFileToDataTraVeXML(string filePath, TVANClientXmlDB_File f)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode trave = doc.SelectSingleNode(@"/Envelope/Database/Years");

                XmlElement newnode = doc.CreateElement("File");
                StringBuilder sb = new StringBuilder();
                sb.Append(@"<id>" + f.id + @"</id>");
                sb.Append(@"<idParent>" + f.idParent + @"</idParent>");
                sb.Append(@"<ref>" + f.REF + @"</ref>");
                sb.Append(@"<sendType>" + f.sendType + @"</sendType>");
                sb.Append(@"<toCode>" + f.toCode + @"</toCode>");
                sb.Append(@"<toName>" + System.Security.SecurityElement.Escape(f.toName) + @"</toName>");
                sb.Append(@"<addTime></addTime>");
                sb.Append(@"<addDate></addDate>");
                sb.Append(@"<addition>" + f.loaiToKhai + @"</addition>");
                sb.Append(@"<listItem></listItem>");
                // xmlName, xmlPath and dateSign are each written twice. Readers using
                // SelectSingleNode, including GetFileFromNode and UpdateNodeFromXMLByRef, see only
                // the first copy.
                sb.Append(@"<xmlName>" + f.xmlName + @"</xmlName>");
                sb.Append(@"<xmlPath>" + f.xmlPath + @"</xmlPath>");
                sb.Append(@"<typeIn></typeIn>");
                sb.Append(@"<listTypeIn></listTypeIn>");
                sb.Append(@"<listItemHTM></listItemHTM>");
                sb.Append(@"<pathHTM></pathHTM>");
                sb.Append(@"<fileType>" + f.fileType + @"</fileType>");
                sb.Append(@"<dateSign>" + f.dateSign + @"</dateSign>");
                sb.Append(@"<type>" + f.type + @"</type>");
                sb.Append(@"<name>" + System.Security.SecurityElement.Escape(f.name) + @"</name>");
                sb.Append(@"<sendFunction>" + f.sendFunction + @"</sendFunction>");
                sb.Append(@"<period>" + f.period + @"</period>");
                sb.Append(@"<year>" + f.year + @"</year>");
                sb.Append(@"<xmlName>" + f.xmlName + @"</xmlName>");
                sb.Append(@"<xmlPath>" + f.xmlPath + @"</xmlPath>");
                sb.Append(@"<pdfName>" + f.pdfName + @"</pdfName>");
                sb.Append(@"<pdfPath>" + f.filePath + @"</pdfPath>");
                sb.Append(@"<filePath>" + f.filePath + @"</filePath>");
                // isSign and status take the _isSign and _status fields, while statusText takes
                // status.
                sb.Append(@"<isSign>" + f._isSign + @"</isSign>");
                sb.Append(@"<dateSign>" + f.dateSign + @"</dateSign>");
                sb.Append(@"<dateCreate>" + f.dateCreate + @"</dateCreate>");
                sb.Append(@"<userCreate>" + f.userCreate + @"</userCreate>");
                sb.Append(@"<dateEdit>" + f.dateEdit + @"</dateEdit>");
                sb.Append(@"<userEdit>" + f.userEdit + @"</userEdit>");
                sb.Append(@"<status>" + f._status + @"</status>");
                sb.Append(@"<statusText>" + f.status + @"</statusText>");
                // isImport is written as 0 for every record appended here.
                sb.Append(@"<isImport>0</isImport>");
                sb.Append(@"<ghiChu>" + f.ghiChu + @"</ghiChu>");
                sb.Append(@"<lanKeKhai>" + f.lanKeKhai + @"</lanKeKhai>");
                sb.Append(@"<ngayKeKhai>" + f.ngayKeKhai + @"</ngayKeKhai>");
                newnode.InnerXml = sb.ToString();
                trave.AppendChild(newnode);
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            

        }

        

        /// <summary>
        /// Creates the folder when needed and writes an empty register: an Envelope with a Database
        /// holding totalFile 0 and an empty Years element. An existing file at filePath is
        /// overwritten. On failure it shows an error dialog and returns false.
        /// </summary>
        public static bool CreateDataXml(string filePath)
        {
            try
            {
                FileInfo f = new FileInfo(filePath);
                if (!Directory.Exists(f.Directory.FullName))
                {
                    Directory.CreateDirectory(f.Directory.FullName);
                }
                XmlDocument doc = new XmlDocument();
                StringBuilder sb = new StringBuilder();
                sb.Append(@"<?xml version=""1.0"" encoding=""utf-8""?>");
                sb.Append("<Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                sb.Append("<Database>");
                sb.Append("<totalFile>0</totalFile>");
                sb.Append("<Years></Years>");
                sb.Append("</Database>");
                sb.Append("</Envelope>");
                doc.LoadXml(sb.ToString());
                doc.Save(filePath);
                return true;
            }
            catch (Exception ex)
            {
                ErrorBox(ex, "Lỗi tạo file dữ liệu!");
                return false;
            }
        }

        /// <summary>
        /// Returns the code from DaDangKySuDungDichVuTVAN.
        /// </summary>
        public static int KiemTraNghiepVu(SortedList arGui, int a)
        {
            return DaDangKySuDungDichVuTVAN();
        }
        /// <summary>
        /// Checks whether the filing being sent may go ahead, returning "" when it may and a
        /// message when it may not. The id is element 3 of the ArrayList at the first entry of
        /// arGui. All G12 filings with status '10' or '-3' are reduced to one per sendType, each
        /// judged accepted when its last reply has an empty ErrorCode. If the filing's own type is
        /// already accepted, a message comes back first; otherwise G12;200 and then G12;201 must
        /// both be accepted, except for the type being sent.
        /// </summary>
        public static string KiemTraNghiepVu(SortedList arGui)
        {
            string idToKhai = (arGui.GetByIndex(0) as ArrayList)[3] as string;
            TVANClientXmlDB_File fileKhaiDangGui = 
                GetFileFromID(frmDeclaration.xmlDatabasePath, idToKhai);

           SortedList arToKhaiDaNhan = GetDataFromXML(frmDeclaration.xmlDatabasePath, "",
                "", "='G12'", "='10' or status = '-3'", "");
            SortedList arLatestKhai = new SortedList();
            // fr-FR reads ngayKeKhai day first, then month. An empty or unparseable ngayKeKhai
            // throws once a second filing of the same type needs comparing, and nothing here
            // catches it.
            IFormatProvider culture = new CultureInfo("fr-FR", true);
            for (int i = 0; i < arToKhaiDaNhan.Count; i++)
            {


                TVANClientXmlDB_File f = arToKhaiDaNhan[i] as TVANClientXmlDB_File;
                // For every sendType except G12;201 and G12;203, the filing with the later
                // ngayKeKhai wins, read day-first through the fr-FR culture. For those two types
                // the first one found in register order is kept.
                if (f.sendType != "G12;201" & f.sendType != "G12;203")
                {


                    if (!arLatestKhai.ContainsKey(f.sendType))
                {
                        arLatestKhai.Add(f.sendType, f);
                }
                else
                {

                        TVANClientXmlDB_File f1 = (TVANClientXmlDB_File)arLatestKhai[f.sendType];
                    DateTime date1 = DateTime.Parse(f1.ngayKeKhai, culture);
                    DateTime date2 = DateTime.Parse(f.ngayKeKhai, culture);
                    if (date1 < date2)
                    {
                            arLatestKhai[f.sendType] = f;
                    }
                }
            }
                else
                {
                    if (!arLatestKhai.ContainsKey(f.sendType))
                    {
                        arLatestKhai.Add(f.sendType, f);
                    }
                }

            }
            SortedList arKetQua = new SortedList();
            // arLatestKhai holds one filing per sendType, so each type's flag comes from its
            // single kept filing.
            for (int i = 0; i < arLatestKhai.Count; i++)
            {
               TVANClientXmlDB_File f = arLatestKhai.GetByIndex(i) as TVANClientXmlDB_File;
                SortedList ketqua = GetDataTraVeFromXML(f, "");
                if (ketqua.Count > 0)
                {
                    // Only the last reply counts. An empty ErrorCode marks the type accepted, any
                    // error code marks it not accepted, and a filing with no replies leaves its
                    // type absent.
                    string ctloi = (ketqua.GetByIndex(ketqua.Count - 1) as TVANClientXmlDB_KetQua).ErrorCode ;
                    if (!arKetQua.ContainsKey(f.sendType))
                    {
                        arKetQua.Add(f.sendType, ctloi.Length == 0);
                    }
                    else
                    {
                        arKetQua[f.sendType] = ctloi.Length == 0;
                    }

                }
            }
            string kq = "";
            // A non-empty answer here ends the check before the prerequisite tests below.
            kq = KiemTraDaDuocChapNhan(arKetQua, fileKhaiDangGui.sendType);
            if (kq.Length > 0)
                return kq;
            if (fileKhaiDangGui.sendType != "G12;200")
            {
                // A type with no stored result counts as not accepted.
                if (!arKetQua.ContainsKey("G12;200") || !(bool)arKetQua["G12;200"])
                {
                    kq = "Chua dang ky su dung TVAN";
                    return kq;
                }
            }
            if (fileKhaiDangGui.sendType != "G12;201")
            {
                if (!arKetQua.ContainsKey("G12;201") || !(bool)arKetQua["G12;201"])
                {
                    kq = "Chua dang ky nop ho so thue qua TVAN";
                    return kq;
                }
            }

            switch (fileKhaiDangGui.sendType)
            {
                case "G12;200":
                    break;
                case "G12;201":
                    if (!(bool)arKetQua["G12;200"])
                    {
                        kq = "Chua dang ky su dung TVAN";
                        break;
                    }
                    break;
            }
            return "";

        }



        /// <summary>
        /// Returns the prompt text only when sendType has a result and that result is accepted. An
        /// absent type or a rejected one gives "".
        /// </summary>
        public static string KiemTraDaDuocChapNhan(SortedList arKetQua,string sendType)
        {
            string kq = "";
            if (arKetQua.ContainsKey(sendType))
                if ((bool)arKetQua[sendType])
                {
                    kq = "Da dang ky va da dc chap nhan. co  tiep tuc ko";
                }
            return kq;
        }

        /// <summary>
        /// Returns 0, 1, 2 or 3 from the latest G12 filings of type 200 and 204 with status '10' or
        /// '-3'. For 200, an accepted last reply gives 1 and any other reply gives 2. For 204,
        /// accepted gives 3 and not accepted gives 0. A type without replies does not count, and
        /// with neither counting the result is 0. When both count, the one with the later
        /// ngayKeKhai decides, and a tie goes to 204.
        /// </summary>
        public static int DaDangKySuDungDichVuTVAN()
        {
            int doituongsudung = -1;
            // The type test rides inside the sendType fragment, giving "[(sendType ='G12' and
            // (type = '200' or type = '204')) and (status ='10' or status = '-3')]".
            SortedList arListToKhai =  GetDataFromXML(frmDeclaration.xmlDatabasePath, "",
                "", "='G12' and (type = '200' or type = '204')", "='10' or status = '-3'", "");
            SortedList arLatestKhai = new SortedList();
            IFormatProvider culture = new CultureInfo("fr-FR", true);
            for (int i = 0; i < arListToKhai.Count; i++)
            {
                TVANClientXmlDB_File f = arListToKhai[i] as TVANClientXmlDB_File;
                if (!arLatestKhai.ContainsKey(f.sendType))
                {
                    arLatestKhai.Add(f.sendType, f);
                }
                else
                {
                    TVANClientXmlDB_File f1 = (TVANClientXmlDB_File)arLatestKhai[f.sendType];
                    DateTime date1 = DateTime.Parse(f1.ngayKeKhai, culture);
                    DateTime date2 = DateTime.Parse(f.ngayKeKhai, culture);
                    // A later ngayKeKhai replaces the kept filing. So does a filing whose status
                    // equals the TrangThaiToKhai entry for "10" when the kept one's does not, even
                    // if it is older. Both sides are evaluated, since | and & do not
                    // short-circuit, and the dates are parsed first anyway.
                    if (date1 < date2 | (f1.status != TrangThaiToKhai.HashTable["10"].ToString() &
                        f.status == TrangThaiToKhai.HashTable["10"].ToString()))
                    {
                        arLatestKhai[f.sendType] = f;
                    }
                }

            }

            // No matching filing at all gives 0 before any reply file is read.
            if (arLatestKhai.Count == 0)
                return 0;
            SortedList arKetQua = new SortedList();
            for (int i = 0; i < arLatestKhai.Count; i++)
            {

                TVANClientXmlDB_File f = arLatestKhai.GetByIndex(i) as TVANClientXmlDB_File;
                // Same acceptance rule as in KiemTraNghiepVu: the last reply's ErrorCode must be
                // empty.
                SortedList ketqua = GetDataTraVeFromXML(f, "");
                if (ketqua.Count > 0)
                {
                    string ctloi = (ketqua.GetByIndex(ketqua.Count - 1)as TVANClientXmlDB_KetQua).ErrorCode;
                    if (!arKetQua.ContainsKey(f.sendType))
                    {
                        arKetQua.Add(f.sendType, ctloi.Length == 0);
                    }
                    else
                    {
                        arKetQua[f.sendType] = ctloi.Length == 0;
                    }

                }
            }
            if (arKetQua.ContainsKey("G12;200"))
            {
                if ((bool)arKetQua["G12;200"])
                    doituongsudung = 1;
                else
                    doituongsudung = 2;//Chua dc cap nhat
                
            }
            int doituongtikhoandoanhnghiep = -1;
            if (arKetQua.ContainsKey("G12;204"))
            {
                if ((bool)arKetQua["G12;204"])
                    doituongtikhoandoanhnghiep =
                        3;//"Da dang ky tai khoan doanh nghiep - Cho TCT cap nhat vao he thong tiep nhan to khai";
                else
                    doituongtikhoandoanhnghiep = 0;// "Da ngung dang ky tai khoan doanh nghiep";
            }
            if (doituongtikhoandoanhnghiep == -1)
            {
                if (doituongsudung != -1)
                    return doituongsudung;
                else return 0;
            }
            else
            {
                if (doituongsudung == -1)
                    return doituongtikhoandoanhnghiep;
                else
                {
                    // This branch needs both types to have replies, so both keys exist in
                    // arLatestKhai. With equal dates, the 204 code wins.
                    DateTime date1 = DateTime.Parse((arLatestKhai["G12;200"] as TVANClientXmlDB_File).ngayKeKhai, culture);
                    DateTime date2 = DateTime.Parse((arLatestKhai["G12;204"] as TVANClientXmlDB_File).ngayKeKhai, culture);

                    if (date1 > date2)
                        return doituongsudung;
                    else
                        return doituongtikhoandoanhnghiep;
                }

            }

           
        }

        /// <summary>
        /// Decides from replies whether the filing's own type may be submitted, returning 0, 1 or
        /// 3. Each G12 filing of type 201 or 203 with status '10' or '-3' is judged by its last
        /// reply. It qualifies when the result code has "&lt;type&gt;:02" with a period
        /// SoSanhKyKeKhai accepts, or when the error code has "&lt;type&gt;:IHTKK-051". A
        /// qualifying 201 gives 1, a 203 gives 3, and neither gives 0; with both, the result is 1
        /// only when the 201 reply's ngayKeKhai is strictly later.
        /// </summary>
        public static int DaDuocPhepNopToKhai(TVANClientXmlDB_File toKhaiMuonNop)
        {
            string maToKhai = toKhaiMuonNop.type;
            string Ky = toKhaiMuonNop.period;
            string Nam = toKhaiMuonNop.year;
            int doituongsudung = -1;
            SortedList arListToKhai = GetDataFromXML(frmDeclaration.xmlDatabasePath, "",
                "", "='G12' and (type = '201' or type = '203')", "='10' or status = '-3'", "");
            SortedList arLatestKhai = new SortedList();
            IFormatProvider culture = new CultureInfo("fr-FR", true);
            for (int i = 0; i < arListToKhai.Count; i++)
            {
                TVANClientXmlDB_File f = arListToKhai[i] as TVANClientXmlDB_File;
                
                // Reply files are read for every listed filing, not only the latest of each kind,
                // since a filing qualifies by its own reply's codes.
                SortedList ketqua = GetDataTraVeFromXML(f, "");
                if (ketqua.Count > 0)
                {
                    TVANClientXmlDB_KetQua rep = ketqua.GetByIndex(ketqua.Count-1) as TVANClientXmlDB_KetQua;

                    string resultCode = rep.ResultCode;
                    string errorCode = rep.ErrorCode;
                    if ((resultCode.Contains(maToKhai + ":02") &
                        SoSanhKyKeKhai(resultCode, maToKhai, Ky, Nam))
                        | errorCode.Contains(maToKhai+":IHTKK-051"))
                    {
                        if (!arLatestKhai.ContainsKey(f.sendType))
                        {
                            // The reply, not the filing, is kept, so ngayKeKhai below is the copy
                            // GetDataTraVeFromXML took from the filing.
                            arLatestKhai.Add(f.sendType, rep);
                        }
                        else  if (resultCode.Contains(maToKhai + ":02"))
                        {
                            // A later filing of the same kind replaces the kept one only when its
                            // reply carries ":02" and its ngayKeKhai is strictly later. A match
                            // through the error code alone does not replace an earlier one.
                            TVANClientXmlDB_KetQua f1 = (TVANClientXmlDB_KetQua)arLatestKhai[f.sendType];
                            DateTime date1 = DateTime.Parse(f1.ngayKeKhai, culture);
                            DateTime date2 = DateTime.Parse(rep.ngayKeKhai, culture);
                            if (date1 < date2 )
                            {
                                arLatestKhai[f.sendType] = rep;
                            }
                        }
                    }
                } 
            }
            if (arLatestKhai.Count == 0)
                return 0;
            
            // Only presence matters here: any kept reply counts, unlike DaDangKySuDungDichVuTVAN,
            // which also tells accepted from rejected.
            if (arLatestKhai.ContainsKey("G12;201"))
            {
                    doituongsudung = 1;

            }
            int doituongtikhoandoanhnghiep = -1;
            if (arLatestKhai.ContainsKey("G12;203"))
            {
                
                    doituongtikhoandoanhnghiep =
                        3;//"Da dang ky tai khoan doanh nghiep - Cho TCT cap nhat vao he thong tiep nhan to khai";

            }
            if (doituongtikhoandoanhnghiep == -1)
            {
                if (doituongsudung != -1)
                    return doituongsudung;
                else return 0;
            }
            else
            {
                if (doituongsudung == -1)
                    return doituongtikhoandoanhnghiep;
                else
                {
                    // Both keys exist in this branch. Equal dates go to 203, giving 3.
                    DateTime date1 = DateTime.Parse(
                        (arLatestKhai["G12;201"] as TVANClientXmlDB_KetQua).ngayKeKhai, culture);
                    DateTime date2 = DateTime.Parse(
                        (arLatestKhai["G12;203"] as TVANClientXmlDB_KetQua).ngayKeKhai, culture);

                    if (date1 > date2)
                        return doituongsudung;
                    else
                        return doituongtikhoandoanhnghiep;
                }

            }

        }

        /// <summary>
        /// Returns the text between the first "(" at or after startIndex and the next ")". Example:
        /// "ab(cd)e" from 0 gives "cd". No "(" gives "", and so does "()".
        /// </summary>
        public static string LayKyKeKhai(string resultCode,int startIndex)
        {
            startIndex = resultCode.IndexOf("(", startIndex);
            if (startIndex < 0)
                return "";
            int endIndex = resultCode.IndexOf(")", startIndex);
            // startIndex is not negative here, so the test turns on endIndex: a missing ")" gives
            // -1 and the result "".
            if (startIndex >= 0 & startIndex < endIndex)
                return resultCode.Substring(startIndex + 1, endIndex - startIndex - 1);
            else
                return "";
        }
        /// <summary>
        /// Returns true when the period in the reply is not after the requested one. Periods and
        /// years compare as text, periods padded to two characters, so "9" sorts before "10". No
        /// period in parentheses, or one without a "/", also gives true; the missing "/" reaches
        /// the catch. False only when the code has no "&lt;maToKhai&gt;:02" entry or the reply's
        /// period is later.
        /// </summary>
        public static bool SoSanhKyKeKhai(string resultCode, string maToKhai,string ky, string nam)
        {
            try
            {
                // Only the first occurrence of "<maToKhai>:02" is used. The parentheses searched
                // are the first ones after it, which may belong to a later entry when this one has
                // none.
                int maTokhaiIndex = resultCode.IndexOf(maToKhai + ":02");
                
                    if (maTokhaiIndex < 0)
                        return false;
                    string kyKK = LayKyKeKhai(resultCode, maTokhaiIndex);
                if (kyKK.Length > 0)
                {
                    string kqKy = kyKK.Substring(0, kyKK.IndexOf("/"));
                    string kqNam = kyKK.Substring(kyKK.IndexOf("/") + 1);

                    // Years compare as case-insensitive text, which matches numeric order only for
                    // years of equal length.
                    if (string.Compare(kqNam,nam,true) < 0)
                        return true;
                    // Example: reply period "3" and requested period "10" pad to "03" and "10", so
                    // the reply is not later and the result is true.
                    if ((kqNam == nam) & (string.Compare(kqKy.PadLeft(2, '0'), ky.PadLeft(2, '0'), true) <= 0))
                        return true;
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                return true;
            }
        }

       public static int DaNopThanhCongToKhai(TVANClientXmlDB_File toKhaiMuonNop)
        {
            
            return 0;
        }

        /// <summary>
        /// Returns true for blank input, and for anything under ten characters that parses as a
        /// long. Longer codes must have 13 digits once dashes are removed. The first ten characters
        /// then go through the check-digit test below.
        /// </summary>
        public static bool ValidateTaxCode(string sTaxCode)
        {
            long value;
            bool isValid = true;
            sTaxCode = sTaxCode.Trim();
            if (sTaxCode.Trim().Length == 0)
                return true;
            if (sTaxCode.Length < 10)
                return long.TryParse(sTaxCode, out value);
            if (sTaxCode.Length > 10)
            {
                string fullCode = sTaxCode.Replace("-", "");
                if (fullCode.Length != 13)
                    return false;
                if (!long.TryParse(fullCode, out value))
                    return false;
            }
            if (!long.TryParse(sTaxCode.Substring(0, 10), out value))
                return false;

            // The first nine digits are weighted 31, 29, 23, 19, 17, 13, 7, 5 and 3, and the tenth
            // must equal 10 minus the sum modulo 11. Example: "1000000001" sums to 31, and 31 mod
            // 11 is 9, so the check digit is 1 and it passes. A remainder of 0 asks for 10, which
            // no digit matches, so such codes always fail.
            int[] weights = new int[] { 31, 29, 23, 19, 17, 13, 7, 5, 3 };
            long sum = 0;
            for (int i = 0; i < weights.Length; i++)
                sum += weights[i] * int.Parse(sTaxCode[i].ToString());
            long checkDigit = 10L - sum % 11L;
            if (long.Parse(sTaxCode[9].ToString()) != checkDigit)
                isValid = false;
            return isValid;
        }

         /// <summary>
         /// Builds the service client for frmDeclaration.TVANUrl after reloading appSettings, so
         /// edits to the config file take effect. UseProxy "1" sets an explicit proxy from ProxyIp
         /// and ProxyPort, with credentials when ProxyUseName is non-empty. "2" uses
         /// WebRequest.DefaultWebProxy, and any other value or none asks SetUsingIEProxy. On
         /// failure, null after an error dialog comes only in the "1" case; otherwise the client is
         /// returned as far as it was set up.
         /// </summary>
         public static FenroTix.TVAN.TVANService CreateTVANService()
         {
             ConfigurationManager.RefreshSection("appSettings");
             ConfigurationManager.RefreshSection("applicationSettings");

             bool useProxy = false;
             string proxy = "";
             string proxyUser = "";
             string proxyPass = "";
             int port = 80;
             string proxyDomain = "";
             FenroTix.TVAN.TVANService service =
                 new FenroTix.TVAN.TVANService();
             
             service.Url = frmDeclaration.TVANUrl;

             try
             {

                 bool bUseDefaultProxy = false;


                 if (ConfigurationManager.AppSettings["UseProxy"] != null)
                 {
                     useProxy = ConfigurationManager.AppSettings["UseProxy"] == "1";
                     if (useProxy)
                     {
                         proxy = ConfigurationManager.AppSettings["ProxyIp"];
                         proxyUser = ConfigurationManager.AppSettings["ProxyUseName"];
                         proxyPass = ConfigurationManager.AppSettings["ProxyPass"];
                         proxyDomain = ConfigurationManager.AppSettings["ProxyDomain"];
                         // A missing ProxyUseName or a non-numeric ProxyPort throws here. The
                         // exception lands in the catch with useProxy true, so the caller gets
                         // null.
                         port = int.Parse(ConfigurationManager.AppSettings["ProxyPort"]);
                         WebProxy myProxy = new WebProxy(proxy, port);
                         if (proxyUser.Length > 0)
                         {
                             NetworkCredential myUser = new NetworkCredential(proxyUser, proxyPass, proxyDomain);
                             myProxy.Credentials = myUser;
                         }
                         service.Proxy = myProxy;
                     }
                     else if (ConfigurationManager.AppSettings["UseProxy"] == "2")
                     {
                         service.Proxy = WebRequest.DefaultWebProxy;
                     }
                     else
                     {
                         bUseDefaultProxy = true;
                     }
                 }
                 else
                 {
                     bUseDefaultProxy = true;
                 }
                 if (bUseDefaultProxy)
                 {
                     IWebProxy iProxy = SetUsingIEProxy(frmDeclaration.TVANUrl);
                     if (iProxy != null)
                         service.Proxy = iProxy;
                 }
             }
             catch (Exception ex)
             {
                 if (useProxy)
                 {
                     ErrorBox(ex,"Lỗi cấu hình proxy");
                     return null;
                 }
               
             }
             // Two minutes, in milliseconds.
             service.Timeout = 120000;
             return service;
         }

         /// <summary>
         /// Recursively copies every file and folder under Src into Dst, creating folders as needed
         /// and overwriting files of the same name. A separator is appended to Dst so names can be
         /// joined to it, and an empty Dst throws on the index.
         /// </summary>
         public static void copyDirectory(string Src, string Dst)
         {
             if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                 Dst += Path.DirectorySeparatorChar;
             if (!Directory.Exists(Dst)) Directory.CreateDirectory(Dst);
             String[] Files = Directory.GetFileSystemEntries(Src);
             foreach (string Element in Files)
             {
                 if (Directory.Exists(Element))
                     copyDirectory(Element, Dst + Path.GetFileName(Element));
                 else
                     System.IO.File.Copy(Element, Dst + Path.GetFileName(Element), true);
             }
         }
         /// <summary>
         /// Returns the system proxy only when the system settings do not bypass TVANUrl, GetProxy
         /// gives a non-empty address and the user answers Yes. Before returning, it saves UseProxy
         /// "2" in the executable's config, so later CreateTVANService calls take the "2" branch
         /// without asking. Otherwise it returns null, and the service keeps its default proxy.
         /// </summary>
         public static IWebProxy SetUsingIEProxy(string TVANUrl)
         {
             Uri u = new Uri(TVANUrl);
             System.Net.IWebProxy systemProxy = System.Net.WebRequest.GetSystemWebProxy();


             // A bypassed address skips the prompt, since proxyUri stays null.
             bool isBypassed = systemProxy.IsBypassed(u);

             Uri proxyUri = null;


             if (!isBypassed)
             {
                 proxyUri = systemProxy.GetProxy(u);
             }



             if (proxyUri != null)
             {
                 if (proxyUri.AbsoluteUri != string.Empty)
                 {
                     //Co mang
                     TSD.Util.frmMsgBox f = new frmMsgBox();
                     f.TopMost = true;
                     f.StyleMessage = MessageBoxStyle.MsgBoxYesNo;
                     f.Message = "Bạn đang kết nối internet qua proxy " + proxyUri.AbsoluteUri + Environment.NewLine +
                            "Bạn có muốn thiết lập kết nối TVAN qua proxy này không?";
                     frmDeclaration.myApp.SetTitleFont(f, true);
                     f.ShowDialog();
                     if (f.ResultMessage == MessageBoxResult.Yes)
                     {
                         Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                         if (config.AppSettings.Settings["UseProxy"] == null)
                             config.AppSettings.Settings.Add("UseProxy", "2");
                         else
                             config.AppSettings.Settings["UseProxy"].Value = "2";

                         // Only modified settings are written. appSettings is then reloaded, so
                         // ConfigurationManager reads the new value.
                         config.Save(ConfigurationSaveMode.Modified);
                         ConfigurationManager.RefreshSection("appSettings");
                         ConfigurationManager.AppSettings["UseProxy"] = "2";//Tu SD
                         return systemProxy;
                     }
                 }
             }
             return null;
         }

    }
    
}
