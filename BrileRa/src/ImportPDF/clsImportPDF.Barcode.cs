/*
 * Turns a barcode string into a stored File record and a PDF. parseStrBarcode compacts spaces in
 * the fixed 53-character header and slices it into kyLan, phienBan, soToKhai, maSoThue and
 * maKyToKhai2D. It checks these against the company keys, then reads a period per soToKhai from
 * the '~'-separated body and turns it into dates with GetNgayKeKhai. Next it adds the record,
 * renders the payload with CreateToKhaiPDF and stamps the collected barCodes with
 * clsCreatePDF.AddImage. errorText, sFieldValueChungTK, sPDFPath, dbFile and oXmlDatabase carry
 * state between steps and to the caller. The other methods draw PDF417 images onto PDF pages or
 * rewrite fields of one stored record.
 */
#region

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.IO;
using System.Xml;
using System.Windows.Forms;
using CreatePDF;
using BrileRa;

#endregion
namespace ImportPDF
{
    public partial class clsImportPDF
    {
        /// <summary>
        /// Returns true only when the PDF was written and errorText is still empty afterward. A
        /// failed check returns false, and every such check sets errorText except the second
        /// database check. Any exception puts its text in errorText and is rethrown. The steps run
        /// in a fixed order: database and company data, header cleanup and slicing, validation,
        /// period, the File record, then PDF output.
        /// </summary>
        public bool parseStrBarcode(string sBarCode)
        {

            var kyLan = string.Empty;

            var phienBan = string.Empty;

            var soToKhai = string.Empty;

            var maSoThue = string.Empty;
            var maKyToKhai2D = string.Empty;

            // Length of the fixed header at the start of the barcode text; every header field is
            // sliced from inside these 53 characters, and the whole header is later cut out of the
            // payload.
            var doDaiHeader2D = 53;

            var toKhai2DBarCode = string.Empty;

            var exPDFPath = string.Empty;

            string strPayload = "";


            // Created before the try so the catch and finally blocks can close the document
            // whichever step failed; pdfWriter and pdfStream stay null until the PDF is actually
            // written.
            iTextSharp.text.Document pdfDoc = new iTextSharp.text.Document();
            clsCreatePDF createPdf = new clsCreatePDF();
            iTextSharp.text.pdf.PdfWriter pdfWriter = null;
            FileStream pdfStream = null;
            try
            {
                // Both files live in the company folder named by the trimmed Key_MADN; the
                // database goes into oXmlDatabase, and the totalFile counter read further down
                // comes from it.
                sPathDatabase = StartupPath + DataFolderName + Key_MADN.Trim() + "\\ManageDatabase.xml";
                oXmlDatabase.Load(sPathDatabase);
                sHeaderPath = StartupPath + DataFolderName + Key_MADN.Trim() + "\\Header_01.xml";
                if (!readImformationCompany(sHeaderPath))
                {
                    errorText = "Thiếu thông tin doanh nghiệp";
                    return false;
                }

                string headerKey;
                // The header key is the first 17 characters, so an sBarCode shorter than that
                // makes Substring throw and the catch rethrows.
                headerKey = sBarCode.Substring(0, 17);
                var spacedHeaderKey = headerKey;

                // IndexOf(" ") > 0 looks for a space past the first character. Each pass removes
                // the key's spaces, swaps every spaced occurrence in sBarCode for the compact form
                // and takes a fresh 17 characters. A key with two spaces shrinks to 15 characters,
                // two following characters move in, and the loop checks them again.
                while (headerKey.IndexOf(" ") > 0)
                {
                    spacedHeaderKey = headerKey;

                    headerKey = headerKey.Replace(" ", "");
                    sBarCode = sBarCode.Replace(spacedHeaderKey, headerKey);

                    headerKey = sBarCode.Substring(0, 17);
                }
                // The first "<s" in either case marks where the tagged body starts; the text
                // between index 20 and that tag is compacted too, but only when the tag sits at
                // index 20 or later.
                int posSToken = sBarCode.IndexOf("<s", StringComparison.OrdinalIgnoreCase);
                if (posSToken >= 20)
                {
                    string middleText = sBarCode.Substring(20, posSToken - 20);

                    var spacedMiddleText = middleText;

                    // Replace removes every space at once, so this loop ends after one pass, and
                    // it is not entered when the only space is the first character.
                    while (middleText.IndexOf(" ") > 0)
                    {
                        middleText = middleText.Replace(" ", "");
                    }

                    // String.Replace swaps every occurrence of the spaced text in sBarCode, not
                    // only the one starting at index 20.
                    sBarCode = sBarCode.Replace(spacedMiddleText, middleText);
                }

                // Taken after both cleanups, so the 53 characters no longer contain the removed
                // spaces.
                toKhai2DBarCode = sBarCode.Substring(0, doDaiHeader2D);


                // Header layout: characters 0–1 kyLan, 2–4 phienBan, 5–6 soToKhai, 7–19 maSoThue,
                // 20–25 maKyToKhai2D. The first two characters of maKyToKhai2D go to
                // Converter.convertky, and the last four become the year folder and dbFile.year.
                kyLan = toKhai2DBarCode.Substring(0, 2);

                phienBan = toKhai2DBarCode.Substring(2, 3);

                soToKhai = toKhai2DBarCode.Substring(5, 2);

                // Starts as "M"; only the branches below change it, and only the value "1" has any
                // effect, where it turns maKyToKhai2D into a Q code.
                var ky_Xuat_Nhap_2D = "M";

                string truocKetThuc;
                int viTriKetThuc;
                int viTriBatDau;
                string chuoiCuoi;
                string[] mangGiaTri;

                // For these codes the flag is the single character just before the first
                // "</S></S01>". The two Replace calls first join a "</S>" separated from "</S01>"
                // by a newline or space, so the search finds the tag. If the tag is missing,
                // IndexOf gives -1 and Substring throws.
                if (soToKhai == "01" | soToKhai == "02" | soToKhai == "04" | soToKhai == "94" | soToKhai == "25")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    ky_Xuat_Nhap_2D = sBarCode.Substring(sBarCode.IndexOf("</S></S01>") - 1, 1);
                }

                // For 71 the flag is field 7 of the last row: the text from the last "</S><S>"
                // before the final "</S></S01>" up to that tag, with the separator removed, split
                // on '~'. Searching only truocKetThuc ignores any "</S><S>" after the closing tag.
                // At least one "</S><S>" must come before it, or Substring gets a negative start.
                if (soToKhai == "71")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    // Needs more than 8 fields, so a row with exactly 8 keeps the flag at "M".
                    if (mangGiaTri.Length > 8)
                    {
                        ky_Xuat_Nhap_2D = mangGiaTri[7];
                    }
                }

