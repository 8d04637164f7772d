/*
 * Imports declarations into the company's register through ImportPDF.clsImportPDF, once from PDFs
 * and once from XML files. Each entry point first runs Prepare, then imports each file with a
 * fresh importer from NewImport. A file is expected to be accepted when it names Program.MST and
 * refused when it names 0309999999. List then prints the register and requires at least one
 * record. The PDFs are built by MakePdf, which splits the barcode text over PDF417 symbols.
 */
using System;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace LibraryExample
{
    /// <summary>
    /// L1 and L2: imports declarations made by HTKK into the company's records
    /// (Data\MST\ManageDatabase.xml) with ImportPDF.clsImportPDF, as 001's ImportFromHTKK sets it
    /// up. The HTKK PDFs (barcode text printed as PDF417) and the XML declaration are written here.
    /// </summary>
    static class ImportHtkk
    {
        // 53-character header (type, HTKK version, form code, tax code, period, rest), then the
        // form's groups.
        static readonly string TB03 = "aa32567" + Program.MST + "   032023" + "15/03/202315/03/20230000000"
            + "<S01><S>Chi cục Thuế Hoàn Kiếm~Cắt góc~30~15/03/2023~10</S>"
            + "<S>Hóa đơn giá trị gia tăng~01GTKT3/001~AA/22E~0000101~0000150~50~</S>"
            + "<S>Nguyễn Văn An~Trần Thị Bình~16/03/2023</S></S01>";
        /// <summary>
        /// Uses the same 53-character header layout as TB03 (7 + 10 + 3 + 6 + 10 + 10 + 7), for
        /// another form and the period 042023.
        /// </summary>
        static readonly string PHXD = "aa32515" + Program.MST + "   042023" + "01/04/202330/04/20230000000"
            + "<S01><S></S><S>100~50~0~3000~1500~0~0~0~0~0~0~0~0</S><S>~Trần Thị Bình~~05/05/2023~1~~</S></S01>";

        public static bool RunPdf(string startupPath)
        {
            Prepare(startupPath);
            bool ok = true;
            // The third file is TB03 with the tax code swapped, so its header names a company
            // other than Key_MADN.
            foreach (string[] tk in new string[][] { new string[] { "tb03.pdf", TB03 }, new string[] { "phxd.pdf", PHXD },
                new string[] { "khac.pdf", TB03.Replace(Program.MST, "0309999999") } })
            {
                ImportPDF.clsImportPDF imp = NewImport(startupPath);
                bool kq = imp.ImportPDFHTKK(MakePdf(startupPath, tk[0], tk[1]));
                Console.WriteLine("   ImportPDFHTKK(" + tk[0] + ") = " + kq + (kq ? "" : ": " + imp.errorText));
                // ok stays true only when each result matches its expectation: if khac.pdf were
                // accepted, kq would be true against an expected false, and ok would turn false.
                ok &= kq == (tk[0] != "khac.pdf");
            }
            // The single & makes List run and print even when an import went wrong.
            return ok & List(startupPath);
        }

        public static bool RunXml(string startupPath)
        {
            Prepare(startupPath);
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><HSoThueDTu xmlns=\"http://kekhaithue.gdt.gov.vn/TKhaiThue\">"
                + "<HSoKhaiThue><TTinChung><TTinTKhaiThue><TKhaiThue><maTKhai>42</maTKhai><loaiTKhai>C</loaiTKhai>"
                + "<KyKKhaiThue><kieuKy>Y</kieuKy><kyKKhai>2023</kyKKhai></KyKKhaiThue><soLan>0</soLan></TKhaiThue>"
                + "<NNT><mst>MST</mst></NNT></TTinTKhaiThue></TTinChung></HSoKhaiThue></HSoThueDTu>";
            bool ok = true;
            foreach (string mst in new string[] { Program.MST, "0309999999" })
            {
                string path = startupPath + "\\HTKK\\qtt_" + mst + ".xml";
                // Replace is case-sensitive, so only the upper-case text inside the mst element
                // changes, not the tag names.
                File.WriteAllText(path, xml.Replace("MST", mst));
                ImportPDF.clsImportPDF imp = NewImport(startupPath);
                bool kq = imp.ImportXMLHTKK(path);
                Console.WriteLine("   ImportXMLHTKK(" + Path.GetFileName(path) + ") = " + kq + (kq ? "" : ": " + imp.errorText));
                ok &= kq == (mst == Program.MST);
            }
            return ok & List(startupPath);
        }

        static ImportPDF.clsImportPDF NewImport(string startupPath)
        {
            ImportPDF.clsImportPDF imp = new ImportPDF.clsImportPDF();
            imp.Key_MADN = Program.MST;
            imp.DataFolderName = "\\Data\\";
            imp.StartupPath = startupPath;
            // A caller without windows: errors come back in errorText, not in message boxes.
            imp.isUseForWeb = true;
            return imp;
        }

        static void Prepare(string startupPath)
        {
            string folder = startupPath + "\\Data\\" + Program.MST;
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(startupPath + "\\HTKK");
            if (!File.Exists(folder + "\\Header_01.xml"))
                File.WriteAllText(folder + "\\Header_01.xml", "<HeaderDN><TenDN>Công ty Thử Nghiệm</TenDN><DiaChi>1 Tràng Tiền</DiaChi>"
                    + "<MaChiCuc>10101</MaChiCuc><TenChiCuc>Chi cục Thuế Hoàn Kiếm</TenChiCuc></HeaderDN>");
            // In a run from Program, MakePdf has already written this register with its own record
            // 1, so this branch is skipped and the imports add to that register.
            if (!File.Exists(folder + "\\ManageDatabase.xml"))
                ObleRo.TVANClientXmlDBUtility.CreateDataXml(folder + "\\ManageDatabase.xml");
        }

        static bool List(string startupPath)
        {
            System.Collections.SortedList list = ObleRo.TVANClientXmlDBUtility.GetDataFromXML(
                startupPath + "\\Data\\" + Program.MST + "\\ManageDatabase.xml", "", "", "", "", "");
            foreach (System.Collections.DictionaryEntry e in list)
            {
                ObleRo.TVANClientXmlDB_File f = (ObleRo.TVANClientXmlDB_File)e.Value;
                Console.WriteLine("   record " + f.id + ": type " + f.type + ", " + f.name + ", " + f.period + "/" + f.year + ", " + f.filePath);
            }
            // A record from any job counts, so MakePdf's record alone already makes this true.
            return list.Count > 0;
        }

        static string MakePdf(string startupPath, string name, string barcode)
        {
            string path = startupPath + "\\HTKK\\" + name;
            Document doc = new Document(PageSize.A4);
            PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.Open();
            doc.Add(new Paragraph("HTKK " + name));
            // Text is cut by characters, 200 at a time: a 450-character text gives symbols of 200,
            // 200 and 50 characters. Each piece is then UTF-8 encoded, so a piece holding accented
            // letters takes more bytes than characters.
            for (int i = 0; i < barcode.Length; i += 200)
            {
                BarcodePdf417 pdf417 = new BarcodePdf417();
                pdf417.Options = BarcodePdf417.PDF417_FORCE_BINARY;
                pdf417.Text = Encoding.UTF8.GetBytes(barcode.Substring(i, Math.Min(200, barcode.Length - i)));
                doc.Add(pdf417.GetImage());
            }
            doc.Close();
            return path;
        }
    }
}
