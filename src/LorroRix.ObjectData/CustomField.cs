using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// CustomField Entity.
    /// </summary>
    /// <seealso cref="IEntity" />
    [DataContract]
    public class CustomField : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
    {
        /// <summary>
        /// The identifier
        /// </summary>
        [DataMember(Order = 1)]
        private long _id;

        /// <summary>
        /// The EventId
        /// </summary>
        [DataMember(Order = 2)]
        private long _eventId;

        /// <summary>
        /// The name
        /// </summary>
        [DataMember(Order = 3)]
        private string _name;

        /// <summary>
        /// The description
        /// </summary>
        [DataMember(Order = 4)]
        private string _description;

        /// <summary>
        /// The value type
        /// </summary>
        [DataMember(Order = 5)]
        private CustomFieldValueType _valueType;

        /// <summary>
        /// The parent type
        /// </summary>
        [DataMember(Order = 6)]
        private CustomFieldParentType _parentType;

        /// <summary>
        /// The default string value
        /// </summary>
        [DataMember(Order = 7)]
        private string _defaultStringValue;

        /// <summary>
        /// The default number value
        /// </summary>
        [DataMember(Order = 8)]
        private double? _defaultNumberValue;

        /// <summary>
        /// The default Timespan value
        /// </summary>
        [DataMember(Order = 9)]
        private double? _defaultTimespanValue;

        /// <summary>
        /// The display format
        /// </summary>
        [DataMember(Order = 10)]
        private string _displayFormat;

        /// <summary>
        /// The enumeration values in JSon format
        /// </summary>
        [DataMember(Order = 11)]
        private string _jsonEnumValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomField" /> class.
        /// </summary>
        public CustomField()
        {
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [Browsable(false)]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the EventId.
        /// </summary>
        /// <value>The EventId.</value>
        [Browsable(false)]
        public long EventId
        {
            get
            {
                return _eventId;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _eventId = value;
                OnPropertyChanged("EventId");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DisplayName("Name")]
        [Description("The custom field name.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [DisplayName("Description")]
        [Description("The custom field description.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the value type.
        /// </summary>
        /// <value>The value type.</value>
        [DisplayName("Order")]
        [Description("The value type. For instance : string, number, timespan")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public CustomFieldValueType ValueType
        {
            get
            {
                return _valueType;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _valueType = value;
                OnPropertyChanged("ValueType");
            }
        }

        /// <summary>
        /// Gets or sets the type of the parent.
        /// </summary>
        /// <value>The type of the parent.</value>
        [DisplayName("Parent Type")]
        [Description("The parent type. For instance : Event, Session, Lap")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public CustomFieldParentType ParentType
        {
            get
            {
                return _parentType;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _parentType = value;
                OnPropertyChanged("ParentType");
            }
        }

        /// <summary>
        /// Gets or sets the default string value.
        /// </summary>
        /// <value>The default string value.</value>
        [DisplayName("Default String Value")]
        [Description("The default string value.")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public string DefaultStringValue
        {
            get
            {
                return _defaultStringValue;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _defaultStringValue = value;
                OnPropertyChanged("DefaultStringValue");
            }
        }

        /// <summary>
        /// Gets or sets the default number value.
        /// </summary>
        /// <value>The default number value.</value>
        [DisplayName("Default Number Value")]
        [Description("The default number value.")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public double? DefaultNumberValue
        {
            get
            {
                return _defaultNumberValue;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _defaultNumberValue = value;
                OnPropertyChanged("DefaultNumberValue");
            }
        }

        /// <summary>
        /// Gets or sets the default Timespan value.
        /// </summary>
        /// <value>The default Timespan value.</value>
        [DisplayName("Default Timespan Value")]
        [Description("The default Timespan value.")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public double? DefaultTimespanValue
        {
            get
            {
                return _defaultTimespanValue;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _defaultTimespanValue = value;
                OnPropertyChanged("DefaultTimespanValue");
            }
        }

        /// <summary>
        /// Gets or sets the display format.
        /// </summary>
        /// <value>The display format.</value>
        [DisplayName("Display format")]
        [Description("The display format for number and timespan.")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public string DisplayFormat
        {
            get
            {
                return _displayFormat;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _displayFormat = value;
                OnPropertyChanged("DisplayFormat");
            }
        }

        /// <summary>
        /// Gets or sets the enumeration values.
        /// </summary>
        /// <value>The enumeration values.</value>
        [DisplayName("Enumeration values")]
        [Description("The enumeration values in case of a customfield of type enumeration.")]
        [PropertyOrder(9)]
        [Browsable(false)]
        public string JsonEnumValues
        {
            get
            {
                return _jsonEnumValues;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _jsonEnumValues = value;
                OnPropertyChanged("JsonEnumValues");
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public object Key
        {
            get
            {
                return Id;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                // A null key is ignored and the id is kept.
                if (value == null)
                {
                    return;
                }

                // The id is set through Id, so a read-only entity throws there too, and the
                // notification raised is "Id", not "Key". The value must be a boxed long; any
                // other boxed type throws InvalidCastException.
                Id = (long)value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is new entity.
        /// </summary>
        /// <value><c>true</c> if this instance is new entity; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsNewEntity
        {
            get
            {
                // An id of zero or below means the field has no stored identity yet.
                return this.Id <= 0;
            }
        }

        /// <summary>
        /// Gets the parent id.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public long ParentId
        {
            // The parent is the event this custom field belongs to.
            get { return _eventId; }
        }

        /// <summary>
        /// Gets the item id.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public long ItemId
        {
            get { return Id; }
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>CustomField.</returns>
        public override object Clone()
        {
            // Fields are copied directly, bypassing the read-only checks and notifications, and
            // the read-only state is not carried over. Every field used by Equals is copied, so
            // the clone equals the original, barring a NaN default.
            return new CustomField()
            {
                _id = _id,
                _eventId = _eventId,
                _description = _description,
                _name = _name,
                _parentType = _parentType,
                _valueType = _valueType,
                _defaultNumberValue = _defaultNumberValue,
                _defaultStringValue = _defaultStringValue,
                _defaultTimespanValue = _defaultTimespanValue,
                _displayFormat = _displayFormat,
                _jsonEnumValues = _jsonEnumValues
            };

        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // These are the FNV offset basis and prime. The arithmetic is unchecked so the
            // multiply wraps on overflow instead of throwing. The hash covers every mutable field,
            // so an instance must not be changed while it is a key in a hash-based collection, or
            // it will no longer be found.
            int hash = unchecked((int)2166136261);

            unchecked
            {
                hash = hash * 16777619 ^ this._id.GetHashCode();
                hash = hash * 16777619 ^ this._eventId.GetHashCode();
                // Null strings contribute 0, so null and a string whose hash is 0 mix in the same
                // way. That is allowed, because Equals still tells them apart.
                hash = hash * 16777619 ^ (this._name != null ? this._name.GetHashCode() : 0);
                hash = hash * 16777619 ^ (this._description != null ? this._description.GetHashCode() : 0);
                hash = hash * 16777619 ^ this._parentType.GetHashCode();
                hash = hash * 16777619 ^ this._valueType.GetHashCode();
                hash = hash * 16777619 ^ (this._defaultStringValue != null ? this._defaultStringValue.GetHashCode() : 0);
                // A missing value contributes 0. Nullable doubles are unwrapped first so only
                // present values add their hash.
                hash = hash * 16777619 ^ (this._defaultNumberValue.HasValue ? this._defaultNumberValue.Value.GetHashCode() : 0);
                hash = hash * 16777619 ^ (this._defaultTimespanValue.HasValue ? this._defaultTimespanValue.Value.GetHashCode() : 0);
                hash = hash * 16777619 ^ (this._displayFormat != null ? this._displayFormat.GetHashCode() : 0);
                hash = hash * 16777619 ^ (this._jsonEnumValues != null ? this._jsonEnumValues.GetHashCode() : 0);
            }

            return hash;
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(Object obj)
        {
            // The match uses "as", so any subclass instance is compared on these fields, and any
            // other type or null returns false.
            CustomField oOther = obj as CustomField;

            if ((object)oOther == null)
            {
                return false;
            }

            // Every field takes part, matching GetHashCode. Strings compare ordinally. For the
            // nullable doubles, null equals null, but a NaN default never equals itself, so such
            // an instance is not equal even to its own clone.
            return this._id == oOther._id
                && this._name == oOther._name
                && this._description == oOther._description
                && this._displayFormat == oOther._displayFormat
                && this._eventId == oOther._eventId
                && this._parentType == oOther._parentType
                && this._valueType == oOther._valueType
                && this._defaultNumberValue == oOther._defaultNumberValue
                && this._defaultStringValue == oOther._defaultStringValue
                && this._defaultTimespanValue == oOther._defaultTimespanValue
                && this._jsonEnumValues == oOther._jsonEnumValues;
        }
    }
}
