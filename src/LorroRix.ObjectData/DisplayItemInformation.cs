/*
 * Abstract base for the items placed in a custom view. It holds the position, size, colors, font
 * settings, stacking and tab order, and text alignment shared by labels, fields, images and fixed
 * fields. Every setter refuses edits when the base reports read-only and raises PropertyChanged on
 * success, and three of them quietly ignore out-of-range values. Subclasses are registered with
 * both serializers so that a list typed as this base can round-trip its concrete items. Each
 * subclass builds its Clone on BaseClone and names itself through GetFieldTypeName.
 */
using System;
using ContentAlignment = System.Drawing.ContentAlignment;
using System.ComponentModel;
using System.Xml.Serialization;
using Atom.Mvp;
using Atom.Core.Editors;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System.Runtime.Serialization;
using ProtoBuf;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// KnownType lets the data-contract serializers, JSON included, write and read the four
    /// subclasses through this base type. The ProtoInclude tags 1000 to 1003 do the same for
    /// protobuf and must stay fixed, since they identify the subtype in stored data.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DisplayLabelInformation)), KnownType(typeof(DisplayFieldInformation)), KnownType(typeof(DisplayImageInformation)), KnownType(typeof(DisplayFixedFieldInformation))]
    [ProtoInclude(1000, typeof(DisplayLabelInformation)), ProtoInclude(1001, typeof(DisplayFieldInformation)), ProtoInclude(1002, typeof(DisplayImageInformation)), ProtoInclude(1003, typeof(DisplayFixedFieldInformation))]
    public abstract class DisplayItemInformation : ReadOnlyViewModelBase, ICloneable
    {
        public const string DefaultFontFamily = "Comic Sans MS";
        /// <summary>
        /// 8f is a float literal, widened to the double 8.0 exactly.
        /// </summary>
        public const double DefaultFontSize = 8f;

        /// <summary>
        /// Orders 1 to 15 are the base class's serialized members; subclasses start their own at
        /// 100.
        /// </summary>
        [DataMember(Order = 1)]
        private Guid _id;

        [DataMember(Order = 2)]
        private int _locationX;

        [DataMember(Order = 3)]
        private int _locationY;

        [DataMember(Order = 4)]
        private int _width;

        [DataMember(Order = 5)]
        private int _height;

        [DataMember(Order = 6)]
        private string _backColorArgb;

        [DataMember(Order = 7)]
        private string _foreColorArgb;

        [DataMember(Order = 8)]
        private string _fontFamilyName;

        [DataMember(Order = 9)]
        private double _fontSize;

        [DataMember(Order = 10)]
        private FontStyle _fontStyle;

        [DataMember(Order = 11)]
        private FontStretch _fontStretch;

        [DataMember(Order = 12)]
        private FontWeight _fontWeight;

        [DataMember(Order = 13)]
        private int _zOrder;

        [DataMember(Order = 14)]
        private int _tabOrder;

        [DataMember(Order = 15)]
        private ContentAlignment _textAlign;

        /// <summary>
        /// method force inheriting classes to implement the get type method
        /// </summary>
        /// <returns></returns>
        public abstract string GetFieldTypeName();

        protected DisplayItemInformation()
        {
            // Each new item gets a fresh Guid. BaseClone then overwrites it, so a clone carries
            // its source's Id.
            _id = Guid.NewGuid();
        }

        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public int LocationX
        {
            get { return _locationX; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _locationX = value;
                OnPropertyChanged(nameof(LocationX));
            }
        }

        public int LocationY
        {
            get { return _locationY; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _locationY = value;
                OnPropertyChanged(nameof(LocationY));
            }
        }
        /// <summary>
        /// Width and Height, like the colors and fonts, accept any value; only ZOrder, TabOrder and
        /// TextAlign filter their input.
        /// </summary>
        [Browsable(false)]
        public int Width
        {
            get { return _width; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _width = value;
                OnPropertyChanged(nameof(Width));
            }
        }
        [Browsable(false)]
        public int Height
        {
            get { return _height; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        /// <summary>
        /// Colors are stored as strings, and no format is checked on set.
        /// </summary>
        [Browsable(false)]
        public string BackColorArgb
        {
            get { return _backColorArgb; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _backColorArgb = value;
                OnPropertyChanged(nameof(BackColorArgb));
            }
        }

        [Browsable(false)]
        public string ForeColorArgb
        {
            get { return _foreColorArgb; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _foreColorArgb = value;
                OnPropertyChanged(nameof(ForeColorArgb));
            }
        }

        /// <summary>
        /// Font Family
        /// </summary>
        [Browsable(false)]
        public string FontFamilyName
        {
            get { return _fontFamilyName; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _fontFamilyName = value;
                OnPropertyChanged(nameof(FontFamilyName));
            }
        }
        /// <summary>
        /// Gets / sets font size
        /// </summary>
        [Browsable(false)]
        public double FontSize
        {
            // Font size is not range-checked, so zero or negative values are stored as given.
            get { return _fontSize; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }
        /// <summary>
        /// Gets / sets font style
        /// </summary>
        [Browsable(false)]
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _fontStyle = value;
                OnPropertyChanged(nameof(FontStyle));
            }
        }
        /// <summary>
        /// Gets / sets font stretch
        /// </summary>
        [Browsable(false)]
        public FontStretch FontStretch
        {
            get { return _fontStretch; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _fontStretch = value;
                OnPropertyChanged(nameof(FontStretch));
            }
        }
        /// <summary>
        /// Gets / sets font weight
        /// </summary>
        [Browsable(false)]
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _fontWeight = value;
                OnPropertyChanged(nameof(FontWeight));
            }
        }
        /// <summary>
        /// Gets / sets z order
        /// </summary>
        [Browsable(false)]
        public int ZOrder
        {
            get { return _zOrder; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                // Negative values are dropped without an exception or notification, and ZOrder
                // keeps its old value. The read-only check above still runs first and throws even
                // for a negative value.
                if (value >= 0)
                {
                    _zOrder = value;
                    OnPropertyChanged(nameof(ZOrder));
                }
            }
        }
        /// <summary>
        /// Gets / sets tab order
        /// </summary>
        [Browsable(false)]
        public int TabOrder
        {
            get { return _tabOrder; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                // Same rule as ZOrder: a negative tab order is ignored silently.
                if (value >= 0)
                {
                    _tabOrder = value;
                    OnPropertyChanged(nameof(TabOrder));
                }
            }
        }
        /// <summary>
        /// Gets / sets text align
        /// </summary>
        [Browsable(false)]
        public ContentAlignment TextAlign
        {
            get { return _textAlign; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                // default(ContentAlignment) is 0, so only values below zero, which can come only
                // from casting an int, are ignored. Zero and the defined alignments are stored.
                if (value >= default(ContentAlignment))
                {
                    _textAlign = value;
                    OnPropertyChanged(nameof(TextAlign));
                }
            }
        }
        /// <summary>
        /// Shared cloning step for subclasses. new T() runs the subclass constructor, and the
        /// defaults it sets, such as a fresh Guid, label text or fixed field, are then overwritten:
        /// here for the fifteen base fields, and in the subclass for its own. Fields are assigned
        /// directly, so no setters, read-only checks or notifications run.
        /// </summary>
        protected T BaseClone<T>() where T : DisplayItemInformation, new()
        {
            var viewItem = new T
            {
                _id = _id,
                _locationX = _locationX,
                _locationY = _locationY,
                _width = _width,
                _height = _height,
                _backColorArgb = _backColorArgb,
                _foreColorArgb = _foreColorArgb,
                _fontFamilyName = _fontFamilyName,
                _fontSize = _fontSize,
                _fontStyle = _fontStyle,
                _fontStretch = _fontStretch,
                _fontWeight = _fontWeight,
                _zOrder = _zOrder,
                _tabOrder = _tabOrder,
                _textAlign = _textAlign,
            };
            return viewItem;
        }
    }
}
