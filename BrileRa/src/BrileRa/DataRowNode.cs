using System;

namespace BrileRa
{
    /// <summary>
    /// Một bản ghi.
    /// bao gồm Tên trường.
    /// Giá trị trường.
    /// </summary>
    public class DataRowNode
    {
        /// <summary>
        /// Tên trường
        /// </summary>
        private String _FieldName;

        /// <summary>
        /// A bare name and value pair. Both strings stay null until set, and nothing checks the
        /// value against the field.
        /// </summary>
        public String FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }
        /// <summary>
        /// Giá trị trường
        /// </summary>
        private String _FieldValue;

        public String FieldValue
        {
            get { return _FieldValue; }
            set { _FieldValue = value; }
        }
    }
}
