/*
 * Builds the electronic registration forms for filing tax returns through a service provider (form
 * 01, its tax-agent variant and form 05), saves each form under the taxpayer's data folder and
 * records it in an XML index of files. Each public create method first refreshes the taxpayer and
 * agent fields from the header file through getThongTinDN. It then has a private builder assemble
 * the form text from createNodeCell cells and a createHeader block, parses and saves that text,
 * and appends a File entry built by createNodeFile through AddNodeFileToDatabase, whose totalFile
 * counter supplies the returned id. GetNoiDungToDK05 finds a saved form 05 through the index and
 * reads its rows back into four parallel arrays. Callers set StartupPath, Key_MADN and sVersion
 * first, and objCertificate before any form 01.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ObleRo;
using System.Security.Cryptography.X509Certificates;

namespace CreateHosoTVAN
{
    /// <summary>
    /// The fields persist between calls on one instance: oXmlDatabase, dbFile and sPathDatabase are
    /// reused and overwritten by each create method, so calls on one instance should not overlap.
    /// </summary>
    public class clsCreateHosoTVAN
    {
        #region Variable
        /// <summary>
        /// Every private Key_ field below is overwritten by getThongTinDN at the start of each
        /// create method, so the forms always use the header file's current values, never values
        /// from an earlier call.
        /// </summary>
        String Key_TenDN = String.Empty;            //	Tên người nộp thuế
        String Key_DiaChi = String.Empty;           //	Địa chỉ chi tiết
        String Key_QuanHuyen = String.Empty;        //	Mã quận huyện
        String Key_TinhThanh = String.Empty;        //	Mã tỉnh thành phố
        String Key_DienThoai = String.Empty;        //	Điện thoại
        String Key_SoTK = String.Empty;             //	Số tài khoản
        String Key_Fax = String.Empty;              //	Số Fax
        String Key_Email = String.Empty;            //	Email
        String Key_Nghanh = String.Empty;           //	Mã ngành
        String Key_TKNH = String.Empty;             //	Mã ngân hàng
        String Key_NamTC = String.Empty;            //	Tháng bắt đầu năm tài chính
        String Key_NguoiKy = String.Empty;          //	Họ tên người kí
        String Key_MaCuc = String.Empty;            //	Mã cục
        String Key_TenCuc = String.Empty;           //	Tên cục
        String Key_MaChiCuc = String.Empty;         //	Mã chi cục
        String Key_TenChiCuc = String.Empty;        //	Tên chi cục
        String Key_TenDVChuQuan = String.Empty;
        String Key_MaDVChuQuan = String.Empty;
        String Key_NguoiLienHe = String.Empty;
        String Key_DienThoaiLienHe = String.Empty;
        String Key_EmailLienHe = String.Empty;
        String Key_IsDaiLy = String.Empty;
        String Key_MADaiLy = String.Empty;
        String Key_TenDaiLy = String.Empty;
        String Key_DiaChiDaiLy = String.Empty;
        String Key_QuanHuyenDaiLy = String.Empty;
        String Key_TinhThanhDaiLy = String.Empty;
        String Key_DienThoaiDaiLy = String.Empty;
        String Key_EmailDaiLy = String.Empty;
        String Key_HopDongDaLy = String.Empty;
        String Key_NgayHDDaiLy = String.Empty;
        String Key_FaxDaLy = String.Empty;
        String Key_TenNVDaLy = String.Empty;
        String Key_SoChungChiNV = String.Empty;
        /// <summary>
        /// Has a leading and trailing backslash, so a path built as StartupPath + DataFolderName +
        /// tax code becomes the root folder, then Data, then the tax-code folder.
        /// </summary>
        String DataFolderName = "\\Data\\";
        /// <summary>
        /// Path of the index file that AddNodeFileToDatabase saves to and GetNoiDungToDK05
        /// searches. getThongTinDN points it at the taxpayer's index. create01_DK_T_VAN_DLT leaves
        /// it pointing at the index directly under the data folder until the next getThongTinDN
        /// call.
        /// </summary>
        public string sPathDatabase = String.Empty;
        /// <summary>
        /// Must be set before any create method. It is trimmed when building folder paths but
        /// written untrimmed into the form cells and headers.
        /// </summary>
        public String Key_MADN = String.Empty;             //	Mã số thuế

        /// <summary>
        /// Root for every path here. Index entries store the form path with this prefix removed,
        /// and GetNoiDungToDK05 adds it back before loading the form.
        /// </summary>
        public string StartupPath = String.Empty;
        /// <summary>
        /// Written into each form as VerData and into each index entry as version.
        /// </summary>
        public string sVersion = String.Empty;

        /// <summary>
        /// Read by both form 01 builders for serial, subject, issuer and validity dates. If it is
        /// still null, those builders throw and the create method's catch returns an empty string.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 objCertificate = null;

        /// <summary>
        /// One document reused for every index update. Each create method loads it from
        /// sPathDatabase right before computing an id, and AddNodeFileToDatabase saves it back to
        /// that same path.
        /// </summary>
        System.Xml.XmlDocument oXmlDatabase = new System.Xml.XmlDocument();

        /// <summary>
        /// One shared record. Each create method assigns most of its fields, and any field it does
        /// not assign keeps whatever the instance held before.
        /// </summary>
        BrileRa.DBNodeFile dbFile = new BrileRa.DBNodeFile();
        /// <summary>
        /// Log file name passed to the error logger by every catch block here.
        /// </summary>
        private String fileLog = "ErrorLog.txt";
        #endregion

        #region Version
        /// <summary>
        /// Both values are written into the App element of each form as VerApp and LastUpApp.
        /// </summary>
        string VersionETAX = "3.0";
        string LastUpdateETAX = "10/07/2012";
        #endregion
        #region Tạo Header

        /// <summary>
        /// Returns a FieldName element and a FieldValue element, each with 12 pipe-separated
        /// positions matched by order. It uses Key_MaChiCuc, Key_TenChiCuc, Key_MADN and Key_TenDN,
        /// so it gives a usable result only after getThongTinDN has filled them. The form-type code
        /// here is the same one create01_DK_T_VAN stores in dbFile.type.
        /// </summary>
        public string createHeader01DK()
        {
            // Adding or removing a name here requires a value in the same position below, or every
            // later field shifts.
            string fieldName = "<FieldName>maCQT|tenCQT|maDVu|tenDVu|soGPhepKDoanh|maDKy|mauDKy|tenDKy|ngayDKy|pBanDKy|tIN|tenNNT</FieldName>";
            // Escape is applied once to the whole joined string. It does not touch '|', so a pipe
            // inside a name would split it into two positions. The "||" after today's yyyy-MM-dd
            // date leaves pBanDKy empty.
            string fieldValue = "<FieldValue>" + System.Security.SecurityElement.Escape(
                Key_MaChiCuc + "|" +
                Key_TenChiCuc + "|" +
                "00006|" +
                "T-VAN JalviRen|" +
                "07/GCN-TCT|"+
                "216|" +
                "01-DK_T-VAN|" +
                "Hồ sơ đăng ký nộp hồ sơ thuế qua dịch vụ T-VAN|" +
                System.DateTime.Now.ToString("yyyy-MM-dd") + "||" +
                Key_MADN + "|" +
                Key_TenDN) +
                "</FieldValue>";
            return (fieldName + fieldValue);
        }
        /// <summary>
        /// Same layout as createHeader01DK, with only the form-type code and form code changed. Its
        /// type code matches the dbFile.type that create01_DK_T_VAN_DLT records. It is inserted by
        /// createXML01_DK_T_VAN_DLT.
        /// </summary>
        public string createHeader01DKDLT()
        {
            string fieldName = "<FieldName>maCQT|tenCQT|maDVu|tenDVu|soGPhepKDoanh|maDKy|mauDKy|tenDKy|ngayDKy|pBanDKy|tIN|tenNNT</FieldName>";
            string fieldValue = "<FieldValue>" + System.Security.SecurityElement.Escape(
                Key_MaChiCuc + "|" +
                Key_TenChiCuc + "|" +
                "00006|" +
                "T-VAN JalviRen|" +
                "07/GCN-TCT|"+
                "210|" +
                "01-DK_DLT_T-VAN|" +
                "Hồ sơ đăng ký nộp hồ sơ thuế qua dịch vụ T-VAN|" +
                System.DateTime.Now.ToString("yyyy-MM-dd") + "||" +
                Key_MADN + "|" +
                Key_TenDN) +
                "</FieldValue>";
            return (fieldName + fieldValue);
        }
        /// <summary>
        /// Header inserted by createXML05_DK_T_VAN. Its form-type code is the same one
        /// create05_DK_T_VAN stores in dbFile.type.
        /// </summary>
        public string createHeader05DK()
        {
            string fieldName = "<FieldName>maCQT|tenCQT|maDVu|tenDVu|soGPhepKDoanh|maDKy|mauDKy|tenDKy|ngayDKy|pBanDKy|tIN|tenNNT</FieldName>";
            string fieldValue = "<FieldValue>" + System.Security.SecurityElement.Escape(
                Key_MaChiCuc + "|" +
                Key_TenChiCuc + "|" +
                "00006|" +
                "T-VAN JalviRen|" +
                "07/GCN-TCT|"+
                "220|" +
                "05-DK_T-VAN|" +
                "Hồ sơ đăng ký nộp hồ sơ thuế qua dịch vụ T-VAN|" +
                System.DateTime.Now.ToString("yyyy-MM-dd") + "||" +
                Key_MADN + "|" +
                Key_TenDN) +
                "</FieldValue>";
            return (fieldName + fieldValue);
        }
        /// <summary>
        /// Produces exactly the same text as createHeader05DK, including the type code and form
        /// code.
        /// </summary>
        public string createHeader05DKDLT()
        {
            string fieldName = "<FieldName>maCQT|tenCQT|maDVu|tenDVu|soGPhepKDoanh|maDKy|mauDKy|tenDKy|ngayDKy|pBanDKy|tIN|tenNNT</FieldName>";
            string fieldValue = "<FieldValue>" + System.Security.SecurityElement.Escape(
                Key_MaChiCuc + "|" +
                Key_TenChiCuc + "|" +
                "00006|" +
                "T-VAN JalviRen|" +
                "07/GCN-TCT|"+
                "220|" +
                "05-DK_T-VAN|" +
                "Hồ sơ đăng ký nộp hồ sơ thuế qua dịch vụ T-VAN|" +
                System.DateTime.Now.ToString("yyyy-MM-dd") + "||" +
                Key_MADN + "|" +
                Key_TenDN) +
                "</FieldValue>";
            return (fieldName + fieldValue);
        }
        #endregion

        #region Data
        /// <summary>
        /// The four arrays are parallel: entry i of each describes one return listed on form 05.
        /// The method returns the new index id as text, or an empty string after logging and
        /// showing an error box. A failure after the form file is saved leaves that file on disk
        /// with no index entry.
        /// </summary>
        public String create05_DK_T_VAN(string[] arrPeriod, string[] arrNam, string[] arrMaToKhai, string[] arrTenToKhai)
        {
            string xmlString = string.Empty;
            string sPath = string.Empty;
            string tempFileName = string.Empty;
            System.Xml.XmlDocument xmlServer = new System.Xml.XmlDocument();

            try
            {
                // Must run before the form is built, because it fills the Key_ fields that the
                // cells and header read.
                string sHeaderPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\Header_01.xml";
                getThongTinDN(sHeaderPath);

                // One folder per taxpayer per calendar year. CreateDirectory also creates any
                // missing parent folders.
                sPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\XML\" + System.DateTime.Now.Year.ToString();
                if (!System.IO.Directory.Exists(sPath))
                {
                    System.IO.Directory.CreateDirectory(sPath);
                }
                // Names are unique only to the second.
                tempFileName = "05_DK_T_VAN" + System.DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + ".xml";
                tempFileName = tempFileName.Replace("/", "_");

                sPath = sPath + "\\" + tempFileName;

                // Any exception from a row, such as a null period or a shorter array, surfaces
                // here and goes to the catch before anything is saved.
                xmlString = createXML05_DK_T_VAN(arrPeriod, arrNam, arrMaToKhai, arrTenToKhai);

                // Parsing the built text checks that it is well-formed before it is written.
                // Malformed text throws here, so neither the file nor an index entry is created.
                xmlServer.LoadXml(xmlString);
                // Save replaces any existing file with the same name.
                xmlServer.Save(sPath);

                // The index is per taxpayer. It is created on first use, then loaded into the
                // shared oXmlDatabase that AddNodeFileToDatabase updates.
                sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";
                if (!System.IO.File.Exists(sPathDatabase))
                    ObleRo.TVANClientXmlDBUtility.CreateDataXml(sPathDatabase);
                oXmlDatabase.Load(sPathDatabase);

                // The new id is the stored total plus one: with totalFile 7, the id is "8".
                // AddNodeFileToDatabase derives the same number from this loaded document and
                // writes it back as the new total, so the next call gets 9. A missing or
                // non-numeric total throws and ends in the catch.
                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();
                // dbFile is shared. Fields not assigned in this block (filePath, addTime, addDate,
                // listItem, listTypeIn, listItemHTM, dateSign, userCreate, dateEdit, userEdit)
                // keep their previous values.
                dbFile.idParent = "";
                dbFile.version = sVersion;
                dbFile.Ref = Guid.NewGuid().ToString();
                dbFile.sendType = "G12";
                dbFile.sendFunction = "0002";
                dbFile.toCode = Key_MaChiCuc;
                dbFile.toName = Key_TenChiCuc;
                dbFile.addition = "";
                dbFile.type = "220";
                dbFile.name = "Hồ sơ đăng ký hồ sơ khai thuế nộp qua dịch vụ T-VAN";
                dbFile.xmlName = tempFileName;
                dbFile.typeIn = "0";
                dbFile.pathHTM = "\\HtmFile\\05-DK_T-VAN.htm";
                dbFile.pathXSD = "\\Schemas\\TKhaiThue\\DangKy_TVAN\\05-DK_T-VAN.xsd";
                dbFile.xmlPath = sPath.Replace(StartupPath, "");
                dbFile.fileType = "3";
                dbFile.pdfName = "";
                dbFile.pdfPath = "";
                dbFile.isSign = "0";
                // Entry dates use dd/MM/yyyy HH:mm:ss, unlike the yyyy-MM-dd date in the form
                // header.
                dbFile.dateCreate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                dbFile.status = "0";
                dbFile.statusText = "Nhập mới";
                dbFile.period = "";
                dbFile.year = System.DateTime.Now.Year.ToString();
                dbFile.isImport = "0";
                dbFile.lanKeKhai = 1;
                System.Xml.XmlNode xmlNodeToAdd = null;

                // The entry is built detached from oXmlDatabase, then copied in and saved to disk
                // by AddNodeFileToDatabase.
                xmlNodeToAdd = createNodeFile(dbFile);
                AddNodeFileToDatabase(xmlNodeToAdd, System.DateTime.Now.Year.ToString());

                return dbFile.id;
            }
            catch (Exception ex)
            {
                // On any failure this logs the error and shows a message box. Returning an empty
                // string is the only failure signal the caller gets.
                Common.ErrorLog.WriteToErrorLog(fileLog, ex.Message, ex.StackTrace, "Loi create05_DK_T_VAN");
                ObleRo.TVANClientXmlDBUtility.ErrorBox(ex, "Loi create05_DK_T_VAN");
                return "";
            }
        }
        /// <summary>
        /// Reads form 05 rows back into the ref arrays. It finds the form through sPathDatabase, so
        /// an earlier create call or getThongTinDN must have set that path. If the entry, table 2
        /// or its rows are missing, the arrays are left as the caller passed them. Any exception
        /// replaces all four with empty arrays.
        /// </summary>
        public void GetNoiDungToDK05(string id, ref string[] arrPeriod, ref string[] arrNam, ref string[] arrMaToKhai, ref string[] arrTenToKhai)
        {
            try
            {
                System.Xml.XmlNode nodeTokhai;
                // Loads the index afresh from disk, so it sees entries saved by the create methods
                // without reusing oXmlDatabase.
                nodeTokhai = GetDataFromXML(sPathDatabase, id);
                if (nodeTokhai != null)
                {
                    //Load XML lay data
                    String strXmlPath = StartupPath + nodeTokhai.SelectSingleNode("xmlPath").InnerText;
                    System.Xml.XmlDocument docData = new System.Xml.XmlDocument();
                    docData.Load(strXmlPath);
                    // Table 2 is the table that createXML05_DK_T_VAN fills with one Row per listed
                    // return. It is picked out by the text of its TableID child.
                    System.Xml.XmlNode noteTable = docData.SelectSingleNode("/Envelope/DataToPDF/Fields/ToKhai/Tables/Table[TableID = '2']");
                    if (noteTable != null)
                        if (noteTable.ParentNode != null)
                        {
                            System.Xml.XmlNodeList listRowNode = noteTable.SelectNodes("Row");
                            if (listRowNode.Count > 0)
                            {
                                // All four arrays are replaced and sized to the row count, so
                                // their old contents are discarded.
                                arrPeriod = new string[listRowNode.Count];
                                arrNam = new string[listRowNode.Count];
                                arrMaToKhai = new string[listRowNode.Count];
                                arrTenToKhai = new string[listRowNode.Count];

                                for (int g = 0; g < listRowNode.Count; g++)
                                {
                                    // Each value has the form maHSo|tenHSo|kyBDau as written by
                                    // createXML05_DK_T_VAN, so the period read back is the
                                    // already-adjusted kyBDau. A value with fewer than three parts
                                    // throws, and the catch empties every array.
                                    string strValue = listRowNode[g].SelectSingleNode("FieldValue").InnerText;

                                    string[] strMang = strValue.Split('|');
                                    arrMaToKhai[g] = strMang[0].Trim();
                                    arrTenToKhai[g] = strMang[1].Trim();

                                    // If the period has more than one "/", as a full dd/MM/yyyy
                                    // date does, only the first two parts are kept. A yearly row
                                    // holds only the year, so its period is empty.
                                    string[] arrThang = strMang[2].Split('/');

                                    // For "Q2/2013" the parts are "Q2" and "2013", giving period
                                    // "Q2" and year "2013". For "2013" there is one part, giving
                                    // period "" and year "2013".
                                    arrPeriod[g] = arrThang.Length > 1 ? arrThang[0].Trim() : "";
                                    arrNam[g] = arrThang[arrThang.Length > 1 ? 1 : 0].Trim();
                                }
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here, with no message box. The partly filled arrays are
                // dropped in favour of empty ones.
                Common.ErrorLog.WriteToErrorLog(fileLog, ex.Message, ex.StackTrace, "Loi GetNoiDungToDK05");
                arrPeriod = new string[0];
                arrNam = new string[0];
                arrMaToKhai = new string[0];
                arrTenToKhai = new string[0];
            }
        }
        /// <summary>
        /// Loads the index file each time it is called. It returns the first File element whose id
        /// child equals the given text, or null if none matches.
        /// </summary>
        public static System.Xml.XmlNode GetDataFromXML(string filePath, string id)
        {
            try
            {
                System.Xml.XmlDocument docData = new System.Xml.XmlDocument();
                docData.Load(filePath);
                System.Xml.XmlNode nodeDatabase = null;
                // If the file has no Database element this is null, and the next line throws a
                // NullReferenceException that is rethrown below.
                nodeDatabase = docData.SelectSingleNode("/Envelope/Database");

                // The XPath is absolute, so it searches all Years groups of the document
                // regardless of the node it starts from. The id is placed between single quotes,
                // so an id containing an apostrophe makes the expression invalid and throws.
                System.Xml.XmlNode nodeData = nodeDatabase.SelectSingleNode("/Envelope/Database/Years/File[id ='" + id + "']");
                return nodeData;
            }
            catch (Exception ex)
            {
                // Only the message is carried into the new exception. The original exception type
                // and stack trace stay behind in ex.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Builds form 05 as text: App metadata, a Body of spreadsheet cells, and a DataToPDF block
        /// with the header, table 1 for the taxpayer and table 2 with one row per return. Each
        /// return is written twice, once as cells and once as a table row. The loop is driven by
        /// arrMaToKhai.Length, so every other array must be at least that long, and a null entry
        /// throws.
        /// </summary>
        private string createXML05_DK_T_VAN(string[] arrPeriod, string[] arrNam, string[] arrMaToKhai, string[] arrTenToKhai)
        {
            StringBuilder sb = new StringBuilder();
            // Sheet row of the first listed return. Entry i goes to row 16 + i, so the third entry
            // (i = 2) fills C_18, D_18 and F_18.
            int firstRow = 16;
            int rowNumber = 0;

            string kyBdau = string.Empty;
            string maHSo = string.Empty;
            string tenHSo = string.Empty;
            string strAdd01 = string.Empty;

            // App metadata: the application version and update mark from the Version region, and
            // the data version from sVersion.
            sb.Append("<?xml version='1.0' encoding='UTF-8'?>");
            sb.Append("<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>");
            sb.Append("<App>");
            sb.Append("<VerApp>" + VersionETAX + "</VerApp>");
            sb.Append("<LastUpApp>" + LastUpdateETAX + "</LastUpApp>");
            sb.Append("<VerData>" + this.sVersion + "</VerData>");
            sb.Append("\u003CFile>");
            // Create and Edit both get the same current timestamp, because the form is always new
            // here.
            sb.Append("<Create User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("<Edit User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("\u003C/File>");
            sb.Append("</App>");
            sb.Append("<Body>");
            sb.Append("<Section>");
            sb.Append("<Cells>");
            // Fixed header cells: tax office name, taxpayer name, tax code and the service
            // provider's name.
            sb.Append(createNodeCell("E_5", Key_TenChiCuc, "0"));
            sb.Append(createNodeCell("E_7", Key_TenDN, "0"));
            sb.Append(createNodeCell("E_9", Key_MADN, "0"));
            sb.Append(createNodeCell("E_12", "Công ty TNHH Phát triển công nghệ JalviRen", "0"));
            sb.Append("</Cells>");

            strAdd01 = "";
            // With empty arrays the loop adds no cells and no rows, so table 2 is written with
            // only its TableID.
            for (int i = 0; i < arrMaToKhai.Length; i++)
            {
                rowNumber = firstRow + i;

                // A period with three or more slash-separated parts, such as a full dd/MM/yyyy
                // date, is used unchanged and the year is ignored.
                if (arrPeriod[i].Split('/').Length > 2)
                    kyBdau = arrPeriod[i];
                else
                {
                    // A blank period marks a yearly return, so the start period is just the year.
                    // For example "" with "2013" gives "2013".
                    if (string.IsNullOrEmpty(arrPeriod[i].Trim()))
                        kyBdau = arrNam[i];
                    else
                    {
                        // Quarter or plain-month case: the number is lowered by one unless it is 1
                        // or less. "Q3" with 2013 gives "Q2/2013". "12" gives "11/2013". "1" stays
                        // and is padded, giving "01/2013".
                        int iKyBDau = 1;
                        if (int.TryParse(arrPeriod[i].Replace("Q", ""), out iKyBDau))
                        {
                            if (iKyBDau > 1)
                                iKyBDau = iKyBDau - 1;

                            if (arrPeriod[i].Contains("Q"))
                                kyBdau = "Q" + iKyBDau.ToString() + "/" + arrNam[i];
                            else
                                kyBdau = iKyBDau.ToString().PadLeft(2, '0') + "/" + arrNam[i];
                        }
                        else
                         if (int.TryParse(arrPeriod[i].Replace("K", ""), out iKyBDau))
                        {
                            if (iKyBDau > 1)
                                iKyBDau = iKyBDau - 1;

                            if (arrPeriod[i].Contains("K"))
                                kyBdau = "K" + iKyBDau.ToString() + "/" + arrNam[i];
                            else
                                kyBdau = iKyBDau.ToString().PadLeft(2, '0') + "/" + arrNam[i];
                        }
                        else
                            kyBdau = arrPeriod[i] + "/" + arrNam[i];
                    }
                }
                maHSo = arrMaToKhai[i];
                tenHSo = arrTenToKhai[i];

                // Each return gets its own Cells group with code, name and start period in columns
                // C, D and F of its row.
                sb.Append("<Cells>");
                sb.Append(createNodeCell("C_" + rowNumber.ToString(), maHSo, "0"));
                sb.Append(createNodeCell("D_" + rowNumber.ToString(), tenHSo, "0"));
                sb.Append(createNodeCell("F_" + rowNumber.ToString(), kyBdau, "0"));
                sb.Append("</Cells>");


                //Them phan tu vao tren o
                strAdd01 += "<Row>";
                strAdd01 += "<FieldName>" +
                    "maHSo_" + (i + 1).ToString() +
                    "|tenHSo_" + (i + 1).ToString() +
                    "|kyBDau_" + (i + 1).ToString() +
                    "</FieldName>";
                // Escaped as one string, so the '|' separators survive. A '|' inside a code or
                // name would add an extra position.
                strAdd01 += "<FieldValue>" + System.Security.SecurityElement.Escape(
                    maHSo +
                    "|" + tenHSo +
                    "|" + kyBdau) +
                    "</FieldValue>";
                strAdd01 += "</Row>";

            }
            sb.Append("</Section>");
            sb.Append("</Body>");
            sb.Append("<BarCode></BarCode>");
            sb.Append("<DataToPDF>");
            sb.Append("<Header>");
            // Header values come from createHeader05DK, which reads the same Key_ fields that
            // getThongTinDN just filled.
            sb.Append(createHeader05DK());
            sb.Append("</Header>");
            sb.Append("<Fields>");
            sb.Append("<ToKhai>");
            sb.Append("<Tables>");
            // Table 1 holds a single row: tax office name, taxpayer name, tax code and the
            // provider's name.
            sb.Append("<Table>");//Bắt đầu bảng 1
            sb.Append("<TableID>1</TableID>");
            sb.Append("<Row>");
            sb.Append("<FieldName>");
            sb.Append("ChiCucThue|TenDonViNopThue|tIN|TenDonVi");
            sb.Append("</FieldName>");
            sb.Append("<FieldValue>");
            sb.Append(System.Security.SecurityElement.Escape(Key_TenChiCuc + "|" + Key_TenDN + "|" + Key_MADN + "|Công ty TNHH Phát triển công nghệ JalviRen"));
            sb.Append("</FieldValue>");
            sb.Append("</Row>");

            sb.Append("\u003C/Table>");//Kết thúc bảng 1
            //Bảng 2
            sb.Append("<Table>");
            sb.Append("<TableID>2</TableID>");
            sb.Append(strAdd01);
            sb.Append("\u003C/Table>");

            sb.Append("\u003C/Tables>");
            sb.Append("\u003C/ToKhai>");
            sb.Append("\u003C/Fields>");
            sb.Append("\u003C/DataToPDF>");

            sb.Append("\u003C/Envelope>");

            return sb.ToString();
        }
        /// <summary>
        /// Like create01_DK_T_VAN, but it builds the tax-agent variant and writes two index
        /// entries. The first goes into the taxpayer's index, the second into the index directly
        /// under the data folder. The id from the taxpayer's index is returned.
        /// </summary>
        public string create01_DK_T_VAN_DLT()
        {
            string xmlString = string.Empty;
            string sPath = string.Empty;
            string tempFileName = string.Empty;
            System.Xml.XmlDocument xmlServer = new System.Xml.XmlDocument();

            string sReturn = "";
            try
            {
                string sHeaderPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\Header_01.xml";
                getThongTinDN(sHeaderPath);

                sPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\XML\" + System.DateTime.Now.Year.ToString();
                if (!System.IO.Directory.Exists(sPath))
                {
                    System.IO.Directory.CreateDirectory(sPath);
                }
                // The name holds only the date, as dd_MM_yyyy after the slashes are replaced. A
                // second call on the same day writes to the same file name and replaces the
                // earlier form.
                tempFileName = "01_DK_T_VAN_DLT" + System.DateTime.Now.ToString("dd/MM/yyyy") + ".xml";
                tempFileName = tempFileName.Replace("/", "_");

                sPath = sPath + "\\" + tempFileName;

                // Needs objCertificate and the agent fields from the header; a null certificate
                // throws here and goes to the catch.
                xmlString = createXML01_DK_T_VAN_DLT();

                xmlServer.LoadXml(xmlString);
                xmlServer.Save(sPath);

                // First entry: the taxpayer's own index, handled exactly as in the other create
                // methods.
                sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";
                if (!System.IO.File.Exists(sPathDatabase))
                    ObleRo.TVANClientXmlDBUtility.CreateDataXml(sPathDatabase);
                oXmlDatabase.Load(sPathDatabase);

                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();
                dbFile.idParent = "";
                dbFile.version = sVersion;
                dbFile.Ref = Guid.NewGuid().ToString();
                dbFile.sendType = "G12";
                dbFile.sendFunction = "0001";
                dbFile.toCode = Key_MaChiCuc;
                dbFile.toName = Key_TenChiCuc;
                dbFile.addition = "";
                dbFile.type = "210";
                dbFile.name = "Đăng ký hồ sơ T-VAN ĐLT";
                dbFile.xmlName = tempFileName;
                dbFile.typeIn = "0";
                dbFile.pathHTM = "\\HtmFile\\01-DK_T-VAN.htm";
                dbFile.pathXSD = "\\Schemas\\TKhaiThue\\DangKy_TVAN\\01-DK_DLT_T-VAN.xsd";
                dbFile.xmlPath = sPath.Replace(StartupPath, "");
                dbFile.fileType = "3";
                dbFile.pdfName = "";
                dbFile.pdfPath = "";
                dbFile.isSign = "0";
                dbFile.dateCreate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                dbFile.status = "0";
                dbFile.statusText = "Nhập mới";
                dbFile.period = "";
                dbFile.year = System.DateTime.Now.Year.ToString();
                dbFile.isImport = "0";
                dbFile.lanKeKhai = 1;
                System.Xml.XmlNode xmlNodeToAdd = null;

                xmlNodeToAdd = createNodeFile(dbFile);
                AddNodeFileToDatabase(xmlNodeToAdd, System.DateTime.Now.Year.ToString());

                // The taxpayer-index id is kept, because dbFile.id is overwritten below.
                sReturn = dbFile.id;


                // Second entry: an index file directly under the data folder, not under the
                // tax-code folder. sPathDatabase keeps this value after the method returns, until
                // getThongTinDN resets it.
                sPathDatabase = StartupPath + DataFolderName + "\\ManageDatabase.xml";
                if (!System.IO.File.Exists(sPathDatabase))
                    ObleRo.TVANClientXmlDBUtility.CreateDataXml(sPathDatabase);
                // oXmlDatabase must be reloaded from the new path before the next id is computed.
                // AddNodeFileToDatabase edits whatever document is loaded and saves it to
                // sPathDatabase, so the two must match.
                oXmlDatabase.Load(sPathDatabase);

                // Only the id changes. Every other dbFile field, including Ref and xmlPath,
                // carries over, so both entries point to the same saved form. With a shared total
                // of 40, this entry gets id "41".
                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();

                xmlNodeToAdd = null;

                xmlNodeToAdd = createNodeFile(dbFile);
                AddNodeFileToDatabase(xmlNodeToAdd, System.DateTime.Now.Year.ToString());

                // Returns the id from the taxpayer's index, not the one just written to the shared
                // index.
                return sReturn;
            }
            catch (Exception ex)
            {
                // If the second entry fails, the form file and the first entry are already saved,
                // yet the method still returns an empty string.
                Common.ErrorLog.WriteToErrorLog(fileLog, ex.Message, ex.StackTrace, "Loi create01_DK_T_VAN ĐLT");
                ObleRo.TVANClientXmlDBUtility.ErrorBox(ex, "Loi create01_DK_T_VAN ĐLT");
                return "";
            }
        }
        /// <summary>
        /// Builds form 01 for the taxpayer itself, saves it and adds one entry to the taxpayer's
        /// index. It returns that entry's id, or an empty string after logging and showing an error
        /// box.
        /// </summary>
        public string create01_DK_T_VAN()
        {
            string xmlString = string.Empty;
            string sPath = string.Empty;
            string tempFileName = string.Empty;
            System.Xml.XmlDocument xmlServer = new System.Xml.XmlDocument();

            try
            {
                string sHeaderPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\Header_01.xml";
                getThongTinDN(sHeaderPath);

                sPath = StartupPath + DataFolderName + Key_MADN.Trim() + @"\XML\" + System.DateTime.Now.Year.ToString();
                if (!System.IO.Directory.Exists(sPath))
                {
                    System.IO.Directory.CreateDirectory(sPath);
                }
                // Date-only name in dd_MM_yyyy form, so repeated calls on one day replace the same
                // file.
                tempFileName = "01_DK_T_VAN" + System.DateTime.Now.ToString("dd/MM/yyyy") + ".xml";
                tempFileName = tempFileName.Replace("/", "_");

                sPath = sPath + "\\" + tempFileName;

                // Reads objCertificate, which must be set first, and the Key_ fields refreshed
                // above.
                xmlString = createXML01_DK_T_VAN();

                xmlServer.LoadXml(xmlString);
                xmlServer.Save(sPath);

                sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";
                if (!System.IO.File.Exists(sPathDatabase))
                    ObleRo.TVANClientXmlDBUtility.CreateDataXml(sPathDatabase);
                oXmlDatabase.Load(sPathDatabase);

                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();
                dbFile.idParent = "";
                dbFile.version = sVersion;
                dbFile.Ref = Guid.NewGuid().ToString();
                dbFile.sendType = "G12";
                dbFile.sendFunction = "0001";
                dbFile.toCode = Key_MaChiCuc;
                dbFile.toName = Key_TenChiCuc;
                dbFile.addition = "";
                // The same form-type code that createHeader01DK writes into the header of this
                // form.
                dbFile.type = "216";
                dbFile.name = "Đăng ký hồ sơ T-VAN";
                dbFile.xmlName = tempFileName;
                dbFile.typeIn = "0";
                dbFile.pathHTM = "\\HtmFile\\01-DK_T-VAN.htm";
                dbFile.pathXSD = "\\Schemas\\TKhaiThue\\DangKy_TVAN\\01-DK_T-VAN.xsd";
                dbFile.xmlPath = sPath.Replace(StartupPath, "");
                dbFile.fileType = "3";
                dbFile.pdfName = "";
                dbFile.pdfPath = "";
                dbFile.isSign = "0";
                dbFile.dateCreate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                dbFile.status = "0";
                dbFile.statusText = "Nhập mới";
                dbFile.period = "";
                dbFile.year = System.DateTime.Now.Year.ToString();
                dbFile.isImport = "0";
                dbFile.lanKeKhai = 1;
                System.Xml.XmlNode xmlNodeToAdd = null;

                xmlNodeToAdd = createNodeFile(dbFile);
                AddNodeFileToDatabase(xmlNodeToAdd, System.DateTime.Now.Year.ToString());

                return dbFile.id;
            }
            catch (Exception ex)
            {
                Common.ErrorLog.WriteToErrorLog(fileLog, ex.Message, ex.StackTrace, "Loi create01_DK_T_VAN");
                ObleRo.TVANClientXmlDBUtility.ErrorBox(ex, "Loi create01_DK_T_VAN");
                return "";
            }
        }
        /// <summary>
        /// Builds form 01 with a single Cells group and one table row. The certificate details fill
        /// both, and the header comes from createHeader01DK.
        /// </summary>
        private string createXML01_DK_T_VAN()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version='1.0' encoding='UTF-8'?>");
            sb.Append("<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>");
            sb.Append("<App>");
            sb.Append("<VerApp>" + VersionETAX + "</VerApp>");
            sb.Append("<LastUpApp>" + LastUpdateETAX + "</LastUpApp>");
            sb.Append("<VerData>" + this.sVersion + "</VerData>");
            sb.Append("\u003CFile>");
            sb.Append("<Create User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("<Edit User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("\u003C/File>");
            sb.Append("</App>");
            sb.Append("<Body>");
            sb.Append("<Section>");
            sb.Append("<Cells>");
            sb.Append(createNodeCell("D_5", Key_TenChiCuc, "0"));
            sb.Append(createNodeCell("D_7", Key_TenDN, "0"));
            sb.Append(createNodeCell("D_9", Key_MADN, "0"));
            // NotBefore and NotAfter are formatted by DateTime.ToString under the current culture,
            // so their text follows the machine's regional settings.
            sb.Append(createNodeCell("D_14", objCertificate.SerialNumber.ToString(), "0"));
            sb.Append(createNodeCell("D_16", objCertificate.Subject.ToString(), "0"));
            sb.Append(createNodeCell("D_18", objCertificate.Issuer.ToString(), "0"));
            sb.Append(createNodeCell("D_20", objCertificate.NotBefore.ToString(), "0"));
            sb.Append(createNodeCell("G_20", objCertificate.NotAfter.ToString(), "0"));
            sb.Append(createNodeCell("D_22", Key_Email, "0"));
            sb.Append(createNodeCell("D_24", Key_DienThoai, "0"));
            sb.Append(createNodeCell("D_28", "0", "0"));
            sb.Append(createNodeCell("D_30", "1", "0"));
            sb.Append(createNodeCell("D_34", "Công ty TNHH Phát triển công nghệ JalviRen", "0"));
            sb.Append(createNodeCell("D_36", "07/GCN-TCT", "0"));
            sb.Append("</Cells>");
            sb.Append("</Section>");
            sb.Append("</Body>");
            sb.Append("<BarCode></BarCode>");
            sb.Append("<DataToPDF>");
            sb.Append("<Header>");
            sb.Append(createHeader01DK());
            sb.Append("</Header>");
            sb.Append("<Fields>");
            sb.Append("<ToKhai>");
            sb.Append("<Tables>");
            sb.Append("<Table>"); //Mở bảng 1
            sb.Append("<TableID>1</TableID>");
            sb.Append("<Row>");
            sb.Append("<FieldName>");
            // Sixteen names. In the values below, dkyTDT is left empty by the "||", kkTDT is "X",
            // prov takes Key_DiaChi, and ngayKy takes today's date as text.
            sb.Append("ChiCucThue|TenDonViNopThue|tIN|serial|subject|issuer|fromDateCA|toDateCA|email|tel|dkyTDT|kkTDT|tenToChuc|soGiayCNhan|prov|ngayKy");
            sb.Append("</FieldName>");
            sb.Append("<FieldValue>");

            // The signing date is built as "Ngày <day> tháng <month> năm <year>" with day and
            // month not zero-padded. The whole string is escaped once, so every value must avoid
            // '|' to keep the sixteen positions aligned.
            sb.Append(System.Security.SecurityElement.Escape(Key_TenChiCuc + "|"
                    + Key_TenDN + "|"
                    + Key_MADN + "|"
                    + objCertificate.SerialNumber + "|"
                    + objCertificate.Subject + "|"
                    + objCertificate.Issuer + "|"
                    + objCertificate.NotBefore + "|"
                    + objCertificate.NotAfter + "|"
                    + Key_Email + "|"
                    + Key_DienThoai + "||"
                    + "X|"
                    + "Công ty TNHH Phát triển công nghệ JalviRen|"
                    + "07/GCN-TCT|"
                    + Key_DiaChi + "|"
                    + "Ngày " + System.DateTime.Now.Day.ToString() + " tháng " + System.DateTime.Now.Month + " năm " + System.DateTime.Now.Year.ToString()));
            sb.Append("</FieldValue>");
            sb.Append("</Row>");
            sb.Append("</Table>");
            sb.Append("</Tables>");
            sb.Append("</ToKhai>");
            sb.Append("</Fields>");
            sb.Append("</DataToPDF>");
            sb.Append("</Envelope>");
            return sb.ToString();
        }
        /// <summary>
        /// Tax-agent variant of form 01. The agent's name, code and phone replace the taxpayer's in
        /// the cells and table, and the header comes from createHeader01DKDLT. The table row has
        /// nineteen positions: the sixteen of createXML01_DK_T_VAN plus the agent name, a fixed
        /// form label and a fixed signature label.
        /// </summary>
        private string createXML01_DK_T_VAN_DLT()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version='1.0' encoding='UTF-8'?>");
            sb.Append("<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>");
            sb.Append("<App>");
            sb.Append("<VerApp>" + VersionETAX + "</VerApp>");
            sb.Append("<LastUpApp>" + LastUpdateETAX + "</LastUpApp>");
            sb.Append("<VerData>" + this.sVersion + "</VerData>");
            sb.Append("\u003CFile>");
            sb.Append("<Create User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("<Edit User='' Date='" + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "'/>");
            sb.Append("\u003C/File>");
            sb.Append("</App>");
            sb.Append("<Body>");
            sb.Append("<Section>");
            sb.Append("<Cells>");
            sb.Append(createNodeCell("D_5", Key_TenChiCuc, "0"));
            sb.Append(createNodeCell("D_7", Key_TenDaiLy, "0"));
            sb.Append(createNodeCell("D_9", Key_MADaiLy, "0"));
            sb.Append(createNodeCell("D_14", objCertificate.SerialNumber.ToString(), "0"));
            sb.Append(createNodeCell("D_16", objCertificate.Subject.ToString(), "0"));
            sb.Append(createNodeCell("D_18", objCertificate.Issuer.ToString(), "0"));
            sb.Append(createNodeCell("D_20", objCertificate.NotBefore.ToString(), "0"));
            sb.Append(createNodeCell("G_20", objCertificate.NotAfter.ToString(), "0"));
            sb.Append(createNodeCell("D_22", Key_Email, "0"));
            sb.Append(createNodeCell("D_24", Key_DienThoaiDaiLy, "0"));
            sb.Append(createNodeCell("D_28", "0", "0"));
            sb.Append(createNodeCell("D_30", "1", "0"));
            sb.Append(createNodeCell("D_34", "Công ty TNHH Phát triển công nghệ JalviRen", "0"));
            sb.Append(createNodeCell("D_36", "07/GCN-TCT", "0"));
            sb.Append("</Cells>");
            sb.Append("</Section>");
            sb.Append("</Body>");
            sb.Append("<BarCode></BarCode>");
            sb.Append("<DataToPDF>");
            sb.Append("<Header>");
            sb.Append(createHeader01DKDLT());
            sb.Append("</Header>");
            sb.Append("<Fields>");
            sb.Append("<ToKhai>");
            sb.Append("<Tables>");
            sb.Append("<Table>"); //Mở bảng 1
            sb.Append("<TableID>1</TableID>");
            sb.Append("<Row>");
            sb.Append("<FieldName>");
            sb.Append("ChiCucThue|TenDonViNopThue|tIN|serial|subject|issuer|fromDateCA|toDateCA|email|tel|dkyTDT|kkTDT|tenToChuc|soGiayCNhan|prov|ngayKy|tenNNT_DLT|mauSoDangKy|chuKySoNNT_DLT");
            sb.Append("</FieldName>");
            sb.Append("<FieldValue>");

            // The last three positions are appended after the signing date with their own leading
            // '|', so the count matches the nineteen names above.
            sb.Append(System.Security.SecurityElement.Escape(Key_TenChiCuc + "|"
                    + Key_TenDaiLy + "|"
                    + Key_MADaiLy + "|"
                    + objCertificate.SerialNumber + "|"
                    + objCertificate.Subject + "|"
                    + objCertificate.Issuer + "|"
                    + objCertificate.NotBefore + "|"
                    + objCertificate.NotAfter + "|"
                    + Key_EmailDaiLy + "|"
                    + Key_DienThoaiDaiLy + "||"
                    + "X|"
                    + "Công ty TNHH Phát triển công nghệ JalviRen|"
                    + "07/GCN-TCT|"
                    + Key_DiaChi + "|"
                    + "Ngày " + System.DateTime.Now.Day.ToString() + " tháng " + System.DateTime.Now.Month + " năm " + System.DateTime.Now.Year.ToString()
                    + "|" + Key_TenDaiLy + "|Mẫu số: 01-ĐK/TVAN-ĐLT|Chữ ký số của đại lý thuế"));
            sb.Append("</FieldValue>");
            sb.Append("</Row>");
            sb.Append("</Table>");
            sb.Append("</Tables>");
            sb.Append("</ToKhai>");
            sb.Append("</Fields>");
            sb.Append("</DataToPDF>");
            sb.Append("</Envelope>");
            return sb.ToString();
        }
        #endregion

        #region Lưu vào Database
        //Control xuất file XML------------------------------------------------------------------------------
        private System.Xml.XmlNode createNodeFile(BrileRa.DBNodeFile dbf)
        {
            // Turns a DBNodeFile into a File element. The element is owned by a separate,
            // throwaway XmlDocument, so it can be read but not appended directly to oXmlDatabase.
            // Each field becomes a child element of the same name (Ref becomes ref, lanKeKhai is
            // written as text).
            System.Xml.XmlNode XmlNodeCreate = null;
            System.Xml.XmlNode xml_id = null;
            System.Xml.XmlNode xml_idParent = null;
            System.Xml.XmlNode xml_version = null;
            System.Xml.XmlNode xml_ref = null;
            System.Xml.XmlNode xml_type = null;
            System.Xml.XmlNode xml_typeParent = null;
            System.Xml.XmlNode xml_name = null;
            System.Xml.XmlNode xml_period = null;
            System.Xml.XmlNode xml_year = null;
            System.Xml.XmlNode xml_xmlName = null;
            System.Xml.XmlNode xml_xmlPath = null;
            System.Xml.XmlNode xml_pathHTM = null;
            System.Xml.XmlNode xml_pathXSD = null;
            System.Xml.XmlNode xml_pdfName = null;
            System.Xml.XmlNode xml_pdfPath = null;
            System.Xml.XmlNode xml_isSign = null;
            System.Xml.XmlNode xml_dateSign = null;
            System.Xml.XmlNode xml_dateCreate = null;
            System.Xml.XmlNode xml_userCreate = null;
            System.Xml.XmlNode xml_status = null;
            System.Xml.XmlNode xml_statusText = null;
            System.Xml.XmlNode xml_typeIn = null;
            System.Xml.XmlNode xml_sendType = null;
            System.Xml.XmlNode xml_sendFunction = null;
            System.Xml.XmlNode xml_fileType = null;
            System.Xml.XmlNode xml_toCode = null;
            System.Xml.XmlNode xml_toName = null;
            System.Xml.XmlNode xml_addition = null;
            System.Xml.XmlNode xml_addTime = null;
            System.Xml.XmlNode xml_filePath = null;
            System.Xml.XmlNode xml_addDate = null;
            System.Xml.XmlNode xml_dateEdit = null;
            System.Xml.XmlNode xml_userEdit = null;
            System.Xml.XmlNode xml_listTypeIn = null;
            System.Xml.XmlNode xml_listItem = null;
            System.Xml.XmlNode xml_isImport = null;
            System.Xml.XmlNode xml_listItemHTM = null;
            System.Xml.XmlNode xml_listSheetIndex = null;
            System.Xml.XmlNode xml_LanKeKhai = null;
            System.Xml.XmlNode xml_isSuaToKhai = null;

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // A document of its own lets the entry be built without touching the index.
            // AddNodeFileToDatabase copies its inner XML across.
            XmlNodeCreate = xmlDoc.CreateElement("File");

            xml_id = xmlDoc.CreateElement("id");
            xml_id.InnerText = dbf.id;

            xml_idParent = xmlDoc.CreateElement("idParent");
            xml_idParent.InnerText = dbf.idParent;

            xml_version = xmlDoc.CreateElement("version");
            xml_version.InnerText = dbf.version;

            xml_filePath = xmlDoc.CreateElement("filePath");
            xml_filePath.InnerText = dbf.filePath;

            xml_ref = xmlDoc.CreateElement("ref");
            xml_ref.InnerText = dbf.Ref;

            xml_sendType = xmlDoc.CreateElement("sendType");
            xml_sendType.InnerText = dbf.sendType;
            xml_sendFunction = xmlDoc.CreateElement("sendFunction");
            xml_sendFunction.InnerText = dbf.sendFunction;

            xml_toCode = xmlDoc.CreateElement("toCode");
            xml_toCode.InnerText = dbf.toCode;
            xml_toName = xmlDoc.CreateElement("toName");
            xml_toName.InnerText = dbf.toName;
            xml_addition = xmlDoc.CreateElement("addition");
            xml_addition.InnerText = dbf.addition;
            xml_addTime = xmlDoc.CreateElement("addTime");
            xml_addTime.InnerText = dbf.addTime;
            xml_addDate = xmlDoc.CreateElement("addDate");
            xml_addDate.InnerText = dbf.addDate;

            xml_type = xmlDoc.CreateElement("type");
            xml_type.InnerText = dbf.type;

            xml_typeParent = xmlDoc.CreateElement("typeParent");
            // typeParent, listSheetIndex and isSuaToKhai get fixed values whatever the record
            // holds.
            xml_typeParent.InnerText = "";

            xml_name = xmlDoc.CreateElement("name");
            xml_name.InnerText = dbf.name;
            xml_period = xmlDoc.CreateElement("period");
            xml_period.InnerText = dbf.period;
            xml_year = xmlDoc.CreateElement("year");
            xml_year.InnerText = dbf.year;
            xml_LanKeKhai = xmlDoc.CreateElement("lanKeKhai");
            xml_LanKeKhai.InnerText = dbf.lanKeKhai.ToString();
            xml_listItem = xmlDoc.CreateElement("listItem");
            xml_listItem.InnerText = dbf.listItem;
            xml_listSheetIndex = xmlDoc.CreateElement("listSheetIndex");
            xml_listSheetIndex.InnerText = "";

            xml_xmlName = xmlDoc.CreateElement("xmlName");
            xml_xmlName.InnerText = dbf.xmlName;
            xml_typeIn = xmlDoc.CreateElement("typeIn");
            xml_typeIn.InnerText = dbf.typeIn;
            xml_listTypeIn = xmlDoc.CreateElement("listTypeIn");
            xml_listTypeIn.InnerText = dbf.listTypeIn;
            xml_listItemHTM = xmlDoc.CreateElement("listItemHTM");
            xml_listItemHTM.InnerText = dbf.listItemHTM;
            xml_pathHTM = xmlDoc.CreateElement("pathHTM");
            xml_pathHTM.InnerText = dbf.pathHTM;
            xml_pathXSD = xmlDoc.CreateElement("pathXSD");
            xml_pathXSD.InnerText = dbf.pathXSD;
            xml_xmlPath = xmlDoc.CreateElement("xmlPath");
            xml_xmlPath.InnerText = dbf.xmlPath;
            xml_fileType = xmlDoc.CreateElement("fileType");
            xml_fileType.InnerText = dbf.fileType;
            xml_pdfName = xmlDoc.CreateElement("pdfName");
            xml_pdfName.InnerText = dbf.pdfName;
            xml_pdfPath = xmlDoc.CreateElement("pdfPath");
            xml_pdfPath.InnerText = dbf.pdfPath;
            xml_isSign = xmlDoc.CreateElement("isSign");
            xml_isSign.InnerText = dbf.isSign;
            xml_dateSign = xmlDoc.CreateElement("dateSign");
            xml_dateSign.InnerText = dbf.dateSign;
            xml_dateCreate = xmlDoc.CreateElement("dateCreate");
            xml_dateCreate.InnerText = dbf.dateCreate;
            xml_userCreate = xmlDoc.CreateElement("userCreate");
            xml_userCreate.InnerText = dbf.userCreate;
            xml_dateEdit = xmlDoc.CreateElement("dateEdit");
            xml_dateEdit.InnerText = dbf.dateEdit;
            xml_userEdit = xmlDoc.CreateElement("userEdit");
            xml_userEdit.InnerText = dbf.userEdit;
            xml_status = xmlDoc.CreateElement("status");
            xml_status.InnerText = dbf.status;
            xml_statusText = xmlDoc.CreateElement("statusText");
            xml_statusText.InnerText = dbf.statusText;
            xml_isImport = xmlDoc.CreateElement("isImport");
            xml_isImport.InnerText = dbf.isImport;
            xml_isSuaToKhai = xmlDoc.CreateElement("isSuaToKhai");
            xml_isSuaToKhai.InnerText = "0";

            // The append order below, not the order of creation above, fixes the child layout of
            // each entry. For example, filePath is created early but placed after xmlPath.
            XmlNodeCreate.AppendChild(xml_id);
            XmlNodeCreate.AppendChild(xml_idParent);
            XmlNodeCreate.AppendChild(xml_version);
            XmlNodeCreate.AppendChild(xml_ref);
            XmlNodeCreate.AppendChild(xml_sendType);
            XmlNodeCreate.AppendChild(xml_sendFunction);
            XmlNodeCreate.AppendChild(xml_toCode);
            XmlNodeCreate.AppendChild(xml_toName);
            XmlNodeCreate.AppendChild(xml_addition);
            XmlNodeCreate.AppendChild(xml_addTime);
            XmlNodeCreate.AppendChild(xml_addDate);
            XmlNodeCreate.AppendChild(xml_type);
            XmlNodeCreate.AppendChild(xml_typeParent);
            XmlNodeCreate.AppendChild(xml_name);
            XmlNodeCreate.AppendChild(xml_period);
            XmlNodeCreate.AppendChild(xml_year);
            XmlNodeCreate.AppendChild(xml_LanKeKhai);
            XmlNodeCreate.AppendChild(xml_listItem);
            XmlNodeCreate.AppendChild(xml_listSheetIndex);
            XmlNodeCreate.AppendChild(xml_xmlName);
            XmlNodeCreate.AppendChild(xml_typeIn);
            XmlNodeCreate.AppendChild(xml_listTypeIn);
            XmlNodeCreate.AppendChild(xml_listItemHTM);
            XmlNodeCreate.AppendChild(xml_pathHTM);
            XmlNodeCreate.AppendChild(xml_pathXSD);
            XmlNodeCreate.AppendChild(xml_xmlPath);
            XmlNodeCreate.AppendChild(xml_filePath);
            XmlNodeCreate.AppendChild(xml_fileType);
            XmlNodeCreate.AppendChild(xml_pdfName);
            XmlNodeCreate.AppendChild(xml_pdfPath);
            XmlNodeCreate.AppendChild(xml_isSign);
            XmlNodeCreate.AppendChild(xml_dateSign);
            XmlNodeCreate.AppendChild(xml_dateCreate);
            XmlNodeCreate.AppendChild(xml_userCreate);
            XmlNodeCreate.AppendChild(xml_dateEdit);
            XmlNodeCreate.AppendChild(xml_userEdit);
            XmlNodeCreate.AppendChild(xml_status);
            XmlNodeCreate.AppendChild(xml_statusText);
            XmlNodeCreate.AppendChild(xml_isImport);
            XmlNodeCreate.AppendChild(xml_isSuaToKhai);
            xmlDoc = null;
            return XmlNodeCreate;
        }
        /// <summary>
        /// Adds an entry under the Years group for sYear, creating that group on first use, raises
        /// totalFile by one and saves the index to sPathDatabase. It relies on the caller having
        /// loaded oXmlDatabase from that same path.
        /// </summary>
        private void AddNodeFileToDatabase(System.Xml.XmlNode oNode, string sYear)
        {
            string strCount = "";
            System.Xml.XmlNode nodeYear = null;
            System.Xml.XmlNode nodeOfYear = null;
            System.Xml.XmlNode nodeSummary = null;

            // Computed from the same loaded document the caller used for dbFile.id, so the stored
            // total equals the id just given out. A missing or non-numeric total throws back to
            // the caller.
            strCount = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();

            // kiem tra su ton tai cua node Year
            nodeYear = oXmlDatabase.SelectSingleNode("Envelope/Database/Years[@value ='" + sYear + "']");
            if (nodeYear == null)
            {
                // First entry of a year: a new Years element with that value is appended to
                // Database.
                nodeYear = oXmlDatabase.CreateNode(System.Xml.XmlNodeType.Element, "Years", null);
                System.Xml.XmlAttribute year = oXmlDatabase.CreateAttribute("value");
                year.Value = sYear;
                nodeYear.Attributes.Append(year);

                System.Xml.XmlNode nodeDatabase = null;
                nodeDatabase = oXmlDatabase.SelectSingleNode("/Envelope/Database");
                nodeDatabase.AppendChild(nodeYear);
            }

            // The entry is copied through InnerXml into an element owned by oXmlDatabase, because
            // appending a node that belongs to another document throws.
            nodeOfYear = oXmlDatabase.CreateElement("File");
            nodeOfYear.InnerXml = oNode.InnerXml;
            nodeYear.AppendChild(nodeOfYear);

            // The total only grows and is written after the entry is added. The next create call
            // reads it as the base for its id.
            nodeSummary = oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile");
            nodeSummary.InnerText = strCount;

            // Writes the whole index back to disk. If this throws, the caller's catch runs and the
            // in-memory change is not persisted.
            oXmlDatabase.Save(sPathDatabase);
        }
        //------------------------------------------------------------------------------------------
        private string createNodeCell(string cellID, string value, string total)
        {
            // createNodeCell("E_5", "A&B", "0") returns <Cell CellID='E_5' Value='A&amp;B'
            // Total='0' notRound='0' /> followed by a space.
            StringBuilder sb = new StringBuilder();
            // Only the value is escaped. Escape also turns an apostrophe into &apos;, which keeps
            // the single-quoted attribute intact. cellID and total go in unescaped, so they must
            // not contain quotes or '<'.
            sb.Append("<Cell CellID='" + cellID + "' Value='" + System.Security.SecurityElement.Escape(value) + "' Total='" + total + "' notRound='0' /> ");
            return sb.ToString();
        }
        /// <summary>
        /// Fills every Key_ field from the header file through ImportPDF and points sPathDatabase at
        /// the taxpayer's index. The callers create the index if it is missing and load it.
        /// </summary>
        private void getThongTinDN(string sHeaderPath)
        {
            // A new reader is created on every call, so nothing from an earlier read carries over.
            ImportPDF.clsImportPDF clsImport = new ImportPDF.clsImportPDF();
            // The tax code is handed to the reader before the header is read.
            clsImport.Key_MADN = Key_MADN;
            sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";

            // Any exception from reading the header propagates to the calling create method's
            // catch, before any form is built.
            clsImport.readImformationCompany(sHeaderPath);
            // Every Key_ field is copied in turn, so each one reflects this read only.
            Key_TenDN = clsImport.Key_TenDN;
            Key_DiaChi = clsImport.Key_DiaChi;
            Key_QuanHuyen = clsImport.Key_QuanHuyen;
            Key_TinhThanh = clsImport.Key_TinhThanh;
            Key_DienThoai = clsImport.Key_DienThoai;
            Key_SoTK = clsImport.Key_SoTK;
            Key_Fax = clsImport.Key_Fax;
            Key_Email = clsImport.Key_Email;
            Key_Nghanh = clsImport.Key_Nghanh;
            Key_TKNH = clsImport.Key_TKNH;
            Key_NamTC = clsImport.Key_NamTC;
            Key_NguoiKy = clsImport.Key_NguoiKy;
            Key_MaCuc = clsImport.Key_MaCuc;
            Key_TenCuc = clsImport.Key_TenCuc;
            Key_MaChiCuc = clsImport.Key_MaChiCuc;
            Key_TenChiCuc = clsImport.Key_TenChiCuc;
            Key_TenDVChuQuan = clsImport.Key_TenDVChuQuan;
            Key_MaDVChuQuan = clsImport.Key_MaDVChuQuan;
            Key_NguoiLienHe = clsImport.Key_NguoiLienHe;
            Key_DienThoaiLienHe = clsImport.Key_DienThoaiLienHe;
            Key_EmailLienHe = clsImport.Key_EmailLienHe;
            Key_IsDaiLy = clsImport.Key_IsDaiLy;
            Key_MADaiLy = clsImport.Key_MADaiLy;
            Key_TenDaiLy = clsImport.Key_TenDaiLy;
            Key_DiaChiDaiLy = clsImport.Key_DiaChiDaiLy;
            Key_QuanHuyenDaiLy = clsImport.Key_QuanHuyenDaiLy;
            Key_TinhThanhDaiLy = clsImport.Key_TinhThanhDaiLy;
            Key_DienThoaiDaiLy = clsImport.Key_DienThoaiDaiLy;
            Key_EmailDaiLy = clsImport.Key_EmailDaiLy;
            Key_HopDongDaLy = clsImport.Key_HopDongDaLy;
            Key_NgayHDDaiLy = clsImport.Key_NgayHDDaiLy;
            Key_FaxDaLy = clsImport.Key_FaxDaLy;
            Key_TenNVDaLy = clsImport.Key_TenNVDaLy;
            Key_SoChungChiNV = clsImport.Key_SoChungChiNV;
        }
        #endregion
    }
}
