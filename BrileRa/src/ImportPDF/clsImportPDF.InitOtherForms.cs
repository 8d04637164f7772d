/*
 * Builds the import layout for five forms: BC26/AC, TB03/AC, 01/PHXD, 02/TAIN and 01/TAIN. Each
 * Init method sets dbFile.name, writes a code back through iReturn, fills one main Tokhai and its
 * appendix Tokhai objects, and appends them to arrTokhai. Each object's per-section arrays hold
 * pipe-separated field names, 0/1 field types, totals and column formulas, all keyed by section
 * index. Positions inside those strings are zero-based. Totals and formulas point back to
 * FieldName by that position, so reordering a name list shifts every reference to it.
 */
using System.IO.Compression;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Microsoft.Office.Interop.Excel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using BrileRa;

namespace ImportPDF
{
    public partial class clsImportPDF
    {
        /// <summary>
        /// Fills arrTokhai with three BC26/AC objects, in this order: the main report, appendix
        /// S01-1 and appendix S01-2. Every object in this file fills exactly the section indexes 0
        /// up to its constructor argument minus one; here that is three, three and one sections.
        /// </summary>
        private void InitToKhaiBC26AC(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            dbFile.name = "Báo cáo tình hình sử dụng hóa don - Mẫu: BC26/AC";
            // Goes back to the caller through ref; this method sets 3, the other methods here set
            // 1 or 2.
            iReturn = 3;
            // sKy is put into the XML file name, so with sKy "K1" this becomes sPathFolderXML +
            // "\BC26_AC_K1_Import.xml". The HTML template and its header and footer are read from
            // HtmFile under StartupPath.
            Tokhai tokhai = new Tokhai(3)
            {
                SendType = "G9", NameFileDatabase = "Báo cáo tình hình sử dụng hóa đơn BC26/AC", Name = "S01", Code = "01", XMLFile = this.sPathFolderXML + @"\BC26_AC_" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\BC26_AC.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\Footer.htm", isPhuLuc = 0, typePrint = 1
            };
            tokhai.xuLy[0] = 0;
            tokhai.TotalGroup[0] = 1;
            tokhai.TotalColumn[0] = 4;
            // Section 0 holds four single fields from the report header. TotalColumn[0] = 4
            // matches the four names.
            tokhai.FieldName[0] = "kyBaoCaoCuoiCung|chuyenDiaDiem|ngayDauKyBaoCao|ngayCuoiKyBaoCao";
            tokhai.FieldNameTotal[0] = "";
            tokhai.FieldNameTotalGroup[0] = "";
            tokhai.ColumnNumberCount[0] = "|";
            // Only this section uses TableID 100; the row tables in this file are numbered from 1.
            tokhai.TableID[0, 1] = 100;
            tokhai.CotCanTinh[0] = new SortedList();

            tokhai.xuLy[1] = 1;
            tokhai.TotalGroup[1] = 1;
            tokhai.TotalColumn[1] = 22;
            // There are 22 names, matching TotalColumn[1]; the last one, "x", still takes position
            // 21.
            tokhai.FieldName[1] = "tenHDon|khieuMauHDon|khieuHDon|tongSo_DKy|tuSo_DKy|denSo_DKy|tuSo_MuaTrongKy|denSo_MuaTrongKy|tuSo_SdungTrongKy|denSo_SdungTrongKy|cong_SdungTrongKy|soDaSDung_TrongKy|soLuongXoa_TrongKy|soXoa_TrongKy|soLuongMat_TrongKy|soMat_TrongKy|soLuongHuy_TrongKy|soHuy_TrongKy|tuSo_TonCKy|denSo_TonCKy|soLuong_TonCKy|x";
            // Each total is paired by order with a position in ColumnNumberCount[1]. 3 is
            // tongSo_DKy, 10 is cong_SdungTrongKy and 20 is soLuong_TonCKy, and
            // FieldNameTotalGroup gives each of them group 1.
            tokhai.FieldNameTotal[1] = "tongCongSoTonDKy|tongCongSDung|tongCongSoTonCKy";
            tokhai.FieldNameTotalGroup[1] = "1|1|1";
            tokhai.TableID[1, 1] = 1;
            tokhai.ColumnNumberCount[1] = "3|10|20";
            tokhai.CotCanTinh[1] = new SortedList();

            tokhai.TotalGroup[2] = 1;
            tokhai.TotalColumn[2] = 3;
            tokhai.FieldName[2] = "nguoiLapBieu|nguoiKy|ngayKy";
            tokhai.FieldNameTotal[2] = "";
            tokhai.FieldNameTotalGroup[2] = "";
            tokhai.xuLy[2] = 0;
            tokhai.ColumnNumberCount[2] = "|";
            // The main report goes into the list before its appendices, so the list order follows
            // the printed order.
            arrTokhai.Add(tokhai);

            //ToKhai BK01/AC PLuc 1.1 : BK01/AC_12

            Tokhai tokhai01_1 = new Tokhai(3)
            {
                Name = "S01-1", NameFileDatabase = "BK01/AC Bảng kê chi tiết BK01/AC 12", Code = "88", XMLFile = this.sPathFolderXML + @"\BC26_AC_3_12" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\BC26_AC_3_12.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Footer.htm", isPhuLuc = 1, typePrint = 1,
                TK_FieldNameTotal = "tongSL", TK_ColumnNumberCount = "5", TK_LastTableIndex = 1
            };
            ///bang 1_2
            tokhai01_1.xuLy[0] = 1;
            // Appendix S01-1 has two row tables, numbered 1 and 2, with the same seven-column
            // layout. The suffixes _G1 and _G2 keep their field names apart. TK_LastTableIndex = 1
            // in the initializer is the index of the second table section.
            tokhai01_1.TableID[0, 1] = 1;
            tokhai01_1.TotalGroup[0] = 1;
            tokhai01_1.TotalColumn[0] = 7;
            // Only position 5, soLuong, is typed 1. ColumnNumberCount "5" below and
            // TK_ColumnNumberCount "5" point at the same position, and TK_FieldNameTotal pairs it
            // with tongSL.
            tokhai01_1.FieldType[0] = "0|0|0|0|0|1|0";
            tokhai01_1.FieldName[0] = "tenHoaDon_Pluc01_1_SDHD_G1|kyHieuMau_Pluc01_1_SDHD_G1|kyHieuHD_Pluc01_1_SDHD_G1|tuSo_Pluc01_1_SDHD_G1|denSo_Pluc01_1_SDHD_G1|soLuong_Pluc01_1_SDHD_G1|ktraLoaiHDon_Pluc01_1_SDHD_G1";
            tokhai01_1.FieldNameTotal[0] = "";
            tokhai01_1.FieldNameTotalGroup[0] = "1";
            tokhai01_1.ColumnNumberCount[0] = "5";

            ///// bang 2_2

            tokhai01_1.xuLy[1] = 1;
            // The second table repeats the first table's types and count column, so a change to
            // one layout usually has to be made to both.
            tokhai01_1.TableID[1, 1] = 2;
            tokhai01_1.TotalGroup[1] = 1;
            tokhai01_1.TotalColumn[1] = 7;
            tokhai01_1.FieldType[1] = "0|0|0|0|0|1|0";
            tokhai01_1.FieldName[1] = "tenHoaDon_Pluc01_1_SDHD_G2|kyHieuMau_Pluc01_1_SDHD_G2|kyHieuHD_Pluc01_1_SDHD_G2|tuSo_Pluc01_1_SDHD_G2|denSo_Pluc01_1_SDHD_G2|soLuong_Pluc01_1_SDHD_G2|ktraLoaiHDon_Pluc01_1_SDHD_G2";
            tokhai01_1.FieldNameTotal[1] = "";
            tokhai01_1.FieldNameTotalGroup[1] = "1";
            tokhai01_1.ColumnNumberCount[1] = "5";

            // Section 2 holds only the single field chuyenDenCQ, which follows the two tables.
            tokhai01_1.TotalGroup[2] = 1;
            tokhai01_1.TotalColumn[2] = 1;
            tokhai01_1.FieldName[2] = "chuyenDenCQ";
            tokhai01_1.FieldNameTotal[2] = "";
            tokhai01_1.FieldNameTotalGroup[2] = "";
            tokhai01_1.xuLy[2] = 0;
            tokhai01_1.ColumnNumberCount[2] = "|";
            // The XML name has no separator before sKy: with sKy "K1" it ends in
            // "\BC26_AC_3_12K1_Import.xml". The 3_10 appendix below is built the same way.
            arrTokhai.Add(tokhai01_1);

            /// PLuc 1_2 : SDHD_10
            Tokhai tokhai01_2 = new Tokhai(1)
            {
                Name = "S01-2", NameFileDatabase = "BC26/AC:BK01/AC 10", Code = "89", XMLFile = this.sPathFolderXML + @"\BC26_AC_3_10" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\BC26_AC_3_10.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Footer.htm", isPhuLuc = 1, typePrint = 1
            };
            // Appendix S01-2 has a single section, as Tokhai(1) shows, and it is row table 1.
            tokhai01_2.xuLy[0] = 1;
            tokhai01_2.TableID[0, 1] = 1;
            tokhai01_2.TotalGroup[0] = 1;
            tokhai01_2.TotalColumn[0] = 7;
            tokhai01_2.FieldType[0] = "0|0|0|0|0|1";
            tokhai01_2.FieldName[0] = "tenHoaDon_Pluc01_2_SDHD|kyHieuMau_Pluc01_2_SDHD|kyHieuHD_Pluc01_2_SDHD|tuSo_Pluc01_2_SDHD|denSo_Pluc01_2_SDHD|soLuong_Pluc01_2_SDHD|ktraLoaiHDon_Pluc01_2_SDHD";
            // This appendix keeps its total on the section itself, pairing tongSL with position 5
            // (soLuong). S01-1 keeps it in the TK_ fields instead.
            tokhai01_2.FieldNameTotal[0] = "tongSL";
            tokhai01_2.FieldNameTotalGroup[0] = "1";
            tokhai01_2.ColumnNumberCount[0] = "5";
            tokhai01_2.CotCanTinh[0] = new SortedList();
            // Key 6 is position ktraLoaiHDon, and it is given the literal expression "0".
            // SortedList.Add throws ArgumentException if a key is added twice, so each position
            // can carry only one entry.
            tokhai01_2.CotCanTinh[0].Add(6, "0");
            arrTokhai.Add(tokhai01_2);
        }

