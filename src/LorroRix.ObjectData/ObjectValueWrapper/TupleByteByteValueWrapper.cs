/*
 * Wraps a pair of byte arrays for serialization: the untyped Value, ignored by both serializers,
 * reads and writes TypedValue, the only data member.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    [DataContract]
    public class TupleByteByteValueWrapper : ObjectValueWrapper
    {

        /// <summary>
        /// <see cref="ObjectValueWrapper"/> constructor for new type to wrap.
        /// </summary>
        public TupleByteByteValueWrapper()
          : base()
        { }

        #region Public properties

        [DataMember(Order = 1)]
        public System.Tuple<byte[], byte[]> TypedValue { get; set; }

        /// <summary>
        /// Value of supported type.
        /// </summary>
        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]
        public override object Value
        {
            get
            {
                return TypedValue;
            }
            set
            {
                // Input of any other type, or null, is stored as null; a matching tuple is kept by
                // reference, not copied.
                TypedValue = (value as System.Tuple<byte[], byte[]>);
            }
        }
        #endregion
    }
}
