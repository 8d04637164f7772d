using System;

namespace BrileRa.XsdToXml
{
    /// <summary>
    /// One declaration type of the list XmlSampleGenerator.DanhSachToKhai: its code (maTKhai, the
    /// type of a record or the TRAN_CODE of a reply), its name and the stylesheet in HtmFile that
    /// shows it.
    /// </summary>
    public class HSoThueDTu
    {
        public string maTKhai { get; set; }
        public string tenTKhai { get; set; }
        public string xslName { get; set; }
    }
}