        /// <summary>
        /// Builds one TB03/AC object with no appendix and returns 1 through iReturn. Section 0
        /// holds the notice's details, section 1 the list of destroyed invoices, and section 2 the
        /// signer fields.
        /// </summary>
        private void InitToKhaiTB03(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            dbFile.name = "Thông báo kết quả hủy hóa đơn (TB03/AC)";
            iReturn = 1;
            Tokhai tokhai = new Tokhai(3)
            {
                SendType = "G9", NameFileDatabase = "Thông báo kết quả hủy hóa đơn (TB03/AC)", Name = "S01", Code = "01", XMLFile = this.sPathFolderXML + @"\TB03_AC" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\TB03_AC.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\Footer.htm", isPhuLuc = 0, typePrint = 1
            };
            tokhai.xuLy[0] = 0;
            tokhai.TotalGroup[0] = 1;
            tokhai.TotalColumn[0] = 0;
            tokhai.FieldType[0] = "0|0|0|0|0";
            tokhai.FieldName[0] = "noiNhanTBao|phuongPhapHuy|phutHDonCHong|ngayHDonCHong|gioHDonCHong";
            tokhai.FieldNameTotal[0] = "";
            tokhai.FieldNameTotalGroup[0] = "";
            tokhai.ColumnNumberCount[0] = "|";
            // This method sets the [0, 0] slot of TableID; the other sections in this file use the
            // [i, 1] slot.
            tokhai.TableID[0, 0] = 1;
            tokhai.xuLy[1] = 1;
            tokhai.TableID[1, 1] = 1;
            tokhai.TotalGroup[1] = 1;
            tokhai.TotalColumn[1] = 7;
            tokhai.FieldType[1] = "0|0|0|0|0|1|0";
            // The layout is the same seven-column one as the BC26 appendices, with position 5
            // (soLuong) typed 1 and used as the count column.
            tokhai.FieldName[1] = "tenHDon|mauHDon|kyHieu|tuSo|denSo|soLuong|ktraLoaiHDon";
            tokhai.FieldNameTotal[1] = "";
            tokhai.FieldNameTotalGroup[1] = "1";
            tokhai.ColumnNumberCount[1] = "5";
            tokhai.TotalGroup[2] = 1;
            tokhai.TotalColumn[2] = 0;
            tokhai.FieldName[2] = "nguoiLapBieu|nguoiKy|ngayKy";
            tokhai.FieldNameTotal[2] = "";
            tokhai.FieldNameTotalGroup[2] = "";
            tokhai.xuLy[2] = 0;
            tokhai.ColumnNumberCount[2] = "|";
            arrTokhai.Add(tokhai);
        }