                // Same single-character rule as above, but for 96 the body closes with
                // "</S></S03>".
                if (soToKhai == "96")
                {
                    sBarCode = sBarCode.Replace("\n</S></S03>", "</S></S03>");
                    sBarCode = sBarCode.Replace("</S> </S03>", "</S></S03>");
                    ky_Xuat_Nhap_2D = sBarCode.Substring(sBarCode.IndexOf("</S></S03>") - 1, 1);
                }

                // Same last-row read as for 71, but more than 7 fields are enough to take field 7.
                if (soToKhai == "23")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 7)
                    {
                        ky_Xuat_Nhap_2D = mangGiaTri[7];
                    }
                }

                // Thirteen characters that may carry spaces or hyphens; both are removed before
                // the company comparison.
                maSoThue = toKhai2DBarCode.Substring(7, 13);

                maKyToKhai2D = toKhai2DBarCode.Substring(20, 6);

                // Only the first of the six characters is replaced, so "abcdef" becomes "Qbcdef".
                // The two-character code passed to Converter.convertky changes, while the year
                // part stays.
                if (ky_Xuat_Nhap_2D == "1")
                    maKyToKhai2D = "Q" + maKyToKhai2D.Substring(1);

                // Removes every occurrence of the 53-character header and then all newlines; this
                // payload is what CreateToKhaiPDF renders.
                strPayload = sBarCode.Replace(toKhai2DBarCode, "");

                strPayload = strPayload.Replace("\n", "");

                // kyLan "aa" maps to "C" and anything else to "B"; the same test is repeated for
                // sFieldValueChungTK and dbFile.addition.
                var loaiTK = kyLan == "aa" ? "C" : "B";

                var sMaDN = Key_MADN.Trim();
                var sMST2D = maSoThue.Trim();

                // Replace drops all hyphens in one pass, so each loop runs at most once and both
                // codes are compared hyphen-free.
                while (sMaDN.IndexOf("-") >= 0)
                {
                    sMaDN = sMaDN.Replace("-", "");
                }

                while (sMST2D.IndexOf("-") >= 0)
                {
                    sMST2D = sMST2D.Replace("-", "");
                }
                // The company check is skipped for 70 and 80, whose hyphen-free code is instead
                // written into the mstNTNN field further down.
                if (!(soToKhai == "70" | soToKhai == "80"))
                {
                    // Rejects only when the trimmed codes differ and also differ without hyphens,
                    // so "12-34" against "1234" passes.
                    if (maSoThue.Trim() != Key_MADN.Trim() & sMaDN != sMST2D)
                    {
                        errorText = "Tờ khai không phải của doanh nghiệp!"
                                        + Environment.NewLine
                                        + "Mã số thuế của doanh nghiệp là: "
                                        + sMaDN
                                        + ". Trên tờ khai là: "
                                        + sMST2D;
                        // The message box appears only outside web use; errorText is set either
                        // way for the caller.
                        if (!isUseForWeb) ObleRo.TVANClientXmlDBUtility.MsgBox(errorText);
                        return false;
                    }
                }
                int version;
                // phienBan must be three digits. A non-numeric value makes int.Parse throw, which is
                // caught and rethrown.
                version = int.Parse(phienBan);
                //Kiểm tra tờ khai có thuộc version hợp lệ không

                if (version != 999 && version != 323 && version != 324 && version != 325 && version != 330)
                {
                    // The three version digits are joined with dots for display, so phienBan "321"
                    // is shown as 3.2.1. The accepted values are 323, 324, 325, 330 and 999.
                    errorText = "Tờ khai của bạn được kết xuất từ phiên bản HTKK "
                                + phienBan[0] + "." + phienBan[1] + "." + phienBan[2]
                                + Environment.NewLine
                                + "Chương trình chỉ hỗ trợ nhập dữ liệu tờ khai từ phiên bản HTKK 3.2.3."
                                + Environment.NewLine
                                + "Ngoài ra, bạn có thể sử dụng ETAX để lập tờ khai này, thao tác tương tự như phần mềm HTKK.";
                    if (!isUseForWeb)
                    {
                        ObleRo.TVANClientXmlDBUtility.MsgBox(errorText);
                    }
                    return false;
                }
                // lstToKhai is handed only to InitToKhai before lstToKhai[0].NameFileDatabase is
                // read for sFieldValueChungTK.
                var lstToKhai = new List<Tokhai>();

                // These kyLan values are refused before any database or file work is done.
                if (kyLan == "42" | kyLan == "43" | kyLan == "44" | kyLan == "103")
                {
                    errorText = "Các tờ khai QT TNCN chỉ hỗ trợ định dạng XML."
                        + Environment.NewLine + "Bạn có thể sử dụng ETAX để lập tờ khai hoặc nhập file tờ khai dạng XML kết xuất từ HTKK";
                    if (!isUseForWeb)
                    {
                        ObleRo.TVANClientXmlDBUtility.MsgBox(errorText);
                    }
                    return false;
                }

                // A zero return from InitToKhai stops the import with errorText set.
                if (InitToKhai(soToKhai, maKyToKhai2D, lstToKhai) == 0)
                {
                    errorText = "Chức năng nhập tờ khai từ HTKK chưa hỗ trợ tờ khai này."
                        + Environment.NewLine + "Bạn có thể sử dụng ETAX để lập tờ khai, thao tác tương tự như phần mềm HTKK.";
                    if (!isUseForWeb)
                    {
                        ObleRo.TVANClientXmlDBUtility.MsgBox(errorText);
                    }
                    return false;
                }


                // Starts at 1 and is passed by ref to CheckDatabaseXML, which can change it; its
                // final value is stored in dbFile.lanKeKhai.
                var soThuTuByNgayKeKhai = 1;

                // This first check uses the convertky period and the four year characters. Codes
                // whose period can come from the body are checked again below once that period is
                // known.
                if (
                    !CheckDatabaseXML(loaiTK, Converter.convertky(soToKhai, maKyToKhai2D.Substring(0, 2)),
                                      maKyToKhai2D.Substring(2, 4), Converter.typetokai(soToKhai), ref soThuTuByNgayKeKhai))
                {
                    errorText = "Lỗi check Database";
                    return false;
                }
                // Reloaded from disk after the check, so the totalFile value read when building
                // dbFile comes from the file's current contents rather than the copy loaded at the
                // start.
                oXmlDatabase.Load(sPathDatabase);

                var ngayKeKhaiTuNgay = "";
                var ngayKeKhaiDenNgay = "";

                // Default period: the convertky result, a slash and the four year characters. The
                // branches below may replace it with a value from the body, and GetNgayKeKhai
                // parses whichever remains.
                var kyKeKhai = Converter.convertky(soToKhai, maKyToKhai2D.Substring(0, 2)) + "/" + maKyToKhai2D.Substring(2, 4);


                // GetNgayKeKhai takes kieuky by ref and overwrites it from the shape of kyKeKhai.
                // This starting value survives only when kyKeKhai matches none of that method's
                // patterns.
                var kieuky = "M";
                if (soToKhai == "66" || soToKhai == "67" || soToKhai == "09" || soToKhai == "07" || soToKhai == "10")
                    kieuky = "D";

                // For 64 the period is field 3 of the last row. Here LastIndexOf("</S><S>")
                // searches the whole string, so no "</S><S>" may follow the final "</S></S01>";
                // otherwise the length goes negative and Substring throws.
                if (soToKhai == "64")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    // String.Split returns at least one element, so this branch always runs and
                    // index 3 needs four '~' fields. Tabs, newlines and carriage returns are then
                    // stripped from the period.
                    if (mangGiaTri.Length > 0)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[3];
                        kyKeKhai = Regex.Replace(kyKeKhai, "\\t|\\n|\\r", "");
                    }
                }

                // For 91 the period is the first field of the last row, found the same way as for
                // 64.
                if (soToKhai == "91")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 0)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[0];
                    }
                }

                if (soToKhai == "66")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    // For forms 66 and 67 the period is read from the first row, the text between
                    // "<S01><S>" and the first "</S><S>" ("</S></S01>" when it is the only row).
                    viTriBatDau = sBarCode.IndexOf("<S01><S>");
                    viTriKetThuc = sBarCode.IndexOf("</S><S>");
                    if (viTriKetThuc < 0) viTriKetThuc = sBarCode.IndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    // With the leading "<S01><S>" removed, field 0 of the first row becomes the
                    // period for 66.
                    chuoiCuoi = chuoiCuoi.Replace("<S01><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 0)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[0];
                    }
                }

                // Same first-row read as for 66, but the period is field 3, which needs at least
                // four fields.
                if (soToKhai == "67")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.IndexOf("<S01><S>");
                    viTriKetThuc = sBarCode.IndexOf("</S><S>");
                    if (viTriKetThuc < 0) viTriKetThuc = sBarCode.IndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("<S01><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 0)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[3];
                    }
                }

                // For 90, 06 and 72, if the last row has more than 8 fields and field 7 is "1",
                // field 8 becomes the period and kieuky becomes "D". Otherwise the default period
                // stays.
                if (soToKhai == "90" | soToKhai == "06" | soToKhai == "72")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 8 && mangGiaTri[7] == "1")
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[8];
                    }
                }

                // For 92 and 98 the last row before the closing tag is used; when field 7 is "2",
                // field 6 becomes the period.
                if (soToKhai == "92" || soToKhai == "98")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 7 && mangGiaTri[7] == "2")
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[6];
                    }
                }

                // For 70, field 7 of the last row becomes the period only when it is longer than
                // two characters, so a short value leaves the convertky period in place.
                if (soToKhai == "70")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 7 && mangGiaTri[7].Length > 2)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[7];
                    }
                }

                // Same rule as for 70, applied to 81.
                if (soToKhai == "81")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 7 && mangGiaTri[7].Length > 2)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[7];
                    }
                }

                // For 73 the body closes with "</S></S02>". Field 6 of the last row is taken when
                // the row has more than 9 fields and that field is longer than six characters.
                if (soToKhai == "73")
                {
                    sBarCode = sBarCode.Replace("\n</S></S02>", "</S></S02>");
                    sBarCode = sBarCode.Replace("</S> </S02>", "</S></S02>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S02>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 9 && mangGiaTri[6].Length > 6)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[6];
                    }
                }

                // For 05 the same more-than-9-fields and length rule applies, but to field 8.
                if (soToKhai == "05")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    truocKetThuc = sBarCode.Substring(0, viTriKetThuc);
                    viTriBatDau = truocKetThuc.LastIndexOf("</S><S>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 9 && mangGiaTri[8].Length > 6)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[8];
                    }
                }

                // For 07, field 1 of the last row becomes the period when the row has more than
                // two fields.
                if (soToKhai == "07")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 2)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[1];
                    }
                }

                // For 09, field 3 is taken when the row has at least four fields.
                if (soToKhai == "09")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 3)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[3];
                    }
                }

                // For 10, field 2 is taken when the row has more than two fields.
                if (soToKhai == "10")
                {
                    sBarCode = sBarCode.Replace("\n</S></S01>", "</S></S01>");
                    sBarCode = sBarCode.Replace("</S> </S01>", "</S></S01>");
                    viTriBatDau = sBarCode.LastIndexOf("</S><S>");
                    viTriKetThuc = sBarCode.LastIndexOf("</S></S01>");
                    chuoiCuoi = sBarCode.Substring(viTriBatDau, viTriKetThuc - viTriBatDau);
                    chuoiCuoi = chuoiCuoi.Replace("</S><S>", "");
                    mangGiaTri = chuoiCuoi.Split('~');
                    if (mangGiaTri.Length > 2)
                    {
                        kieuky = "D";
                        kyKeKhai = mangGiaTri[2];
                    }
                }

                var tuThang = "";
                var denThang = "";
                // Fills the from and to dates and resets kieuky from the number of '/' parts in
                // kyKeKhai. tuThang and denThang are filled only for quarter and half codes;
                // otherwise they stay empty.
                GetNgayKeKhai(kyKeKhai, ref ngayKeKhaiTuNgay, ref ngayKeKhaiDenNgay, ref kieuky, ref tuThang, ref denThang);
                // Codes whose period may come from the body are checked a second time against the
                // database with that period. A failure returns false without this method setting
                // errorText.
                if (soToKhai == "72" | soToKhai == "73" | soToKhai == "66" | soToKhai == "64" | soToKhai == "67" |
                    soToKhai == "91" | soToKhai == "06" | soToKhai == "90" | soToKhai == "07" | soToKhai == "09" |
                    soToKhai == "10" | soToKhai == "92" | soToKhai == "98" | soToKhai == "05" | soToKhai == "70" |
                    soToKhai == "81" | soToKhai == "80")
                {
                    if (
                   !CheckDatabaseXML(loaiTK, kyKeKhai,
                                     maKyToKhai2D.Substring(2, 4), Converter.typetokai(soToKhai), ref soThuTuByNgayKeKhai))
                    {
                        return false;
                    }
                    oXmlDatabase.Load(sPathDatabase);
                }

                // Every "00/" is removed, so "00/yyyy" becomes "yyyy" before it goes into the
                // field string.
                kyKeKhai = kyKeKhai.Replace("00/", "");
                // After both are split on '|', values are matched to sFieldNameChungTK by
                // position. The order and the empty slots here must line up with that names
                // string, and a '|' inside any value shifts every later field. The earlier
                // sFieldValueChungTK is embedded in the middle, so its own fields must already fit
                // that position.
                sFieldValueChungTK = tuThang + "|" +
                                     denThang + "|" +
                                     kieuky + "||||||"
                                     + lstToKhai[0].NameFileDatabase +
                                     "|Giám đốc||"
                                     + ngayKeKhaiTuNgay
                                     + "|"
                                     + ngayKeKhaiDenNgay
                                     + "|"
                                     + Key_TenNVDaLy
                                     + "|"
                                     + Key_SoChungChiNV
                                     + "|"
                                     + sFieldValueChungTK
                                     + "|"
                                     + Converter.typetokai(soToKhai)
                                     + "|"
                                     + (kyLan == "aa" ? "C" : "B")
                                     + "|"
                                     + kyKeKhai
                                     + "|"
                                     + Key_MaChiCuc;

                string[] fieldName;
                fieldName = sFieldNameChungTK.Split('|');
                string[] fieldValue;
                fieldValue = sFieldValueChungTK.Split('|');

                var tenNNT = string.Empty;
                // For 70 and 80, the value at the position of "fullName" becomes tenNTNN, and both
                // lists gain tenNTNN and mstNTNN at the front. With several "fullName" entries the
                // last wins; with none the name stays empty.
                if (soToKhai == "70" | soToKhai == "80")
                {
                    for (int j = 0; j < fieldName.Length; j++)
                    {
                        if (j < fieldValue.Length && fieldName[j] == "fullName")
                        {
                            tenNNT = fieldValue[j];
                        }
                    }
                    sFieldNameChungTK = "tenNTNN|mstNTNN|" + sFieldNameChungTK;
                    sFieldValueChungTK = tenNNT + "|" + sMST2D + "|" + sFieldValueChungTK;
                }

                var tuNgay = string.Empty;
                var denNgay = string.Empty;
                if (soToKhai == "80")
                {
                    // For 80, the 20 characters just before the last "<S01>" are split into two
                    // 10-character halves, tuNgay and denNgay. The tag must sit at index 20 or
                    // later, or Substring throws. Since this runs after the 70/80 step, the names
                    // then start "tuNgay|denNgay|tenNTNN|mstNTNN".
                    var viTriS01 = sBarCode.LastIndexOf("<S01>");
                    var chuoiNgay = sBarCode.Substring(viTriS01 - 20, 20);
                    tuNgay = chuoiNgay.Substring(0, chuoiNgay.Length / 2);
                    denNgay = chuoiNgay.Substring(chuoiNgay.Length / 2, chuoiNgay.Length / 2);
                    sFieldNameChungTK = "tuNgay|denNgay|" + sFieldNameChungTK;
                    sFieldValueChungTK = tuNgay + "|" + denNgay + "|" + sFieldValueChungTK;
                }

                // XML and PDF output go into per-year subfolders named by the four year characters
                // of maKyToKhai2D; both folders are created before any file is written.
                sPathFolderXML = StartupPath + DataFolderName + Key_MADN.Trim() + "\\XML\\" +
                                 maKyToKhai2D.Substring(2, 4);
                sPathFolderPDF = StartupPath + DataFolderName + Key_MADN.Trim() + "\\FilePDF\\" +
                                 maKyToKhai2D.Substring(2, 4);
                createPdf.createFolder(sPathFolderXML);
                createPdf.createFolder(sPathFolderPDF);
                // The folder path has no trailing separator and the incoming sPDFPath is appended
                // as is, so it has to begin with one for the file to land inside the folder.
                sPDFPath = sPathFolderPDF + sPDFPath;
                var exFiPdfPath = new FileInfo(sPDFPath);
                // The extension is swapped for a dd_MM_yyyy_HH_mm_ss stamp plus "_Import.pdf", so
                // "x.pdf" ends as "x", the stamp, then "_Import.pdf". Replace acts on every match
                // of the extension text in the path. A name without an extension makes Replace
                // throw on the empty search string.
                sPDFPath = sPDFPath.Replace(exFiPdfPath.Extension, DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + "_Import.pdf");

                
                exPDFPath = sPDFPath;
                // The new record id is one more than totalFile in the reloaded database; a missing
                // node or non-numeric text throws.
                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText.ToString()) + 1).ToString();
                dbFile.idParent = "";
                dbFile.version = Version;
                dbFile.Ref = Guid.NewGuid().ToString();
                dbFile.sendType = "G1";
                dbFile.sendFunction = "0006";
                dbFile.toCode = Key_MaChiCuc;
                dbFile.toName = Key_TenChiCuc;
                dbFile.addition = kyLan == "aa" ? "C" : "B";
                dbFile.type = Converter.typetokai(soToKhai);
                // pdfName is the path with the PDF folder removed, while filePath further down is
                // the path relative to StartupPath.
                dbFile.pdfName = sPDFPath.Replace(sPathFolderPDF, "");
                dbFile.pdfPath = sPDFPath;
                dbFile.isSign = "0";
                dbFile.dateCreate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                dbFile.ngayKeKhai = dbFile.dateCreate;
                dbFile.status = "1";
                dbFile.statusText = "Đã in";
                dbFile.filePath = sPDFPath.Replace(StartupPath, "");
                dbFile.fileType = "0";
                
                // Without "D", the stored period is the convertky code; with "D" it is the period
                // text itself. "00" becomes an empty string either way, and the year is always the
                // four characters from maKyToKhai2D.
                if (kieuky != "D")
                {
                    dbFile.period = Converter.convertky(soToKhai, maKyToKhai2D.Substring(0, 2));
                    if (dbFile.period.Equals("00")) dbFile.period ="";
                    dbFile.year = maKyToKhai2D.Substring(2, 4);
                }
                else
                {
                    dbFile.period = kyKeKhai;
                    if (dbFile.period.Equals("00")) dbFile.period = "";
                    dbFile.year = maKyToKhai2D.Substring(2, 4);
                }

                dbFile.isImport = "1";
                dbFile.lanKeKhai = soThuTuByNgayKeKhai;
                System.Xml.XmlNode nDbFile = null;

                // The File node is built from dbFile and added under the year before the PDF is
                // written.
                nDbFile = this.createNodeFile(dbFile);
                this.AddNodeFileToDatabase(nDbFile, maKyToKhai2D.Substring(2, 4));

                // FileMode.Create replaces any file at this path, and GetInstance ties pdfDoc to
                // this stream.
                pdfStream = new FileStream(exPDFPath, FileMode.Create);
                pdfWriter = iTextSharp.text.pdf.PdfWriter.GetInstance(pdfDoc, pdfStream);

                // barCodes starts empty before CreateToKhaiPDF runs and is passed to
                // clsCreatePDF.AddImage afterward, so barcodes from an earlier import are not
                // stamped.
                barCodes = new List<clsCreatePDF.PDFBarCodeValue>();
                CreateToKhaiPDF(pdfDoc, pdfWriter, strPayload, dbFile.id, Key_MADN.Trim(), maKyToKhai2D, soToKhai, kyLan,
                                toKhai2DBarCode);


                // The document is closed only if it is still open at this point.
                if (pdfDoc.IsOpen()) pdfDoc.Close();
                // The writer leaves the file stream open, so it is closed here before AddImage
                // opens the file again.
                pdfStream.Close();
                
                // AddImage runs only when errorText is empty. Otherwise the PDF stays on disk
                // without the stamped barcodes and the method returns false.
                if (errorText.Length == 0)
                {
                    clsCreatePDF.AddImage(exPDFPath, barCodes);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack, goes into errorText and is shown
                // outside web use. The document is closed, then the bare throw rethrows with the
                // stack trace intact.
                string exx = ex.ToString();
                errorText = exx;
                if (!isUseForWeb) ObleRo.TVANClientXmlDBUtility.MsgBox(exx);
                if (pdfDoc.IsOpen()) pdfDoc.Close();
                throw;
            }
            finally
            {
                // Runs after every return and after the rethrow; the IsOpen test avoids closing
                // twice, and the writer is disposed only if it was created.
                if (pdfDoc.IsOpen())
                {
                    pdfDoc.Close();
                }
                pdfDoc = null;
                if (pdfWriter != null) pdfWriter.Dispose();

                pdfWriter = null;
            }

        }

        /// <summary>
        /// Draws a PDF417 barcode of the given text while a document is being written. The loop
        /// runs writer.PageNumber times, and every pass draws onto writer.DirectContent, the
        /// content of the page currently open, at 50, 50 points from its lower-left corner.
        /// </summary>
        public void AddBarcodeToKhaiPDF2(iTextSharp.text.Document document, iTextSharp.text.pdf.PdfWriter writer, string barcode)
        {
            int n = writer.PageNumber;            

            iTextSharp.text.pdf.PdfContentByte over;
            for (int i = 1; i <= n; i++)
            {

                iTextSharp.text.Image image;
                {
                    //get the barcode image
                    iTextSharp.text.pdf.BarcodePdf417 pdf417 = new iTextSharp.text.pdf.BarcodePdf417();
                    // The image is rebuilt on every pass from the same text.
                    pdf417.SetText(barcode);

                    image = pdf417.GetImage();
                }
                //position it on the page

                image.SetAbsolutePosition(50f, 50f);

                over = writer.DirectContent;

                over.AddImage(image);
            }
        }

        /// <summary>
        /// Reads an existing PDF and writes a copy with a PDF417 image of the barcode text drawn
        /// over every page at 50, 50 points; the source file itself is not changed.
        /// </summary>
        public void AddBarcodeToKhaiPDF(string filename, string barcode)
        {
            //create reader for existing document
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(filename);

            // The stamped copy always goes to this fixed path, and FileMode.Create replaces any
            // file already there.
            FileStream stamped = new FileStream("c:\\a.pdf", FileMode.Create);

            // create a PdfStamper that reads from a PdfReader
            // and writes data to the output stream
            iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(reader, stamped);

            //find number of pages in the existing document
            int n = reader.NumberOfPages;

            iTextSharp.text.pdf.PdfContentByte over;
            //for each page in the existing document
            for (int i = 1; i <= n; i++)
            {

                iTextSharp.text.Image image;
                {
                    //get the barcode image
                    iTextSharp.text.pdf.BarcodePdf417 pdf417 = new iTextSharp.text.pdf.BarcodePdf417();
                    pdf417.SetText(barcode);

                    image = pdf417.GetImage();
                }
                //position it on the page

                image.SetAbsolutePosition(50f, 50f);

                // GetOverContent draws above the page's existing content, so the barcode is not
                // hidden by it.
                over = stamper.GetOverContent(i);

                over.AddImage(image);
            }

            //close everything properly
            stamper.Close();
            // The stamper is closed before the reader and the output stream, so the stamped output
            // is finished first.
            reader.Close();
            stamped.Close();
        }

        /// <summary>
        /// Phương thức tính toán lấy ngày kê khai dạng dd/mm/yyyy
        /// </summary>
        public void GetNgayKeKhai(string kyKKhai, ref string sKyTuNgay, ref string sKyDenNgay, ref string kieuKy, ref string tuThang, ref string denThang)
        {
            // A leading "00/" is dropped first; kyKKhai needs at least three characters, or
            // Substring throws.
            if (kyKKhai.Substring(0, 3).Equals("00/"))
            {
                kyKKhai = kyKKhai.Replace("00/", "");
            }
            var arrKy = kyKKhai.Split('/');
            var ngay = "";

            // The case is the number of '/' separators: 0 is a year, 1 is a quarter, half or month
            // with a year, and 2 is a full day date. Any other count leaves every output
            // unchanged.
            switch (arrKy.Length - 1)
            {
                // A bare year spans 01/01 to 31/12 of that year; tuThang and denThang are left as
                // passed in.
                case 0:
                    sKyTuNgay = "01/01/" + arrKy[0];
                    sKyDenNgay = "31/12/" + arrKy[0];
                    kieuKy = "Y";
                    break;

                case 1:
                    // The first two characters decide, upper-cased, so "q2/yyyy" gives 01/04/yyyy
                    // to 30/06/yyyy, months 04 to 06. The first part needs two characters, so a
                    // one-digit month makes Substring throw.
                    switch (arrKy[0].Substring(0, 2).ToUpper())
                    {
                        case "Q1":
                            sKyTuNgay = "01/01/" + arrKy[1];
                            sKyDenNgay = "31/03/" + arrKy[1];
                            tuThang = "01/" + arrKy[1];
                            denThang = "03/" + arrKy[1];
                            kieuKy = "Q";
                            break;
                        case "Q2":
                            sKyTuNgay = "01/04/" + arrKy[1];
                            sKyDenNgay = "30/06/" + arrKy[1];
                            tuThang = "04/" + arrKy[1];
                            denThang = "06/" + arrKy[1];
                            kieuKy = "Q";
                            break;
                        case "Q3":
                            sKyTuNgay = "01/07/" + arrKy[1];
                            sKyDenNgay = "30/09/" + arrKy[1];
                            tuThang = "07/" + arrKy[1];
                            denThang = "09/" + arrKy[1];
                            kieuKy = "Q";
                            break;
                        case "Q4":
                            sKyTuNgay = "01/10/" + arrKy[1];
                            sKyDenNgay = "31/12/" + arrKy[1];
                            tuThang = "10/" + arrKy[1];
                            denThang = "12/" + arrKy[1];
                            kieuKy = "Q";
                            break;
                        // K1 and K2 split the year into halves, months 01 to 06 and 07 to 12.
                        case "K1":
                            sKyTuNgay = "01/01/" + arrKy[1];
                            sKyDenNgay = "30/06/" + arrKy[1];
                            tuThang = "01/" + arrKy[1];
                            denThang = "06/" + arrKy[1];
                            kieuKy = "K";
                            break;
                        case "K2":
                            sKyTuNgay = "01/07/" + arrKy[1];
                            sKyDenNgay = "31/12/" + arrKy[1];
                            tuThang = "07/" + arrKy[1];
                            denThang = "12/" + arrKy[1];
                            kieuKy = "K";
                            break;
                    }

                    // Parts starting with neither Q nor K are treated as months. A Q or K code not
                    // listed above leaves all outputs unchanged.
                    if (arrKy[0].Substring(0, 1).ToUpper() != "Q" & arrKy[0].Substring(0, 1).ToUpper() != "K")
                    {
                        sKyTuNgay = "01/" + arrKy[0] + "/" + arrKy[1];
                        kieuKy = "M";

                        // The month text must parse as an integer, and the last day follows the
                        // calendar, so "04/yyyy" ends on day 30. A number outside 1 to 12 matches
                        // no case and leaves ngay empty.
                        switch (int.Parse(arrKy[0]))
                        {
                            case 1:
                            case 3:
                            case 5:
                            case 7:
                            case 8:
                            case 10:
                            case 12:
                                ngay = "31";
                                break;
                            // February ends on 29 in years DateTime.IsLeapYear accepts, otherwise
                            // on 28.
                            case 2:
                                if (DateTime.IsLeapYear(int.Parse(arrKy[1])))
                                    ngay = "29";
                                else
                                    ngay = "28";
                                break;
                            case 4:
                            case 6:
                            case 9:
                            case 11:
                                ngay = "30";
                                break;
                        }

                        sKyDenNgay = ngay + "/" + arrKy[0] + "/" + arrKy[1];
                    }
                    break;

                // A three-part date is used for both ends, and kieuKy becomes "D".
                case 2:
                    kieuKy = "D";
                    sKyTuNgay = kyKKhai;
                    sKyDenNgay = kyKKhai;
                    break;
            }
        }


        /// <summary>
        /// Sets six child elements of the File record whose id is sId and saves the database file.
        /// It loads its own XmlDocument from sPathDatabase, so oXmlDatabase keeps its earlier
        /// contents until it is loaded again.
        /// </summary>
        public void SetNameInFileDatabaseXML(string sId, string Name, string xmlPath, string pathHTM, string xmlName, string typeIn, string sendType)
        {
            var docXmlDB = new XmlDocument();
            docXmlDB.Load(sPathDatabase);

            XmlNode nDB = null;
            // The XPath used next is absolute, so the search starts from the document root, not
            // from nDB.
            nDB = docXmlDB.SelectSingleNode("/Envelope/Database");
            //Lấy thông tin DB
            XmlNode nDbFile = nDB.SelectSingleNode("/Envelope/Database/Years/File[id ='" + sId + "']");

            // sId is placed in the XPath between single quotes and must not contain one. The
            // record and all six child elements must exist, or a null node throws here.
            nDbFile.SelectSingleNode("name").InnerText = Name;
            nDbFile.SelectSingleNode("xmlPath").InnerText = xmlPath;
            nDbFile.SelectSingleNode("pathHTM").InnerText = pathHTM;
            nDbFile.SelectSingleNode("xmlName").InnerText = xmlName;
            nDbFile.SelectSingleNode("typeIn").InnerText = typeIn;
            nDbFile.SelectSingleNode("sendType").InnerText = sendType;
            // Written back to the same path it was loaded from, replacing the file's contents.
            docXmlDB.Save(sPathDatabase);
        }

    }
}
