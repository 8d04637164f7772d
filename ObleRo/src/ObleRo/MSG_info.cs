/*
 * Holds the values of one MSG_LOG record and fills them from an XML envelope. ParseData reads the
 * Header, the Body/Content block and the optional Signature block into the current instance and
 * returns that same instance. GetAttachFileFromMsg turns the Declaration/AttachDocuments section
 * of a body into nested SortedLists whose keys carry an "index:" prefix, and
 * SetContentForAttachFile takes keys in that same form, strips the prefix and writes new content
 * back into the matching file node. Dispose only blanks the large text fields, and the constructor
 * starts the three date fields at SqlDateTime.MinValue instead of DateTime.MinValue.
 */
using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Xml;
using System.Windows.Forms;

namespace ObleRo
{
    /// <summary>
    /// Object lưu trữ thông tin bản ghi trong bảng MSG_LOG
    /// </summary>
    public class MSG_Info : IDisposable
    {
        private int _mSG_TRA_VE_ID;

        /// <summary>
        /// Khoá chính
        /// </summary>
        public int MSG_TRA_VE_ID
        {
            set { this._mSG_TRA_VE_ID = value; }
            get { return this._mSG_TRA_VE_ID; }
        }

        private int _mSG_NHAN_ID;

        /// <summary>
        /// Tham chiếu đến tin nhận
        /// </summary>
        public int MSG_NHAN_ID
        {
            set { this._mSG_NHAN_ID = value; }
            get { return this._mSG_NHAN_ID; }
        }

        private int _mSG_GUI_ID;

        /// <summary>
        /// Tham chiếu đến bản ghi tin gửi
        /// </summary>
        public int MSG_GUI_ID
        {
            set { this._mSG_GUI_ID = value; }
            get { return this._mSG_GUI_ID; }
        }

        private string _mSG_TYPE;

        /// <summary>
        /// Loại tin Type
        /// </summary>
        public string MSG_TYPE
        {
            set { this._mSG_TYPE = value; }
            get { return this._mSG_TYPE; }
        }

        private string _mSG_FUNCTION;

        /// <summary>
        /// Loại tin Function
        /// </summary>
        public string MSG_FUNCTION
        {
            set { this._mSG_FUNCTION = value; }
            get { return this._mSG_FUNCTION; }
        }

        private string _fROM_MSG;

        /// <summary>
        /// Người gửi
        /// </summary>
        public string FROM_MSG
        {
            set { this._fROM_MSG = value; }
            get { return this._fROM_MSG; }
        }

        private string _tO_MSG;

        /// <summary>
        /// Người nhận
        /// </summary>
        public string TO_MSG
        {
            set { this._tO_MSG = value; }
            get { return this._tO_MSG; }
        }

        private string _mSGID;

        /// <summary>
        /// Số thứ tự gửi
        /// </summary>
        public string MSGID
        {
            set { this._mSGID = value; }
            get { return this._mSGID; }
        }

        private string _rEF;

        /// <summary>
        /// Số tham chiếu gửi
        /// </summary>
        public string REF
        {
            set { this._rEF = value; }
            get { return this._rEF; }
        }

        /// <summary>
        /// ParseData sets this to the inner XML of Envelope/Body/Content, the same fragment that
        /// GetAttachFileFromMsg and SetContentForAttachFile parse with Declaration as root.
        /// </summary>
        private string _mSG_BODY;

        /// <summary>
        /// Nội dung
        /// </summary>
        public string MSG_BODY
        {
            set { this._mSG_BODY = value; }
            get { return this._mSG_BODY; }
        }

        private string _tO_REF;

        /// <summary>
        /// Số tham chiếu
        /// </summary>
        public string TO_REF
        {
            set { this._tO_REF = value; }
            get { return this._tO_REF; }
        }

        private int _tRANG_THAI;

        /// <summary>
        /// Trạng thái
        /// </summary>
        public int TRANG_THAI
        {
            set { this._tRANG_THAI = value; }
            get { return this._tRANG_THAI; }
        }

