/*
 * Abstract base that lets values of several kinds travel as a plain object through both
 * DataContract and protobuf serialization. Each subclass keeps its data in a typed serialized
 * member and maps it to and from the Value property. Both serializers skip Value itself.
 */
using System.Runtime.Serialization;
using Atom.Core.Serialization;
using LorroRix.ObjectData.ObjectValueWrapper;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    /// <summary>
    /// Each subclass is registered twice, as a DataContract known type and as a protobuf include
    /// with a field number from 1 to 8. Protobuf writes that number to mark which subclass follows,
    /// so existing numbers must stay as they are. A new subclass needs both attributes and an
    /// unused number.
    /// </summary>
    [DataContract]
    [System.Runtime.Serialization.KnownType(typeof(BitmapValueWrapper))]
    [ProtoBuf.ProtoInclude(1, typeof(BitmapValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(ImageValueWrapper))]
    [ProtoBuf.ProtoInclude(2, typeof(ImageValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(SvgImageValueWrapper))]
    [ProtoBuf.ProtoInclude(3, typeof(SvgImageValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(NullValueWrapper))]
    [ProtoBuf.ProtoInclude(4, typeof(NullValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(ListCloneableGpsLightValueWrapper))]
    [ProtoBuf.ProtoInclude(5, typeof(ListCloneableGpsLightValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(StringValueWrapper))]
    [ProtoBuf.ProtoInclude(6, typeof(StringValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(TupleByteByteValueWrapper))]
    [ProtoBuf.ProtoInclude(7, typeof(TupleByteByteValueWrapper))]
    [System.Runtime.Serialization.KnownType(typeof(TupleStringStringValueWrapper))]
    [ProtoBuf.ProtoInclude(8, typeof(TupleStringStringValueWrapper))]

    public abstract class ObjectValueWrapper : IProtobufObjectValueWrapper
    {
        #region constructor/destructor
        protected ObjectValueWrapper()
        {
        }
        #endregion

        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]//protobuf
        public abstract object Value { get; set; }
    }
}
