/*
 * Maintains an XML store at sPathDatabase that records declaration files as File elements grouped
 * under Years elements of /Envelope/Database, and builds the XML strings and nodes that feed it.
 * Most methods load the file afresh, find a File by its id child with an XPath query, edit or
 * remove nodes, and save back to the same path. AddNodeFileToDatabase instead writes through the
 * shared oXmlDatabase document and advances its totalFile counter before saving. createNodeFile
 * turns a DBNodeFile into a detached File element whose children AddNodeFileToDatabase copies in,
 * while createNodeRow, createNodeTable and createXMLData nest Row, Table and Envelope strings into
 * a loadable document.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BrileRa;

using System.Security.Cryptography;


namespace ImportPDF
{
    public partial class clsImportPDF
    {
        // set lại loại tờ khai ( mới lần đầu, bổ sung, ...) vào file database XML
        #region Functions
        public void SetLoaiTKFileDatabaseXML(string sId, string loaiTK)
        {
            // Each call reloads the file from disk, so it sees edits saved by the other methods; a
            // null XmlResolver keeps the loader from fetching any external DTD or entity the file
            // refers to.
            XmlDocument oXmlDocument = new XmlDocument();
            oXmlDocument.XmlResolver = null;
            oXmlDocument.Load(sPathDatabase);
            XmlNode oNode = null;
            oNode = oXmlDocument.SelectSingleNode("/Envelope/Database");
            // The path is absolute, so the search starts at the document root whatever oNode is,
            // and only the first File whose id child equals sId is taken; that File and its
            // addition child must exist, or the next line throws NullReferenceException.
            XmlNode nd = oNode.SelectSingleNode("/Envelope/Database/Years/File[id ='" + sId + "']");
            nd.SelectSingleNode("addition").InnerText = loaiTK;
            
            oXmlDocument.Save(sPathDatabase);
        }
        /// <summary>
        /// Turns a File's period into a quarter code and recomputes the quarter dates inside the
        /// shared sFieldValueChungTK string; only the period change is written to the XML file.
        /// </summary>
        public void SetQuyTKFileDatabaseXML(string sId)
        {
            XmlDocument oXmlDocument = new XmlDocument();
            oXmlDocument.XmlResolver = null;
            oXmlDocument.Load(sPathDatabase);
            XmlNode oNode = null;
            oNode = oXmlDocument.SelectSingleNode("/Envelope/Database");
            XmlNode nd = oNode.SelectSingleNode("/Envelope/Database/Years/File[id ='" + sId + "']");
            // The first character of period is replaced by Q, so a period of "M3" becomes "Q3"; an
            // empty period makes Substring throw ArgumentOutOfRangeException.
            nd.SelectSingleNode("period").InnerText = "Q" + nd.SelectSingleNode("period").InnerText.Substring(1);
            string sTuNgay = "";
            string sDenNgay = "";
            string kieuKy = "Q";
            string kyKKhaiTuThang = "";
            string kyKKhaiDenThang = "";
            // GetNgayKeKhai gets the new period joined to the year with a slash, and fills the
            // date and month strings through ref; kieuKy starts as "Q" so a quarter is requested.
            GetNgayKeKhai(nd.SelectSingleNode("period").InnerText + "/" + nd.SelectSingleNode("year").InnerText, ref sTuNgay, ref sDenNgay, ref kieuKy, ref kyKKhaiTuThang, ref kyKKhaiDenThang);
            // sFieldNameChungTK and sFieldValueChungTK are parallel pipe-separated lists, where
            // the name at index i labels the value at index i.
            string[] sTenTruong = sFieldNameChungTK.Split('|');
            string[] sGiaTri = sFieldValueChungTK.Split('|');
            // The first value is kept as it is and is never matched against a name; the rebuilt
            // string grows from it.
            sFieldValueChungTK = sGiaTri[0];
          
            for (int i = 1; i < sGiaTri.Length; i++)
            {
                // Values past the last name are dropped, so the result never has more entries than
                // there are names. Example: names "a|kieuKy|tuNgay" and values "1|M|x|extra" give
                // "1|Q|" followed by sTuNgay.
                if (i < sTenTruong.Length)
                {
                    if (sTenTruong[i] == "kieuKy")
                        sGiaTri[i] = "Q";
                    else if (sTenTruong[i] == "tuNgay")
                        sGiaTri[i] = sTuNgay;
                    else if (sTenTruong[i] == "denNgay")
                        sGiaTri[i] = sDenNgay;
                    else if (sTenTruong[i] == "kyKKhaiTuThang")
                        sGiaTri[i] = kyKKhaiTuThang;
                    else if (sTenTruong[i] == "kyKKhaiDenThang")
                        sGiaTri[i] = kyKKhaiDenThang;
                    // Every value still in range is appended with a pipe, whether or not its name
                    // matched one of the date fields.
                    sFieldValueChungTK = sFieldValueChungTK + "|" + sGiaTri[i];
                }
            }
            oXmlDocument.Save(sPathDatabase);
        }
        /// <summary>
        /// Deletes the File with the given id; when no File matches, the document is saved back
        /// unchanged.
        /// </summary>
        public void RemoveFile(string sId)
        {
            XmlDocument oXmlDocument = new XmlDocument();
            oXmlDocument.XmlResolver = null;
            oXmlDocument.Load(sPathDatabase);
            XmlNode oNode = null;
            oNode = oXmlDocument.SelectSingleNode("/Envelope/Database");
            XmlNode nd = oNode.SelectSingleNode("/Envelope/Database/Years/File[id ='" + sId + "']");
            if (nd != null)
            {
              if(nd.ParentNode != null) nd.ParentNode.RemoveChild(nd);
            }
            oXmlDocument.Save(sPathDatabase);
        }
        /// <summary>
        /// Counts top-level Files with the same addition, period, year and type to give the next
        /// submission number through lanKeKhai, and deletes or backs up the latest imported entries
        /// and their child files by status. It returns true whenever it does not throw.
        /// </summary>
        public bool CheckDatabaseXML(string addition, string period, string year, string type, ref int lanKeKhai)
        {
            // Every "00" pair is removed before matching, so "Q003" becomes "Q3".
            period = period.Replace("00", "");
            XmlDocument oXmlDocument = new XmlDocument();
            oXmlDocument.XmlResolver = null;
            string sPathDB = sPathDatabase;
            oXmlDocument.Load(sPathDB);
            XmlNode oNode = null;
            oNode = oXmlDocument.SelectSingleNode("/Envelope/Database");
            // idParent='' matches Files whose idParent child exists and is empty, which keeps
            // child files out of the count.
            XmlNodeList nlNodes = oXmlDocument.SelectNodes("/Envelope/Database/Years/File[addition ='" + addition + "' and period='" + period + "' and year='" + year + "' and type='" + type + "' and idParent='']");
            // With two matching Files this starts at 3; it is lowered again for each matching
            // entry that gets deleted.
            lanKeKhai = nlNodes.Count + 1;
            foreach (XmlNode nd in nlNodes)
            {
                if (nd != null)
                {
                    // Only entries whose isImport is "1" are handled, which is the value
                    // createNodeFile writes; the isImport child must exist.
                    if (nd.SelectSingleNode("isImport").InnerText != "1")
                        continue;
                    int laKK = 0;
                    // laKK stays 0 when the lanKeKhai element is missing or empty.
                    if(nd.SelectSingleNode("lanKeKhai") != null)if (nd.SelectSingleNode("lanKeKhai").InnerText != "") laKK = Int32.Parse(nd.SelectSingleNode("lanKeKhai").InnerText);
                    // Only the newest entries pass: with lanKeKhai at 3, a node with lanKeKhai 1
                    // gives 2 < 3 and is skipped, while 2 gives 3 and goes on. Because lanKeKhai
                    // drops after each deletion, nodes read later in the loop meet a lower bar.
                    if (laKK + 1 < lanKeKhai)
                        continue;
                    // status must parse as an integer, or Int32.Parse throws and nothing is saved.
                    int status = Int32.Parse(nd.SelectSingleNode("status").InnerText);
                    // The first File of the same year only supplies a Years parent for the child
                    // removals below; when no File of that year exists, this entry is neither
                    // deleted nor backed up.
                    XmlNode ndYear = oXmlDocument.SelectSingleNode("/Envelope/Database/Years/File[year ='" + year + "']");
                    if (ndYear != null)
                    {
                        ndYear = ndYear.ParentNode;
                        // Child files are those whose idParent equals this entry's id, wherever
                        // they sit in the document.
                        XmlNodeList nlPheDuyets = oXmlDocument.SelectNodes("/Envelope/Database/Years/File[idParent ='" + nd.SelectSingleNode("id").InnerText + "']");
                        foreach (XmlNode n1 in nlPheDuyets)
                        {
                            if (n1 != null)
                            {
                                int status1 = Int32.Parse(n1.SelectSingleNode("status").InnerText);
                                // Statuses below 2, other than -2 and -3, mark entries that are
                                // deleted; 2 and above are passed to SaoLuuToKhai by their ref; -2
                                // and -3 are left alone.
                                if (status1 != -2 && status1 != -3 && status1 < 2)
                                {
                                    try
                                    {
                                        // RemoveChild throws ArgumentException when n1 is not a
                                        // child of ndYear, so the fallback removes it from its
                                        // real parent, and any further failure is ignored.
                                        ndYear.RemoveChild(n1);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            n1.ParentNode.RemoveChild(n1);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                                else if (status1 >= 2)
                                {
                                    SaoLuuToKhai(ref oXmlDocument, n1.SelectSingleNode("ref").InnerText);
                                }
                            }
                        }
                        // The parent entry follows the same status rule as its children.
                        if (status != -2 && status != -3 && status < 2)
                        {
                            try
                            {
                                // Removed from its own Years node, which may differ from ndYear.
                                nd.ParentNode.RemoveChild(nd);
                            }
                            catch
                            {
                               
                            }
                            // Each deleted entry no longer counts, so two matches give 3 and one
                            // deletion brings the result back to 2.
                            lanKeKhai = lanKeKhai - 1;
                        }
                        else if (status >= 2)
                        {
                            // The document goes in by ref, so whatever SaoLuuToKhai changes in it
                            // is saved with the deletions.
                            SaoLuuToKhai(ref oXmlDocument, nd.SelectSingleNode("ref").InnerText);

                        }
                    }

                }
            }

            // All deletions are written in one save at the end; an exception earlier in the method
            // leaves the file as it was.
            oXmlDocument.Save(sPathDB);

            return true;
        }
        
        /// <summary>
        /// Both strings are placed as raw markup, so sValueHeader and sValueTables must already be
        /// well-formed fragments, such as Table strings from createNodeTable; otherwise LoadXml
        /// throws XmlException.
        /// </summary>
        public XmlDocument createXMLData(string sValueHeader, string sValueTables, string barCode)
        {
            XmlDocument xmlResutl = new XmlDocument();
            xmlResutl.XmlResolver = null;
            String sResult = String.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>");
            sb.Append("<BarCode>");
            sb.Append(barCode);
            sb.Append("</BarCode>");
            sb.Append("<DataToPDF>");
            sb.Append("<Header>");
            sb.Append(sValueHeader);
            sb.Append("</Header>");
            sb.Append("<Fields>");
            sb.Append("<ToKhai>");
            sb.Append("<Tables>");
            sb.Append(sValueTables);
            sb.Append("</Tables>");
            sb.Append("</ToKhai>");
            sb.Append("</Fields>");
            sb.Append("</DataToPDF>");
            sb.Append("</Envelope>");
            sResult = sb.ToString();

            xmlResutl.LoadXml(sResult);

            return xmlResutl;

        }

        /// <summary>
        /// Name and value go in without escaping, so ("a", "1") gives
        /// &lt;Row&gt;&lt;FieldName&gt;a&lt;/FieldName&gt;&lt;FieldValue&gt;1&lt;/FieldValue&gt;&lt;/Row&gt;,
        /// and a value holding &lt; or &amp; must already be escaped.
        /// </summary>
        public String createNodeRow(String sName, String sValue)
        {
            String sResutl = string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Row>");
            sb.Append("<FieldName>");
            sb.Append(sName);
            sb.Append("</FieldName>");
            sb.Append("<FieldValue>");
            sb.Append(sValue);
            sb.Append("</FieldValue>");
            sb.Append("</Row>");
            sResutl = sb.ToString();

            return sResutl;
        }

        /// <summary>
        /// The TableID comes before the rows, so id 2 with two Row strings yields
        /// &lt;Table&gt;&lt;TableID&gt;2&lt;/TableID&gt; followed by both rows.
        /// </summary>
        public String createNodeTable(String sNodeRow, Int32 idTable)
        {
            String sResutl = string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Table>");
            sb.Append("<TableID>" + idTable.ToString().Trim() + "</TableID>");
            sb.Append(sNodeRow);
            sb.Append("</Table>");
            sResutl = sb.ToString();

            return sResutl;
        }

        /// <summary>
        /// Single-row form that wraps one name and value in a Row inside a Table, with no TableID
        /// element.
        /// </summary>
        public String createNodeTable(String sName, String sValue)
        {
            String sResutl = string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Table>");
            sb.Append("<Row>");
            sb.Append("<FieldName>");
            sb.Append(sName);
            sb.Append("</FieldName>");
            sb.Append("<FieldValue>");
            sb.Append(sValue);
            sb.Append("</FieldValue>");
            sb.Append("</Row>");
            sb.Append("</Table>");
            sResutl = sb.ToString();

            return sResutl;
        }

        /// <summary>
        /// Works on the shared oXmlDatabase document, not a fresh load, so that document must
        /// already hold the current contents of sPathDatabase, or the save below overwrites newer
        /// edits on disk.
        /// </summary>
        public void AddNodeFileToDatabase(XmlNode oNode, String sYear)
        {
            String sCounter = "";
            XmlNode oNodeYear = null;
            XmlNode oNodeCounterTotalFile = null;
            XmlNode oNodeFile = null;

            // totalFile must hold an integer; a value of "7" gives "8", written only after the new
            // File is appended.
            sCounter = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();

            //Kiem tra su ton tai cua year trong File, neu khong tao moi
            oNodeYear = oXmlDatabase.SelectSingleNode("Envelope/Database/Years[@value ='" + sYear + "']");
            // A missing year gets a new Years element with a value attribute, appended at the end
            // of Database.
            if (oNodeYear == null)
            {
                oNodeYear = oXmlDatabase.CreateNode(XmlNodeType.Element, "Years", null);
                XmlAttribute attribute = oXmlDatabase.CreateAttribute("value");
                attribute.Value = sYear;
                oNodeYear.Attributes.Append(attribute);
                XmlNode nodeDatabase = null;
                nodeDatabase = oXmlDatabase.SelectSingleNode("/Envelope/Database");
                nodeDatabase.AppendChild(oNodeYear);
            }

            oNodeFile = oXmlDatabase.CreateElement("File");
            // Only the children of oNode are copied, as markup text parsed into oXmlDatabase, so a
            // node owned by another document such as createNodeFile's can be used without
            // importing it.
            oNodeFile.InnerXml = oNode.InnerXml;
            oNodeYear.AppendChild(oNodeFile);
            oNodeCounterTotalFile = oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile");
            oNodeCounterTotalFile.InnerText = sCounter;
            oXmlDatabase.Save(sPathDatabase);
        }

        /// <summary>
        /// Builds a File element for the database from a DBNodeFile, in a separate document; most
        /// children copy a dbf field as text, while statusText and isImport get fixed values.
        /// </summary>
        public XmlNode createNodeFile(DBNodeFile dbf)
        {

            XmlNode oFile = null;
            XmlNode oNodeId = null;
            XmlNode oNodeIdParent = null;
            XmlNode oRef = null;
            XmlNode oType = null;
            XmlNode oName = null;
            XmlNode oPeriod = null;
            XmlNode oYear = null;
            XmlNode oXmlName = null;
            XmlNode oXmlPath = null;
            XmlNode oPdfName = null;
            XmlNode oPdfPath = null;
            XmlNode oIsSign = null;
            XmlNode oDateSign = null;
            XmlNode oDateCreate = null;
            XmlNode oNgayKeKhai = null;
            XmlNode oUserCreate = null;
            XmlNode oDateEdit = null;
            XmlNode oUserEdit = null;
            XmlNode oStatus = null;
            XmlNode oListItem = null;
            XmlNode oAddition = null;
            XmlNode oAddTime = null;
            XmlNode oAddDate = null;
            XmlNode oTypeIn = null;
            XmlNode oListTypeIn = null;
            XmlNode oListItemHTM = null;
            XmlNode oPathHTM = null;

            XmlNode oFilePath = null;
            XmlNode oFileType = null;
            XmlNode oLanKeKhai = null;

            XmlNode oSendType = null;
            XmlNode oSendFunction = null;
            XmlNode oToCode = null;
            XmlNode oToName = null;

            XmlNode oStatusText = null;
            XmlNode oIsImport = null;

            XmlDocument xmlNews = new XmlDocument();

            oFile = xmlNews.CreateElement("File");

            oFilePath = xmlNews.CreateElement("filePath");
            oFilePath.InnerText = dbf.filePath;

            oFileType = xmlNews.CreateElement("fileType");
            oFileType.InnerText = dbf.fileType;

           

            oStatusText = xmlNews.CreateElement("statusText");
            // statusText is always this fixed text, whatever dbf.status holds.
            oStatusText.InnerText = "Đã in";

            oIsImport = xmlNews.CreateElement("isImport");
            // CheckDatabaseXML only handles entries whose isImport is "1", so every File built
            // here is counted by it.
            oIsImport.InnerText = "1";

            //app paramer gui
            oSendType = xmlNews.CreateElement("sendType");
            oSendType.InnerText = dbf.sendType;

            oSendFunction = xmlNews.CreateElement("sendFunction");
            oSendFunction.InnerText = dbf.sendFunction;

            oToCode = xmlNews.CreateElement("toCode");
            oToCode.InnerText = dbf.toCode;

            oToName = xmlNews.CreateElement("toName");
            oToName.InnerText = dbf.toName;
            
            oTypeIn = xmlNews.CreateElement("typeIn");
            oTypeIn.InnerText = dbf.typeIn;

            oListTypeIn = xmlNews.CreateElement("listTypeIn");
            oListTypeIn.InnerText = dbf.listTypeIn;


            oListItemHTM = xmlNews.CreateElement("listItemHTM");
            oListItemHTM.InnerText = dbf.listItemHTM;

            oPathHTM = xmlNews.CreateElement("pathHTM");
            oPathHTM.InnerText = dbf.pathHTM;
            
            oNodeId = xmlNews.CreateElement("id");
            oNodeId.InnerText = dbf.id;

            oNodeIdParent = xmlNews.CreateElement("idParent");
            oNodeIdParent.InnerText = dbf.idParent;
            
            oRef = xmlNews.CreateElement("ref");
            oRef.InnerText = dbf.Ref;

            oAddition = xmlNews.CreateElement("addition");
            oAddition.InnerText = dbf.addition;

            oAddTime = xmlNews.CreateElement("addTime");
            oAddTime.InnerText = dbf.addTime;

            oAddDate = xmlNews.CreateElement("addDate");
            oAddDate.InnerText = dbf.addDate;

            oType = xmlNews.CreateElement("type");
            oType.InnerText = dbf.type;

            oName = xmlNews.CreateElement("name");
            oName.InnerText = dbf.name;

            oPeriod = xmlNews.CreateElement("period");
            oPeriod.InnerText = dbf.period;

            oYear = xmlNews.CreateElement("year");
            oYear.InnerText = dbf.year;

            oListItem = xmlNews.CreateElement("listItem");
            oListItem.InnerText = dbf.listItem;

            oXmlName = xmlNews.CreateElement("xmlName");
            oXmlName.InnerText = dbf.xmlName;

            oXmlPath = xmlNews.CreateElement("xmlPath");
            oXmlPath.InnerText = dbf.xmlPath;

            oPdfName = xmlNews.CreateElement("pdfName");
            oPdfName.InnerText = dbf.pdfName;


            oPdfPath = xmlNews.CreateElement("pdfPath");
            oPdfPath.InnerText = dbf.pdfPath;


            oIsSign = xmlNews.CreateElement("isSign");
            oIsSign.InnerText = dbf.isSign;

            oDateSign = xmlNews.CreateElement("dateSign");
            oDateSign.InnerText = dbf.dateSign;

            oDateCreate = xmlNews.CreateElement("dateCreate");
            oDateCreate.InnerText = dbf.dateCreate;

            oNgayKeKhai = xmlNews.CreateElement("ngayKeKhai");
            oNgayKeKhai.InnerText = dbf.ngayKeKhai;

            oUserCreate = xmlNews.CreateElement("userCreate");
            oUserCreate.InnerText = dbf.userCreate;

            oDateEdit = xmlNews.CreateElement("dateEdit");
            oDateEdit.InnerText = dbf.dateEdit;

            oUserEdit = xmlNews.CreateElement("userEdit");
            oUserEdit.InnerText = dbf.userEdit;

            oStatus = xmlNews.CreateElement("status");
            oStatus.InnerText = dbf.status;

            
            oLanKeKhai = xmlNews.CreateElement("lanKeKhai");
            // The integer is stored as text, and CheckDatabaseXML parses it back with Int32.Parse.
            oLanKeKhai.InnerText = dbf.lanKeKhai.ToString();
            System.Xml.XmlElement verionode = xmlNews.CreateElement("version");
            verionode.InnerText = dbf.version;

            // Append order sets the order of children in the database file; the lookups in this
            // class find children by name, so they do not depend on it.
            oFile.AppendChild(oNodeId);
            oFile.AppendChild(oNodeIdParent);
            oFile.AppendChild(oRef);
            oFile.AppendChild(oSendType);
            oFile.AppendChild(oSendFunction);
            oFile.AppendChild(oToCode);
            oFile.AppendChild(oToName);
            oFile.AppendChild(oAddition);
            oFile.AppendChild(oAddTime);
            oFile.AppendChild(oAddDate);
            oFile.AppendChild(oType);
            oFile.AppendChild(oName);
            oFile.AppendChild(oPeriod);
            oFile.AppendChild(oYear);
            oFile.AppendChild(oListItem);
            oFile.AppendChild(oXmlName);
            oFile.AppendChild(oXmlPath);
            oFile.AppendChild(oTypeIn);
            oFile.AppendChild(oListTypeIn);
            oFile.AppendChild(oListItemHTM);
            oFile.AppendChild(oPathHTM);
            oFile.AppendChild(oFilePath);
            oFile.AppendChild(oFileType);
            
            oFile.AppendChild(oPdfName);
            oFile.AppendChild(oPdfPath);
            oFile.AppendChild(oIsSign);
            oFile.AppendChild(oDateSign);
            oFile.AppendChild(oDateCreate);
            oFile.AppendChild(oNgayKeKhai);
            oFile.AppendChild(oUserCreate);
            oFile.AppendChild(oDateEdit);
            oFile.AppendChild(oUserEdit);
            oFile.AppendChild(oStatus);
            oFile.AppendChild(oStatusText);
            oFile.AppendChild(oIsImport);
            oFile.AppendChild(oLanKeKhai);
            oFile.AppendChild(verionode);           

            // Clearing the local does not detach oFile, which still has that document as its
            // OwnerDocument; AddNodeFileToDatabase copies its InnerXml for that reason.
            xmlNews = null;
            return oFile;
        }       
        #endregion
    }

}
