using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using LorroRix.ObjectData.ObjectValueWrapper;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    /// <summary>
    /// Carries a Bitmap as encoded bytes, because only TypedValue is serialized. The getter
    /// rebuilds an Image lazily from those bytes.
    /// </summary>
    [DataContract]
    public sealed class BitmapValueWrapper : ObjectValueWrapper
    {
        #region private property
        //This variable will not be serialized and is used as a local copy of the deserialized data
        private Image _value;
        #endregion

        #region constructor/destructor
        public BitmapValueWrapper()
        {
        }
        #endregion

        /// <summary>
        /// Protobuf and DataContract both use field 1. Changing this order breaks data that is
        /// already stored or sent.
        /// </summary>
        [DataMember(Order = 1)]
        public byte[] TypedValue { get; set; }

        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]//protobuf
        public override object Value
        {
            // The decoded image is cached, so it is decoded once per instance. Setting TypedValue
            // directly afterwards does not refresh the cache.
            get
            {
                //Deserialize the bitmap into memory as a MemoryStream
                if (TypedValue != null && _value == null)
                {
                    // The stream must stay open for the lifetime of the image created from it.
                    MemoryStream ms = new MemoryStream(TypedValue);
                    _value = Image.FromStream(ms);
                }
                return _value;
            }
            // Only a Bitmap is accepted. Any other value, including other Image types, clears both
            // fields. A conversion failure also clears both fields rather than throwing.
            set
            {
                try
                {
                    if (value is Bitmap bmp)
                    {
                        //Assigned deserialzed image as local copy
                        _value = bmp;
                        //Create an image converter
                        var converter = new ImageConverter();
                        TypedValue = (byte[])converter.ConvertTo(bmp, typeof(byte[]));
                    }
                    else
                    {
                        _value = null;
                        TypedValue = null;
                    }
                }
                catch (Exception)
                {

                    _value = null;
                    TypedValue = null;
                }
            }
        }

    }
}
