using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using LorroRix.ObjectData.ObjectValueWrapper;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    /// <summary>
    /// Same scheme as BitmapValueWrapper, but any Image is accepted, not just a Bitmap.
    /// </summary>
    [DataContract]
    public sealed class ImageValueWrapper : ObjectValueWrapper
    {
        #region private property
        //This variable will not be serialized and is used as a local copy of the deserialized data
        private Image _value;
        #endregion

        #region constructor/destructor
        public ImageValueWrapper()
        {
        }
        #endregion

        /// <summary>
        /// Field 1 in both serializers. Keep it stable for compatibility with existing data.
        /// </summary>
        [DataMember(Order = 1)]
        public byte[] TypedValue { get; set; }

        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]//protobuf
        public override object Value
        {
            // Decoded lazily and cached. Direct changes to TypedValue after the first read are not
            // reflected.
            get
            {
                //Deserialize the image into memory as a MemoryStream
                if (TypedValue != null && _value == null)
                {
                    // The stream must stay open for the lifetime of the image created from it.
                    MemoryStream ms = new MemoryStream(TypedValue);
                    _value = Image.FromStream(ms);
                }
                return _value;
            }
            // A value that is not an Image, or that fails conversion, clears both fields instead
            // of throwing.
            set
            {
                try
                {
                    if (value is Image img)
                    {
                        //Assigned deserialzed image as local copy
                        _value = img;
                        //Create an image converter
                        var converter = new ImageConverter();
                        TypedValue = (byte[])converter.ConvertTo(img, typeof(byte[]));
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
