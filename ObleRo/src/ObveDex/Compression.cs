using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ObveDex
{
    /// <summary>
    /// Compression of the messages exchanged with the TVAN service: gzip carried as base64 text.
    /// </summary>
    public class Compression
    {
        /// <summary>
        /// Gzips the bytes and returns them as base64 text.
        /// </summary>
        public static string Compress(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(data, 0, data.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Reverses Compress and reads the result as UTF-8 text.
        /// </summary>
        public static string DeCompress(string data)
        {
            MemoryStream result = new MemoryStream();
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress))
            {
                zip.CopyTo(result);
            }
            return Encoding.UTF8.GetString(result.ToArray());
        }
    }
}
