using System.Xml;

namespace Microsoft.Xml.XMLGen
{
    public partial class XmlSampleGenerator
    {
        /// <summary>
        /// The node at path (element names joined by "/", from the document root) whose elements
        /// are all in namespace ns, or null when there is none. An empty ns takes the names as
        /// they are.
        /// </summary>
        public static XmlNode GetXmlNode(XmlDocument doc, string ns, string path)
        {
            if (string.IsNullOrEmpty(ns))
                return doc.SelectSingleNode(path);
            XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);
            nsm.AddNamespace("x", ns);
            return doc.SelectSingleNode("x:" + path.Replace("/", "/x:"), nsm);
        }
    }

    /// <summary>
    /// A node of a generated instance, named by its qualified name.
    /// </summary>
    internal class InstanceObject
    {
        private XmlQualifiedName qualifiedName;
        internal XmlQualifiedName QualifiedName
        {
            get { return qualifiedName; }
            set { qualifiedName = value; }
        }
    }
}