        /// <summary>
        /// Builds the 01/PHXD fee form and its KHBS appendix and returns 2 through iReturn. It is
        /// the only form in this file with SendType "G8" and typePrint 0.
        /// </summary>
        private void InitToKhaiPHXD(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            dbFile.name = "Tờ khai phí xăng dầu (01/PHXD)";
            iReturn = 2;
            Tokhai tokhai = new Tokhai(3)
            {
                SendType = "G8", NameFileDatabase = "Tờ khai phí xăng dầu (01/PHXD)", Name = "S01", Code = "01", XMLFile = this.sPathFolderXML + @"\01_PHXD" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\01_PHXD.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\Footer.htm", isPhuLuc = 0, typePrint = 0
            };
            tokhai.xuLy[0] = 0;
            tokhai.TotalGroup[0] = 1;
            tokhai.TotalColumn[0] = 0;
            tokhai.FieldName[0] = "mstDLyThue";
            tokhai.FieldNameTotal[0] = "";
            tokhai.FieldNameTotalGroup[0] = "";
            tokhai.ColumnNumberCount[0] = "|";
            tokhai.xuLy[1] = 1;
            // tinhdong is set only here, on the fee row section 1.
            tokhai.tinhdong[1] = 1;
            tokhai.TotalGroup[1] = 1;
            tokhai.TotalColumn[1] = 13;
            tokhai.FieldType[1] = "0|0|0|1|1|1|0|0|0|0|0|0|0";
            tokhai.FieldName[1] = "soLuongXang|soLuongDau|soLuongDauNhon|mucPhiXang|mucPhiDau|mucPhiDauNhon|tienPhiXangTrongKy|tienPhiDauTrongKy|tienPhiDauNhonTrongKy|tongPhiXangDau|soLuongDauHoa|mucPhiDauHoa|tienPhiDauHoaTrongKy";
            tokhai.FieldNameTotal[1] = "";
            tokhai.FieldNameTotalGroup[1] = "";
            tokhai.ColumnNumberCount[1] = "|";
            tokhai.CotCanTinh[1] = new SortedList();
            // Each key is a zero-based position in FieldName[1], and each [n] in the expression is
            // another position. Key 6 (tienPhiXangTrongKy) pairs soLuongXang [0] with mucPhiXang
            // [3]. Read as written, 1000 and 3000 would give 3000000.
            tokhai.CotCanTinh[1].Add(6, "[0]*[3]");
            tokhai.CotCanTinh[1].Add(7, "[1]*[4]");
            tokhai.CotCanTinh[1].Add(8, "[2]*[5]");
            // Position 9 (tongPhiXangDau) sums the three fee amounts at positions 6 to 8, so it
            // refers to entries added just above.
            tokhai.CotCanTinh[1].Add(9, "[6]+[7]+[8]");
            // Positions 10 to 12, the kerosene quantity, rate and amount, get the integer 0 rather
            // than an expression string.
            tokhai.CotCanTinh[1].Add(10, 0);
            tokhai.CotCanTinh[1].Add(11, 0);
            tokhai.CotCanTinh[1].Add(12, 0);
            tokhai.TotalGroup[2] = 1;
            tokhai.TotalColumn[2] = 0;
            // Section 2 holds single fields: the agent, the signer, the date, and the chinhThuc,
            // BoSung and soLan fields.
            tokhai.FieldName[2] = "htenNVienDLyThue|nguoiKy|chungChiHNghe|ngayKy|chinhThuc|BoSung|soLan";
            tokhai.FieldNameTotal[2] = "";
            tokhai.FieldNameTotalGroup[2] = "";
            tokhai.xuLy[2] = 0;
            tokhai.ColumnNumberCount[2] = "|";
            arrTokhai.Add(tokhai);

            // Tờ khai PL_PHXD_01
            Tokhai tokhai01_01 = new Tokhai(2)
            {
                NameFileDatabase = "Giải trình khai bổ sung, điều chỉnh phí xăng dầu",
                Name = "SKHBS", Code = "", XMLFile = this.sPathFolderXML + @"\PL_KHBS_01_PHXD_" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\PL_KHBS.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Footer.htm", TotalGroup = { [0] = 2 }, TotalColumn = { [0] = 5 }, isPhuLuc = 1, typePrint = 1
            };
            // Before this, the object initializer wrote TotalGroup[0] = 2 and TotalColumn[0] = 5
            // into the arrays that already exist on the object. A nested index initializer sets
            // elements and does not replace the array.
            tokhai01_01.xuLy[0] = 1;
            tokhai01_01.ColumnNumberCount[0] = "";
            tokhai01_01.FieldType[0] = "0|0|1|1|1";
            // Five columns per adjustment row: name, code, declared amount, adjusted amount and
            // difference, with the last three typed 1. The 02/TAIN and 01/TAIN appendices repeat
            // this same layout.
            tokhai01_01.FieldName[0] = "tenDieuChinh|maDieuChinh|soDaKhai|soDieuChinh|soChenhLenh";
            tokhai01_01.FieldNameTotal[0] = "";
            tokhai01_01.FieldNameTotalGroup[0] = "";
            // Section 1 holds the single explanation fields (date, late days, late-payment
            // penalty, text, total after adjustment) that follow the adjustment rows.
            tokhai01_01.xuLy[1] = 0;
            tokhai01_01.ColumnNumberCount[0] = "";
            tokhai01_01.TotalGroup[1] = 1;
            tokhai01_01.TotalColumn[1] = 5;
            tokhai01_01.FieldType[1] = "0|1|1|0|1";
            tokhai01_01.FieldName[1] = "ngayLap|soNgayNopCham|soTienPhatNopCham|noiDungGThich|tongThueSauDChinh";
            tokhai01_01.FieldNameTotal[1] = "";
            tokhai01_01.FieldNameTotalGroup[1] = "";
            arrTokhai.Add(tokhai01_01);
        }

