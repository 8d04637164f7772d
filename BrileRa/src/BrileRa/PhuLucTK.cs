/*
 * Holds the settings of one appendix as plain get/set properties: a name, a group count and a
 * column count, and the field names for the detail, total and group-total columns; nothing here
 * checks or derives any value.
 */
using System;

namespace BrileRa
{
    public class PhuLucTK
    {
        private String _Name;

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private int _TotalGroup;

        public int TotalGroup
        {
            get { return _TotalGroup; }
            set { _TotalGroup = value; }
        }

        private int _TotalColumn;

        public int TotalColumn
        {
            get { return _TotalColumn; }
            set { _TotalColumn = value; }
        }

        private String _FieldName;

        public String FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }

        private String _FieldNameTotal;

        public String FieldNameTotal
        {
            get { return _FieldNameTotal; }
            set { _FieldNameTotal = value; }
        }
        private String _FieldNameTotalGroup;

        public String FieldNameTotalGroup
        {
            get { return _FieldNameTotalGroup; }
            set { _FieldNameTotalGroup = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves every string null and both counts at zero until a
        /// caller assigns them.
        /// </summary>
        public PhuLucTK() { }
    }
}
