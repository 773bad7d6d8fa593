/*
 * Stands for a null value in serialized data: the setter ignores whatever is assigned and sets
 * TypedValue to null, so assigning any value leaves Value reading null.
 */
using System.Runtime.Serialization;
using LorroRix.ObjectData.ObjectValueWrapper;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    [DataContract]
    public sealed class NullValueWrapper : ObjectValueWrapper
    {
        public NullValueWrapper()
        {
        }

        [DataMember(Order = 1)]
        public int? TypedValue { get; private set; }

        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]//protobuf
        public override object Value
        {
            get => TypedValue;
            set => TypedValue = null;
        }
    }
}
