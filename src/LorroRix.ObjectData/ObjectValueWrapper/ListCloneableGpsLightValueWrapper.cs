/*
 * Carries a ListCloneable<GpsLight> through serialization: TypedValue is the serialized member,
 * and Value exposes it as object. Assigning Value anything other than that list type, including
 * null, stores null instead of throwing.
 */
using System.Runtime.Serialization;
using Atom.Core;
using LorroRix.ObjectData.ObjectValueWrapper;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    [DataContract]
    public class ListCloneableGpsLightValueWrapper : ObjectValueWrapper
    {
        public ListCloneableGpsLightValueWrapper()
        {

        }

        [DataMember(Order = 1)]
        public ListCloneable<GpsLight> TypedValue { get; set; }

        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]//protobuf
        public override object Value
        {
            get => TypedValue;
            set
            {
                if (value is ListCloneable<GpsLight> gpsLights)
                    TypedValue = gpsLights;
                else
                    TypedValue = null;
            }
        }
    }
}