        /// <summary>
        /// ParseData sets this from SendApplication/createMessageIssue. If that element is absent
        /// the value stays as it was, which is SqlDateTime.MinValue on a fresh object. If the text
        /// does not parse, it becomes the current time.
        /// </summary>
        private DateTime _nGAY_KB;

        /// <summary>
        /// Ngày trên khai báo
        /// </summary>
        public DateTime NGAY_KB
        {
            set { this._nGAY_KB = value; }
            get { return this._nGAY_KB; }
        }

        private int _sO_LAN_LOI;

        /// <summary>
        /// Số lần lỗi
        /// </summary>
        public int SO_LAN_LOI
        {
            set { this._sO_LAN_LOI = value; }
            get { return this._sO_LAN_LOI; }
        }

        private string _dUNG_LUONG;

        /// <summary>
        /// Dung lượng gói
        /// </summary>
        public string DUNG_LUONG
        {
            set { this._dUNG_LUONG = value; }
            get { return this._dUNG_LUONG; }
        }

        private string _aPP_SEND;

        /// <summary>
        /// Tên ứng dụng gửi
        /// </summary>
        public string APP_SEND
        {
            set { this._aPP_SEND = value; }
            get { return this._aPP_SEND; }
        }

        /// <summary>
        /// ParseData stores the whole loaded document here, envelope and signature included, as
        /// XmlDocument.InnerXml serialises it.
        /// </summary>
        private string _mSG_GOC;

        /// <summary>
        /// Gói tin gốc
        /// </summary>
        public string MSG_GOC
        {
            set { this._mSG_GOC = value; }
            get { return this._mSG_GOC; }
        }

        private string _fILE_CERT;

        /// <summary>
        /// fileCert - chứng thư số
        /// </summary>
        public string FILE_CERT
        {
            set { this._fILE_CERT = value; }
            get { return this._fILE_CERT; }
        }

        private string _tEXT_SIGN;

        /// <summary>
        /// data - Nội dung chữ ký
        /// </summary>
        public string TEXT_SIGN
        {
            set { this._tEXT_SIGN = value; }
            get { return this._tEXT_SIGN; }
        }

        /// <summary>
        /// ParseData sets 1 when Envelope/Signature/data exists and 0 otherwise.
        /// </summary>
        private int _iS_SIGN;

        /// <summary>
        /// 1: đã ký,0: chưa ký
        /// </summary>
        public int IS_SIGN
        {
            set { this._iS_SIGN = value; }
            get { return this._iS_SIGN; }
        }

        private int _iSVALID_SIGN;

        /// <summary>
        /// 1: toàn vẹn,0: không toàn vẹn
        /// </summary>
        public int ISVALID_SIGN
        {
            set { this._iSVALID_SIGN = value; }
            get { return this._iSVALID_SIGN; }
        }

        private int _iSEFFECT_SIGN;

        /// <summary>
        /// 1: có hiệu lực,0: không có hiệu lực
        /// </summary>
        public int ISEFFECT_SIGN
        {
            set { this._iSEFFECT_SIGN = value; }
            get { return this._iSEFFECT_SIGN; }
        }

        private int _iSTRUST_SIGN;

        /// <summary>
        /// 1: Tin tưởng,0: không tin tưởng
        /// </summary>
        public int ISTRUST_SIGN
        {
            set { this._iSTRUST_SIGN = value; }
            get { return this._iSTRUST_SIGN; }
        }

        /// <summary>
        /// Overwritten with the current local time on every successful ParseData call.
        /// </summary>
        private DateTime _nGAY_XL;

        /// <summary>
        /// Ngày xử lý
        /// </summary>
        public DateTime NGAY_XL
        {
            set { this._nGAY_XL = value; }
            get { return this._nGAY_XL; }
        }

        private DateTime _nGAY_DONG_GOI;

        /// <summary>
        /// Ngày đóng gói
        /// </summary>
        public DateTime NGAY_DONG_GOI
        {
            set { this._nGAY_DONG_GOI = value; }
            get { return this._nGAY_DONG_GOI; }
        }

        private string _gOI_MSG_GUI_REF;

