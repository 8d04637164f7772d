/*
 * Makes the PDF of one declaration record and checks it. It overwrites Data\MST\ManageDatabase.xml
 * with a register of a single record, id 1, pointing at a body XML and the shipped template. It
 * then writes that body XML with the barcode and the fields to print, and has clsCreatePDF build
 * the PDF. The PDF is opened to count its pages, and its barcode is read back with
 * clsImportPDF.ReadPdfFile and must equal BarCode. A record id the register lacks must give a
 * non-empty message.
 */
using System;
using System.IO;

namespace LibraryExample
{
    /// <summary>
    /// L3: makes the PDF of a declaration record with CreatePDF.clsCreatePDF, the way 001's
    /// TVANClientXmlDBUtility.CreateFile calls it. The record, its body XML (in the form the import
    /// writes) and the register are written here; the template is the shipped HtmFile\01_PHXD.htm.
    /// </summary>
    static class MakePdf
    {
        /// <summary>
        /// The amounts are products of the figures before them: 1000 × 3000 = 3000000 and 500 ×
        /// 1500 = 750000, summing to 3750000; table 20 below carries the same figures.
        /// </summary>
        public const string BarCode = "aa32015" + Program.MST + "   012015000000000000000000000000000<S01><S>~</S><S>1000~500~0~3000~1500~0~3000000~750000~0~3750000~0~0~0</S><S>~Nguyễn Văn An~~20/02/2015~1~0~0</S></S01>";

        public static bool Run(string startupPath)
        {
            string folder = startupPath + "\\Data\\" + Program.MST;
            Directory.CreateDirectory(folder + "\\XML\\2015");
            // WriteAllText replaces any earlier register, so every run starts from this one
            // record; ImportHtkk, run later, adds its records to it.
            File.WriteAllText(folder + "\\ManageDatabase.xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Envelope><Database><totalFile>1</totalFile><Years value=\"2015\"><File>" +
                "<id>1</id><idParent></idParent><year>2015</year><period>01</period><type>15</type><name>Tờ khai phí xăng dầu (01/PHXD)</name>" +
                "<xmlName>01_PHXD012015_Import.xml</xmlName><xmlPath>\\Data\\" + Program.MST + "\\XML\\2015\\01_PHXD012015_Import.xml</xmlPath>" +
                "<pathHTM>\\HtmFile\\01_PHXD.htm</pathHTM><typeIn>0</typeIn><fileType>0</fileType><filePath></filePath><isSign>0</isSign></File></Years></Database></Envelope>");
            // Each FieldName list has as many pipe-separated entries as its FieldValue list (11,
            // 10 and 7). An empty value is an empty slot, as the leading pipe in table 40 shows.
            File.WriteAllText(folder + "\\XML\\2015\\01_PHXD012015_Import.xml",
                "<Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><BarCode>" + BarCode + "</BarCode><DataToPDF>" +
                "<Header><FieldName>ngayKyText|tenTKhai|kyKKhai|tuNgay|denNgay|fullName|mst|diaChi|tinhThanh|ngayKy|nguoiKy</FieldName>" +
                "<FieldValue>20/02/2015|TỜ KHAI PHÍ XĂNG DẦU|01/2015|01/01/2015|31/01/2015|Công ty Cổ phần Xăng dầu Đại Việt|" + Program.MST + "|12 Láng Hạ|Hà Nội|20/02/2015|Nguyễn Văn An</FieldValue></Header>" +
                "<Fields><ToKhai><Tables>" +
                "<Table><TableID>20</TableID><Row><FieldName>soLuongXang|soLuongDau|soLuongDauNhon|mucPhiXang|mucPhiDau|mucPhiDauNhon|tienPhiXangTrongKy|tienPhiDauTrongKy|tienPhiDauNhonTrongKy|tongPhiXangDau</FieldName>" +
                "<FieldValue>1000|500|0|3000|1500|0|3000000|750000|0|3750000</FieldValue></Row></Table>" +
                "<Table><TableID>40</TableID><Row><FieldName>htenNVienDLyThue|nguoiKy|chungChiHNghe|ngayKy|chinhThuc|BoSung|soLan</FieldName>" +
                "<FieldValue>|Nguyễn Văn An||20/02/2015|X||0</FieldValue></Row></Table>" +
                "</Tables></ToKhai></Fields></DataToPDF></Envelope>");

            CreatePDF.clsCreatePDF oCreatePDF = new CreatePDF.clsCreatePDF();
            oCreatePDF.KhaiThu = false;
            oCreatePDF.sPathDatabase = folder + "\\ManageDatabase.xml";
            oCreatePDF.StartupPath = startupPath;
            oCreatePDF.sKey_MADN = Program.MST;
            string filePath = "";
            string mess = oCreatePDF.CreateFilePDF("1", ref filePath);
            Console.WriteLine("   CreateFilePDF(\"1\") returned \"" + mess + "\", filePath = " + filePath);
            if (mess.Length > 0)
                return false;

            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(startupPath + filePath);
            Console.WriteLine("   pages: " + reader.NumberOfPages + ", bytes: " + new FileInfo(startupPath + filePath).Length);
            reader.Close();
            string barcode = new ImportPDF.clsImportPDF().ReadPdfFile(startupPath + filePath);
            Console.WriteLine("   barcode read back: " + barcode);

            // Only id 1 exists, so id 99 must give a message; filePath can be reused because its
            // earlier value has already been read.
            string mess2 = oCreatePDF.CreateFilePDF("99", ref filePath);
            Console.WriteLine("   CreateFilePDF(\"99\") returned \"" + mess2 + "\"");
            return barcode == BarCode && mess2.Length > 0;
        }
    }
}
