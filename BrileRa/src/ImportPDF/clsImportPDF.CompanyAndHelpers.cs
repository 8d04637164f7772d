using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using BrileRa;
using iTextSharp.text.pdf;

namespace ImportPDF
{
    /// <summary>
    /// Thông tin doanh nghiệp, đường dẫn và các hàm dùng chung khi import tờ khai HTKK
    /// </summary>
    public partial class clsImportPDF
    {
        #region desclaration
        public string StartupPath = String.Empty;
        /// <summary>
        /// Đặt giữa StartupPath và mã số thuế, như "\\Data\\".
        /// </summary>
        public string DataFolderName = "\\Data\\";
        public string Version = "3.0";
        public bool isUseForWeb = false;

        public String Key_MADN = String.Empty;             //	Mã số thuế
        public String Key_TenDN = String.Empty;            //	Tên người nộp thuế
        public String Key_DiaChi = String.Empty;           //	Địa chỉ chi tiết
        public String Key_QuanHuyen = String.Empty;        //	Quận huyện
        public String Key_TinhThanh = String.Empty;        //	Tỉnh thành phố
        public String Key_DienThoai = String.Empty;        //	Điện thoại
        public String Key_SoTK = String.Empty;             //	Số tài khoản
        public String Key_Fax = String.Empty;              //	Số Fax
        public String Key_Email = String.Empty;            //	Email
        public String Key_Nghanh = String.Empty;           //	Mã ngành
        public String Key_TKNH = String.Empty;             //	Ngân hàng
        public String Key_NamTC = String.Empty;            //	Tháng bắt đầu năm tài chính
        public String Key_NguoiKy = String.Empty;          //	Họ tên người kí
        public String Key_MaCuc = String.Empty;            //	Mã cục
        public String Key_TenCuc = String.Empty;           //	Tên cục
        public String Key_MaChiCuc = String.Empty;         //	Mã chi cục
        public String Key_TenChiCuc = String.Empty;        //	Tên chi cục
        public String Key_TenDVChuQuan = String.Empty;
        public String Key_MaDVChuQuan = String.Empty;
        public String Key_NguoiLienHe = String.Empty;
        public String Key_DienThoaiLienHe = String.Empty;
        public String Key_EmailLienHe = String.Empty;
        public String Key_IsDaiLy = String.Empty;
        public String Key_MADaiLy = String.Empty;
        public String Key_TenDaiLy = String.Empty;
        public String Key_DiaChiDaiLy = String.Empty;
        public String Key_QuanHuyenDaiLy = String.Empty;
        public String Key_TinhThanhDaiLy = String.Empty;
        public String Key_DienThoaiDaiLy = String.Empty;
        public String Key_EmailDaiLy = String.Empty;
        public String Key_HopDongDaLy = String.Empty;
        public String Key_NgayHDDaiLy = String.Empty;
        public String Key_FaxDaLy = String.Empty;
        public String Key_TenNVDaLy = String.Empty;
        public String Key_SoChungChiNV = String.Empty;

        public string sPathDatabase = String.Empty;
        public string sHeaderPath = String.Empty;
        public string sPDFPath = String.Empty;
        public string sPathFolderPDF = String.Empty;
        public string sPathFolderXML = String.Empty;
        /// <summary>
        /// Tên các trường chung của tờ khai (kỳ, người ký, thông tin doanh nghiệp, loại tờ khai),
        /// ghép bằng "|"; sFieldValueChungTK giữ giá trị theo cùng thứ tự.
        /// </summary>
        public string sFieldNameChungTK = String.Empty;
        public string sFieldValueChungTK = String.Empty;

        public XmlDocument oXmlDatabase = new XmlDocument();
        public DBNodeFile dbFile = new DBNodeFile();
        public SortedList DanhMucThue_BVMT;