        /// <summary>
        /// Kiểu là REF_MSG_GUI_INFO:xxx:yyyy. Đây là tin gói, và ta cần dùng chức năng Confirm để nhận các tin về dạng này. Tin trả về nếu điện gói thì nó chỉ có MsgID và Ref.
        /// </summary>
        public string GOI_MSG_GUI_REF
        {
            set { this._gOI_MSG_GUI_REF = value; }
            get { return this._gOI_MSG_GUI_REF; }
        }

        private string _gOI_MSG_NHAN_REF;

        /// <summary>
        /// Kiểu là REF_MSG_GUI_INFO:xxx:yyyy
        /// </summary>
        public string GOI_MSG_NHAN_REF
        {
            set { this._gOI_MSG_NHAN_REF = value; }
            get { return this._gOI_MSG_NHAN_REF; }
        }

        private int _gOI_MSG_GUI_ID;

        /// <summary>
        /// ID tch gói gửi
        /// </summary>
        public int GOI_MSG_GUI_ID
        {
            set { this._gOI_MSG_GUI_ID = value; }
            get { return this._gOI_MSG_GUI_ID; }
        }

        private int _gOI_MSG_NHAN_ID;

        /// <summary>
        /// ID của tin gói nhận
        /// </summary>
        public int GOI_MSG_NHAN_ID
        {
            set { this._gOI_MSG_NHAN_ID = value; }
            get { return this._gOI_MSG_NHAN_ID; }
        }

        /// <summary>
        /// Filled from Declaration/AdditionalInformation/name. If that element is missing, the
        /// exception is swallowed and year, period and the error and result fields below are left
        /// unset as well.
        /// </summary>
        private string _mSG_NAME;

        public string MSG_NAME
        {
            get => _mSG_NAME;
            set => _mSG_NAME = value;
        }

        /// <summary>
        /// Stays at its previous value, 0 on a new object, when the year element is absent or
        /// empty. Non-numeric text makes int.Parse throw, and the same swallowed exception also
        /// skips the fields after it.
        /// </summary>
        private int _mSG_YEAR;

        public int MSG_YEAR
        {
            get => _mSG_YEAR;
            set => _mSG_YEAR = value;
        }

        private string _mSG_PERIOD;

        public string MSG_PERIOD
        {
            get => _mSG_PERIOD;
            set => _mSG_PERIOD = value;
        }

        private string _mSG_ERRORCODE;

        public string MSG_ERRORCODE
        {
            get => _mSG_ERRORCODE;
            set => _mSG_ERRORCODE = value;
        }

        private string _mSG_RESULTCODE;

        public string MSG_RESULTCODE
        {
            get => _mSG_RESULTCODE;
            set => _mSG_RESULTCODE = value;
        }

        private string _mSG_RESULTTEXT;

        public string MSG_RESULTTEXT
        {
            get => _mSG_RESULTTEXT;
            set => _mSG_RESULTTEXT = value;
        }

        private string _mSG_ERRORTEXT;

        public string MSG_ERRORTEXT
        {
            get => _mSG_ERRORTEXT;
            set => _mSG_ERRORTEXT = value;
        }

