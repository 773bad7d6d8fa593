/*
 * Lets XmlSerializer write and read a dictionary as item elements, each holding a key element and
 * a value element. WriteXml adds an assembly-qualified type attribute when a value's runtime type
 * differs from TValue, and ReadXml uses that attribute to choose the serializer. Both use
 * serializers cached per type in a static map. Clone copies the entries and clones values that
 * implement ICloneable.
 */
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Atom.Core
{
    /// <summary>
    /// Dictionary that the XmlSerializer can write: one item element per entry, each with its key
    /// and value. A value of a derived type is written with its type name so it reads back as it was.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable, ICloneable
    {
        /// <summary>
        /// Static in a generic class, so each closed SerializableDictionary&lt;TKey, TValue&gt; has
        /// its own cache; ConcurrentDictionary allows concurrent lookups from reads and writes.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new();

        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        public object Clone()
        {
            var clone = new SerializableDictionary<TKey, TValue>();
            foreach (var kvp in this)
            {
                // Keys are not cloned, and values that are not ICloneable are shared with the
                // original. A Clone result that is not a TValue throws InvalidCastException.
                clone.Add(kvp.Key, kvp.Value is ICloneable c ? (TValue)c.Clone() : kvp.Value);
            }
            return clone;
        }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            // The flag must be taken before Read moves past the start tag. An empty dictionary
            // element has no end tag to consume, so reading stops there.
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;
            reader.MoveToContent();

            var keySerializer = GetSerializer(typeof(TKey));
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Nodes between items that are not elements are stepped over.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                // The key element holds whatever XmlSerializer writes for TKey, for example a
                // string element for string keys.
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.MoveToContent();

                string typeName = reader.GetAttribute("type");
                // A type name that Type.GetType cannot resolve falls back to TValue.
                Type valueType = typeName != null ? Type.GetType(typeName) ?? typeof(TValue) : typeof(TValue);
                TValue value = default;
                // WriteXml writes an empty value element for a null value, so such entries read
                // back as default(TValue).
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement("value");
                    value = (TValue)GetSerializer(valueType).Deserialize(reader);
                    reader.ReadEndElement();
                }
                // A repeated key makes Add throw ArgumentException, which stops the read.
                Add(key, value);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the dictionary's end tag, so the caller's reader resumes after it.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = GetSerializer(typeof(TKey));
            foreach (var kvp in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, kvp.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                if (kvp.Value != null)
                {
                    Type valueType = kvp.Value.GetType();
                    // For example, with TValue object and a value of 5, the attribute names
                    // System.Int32 and the value is written by the int serializer.
                    if (valueType != typeof(TValue))
                        writer.WriteAttributeString("type", valueType.AssemblyQualifiedName);
                    GetSerializer(valueType).Serialize(writer, kvp.Value);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        private static XmlSerializer GetSerializer(Type type) => Serializers.GetOrAdd(type, t => new XmlSerializer(t));
    }
}
