/*
 * Holds the layout of one declaration form made of several tables: file names and HTML pieces as
 * single values, plus per-table settings kept in parallel arrays indexed by table number. The
 * constructor sizes every per-table array to the table count it receives, so callers must use
 * indexes from 0 up to that count minus one. Each table also gets a block of 20 numeric
 * identifiers in TableID.
 */
using System;
using System.Collections.Generic;

namespace BrileRa
{
    public class Tokhai
    {
        /// <summary>
        /// One SortedList slot per table; the constructor creates the array but leaves every slot
        /// null, so a caller must create the list for a table before adding to it.
        /// </summary>
        public System.Collections.SortedList[] CotCanTinh;
        private String _Name;

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private String _NameFileDatabase;
        public String NameFileDatabase
        {
            get { return _NameFileDatabase; }
            set { _NameFileDatabase = value; }
        }
        private String _Code;

        public String Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        private String _XMLFile;

        public String XMLFile
        {
            get { return _XMLFile; }
            set { _XMLFile = value; }
        }
        private String _HTMLFile;

        public String HTMLFile
        {
            get { return _HTMLFile; }
            set { _HTMLFile = value; }
        }
        private String _HeaderFileHTML;

        public String HeaderFileHTML
        {
            get { return _HeaderFileHTML; }
            set { _HeaderFileHTML = value; }
        }
        private String _FooterFileHTML;

        public String FooterFileHTML
        {
            get { return _FooterFileHTML; }
            set { _FooterFileHTML = value; }
        }

        private int _isPhuLuc;
        public int isPhuLuc
        {
            get { return _isPhuLuc; }
            set { _isPhuLuc = value; }
        }
        private int _typePrint;
        public int typePrint
        {
            get { return _typePrint; }
            set { _typePrint = value; }
        }
        private int _FileType;

        public int FileType
        {
            get { return _FileType; }
            set { _FileType = value; }
        }

        private String _SendType;

        public String SendType
        {
            get { return _SendType; }
            set { _SendType = value; }
        }

        private String _TK_FieldNameTotal;

        public String TK_FieldNameTotal
        {
            get { return _TK_FieldNameTotal; }
            set { _TK_FieldNameTotal = value; }
        }

        /// <summary>
        /// Rows are tables and columns are 20 positions within a table; the constructor fills in
        /// every value.
        /// </summary>
        private int[,] _TableID;
        public int[,] TableID
        {
            get { return _TableID; }
            set { _TableID = value; }
        }
        //Tôkhai 01/GTGT: Mảng chứa một bảng có cần + lại hay không
        //Nếu bản ghi == 1 : được được cộng vào bảng 2
        private int[] _tinhdong;

        public int[] tinhdong
        {
            get { return _tinhdong; }
            set { _tinhdong = value; }
        }
        //Trạng thái một bảnng có là bản đã sửa. Mỗi bản ghi 1 bảng
        private int[] _xuLy;

        public int[] xuLy
        {
            get { return _xuLy; }
            set { _xuLy = value; }
        }
        //Một bảng có bao nhiêu cam kết, trmong mỗi bảng có thể có bao nhiêu cam kết
        private int[] _TotalGroup;

        public int[] TotalGroup
        {
            get { return _TotalGroup; }
            set { _TotalGroup = value; }
        }
        //Một bản ghi có bao nhiêu Group
        private int[] _TotalColumn;

        public int[] TotalColumn
        {
            get { return _TotalColumn; }
            set { _TotalColumn = value; }
        }
        //Tên trường của bảng
        private String[] _FieldName;

        public String[] FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }
        //Lưu trường tên trường hứng cột tổng số
        private String[] _FieldNameTotal;

        public String[] FieldNameTotal
        {
            get { return _FieldNameTotal; }
            set { _FieldNameTotal = value; }
        }
        //trường tên hứng tổng số cam kết
        private String[] _FieldNameTotalGroup;

        public String[] FieldNameTotalGroup
        {
            get { return _FieldNameTotalGroup; }
            set { _FieldNameTotalGroup = value; }
        }
        private String[] _ColumnNumberCount;

        public String[] ColumnNumberCount
        {
            get { return _ColumnNumberCount; }
            set { _ColumnNumberCount = value; }
        }

        private String[] _FieldType;

        public String[] FieldType
        {
            get { return _FieldType; }
            set { _FieldType = value; }
        }
        private String _TK_ColumnNumberCount;
        public String TK_ColumnNumberCount
        {
            get { return _TK_ColumnNumberCount; }
            set { _TK_ColumnNumberCount = value; }
        }
        private int _TK_LastTableIndex;

        public int TK_LastTableIndex
        {
            get { return _TK_LastTableIndex; }
            set { _TK_LastTableIndex = value; }
        }
        /// <summary>
        /// soBang is the number of tables; zero gives empty arrays, and a negative value makes the
        /// array creation throw.
        /// </summary>
        public Tokhai(int soBang)
        {
            tinhdong = new int[soBang];
            // FileType starts at 0 and the two form-level strings start empty rather than null.
            FileType = 0;
            TK_FieldNameTotal = "";
            TK_ColumnNumberCount = "";
            // xuLy, TotalColumn and TotalGroup keep the int default of 0, while FieldName and
            // FieldType stay filled with null because the loop below does not touch them.
            xuLy = new int[soBang];
            TotalColumn = new int[soBang];
            TotalGroup = new int[soBang];
            FieldName = new String[soBang];
            FieldType = new String[soBang];
            FieldNameTotal = new String[soBang];
            FieldNameTotalGroup = new String[soBang];
            ColumnNumberCount = new String[soBang];
            CotCanTinh = new System.Collections.SortedList[soBang];
            // The second dimension is fixed at 20, so each table has exactly 20 positions no
            // matter how many are used.
            TableID = new int[soBang, 20];
            // Gives every cell a number unique across tables: table 2, position 5 gets 2 * 20 + 5
            // = 45, and table 0 covers 0 to 19.
            for (int i = 0; i < soBang; i++)
                for (int j = 0; j < 20; j++)
                    TableID[i, j] = i * 20 + j;
            for (int i = 0; i < soBang; i++)
            {
                tinhdong[i] = 0;
                // ColumnNumberCount starts as a single bar character, while the two total-field
                // names start empty instead of null.
                ColumnNumberCount[i] = "|";
                FieldNameTotalGroup[i] = "";
                FieldNameTotal[i] = "";
            }
            // TK_LastTableIndex is set to the table count itself, one past the last valid index;
            // for 5 tables it is 5 while indexes run 0 to 4.
            TK_LastTableIndex = soBang;
        }

    }
}
