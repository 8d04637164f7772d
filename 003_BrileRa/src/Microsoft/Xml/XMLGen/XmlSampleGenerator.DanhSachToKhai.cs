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
        /// <summary>
        /// The declaration types known to the program, read once from HtmFile\DanhSachToKhai.xml
        /// beside the program: one ToKhai element per type with the attributes maTKhai, tenTKhai and
        /// xslName.
        /// </summary>
        public static List<HSoThueDTu> DanhSachToKhai
        {
            get
            {
                if (danhSachToKhai == null)
                {
                    List<HSoThueDTu> list = new List<HSoThueDTu>();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Application.StartupPath + "\\HtmFile\\DanhSachToKhai.xml");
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
                }
                return danhSachToKhai;
            }
        }
    }
}
