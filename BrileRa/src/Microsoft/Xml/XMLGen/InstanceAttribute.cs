/*
 * Represents one attribute in a generated XML instance, holding its qualified name and schema use
 * and linking to the next attribute in a chain.
 */
using System.Xml;
using System.Xml.Schema;
namespace Microsoft.Xml.XMLGen 
{
    internal class InstanceAttribute: InstanceObject 
    {
	    private XmlSchemaUse attrUse;
	    private InstanceAttribute nextAttribute = null;
	    internal InstanceAttribute(XmlQualifiedName name) 
	    {
		    // Builds a fresh name from the given name and namespace.
		    QualifiedName = new XmlQualifiedName(name.Name, name.Namespace);
	    }
	    internal XmlSchemaUse AttrUse
	    {
		    get {return attrUse;}
		    set {attrUse = value;}
	    }
	    /// <summary>
	    /// Forms a singly linked list; null marks the last attribute.
	    /// </summary>
	    internal InstanceAttribute NextAttribute
	    {
		    get {return nextAttribute;}
		    set {nextAttribute = value;}
	    }
    }
}
