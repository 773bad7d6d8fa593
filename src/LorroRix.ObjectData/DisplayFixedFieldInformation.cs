/*
 * Display item bound to one of a fixed set of fields chosen by the FixedField enum, starting at
 * Position. Its Clone copies the base settings and then the chosen field.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using ProtoBuf;

namespace LorroRix.ObjectData
{
    [DataContract]
    public class DisplayFixedFieldInformation : DisplayItemInformation
    {
        [DataMember(Order = 100)]
        private FixedField _fixedField;

        /// <summary>
        /// Class constructor
        /// </summary>
        public DisplayFixedFieldInformation()
        {
            // Set through the property, so the read-only check and a change notification run here.
            // Clone later overwrites this default with the source's value.
            FixedField = FixedField.Position;
        }

        /// <summary>
        /// Gets / sets the fixed field
        /// </summary>
        [Browsable(false)]
        public FixedField FixedField
        {
            get { return _fixedField; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _fixedField = value;
                OnPropertyChanged(nameof(FixedField));
            }
        }

        #region System.ICloneable Implementation

        public override object Clone()
        {
            var viewItem = this.BaseClone<DisplayFixedFieldInformation>();
            viewItem._fixedField = _fixedField;
            return viewItem;
        }

        public override string GetFieldTypeName()
        {
            return "FixedField";
        }

        #endregion
    }
}
