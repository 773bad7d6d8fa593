/*
 * Wraps a string for serialization: Value is the untyped view that both serializers ignore, while
 * TypedValue, member order 1, carries the data.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    [DataContract]
    public sealed class StringValueWrapper : ObjectValueWrapper
    {

        /// <summary>
        /// <see cref="ObjectValueWrapper"/> constructor for new type to wrap.
        /// </summary>

        public StringValueWrapper()
          : base()
        { }

        #region Public properties

        [DataMember(Order = 1)]
        public string TypedValue { get; set; }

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
                // The as cast gives null for any non-string input instead of throwing, so a value
                // of the wrong type is stored as no value.
                TypedValue = (value as string);
            }
        }
        #endregion
    }
}
