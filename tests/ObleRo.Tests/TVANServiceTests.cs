using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using FenroTix.TVAN;
using ObleRo;
using Xunit;

namespace ObleRo.Tests
{
    /// <summary>
    /// Starts stubs/TVANServer (built by the test project) on a free loopback port with its own
    /// inbox and outbox folders, and stops it at the end.
    /// </summary>
    public class TVANServerFixture : IDisposable
    {
        public string Url, Inbox, Outbox, Root;
        private readonly string dir;
        private readonly Process server;

        public TVANServerFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(Root, "stubs", "TVANServer"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "TVANServer", "bin"), "TVANServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            dir = Path.Combine(Path.GetTempPath(), "oblero-tvan-" + Guid.NewGuid().ToString("N"));
            Inbox = Path.Combine(dir, "inbox");
            Outbox = Path.Combine(dir, "outbox");
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --inbox \"{2}\" --outbox \"{3}\"", dll, port, Inbox, Outbox)) { UseShellExecute = false });
            Url = "http://127.0.0.1:" + port + "/TVANService.asmx";
            for (int i = 0; i < 300; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// P3, P5, P8, P9: the TVAN calls, through FenroTix.TVAN.TVANService and
    /// ObveDex.Compression, against the stand-in.
    /// </summary>
    public class TVANServiceTests : IClassFixture<TVANServerFixture>
    {
        const string MST = "0123456787";
        const string Pass = "TVAN_PASSWORD_PLACEHOLDER";
        private readonly TVANServerFixture tvan;

        public TVANServiceTests(TVANServerFixture tvan)
        {
            this.tvan = tvan;
        }

        [Fact]
        public void KiemTra_GetCurrentDateTime_AnswersOnlyAtTheServiceAddress()
        {
            string saved = frmDeclaration.TVANUrl;
            try
            {
                frmDeclaration.TVANUrl = tvan.Url;
                TVANService hd = TVANClientXmlDBUtility.CreateTVANService();
                hd.Timeout = 30000;
                Assert.True(Math.Abs((hd.GetCurrentDateTime() - DateTime.Now).TotalMinutes) < 1);
                hd.Url = tvan.Url.Replace("/TVANService.asmx", "/wrong.asmx");
                Assert.ThrowsAny<Exception>(() => hd.GetCurrentDateTime());
            }
            finally { frmDeclaration.TVANUrl = saved; }
        }

        [Fact]
        public void LayToKhai_RequestThenConfirm_TakesTheDeclarationOffTheQueue()
        {
            byte[] content = Encoding.ASCII.GetBytes("%PDF-1.4 to khai 01/GTGT");
            Queue("tk1.pdf", content, "name=Tờ khai GTGT (01/GTGT)\ntype=842\nyear=2026\nperiod=11\nloaiTK=C\nlanKeKhai=0\nreference=REF1\ntoIdentity=10100\ntoName=Chi cục Thuế");
            TVANService s = Service();
            byte[] token = Token();

            XmlDocument msg = Xml(ObveDex.Compression.DeCompress(s.RequestMsgByTaxCode(token, 1)));
            Assert.Equal("G1;842", msg.SelectSingleNode("Envelope/Header/Subject/type").InnerText);
            Assert.Equal(MST, msg.SelectSingleNode("Envelope/Header/From/identity").InnerText);
            Assert.Equal("10100", msg.SelectSingleNode("Envelope/Header/To/identity").InnerText);
            Assert.Equal("REF1", msg.SelectSingleNode("Envelope/Body/Content/Declaration/reference").InnerText);
            Assert.Equal("Tờ khai GTGT (01/GTGT)", msg.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/name").InnerText);
            Assert.Equal("11", msg.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/period").InnerText);
            string file = "Envelope/Body/Content/Declaration/AttachDocuments/AttachDocumentItem/AttachedFiles/AttachedFile/";
            Assert.Equal("0", msg.SelectSingleNode(file + "fileType").InnerText);
            Assert.Equal(content, Convert.FromBase64String(msg.SelectSingleNode(file + "content").InnerText));

            string messageId = msg.SelectSingleNode("Envelope/Header/Reference/messageId").InnerText;
            Assert.Equal(0, s.ConfirmGotMsgByRefWithType(messageId, "", Pass, 2));
            Assert.NotEqual(0, s.ConfirmGotMsgByRefWithType(messageId, "", Pass, 2));

            XmlDocument end = Xml(ObveDex.Compression.DeCompress(s.RequestMsgByTaxCode(token, 1)));
            Assert.Equal(";102", end.SelectSingleNode("Envelope/Header/Subject/type").InnerText);
            Assert.Equal(MST, end.SelectSingleNode("Envelope/Header/To/identity").InnerText);
            Assert.NotNull(end.SelectSingleNode("Envelope/Body/Content/Declaration/AdditionalInformation/content"));
        }

        [Fact]
        public void TraKetQua_SendThenConfirm_StoresTheSignedFile()
        {
            TVANService s = Service();
            string messageId = Guid.NewGuid().ToString();
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Header> <Reference> <version>1.00</version><messageId>" + messageId
                + "</messageId></Reference><From><name>" + MST + "</name><identity>" + MST + "</identity></From><Subject><type>G1;842</type><reference>REF1</reference></Subject></Header><Body><Content> <Declaration><AttachDocuments><AttachDocumentItem><AttachedFiles> <AttachedFile><fileType>1</fileType><content></content></AttachedFile></AttachedFiles></AttachDocumentItem></AttachDocuments></Declaration></Content></Body></Envelope>";
            byte[] signed = Encoding.ASCII.GetBytes("PK signed workbook");

            string reply = s.SendMsgWithType(envelope, "0000000000", Pass, ObveDex.Compression.Compress(signed), 1, 2);
            XmlDocument xmlReply = Xml(reply.Replace("&gt;", ">").Replace("&lt;", "<"));
            Assert.NotEqual(";103", xmlReply.SelectSingleNode("Envelope/Header/Subject/type").InnerText);
            Assert.Equal(signed, File.ReadAllBytes(Path.Combine(tvan.Outbox, MST, messageId + ".xlsx")));
            Assert.Equal(0, s.ConfirmMsgWithType(messageId, "0000000000", Pass, 2));
            Assert.NotEqual(0, s.ConfirmMsgWithType(messageId, "0000000000", Pass, 2));
        }

        [Fact]
        public void TuChoiKy_RefuseSignMsg_TakesTheReferencesOffTheQueue()
        {
            Queue("tk2.xml", Encoding.UTF8.GetBytes("<HSoThueDTu/>"), "reference=REF2\ntype=842");
            TVANService s = Service();
            byte[] token = Token();

            XmlDocument kq = Xml(ObveDex.Compression.DeCompress(s.RefuseSignMsg(token, "REF2")));
            Assert.Equal(";100", kq.SelectSingleNode("Envelope/Header/Subject/type").InnerText);
            Assert.True(File.Exists(Path.Combine(tvan.Inbox, MST, "refused", "tk2.xml")));
            XmlDocument end = Xml(ObveDex.Compression.DeCompress(s.RequestMsgByTaxCode(token, 1)));
            Assert.Equal(";102", end.SelectSingleNode("Envelope/Header/Subject/type").InnerText);
        }

        private TVANService Service()
        {
            TVANService s = new TVANService();
            s.Url = tvan.Url;
            return s;
        }

        private void Queue(string name, byte[] content, string info)
        {
            string dir = Path.Combine(tvan.Inbox, MST);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, name), content);
            File.WriteAllText(Path.Combine(dir, name + ".info"), info);
        }

        /// <summary>
        /// The signed token as btnLayTrinhky_Click and TuChoiKy make it, with the test certificate
        /// "CN=CONG TY THU NGHIEM, UID=MST:0123456787" (Data/TVAN/signer.p12, password "test").
        /// </summary>
        private byte[] Token()
        {
            X509Certificate2 cert = new X509Certificate2(Path.Combine(tvan.Root, "tests", "ObleRo.Tests", "Data", "TVAN", "signer.p12"), "test", X509KeyStorageFlags.Exportable);
            byte[] signed;
            Assert.True(ESignLibrary.ESign.ETAXSign(cert, Pdf(), out signed));
            return signed;
        }

        private static byte[] Pdf()
        {
            MemoryStream ms = new MemoryStream();
            iTextSharp.text.Document doc = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph("token"));
            doc.Close();
            return ms.ToArray();
        }

        private static XmlDocument Xml(string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new StringReader(text));
            return doc;
        }
    }
}