        private void InitToKhaiQToan02_TAIN(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            dbFile.name = "Tờ khai thuế Tài nguyên(02/TAIN)";
            iReturn = 2;
            Tokhai tokhai = new Tokhai(3)
            {
                SendType = "G4", NameFileDatabase = "Tờ khai thuế Tài nguyên(02/TAIN)", Name = "S01", Code = "01", XMLFile = this.sPathFolderXML + @"\02_TAIN_" + sKy + "_Import.xml"
                , HTMLFile = this.StartupPath + @"\HtmFile\02_TAIN.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\Footer.htm", isPhuLuc = 0, typePrint = 1,
                TK_FieldNameTotal = "tongThueTNPSinh|tongThueMienGiam|tongThuePNop|tongThueDaKeKhai|tongThueChenhLech",
                TK_ColumnNumberCount = "6|7|10|8|9",
                TK_LastTableIndex = 1
            };
            // In the initializer, TK_FieldNameTotal lists five totals and TK_ColumnNumberCount
            // pairs them by order with positions 6, 7, 10, 8 and 9. These are thueTNPSinh,
            // thueTNMienGiam, thueTNPNop, thueDaKeKhai and thueChenhLech. TK_LastTableIndex = 1 is
            // the group II section.
            tokhai.xuLy[0] = 1;
            tokhai.TotalGroup[0] = 1;
            tokhai.TotalColumn[0] = 12;
            tokhai.FieldType[0] = "0|0|1|1|1|1|1|1|1|1|1";
            tokhai.FieldName[0] = "maTNguyenI|donViTinhI|sanLuongI|giaThue1DViI|thueSuatI|mucThue1DViI|thueTNPSinhI|thueTNMienGiamI|thueDaKeKhaiI|thueChenhLechI|thueTNPNopI|tenTNguyenI";
            tokhai.FieldNameTotal[0] = "";
            tokhai.FieldNameTotalGroup[0] = "";
            tokhai.ColumnNumberCount[0] = "|";
            tokhai.TableID[0, 1] = 1;
            tokhai.CotCanTinh[0] = new SortedList();
            // Position 10 (thueTNPNopI) is the expression [6]-[7], that is thueTNPSinhI minus
            // thueTNMienGiamI.
            tokhai.CotCanTinh[0].Add(10, "[6]-[7]");
            // Position 11, tenTNguyenI, gets the expression "[0]", the resource code at position
            // 0.
            tokhai.CotCanTinh[0].Add(11, "[0]");
            tokhai.xuLy[1] = 1;
            tokhai.TotalGroup[1] = 1;
            tokhai.TotalColumn[1] = 12;
            tokhai.FieldType[1] = "0|0|1|1|1|1|1|1|1|1|1";
            tokhai.FieldName[1] = "maTNguyenII|donViTinhII|sanLuongII|giaThue1DViII|thueSuatII|mucThue1DViII|thueTNPSinhII|thueTNMienGiamII|thueDaKeKhaiII|thueChenhLechII|thueTNPNopII|tenTNguyenII";
            tokhai.FieldNameTotal[1] = "";
            tokhai.FieldNameTotalGroup[1] = "";
            tokhai.ColumnNumberCount[1] = "|";
            tokhai.TableID[1, 1] = 2;
            tokhai.CotCanTinh[1] = new SortedList();
            // Group II repeats group I's two expressions, because its field names are in the same
            // order.
            tokhai.CotCanTinh[1].Add(10, "[6]-[7]");
            tokhai.CotCanTinh[1].Add(11, "[0]");
            tokhai.xuLy[2] = 0;
            tokhai.TotalGroup[2] = 1;
            tokhai.TotalColumn[2] = 0;
            tokhai.FieldType[2] = "0|0|0|0|0|0";
            tokhai.FieldName[2] = "nguoiKy|ngayKy|htenNVienDLyThue|chungChiHNghe|chinhThuc|soLan";
            tokhai.FieldNameTotal[2] = "";
            tokhai.FieldNameTotalGroup[2] = "";
            tokhai.ColumnNumberCount[2] = "|";
            arrTokhai.Add(tokhai);

            // Tờ khai PL_TAIN_02
            Tokhai tokhai02_01 = new Tokhai(2)
            {
                NameFileDatabase = "Giải trình khai bổ sung, điều chỉnh 02_TAIN",
                Name = "SKHBS", Code = "", XMLFile = this.sPathFolderXML + @"\PL_KHBS_TAIN02_" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\PL_KHBS.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Footer.htm", TotalGroup = { [0] = 2 }, TotalColumn = { [0] = 5 }, isPhuLuc = 1, typePrint = 1
            };
            // The KHBS appendix has the same layout as the PHXD one; only the display name and XML
            // file name differ.
            tokhai02_01.xuLy[0] = 1;
            tokhai02_01.ColumnNumberCount[0] = "";
            tokhai02_01.FieldType[0] = "0|0|1|1|1";
            tokhai02_01.FieldName[0] = "tenDieuChinh|maDieuChinh|soDaKhai|soDieuChinh|soChenhLenh";
            tokhai02_01.FieldNameTotal[0] = "";
            tokhai02_01.FieldNameTotalGroup[0] = "";
            tokhai02_01.xuLy[1] = 0;
            tokhai02_01.ColumnNumberCount[0] = "";
            tokhai02_01.TotalGroup[1] = 1;
            tokhai02_01.TotalColumn[1] = 5;
            tokhai02_01.FieldType[1] = "0|1|1|0|1";
            tokhai02_01.FieldName[1] = "ngayLap|soNgayNopCham|soTienPhatNopCham|noiDungGThich|tongThueSauDChinh";
            tokhai02_01.FieldNameTotal[1] = "";
            tokhai02_01.FieldNameTotalGroup[1] = "";
            arrTokhai.Add(tokhai02_01);
        }

