using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using BrileRa.XsdToXml;

namespace Microsoft.Xml.XMLGen
{
    public partial class XmlSampleGenerator
    {
        private static List<HSoThueDTu> danhSachToKhai = null;
        private static string danhSachToKhaiFolder = null;
        /// <summary>
        /// The declaration types known to the program, from HtmFile\DanhSachToKhai.xml beside the
        /// program.
        /// </summary>
        public static List<HSoThueDTu> DanhSachToKhai
        {
            get { return GetDanhSachToKhai(Application.StartupPath); }
        }

        /// <summary>
        /// The declaration types of HtmFile\DanhSachToKhai.xml under startupPath (the program's
        /// folder, or the StartupPath a caller of the library sets): one ToKhai element per type
        /// with the attributes maTKhai, tenTKhai and xslName. Read once, and again for another folder.
        /// </summary>
        public static List<HSoThueDTu> GetDanhSachToKhai(string startupPath)
        {
            if (danhSachToKhaiFolder != startupPath)
            {
                List<HSoThueDTu> list = new List<HSoThueDTu>();
                XmlDocument doc = new XmlDocument();
                doc.Load(startupPath + "\\HtmFile\\DanhSachToKhai.xml");
                foreach (XmlNode n in doc.SelectNodes("DanhSachToKhai/ToKhai"))
                {
                    list.Add(new HSoThueDTu()
                    {
                        maTKhai = n.Attributes["maTKhai"].Value,
                        tenTKhai = n.Attributes["tenTKhai"].Value,
                        xslName = n.Attributes["xslName"].Value
                    });
                }
                danhSachToKhai = list;
                danhSachToKhaiFolder = startupPath;
            }
            return danhSachToKhai;
        }
    }
}
