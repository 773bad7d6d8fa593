/*
 * Serialize uses XmlSerializer and lets the caller set indentation and the XML declaration. The
 * DataContract pair writes and reads XML with DataContractSerializer. Output is built in a
 * StringBuilder, so any declaration written reports UTF-16 encoding.
 */
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Atom.Core
{
    /// <summary>
    /// Serializes an object to an XML string and back, with the XmlSerializer or the
    /// DataContractSerializer.
    /// </summary>
    public static class StringXml<T>
    {
        public static string Serialize(T value, bool indent, bool omitXmlDeclaration)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = indent, OmitXmlDeclaration = omitXmlDeclaration }))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
            }
            // The string is read only after the using block has disposed the writer, so all of its
            // output is flushed.
            return sb.ToString();
        }

        public static string SerializeWithDataContract(T value, bool indent)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = indent }))
            {
                new DataContractSerializer(typeof(T)).WriteObject(writer, value);
            }
            return sb.ToString();
        }

        public static T DeserializeDataContract(string xml)
        {
            using var reader = XmlReader.Create(new StringReader(xml));
            return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }
    }
}
