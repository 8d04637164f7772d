// Stand-in for the TVAN provider's SOAP service: the six operations ObleRo calls (see Program.cs).
using System.IO.Compression;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using iTextSharp.text.pdf;

namespace TVANServer
{
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface ITVANService
    {
        [OperationContract(Action = "http://tempuri.org/GetCurrentDateTime")]
        DateTime GetCurrentDateTime();

        [OperationContract(Action = "http://tempuri.org/RequestMsgByTaxCode")]
        string RequestMsgByTaxCode(byte[] signedToken, int type);

        [OperationContract(Action = "http://tempuri.org/ConfirmGotMsgByRefWithType")]
        int ConfirmGotMsgByRefWithType(string messageId, string serial, string pass, int type);

        [OperationContract(Action = "http://tempuri.org/SendMsgWithType")]
        string SendMsgWithType(string msg, string serial, string pass, string file, int function, int type);

        [OperationContract(Action = "http://tempuri.org/ConfirmMsgWithType")]
        int ConfirmMsgWithType(string messageId, string serial, string pass, int type);

        [OperationContract(Action = "http://tempuri.org/RefuseSignMsg")]
        string RefuseSignMsg(byte[] signedToken, string refs);
    }

    public class TVANServiceImpl : ITVANService
    {
        private readonly Store store;

        public TVANServiceImpl(Store store)
        {
            this.store = store;
        }

        public DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Answers the next queued declaration of the signer's tax code, ";102" when there is none,
        /// ";999" when the token is refused. Always compressed.
        /// </summary>
        public string RequestMsgByTaxCode(byte[] signedToken, int type)
        {
            string mst;
            string error = CheckToken(signedToken, out mst);
            if (error != null)
                return Compress(Reply(";999", "", error));
            Declaration d = store.Next(mst);
            if (d == null)
            {
                XElement end = Envelope(Guid.NewGuid().ToString(), ";102", "", "", mst, mst,
                    new XElement("Declaration", new XElement("AdditionalInformation", new XElement("content", "Không còn tờ khai trình ký"))));
                return Compress(end.ToString());
            }
            string messageId = store.HandOut(d);
            string ext = Path.GetExtension(d.FilePath).ToLowerInvariant();
            string fileType = ext == ".pdf" ? "0" : ext == ".xlsx" ? "1" : ext == ".docx" ? "2" : "3";
            XElement msg = Envelope(messageId, d["sendType"] + ";" + d["type"], d["function"], d.Reference, d["toName"], d["toIdentity"],
                new XElement("Declaration",
                    new XElement("reference", d.Reference),
                    new XElement("AdditionalInformation",
                        new XElement("name", d["name"]), new XElement("year", d["year"]), new XElement("period", d["period"]),
                        new XElement("loaiTK", d["loaiTK"]), new XElement("lanKeKhai", d["lanKeKhai"])),
                    new XElement("AttachDocuments", new XElement("AttachDocumentItem", new XElement("AttachedFiles", new XElement("AttachedFile",
                        new XElement("fileName", Path.GetFileName(d.FilePath)),
                        new XElement("fileType", fileType),
                        new XElement("content", Convert.ToBase64String(File.ReadAllBytes(d.FilePath)))))))));
            msg.Element("Header").Element("From").Element("identity").Value = mst;
            msg.Element("Header").Element("From").Element("name").Value = mst;
            return Compress(msg.ToString());
        }

        public int ConfirmGotMsgByRefWithType(string messageId, string serial, string pass, int type)
        {
            return store.ConfirmGot(messageId) ? 0 : 1;
        }

