/*
 * Serializable holder of raw bytes with DataFullSize and DataOffset values. The DataMember Order
 * values fix the field order, and protobuf-net also uses them as field numbers.
 */
using System.Runtime.Serialization;


namespace Atom.Network.Rpc
{
    
    [DataContract]
    public class StreamingMessageResult
    {
        public StreamingMessageResult(byte[] rawData, int dataFullSize, int dataOffset)
        {
            RawData = rawData;
            DataFullSize = dataFullSize;
            DataOffset = dataOffset;
        }
        /// <summary>
        /// Parameterless constructor for serializers that create the object before filling its
        /// private setters.
        /// </summary>
        private StreamingMessageResult() { }
        
        [DataMember(Order = 1)]
        public byte[] RawData { get; private set; }

        [DataMember(Order = 2)]
        public int DataFullSize { get; private set; }

        [DataMember(Order = 3)]
        public int DataOffset { get; private set; }

        /// <summary>
        /// The message serialized whole in RawData, as a raw message (MessageRaw) carries it.
        /// </summary>
        public IMessage ToMessage()
        {
            // Reads all of RawData as one protobuf-net IMessage; DataFullSize and DataOffset are
            // not consulted.
            using (MemoryStream ms = new(RawData))
            {
                return ProtoBuf.Serializer.Deserialize<IMessage>(ms);
            }
        }
    }
}
