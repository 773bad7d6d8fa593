using Atom.Core.Serialization;
using NLog;
using LorroRix.ObjectData.ObjectValueWrapper;
using System;

namespace LorroRix.ObjectData.Serializer
{
    /// <summary>
    /// Process-wide singleton. It forwards calls to AtomSerializer, whose current serializer and
    /// binary converter are global state.
    /// </summary>
    public sealed class RcSerializer
    {
        private static readonly RcSerializer _instance;

        /// <summary>
        /// The static constructor creates the instance once, before first use, with the runtime's
        /// thread-safe type initialization.
        /// </summary>
        static RcSerializer()
        {
            _instance = new RcSerializer();
        }

        /// <summary>
        /// Private so that Instance is the only way to get the object.
        /// </summary>
        private RcSerializer()
        {

        }

        public static RcSerializer Instance
        {
            get => _instance;
        }
        /// <summary>
        /// Enable protobuf serialization on this application, must be called at start of the application if protobuf is required (ie on socket)
        /// </summary>
        public void EnableProtobufSerializer(ILogger logger)
        {
            //Set the AtomSerializer as the current serializer
            AtomSerializer.SetAsCurrentSerializer(true);
            //Set the ProtoBuf BinarySerializer here:
            AtomSerializer.SetBinaryConverter(new BinarySerializerProtobuf(new ProtobufObjectValueWrapperFactory(logger)));
        }
        /// <summary>
        /// Disabled custom protobuf serilializer
        /// </summary>
        public void DisableProtobufSerializer()
        {
            // Only clears the current-serializer flag. The binary converter set by
            // EnableProtobufSerializer is not reset here.
            AtomSerializer.SetAsCurrentSerializer(false);
        }

        /// <summary>
        /// Compresses any object into a byte array.
        /// </summary>
        /// <param name="obj">Objects to compress</param>
        /// <returns><see cref="byte"/>[]<br/>Object compressed</returns>
        public byte[] ObjectToByteArrayCompressed(object obj)
        {
            // The result depends on which serializer is current. Bytes written with protobuf
            // enabled must be read back with it enabled.
            return AtomSerializer.ObjectToByteArrayCompressed(obj);
        }

        /// <summary>
        /// Decompresses a byte array into an object whose type was unknown at compile time but run-time.
        /// </summary>
        /// <param name="arrBytes"></param>    
        /// <returns><see cref="object"/><br/>Decompressed object</returns>
        public object ByteArrayDecompressedToObject(byte[] arrBytes)
        {
            // Must be the counterpart of ObjectToByteArrayCompressed under the same serializer
            // setting.
            return AtomSerializer.ByteArrayDecompressedToObject(arrBytes);
        }

        /// <summary>
        /// Decode byte array to object
        /// </summary>
        /// <param name="arrBytes">Byte Array to be decoded</param>
        /// <param name="useDeserializationBinder">Use default Deserialization binder</param>        
        /// <returns><see cref="object"/></returns>
        public object ByteArrayToObject(byte[] arrBytes, bool useDeserializationBinder = true)
        {
            // The binder flag is passed straight to AtomSerializer.
            return AtomSerializer.ByteArrayToObject(arrBytes, useDeserializationBinder);
        }

        /// <summary>
        /// Encode an object to byte array
        /// </summary>
        /// <param name="obj"><see cref="object"/> to encode</param>
        /// <returns><see cref="byte[]"/></returns>
        public byte[] ObjectToByteArray(object obj)
        {
            // Uncompressed counterpart of ObjectToByteArrayCompressed. It cannot be read back with
            // ByteArrayDecompressedToObject.
            return AtomSerializer.ObjectToByteArray(obj);
        }
    }
}
