/*
 * Removes a record from an XML data file and checks whether a file is held open elsewhere.
 * XoaToKhaiImport loads the document, finds the first File element under /Envelope/Database/Years
 * whose id child equals the given id, detaches it and writes the whole document back to the same
 * path. XPathLiteral quotes that id so it can be placed in the query. IsFileLocked probes a file
 * by trying to open it exclusively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using TSD.Util;

namespace ObleRo
{
    public partial class TVANClientXmlDBUtility
    {
        private static string XPathLiteral(string value)
        {
            if (value == null) value = "";
            // A value such as O'Neil contains no double quote, so it is wrapped as "O'Neil"; a
            // value with both kinds, a'b"c, becomes concat('a',"'",'b"c').
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public static bool XoaToKhaiImport(string filePath, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlNode root = null;
            root = doc.SelectSingleNode("/Envelope/Database");
            // The path is absolute, so it is searched from the document root; if
            // /Envelope/Database is absent, root is null and this call throws.
            XmlNode n = root.SelectSingleNode("/Envelope/Database/Years/File[id =" + XPathLiteral(id) + "]");
            if (n != null)
            {
                if (n.ParentNode != null)
                {
                    n.ParentNode.RemoveChild(n);
                    // Only a successful removal saves; a false result leaves the file on disk
                    // unchanged.
                    doc.Save(filePath);
                    return true;
                }
                else return false;
            }
            else return false;
        }
        /// <summary>
        /// Kiểm tra file xml có bị khóa không
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            // A missing file is reported as not locked.
            if (!file.Exists) return false;
            FileStream stream = null;
            try
            {
                // FileShare.None makes the open fail with IOException while any other handle is
                // open; other exception types are not caught and propagate.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

    }
}
