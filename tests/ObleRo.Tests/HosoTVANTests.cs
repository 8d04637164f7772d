/*
 * Tests that clsCreateHosoTVAN writes forms 05 and 01 and the agent's form 01 into a temporary
 * startup folder holding one company's Header_01.xml, and reads form 05 back. xUnit builds a new
 * instance for each test, so each test gets its own folder from the constructor, and Dispose
 * deletes it. In the first two tests, create05 and then create01 run on one object and return "1"
 * and "2", so record ids count up from 1 in call order. The generated form XML is reached through
 * each record's xmlPath in ManageDatabase.xml.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using CreateHosoTVAN;
using Xunit;

namespace ObleRo.Tests
{
    // L6: clsCreateHosoTVAN writes the TVAN registration forms 05 and 01 for a company with its
    // Header_01.xml, records them in Data\<MST>\ManageDatabase.xml and reads form 05 back.
    public class HosoTVANTests : IDisposable
    {
        const string MST = "0100231226";
        // A self-signed test certificate (CN=Cong ty Thu nghiem, O=ACME, C=VN), public part only.
        const string CertDer = "MIICTjCCAbegAwIBAgIUdJyrscJEU1zScW7/imFxnezmEsUwDQYJKoZIhvcNAQELBQAwOTEbMBkGA1UEAwwSQ29uZyB0eSBUaHUgbmdoaWVtMQ0wCwYDVQQKDARBQ01FMQswCQYDVQQGEwJWTjAeFw0yNjEyMTQwNTU5MzlaFw00NjEyMDkwNTU5MzlaMDkxGzAZBgNVBAMMEkNvbmcgdHkgVGh1IG5naGllbTENMAsGA1UECgwEQUNNRTELMAkGA1UEBhMCVk4wgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANbeJ38RxVovS5FYSKXigVCpUOJM7iEYnp/gkH7u1t/q0BLfa1MplP42hC4SKl4IUSZDH3LZVE4las6SKjnqbPw5aS89UE6UuhbhP1H5u/lg2ZOP7AogjcaimS9Mh78bEyv4QHvFPGfu5JPXN0JRCp++UFOXZ66Yy6yLYo9VHm6jAgMBAAGjUzBRMB0GA1UdDgQWBBQRtqXk/OaqGReBDHc8X5seF/ZcTzAfBgNVHSMEGDAWgBQRtqXk/OaqGReBDHc8X5seF/ZcTzAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAAU+kT+Fhu1t5PXECFnrMjaUQNRfIrsgwHIVSQg4xELFO8fYaLUm72fvPp8tc+YwKNEF7n/uJWLRKZyZU1TuWNvW8jhfGCTMd3+V6Uq1agvYqemQDT4bbQweesvhpgaZoP4nPyZZNDy2gjIQ6LQ44uGk7y7pydm1s5nf0cIObfvV";

        /// <summary>
        /// A fresh GUID for each test instance keeps concurrent or leftover runs from sharing an
        /// index file.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "oblero-registration-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Only the public DER is loaded. Its SerialNumber and Subject are the values form 01's
        /// first table row is expected to carry.
        /// </summary>
        readonly X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(CertDer));

        public HosoTVANTests()
        {
            // Forms are looked up under StartupPath\Data\<MST>, so the company folder must exist
            // before any writer runs.
            Directory.CreateDirectory(Path.Combine(dir, "Data", MST));
            // The header supplies what the forms copy: company name and address, the tax office
            // code and name, and the agent's tax code and name used only by the agent form.
            File.WriteAllText(Path.Combine(dir, "Data", MST, "Header_01.xml"),
                "<HeaderDN><TenDN>Công ty Thử Nghiệm</TenDN><DiaChi>1 Tràng Tiền</DiaChi><Email>tn@example.vn</Email><DienThoai>0243000000</DienThoai>" +
                "<MaChiCuc>10101</MaChiCuc><TenChiCuc>Chi cục Thuế Hoàn Kiếm</TenChiCuc>" +
                "<MADaiLy>0101999999</MADaiLy><TenDaiLy>Đại lý Thuế Minh An</TenDaiLy></HeaderDN>");
        }

        /// <summary>
        /// The recursive delete also removes every form and index file the tests generated under
        /// the folder.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        clsCreateHosoTVAN NewHoso()
        {
            // These four properties are what the writer methods read. The read-back in the first
            // test sets only StartupPath and sPathDatabase.
            return new clsCreateHosoTVAN { StartupPath = dir, Key_MADN = MST, sVersion = "3.0", objCertificate = cert };
        }

        static XmlDocument Load(string path) { XmlDocument d = new XmlDocument(); d.Load(path); return d; }

        [Fact]
        public void Forms05And01AreWrittenRecordedAnd05ReadsBack()
        {
            clsCreateHosoTVAN hoso = NewHoso();
            // The second period entry is empty, and each of the four arrays has one entry per
            // declaration. The return value is the new record's id.
            Assert.Equal("1", hoso.create05_DK_T_VAN(new[] { "Q3", "" }, new[] { "2013", "2013" },
                new[] { "01/GTGT", "03/TNDN" }, new[] { "Tờ khai thuế GTGT", "Quyết toán thuế TNDN" }));
            Assert.Equal("2", hoso.create01_DK_T_VAN());

            XmlDocument db = Load(Path.Combine(dir, "Data", MST, "ManageDatabase.xml"));
            Assert.Equal("2", db.SelectSingleNode("/Envelope/Database/totalFile").InnerText);
            // The records are found by id, so the type check below ties each one to the form that
            // created it.
            XmlNode f05 = db.SelectSingleNode("//File[id='1']"), f01 = db.SelectSingleNode("//File[id='2']");
            Assert.Equal("220", f05["type"].InnerText);
            Assert.Equal("216", f01["type"].InnerText);
            Assert.NotNull(f05["pdfPath"]);
            // Form 05 has exactly one filePath child, next to its pdfPath.
            Assert.Single(f05.SelectNodes("filePath"));

            // xmlPath is stored relative to the startup folder with backslashes. Swapping them for
            // '/' and prefixing dir makes it loadable on a non-Windows host.
            XmlDocument x01 = Load(dir + f01["xmlPath"].InnerText.Replace('\\', '/'));
            string v01 = x01.SelectSingleNode("//Table[TableID='1']/Row/FieldValue").InnerText;
            // The row is pipe-joined: tax office name, company name, tax code, certificate serial
            // and subject, then further fields that the test does not check.
            Assert.StartsWith("Chi cục Thuế Hoàn Kiếm|Công ty Thử Nghiệm|" + MST + "|" + cert.SerialNumber + "|" + cert.Subject + "|", v01);
            Assert.Contains("10101|Chi cục Thuế Hoàn Kiếm|", x01.SelectSingleNode("//Header/FieldValue").InnerText);

            string[] ky = null, nam = null, ma = null, ten = null;
            // This second instance has no Key_MADN or certificate. It finds form 05 through the
            // index path that the writer instance left in sPathDatabase.
            new clsCreateHosoTVAN { StartupPath = dir, sPathDatabase = hoso.sPathDatabase }.GetNoiDungToDK05("1", ref ky, ref nam, ref ma, ref ten);
            Assert.Equal(new[] { "Q2", "" }, ky);
            Assert.Equal(new[] { "2013", "2013" }, nam);
            Assert.Equal(new[] { "01/GTGT", "03/TNDN" }, ma);
            Assert.Equal(new[] { "Tờ khai thuế GTGT", "Quyết toán thuế TNDN" }, ten);
        }

        [Fact]
        public void FormsKeepNamesAndAddressesWithAmpersandApostropheAndLessThan()
        {
            string header = Path.Combine(dir, "Data", MST, "Header_01.xml");
            // The file holds &amp; and &lt;, so the parsed company name contains the raw
            // characters & and <. The apostrophe is plain text. The test checks that both survive
            // into the generated form.
            File.WriteAllText(header, File.ReadAllText(header).Replace("Công ty Thử Nghiệm", "Công ty A &amp; B &lt;HN&gt;").Replace("1 Tràng Tiền", "1 O'Neil"));
            clsCreateHosoTVAN hoso = NewHoso();
            Assert.Equal("1", hoso.create05_DK_T_VAN(new[] { "Q3" }, new[] { "2013" }, new[] { "01/GTGT" }, new[] { "Tờ khai thuế GTGT" }));
            Assert.Equal("2", hoso.create01_DK_T_VAN());

            XmlNode f01 = Load(Path.Combine(dir, "Data", MST, "ManageDatabase.xml")).SelectSingleNode("//File[id='2']");
            XmlDocument x01 = Load(dir + f01["xmlPath"].InnerText.Replace('\\', '/'));
            // Reading the attribute through the DOM unescapes it, so equality with the raw text
            // proves the characters were escaped exactly once when written.
            Assert.Equal("Công ty A & B <HN>", x01.SelectSingleNode("//Cell[@CellID='D_7']/@Value").Value);
            Assert.Contains("|1 O'Neil|", x01.SelectSingleNode("//Table[TableID='1']/Row/FieldValue").InnerText);
        }

        [Fact]
        public void AgentForm01IsTheAgentsAndRecordedInBothIndexes()
        {
            // In an empty folder the agent form becomes record "1".
            Assert.Equal("1", NewHoso().create01_DK_T_VAN_DLT());

            // The agent form is recorded in the shared Data\ManageDatabase.xml and also under the
            // company folder with the same id and type.
            XmlNode rec = Load(Path.Combine(dir, "Data", "ManageDatabase.xml")).SelectSingleNode("//File[id='1']");
            Assert.Equal("210", rec["type"].InnerText);
            Assert.NotNull(Load(Path.Combine(dir, "Data", MST, "ManageDatabase.xml")).SelectSingleNode("//File[id='1'][type='210']"));

            XmlDocument x = Load(dir + rec["xmlPath"].InnerText.Replace('\\', '/'));
            Assert.Contains("|01-DK_DLT_T-VAN|", x.SelectSingleNode("//Header/FieldValue").InnerText);
            // After splitting on '|', index 1 holds the agent's name, index 2 the agent's tax
            // code, and index 16 the agent's name again, all taken from Header_01.xml.
            string[] v = x.SelectSingleNode("//Table[TableID='1']/Row/FieldValue").InnerText.Split('|');
            Assert.Equal("Đại lý Thuế Minh An", v[1]);
            Assert.Equal("0101999999", v[2]);
            Assert.Equal("Đại lý Thuế Minh An", v[16]);
        }
    }
}