        /// <summary>
        /// Parse msg từ xml ra info
        /// </summary>
        /// <param name="msgXML"></param>
        /// <returns></returns>
        public MSG_Info ParseData(string msgXML)
        {
            // Any failure, including a missing required element, reaches the caller as a plain
            // Exception carrying only the original message, not the original exception type.
            try
            {
                XmlDocument oDoc;
                XmlNode conNode;
                // The parse writes into this instance and returns it. Calling it twice on one
                // object overwrites earlier values, and optional fields absent from the new XML
                // keep their old values.
                var r = this;
                XmlNode headNode = null;
                oDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the string is
                // loaded.
                oDoc.XmlResolver = null;
                oDoc.LoadXml(msgXML);
                // The paths are relative to the document node and have no namespace manager, so
                // they only match a root Envelope element whose elements carry no namespace.
                headNode = oDoc.SelectSingleNode("Envelope/" + "Header");
                conNode = oDoc.SelectSingleNode("Envelope/" + "Body/" + "Content");
                // Header and Content are required. If either is missing, this line or the next
                // throws a NullReferenceException, and so does each Header lookup below whose
                // element is absent.
                r.MSG_BODY = conNode.InnerXml;
                r.MSGID = headNode.SelectSingleNode("Reference/" + "messageId").InnerText;
                r.FROM_MSG = headNode.SelectSingleNode("From/" + "identity").InnerText;
                r.TO_MSG = headNode.SelectSingleNode("To/" + "identity").InnerText;
                r.MSG_TYPE = headNode.SelectSingleNode("Subject/" + "type").InnerText;
                r.MSG_FUNCTION = headNode.SelectSingleNode("Subject/" + "function").InnerText;
                r.REF = headNode.SelectSingleNode("Subject/" + "reference").InnerText;
                r.APP_SEND = headNode.SelectSingleNode("SendApplication/" + "name").InnerText;
                try
                {
                    // DateTime.Parse uses the current culture, so the same text can parse
                    // differently, or fail, on machines with other regional settings.
                    if (headNode.SelectSingleNode("SendApplication/" + "createMessageIssue") !=
                        null)
                        r.NGAY_KB = DateTime.Parse(
                            headNode.SelectSingleNode("SendApplication/" + "createMessageIssue").InnerText);
                }
                catch
                {
                    r.NGAY_KB = DateTime.Now;
                }
                r.NGAY_XL = DateTime.Now;
                try
                {
                    r.MSG_NAME = conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "name").InnerText;
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "year") != null)
                        if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "year")
                                .InnerText != "")
                            r.MSG_YEAR = int.Parse(
                                conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "year")
                                    .InnerText);
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "period") != null)
                        r.MSG_PERIOD =
                            conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "period").InnerText;
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "errorCode") != null)
                        r.MSG_ERRORCODE =
                            conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "errorCode")
                                .InnerText;
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "errorText") != null)
                        r.MSG_ERRORTEXT =
                            conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "errorText")
                                .InnerText;
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "resultCode") != null)
                        r.MSG_RESULTCODE =
                            conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "resultCode")
                                .InnerText;
                    if (conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "resultText") != null)
                        r.MSG_RESULTTEXT =
                            conNode.SelectSingleNode("Declaration/" + "AdditionalInformation/" + "resultText")
                                .InnerText;
                }
                catch
                {
                }
                // Only the data element decides whether the message counts as signed. When it
                // exists, fileCert must exist too, or the lookup throws and the whole parse fails.
                if (oDoc.SelectSingleNode("Envelope/" + "Signature/"+"data") == null )
                {
                    r.TEXT_SIGN = "";
                    r.FILE_CERT = "";
                    r.IS_SIGN = 0;
                }
                else
                { 
                r.TEXT_SIGN = oDoc.SelectSingleNode("Envelope/" + "Signature/" + "data").InnerText;
                r.FILE_CERT = oDoc.SelectSingleNode("Envelope/" + "Signature/" + "fileCert").InnerText;
                r.IS_SIGN = 1;
                }
                r.MSG_GOC = oDoc.InnerXml;
                return r;
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        /// <summary>
        /// Dat Content cho cac AttachFile
        /// </summary>
        /// <param name="bodyXml"></param>
        /// <param name="sequence"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        private void SetContentForAttachFile(ref string bodyXml, string sequence, string fileName, string content)
        {
            try
            {
                //sequence=index:Value
                sequence = sequence.Substring(sequence.IndexOf(":") + 1);
                // Drops everything up to the first colon: "2:report.xml" becomes "report.xml".
                // With no colon, IndexOf gives -1, so Substring(0) keeps the whole string. The
                // sequence above is handled the same way.
                fileName = fileName.Substring(fileName.IndexOf(":") + 1);
                var oDoc = new XmlDocument();
                oDoc.XmlResolver = null;
                oDoc.LoadXml(bodyXml);
                var root = oDoc.DocumentElement;
                // The leading slash makes the path absolute, so the body must have Declaration as
                // its root. The first AttachDocumentItem whose sequence equals the value and,
                // inside it, the first AttachedFile with that fileName are chosen.
                var node = root.SelectSingleNode("/Declaration/AttachDocuments/AttachDocumentItem[sequence = " +
                                                 XPathLiteral(sequence) + "]/AttachedFiles/AttachedFile[fileName = " +
                                                 XPathLiteral(fileName) + "]/content");
                // When nothing matches, no error is raised and bodyXml is still replaced by the
                // re-serialised, unchanged document.
                if (node != null)
                {
                    node.InnerText = content;
                }
                // bodyXml is passed by ref, so the caller's string is replaced here with the
                // edited document.
                bodyXml = oDoc.InnerXml;
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        /// <summary>
        /// Tạo chuỗi literal XPath an toàn cho giá trị
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // XPath 1.0 literals have no escape character, so a value is wrapped in whichever
            // quote it does not contain. For O'Neil this returns "O'Neil" in double quotes.
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            // Used only when both quote kinds occur: a'b"c becomes concat('a',"'",'b"c'), which
            // splits the value at each apostrophe and inserts the apostrophe as its own
            // double-quoted piece.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Lấy SortedList các AttachFile trong gói tin.
        /// Key ở đây là index:sequence; Value ở đây là SortedList với Key là index:fileName, Value là content
        /// </summary>
        /// <param name="bodyXml"></param>
        /// <returns></returns>
        public SortedList GetAttachFileFromMsg(string bodyXml)
        {
            // Stays empty when the body has no Declaration/AttachDocuments element.
            var lstReturn = new SortedList();

            try
            {
                var oDoc = new XmlDocument();
                oDoc.XmlResolver = null;
                oDoc.LoadXml(bodyXml);
                var nodes = oDoc.SelectSingleNode("Declaration/" + "AttachDocuments");
                if (nodes != null)
                {
                    for (var i = 0; i < nodes.ChildNodes.Count; i++)
                    {
                        // Every child must have a sequence element. A child without one throws and
                        // fails the whole call. Children whose sequence is empty are skipped, but
                        // i still counts them, so the index prefixes can have gaps.
                        var ADoc = nodes.ChildNodes[i];
                        //là  node AttachDocumentItem
                        if (ADoc.SelectSingleNode("sequence").InnerText.Length > 0)
                        {
                            var nodeFiles = ADoc.SelectSingleNode("AttachedFiles");
                            var lstFiles = new SortedList();
                            for (var idx = 0; idx < nodeFiles.ChildNodes.Count; idx++)
                            {
                                //Là node AttachFile
                                var oFileNode = nodeFiles.ChildNodes[idx];
                                // The idx prefix keeps keys unique when two files share a name,
                                // because SortedList.Add throws on a duplicate key. Keys sort as
                                // strings, so "10:b.pdf" comes before "2:a.pdf".
                                lstFiles.Add(
                                    idx.ToString() + ":" + oFileNode.SelectSingleNode("fileName").InnerText,
                                    oFileNode.SelectSingleNode("content").InnerText);
                            }
                            // The value for each "i:sequence" key is the inner list of
                            // "idx:fileName" keys mapped to the content text, as built in the loop
                            // above.
                            lstReturn.Add(
                                i + ":" + ADoc.SelectSingleNode("sequence").InnerText,
                                lstFiles);
                        }
                    }
                }
                return lstReturn;
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        /// <summary>
        /// Ham giai phong bo nho sau khi thuc hien khai bao xong
        /// </summary>
        public void Dispose()
        {
            // Only these four potentially large strings are cleared, and to empty rather than
            // null. Every other field keeps its value and the object remains usable.
            this.MSG_BODY = "";
            this.MSG_GOC = "";
            this.FILE_CERT = "";
            this.TEXT_SIGN = "";
        }

        public MSG_Info()
        {
            // SqlDateTime.MinValue is the smallest value SQL Server's datetime type can hold,
            // whereas DateTime.MinValue lies outside that range.
            this._nGAY_KB = SqlDateTime.MinValue.Value;
            this._nGAY_XL = SqlDateTime.MinValue.Value;
            this._nGAY_DONG_GOI = SqlDateTime.MinValue.Value;
        }

    }
}
