/*
 * Fills in the TVAN registration forms for the company Program.MST and reads one of them back. It
 * writes the company header only when missing, then sets up one clsCreateHosoTVAN with the startup
 * path, company key, version and a certificate built from CertDer. With it, it creates form 05
 * with two rows and form 01, reads form 05's rows back by its id, and then creates the agent form.
 * The job passes only when all three ids are non-empty and exactly two rows come back.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace LibraryExample
{
    /// <summary>
    /// L6: the TVAN registration forms 05/ĐK-T-VAN, 01/ĐK-T-VAN and the agent's 01 form for the
    /// company Program.MST (its Data\MST\Header_01.xml), then form 05 read back.
    /// </summary>
    static class HosoTVAN
    {
        // A self-signed test certificate (CN=Cong ty Thu nghiem, O=ACME, C=VN), public part only:
        // form 01 writes its serial, subject, issuer and dates.
        const string CertDer = "MIICTjCCAbegAwIBAgIUdJyrscJEU1zScW7/imFxnezmEsUwDQYJKoZIhvcNAQELBQAwOTEbMBkGA1UEAwwSQ29uZyB0eSBUaHUgbmdoaWVtMQ0wCwYDVQQKDARBQ01FMQswCQYDVQQGEwJWTjAeFw0yNjEyMTQwNTU5MzlaFw00NjEyMDkwNTU5MzlaMDkxGzAZBgNVBAMMEkNvbmcgdHkgVGh1IG5naGllbTENMAsGA1UECgwEQUNNRTELMAkGA1UEBhMCVk4wgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANbeJ38RxVovS5FYSKXigVCpUOJM7iEYnp/gkH7u1t/q0BLfa1MplP42hC4SKl4IUSZDH3LZVE4las6SKjnqbPw5aS89UE6UuhbhP1H5u/lg2ZOP7AogjcaimS9Mh78bEyv4QHvFPGfu5JPXN0JRCp++UFOXZ66Yy6yLYo9VHm6jAgMBAAGjUzBRMB0GA1UdDgQWBBQRtqXk/OaqGReBDHc8X5seF/ZcTzAfBgNVHSMEGDAWgBQRtqXk/OaqGReBDHc8X5seF/ZcTzAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAAU+kT+Fhu1t5PXECFnrMjaUQNRfIrsgwHIVSQg4xELFO8fYaLUm72fvPp8tc+YwKNEF7n/uJWLRKZyZU1TuWNvW8jhfGCTMd3+V6Uq1agvYqemQDT4bbQweesvhpgaZoP4nPyZZNDy2gjIQ6LQ44uGk7y7pydm1s5nf0cIObfvV";

        public static bool Run(string startupPath)
        {
            string header = Path.Combine(startupPath, "Data", Program.MST, "Header_01.xml");
            // An existing header is left alone. In a fresh folder this one, with its agent fields,
            // is written first, because Program runs this job before ImportHtkk, whose Prepare
            // writes a shorter header only when none exists.
            if (!File.Exists(header))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(header));
                File.WriteAllText(header,
                    "<HeaderDN><TenDN>Công ty Thử Nghiệm</TenDN><DiaChi>1 Tràng Tiền</DiaChi><Email>tn@example.vn</Email><DienThoai>0243000000</DienThoai>" +
                    "<MaChiCuc>10101</MaChiCuc><TenChiCuc>Chi cục Thuế Hoàn Kiếm</TenChiCuc>" +
                    "<MADaiLy>0101999999</MADaiLy><TenDaiLy>Đại lý Thuế Minh An</TenDaiLy></HeaderDN>");
            }

            CreateHosoTVAN.clsCreateHosoTVAN hoso = new CreateHosoTVAN.clsCreateHosoTVAN();
            hoso.StartupPath = startupPath;
            hoso.Key_MADN = Program.MST;
            hoso.sVersion = "3.0";
            hoso.objCertificate = new X509Certificate2(Convert.FromBase64String(CertDer));

            // A monthly row (start period: the month before) and a yearly row (no period).
            string id05 = hoso.create05_DK_T_VAN(new[] { "5", "" }, new[] { "2013", "2013" },
                new[] { "01/GTGT", "03/TNDN" }, new[] { "Tờ khai thuế GTGT", "Quyết toán thuế TNDN" });
            // An empty id is treated as failure by the check at the end.
            string id01 = hoso.create01_DK_T_VAN();
            Console.WriteLine("   05/ĐK-T-VAN id " + id05 + ", 01/ĐK-T-VAN id " + id01 + " recorded in " + hoso.sPathDatabase);

            // Passed as null and filled by GetNoiDungToDK05; if ma stays null, the loop prints
            // nothing and the job fails.
            string[] ky = null, nam = null, ma = null, ten = null;
            hoso.GetNoiDungToDK05(id05, ref ky, ref nam, ref ma, ref ten);
            // ky, nam and ten are indexed by ma's length, so the four arrays are taken to come
            // back the same length.
            for (int i = 0; ma != null && i < ma.Length; i++)
                Console.WriteLine("   05 row: " + ma[i] + " | " + ten[i] + " | period '" + ky[i] + "' year " + nam[i]);

            string idDLT = hoso.create01_DK_T_VAN_DLT();
            Console.WriteLine("   01/ĐK-T-VAN-ĐLT id " + idDLT + ", also recorded in " + hoso.sPathDatabase);

            return id05 != "" && id01 != "" && idDLT != "" && ma != null && ma.Length == 2;
        }
    }
}
