/*
 * Display item that carries a picture as raw bytes, adding only the image data to the base layout
 * and font settings.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using ProtoBuf;

namespace LorroRix.ObjectData
{
    [DataContract]
    public class DisplayImageInformation : DisplayItemInformation
    {
        [DataMember(Order = 100)]
        private byte[] _image;

        public DisplayImageInformation()
        {
        }
        /// <summary>
        /// Gets / sets the image data
        /// </summary>
        [Browsable(false)]
        public byte[] Image
        {
            get { return _image; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        #region System.ICloneable Implementation

        public override object Clone()
        {
            var viewItem = this.BaseClone<DisplayImageInformation>();
            // Only the array reference is copied, so the clone and its source share one byte
            // array, and writing into it changes both.
            viewItem._image = _image;
            return viewItem;
        }

        public override string GetFieldTypeName()
        {
            return "Picture";
        }

        #endregion
    }
}
