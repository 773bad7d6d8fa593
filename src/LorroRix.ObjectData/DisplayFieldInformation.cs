/*
 * Display item that shows a custom field's value. It adds the field id, a view item type and
 * optional minimum and maximum numbers to the shared layout and font settings of
 * DisplayItemInformation. Clone builds the shared part through BaseClone and then copies these
 * four fields.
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
    public class DisplayFieldInformation : DisplayItemInformation
    {
        /// <summary>
        /// Orders from 100 upward keep these members clear of the base class's 1 to 15 and of the
        /// subtype tags 1000 to 1003 in protobuf data.
        /// </summary>
        [DataMember(Order = 100)]
        private long _customFieldId;
        [DataMember(Order = 101)]
        private ViewItemType _viewItemType;
        [DataMember(Order = 102)]
        private double? _minValue;
        [DataMember(Order = 103)]
        private double? _maxValue;

        /// <summary>
        /// Gets / sets the id of the custom field
        /// </summary>
        [Browsable(false)]
        public long CustomFieldId
        {
            get { return _customFieldId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _customFieldId = value;
                OnPropertyChanged(nameof(CustomFieldId));
            }
        }

        /// <summary>
        /// Gets / sets the view item type
        /// </summary>
        [Browsable(false)]
        public ViewItemType ViewItemType
        {
            get { return _viewItemType; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _viewItemType = value;
                OnPropertyChanged(nameof(ViewItemType));
            }
        }

        /// <summary>
        /// Gets / sets the min number value
        /// </summary>
        public double? MinValue
        {
            // Either bound can be null, and nothing here requires MinValue to be at or below
            // MaxValue.
            get { return _minValue; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _minValue = value;
                OnPropertyChanged(nameof(MinValue));
            }
        }

        /// <summary>
        /// Gets / sets the max number value
        /// </summary>
        public double? MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _maxValue = value;
                OnPropertyChanged(nameof(MaxValue));
            }
        }

        #region System.ICloneable Implementation

        /// <summary>
        /// BaseClone creates the new instance and copies the base fields, including Id, so the
        /// clone keeps the same Guid as its source.
        /// </summary>
        public override object Clone()
        {
            var viewItem = this.BaseClone<DisplayFieldInformation>();
            viewItem._customFieldId = _customFieldId;
            viewItem._viewItemType = _viewItemType;
            viewItem._maxValue = _maxValue;
            viewItem._minValue = _minValue;
            return viewItem;
        }
        /// <summary>
        /// Returns the short type label for this subclass; the sibling classes return Label,
        /// FixedField and Picture.
        /// </summary>
        public override string GetFieldTypeName()
        {
            return "Field";
        }

        #endregion
    }
}
