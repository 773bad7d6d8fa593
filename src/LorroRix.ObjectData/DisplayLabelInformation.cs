/*
 * Display item showing fixed text, starting as LABEL and cloned with the base settings plus its
 * text.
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
    public class DisplayLabelInformation : DisplayItemInformation
    {
        [DataMember(Order = 100)]
        private string _labelText;

        public DisplayLabelInformation()
        {
            // Set through the property, so the read-only check and change notification run during
            // construction. Clone replaces this default with the source's text.
            LabelText = "LABEL";
        }

        /// <summary>
        /// Gets / sets the label text
        /// </summary>
        [Browsable(false)]
        public string LabelText
        {
            get { return _labelText; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _labelText = value;
                OnPropertyChanged(nameof(LabelText));
            }
        }

        #region System.ICloneable Implementation

        public override object Clone()
        {
            var viewItem = this.BaseClone<DisplayLabelInformation>();
            // Strings are immutable, so sharing the reference still leaves the clone's text
            // independent of the source's.
            viewItem._labelText = _labelText;
            return viewItem;
        }

        public override string GetFieldTypeName()
        {
            return "Label";
        }

        #endregion
    }
}
