// Stand-in for the maker's update site (update.example) and the download site (downloads.example),
// which are not on this machine. A small HTTP server on 127.0.0.1 that serves the files of a folder:
// a request for http://<host>/<path> gets <folder>/<host>/<path>, or 404 when there is no such file.
// The program reaches it through http_proxy=http://127.0.0.1:<port> (Mono's WebClient honours it),
// so the request line carries the whole address: "GET http://update.example/etaxsign/... HTTP/1.1".
// An https address comes as "CONNECT <host>:443": the site answers it over TLS with its own
// self-signed certificate for the folder's host names, made at the first start as <folder>/site.pfx
// and <folder>/site.cer (the public part, which the client must trust: ./start adds it to Mono's
// "Trust" store).
// usage: dotnet UpdateSite.dll <port> <folder>   (a net10.0 program, as ./start runs it)
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace UpdateSite
{
    static class Program
    {
        static string root;
        static X509Certificate2 certificate;

        static void Main(string[] args)
        {
            root = Path.GetFullPath(args[1]);
            certificate = Certificate();
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("UpdateSite: serving " + root + " on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try { Answer(stream, "http"); }
                catch (Exception e) { Console.WriteLine("UpdateSite: " + e.Message); }
            }
        }

        static void Answer(Stream stream, string scheme)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            string host = "";
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                    host = line.Substring(5).Trim().Split(':')[0];
            if (request.Length < 2)
                return;
            if (request[0] == "CONNECT")
            {
                byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                stream.Write(ok, 0, ok.Length);
                using (var tls = new SslStream(stream))
                {
                    tls.AuthenticateAsServer(certificate);
                    Answer(tls, "https");
                }
                return;
            }
            string path = request[1];
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                var uri = new Uri(path);
                host = uri.Host;
                path = uri.AbsolutePath;
            }
            string file = Path.Combine(root, host, Uri.UnescapeDataString(path.Split('?')[0]).TrimStart('/'));
            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not found");
            string status = File.Exists(file) ? "200 OK" : "404 Not Found";
            Console.WriteLine(request[0] + " " + scheme + "://" + host + path + " -> " + status);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            if (request[0] != "HEAD")
                stream.Write(body, 0, body.Length);
        }

        static X509Certificate2 Certificate()
        {
            string pfx = Path.Combine(root, "site.pfx");
            if (!File.Exists(pfx))
            {
                using RSA key = RSA.Create(2048);
                var request = new CertificateRequest("CN=UpdateSite stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                foreach (string host in Directory.GetDirectories(root))
                    names.AddDnsName(Path.GetFileName(host));
                request.CertificateExtensions.Add(names.Build());
                using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
                File.WriteAllBytes(pfx, made.Export(X509ContentType.Pfx));
                File.WriteAllBytes(Path.Combine(root, "site.cer"), made.Export(X509ContentType.Cert));
            }
            return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
        }
    }
}
