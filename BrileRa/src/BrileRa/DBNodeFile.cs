/*
 * Holds one record as a flat set of mutable properties, each a plain get/set wrapper over its own
 * private backing field, with no validation, conversion or change notification. Every value,
 * including addDate, addTime, dateSign, isSign and year, is stored as a string exactly as
 * assigned, except lanKeKhai, which is an int. Nothing links the properties to each other, so they
 * can be set in any order and no rule across fields is enforced. Callers that fill or read an
 * instance must do any parsing or consistency checks themselves.
 */
namespace BrileRa
{
    /// <summary>
    /// No constructor or initializer is declared, so a new instance has every string property null
    /// and lanKeKhai 0 until a caller assigns them.
    /// </summary>
    public class DBNodeFile
    {
        string _id;

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        string _idParent;

        /// <summary>
        /// idParent is an independent string; nothing here checks it against id, so it may be null,
        /// empty or even equal to id.
        /// </summary>
        public string idParent
        {
            get { return _idParent; }
            set { _idParent = value; }
        }

        string _ref;

        public string Ref
        {
            get { return _ref; }
            set { _ref = value; }
        }

        string _sendType;

        public string sendType
        {
            get { return _sendType; }
            set { _sendType = value; }
        }

        string _sendFunction;

        public string sendFunction
        {
            get { return _sendFunction; }
            set { _sendFunction = value; }
        }

        string _toCode;

        public string toCode
        {
            get { return _toCode; }
            set { _toCode = value; }
        }

        string _toName;

        public string toName
        {
            get { return _toName; }
            set { _toName = value; }
        }

        string _addition;

        public string addition
        {
            get { return _addition; }
            set { _addition = value; }
        }

        string _addTime;

        /// <summary>
        /// addTime and addDate live in separate strings that are never combined or parsed here, so
        /// a reader needing a full timestamp must join and convert them itself.
        /// </summary>
        public string addTime
        {
            get { return _addTime; }
            set { _addTime = value; }
        }


        string _addDate;

        public string addDate
        {
            get { return _addDate; }
            set { _addDate = value; }
        }

        string _type;

        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        string _name;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        string _year;

        /// <summary>
        /// year is held as text with no range or format check, so a caller doing arithmetic on it
        /// must parse it first and handle a null or non-numeric value.
        /// </summary>
        public string year
        {
            get { return _year; }
            set { _year = value; }
        }

        string _period;

        public string period
        {
            get { return _period; }
            set { _period = value; }
        }

        string _listItem;

        public string listItem
        {
            get { return _listItem; }
            set { _listItem = value; }
        }

        string _xmlName;

        public string xmlName
        {
            get { return _xmlName; }
            set { _xmlName = value; }
        }



        /// <summary>
        /// The path properties here and below only store text; nothing checks that a path exists or
        /// that it agrees with xmlName or pdfName.
        /// </summary>
        string _xmlPath;

        public string xmlPath
        {
            get { return _xmlPath; }
            set { _xmlPath = value; }
        }

        string _typeIn;

        public string typeIn
        {
            get { return _typeIn; }
            set { _typeIn = value; }
        }

        string _listTypeIn;

        public string listTypeIn
        {
            get { return _listTypeIn; }
            set { _listTypeIn = value; }
        }

        string _listItemHTM;

        public string listItemHTM
        {
            get { return _listItemHTM; }
            set { _listItemHTM = value; }
        }

        string _pathHTM;

        public string pathHTM
        {
            get { return _pathHTM; }
            set { _pathHTM = value; }
        }

        string _pathXSD;

        public string pathXSD
        {
            get { return _pathXSD; }
            set { _pathXSD = value; }
        }

        string _filePath;

        public string filePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        string _fileType;

        public string fileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        string _pdfName;

        public string pdfName
        {
            get { return _pdfName; }
            set { _pdfName = value; }
        }

        string _pdfPath;

        public string pdfPath
        {
            get { return _pdfPath; }
            set { _pdfPath = value; }
        }

        string _isSign;

        /// <summary>
        /// isSign is a string rather than a bool, so any text is accepted and tests on it depend on
        /// whatever representation callers agree to store.
        /// </summary>
        public string isSign
        {
            get { return _isSign; }
            set { _isSign = value; }
        }

        string _dateSign;

        public string dateSign
        {
            get { return _dateSign; }
            set { _dateSign = value; }
        }

        string _dateCreate;

        public string dateCreate
        {
            get { return _dateCreate; }
            set { _dateCreate = value; }
        }

        string _ngayKeKhai;

        public string ngayKeKhai
        {
            get { return _ngayKeKhai; }
            set { _ngayKeKhai = value; }
        }

        string _userCreate;

        public string userCreate
        {
            get { return _userCreate; }
            set { _userCreate = value; }
        }

        string _dateEdit;

        public string dateEdit
        {
            get { return _dateEdit; }
            set { _dateEdit = value; }
        }

        string _userEdit;

        public string userEdit
        {
            get { return _userEdit; }
            set { _userEdit = value; }
        }

        string _status;

        /// <summary>
        /// status and statusText are separate values; setting one never updates the other, so
        /// callers must keep them consistent.
        /// </summary>
        public string status
        {
            get { return _status; }
            set { _status = value; }
        }

        string _statusText;

        public string statusText
        {
            get { return _statusText; }
            set { _statusText = value; }
        }

        string _isImport;

        /// <summary>
        /// Like isSign, isImport accepts any string, and a null value is distinct from every stored
        /// text.
        /// </summary>
        public string isImport
        {
            get { return _isImport; }
            set { _isImport = value; }
        }

        int _lanKeKhai;

        /// <summary>
        /// lanKeKhai is the only non-string property; it cannot be null and defaults to 0, so a
        /// stored 0 cannot be told apart from a value that was never set.
        /// </summary>
        public int lanKeKhai
        {
            get { return _lanKeKhai; }
            set { _lanKeKhai = value; }
        }

        string _version;

        /// <summary>
        /// version is kept as free text and is never compared or parsed in this class.
        /// </summary>
        public string version
        {
            get { return _version; }
            set { _version = value; }
        }

    }
}
