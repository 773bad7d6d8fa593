/*
 * Serialize asks the factory for a wrapper, which fails with NotSupportedException when the type
 * is not supported, and writes that wrapper with protobuf-net. Deserialize reads the bytes back as
 * a wrapper and returns its Value.
 */
namespace Atom.Core.Serialization
{
    /// <summary>
    /// Converts objects to bytes and back with protobuf, through the wrappers of the factory.
    /// </summary>
    public class BinarySerializerProtobuf
    {
        private readonly IProtobufObjectValueWrapperFactory _factory;

        public BinarySerializerProtobuf(IProtobufObjectValueWrapperFactory factory)
        {
            _factory = factory;
        }

        public byte[] Serialize(object value)
        {
            // When the value is null, the message ends with an empty type name.
            var wrapper = _factory.CreateObjectValueWrapper(value)
                          ?? throw new NotSupportedException("No protobuf wrapper for type " + value?.GetType().FullName);
            using var ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize(ms, wrapper);
            return ms.ToArray();
        }

        public object Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            // Returns null when no wrapper is read.
            return ProtoBuf.Serializer.Deserialize<IProtobufObjectValueWrapper>(ms)?.Value;
        }
    }
}
