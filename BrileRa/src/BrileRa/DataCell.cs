using System;

namespace BrileRa
{
    /// <summary>
    /// Một ô trong bảng
    /// Một tên trường,
    /// </summary>
    public class DataCell
    {
        /// <summary>
        /// Tên trường cần tìm.
        /// Tên trường này dùng để tìm ô(phần tử trong mảng) cần hứng giá trị trường này.
        /// </summary>
        private String _FieldNameFind;

        /// <summary>
        /// FieldNameFind picks the target cell, while FieldName is the name written into it. The
        /// two may differ.
        /// </summary>
        public String FieldNameFind
        {
            get { return _FieldNameFind; }
            set { _FieldNameFind = value; }
        }
        /// <summary>
        /// Tên trường được gán vào bảng
        /// </summary>
        private String _FieldName;

        public String FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }
        /// <summary>
        /// Giá trị trường được gán
        /// </summary>
        private String _FieldValue;

        public String FieldValue
        {
            get { return _FieldValue; }
            set { _FieldValue = value; }
        }
        /// <summary>
        /// Trường tổng số. chứa tên trường tổng số.
        /// Dùng để tính toán
        /// </summary>
        private String _FieldTotal;

        /// <summary>
        /// Holds the name of a total field, not an amount.
        /// </summary>
        public String FieldTotal
        {
            get { return _FieldTotal; }
            set { _FieldTotal = value; }
        }
        /// <summary>
        /// Loại trường: Tổng số, văn bản, tiền...
        /// làm tròn...
        /// </summary>
        private String _FieldType;

        public String FieldType
        {
            get { return _FieldType; }
            set { _FieldType = value; }
        }
        /// <summary>
        /// là một bản ghi 
        /// 0 :Không
        /// 1: có
        /// Nếu một ô có nhiều bản ghi thì trường này xác định cột được lặp
        /// </summary>
        private int _ISLap;

        /// <summary>
        /// Stored as an int, so nothing here limits it to the documented 0 and 1.
        /// </summary>
        public int ISLap
        {
            get { return _ISLap; }
            set { _ISLap = value; }
        }
        /// <summary>
        /// Số thứ tự 
        /// </summary>
        private int _EtaxNumber;

        /// <summary>
        /// EtaxNumber and ImpotNumber both default to 0 until set.
        /// </summary>
        public int EtaxNumber
        {
            get { return _EtaxNumber; }
            set { _EtaxNumber = value; }
        }
        /// <summary>
        /// cột cần lặp
        /// </summary>
        private int _ImpotNumber;

        public int ImpotNumber
        {
            get { return _ImpotNumber; }
            set { _ImpotNumber = value; }
        }
        /// <summary>
        /// Đường dẫn trả về
        /// </summary>
        private String _XmlPath;

        public String XmlPath
        {
            get { return _XmlPath; }
            set { _XmlPath = value; }
        }
        /// <summary>
        /// Xác định có có được tính vào bảng hay không 
        /// 0 : không
        /// 1: Có
        /// </summary>
        private int _ISXuLy;

        /// <summary>
        /// Like ISLap, any int is accepted. It defaults to 0, which the comment reads as not
        /// counted.
        /// </summary>
        public int ISXuLy
        {
            get { return _ISXuLy; }
            set { _ISXuLy = value; }
        }
        private int _Type;

        /// <summary>
        /// Defaults to 0 until set, and is separate from the string FieldType.
        /// </summary>
        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

    }
}
