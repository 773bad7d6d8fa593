// Stand-in for Microsoft.Office.Core (Office shared library): the workbook's custom document
// properties and custom XML parts, kept in memory.
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties { msoPropertyTypeString = 4 }

    public class DocumentProperties : List<DocumentProperty>
    {
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            var p = new DocumentProperty { Name = Name, Value = Value };
            Add(p);
            return p;
        }
    }

    public class DocumentProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class CustomXMLParts : List<CustomXMLPart>
    {
        /// <summary>The part's NamespaceURI is the namespace of the XML's root element, as in Office.</summary>
        public CustomXMLPart Add(string XML, object SchemaCollection = null)
        {
            var part = new CustomXMLPart(this, XML, XDocument.Parse(XML).Root?.Name.NamespaceName);
            Add(part);
            return part;
        }
    }

    public class CustomXMLPart
    {
        private readonly CustomXMLParts _parts;
        internal CustomXMLPart(CustomXMLParts parts, string xml, string ns) { _parts = parts; XML = xml; NamespaceURI = ns; }

        public string XML { get; }
        public string NamespaceURI { get; }
        public void Delete() => _parts.Remove(this);
    }
}
