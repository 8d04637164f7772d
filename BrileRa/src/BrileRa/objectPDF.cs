/*
 * Carries the inputs for one printed output as plain properties: paths to a header, a footer and a
 * body HTML file, a path to an XML file together with XML content held as text, a name and a print
 * type number. The class does no work of its own; the code that fills it decides which of the path
 * and content fields are used.
 */
using System;

namespace BrileRa
{
    public class objectPDF
    {
        /// <summary>
        /// Đường dẫn File HTM
        /// </summary>
        private String _PathFileHeaderHTM;

        public String PathFileHeaderHTM
        {
            get { return _PathFileHeaderHTM; }
            set { _PathFileHeaderHTM = value; }
        }
        /// <summary>
        /// Đường dẫn File HTM
        /// </summary>
        private String _PathFileFooterHTM;

        public String PathFileFooterHTM
        {
            get { return _PathFileFooterHTM; }
            set { _PathFileFooterHTM = value; }
        }


        /// <summary>
        /// Đường dẫn File HTM
        /// </summary>
        private String _PathFileHTML;

        public String PathFileHTML
        {
            get { return _PathFileHTML; }
            set { _PathFileHTML = value; }
        }

        /// <summary>
        /// Nội dung XML
        /// </summary>
        private String _ContentXML;

        public String ContentXML
        {
            get { return _ContentXML; }
            set { _ContentXML = value; }
        }
        /// <summary>
        /// đường dẫn file XML
        /// </summary>
        private String _PathFileXML;

        public String PathFileXML
        {
            get { return _PathFileXML; }
            set { _PathFileXML = value; }
        }
        private String _Name;

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// typePrint is an int like the one on Tokhai, so a form's print type can be copied across
        /// without conversion.
        /// </summary>
        private int _typePrint;

        public int typePrint
        {
            get { return _typePrint; }
            set { _typePrint = value; }
        }
    }
}
