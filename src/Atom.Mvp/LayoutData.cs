using System;
using System.Drawing;
using System.Xml.Serialization;
using Atom.Core;
using Atom.Core.Persistence;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents the layout data.
    /// </summary>
    [Serializable]
    public class LayoutData : ICloneable
    {
        /// <summary>
        /// Represents the key for the layout persistence data.
        /// </summary>
        public const string LayoutPersistenceDataKey = "   |PERSISTENCE_LAYOUT|   ";

        private Guid _id;
        private string _name;
        private string _displayName;
        private int _displayIndex;
        private string _content;

        private SerializableDictionary<string, AtomPersistenceData> _listValue;

        private bool _isHidden;
        private Color _backColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private bool _isShared;

        /// <summary>
        /// Initializes a new instance of the LayoutData class.
        /// </summary>
        public LayoutData()
        {
            _listValue = new SerializableDictionary<string, AtomPersistenceData>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutData"/> class with the specified layout name.
        /// </summary>
        /// <param name="layoutName">The name of the layout.</param>
        public LayoutData(string layoutName)
        {
            _id = Guid.NewGuid();
            _name = layoutName;
            _displayName = layoutName;
            _listValue = new SerializableDictionary<string, AtomPersistenceData>();
        }

        /// <summary>
        /// Initializes a new instance of the LayoutData class.
        /// </summary>
        /// <param name="layoutId">The layout ID.</param>
        /// <param name="layoutName">The name of the layout.</param>
        public LayoutData(Guid layoutId, string layoutName)
        {
            // Builds a new Guid from the bytes of the given one; the value is equal to layoutId.
            _id = new Guid(layoutId.ToByteArray());
            _name = layoutName;
            _displayName = layoutName;
            _listValue = new SerializableDictionary<string, AtomPersistenceData>();
        }

        /// <summary>
        /// Gets or sets the ID of the layout.
        /// </summary>
        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Gets or sets the name of the layout.
        /// </summary>
        public string Name
        {
            get => _name;
            // Trims on set, so a null value throws and names differing only in outer spaces are
            // stored equal.
            set => _name = value.Trim();
        }

        /// <summary>
        /// Gets or sets the display name of the layout.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set => _displayName = value;
        }

        /// <summary>
        /// Gets or sets the display index of the layout.
        /// </summary>
        public int DisplayIndex
        {
            get => _displayIndex;
            set => _displayIndex = value;
        }

        /// <summary>
        /// Gets or sets the content of the layout.
        /// </summary>
        public string Content
        {
            get => _content;
            set => _content = value;
        }

        /// <summary>
        /// Gets or sets the list value.
        /// </summary>
        public SerializableDictionary<string, AtomPersistenceData> ListValue
        {
            get => _listValue;
            set => _listValue = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layout is hidden.
        /// </summary>
        public bool IsHidden
        {
            get => _isHidden;
            set => _isHidden = value;
        }

        /// <summary>
        /// Gets or sets the background color of the layout.
        /// </summary>
        [XmlIgnore]
        public Color BackColor
        {
            get => _backColor;
            set => _backColor = value;
        }

        /// <summary>
        /// Gets or sets the ARGB value of the background color.
        /// </summary>
        /// <value>The ARGB value of the background color.</value>
        public int BackColorArgb
        {
            // Color.Empty maps to 0 and 0 maps back to Empty, so a colour whose ARGB is 0 (fully
            // transparent black) is read back as Empty.
            get => _backColor == Color.Empty ? 0 : _backColor.ToArgb();
            set => _backColor = value == 0 ? Color.Empty : Color.FromArgb(value);
        }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        [XmlIgnore]
        public Color ForeColor
        {
            get => _foreColor;
            set => _foreColor = value;
        }

        /// <summary>
        /// Gets or sets the ARGB value of the foreground color.
        /// </summary>
        public int ForeColorArgb
        {
            get => _foreColor == Color.Empty ? 0 : _foreColor.ToArgb();
            set => _foreColor = value == 0 ? Color.Empty : Color.FromArgb(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layout is shared.
        /// </summary>
        public bool IsShared
        {
            get => _isShared;
            set => _isShared = value;
        }

        /// <summary>
        /// Returns the hash code for this LayoutData.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hash uses only the id while Equals compares every field, which still agrees: equal
            // objects share an id.
            return _id.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current LayoutData object.
        /// </summary>
        /// <param name="obj">The object to compare with the current LayoutData object.</param>
        /// <returns><c>true</c> if the specified object is equal to the current LayoutData object; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            if (obj is not LayoutData other)
            {
                return false;
            }

            return _id.Equals(other._id) &&
                   string.Equals(_name, other._name) &&
                   string.Equals(_displayName, other._displayName) &&
                   _displayIndex == other._displayIndex &&
                   string.Equals(_content, other._content) &&
                   (StringXml<SerializableDictionary<string, AtomPersistenceData>>.Serialize(_listValue, false, false)).Equals(StringXml<SerializableDictionary<string, AtomPersistenceData>>.Serialize(other._listValue, false, false)) &&
                   _isHidden == other._isHidden &&
                   _backColor == other._backColor &&
                   _foreColor == other._foreColor &&
                   _isShared == other._isShared;
        }

        /// <summary>
        /// Creates a clone of the current LayoutData object.
        /// </summary>
        /// <returns>A clone of the current LayoutData object.</returns>
        public object Clone()
        {
            var clone = new LayoutData
            {
                _id = _id,
                _name = _name,
                _displayName = _displayName,
                _displayIndex = _displayIndex,
                _content = _content,
                _listValue = (SerializableDictionary<string, AtomPersistenceData>)_listValue.Clone(),
                _isHidden = _isHidden,
                _backColor = _backColor,
                _foreColor = _foreColor,
                _isShared = _isShared
            };

            return clone;
        }
    }
}
