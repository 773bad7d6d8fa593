/*
 * Holds one element of a pit board preset as change-notifying state: position and size, label text
 * or a fixed field, an image, colours, font settings, alignment and stacking order. A constructor
 * or CopyValueFrom fills it from a DisplayItemInformation. Text, image bytes or a fixed field are
 * read only when the element is the matching subtype, and the image bytes are turned back into an
 * Image through RcSerializer. Colours are stored as strings and exposed both raw and as WPF Color
 * values, while GetFont, GetBackColor and GetForeColor convert the same state into System.Drawing
 * values. Duplicate builds a separate instance carrying the same field values, Id included.
 */
using Atom.Core;
using Atom.Core.Attributes;
using Atom.Core.Editors;
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Serializer;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ColorTranslator = System.Drawing.ColorTranslator;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = LorroRix.StaticData.FontStyle;

namespace LorroRix.Client.ObjectData.ViewModel
{
    /// <summary>
    /// Most setters compare with the stored value first and call OnPropertyChanged only on a real
    /// change, so assigning the current value raises nothing. Some setters also raise a second name
    /// whose getter reads the same field.
    /// </summary>
    public class PitBoardPresetElementViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as a fresh Guid from the parameterless constructor and is overwritten by the
        /// element's Id when an element is given; Duplicate copies it unchanged.
        /// </summary>
        private Guid _id;
        private int _left;
        private int _top;
        private int _width;
        private int _height;
        /// <summary>
        /// Label text, filled only from DisplayLabelInformation elements; Text's getter ignores it
        /// while _fixedField holds a value.
        /// </summary>
        private string _text;
        /// <summary>
        /// These defaults apply only when no element is given: the element constructor overwrites
        /// the font name and size with the element's values, even when those are null or zero.
        /// </summary>
        private string _fontFamilyName = "Tahoma";
        private double _fontSize = 8.0;
        private FontStyle _fontStyle;
        private FontStretch _fontStretch;
        private FontWeight _fontWeight;
        /// <summary>
        /// The decoded form of _imageContent; the constructor and CopyValueFrom set the two
        /// together, while the Image setter changes only _image and leaves _imageContent as it was.
        /// </summary>
        private Image _image;
        private byte[] _imageContent;
        /// <summary>
        /// Colour strings, where null means the default colour (Black background, White text) in
        /// both the WPF getters and the System.Drawing helpers.
        /// </summary>
        private string _backColorArgb;
        private string _foreColorArgb;
        private int _zOrder;
        private ContentAlignment _textAlign = ContentAlignment.MiddleCenter;
        /// <summary>
        /// Null when the element is not a fixed field; a value switches Text to the "#" form and
        /// makes IsFixedField true.
        /// </summary>
        private FixedField? _fixedField;

        public PitBoardPresetElementViewModel()
        {
            _id = Guid.NewGuid();
        }

        /// <summary>
        /// Copies every shared setting from the element straight into the fields, so no change
        /// notifications are raised; a null element leaves the defaults and the new Guid from
        /// this().
        /// </summary>
        public PitBoardPresetElementViewModel(DisplayItemInformation element)
            : this()
        {
            if (element == null)
                return;

            _id = element.Id;
            _left = element.LocationX;
            _top = element.LocationY;
            _width = element.Width;
            _height = element.Height;
            _backColorArgb = (string)element.BackColorArgb?.Clone();
            _foreColorArgb = (string)element.ForeColorArgb?.Clone();
            // The 'as' casts yield null for other subtypes, so only a label gets text, only an
            // image element gets image bytes and only a fixed-field element gets a field; the rest
            // stay null.
            _text = (string)(element as DisplayLabelInformation)?.LabelText?.Clone();
            _fontFamilyName = (string)element.FontFamilyName?.Clone();
            _fontSize = element.FontSize;
            _fontStyle = element.FontStyle;
            _fontWeight = element.FontWeight;
            _fontStretch = element.FontStretch;
            _textAlign = element.TextAlign;
            _zOrder = element.ZOrder;
            _imageContent = (byte[])(element as DisplayImageInformation)?.Image?.Clone();
            if (_imageContent != null)
            {
                // The stored bytes are decoded into an Image so the Image property has a value,
                // and the byte array is kept alongside it for Duplicate to copy.
                _image = (Image)RcSerializer.Instance.ByteArrayDecompressedToObject(_imageContent);
            }
            _fixedField = (element as DisplayFixedFieldInformation)?.FixedField;
        }

