/*
 * Builds the import settings for one corporate income tax finalization return (TNDN 03) and its
 * appendices, and adds one Tokhai per form to the caller's list. Each Tokhai gets three things:
 * the XML file to read for period sKy under sPathFolderXML, an HTML template under StartupPath
 * with the shared Header.htm and Footer.htm, and one or more field groups. A group is the set of
 * array slots that share one index: a pipe-separated FieldName list, a flag xuLy, and, for
 * repeating tables, TotalColumn, TableID and optional total columns. The main declaration is added
 * first and the appendices follow in a fixed order. The method sets dbFile.name on the instance,
 * and iReturn ends as the list's count.
 */
using System.Collections.Generic;
using BrileRa;

namespace ImportPDF
{
    /// <summary>
    ///  Import du lieu tai XML
    /// </summary>
    public partial class clsImportPDF
    {
        #region ======= Tài chính doanh nghiệp ======== 
        /// <summary>
        /// arrTokhai is appended to and never cleared, so iReturn counts the entries already in the
        /// list plus the fourteen added here. An empty list gives 14, and a list that held 2 gives
        /// 16. sTypeTK is accepted but not read below.
        /// </summary>
        private void InitQToanTNDN03(ref int iReturn, string sTypeTK, string sKy, ref List<Tokhai> arrTokhai)
        {
            // This writes to a field of the enclosing instance before any form is built, so each
            // call replaces the name left by an earlier Init call on the same object.
            dbFile.name = "Tờ khai TNDN 03";
            // iReturn is a ref parameter, so the caller sees 1 from here on; it is replaced by the
            // list count only on the last line, after every form has been added.
            iReturn = 1;
            #region To khai
            // The constructor argument 6 matches the six group slots, 0 through 5, filled below.
            // The other forms follow the same pattern (1, 2 or 11), so keep the argument and the
            // highest index in step when adding a group.
            Tokhai tk = new Tokhai(6);
            // SendType and a non-empty Code are set only on this main declaration; every appendix
            // below sets Code to "" and leaves SendType alone.
            tk.SendType = "G2";
            tk.NameFileDatabase = "Tờ khai thuế TNDN 03";
            tk.Name = "S03";
            tk.Code = "01";
            // The path is the output folder, a fixed form stem, the period and a suffix. For
            // example, with sPathFolderXML "C:\Out" and sKy "K1" the result is
            // "C:\Out\03_TNDN_K1_Import.xml".
            tk.XMLFile = sPathFolderXML + @"\03_TNDN_" + sKy + "_Import.xml";
            tk.HTMLFile = StartupPath + @"\HtmFile\03_TNDN.htm";
            tk.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            tk.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            // isPhuLuc is 0 only here; every appendix below sets it to 1, which is how the main
            // form and the appendices are told apart in the list.
            tk.isPhuLuc = 0;
            tk.typePrint = 0;
            // Groups with xuLy 0 in this method get no TableID, and groups with xuLy 1 always get
            // one, so the flag and TableID must be changed together.
            tk.xuLy[0] = 0;
            tk.TotalGroup[0] = 1;
            tk.TotalColumn[0] = 0;
            tk.FieldName[0] = "mstDLyThue";
            tk.FieldNameTotal[0] = "";
            tk.FieldNameTotalGroup[0] = "";
            // Groups on this form that have no totals keep FieldNameTotal and FieldNameTotalGroup
            // empty and hold a bare separator in ColumnNumberCount. This applies to slots 0
            // through 5 alike.
            tk.ColumnNumberCount[0] = "|";
            tk.xuLy[1] = 0;
            tk.TotalGroup[1] = 1;
            tk.TotalColumn[1] = 0;
            // Group 1 is the only group of the main declaration that sets FieldType, and it sets
            // it to "".
            tk.FieldType[1] = "";
            // Thirty names share this one group: ctA1, ctB1–ctB14, ctC1–ctC11, ctD, ctE, ctE1 and
            // ctE2. Since xuLy is 0 they are listed as plain fields, not table columns.
            tk.FieldName[1] = "ctA1|ctB1|ctB2|ctB3|ctB4|ctB5|ctB6|ctB7|ctB8|ctB9|ctB10|ctB11|ctB12|ctB13|ctB14|ctC1|ctC2|ctC3|ctC4|ctC5|ctC6|ctC7|ctC8|ctC9|ctC10|ctC11|ctD|ctE|ctE1|ctE2";
            tk.FieldNameTotal[1] = "";
            tk.FieldNameTotalGroup[1] = "";
            tk.ColumnNumberCount[1] = "|";
            tk.xuLy[2] = 0;
            tk.TotalGroup[2] = 1;
            tk.TotalColumn[2] = 0;
            tk.FieldName[2] = "checkGiaHan";
            tk.FieldNameTotal[2] = "";
            tk.FieldNameTotalGroup[2] = "";
            tk.ColumnNumberCount[2] = "|";
            // Group 3 is the only group of the main declaration with xuLy 1. Its TotalColumn of 1
            // equals its single field name, and it is the only group here given a TableID.
            tk.xuLy[3] = 1;
            tk.TotalGroup[3] = 1;
            tk.TotalColumn[3] = 1;
            tk.FieldName[3] = "tenDocument";
            tk.FieldNameTotal[3] = "";
            tk.FieldNameTotalGroup[3] = "";
            tk.ColumnNumberCount[3] = "|";
            // Across this method only the second index 1 of TableID is ever written.
            tk.TableID[3, 1] = 2;
            // Group 4 sets no TotalGroup or TotalColumn, unlike slots 0–3, so those two slots keep
            // whatever values Tokhai gives them at construction.
            tk.xuLy[4] = 0;
            tk.FieldName[4] = "giaHan";
            tk.FieldNameTotal[4] = "";
            tk.FieldNameTotalGroup[4] = "";
            tk.ColumnNumberCount[4] = "|";
            tk.xuLy[5] = 0;
            // giaHan appears both here and alone in group 4, so renaming it means editing both
            // slots.
            tk.FieldName[5] = "htenNVienDLyThue|nguoiKy|chungChiHNghe|ngayKy|chinhThuc|giaHan|soLan|nganhNgheKD|maLyDoGiaHan";
            tk.FieldNameTotal[5] = "";
            tk.FieldNameTotalGroup[5] = "";
            tk.ColumnNumberCount[5] = "|";
            // Adding the main declaration first puts it at the list position the caller's list had
            // on entry, ahead of all appendices.
            arrTokhai.Add(tk);
            #endregion
            #region PL 03-1A/TNDN
            // The appendices 03-1A through 03-2B each have one group, slot 0, and set only
            // FieldType, FieldName and xuLy for it. They have no TotalGroup, TotalColumn or
            // TableID.
            Tokhai pl03_1A = new Tokhai(1);
            pl03_1A.NameFileDatabase = "Phu luc 03-1A/TNDN";
            pl03_1A.Name = "S03-1A";
            pl03_1A.Code = "";
            // Appendix XML and HTML files share the stem PL03_<code>_TNDN, with
            // _<period>_Import.xml added for the data file.
            pl03_1A.XMLFile = sPathFolderXML + @"\PL03_1A_TNDN_" + sKy + "_Import.xml";
            pl03_1A.HTMLFile = StartupPath + @"\HtmFile\PL03_1A_TNDN.htm";
            pl03_1A.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_1A.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_1A.isPhuLuc = 1;
            pl03_1A.typePrint = 0;
            pl03_1A.FieldType[0] = "";
            // Nineteen names, ct01 to ct19, each with the _pluc03_1A suffix, read as plain fields
            // since xuLy is 0.
            pl03_1A.FieldName[0] = "ct01_pluc03_1A|ct02_pluc03_1A|ct03_pluc03_1A|ct04_pluc03_1A|ct05_pluc03_1A|ct06_pluc03_1A|ct07_pluc03_1A|ct08_pluc03_1A|ct09_pluc03_1A|ct10_pluc03_1A|ct11_pluc03_1A|ct12_pluc03_1A|ct13_pluc03_1A|ct14_pluc03_1A|ct15_pluc03_1A|ct16_pluc03_1A|ct17_pluc03_1A|ct18_pluc03_1A|ct19_pluc03_1A";
            pl03_1A.xuLy[0] = 0;
            arrTokhai.Add(pl03_1A);
            #endregion
            #region PL 03-1B/TNDN
            Tokhai pl03_1B = new Tokhai(1);
            pl03_1B.NameFileDatabase = "Phu luc 03-1B/TNDN";
            pl03_1B.Name = "S03-1B";
            pl03_1B.Code = "";
            pl03_1B.XMLFile = sPathFolderXML + @"\PL03_1B_TNDN_" + sKy + "_Import.xml";
            pl03_1B.HTMLFile = StartupPath + @"\HtmFile\PL03_1B_TNDN.htm";
            pl03_1B.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_1B.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_1B.isPhuLuc = 1;
            pl03_1B.typePrint = 0;
            pl03_1B.FieldType[0] = "";
            // Sixteen names, ct01 to ct16, with the _pluc03_1B suffix.
            pl03_1B.FieldName[0] = "ct01_pluc03_1B|ct02_pluc03_1B|ct03_pluc03_1B|ct04_pluc03_1B|ct05_pluc03_1B|ct06_pluc03_1B|ct07_pluc03_1B|ct08_pluc03_1B|ct09_pluc03_1B|ct10_pluc03_1B|ct11_pluc03_1B|ct12_pluc03_1B|ct13_pluc03_1B|ct14_pluc03_1B|ct15_pluc03_1B|ct16_pluc03_1B";
            pl03_1B.xuLy[0] = 0;
            arrTokhai.Add(pl03_1B);
            #endregion
            #region PL 03-1C/TNDN
            Tokhai pl03_1C = new Tokhai(1);
            pl03_1C.NameFileDatabase = "Phu luc 03-1C/TNDN";
            pl03_1C.Name = "S03-1C";
            pl03_1C.Code = "";
            pl03_1C.XMLFile = sPathFolderXML + @"\PL03_1C_TNDN_" + sKy + "_Import.xml";
            pl03_1C.HTMLFile = StartupPath + @"\HtmFile\PL03_1C_TNDN.htm";
            pl03_1C.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_1C.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_1C.isPhuLuc = 1;
            pl03_1C.typePrint = 0;
            pl03_1C.FieldType[0] = "";
            // Twenty-eight names, ct01 to ct28, with the _pluc03_1C suffix.
            pl03_1C.FieldName[0] = "ct01_pluc03_1C|ct02_pluc03_1C|ct03_pluc03_1C|ct04_pluc03_1C|ct05_pluc03_1C|ct06_pluc03_1C|ct07_pluc03_1C|ct08_pluc03_1C|ct09_pluc03_1C|ct10_pluc03_1C|ct11_pluc03_1C|ct12_pluc03_1C|ct13_pluc03_1C|ct14_pluc03_1C|ct15_pluc03_1C|ct16_pluc03_1C|ct17_pluc03_1C|ct18_pluc03_1C|ct19_pluc03_1C|ct20_pluc03_1C|ct21_pluc03_1C|ct22_pluc03_1C|ct23_pluc03_1C|ct24_pluc03_1C|ct25_pluc03_1C|ct26_pluc03_1C|ct27_pluc03_1C|ct28_pluc03_1C";
            pl03_1C.xuLy[0] = 0;
            arrTokhai.Add(pl03_1C);
            #endregion
            #region PL 03-2A/TNDN
            Tokhai pl03_2A = new Tokhai(1);
            pl03_2A.NameFileDatabase = "Phu luc 03-2A/TNDN";
            pl03_2A.Name = "S03-2A";
            pl03_2A.Code = "";
            pl03_2A.XMLFile = sPathFolderXML + @"\PL03_2A_TNDN_" + sKy + "_Import.xml";
            pl03_2A.HTMLFile = StartupPath + @"\HtmFile\PL03_2A_TNDN.htm";
            pl03_2A.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_2A.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_2A.isPhuLuc = 1;
            pl03_2A.typePrint = 0;
            pl03_2A.FieldType[0] = "";
            // Twenty-nine names: ct1–ct5 for each of dong1 to dong5, then only ct2–ct5 for dong6.
            // The grid is kept as one flat field list because xuLy is 0.
            pl03_2A.FieldName[0] = "ct1_dong1_pluc03_2A|ct2_dong1_pluc03_2A|ct3_dong1_pluc03_2A|ct4_dong1_pluc03_2A|ct5_dong1_pluc03_2A|ct1_dong2_pluc03_2A|ct2_dong2_pluc03_2A|ct3_dong2_pluc03_2A|ct4_dong2_pluc03_2A|ct5_dong2_pluc03_2A|ct1_dong3_pluc03_2A|ct2_dong3_pluc03_2A|ct3_dong3_pluc03_2A|ct4_dong3_pluc03_2A|ct5_dong3_pluc03_2A|ct1_dong4_pluc03_2A|ct2_dong4_pluc03_2A|ct3_dong4_pluc03_2A|ct4_dong4_pluc03_2A|ct5_dong4_pluc03_2A|ct1_dong5_pluc03_2A|ct2_dong5_pluc03_2A|ct3_dong5_pluc03_2A|ct4_dong5_pluc03_2A|ct5_dong5_pluc03_2A|ct2_dong6_pluc03_2A|ct3_dong6_pluc03_2A|ct4_dong6_pluc03_2A|ct5_dong6_pluc03_2A";
            pl03_2A.xuLy[0] = 0;
            arrTokhai.Add(pl03_2A);
            #endregion
            #region PL 03-2B/TNDN
            Tokhai pl03_2B = new Tokhai(1);
            pl03_2B.NameFileDatabase = "Phu luc 03-2B/TNDN";
            pl03_2B.Name = "S03-2B";
            pl03_2B.Code = "";
            pl03_2B.XMLFile = sPathFolderXML + @"\PL03_2B_TNDN_" + sKy + "_Import.xml";
            pl03_2B.HTMLFile = StartupPath + @"\HtmFile\PL03_2B_TNDN.htm";
            pl03_2B.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_2B.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_2B.isPhuLuc = 1;
            pl03_2B.typePrint = 0;
            pl03_2B.FieldType[0] = "";
            // This uses the same 29-name layout as 03-2A with the _pluc03_2B suffix, including the
            // missing ct1 on dong6.
            pl03_2B.FieldName[0] = "ct1_dong1_pluc03_2B|ct2_dong1_pluc03_2B|ct3_dong1_pluc03_2B|ct4_dong1_pluc03_2B|ct5_dong1_pluc03_2B|ct1_dong2_pluc03_2B|ct2_dong2_pluc03_2B|ct3_dong2_pluc03_2B|ct4_dong2_pluc03_2B|ct5_dong2_pluc03_2B|ct1_dong3_pluc03_2B|ct2_dong3_pluc03_2B|ct3_dong3_pluc03_2B|ct4_dong3_pluc03_2B|ct5_dong3_pluc03_2B|ct1_dong4_pluc03_2B|ct2_dong4_pluc03_2B|ct3_dong4_pluc03_2B|ct4_dong4_pluc03_2B|ct5_dong4_pluc03_2B|ct1_dong5_pluc03_2B|ct2_dong5_pluc03_2B|ct3_dong5_pluc03_2B|ct4_dong5_pluc03_2B|ct5_dong5_pluc03_2B|ct2_dong6_pluc03_2B|ct3_dong6_pluc03_2B|ct4_dong6_pluc03_2B|ct5_dong6_pluc03_2B";
            pl03_2B.xuLy[0] = 0;
            arrTokhai.Add(pl03_2B);
            #endregion
            #region PL 03-3A/TNDN
            Tokhai pl03_3A = new Tokhai(1);
            pl03_3A.NameFileDatabase = "Phu luc 03-3A/TNDN";
            pl03_3A.Name = "S03-3A";
            pl03_3A.Code = "";
            pl03_3A.XMLFile = sPathFolderXML + @"\PL03_3A_TNDN_" + sKy + "_Import.xml";
            pl03_3A.HTMLFile = StartupPath + @"\HtmFile\PL03_3A_TNDN.htm";
            pl03_3A.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_3A.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_3A.isPhuLuc = 1;
            pl03_3A.typePrint = 0;
            // 03-3A is the first appendix set up as a repeating table: xuLy 1, one TotalGroup and
            // TableID 1.
            pl03_3A.TotalGroup[0] = 1;
            // The value 27 equals the number of names below, counted as 11 ct01 items, 7 incentive
            // and exemption fields, 4 ct03 items and 5 ct04 items (11 + 7 + 4 + 5 = 27). Every
            // xuLy 1 group in this method keeps TotalColumn equal to its name count.
            pl03_3A.TotalColumn[0] = 27;
            pl03_3A.FieldType[0] = "";
            pl03_3A.FieldName[0] = "ct01_1_pluc03_4A|ct01_2_pluc03_4A|ct01_3_pluc03_4A|ct01_4_pluc03_4A|ct01_5_pluc03_4A|ct01_6_pluc03_4A|ct01_7_pluc03_4A|ct01_8_pluc03_4A|ct01_9_pluc03_4A|ct01_10_pluc03_4A|ct01_11_pluc03_4A|thueSuatUuDai_pluc03_4A|thoiGianUuDai_pluc03_4A|namBDauUuDai_pluc03_4A|thoiGianMienThue_pluc03_4A|namBDauMienThue_pluc03_4A|thoiGianThue50_pluc03_4A|namBDauThue50_pluc03_4A|ct03_1_pluc03_4A|ct03_2_pluc03_4A|ct03_3_pluc03_4A|ct03_4_pluc03_4A|ct04_1_pluc03_4A|ct04_2_pluc03_4A|ct04_3_pluc03_4A|ct04_4_pluc03_4A|ct04_5_pluc03_4A";
            pl03_3A.xuLy[0] = 1;
            pl03_3A.TableID[0, 1] = 1;
            arrTokhai.Add(pl03_3A);
            #endregion
            #region PL 03-3B/TNDN
            Tokhai pl03_3B = new Tokhai(1);
            pl03_3B.NameFileDatabase = "Phu luc 03-3B/TNDN";
            pl03_3B.Name = "S03-3B";
            pl03_3B.Code = "";
            pl03_3B.XMLFile = sPathFolderXML + @"\PL03_3B_TNDN_" + sKy + "_Import.xml";
            pl03_3B.HTMLFile = StartupPath + @"\HtmFile\PL03_3B_TNDN.htm";
            pl03_3B.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_3B.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_3B.isPhuLuc = 1;
            pl03_3B.typePrint = 0;
            pl03_3B.TotalGroup[0] = 1;
            // The value 29 is counted as 7 ct01 items, 3 hangMucDTu, 1 date, 7 rate and period
            // fields, 4 ct03, 3 ct04 and 4 ct05 items (7 + 3 + 1 + 7 + 4 + 3 + 4 = 29).
            pl03_3B.TotalColumn[0] = 29;
            pl03_3B.FieldType[0] = "";
            pl03_3B.FieldName[0] = "ct01_1_pluc03_4B|ct01_2_pluc03_4B|ct01_3_pluc03_4B|ct01_4_pluc03_4B|ct01_5_pluc03_4B|ct01_6_pluc03_4B|ct01_7_pluc03_4B|hangMucDTu1_pluc04_4B|hangMucDTu2_pluc04_4B|hangMucDTu3_pluc04_4B|ngayBDMGiamThue_pluc04_4B|thueSuat_pluc03_4B|thoiGianUuDai_pluc03_4B|namBDauUuDai_pluc03_4B|thoiGianMienThue_pluc03_4B|namBDauMienThue_pluc03_4B|thoiGianThue50_pluc03_4B|namBDauThue50_pluc03_4B|ct03_1_pluc03_4B|ct03_2_pluc03_4B|ct03_3_pluc03_4B|ct03_4_pluc03_4B|ct04_1_pluc03_4B|ct04_2_pluc03_4B|ct04_3_pluc03_4B|ct05_1_pluc03_4B|ct05_2_pluc03_4B|ct05_3_pluc03_4B|ct05_4_pluc03_4B";
            pl03_3B.xuLy[0] = 1;
            pl03_3B.TableID[0, 1] = 1;
            arrTokhai.Add(pl03_3B);
            #endregion
            #region PL 03-3C/TNDN
            Tokhai pl03_3C = new Tokhai(1);
            pl03_3C.NameFileDatabase = "Phu luc 03-3C/TNDN";
            pl03_3C.Name = "S03-3C";
            pl03_3C.Code = "";
            pl03_3C.XMLFile = sPathFolderXML + @"\PL03_3C_TNDN_" + sKy + "_Import.xml";
            pl03_3C.HTMLFile = StartupPath + @"\HtmFile\PL03_3C_TNDN.htm";
            pl03_3C.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_3C.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_3C.isPhuLuc = 1;
            pl03_3C.typePrint = 0;
            pl03_3C.TotalGroup[0] = 1;
            // The value 14 is counted as 8 ct01 items, 2 ct02 items and 4 ct03 items.
            pl03_3C.TotalColumn[0] = 14;
            pl03_3C.FieldType[0] = "";
            pl03_3C.FieldName[0] = "ct01_1_pluc03_4C|ct01_2_pluc03_4C|ct01_3_pluc03_4C|ct01_4_pluc03_4C|ct01_5_pluc03_4C|ct01_6_pluc03_4C|ct01_7_pluc03_4C|ct01_8_pluc03_4C|ct02_1_pluc03_4C|ct02_2_pluc03_4C|ct03_1_pluc03_4C|ct03_2_pluc03_4C|ct03_3_pluc03_4C|ct03_4_pluc03_4C";
            pl03_3C.xuLy[0] = 1;
            pl03_3C.TableID[0, 1] = 1;
            arrTokhai.Add(pl03_3C);
            #endregion
            #region PL 03-4/TNDN
            Tokhai pl04 = new Tokhai(1);
            pl04.NameFileDatabase = "Phu luc 04/TNDN";
            pl04.Name = "S03-4";
            pl04.Code = "";
            pl04.XMLFile = sPathFolderXML + @"\PL03_4_TNDN_" + sKy + "_Import.xml";
            pl04.HTMLFile = StartupPath + @"\HtmFile\PL03_4_TNDN.htm";
            pl04.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl04.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl04.isPhuLuc = 1;
            // typePrint is 1 only on this appendix and on PL05; every other form in this method
            // sets 0.
            pl04.typePrint = 1;
            pl04.TotalGroup[0] = 1;
            // The value 11 equals the eleven names listed next, from tenDiaChi to thueDcKTru.
            pl04.TotalColumn[0] = 11;
            pl04.FieldType[0] = "";
            pl04.FieldName[0] = "tenDiaChi_pluc03_5|tnhap_NTe_pluc03_5|tnhap_TenNTe_pluc03_5|tnhap_VND_pluc03_5|thueDNop_NTe_pluc03_5|thueDNop_VND_pluc03_5|tnhapCThue_NTe_pluc03_5|tnhapCThue_VND_pluc03_5|thueSuat_pluc03_5|thuePhaiNop_pluc03_5|thueDcKTru_pluc03_5";
            pl04.xuLy[0] = 1;
            // This appendix is the only single-group one with totals. Each total name pairs by
            // position with an entry of ColumnNumberCount and FieldNameTotalGroup, so all three
            // strings must hold the same count, eight here.
            pl04.FieldNameTotal[0] = "tongTnhap_NTe_pluc03_5|tongTnhap_VND_pluc03_5|tongThueDNop_NTe_pluc03_5|tongThueDNop_VND_pluc03_5|tongTnhapCThue_NTe_pluc03_5|tongTnhapCThue_VND_pluc03_5|tongThuePhaiNop_pluc03_5|tongThueDcKTru_pluc03_5";
            pl04.FieldNameTotalGroup[0] = "1|1|1|1|1|1|1|1";
            // Each entry reads as a zero-based index into FieldName. For example, 1 is tnhap_NTe
            // for tongTnhap_NTe, 3 is tnhap_VND, and 9 and 10 are thuePhaiNop and thueDcKTru.
            // Columns 0, 2 and 8 (name, currency name, rate) get no total.
            pl04.ColumnNumberCount[0] = "1|3|4|5|6|7|9|10";
            pl04.TableID[0, 1] = 1;
            arrTokhai.Add(pl04);
            #endregion
            #region PL 03-5/TNDN
            Tokhai pl03_5 = new Tokhai(1);
            pl03_5.NameFileDatabase = "Phu luc 03_5/TNDN";
            pl03_5.Name = "S03-5";
            pl03_5.Code = "";
            pl03_5.XMLFile = sPathFolderXML + @"\PL03_5_TNDN_" + sKy + "_Import.xml";
            pl03_5.HTMLFile = StartupPath + @"\HtmFile\PL03_5_TNDN.htm";
            pl03_5.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl03_5.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl03_5.isPhuLuc = 1;
            pl03_5.typePrint = 0;
            pl03_5.TotalGroup[0] = 1;
            pl03_5.TotalColumn[0] = 11;
            pl03_5.FieldType[0] = "";
            // Eighteen names, ct01 to ct18, each with the _pluc03_3 suffix. xuLy is 0 and no
            // TableID is set, so the form is not set up as a table.
            pl03_5.FieldName[0] = "ct01_pluc03_3|ct02_pluc03_3|ct03_pluc03_3|ct04_pluc03_3|ct05_pluc03_3|ct06_pluc03_3|ct07_pluc03_3|ct08_pluc03_3|ct09_pluc03_3|ct10_pluc03_3|ct11_pluc03_3|ct12_pluc03_3|ct13_pluc03_3|ct14_pluc03_3|ct15_pluc03_3|ct16_pluc03_3|ct17_pluc03_3|ct18_pluc03_3";
            pl03_5.xuLy[0] = 0;
            arrTokhai.Add(pl03_5);
            #endregion
            #region PL 05/TNDN
            // Two groups: slot 0 holds plain fields for the whole enterprise and the head office,
            // and slot 1 is a repeating table for dependent units.
            Tokhai pl05 = new Tokhai(2);
            pl05.NameFileDatabase = "Phu luc 05/TNDN";
            pl05.Name = "S03-05";
            pl05.Code = "";
            pl05.XMLFile = sPathFolderXML + @"\PL05_TNDN_" + sKy + "_Import.xml";
            pl05.HTMLFile = StartupPath + @"\HtmFile\PL05_TNDN.htm";
            pl05.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl05.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl05.isPhuLuc = 1;
            pl05.typePrint = 1;
            pl05.TotalGroup[0] = 1;
            // The value 18 is counted as 8 whole-enterprise fields plus 10 head-office fields,
            // from ten_TruSoChinh to maSoThue_TruSoChinh.
            pl05.TotalColumn[0] = 18;
            pl05.FieldType[0] = "";
            pl05.FieldName[0] = "tyLePhanBo_ToanDN|soThueTamNopQI_ToanDN|soThueTamNopQII_ToanDN|soThueTamNopQIII_ToanDN|soThueTamNopQIV_ToanDN|soThueTamNop4Q_ToanDN|soThuePhaiNop4Q_ToanDN|soThueConPhaiNop_ToanDN|ten_TruSoChinh|tyLePhanBo_TruSoChinh|soThueTamNopQI_TruSoChinh|soThueTamNopQII_TruSoChinh|soThueTamNopQIII_TruSoChinh|soThueTamNopQIV_TruSoChinh|soThueTamNop4Q_TruSoChinh|soThuePhaiNop4Q_TruSoChinh|soThueConPhaiNop_TruSoChinh|maSoThue_TruSoChinh";
            pl05.xuLy[0] = 0;
            pl05.TotalGroup[1] = 1;
            // The value 11 equals one dependent-unit row, from tenDiaPhuong to maSoThue.
            pl05.TotalColumn[1] = 11;
            pl05.FieldType[1] = "";
            pl05.FieldName[1] = "tenDiaPhuong_DNPhuThuoc|ten_DNPhuThuoc|tyLePhanBo_DNPhuThuoc|soThueTamNopQI_DNPhuThuoc|soThueTamNopQII_DNPhuThuoc|soThueTamNopQIII_DNPhuThuoc|soThueTamNopQIV_DNPhuThuoc|soThueTamNop4Q_DNPhuThuoc|soThuePhaiNop4Q_DNPhuThuoc|soThueConPhaiNop_DNPhuThuoc|maSoThue_DNPhuThuoc";
            pl05.xuLy[1] = 1;
            // Only group 1 is a table here, and it gets table number 2; group 0 has no TableID.
            pl05.TableID[1, 1] = 2;
            arrTokhai.Add(pl05);
            #endregion
            #region PL 03-6/TNDN
            Tokhai pl06 = new Tokhai(2);
            pl06.NameFileDatabase = "Phu luc 06/TNDN";
            pl06.Name = "S03-6";
            pl06.Code = "";
            pl06.XMLFile = sPathFolderXML + @"\PL03_6_TNDN_" + sKy + "_Import.xml";
            pl06.HTMLFile = StartupPath + @"\HtmFile\PL03_6_TNDN.htm";
            pl06.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl06.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl06.isPhuLuc = 1;
            pl06.typePrint = 0;
            pl06.TotalGroup[0] = 1;
            pl06.TotalColumn[0] = 2;
            pl06.FieldType[0] = "";
            // Slot 0 holds two plain fields, and its TotalColumn of 2 matches them.
            pl06.FieldName[0] = "mucTrichLap|soTienTrichLap";
            pl06.xuLy[0] = 0;

            pl06.TotalGroup[1] = 1;
            pl06.TotalColumn[1] = 6;
            pl06.FieldType[1] = "";
            // Six columns per row, indexed 0 to 5, from namTrLap to soTienTrLap_KySau.
            pl06.FieldName[1] = "namTrLap|mucTrLap_KyNay|soTienTrLap_KyNay|soTienSDung_KyNay|soTienTrLap_KyTruoc|soTienTrLap_KySau";
            pl06.xuLy[1] = 1;
            pl06.FieldNameTotal[1] = "tongTienTrLap_KyNay|tongTienSDung_KyNay|tongTienTrLap_KyTruoc|tongTienTrLap_KySau";
            // The value 1 is the group within this row set (TotalGroup 1) that the totals close,
            // not the table number TableID[1, 1] below.
            pl06.FieldNameTotalGroup[1] = "1|1|1|1";
            // Zero-based, 2 through 5 pick soTienTrLap_KyNay, soTienSDung_KyNay,
            // soTienTrLap_KyTruoc and soTienTrLap_KySau for the four totals in order. Columns 0
            // and 1 (year and rate) are not totalled.
            pl06.ColumnNumberCount[1] = "2|3|4|5";
            pl06.TableID[1, 1] = 2;
            arrTokhai.Add(pl06);
            #endregion
            #region Phu luc 07-GCN_01_QLT
            // Eleven groups use slots 0 to 10. The XML and HTML stem PL_GCN_01_QLT does not follow
            // the PL03_ pattern even though Name is S03-7, so search by that stem to find its
            // files.
            Tokhai pl07 = new Tokhai(11);
            pl07.NameFileDatabase = "Phu luc 07/TNDN";
            pl07.Name = "S03-7";
            pl07.Code = "";
            pl07.XMLFile = sPathFolderXML + @"\PL_GCN_01_QLT_" + sKy + "_Import.xml";
            pl07.HTMLFile = StartupPath + @"\HtmFile\PL_GCN_01_QLT.htm";
            pl07.HeaderFileHTML = StartupPath + @"\HtmFile\Header.htm";
            pl07.FooterFileHTML = StartupPath + @"\HtmFile\Footer.htm";
            pl07.isPhuLuc = 1;
            pl07.typePrint = 0;
            pl07.TotalGroup[0] = 1;
            pl07.TotalColumn[0] = 2;
            pl07.FieldType[0] = "";
            // Slot 0 holds three plain fields with xuLy 0 and no TableID.
            pl07.FieldName[0] = "donViTien|tongGTriDThu_ctI|tongGTriCPhi_ctI";
            pl07.xuLy[0] = 0;

            pl07.TotalGroup[1] = 1;
            pl07.TotalColumn[1] = 5;
            pl07.FieldType[1] = "";
            // Groups 1 through 9 share one five-column shape: name, revenue value, cost value,
            // revenue method and cost method. Only the section suffix changes, ctII_1_1 through
            // ctII_2_5_2.
            pl07.FieldName[1] = "tenLienKet_ctII_1_1|gtriDThu_ctII_1_1|gtriCPhi_ctII_1_1|pphapDThu_ctII_1_1|pphapCPhi_ctII_1_1";
            pl07.xuLy[1] = 1;
            // From here on, each group's table number is its index plus one. Each group is a
            // row set of its own, so its FieldNameTotalGroup is 1.
            pl07.TableID[1, 1] = 2;
            pl07.FieldNameTotal[1] = "tongGTriDThu_ctII_1_1|tongGTriCPhi_ctII_1_1";
            pl07.FieldNameTotalGroup[1] = "1|1";
            // Indexes 1 and 2 select gtriDThu and gtriCPhi, pairing them with tongGTriDThu and
            // tongGTriCPhi in that order.
            pl07.ColumnNumberCount[1] = "1|2";

            pl07.TotalGroup[2] = 1;
            pl07.TotalColumn[2] = 5;
            pl07.FieldType[2] = "";
            pl07.FieldName[2] = "tenLienKet_ctII_1_2|gtriDThu_ctII_1_2|gtriCPhi_ctII_1_2|pphapDThu_ctII_1_2|pphapCPhi_ctII_1_2";
            pl07.xuLy[2] = 1;
            pl07.TableID[2, 1] = 3;
            pl07.FieldNameTotal[2] = "tongGTriDThu_ctII_1_2|tongGTriCPhi_ctII_1_2";
            pl07.FieldNameTotalGroup[2] = "1|1";
            // Section ctII_1_2 is laid out the same way, with totals on the same two columns.
            pl07.ColumnNumberCount[2] = "1|2";

            pl07.TotalGroup[3] = 1;
            pl07.TotalColumn[3] = 5;
            pl07.FieldType[3] = "";
            pl07.FieldName[3] = "tenLienKet_ctII_2_1|gtriDThu_ctII_2_1|gtriCPhi_ctII_2_1|pphapDThu_ctII_2_1|pphapCPhi_ctII_2_1";
            pl07.xuLy[3] = 1;
            pl07.TableID[3, 1] = 4;
            pl07.FieldNameTotal[3] = "tongGTriDThu_ctII_2_1|tongGTriCPhi_ctII_2_1";
            pl07.FieldNameTotalGroup[3] = "1|1";
            pl07.ColumnNumberCount[3] = "1|2";

            pl07.TotalGroup[4] = 1;
            pl07.TotalColumn[4] = 5;
            pl07.FieldType[4] = "";
            pl07.FieldName[4] = "tenLienKet_ctII_2_2|gtriDThu_ctII_2_2|gtriCPhi_ctII_2_2|pphapDThu_ctII_2_2|pphapCPhi_ctII_2_2";
            pl07.xuLy[4] = 1;
            pl07.TableID[4, 1] = 5;
            pl07.FieldNameTotal[4] = "tongGTriDThu_ctII_2_2|tongGTriCPhi_ctII_2_2";
            pl07.FieldNameTotalGroup[4] = "1|1";
            // Section ctII_2_2 repeats the pattern, giving table number 5 for slot 4.
            pl07.ColumnNumberCount[4] = "1|2";

            pl07.TotalGroup[5] = 1;
            pl07.TotalColumn[5] = 5;
            pl07.FieldType[5] = "";
            pl07.FieldName[5] = "tenLienKet_ctII_2_3|gtriDThu_ctII_2_3|gtriCPhi_ctII_2_3|pphapDThu_ctII_2_3|pphapCPhi_ctII_2_3";
            pl07.xuLy[5] = 1;
            pl07.TableID[5, 1] = 6;
            pl07.FieldNameTotal[5] = "tongGTriDThu_ctII_2_3|tongGTriCPhi_ctII_2_3";
            pl07.FieldNameTotalGroup[5] = "1|1";
            pl07.ColumnNumberCount[5] = "1|2";

            pl07.TotalGroup[6] = 1;
            pl07.TotalColumn[6] = 5;
            pl07.FieldType[6] = "";
            // Here the section suffix gains a third level, ctII_2_4_1; the field layout stays the
            // same as the groups above.
            pl07.FieldName[6] = "tenLienKet_ctII_2_4_1|gtriDThu_ctII_2_4_1|gtriCPhi_ctII_2_4_1|pphapDThu_ctII_2_4_1|pphapCPhi_ctII_2_4_1";
            pl07.xuLy[6] = 1;
            pl07.TableID[6, 1] = 7;
            pl07.FieldNameTotal[6] = "tongGTriDThu_ctII_2_4_1|tongGTriCPhi_ctII_2_4_1";
            pl07.FieldNameTotalGroup[6] = "1|1";
            pl07.ColumnNumberCount[6] = "1|2";

            pl07.TotalGroup[7] = 1;
            pl07.TotalColumn[7] = 5;
            pl07.FieldType[7] = "";
            pl07.FieldName[7] = "tenLienKet_ctII_2_4_2|gtriDThu_ctII_2_4_2|gtriCPhi_ctII_2_4_2|pphapDThu_ctII_2_4_2|pphapCPhi_ctII_2_4_2";
            pl07.xuLy[7] = 1;
            pl07.TableID[7, 1] = 8;
            pl07.FieldNameTotal[7] = "tongGTriDThu_ctII_2_4_2|tongGTriCPhi_ctII_2_4_2";
            pl07.FieldNameTotalGroup[7] = "1|1";
            pl07.ColumnNumberCount[7] = "1|2";

            pl07.TotalGroup[8] = 1;
            pl07.TotalColumn[8] = 5;
            pl07.FieldType[8] = "";
            // Sections ctII_2_5_1 and ctII_2_5_2 end the five-column run.
            pl07.FieldName[8] = "tenLienKet_ctII_2_5_1|gtriDThu_ctII_2_5_1|gtriCPhi_ctII_2_5_1|pphapDThu_ctII_2_5_1|pphapCPhi_ctII_2_5_1";
            pl07.xuLy[8] = 1;
            pl07.TableID[8, 1] = 9;
            pl07.FieldNameTotal[8] = "tongGTriDThu_ctII_2_5_1|tongGTriCPhi_ctII_2_5_1";
            pl07.FieldNameTotalGroup[8] = "1|1";
            pl07.ColumnNumberCount[8] = "1|2";

            pl07.TotalGroup[9] = 1;
            pl07.TotalColumn[9] = 5;
            pl07.FieldType[9] = "";
            pl07.FieldName[9] = "tenLienKet_ctII_2_5_2|gtriDThu_ctII_2_5_2|gtriCPhi_ctII_2_5_2|pphapDThu_ctII_2_5_2|pphapCPhi_ctII_2_5_2";
            pl07.xuLy[9] = 1;
            pl07.TableID[9, 1] = 10;
            pl07.FieldNameTotal[9] = "tongGTriDThu_ctII_2_5_2|tongGTriCPhi_ctII_2_5_2";
            pl07.FieldNameTotalGroup[9] = "1|1";
            pl07.ColumnNumberCount[9] = "1|2";

            pl07.TotalGroup[10] = 1;
            // The last group has 16 columns: three identifying fields (tenLKet, diaChiLKet,
            // mstLKet) plus ctA_GCN through ctM_GCN, thirteen letters. It has no total columns.
            pl07.TotalColumn[10] = 16;
            pl07.FieldType[10] = "";
            pl07.FieldName[10] = "tenLKet|diaChiLKet|mstLKet|ctA_GCN|ctB_GCN|ctC_GCN|ctD_GCN|ctE_GCN|ctF_GCN|ctG_GCN|ctH_GCN|ctI_GCN|ctJ_GCN|ctK_GCN|ctL_GCN|ctM_GCN";
            pl07.xuLy[10] = 1;
            // Table number 11 is the highest used in this method and equals the constructor
            // argument of pl07.
            pl07.TableID[10, 1] = 11;
            arrTokhai.Add(pl07);
            #endregion
            // This is the list's full count, including any entries the caller put in before this
            // call, not just the fourteen forms added here.
            iReturn = arrTokhai.Count;
        }
        #endregion
    }
}