        /// <summary>
        /// Stores the returned file (gzip + base64) with its envelope under the envelope's tax code
        /// and answers a plain (uncompressed) reply: ";100" stored, ";103" refused with the reason.
        /// </summary>
        public string SendMsgWithType(string msg, string serial, string pass, string file, int function, int type)
        {
            try
            {
                XElement env = XElement.Parse(msg);
                string messageId = env.Element("Header").Element("Reference").Element("messageId").Value.Trim();
                string mst = env.Element("Header").Element("From").Element("identity").Value.Trim();
                if (!store.AccountValid(mst, pass))
                    return Reply(";103", mst, "Tài khoản đăng nhập không hợp lệ");
                XElement attached = env.Descendants("AttachedFile").FirstOrDefault();
                string fileType = attached == null ? "" : attached.Element("fileType").Value.Trim();
                byte[] content = DeCompress(file);
                if (content.Length == 0)
                    return Reply(";103", mst, "Tờ khai không có nội dung");
                store.SaveReturn(mst, messageId, env, content, fileType);
                return Reply(";100", mst, "Đã nhận tờ khai " + messageId);
            }
            catch (Exception ex)
            {
                return Reply(";103", "", "Có lỗi khi thực hiện: " + ex.Message);
            }
        }

        public int ConfirmMsgWithType(string messageId, string serial, string pass, int type)
        {
            return store.ConfirmReturn(messageId) ? 0 : 1;
        }

        /// <summary>
        /// Marks the comma-separated references of the signer's tax code refused. Compressed ";100"
        /// when all were found, ";999" with the reason otherwise.
        /// </summary>
        public string RefuseSignMsg(byte[] signedToken, string refs)
        {
            string mst;
            string error = CheckToken(signedToken, out mst);
            if (error != null)
                return Compress(Reply(";999", "", error));
            List<string> notFound = store.Refuse(mst, (refs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            if (notFound.Count > 0)
                return Compress(Reply(";999", mst, "Không tìm thấy tờ khai: " + string.Join(",", notFound)));
            return Compress(Reply(";100", mst, "Đã từ chối ký"));
        }

        /// <summary>
        /// Checks the signed token (a PDF with a signature over the whole file) and takes the tax
        /// code from the signer's certificate subject ("MST:<code>"). Returns the reason when refused.
        /// </summary>
        public static string CheckToken(byte[] token, out string mst)
        {
            mst = null;
            try
            {
                PdfReader reader = new PdfReader(token);
                AcroFields af = reader.AcroFields;
                var names = af.GetSignatureNames();
                if (names.Count == 0)
                    return "Dữ liệu xác thực không có chữ ký số";
                string name = names[names.Count - 1].ToString();
                PdfPkcs7 pk = af.VerifySignature(name);
                if (!af.SignatureCoversWholeDocument(name) || !pk.Verify())
                    return "Chữ ký số không hợp lệ";
                if (!pk.SigningCertificate.IsValid(DateTime.UtcNow))
                    return "Chứng thư số đã hết hạn hoặc chưa có hiệu lực";
                Match m = Regex.Match(pk.SigningCertificate.SubjectDN.ToString(), @"MST:\s*([0-9]{10}(-[0-9]{3})?)");
                if (!m.Success)
                    return "Chứng thư số không có mã số thuế";
                mst = m.Groups[1].Value;
                return null;
            }
            catch (Exception ex)
            {
                return "Dữ liệu xác thực không hợp lệ: " + ex.Message;
            }
        }

        private static XElement Envelope(string messageId, string type, string function, string reference, string toName, string toIdentity, object content)
        {
            return new XElement("Envelope",
                new XElement("Header",
                    new XElement("Reference", new XElement("version", "1.00"), new XElement("messageId", messageId)),
                    new XElement("SendApplication", new XElement("name", "TVAN"), new XElement("createMessageIssue", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"))),
                    new XElement("From", new XElement("name", "TVAN"), new XElement("identity", "")),
                    new XElement("To", new XElement("name", toName), new XElement("identity", toIdentity)),
                    new XElement("Subject", new XElement("type", type), new XElement("function", function), new XElement("reference", reference))),
                new XElement("Body", new XElement("Content", content)));
        }

        private static string Reply(string type, string mst, string content)
        {
            return Envelope(Guid.NewGuid().ToString(), type, "", "", mst, mst, content).ToString();
        }

        public static string Compress(string text)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
                zip.Write(Encoding.UTF8.GetBytes(text));
            return Convert.ToBase64String(ms.ToArray());
        }

        public static byte[] DeCompress(string data)
        {
            MemoryStream result = new MemoryStream();
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress))
                zip.CopyTo(result);
            return result.ToArray();
        }
    }
}
