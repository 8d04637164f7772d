using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using TSD.Util;

namespace ObleRo
{
    /// <summary>
    /// Static helpers over an XML register rooted at /Envelope/Database; every call reloads the
    /// file from disk, and the writing calls save the whole document back.
    /// </summary>
    public class TVANClientXmlDBUtility
    {
        #region LayDuLieuTuFileXML
        /// <summary>
        /// Lấy dữ liệu từ file XML theo các tiêu chí
        /// </summary>
        public static SortedList GetDataFromXML(string filePath, string year, string period, string type, string status, string function)
        {
            // Keys are the running position 0, 1, 2... of the accepted entries, so the list keeps
            // document order; entries that GetFileFromNode rejects leave no gap in the keys.
            SortedList list = new SortedList();
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode root = null;
            root = doc.SelectSingleNode("/Envelope/Database");
            // Each filter value is used only when longer than 3 characters and is pasted as is
            // after the element name, so a caller must pass a complete operator and operand such
            // as "= '2015'"; values of length 3 or less mean no filter.
            string xpath = "[ and ";
            if (year.Length > 3) xpath += "(year " + year + ") and ";
            if (period.Length > 3) xpath += "(period " + period + ") and ";
            if (type.Length > 3) xpath += "(sendType " + type + ") and ";
            if (status.Length > 3) xpath += "(status " + status + ") and ";
            if (function.Length > 3) xpath += "(sendFunction " + function + ") and ";
            xpath += "]";
            // Removing the leading and trailing " and " leaves "[(a) and (b)]"; when no filter
            // applies the result is "[]", which the check below empties.
            xpath = xpath.Replace("[ and ", "[");
            xpath = xpath.Replace(" and ]", "]");
            // Non-short-circuit & is used here, so all five Length calls run and a null argument
            // throws rather than being skipped.
            if (year.Length == 3 & period.Length == 3 & type.Length == 3 & status.Length == 3 & function.Length == 3)
                xpath = "";
            if (xpath == "[]")
                xpath = "";

            XmlNodeList nodelist = null;
            if (root != null)
            {
                // The path is absolute from the document root, so the result does not depend on
                // root; root only decides whether a query is made at all.
                nodelist = root.SelectNodes("/Envelope/Database/Years/File" + xpath);
                int i = 0;
                TVANClientXmlDB_File f;
                foreach (XmlNode n in nodelist)
                {
                    f = GetFileFromNode(n);
                    // Entries missing any required child are skipped silently rather than failing
                    // the whole query.
                    if (f != null) list.Add(i++, f);
                }
            }
            return list;
        }
        /// <summary>
        /// Lấy dữ liệu từ file XML theo id
        /// </summary>
        public static TVANClientXmlDB_File GetFileFromID(string filePath, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode root = null;
            root = doc.SelectSingleNode("/Envelope/Database");


            XmlNode n = null;
            if (root != null)
            {
                // Returns the first match only; duplicate ids are not detected.
                n = root.SelectSingleNode("/Envelope/Database/Years/File[id=" + XPathLiteral(id) + "]");

                if (n != null)
                {
                    return GetFileFromNode(n);
                }

            }
            return null;
        }
        /// <summary>
        /// Returns null, not an exception, when any required child element is missing; ngayKeKhai
        /// is the only optional child.
        /// </summary>
        private static TVANClientXmlDB_File GetFileFromNode(XmlNode n)
        {
            try
            {
                TVANClientXmlDB_File f = new TVANClientXmlDB_File();
                f.id = n.SelectSingleNode("id").InnerText;
                f.idParent = n.SelectSingleNode("idParent").InnerText;
                // sendType carries two parts joined by ';', the stored sendType and the type, for
                // example "A;B", while type also holds the second part on its own.
                f.sendType = n.SelectSingleNode("sendType").InnerText + ";" + n.SelectSingleNode("type").InnerText;
                f.type = n.SelectSingleNode("type").InnerText;
                f.name = n.SelectSingleNode("name").InnerText;
                f.REF = n.SelectSingleNode("ref").InnerText;

                f.period = n.SelectSingleNode("period").InnerText;
                f.year = n.SelectSingleNode("year").InnerText;
                f.xmlName = n.SelectSingleNode("xmlName").InnerText;
                f.xmlPath = n.SelectSingleNode("xmlPath").InnerText;
                // pdfName is always blanked here even though the register stores a pdfName
                // element.
                f.pdfName = "";
                f.filePath = n.SelectSingleNode("filePath").InnerText;
                
                f.isSign = n.SelectSingleNode("isSign").InnerText;
                f.dateSign = n.SelectSingleNode("dateSign").InnerText;

                // A parseable dateCreate is reformatted with a 12-hour clock and no AM/PM marker,
                // so 14:05 becomes "02:05:00"; an unparseable one is kept as stored.
                try
                {
                    DateTime dt = DateTime.Parse(n.SelectSingleNode("dateCreate").InnerText);
                    f.dateCreate = dt.ToString("dd/MM/yyyy hh:mm:ss");
                }
                catch
                {
                    f.dateCreate = n.SelectSingleNode("dateCreate").InnerText;
                }

                f.userCreate = n.SelectSingleNode("userCreate").InnerText;
                f.dateEdit = n.SelectSingleNode("dateEdit").InnerText;
                f.userEdit = n.SelectSingleNode("userEdit").InnerText;
                f.ngayKeKhai = n.SelectSingleNode("ngayKeKhai") == null ? "" : n.SelectSingleNode("ngayKeKhai").InnerText;
                f.status = n.SelectSingleNode("status").InnerText;
                f.sendFunction = n.SelectSingleNode("sendFunction").InnerText;
                f.toCode = n.SelectSingleNode("toCode").InnerText;
                f.toName = n.SelectSingleNode("toName").InnerText;
                f.statusText = n.SelectSingleNode("statusText").InnerText;
                f.fileType = n.SelectSingleNode("fileType").InnerText;
                f.loaiToKhai = n.SelectSingleNode("addition").InnerText;
                f.isImport = n.SelectSingleNode("isImport").InnerText;
                return f;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Builds an XPath string literal from any text: single quotes when the value has none,
        /// else double quotes, else concat() of pieces. For it's "x" the result is
        /// concat('it',"'",'s "x"').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // A null value becomes an empty literal, which matches only empty elements.
            if (value == null) value = "";
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        #endregion

        #region CapNhatDuLieuFileXML
        public static void UpdateStatusDataFromXMLByRef(string filePath, string refValue,string newStatus)
        {
            UpdateNodeFromXMLByRef(filePath, refValue, "status", newStatus);
            // Resetting status to "0" also clears the signed flag; this costs a second load and
            // save of the file.
            if (newStatus == "0")
            {
                UpdateNodeFromXMLByRef(filePath, refValue, "isSign", "0");
            }
        }

        public static void UpdateStatusTextDataFromXMLByRef(string filePath, string refValue, string newStatusText)
        {
            UpdateNodeFromXMLByRef(filePath, refValue, "statusText", newStatusText);
        } 

        public static void UpdateNodeFromXMLByRef(string filePath, string refValue, string nodeName, string newValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                // root must exist; otherwise the NullReferenceException is rethrown as a plain
                // Exception carrying only the message, and the stack trace is lost.
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[ref =" + XPathLiteral(refValue) + "]");
                if (n != null)
                {
                    n.SelectSingleNode(nodeName).InnerText = newValue;

                }
                // The file is saved even when no entry matched, which rewrites it unchanged.
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Copies each file of the entry to a name carrying the filing count and points the entry
        /// at the copies; lanKeKhai defaults to 1 when missing or not an integer.
        /// </summary>
        public static void SaoLuuToKhai(string filePath, string refValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[ref =" + XPathLiteral(refValue) + "]");
                if (n != null)
                {
                    int lanKeKhai = 1;
                    if (n.SelectSingleNode("lanKeKhai") != null)
                    {
                        try
                        {
                            lanKeKhai =  int.Parse(n.SelectSingleNode("lanKeKhai").InnerText);
                        }
                        catch
                        {
                            lanKeKhai = 1;
                        }
                    }
                    // xmlName and pdfName are renamed without copying, while the three path fields
                    // are copied on disk; every one of xmlPath, pathHTM, filePath and pdfName must
                    // exist as an element, or the whole update fails.
                    n.SelectSingleNode("xmlName").InnerText = ThayDoiDuongDan(n.SelectSingleNode("xmlName").InnerText, lanKeKhai, false);
                    n.SelectSingleNode("xmlPath").InnerText = ThayDoiDuongDan(n.SelectSingleNode("xmlPath").InnerText, lanKeKhai, true);
                    n.SelectSingleNode("pathHTM").InnerText = ThayDoiDuongDan(n.SelectSingleNode("pathHTM").InnerText, lanKeKhai, true);
                    n.SelectSingleNode("filePath").InnerText = ThayDoiDuongDan(n.SelectSingleNode("filePath").InnerText, lanKeKhai, true);
                    n.SelectSingleNode("pdfName").InnerText = ThayDoiDuongDan(n.SelectSingleNode("pdfName").InnerText, lanKeKhai, false);
                }
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Inserts index before every '.', not only the extension: "\a\b.xml" with 2 becomes
        /// "\a\b2.xml", but "\a.b\c.xml" becomes "\a2.b\c2.xml".
        /// </summary>
        public static string ThayDoiDuongDan(string s, int index, bool copy)
        {
            try
            {
                string s1 = s.Replace(".", index.ToString() + ".");
                // The path is appended directly to StartupPath, so s must begin with a separator.
                // A missing source file is not an error; the new name is still returned.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + s))
                {
                    System.IO.File.Copy(Application.StartupPath + s, System.Windows.Forms.Application.StartupPath + s1, true);
                }
                return s1;
            }
            catch
            {
                // On failure the user is shown a dialog and "" is returned, which the caller then
                // stores in place of the old value.
                MessageBox.Show("Không sao lưu được tệp:" + s);
                return "";
            }
        }
        
        public static string GetParentType(string filePath, string idParent)
        {
            string type = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(idParent) + "]");
                if (n != null)
                {
                    type = n.SelectSingleNode("type").InnerText;
                }
                return type;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        public static void UpdateStatusDataFromXMLByID(string filePath, string idValue, string newStatus)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(idValue) + "]");
                if (n != null)
                    n.SelectSingleNode("status").InnerText = newStatus;
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static void UpdateNgayKeKhaiFromXMLByID(string filePath, string idValue, string ngayKeKhai)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(idValue) + "]");
                if (n != null)
                {
                    if (n.SelectSingleNode("ngayKeKhai") == null)
                    {
                        // ngayKeKhai is optional in older entries, so it is created on the first
                        // write.
                        XmlNode nodeNew = doc.CreateNode(XmlNodeType.Element,"ngayKeKhai",null);
                        n.AppendChild(nodeNew);
                    }
                    n.SelectSingleNode("ngayKeKhai").InnerText = ngayKeKhai;
                }
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static string[] GetChiCucFromXML(string filePath, string idToKhai)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id = " + XPathLiteral(idToKhai) + "]");
                // Both slots stay null when no entry has that id.
                string[] chiCuc = new string[2];

                if (n != null)
                {
                    chiCuc[0] = n.SelectSingleNode("toCode").InnerText;
                    chiCuc[1] = n.SelectSingleNode("toName").InnerText;
                }
                return chiCuc;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static TVANClientXmlDB_File GetDataFromXML(string filePath, string refValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[ref =" + XPathLiteral(refValue) + "]");
                if (n != null)
                {
                    TVANClientXmlDB_File f = GetFileFromNode(n);
                    return f;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static TVANClientXmlDB_File GetDataFromXMLByID(string filePath, string idValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = null;
                root = doc.SelectSingleNode("/Envelope/Database");
                XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(idValue) + "]");
                if (n != null)
                {
                    TVANClientXmlDB_File f = GetFileFromNode(n);
                    return f;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region TraVe
        /// <summary>
        /// Thêm vào file trả về
        /// </summary>
        public static void AppendFileToDataTraVeXML(string filePath, TVANClientXmlDB_File f)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode root = doc.SelectSingleNode("/DeclarationGets");
                // Values are concatenated as raw markup, so a value containing '<' or '&' makes
                // InnerXml throw, or adds elements that were never intended.
                XmlElement newFile = doc.CreateElement("DeclarationGet");
                StringBuilder sb = new StringBuilder();
                sb.Append("<id>" + f.id + "</id>");
                sb.Append("<ref>" + f.REF + "</ref>");
                sb.Append("<type>" + f.sendType + "</type>");
                sb.Append("<name>" + f.name + "</name>");
                sb.Append("<period>" + f.period + "</period>");
                sb.Append("<year>" + f.year + "</year>");
                sb.Append("<xmlName>" + f.xmlName + "</xmlName>");
                sb.Append("<xmlPath>" + f.xmlPath + "</xmlPath>");
                sb.Append("<pdfName>" + f.pdfName + "</pdfName>");
                // The entry's filePath is written under the name pdfPath, and isSign under the
                // name isSignpdf.
                sb.Append("<pdfPath>" + f.filePath + "</pdfPath>");
                sb.Append("<isSignpdf>" + f.isSign + "</isSignpdf>");
                sb.Append("<dateSign>" + f.dateSign + "</dateSign>");
                sb.Append("<dateCreate>" + f.dateCreate + "</dateCreate>");
                sb.Append("<userCreate>" + f.userCreate + "</userCreate>");
                sb.Append("<dateEdit>" + f.dateEdit + "</dateEdit>");
                sb.Append("<userEdit>" + f.userEdit + "</userEdit>");
                sb.Append("<status>" + f.status + "</status>");
                newFile.InnerXml = sb.ToString();
                root.AppendChild(newFile);
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            
        }
        #region LayDuLieuTuXML

        /// <summary>
        /// Hàm này tạo ra file lưu trữ
        /// </summary>
        public static bool CreateDataXml(string filePath)
        {
            try
            {
                FileInfo fi = new FileInfo(filePath);
                // For a relative path, FileInfo resolves the directory against the current
                // directory.
                if (!Directory.Exists(fi.Directory.FullName))
                {
                    Directory.CreateDirectory(fi.Directory.FullName);
                }
                XmlDocument doc = new XmlDocument();
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                sb.Append("<Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                sb.Append("<Database>");
                sb.Append("<totalFile>0</totalFile>");
                sb.Append("</Database>");
                sb.Append("</Envelope>");
                doc.LoadXml(sb.ToString());
                // The new register holds only totalFile = 0 and no Years element; the queries
                // above return nothing until one is added. An existing file at filePath is
                // overwritten.
                doc.Save(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Removes only the first entry with that id and saves only when something was removed; the
        /// return value tells whether anything changed. Despite the name, isImport is not checked.
        /// </summary>
        public static bool XoaToKhaiImport(string filePath, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode root = null;
            root = doc.SelectSingleNode("/Envelope/Database");
            XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(id) + "]");
            if (n != null)
            {
                if (n.ParentNode != null)
                {
                    n.ParentNode.RemoveChild(n);
                    doc.Save(filePath);
                    return true;
                }
                else return false;
            }
            else return false;
        }
        public static void MsgBox(string strMess)
        {
            TSD.Util.clsMyApp appUtil = new TSD.Util.clsMyApp();
            // Fonts are checked before the form is created so that SetTitleFont can apply them.
            appUtil.checkFont();
            TSD.Util.frmMsgBox frmT = new TSD.Util.frmMsgBox();

            appUtil.SetTitleFont(frmT, false);
            frmT.Message = strMess;
            frmT.TopMost = false;
            frmT.ShowDialog();
        }
        public static void ErrorBox(Exception ex, string strMess)
        {
            TSD.Util.clsMyApp appUtil = new TSD.Util.clsMyApp();
            appUtil.checkFont();
            TSD.Util.frmErrHandle frmT = new TSD.Util.frmErrHandle();
            appUtil.checkFont();
            appUtil.SetTitleFont(frmT, false);
            frmT.msgError = strMess;
            frmT.ex = ex;
            frmT.ShowDialog();

        }
        /// <summary>
        /// Kiểm tra file xml có bị khóa không
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            // A missing file counts as not locked.
            FileInfo file = new FileInfo(filePath);
            if (!file.Exists) return false;
            FileStream stream = null;
            try
            {
                // Opening with FileShare.None fails when any other handle is open; the stream is
                // closed at once, so the answer may already be out of date when the caller uses
                // it.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

    }
}