        #region Inherited

        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        /// <summary>
        /// Gets or sets left
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Left")]
        [global::System.ComponentModel.Description("The Pit Board preset element horizontal position.")]
        [PropertyOrder(0)]
        [Browsable(true)]
        [ValidRange(0, 100)]
        public int Left
        {
            get { return _left; }
            // Any int is stored: the ValidRange attribute is not checked by this setter, so for
            // example 150 is kept as is.
            set
            {
                if (_left != value)
                {
                    _left = value;
                    OnPropertyChanged(nameof(Left));
                }
            }
        }

        /// <summary>
        /// Gets or sets the top
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Top")]
        [global::System.ComponentModel.Description("The Pit Board preset element vertical position.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [ValidRange(0, 100)]
        public int Top
        {
            get { return _top; }
            set
            {
                if (_top != value)
                {
                    _top = value;
                    OnPropertyChanged(nameof(Top));
                }
            }
        }

        /// <summary>
        /// Gets or sets the width
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Width")]
        [global::System.ComponentModel.Description("The Pit Board preset element width.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        [ValidRange(10, 100)]
        public int Width
        {
            get { return _width; }
            // As with Left, the 10 to 100 ValidRange is not checked here, and a value such as 5 is
            // stored unchanged.
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged(nameof(Width));
                }
            }
        }

        /// <summary>
        /// Gets or sets the height
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Height")]
        [global::System.ComponentModel.Description("The Pit Board preset element height.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        [ValidRange(10, 100)]
        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }

        /// <summary>
        /// Gets or sets the text
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Text")]
        [global::System.ComponentModel.Description("The Pit Board preset element text.")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public string Text
        {
            // While a fixed field is set, the result is "#" followed by the value EnumTools
            // returns for that field, and _text is ignored; if that value is not a string, the
            // 'as' cast yields null and the result is just "#".
            get
            {
                if (_fixedField != null)
                {
                    return "#" + (EnumTools.GetEnumValue(_fixedField.Value) as String);
                }
                return _text;
            }
            // Writes _text even while a fixed field is set, so the new value shows only once
            // _fixedField is null again.
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        /// <summary>
        /// Gets or sets the image
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Image")]
        [global::System.ComponentModel.Description("The Pit Board preset element image.")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public Image Image
        {
            get { return _image; }
            // The comparison is by reference, so assigning a different Image object raises Image
            // even if the pixels match; _imageContent is not updated.
            set
            {
                if (_image != value)
                {
                    _image = value;
                    OnPropertyChanged(nameof(Image));
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Background Color")]
        [global::System.ComponentModel.Description("The background color")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public Color BackColor
        {
            // Parses the stored string with the WPF ColorConverter on every read, so an unparsable
            // string throws here rather than in a setter.
            get
            {
                if (_backColorArgb == null)
                    return Colors.Black;
                return (Color)ColorConverter.ConvertFromString(_backColorArgb);
            }
            // Stores Color.ToString(); for example, Colors.Red becomes "#FFFF0000". The comparison
            // is on that string, and only BackColor is raised, not BackColorArgb.
            set
            {
                if (_backColorArgb != value.ToString())
                {
                    _backColorArgb = value.ToString();
                    OnPropertyChanged(nameof(BackColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color
        /// </summary>
        [Browsable(false)]
        public string BackColorArgb
        {
            get { return _backColorArgb; }
            // Raw string access used by CopyValueFrom and the System.Drawing helpers; it raises
            // only BackColorArgb, so bindings on BackColor are not told of the change.
            set
            {
                if (_backColorArgb != value)
                {
                    _backColorArgb = value;
                    OnPropertyChanged(nameof(BackColorArgb));
                }
            }
        }

        /// <summary>
        /// Gets or sets the forecolor.
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Text color")]
        [global::System.ComponentModel.Description("The text color")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public Color ForeColor
        {
            // Same scheme as BackColor, but a null string reads as White.
            get
            {
                if (_foreColorArgb == null)
                    return Colors.White;
                return (Color)ColorConverter.ConvertFromString(_foreColorArgb);
            }
            set
            {
                if (_foreColorArgb != value.ToString())
                {
                    _foreColorArgb = value.ToString();
                    OnPropertyChanged(nameof(ForeColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the forecolor
        /// </summary>
        [Browsable(false)]
        public string ForeColorArgb
        {
            get { return _foreColorArgb; }
            set
            {
                if (_foreColorArgb != value)
                {
                    _foreColorArgb = value;
                    OnPropertyChanged(nameof(ForeColorArgb));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Family")]
        [global::System.ComponentModel.Description("The text font")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public FontFamily FontFamily
        {
            // A new FontFamily is built from the stored name on every read; only the name is kept.
            get
            {
                return new FontFamily(_fontFamilyName);
            }
            // Compares and stores value.Source, and raises both FontFamily and FontFamilyName
            // because both read _fontFamilyName.
            set
            {
                if (_fontFamilyName != value.Source)
                {
                    _fontFamilyName = value.Source;
                    OnPropertyChanged(nameof(FontFamily));
                    OnPropertyChanged(nameof(FontFamilyName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Family Name")]
        [global::System.ComponentModel.Description("The text font")]
        [PropertyOrder(9)]
        [Browsable(false)]
        public string FontFamilyName
        {
            get{ return _fontFamilyName; }
            // Raises only FontFamilyName, so bindings on FontFamily are not notified.
            set
            {
                if (_fontFamilyName != value)
                {
                    _fontFamilyName = value;
                    OnPropertyChanged(nameof(FontFamilyName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Size")]
        [global::System.ComponentModel.Description("The text font size")]
        [PropertyOrder(10)]
        [Browsable(true)]
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(nameof(FontSize));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font italic
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Italic")]
        [global::System.ComponentModel.Description("The text font italic style")]
        [PropertyOrder(11)]
        [Browsable(true)]
        public bool FontItalic
        {
            // Reads true whenever the style's numeric value is above 1, so any style past that
            // value counts as italic, not only Italic itself.
            get
            {
                return (uint) this._fontStyle > 1U;
            }
            // Writes only Italic or Normal, so turning it on over another style past 1 replaces
            // that style with Italic. FontItalic and FontStyle are both raised because they share
            // _fontStyle.
            set
            {
                FontStyle fontStyle = value ? FontStyle.Italic : FontStyle.Normal;
                if (this._fontStyle != fontStyle)
                {
                    this._fontStyle = fontStyle;
                    this.OnPropertyChanged(nameof(FontItalic));
                    this.OnPropertyChanged(nameof(FontStyle));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font style
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Style")]
        [global::System.ComponentModel.Description("The text font style")]
        [PropertyOrder(12)]
        [Browsable(false)]
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            // Raises FontItalic too, because its getter is derived from the same field.
            set
            {
                if (this._fontStyle != value)
                {
                    this._fontStyle = value;
                    this.OnPropertyChanged(nameof(FontStyle));
                    this.OnPropertyChanged(nameof(FontItalic));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font stretch
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Stretch")]
        [global::System.ComponentModel.Description("The text font stretch")]
        [PropertyOrder(13)]
        [Browsable(false)]
        public FontStretch FontStretch
        {
            get { return _fontStretch; }
            // Stored and raised like the other font settings, but GetFont does not use it.
            set
            {
                if (this._fontStretch != value)
                {
                    this._fontStretch = value;
                    this.OnPropertyChanged(nameof(FontStretch));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font bold
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Bold")]
        [global::System.ComponentModel.Description("The text font bold style")]
        [PropertyOrder(14)]
        [Browsable(true)]
        public bool FontBold
        {
            // True when the weight's numeric value exceeds 400; GetFont uses the same test for its
            // Bold flag.
            get
            {
                return (uint) this._fontWeight > 400U;
            }
            // Writes only Bold or Normal, so clearing it drops any other weight to Normal;
            // FontBold and FontWeight are both raised.
            set
            {
                FontWeight fontWeight = value ? FontWeight.Bold : FontWeight.Normal;
                if (this._fontWeight != fontWeight)
                {
                    this._fontWeight = fontWeight;
                    this.OnPropertyChanged(nameof(FontBold));
                    this.OnPropertyChanged(nameof(FontWeight));
                }
            }
        }

        /// <summary>
        /// Gets or sets the font weight
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Font Weight")]
        [global::System.ComponentModel.Description("The text font weight")]
        [PropertyOrder(16)]
        [Browsable(false)]
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (this._fontWeight != value)
                {
                    this._fontWeight = value;
                    this.OnPropertyChanged(nameof(FontWeight));
                    this.OnPropertyChanged(nameof(FontBold));
                }
            }
        }

        [Browsable(false)]
        public int ZOrder
        {
            get { return _zOrder; }
            // Negative values are ignored without notification; for example, setting -1 leaves the
            // old order. The element constructor writes the field directly and skips this check.
            set
            {
                if (_zOrder != value && value >= 0)
                {
                    _zOrder = value;
                    OnPropertyChanged(nameof(ZOrder));
                }
            }
        }

        [Category("Pit Board Preset Element")]
        [DisplayName("Text Align")]
        [global::System.ComponentModel.Description("The text alignment")]
        [PropertyOrder(17)]
        [Browsable(true)]
        public ContentAlignment TextAlign
        {
            get { return _textAlign; }
            set
            {
                if (_textAlign != value)
                {
                    _textAlign = value;
                    OnPropertyChanged(nameof(TextAlign));
                }
            }
        }

        [Browsable(false)]
        public Boolean IsFixedField
        {
            // Computed from _fixedField, and no setter in this class raises it, so bindings see a
            // change only when they read it again.
            get { return _fixedField != null; }
        }

        /// <summary>
        /// Gets or sets the fixed field
        /// </summary>
        [Category("Pit Board Preset Element")]
        [DisplayName("Field")]
        [global::System.ComponentModel.Description("The Pit Board preset element field.")]
        [PropertyOrder(18)]
        [Browsable(true)]
        public FixedField FixedField
        {
            // When no field is set this returns the enum's default value, so IsFixedField is what
            // tells that default apart from no field.
            get { return _fixedField.GetValueOrDefault(); }
            // The value is non-nullable, so this property can set a field but never clear it; Text
            // is raised too because its getter switches on _fixedField.
            set
            {
                if (_fixedField != value)
                {
                    _fixedField = value;
                    OnPropertyChanged(nameof(FixedField));
                    OnPropertyChanged(nameof(Text));
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the new instance through an object initializer on private fields, so no
        /// notifications fire; the copy keeps this element's Id, so both share one Guid.
        /// </summary>
        public PitBoardPresetElementViewModel Duplicate()
        {
            PitBoardPresetElementViewModel newViewModel = new PitBoardPresetElementViewModel()
            {
                _id = _id,
                _left = _left,
                _top = _top,
                _width = _width,
                _height = _height,
                _backColorArgb = (string)_backColorArgb?.Clone(),
                _foreColorArgb = (string)_foreColorArgb?.Clone(),
                _text = (string)_text?.Clone(),
                _fontFamilyName = (string)_fontFamilyName?.Clone(),
                _fontSize = _fontSize,
                _fontStyle = _fontStyle,
                _fontWeight = _fontWeight,
                _fontStretch = _fontStretch,
                _textAlign = _textAlign,
                _imageContent = (byte[])_imageContent?.Clone(),
                _zOrder = _zOrder,
                _fixedField = _fixedField,
            };
            // Decodes the copied bytes as the constructor does, but the next line then replaces
            // that result with a clone of this instance's Image. The copy therefore ends with that
            // clone, or null when this instance has no Image.
            if (newViewModel._imageContent != null)
            {
                newViewModel._image = (Image)RcSerializer.Instance.ByteArrayDecompressedToObject(newViewModel._imageContent);
            }
            newViewModel._image = (Image)_image?.Clone();
            // ImageName, the image size properties and IsTransparencySupported are not copied and
            // stay at their defaults in the result.
            return newViewModel;
        }

        /// <summary>
        /// Refreshes this instance in place through the public setters, so each changed value
        /// raises its own notification; a null element changes nothing.
        /// </summary>
        public void CopyValueFrom(DisplayItemInformation element)
        {
            if (element == null)
                return;

            Id = element.Id;
            Left = element.LocationX;
            Top = element.LocationY;
            Width = element.Width;
            Height = element.Height;
            BackColorArgb = (string)element.BackColorArgb?.Clone();
            ForeColorArgb = (string)element.ForeColorArgb?.Clone();
            // Non-label elements pass null here, which clears any earlier text.
            Text = (string)(element as DisplayLabelInformation)?.LabelText?.Clone();
            FontFamilyName = (string)element.FontFamilyName?.Clone();
            FontSize = element.FontSize;
            FontStyle = element.FontStyle;
            FontWeight = element.FontWeight;
            FontStretch = element.FontStretch;
            TextAlign = element.TextAlign;
            // Goes through the ZOrder setter, so a negative order from the element is ignored
            // here, although the constructor would store it.
            ZOrder = element.ZOrder;
            // Image bytes, the decoded image and the fixed field are written to fields directly,
            // so none of them raise notifications. _image is replaced only when new bytes exist,
            // so a non-image element leaves the previous Image while _imageContent becomes null.
            _imageContent = (byte[])(element as DisplayImageInformation)?.Image?.Clone();
            if (_imageContent != null)
            {
                _image = (Image)RcSerializer.Instance.ByteArrayDecompressedToObject(_imageContent);
            }
            // A non-fixed-field element sets this back to null, which switches Text back to _text
            // without raising Text.
            _fixedField = (element as DisplayFixedFieldInformation)?.FixedField;
        }

        /// <summary>
        /// Maps the state to a System.Drawing Font: Oblique and Italic both set the Italic flag, a
        /// weight above 400 adds Bold, and FontStretch is not used. For example, an Italic style
        /// with a Bold weight, size 8.0 and name Tahoma gives an 8-point Tahoma that is bold and
        /// italic.
        /// </summary>
        public Font GetFont()
        {
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            switch (this.FontStyle)
            {
                case LorroRix.StaticData.FontStyle.Oblique:
                case LorroRix.StaticData.FontStyle.Italic:
                    style |= System.Drawing.FontStyle.Italic;
                    break;
            }
            if ((uint) this.FontWeight > 400U)
            {
                style |= System.Drawing.FontStyle.Bold;
            }
            return new Font(this.FontFamilyName, (float)this.FontSize, style);
        }

        /// <summary>
        /// Parses with ColorTranslator.FromHtml instead of the WPF converter; null falls back to
        /// Black, matching BackColor.
        /// </summary>
        public System.Drawing.Color GetBackColor()
        {
            if (this.BackColorArgb == null)
                return System.Drawing.Color.Black;
            return ColorTranslator.FromHtml(this.BackColorArgb);
        }

        /// <summary>
        /// Null falls back to White, matching ForeColor.
        /// </summary>
        public System.Drawing.Color GetForeColor()
        {
            if (this.ForeColorArgb == null)
                return System.Drawing.Color.White;
            return ColorTranslator.FromHtml(this.ForeColorArgb);
        }

        // Image element settings (shown in the editor for image elements only).
        public string ImageName { get; set; }
        /// <summary>
        /// These auto-properties, like ImageName above, raise no PropertyChanged when set. Neither
        /// constructor, CopyValueFrom nor Duplicate assigns them, so they hold false or 0 until a
        /// caller sets them.
        /// </summary>
        public bool IsTransparencySupported { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int ImageOriginalWidth { get; set; }
        public int ImageOriginalHeight { get; set; }
    }
}