        private const string strHeaderDaiLyReplace = "$HEADER_DAILY$";
        private const string strHeaderDaiLy800Replace = "$HEADER_DAILY_800$";
        private const string strHeaderNTNNReplace = "$HEADER_NTNN$";
        private const string strHeaderDaiLyTNDNReplace = "$HEADER_DAILY_TNDN$";

        // Trường chung đứng trước thông tin doanh nghiệp: kỳ kê khai, tên tờ khai, người ký, đại lý
        private const string sFieldNameKyTK = "kyKKhaiTuThang|kyKKhaiDenThang|kieuKy|ngayLapTKhai|maHSo|tenHSo|maCQTNoiNop_TK|ghiChu|tenTKhai|chucVu|hoTenNguoiKy|tuNgay|denNgay|tenNVDaiLy|soChungChiNV";
        // Thông tin doanh nghiệp, lấy từ Header_01.xml
        private const string sFieldNameDN = "mst|fullName|diaChi|quanHuyen|tinhThanh|dienThoai|fax|email|tenCQT|tenCucThue|tenDVCQ|mstDVCQ|tenDaiLy|mstDaiLy|diaChiDaiLy|quanHuyenDaiLy|tinhThanhDaiLy|dienThoaiDaiLy|faxDaiLy|emailDaiLy|hopDongDaiLy|ngayHopDongDaiLy|tongTienBangChu|tthueNopNSNNBChu";
        // Trường chung đứng sau thông tin doanh nghiệp
        private const string sFieldNameLoaiTK = "maTKhai|loaiTKhai|kyKKhai|maCQT";
        #endregion