        /// <summary>
        /// Builds the 01/TAIN form, which has three resource tables (groups I, II and III) between
        /// a header section and a signer section, plus its KHBS appendix. It returns 2 through
        /// iReturn.
        /// </summary>
        private void InitToKhaiTAIN01(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            dbFile.name = "Tờ khai thuế Tài nguyên(01/TAIN)";
            iReturn = 2;
            // Tokhai(5) covers sections 0 to 4. TK_ColumnNumberCount "6|7|8" pairs the three
            // totals with thueTNPSinh, thueTNMienGiam and thueTNPNop. TK_LastTableIndex = 3 is the
            // group III section.
            Tokhai tokhai = new Tokhai(5)
            {
                SendType = "G4", NameFileDatabase = "Tờ khai thuế Tài nguyên(01/TAIN)", Name = "S01", Code = "01", XMLFile = this.sPathFolderXML + @"\01_TAIN_" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\01_TAIN.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\Footer.htm", isPhuLuc = 0, typePrint = 1
                , TK_FieldNameTotal = "tongThueTNPSinh|tongThueMienGiam|tongThuePNop", TK_ColumnNumberCount = "6|7|8", TK_LastTableIndex = 3
            };
            tokhai.xuLy[0] = 0;
            tokhai.TotalGroup[0] = 1;
            tokhai.TotalColumn[0] = 0;
            tokhai.FieldName[0] = "mstDLyThue";
            tokhai.FieldNameTotal[0] = "";
            tokhai.FieldNameTotalGroup[0] = "";
            tokhai.ColumnNumberCount[0] = "|";
            tokhai.xuLy[1] = 1;
            tokhai.TotalGroup[1] = 1;
            tokhai.TotalColumn[1] = 10;
            tokhai.FieldType[1] = "0|0|1|1|1|1|1|1|1";
            tokhai.FieldName[1] = "maTNguyenI|donViTinhI|sanLuongI|giaThue1DViI|thueSuatI|mucThue1DViI|thueTNPSinhI|thueTNMienGiamI|thueTNPNopI|tenTNguyenI";
            tokhai.FieldNameTotal[1] = "";
            tokhai.FieldNameTotalGroup[1] = "";
            tokhai.ColumnNumberCount[1] = "|";
            tokhai.TableID[1, 1] = 1;
            tokhai.CotCanTinh[1] = new SortedList();
            // Key 6 (thueTNPSinhI) has three pipe-separated parts. First comes a test on
            // mucThue1DViI [5]. Then come two amounts: sanLuong times mucThue1DVi, and sanLuong
            // times giaThue1DVi times thueSuat divided by 100.
            tokhai.CotCanTinh[1].Add(6, "[5]>0|[2]*[5]|[2]*[3]*[4]/100");
            // In this layout, position 8 is thueTNPNopI, so the subtraction lands two places
            // earlier than in 02/TAIN, which inserts thueDaKeKhai and thueChenhLech.
            tokhai.CotCanTinh[1].Add(8, "[6]-[7]");
            // Position 9 here is tenTNguyenI, and it gets "[0]", the resource code.
            tokhai.CotCanTinh[1].Add(9, "[0]");
            tokhai.xuLy[2] = 1;
            tokhai.TotalGroup[2] = 1;
            tokhai.TotalColumn[2] = 10;
            tokhai.FieldType[2] = "0|0|1|1|1|1|1|1|1";
            tokhai.FieldName[2] = "maTNguyenII|donViTinhII|sanLuongII|giaThue1DViII|thueSuatII|mucThue1DViII|thueTNPSinhII|thueTNMienGiamII|thueTNPNopII|tenTNguyenII";
            tokhai.FieldNameTotal[2] = "";
            tokhai.FieldNameTotalGroup[2] = "";
            tokhai.ColumnNumberCount[2] = "|";
            tokhai.TableID[2, 1] = 2;
            tokhai.CotCanTinh[2] = new SortedList();
            // Groups II and III reuse the same three expressions, because all three groups list
            // their fields in the same order.
            tokhai.CotCanTinh[2].Add(6, "[5]>0|[2]*[5]|[2]*[3]*[4]/100");
            tokhai.CotCanTinh[2].Add(8, "[6]-[7]");
            tokhai.CotCanTinh[2].Add(9, "[0]");
            tokhai.xuLy[3] = 1;
            tokhai.TotalGroup[3] = 1;
            tokhai.TotalColumn[3] = 10;
            tokhai.FieldType[3] = "0|0|1|1|1|1|1|1|1";
            tokhai.FieldName[3] = "maTNguyenIII|donViTinhIII|sanLuongIII|giaThue1DViIII|thueSuatIII|mucThue1DViIII|thueTNPSinhIII|thueTNMienGiamIII|thueTNPNopIII|tenTNguyenIII";
            tokhai.FieldNameTotal[3] = "";
            tokhai.FieldNameTotalGroup[3] = "";
            tokhai.ColumnNumberCount[3] = "|";
            tokhai.TableID[3, 1] = 3;
            tokhai.CotCanTinh[3] = new SortedList();
            tokhai.CotCanTinh[3].Add(6, "[5]>0|[2]*[5]|[2]*[3]*[4]/100");
            tokhai.CotCanTinh[3].Add(8, "[6]-[7]");
            tokhai.CotCanTinh[3].Add(9, "[0]");
            tokhai.xuLy[4] = 0;
            // This is the only section in the file with TotalGroup set to 0 rather than 1.
            tokhai.TotalGroup[4] = 0;
            tokhai.TotalColumn[4] = 0;
            tokhai.FieldType[4] = "0|0|0|0|0|0|0|0";
            // kyKKhaiText and lanPSinhText are on the signer section along with the agent, signer,
            // date and filing-type fields.
            tokhai.FieldName[4] = "htenNVienDLyThue|chungChiHNghe|nguoiKy|ngayKy|chinhThuc|BoSung|soLan|kyKKhaiText|lanPSinhText";
            tokhai.FieldNameTotal[4] = "";
            tokhai.FieldNameTotalGroup[4] = "";
            tokhai.ColumnNumberCount[4] = "|";
            arrTokhai.Add(tokhai);

            // Tờ khai PL_TAIN_01
            Tokhai tokhai01_01 = new Tokhai(2)
            {
                NameFileDatabase = "Giải trình khai bổ sung, điều chỉnh 01-TAIN",
                Name = "SKHBS", Code = "", XMLFile = this.sPathFolderXML + @"\PL_KHBS_TAIN01_" + sKy + "_Import.xml", HTMLFile = this.StartupPath + @"\HtmFile\PL_KHBS.htm", HeaderFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Header.htm", FooterFileHTML = this.StartupPath + @"\HtmFile\PhuLuc_Footer.htm", TotalGroup = { [0] = 2 }, TotalColumn = { [0] = 5 }, isPhuLuc = 1, typePrint = 1
            };
            // The appendix has the same KHBS layout as for 02/TAIN, with its own display name and
            // the XML name PL_KHBS_TAIN01_ plus sKy.
            tokhai01_01.xuLy[0] = 1;
            tokhai01_01.ColumnNumberCount[0] = "";
            tokhai01_01.FieldType[0] = "0|0|1|1|1";
            tokhai01_01.FieldName[0] = "tenDieuChinh|maDieuChinh|soDaKhai|soDieuChinh|soChenhLenh";
            tokhai01_01.FieldNameTotal[0] = "";
            tokhai01_01.FieldNameTotalGroup[0] = "";
            tokhai01_01.xuLy[1] = 0;
            tokhai01_01.ColumnNumberCount[0] = "";
            tokhai01_01.TotalGroup[1] = 1;
            tokhai01_01.TotalColumn[1] = 5;
            tokhai01_01.FieldType[1] = "0|1|1|0|1";
            tokhai01_01.FieldName[1] = "ngayLap|soNgayNopCham|soTienPhatNopCham|noiDungGThich|tongThueSauDChinh";
            tokhai01_01.FieldNameTotal[1] = "";
            tokhai01_01.FieldNameTotalGroup[1] = "";
            arrTokhai.Add(tokhai01_01);
        }
    }
}
