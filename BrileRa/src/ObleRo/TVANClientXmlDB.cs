/*
 * Holds one row of declaration-file data and one row of a processing result as settable
 * properties. A few of these properties keep a raw code in a backing field and turn it into
 * display text when read. Codes go through lookup tables (TrangThaiToKhai, LoaiFunction,
 * LoaiToKhai), or through fixed labels for the signing flag. A code that is not found comes back
 * unchanged. Setters store what they get while getters translate, so copying a read value back
 * into a setter stores the label instead of the code.
 */
using System;
using System.Windows.Forms;

namespace ObleRo
{
    /// <summary>
    /// Summary description for TVANClientXmlDB_File.
    /// </summary>
    public class TVANClientXmlDB_File
    {
        /// <summary>
        /// These public fields hold the raw codes behind isSign and status, so callers can read the
        /// untranslated code here while the properties return labels.
        /// </summary>
        public string _isSign;
        public string _status;

        public bool Check { get; set; }
        public string lanKeKhai { get; set; }
        public string ghiChu { get; set; }
        public string version { get; set; }
        public int STT { get; set; }
        public string id { get; set; }
        public string idParent { get; set; }
        public string type { get; set; }
        public string sendType { get; set; }
        public string fileType { get; set; }
        public string name { get; set; }
        public string loaiToKhai { get; set; }
        public string REF { get; set; }
        public string year { get; set; }
        public string period { get; set; }
        public string xmlName { get; set; }
        public string xmlPath { get; set; }
        public string pdfName { get; set; }
        public string filePath { get; set; }
        public string isSign
        {
            get
            {
                // Only the exact strings "0" and "1" get a fixed label; null, empty or any other
                // value, including a label already stored, is returned as it is.
                if (_isSign == "0")
                {
                    return "Chưa ký";
                }
                else if (_isSign == "1")
                {
                    return "Đã ký";
                }    
                else 
                return _isSign;
            }
            set
            {
                _isSign = value;
            }
        }
        public string dateSign { get; set; }
        public string dateCreate { get; set; }
        public string userCreate { get; set; }
        public string dateEdit { get; set; }
        public string userEdit { get; set; }
        public string ngayKeKhai { get; set; }
        public string status
        {
            get
            {
                // The null check keeps a null code out of the table lookup. A code missing from
                // the table falls through and is shown as the raw string.
                if (_status != null && TrangThaiToKhai.HashTable.Contains(_status))
                    return TrangThaiToKhai.HashTable[_status].ToString();
                else
                    return _status;
            }
            set
            {
                _status = value;
            }
        }
        public string sendFunction { get; set; }
        public string toCode { get; set; }
        public string toName { get; set; }
        public int soPhanHoi { get; set; }

        public string statusText { get; set; }
        public string isImport { get; set; }
    }

    /// <summary>
    /// Result row whose type, sendFunction and status translate stored codes through lookup tables,
    /// in the same way as the file row, and whose ResultText gives way to error text.
    /// </summary>
    public class TVANClientXmlDB_KetQua
    {
        public int STT { get; set; }
        public string Root { get; set; }
        public string path { get; set; }
        public string ngaynhan { get; set; }
        private string _ResultText;
        public string ResultText
        {
            get
            {
                // Any non-empty error text hides the stored result text.
                if (!string.IsNullOrEmpty(ErrorText))
                    return ErrorText;
                else
                    return _ResultText;
            }
            set
            {
                // The value is kept even while ErrorText is set, so setting ErrorText back to null
                // or empty makes this stored text visible again.
                _ResultText = value;
            }
        }
        public string ResultCode { get; set; }

        public string ErrorText { get; set; }
        public string ErrorCode { get; set; }
        private string _sendFunction;
        public string sendFunction
        {
            get
            {
                if (_sendFunction != null && LoaiFunction.HashTable.Contains(_sendFunction))
                    return LoaiFunction.HashTable[_sendFunction].ToString();
                else
                    return _sendFunction;
            }
            set
            {
                _sendFunction = value;
            }
        }
        private string _type;
        public string type
        {
            get
            {
                // Here type is translated through LoaiToKhai, while the file row's type is a plain
                // property, so the same stored code can read differently from the two classes.
                if (_type != null && LoaiToKhai.HashTable.Contains(_type))
                    return LoaiToKhai.HashTable[_type].ToString();
                else
                    return _type;
            }
            set
            {
                _type = value;
            }
        }
        public string name { get; set; }
        public string REF { get; set; }
        public string loaiToKhai { get; set; }
        public string year { get; set; }
        public string period { get; set; }
        public string ngayKeKhai { get; set; }
        private string _status;
        public string status
        {
            get
            {
                // Same rule as the file row's status: a null or unknown code is returned raw, and
                // a known one reads as its table value.
                if (_status != null && TrangThaiToKhai.HashTable.Contains(_status))
                    return TrangThaiToKhai.HashTable[_status].ToString();
                else
                    return _status;
            }
            set
            {
                _status = value;
            }
        }
        public string toName { get; set; }
    }
}
