using DevExpress.Utils.Svg;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    /// <summary>
    /// Wraps an SvgImage as its saved byte form for serialization, and keeps the decoded image
    /// cached so it is not reloaded.
    /// </summary>
    [DataContract]
    public sealed class SvgImageValueWrapper : ObjectValueWrapper
    {
        // Cached svgimage
        private SvgImage _value;

        /// <summary>
        /// <see cref="ObjectValueWrapper"/> constructor for new type to wrap.
        /// </summary>
        public SvgImageValueWrapper()
          : base()
        { }

        #region Public properties

        /// <summary>
        /// The saved SVG bytes are the only serialized state; the image object itself is never
        /// written.
        /// </summary>
        [DataMember(Order = 1)]
        public byte[] TypedValue { get; set; }

        /// <summary>
        /// Value of supported type.
        /// </summary>
        [IgnoreDataMember]
        [ProtoBuf.ProtoIgnore]
        public override object Value
        {
            get
            {
                // To avoid unneeded serialization we need to cache the value into field instead of property for Protobuf
                if (TypedValue != null && _value == null)
                {
                    // The image is decoded from the bytes lazily on the first get, and only while
                    // the cache is empty.
                    using (MemoryStream ms = new MemoryStream(TypedValue))
                    {
                        _value = SvgImage.FromStream(ms);
                    }
                }

                return _value;
            }
            set
            {
                try
                {
                    // To avoid unneeded serialization we need to cache the value into field instead of property for Protobuf
                    SvgImage newValue = value as SvgImage;
                    // Anything that is not an SvgImage, including null, clears both the cache and
                    // the bytes.
                    if (newValue != null)
                    {
                        _value = newValue;

                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The bytes are produced at set time, so serialization later reads a
                            // ready array.
                            newValue.Save(ms);
                            TypedValue = ms.ToArray();
                        }
                    }
                    else
                    {
                        _value = null;
                        TypedValue = null;
                    }
                }
                catch (Exception)
                {
                    // If Save fails, both fields are cleared so the cache and the bytes never
                    // disagree.
                    _value = null;
                    TypedValue = null;
                }
            }
        }
        #endregion
    }
}