        #region Thông tin doanh nghiệp
        /// <summary>
        /// Đọc thông tin doanh nghiệp từ Header_01.xml: mỗi trường Key_X là phần tử con X của gốc
        /// HeaderDN (thiếu thì để trống). Đặt sFieldNameChungTK và sFieldValueChungTK. False khi
        /// không có hoặc không đọc được tệp.
        /// </summary>
        public bool readImformationCompany(string headerPath)
        {
            try
            {
                if (!File.Exists(headerPath))
                    return false;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(headerPath);
                XmlNode root = doc.SelectSingleNode("HeaderDN");
                if (root == null)
                    return false;
                foreach (System.Reflection.FieldInfo f in typeof(clsImportPDF).GetFields())
                {
                    if (!f.Name.StartsWith("Key_") || f.Name == "Key_MADN")
                        continue;
                    XmlNode n = root.SelectSingleNode(f.Name.Substring(4));
                    f.SetValue(this, n == null ? "" : n.InnerText.Trim());
                }
                sFieldNameChungTK = sFieldNameKyTK + "|" + sFieldNameDN + "|" + sFieldNameLoaiTK;
                sFieldValueChungTK = Key_MADN.Trim() + "|" + Key_TenDN + "|" + Key_DiaChi + "|" + Key_QuanHuyen + "|" + Key_TinhThanh + "|"
                    + Key_DienThoai + "|" + Key_Fax + "|" + Key_Email + "|" + Key_TenChiCuc + "|" + Key_TenCuc + "|"
                    + Key_TenDVChuQuan + "|" + Key_MaDVChuQuan + "|" + Key_TenDaiLy + "|" + Key_MADaiLy + "|" + Key_DiaChiDaiLy + "|"
                    + Key_QuanHuyenDaiLy + "|" + Key_TinhThanhDaiLy + "|" + Key_DienThoaiDaiLy + "|" + Key_FaxDaLy + "|" + Key_EmailDaiLy + "|"
                    + Key_HopDongDaLy + "|" + Key_NgayHDDaiLy + "||";
                sFieldValueChungTK = sFieldValueChungTK.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Đọc mã vạch
        /// <summary>
        /// Nội dung các mã vạch PDF417 in trên các trang của tệp PDF, theo thứ tự trang (trong một
        /// trang theo thứ tự vẽ), nối liền nhau. "" khi không có mã vạch nào.
        /// </summary>
        public string ReadPdfFile(string pdfPath)
        {
            StringBuilder sb = new StringBuilder();
            PdfReader reader = new PdfReader(pdfPath);
            try
            {
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    PdfDictionary res = (PdfDictionary)PdfReader.GetPdfObject(reader.GetPageN(page).Get(PdfName.Resources));
                    PdfDictionary xobj = res == null ? null : (PdfDictionary)PdfReader.GetPdfObject(res.Get(PdfName.Xobject));
                    if (xobj == null)
                        continue;
                    // Thứ tự các lệnh Do trong nội dung trang
                    PrTokeniser tk = new PrTokeniser(reader.GetPageContent(page));
                    string lastName = null;
                    while (tk.NextToken())
                    {
                        if (tk.TokenType == PrTokeniser.TK_NAME)
                            lastName = tk.StringValue;
                        else if (tk.TokenType == PrTokeniser.TK_OTHER && tk.StringValue == "Do" && lastName != null)
                        {
                            PrStream img = PdfReader.GetPdfObject(xobj.Get(new PdfName(lastName))) as PrStream;
                            lastName = null;
                            string text = img == null ? null : DecodePdf417Image(img);
                            if (text != null)
                                sb.Append(text);
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Giải mã một ảnh 1 bit (CCITT G4 như BarcodePdf417 tạo, hoặc không nén) bằng ZXing.
        /// </summary>
        private static string DecodePdf417Image(PrStream img)
        {
            if (!PdfName.Image.Equals(img.Get(PdfName.Subtype)))
                return null;
            int w = ((PdfNumber)PdfReader.GetPdfObject(img.Get(PdfName.Width))).IntValue;
            int h = ((PdfNumber)PdfReader.GetPdfObject(img.Get(PdfName.Height))).IntValue;
            PdfObject filter = PdfReader.GetPdfObject(img.Get(PdfName.Filter));
            if (filter is PdfArray && ((PdfArray)filter).Size > 0)
                filter = ((PdfArray)filter)[0];
            int rowBytes = (w + 7) / 8;
            byte[] bits;
            if (PdfName.Ccittfaxdecode.Equals(filter))
            {
                bits = new byte[rowBytes * h];
                new iTextSharp.text.pdf.codec.TiffFaxDecoder(1, w, h).DecodeT6(bits, PdfReader.GetStreamBytesRaw(img), 0, h, 0);
            }
            else if (filter == null || PdfName.Flatedecode.Equals(filter))
            {
                PdfObject bpc = PdfReader.GetPdfObject(img.Get(PdfName.Bitspercomponent));
                if (bpc == null || ((PdfNumber)bpc).IntValue != 1)
                    return null;
                bits = PdfReader.GetStreamBytes(img);
                if (bits.Length < rowBytes * h)
                    return null;
            }
            else
                return null;

            // Phóng ảnh (mỗi mô-đun 2 điểm ngang, mỗi hàng 6 điểm dọc), thêm lề trắng; thử cả hai
            // cách hiểu bit đen
            int sx = 2, sy = 6, margin = 20;
            int W = w * sx + 2 * margin, H = h * sy + 2 * margin;
            foreach (bool denLa1 in new bool[] { true, false })
            {
                byte[] lum = new byte[W * H];
                for (int i = 0; i < lum.Length; i++) lum[i] = 255;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        bool bit = (bits[y * rowBytes + x / 8] & (0x80 >> (x % 8))) != 0;
                        if (bit != denLa1)
                            continue;
                        for (int yy = 0; yy < sy; yy++)
                            for (int xx = 0; xx < sx; xx++)
                                lum[(margin + y * sy + yy) * W + margin + x * sx + xx] = 0;
                    }
                ZXing.Result result = null;
                try
                {
                    ZXing.LuminanceSource src = new ZXing.RGBLuminanceSource(lum, W, H, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
                    result = new ZXing.PDF417.PDF417Reader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(src)));
                }
                catch (Exception)
                {
                }
                // Mã vạch chứa các byte UTF-8; ZXing trả từng byte thành một ký tự
                if (result != null)
                    return Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(result.Text));
            }
            return null;
        }

        /// <summary>
        /// Chuỗi mã vạch của tờ khai HTKK: 53 ký tự đầu là phần đầu (2 ký tự loại, 3 chữ số phiên
        /// bản, 2 ký tự mã tờ khai, 13 ký tự MST, 6 ký tự kỳ), sau đó là dữ liệu &lt;S..&gt;.
        /// "" khi chuỗi không phải mã vạch HTKK.
        /// </summary>
        public string ParseBacodeStr(string barcodeStr)
        {
            if (barcodeStr == null)
                return "";
            string s = barcodeStr.Trim('\0', ' ', '\r', '\n');
            if (s.Length < 53 || s.IndexOf("<S", StringComparison.OrdinalIgnoreCase) < 0 || s.IndexOf("</S", StringComparison.OrdinalIgnoreCase) < 0)
                return "";
            int version;
            if (!int.TryParse(s.Substring(2, 3), out version))
                return "";
            return s;
        }
        #endregion

        #region Khởi tạo tờ khai
        /// <summary>
        /// Khai báo tờ khai (và các phụ lục) theo mã tờ khai HTKK. Trả về số tờ đã thêm vào
        /// arrTokhai; 0 khi chưa hỗ trợ mã này.
        /// </summary>
        public int InitToKhai(string soToKhai, string sKy, List<Tokhai> arrTokhai)
        {
            int iReturn = 0;
            if (DanhMucCoQuanThue == null)
                DocDanhMuc();
            switch (soToKhai)
            {
                case "03": InitQToanTNDN03(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
                case "06": InitToKhaiTAIN01(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
                case "77": InitToKhaiQToan02_TAIN(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
                case "15": InitToKhaiPHXD(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
                case "26": InitToKhaiBC26AC(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
                case "67": InitToKhaiTB03(ref iReturn, soToKhai, sKy, ref arrTokhai); break;
            }
            return iReturn;
        }

        /// <summary>
        /// Đọc các danh mục DanhMuc* từ HtmFile\DanhMuc.xml (DanhMucs/DanhMuc[@ten]/Muc[@ma,@ten]);
        /// danh mục không có trong tệp để rỗng.
        /// </summary>
        private void DocDanhMuc()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(StartupPath + "\\HtmFile\\DanhMuc.xml");
            foreach (System.Reflection.FieldInfo f in typeof(clsImportPDF).GetFields())
            {
                if (!f.Name.StartsWith("DanhMuc") || f.FieldType != typeof(SortedList))
                    continue;
                SortedList list = new SortedList();
                foreach (XmlNode n in doc.SelectNodes("DanhMucs/DanhMuc[@ten='" + f.Name + "']/Muc"))
                    list[n.Attributes["ma"].Value] = n.Attributes["ten"].Value;
                f.SetValue(this, list);
            }
        }
        #endregion

        #region Chuẩn hóa dữ liệu
        public void ChuanHoaChuoiValue(ref string[] arrValue, SortedList cotCanTinh, int soCot)
        {
            ChuanHoaChuoiValue(ref arrValue, cotCanTinh, soCot, null, false);
        }

        public void ChuanHoaChuoiValue(ref string[] arrValue, SortedList cotCanTinh, int soCot, SortedList danhMuc)
        {
            ChuanHoaChuoiValue(ref arrValue, cotCanTinh, soCot, danhMuc, false);
        }

        /// <summary>
        /// Chuẩn hóa các dòng (mỗi dòng soCot ô): bỏ khoảng trắng thừa, tính lại các cột trong
        /// cotCanTinh (khóa là số cột, giá trị là hằng hoặc công thức "[2]*[5]",
        /// "[5]&gt;0|[2]*[5]|[2]*[3]*[4]/100", "[0]"). Cột chép "[k]" lấy tên trong danhMuc của mã ở
        /// cột k khi có. laMaDauDong: ô đầu dòng ghi "mã tên", chỉ giữ mã.
        /// </summary>
        public void ChuanHoaChuoiValue(ref string[] arrValue, SortedList cotCanTinh, int soCot, SortedList danhMuc, bool laMaDauDong)
        {
            for (int i = 0; i < arrValue.Length; i++)
                arrValue[i] = arrValue[i].Trim();
            if (soCot <= 0)
                return;
            for (int r = 0; r + soCot <= arrValue.Length; r += soCot)
            {
                if (laMaDauDong && arrValue[r].IndexOf(" ") > 0)
                    arrValue[r] = arrValue[r].Substring(0, arrValue[r].IndexOf(" "));
                if (cotCanTinh == null)
                    continue;
                for (int k = 0; k < cotCanTinh.Count; k++)
                {
                    int cot = Convert.ToInt32(cotCanTinh.GetKey(k));
                    if (cot >= soCot)
                        continue;
                    string congThuc = cotCanTinh.GetByIndex(k).ToString();
                    if (congThuc.IndexOf("[") < 0)
                    {
                        arrValue[r + cot] = congThuc;
                        continue;
                    }
                    string[] dk = congThuc.Split('|');
                    if (dk.Length == 1 && dk[0].StartsWith("[") && dk[0].EndsWith("]") && dk[0].IndexOf("]") == dk[0].Length - 1)
                    {
                        string ma = arrValue[r + int.Parse(dk[0].Substring(1, dk[0].Length - 2))];
                        arrValue[r + cot] = danhMuc != null && danhMuc[ma] != null ? danhMuc[ma].ToString() : ma;
                        continue;
                    }
                    if (dk.Length == 3)
                        congThuc = TinhBieuThuc(dk[0], arrValue, r) != 0 ? dk[1] : dk[2];
                    double kq = TinhBieuThuc(congThuc, arrValue, r);
                    arrValue[r + cot] = Math.Round(kq).ToString();
                }
            }
        }

        /// <summary>
        /// Tính biểu thức +, -, *, / và so sánh &gt;, &lt;, = (1 hoặc 0) trên các ô [k] của dòng
        /// bắt đầu ở r; ô trống là 0.
        /// </summary>
        private static double TinhBieuThuc(string bieuThuc, string[] arrValue, int r)
        {
            foreach (char op in new char[] { '>', '<', '=' })
            {
                int p = bieuThuc.IndexOf(op);
                if (p > 0)
                {
                    double a = TinhBieuThuc(bieuThuc.Substring(0, p), arrValue, r), b = TinhBieuThuc(bieuThuc.Substring(p + 1), arrValue, r);
                    return (op == '>' ? a > b : op == '<' ? a < b : a == b) ? 1 : 0;
                }
            }
            foreach (char op in new char[] { '+', '-' })
            {
                int p = bieuThuc.LastIndexOf(op);
                if (p > 0)
                {
                    double a = TinhBieuThuc(bieuThuc.Substring(0, p), arrValue, r), b = TinhBieuThuc(bieuThuc.Substring(p + 1), arrValue, r);
                    return op == '+' ? a + b : a - b;
                }
            }
            foreach (char op in new char[] { '*', '/' })
            {
                int p = bieuThuc.LastIndexOf(op);
                if (p > 0)
                {
                    double a = TinhBieuThuc(bieuThuc.Substring(0, p), arrValue, r), b = TinhBieuThuc(bieuThuc.Substring(p + 1), arrValue, r);
                    return op == '*' ? a * b : (b == 0 ? 0 : a / b);
                }
            }
            string s = bieuThuc.Trim();
            if (s.StartsWith("["))
                s = arrValue[r + int.Parse(s.Substring(1, s.Length - 2))].Replace(" ", "");
            double d;
            return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>
        /// Bỏ khoảng trắng trong các giá trị kiểu số (FieldType "1") của chuỗi "a|b|c".
        /// </summary>
        public string RemoveSpaceInNumberList(string strValue, string strFieldType)
        {
            if (string.IsNullOrEmpty(strFieldType))
                return strValue;
            string[] arrType = strFieldType.Split('|');
            string[] arrValue = strValue.Split('|');
            for (int i = 0; i < arrValue.Length; i++)
            {
                if (i < arrType.Length && arrType[i] == "1")
                    arrValue[i] = arrValue[i].Replace(" ", "");
            }
            return string.Join("|", arrValue);
        }

        /// <summary>
        /// Như RemoveSpaceInNumberList; số ghi "(x)" thành -x để đưa vào bảng tính.
        /// </summary>
        public string RemoveSpaceInNumberListExcel(string strValue, string strFieldType)
        {
            strValue = RemoveSpaceInNumberList(strValue, strFieldType);
            if (string.IsNullOrEmpty(strFieldType))
                return strValue;
            string[] arrType = strFieldType.Split('|');
            string[] arrValue = strValue.Split('|');
            for (int i = 0; i < arrValue.Length; i++)
            {
                if (i < arrType.Length && arrType[i] == "1" && arrValue[i].StartsWith("(") && arrValue[i].EndsWith(")"))
                    arrValue[i] = "-" + arrValue[i].Substring(1, arrValue[i].Length - 2);
            }
            return string.Join("|", arrValue);
        }

        /// <summary>
        /// Thay ký tự &amp; đứng riêng (không mở đầu một thực thể) bằng &amp;amp; để chuỗi đặt
        /// được vào XML.
        /// </summary>
        public string XMLData(string strValue)
        {
            return System.Text.RegularExpressions.Regex.Replace(strValue, "&(?!(amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;");
        }

        /// <summary>
        /// Chèn giá trị vào vị trí viTri (đếm từ 0) của chuỗi ngăn cách bởi kyTu.
        /// </summary>
        public string InsertValue(string strValue, char kyTu, int viTri, string giaTri)
        {
            List<string> list = new List<string>(strValue.Split(kyTu));
            if (viTri > list.Count)
                viTri = list.Count;
            list.Insert(viTri, giaTri);
            return string.Join(kyTu.ToString(), list.ToArray());
        }

        public string[] RemoveItemFromArray(string[] arr, int index)
        {
            List<string> list = new List<string>(arr);
            list.RemoveAt(index);
            return list.ToArray();
        }

        private static readonly string[] ChuSo = { "không", "một", "hai", "ba", "bốn", "năm", "sáu", "bảy", "tám", "chín" };
        private static readonly string[] DonVi = { "", " nghìn", " triệu", " tỷ", " nghìn tỷ", " triệu tỷ", " tỷ tỷ" };

        /// <summary>
        /// Đọc số tiền bằng chữ, như 1500000 thành "Một triệu năm trăm nghìn đồng".
        /// </summary>
        public string DocTienBangChu(long soTien, string donViTien)
        {
            if (soTien == 0)
                return "Không" + donViTien;
            string am = soTien < 0 ? "âm " : "";
            ulong so = (ulong)Math.Abs(soTien);
            List<int> nhom = new List<int>();
            while (so > 0)
            {
                nhom.Add((int)(so % 1000));
                so /= 1000;
            }
            string kq = "";
            for (int i = nhom.Count - 1; i >= 0; i--)
            {
                if (nhom[i] == 0)
                    continue;
                kq += " " + DocBaSo(nhom[i], i < nhom.Count - 1) + DonVi[i];
            }
            kq = am + kq.Trim();
            return char.ToUpper(kq[0]) + kq.Substring(1) + donViTien;
        }

        private static string DocBaSo(int so, bool docDu)
        {
            int tram = so / 100, chuc = so / 10 % 10, dv = so % 10;
            string s = "";
            if (tram > 0 || docDu)
                s = ChuSo[tram] + " trăm";
            if (chuc > 1)
                s += " " + ChuSo[chuc] + " mươi";
            else if (chuc == 1)
                s += " mười";
            else if (dv > 0 && s.Length > 0)
                s += " linh";
            if (dv == 1 && chuc > 1)
                s += " mốt";
            else if (dv == 5 && chuc > 0)
                s += " lăm";
            else if (dv == 4 && chuc > 1)
                s += " tư";
            else if (dv > 0)
                s += " " + ChuSo[dv];
            return s.Trim();
        }
        #endregion

        #region Phụ lục dạng bảng tính
        /// <summary>
        /// Các dòng (mỗi dòng iTotalColumn ô) thành các nút Cells/Cell như bảng tính đọc; nút Cells
        /// cuối là dòng tổng của các cột arrColumnIndex.
        /// </summary>
        public string CreateCellsNode(string[] arrTable, int iTotalColumn, int[] arrColumnIndex, string strFieldType)
        {
            if (iTotalColumn <= 0)
                iTotalColumn = arrTable.Length;
            string[] arrType = (strFieldType ?? "").Split('|');
            StringBuilder sb = new StringBuilder();
            double[] tong = new double[iTotalColumn];
            int iRow = 0;
            for (int r = 0; r + iTotalColumn <= arrTable.Length; r += iTotalColumn)
            {
                iRow++;
                sb.Append("<Cells>");
                for (int c = 0; c < iTotalColumn; c++)
                {
                    string v = arrTable[r + c].Trim();
                    if (c < arrType.Length && arrType[c] == "1")
                        v = v.Replace(" ", "");
                    double d;
                    if (double.TryParse(v, out d))
                        tong[c] += d;
                    sb.Append(createCell(iRow + "_" + (c + 1), v, "0"));
                }
                sb.Append("</Cells>");
            }
            sb.Append("<Cells>");
            for (int c = 0; c < iTotalColumn; c++)
            {
                bool laCotTong = arrColumnIndex != null && Array.IndexOf(arrColumnIndex, c) >= 0;
                sb.Append(createCell((iRow + 1) + "_" + (c + 1), laCotTong ? tong[c].ToString() : "", laCotTong ? "1" : "0"));
            }
            sb.Append("</Cells>");
            return sb.ToString();
        }

        /// <summary>
        /// Một dòng Cells với định dạng từng ô lấy theo strFormat ("1|0|...").
        /// </summary>
        public string CreateCellsNode(string[] arrTable, int iRow, string strFormat)
        {
            string[] arrFormat = strFormat.Split('|');
            StringBuilder sb = new StringBuilder("<Cells>");
            for (int c = 0; c < arrTable.Length; c++)
                sb.Append(createCell(iRow + "_" + (c + 1), arrTable[c].Trim(), c < arrFormat.Length ? arrFormat[c] : "0"));
            sb.Append("</Cells>");
            return sb.ToString();
        }

        private static string createCell(string cellID, string value, string total)
        {
            return "<Cell CellID='" + cellID + "' Value='" + System.Security.SecurityElement.Escape(value) + "' Total='" + total + "' notRound='0' />";
        }

        /// <summary>
        /// Ghi phụ lục dạng bảng tính ra xmlFile và thêm bản ghi con của idParent vào ManageDatabase.
        /// </summary>
        public void ImportExcelToXmlDatabase(string strExcelBody, string xmlFile, string htmlFile, string idParent,
            string strKy, string strNam, string sMaSoThue, string tenToKhai, string typePrint, string stypeKhai,
            string maPhuLuc, string ngayKy, string nguoiKy)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(strExcelBody);
            XmlElement head = doc.CreateElement("Header");
            head.InnerXml = "<FieldName>mst|kyKKhai|namKKhai|ngayKy|nguoiKy</FieldName><FieldValue></FieldValue>";
            head.LastChild.InnerText = sMaSoThue + "|" + strKy + "|" + strNam + "|" + ngayKy + "|" + nguoiKy;
            doc.DocumentElement.PrependChild(head);
            doc.Save(xmlFile);

            oXmlDatabase.Load(sPathDatabase);
            DBNodeFile pl = new DBNodeFile();
            pl.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText) + 1).ToString();
            pl.idParent = idParent;
            pl.Ref = Guid.NewGuid().ToString();
            pl.version = Version;
            pl.sendType = dbFile.sendType;
            pl.sendFunction = dbFile.sendFunction;
            pl.toCode = Key_MaChiCuc;
            pl.toName = Key_TenChiCuc;
            pl.addition = stypeKhai == "aa" ? "C" : "B";
            pl.type = maPhuLuc;
            pl.name = tenToKhai;
            pl.period = strKy;
            pl.year = strNam;
            pl.xmlName = xmlFile.Replace(sPathFolderXML, "").TrimStart('\\');
            pl.xmlPath = xmlFile.Replace(StartupPath, "");
            pl.pathHTM = htmlFile.Replace(StartupPath, "");
            pl.typeIn = typePrint;
            pl.filePath = pl.xmlPath;
            pl.fileType = "1";
            pl.isSign = "0";
            pl.dateCreate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            pl.ngayKeKhai = pl.dateCreate;
            pl.status = "1";
            pl.statusText = "Đã in";
            pl.isImport = "1";
            pl.lanKeKhai = dbFile.lanKeKhai;
            AddNodeFileToDatabase(createNodeFile(pl), strNam);
        }
        #endregion

        #region Sao lưu
        /// <summary>
        /// Sao lưu tờ khai đã ký/gửi (theo ref) trong tài liệu doc đang mở: các tệp của nó được
        /// chép sang tên có số lần kê khai và bản ghi trỏ sang các bản chép, để tờ khai nhập lại
        /// không ghi đè. Người gọi lưu doc.
        /// </summary>
        public void SaoLuuToKhai(ref XmlDocument doc, string refValue)
        {
            XmlNode nd = doc.SelectSingleNode("/Envelope/Database/Years/File[ref ='" + refValue + "']");
            if (nd == null)
                return;
            int lanKeKhai = 1;
            if (nd.SelectSingleNode("lanKeKhai") != null && !int.TryParse(nd.SelectSingleNode("lanKeKhai").InnerText, out lanKeKhai))
                lanKeKhai = 1;
            foreach (string name in new string[] { "xmlName", "xmlPath", "pathHTM", "filePath", "pdfName" })
            {
                XmlNode n = nd.SelectSingleNode(name);
                if (n != null && n.InnerText.Length > 0)
                    n.InnerText = ObleRo.TVANClientXmlDBUtility.ThayDoiDuongDan(n.InnerText, lanKeKhai, name != "xmlName" && name != "pdfName");
            }
        }
        #endregion
    }

    /// <summary>
    /// Chuyển mã tờ khai và kỳ trong mã vạch HTKK sang mã và kỳ lưu trong ManageDatabase.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Kỳ (2 ký tự đầu của mã kỳ) của tờ khai: tờ khai năm cho "00", tờ khai quý cho "Q1".."Q4"
        /// (mã HTKK "01".."04"), còn lại giữ nguyên ("05" tháng 5, "Q2", "K1").
        /// </summary>
        public static string convertky(string soToKhai, string ky)
        {
            switch (soToKhai)
            {
                case "03":
                case "77":
                    return "00";
                case "26":
                    return ky.StartsWith("Q") ? ky : "Q" + ky.Substring(1);
            }
            return ky;
        }

        /// <summary>
        /// Mã loại tờ khai (type của bản ghi) của mã tờ khai trong mã vạch HTKK: cùng mã.
        /// </summary>
        public static string typetokai(string soToKhai)
        {
            return soToKhai;
        }
    }
}
