using System.IO.Compression;

namespace Atom.Core.Serialization
{
    /// <summary>
    /// Object to byte array conversions of the application (optionally GZip compressed), done by
    /// the binary converter set at startup.
    /// </summary>
    public static class AtomSerializer
    {
        private static bool _isCurrentSerializer;
        private static BinarySerializerProtobuf _converter;

        public static void SetAsCurrentSerializer(bool value) => _isCurrentSerializer = value;

        public static void SetBinaryConverter(BinarySerializerProtobuf converter) => _converter = converter;

        public static byte[] ObjectToByteArray(object obj) => Converter.Serialize(obj);

        /// <summary>
        /// useDeserializationBinder only concerned the former binary formatter; protobuf reads the
        /// wrapped types it knows.
        /// </summary>
        public static object ByteArrayToObject(byte[] arrBytes, bool useDeserializationBinder = true) => Converter.Deserialize(arrBytes);

        public static byte[] ObjectToByteArrayCompressed(object obj)
        {
            byte[] data = ObjectToByteArray(obj);
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        public static object ByteArrayDecompressedToObject(byte[] arrBytes)
        {
            using var input = new GZipStream(new MemoryStream(arrBytes), CompressionMode.Decompress);
            using var output = new MemoryStream();
            input.CopyTo(output);
            return ByteArrayToObject(output.ToArray());
        }

        private static BinarySerializerProtobuf Converter =>
            _isCurrentSerializer && _converter != null
                ? _converter
                : throw new InvalidOperationException("No binary serializer: enable the protobuf serializer at startup.");
    }
}
