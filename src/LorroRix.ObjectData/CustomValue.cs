/*
 * Holds one custom-field value recorded for a car, event, session and lap, as a serializable,
 * change-notifying entity whose setters refuse edits once the base class marks it read-only. A
 * value can carry text, a number or a duration in seconds, each optional. Identity comes in two
 * forms: the Id used by Key, ItemId and IsNewEntity, and a packed 64-bit key that GenerateKey
 * builds from the five context ids. Clone, Equals and GetHashCode each work field by field, so a
 * clone compares equal to its source.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// The DataMember Order numbers fix each field's serialized position. The attributes sit on the
    /// private fields, so deserialization writes the fields directly and skips the property
    /// setters, with their read-only check and change notification.
    /// </summary>
    [DataContract]
    public class CustomValue : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
    {
        #region Fields

        [DataMember(Order = 1)]
        private long _id;

        [DataMember(Order = 2)]
        private long _customFieldId;

        [DataMember(Order = 3)]
        private long _eventId;

        [DataMember(Order = 4)]
        private long _sessionId;

        [DataMember(Order = 5)]
        private long _carId;

        [DataMember(Order = 6)]
        private int _lapNumber;

        [DataMember(Order = 7)]
        private string _stringValue;

        [DataMember(Order = 8)]
        private double? _numberValue;

        [DataMember(Order = 9)]
        private double? _timespanValue;

        [DataMember(Order = 10)]
        private DateTime _lastUpdateDateUtc;

        #endregion

        #region Constructors

        public CustomValue()
        {
        }

        /// <summary>
        /// Writes the fields directly, so no read-only check or PropertyChanged happens during
        /// construction. LastUpdateDateUtc stays at its default, DateTime.MinValue, unless the
        /// overload below is used.
        /// </summary>
        public CustomValue(long id, long eventId, long sessionId, long carId, int lapNum, long customFieldId, double? numberValue, double? timespanValue, string stringValue)
        {
            _id = id;
            _eventId = eventId;
            _sessionId = sessionId;
            _carId = carId;
            _customFieldId = customFieldId;
            _lapNumber = lapNum;
            _numberValue = numberValue;
            _timespanValue = timespanValue;
            _stringValue = stringValue;
        }

        /// <summary>
        /// Chains to the nine-argument constructor and then sets only the update time.
        /// </summary>
        public CustomValue(long id, long eventId, long sessionId, long carId, int lapNum, long customFieldId, double? numberValue, double? timespanValue, string stringValue, DateTime lastUpdateDateUtc)
            : this(id, eventId, sessionId, carId, lapNum, customFieldId, numberValue, timespanValue, stringValue)
        {
            _lastUpdateDateUtc = lastUpdateDateUtc;
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set
            {
                // Every setter in this class checks IsReadOnly first, so a read-only instance
                // throws before the field or any listener is touched.
                if (IsReadOnly) throw GetNoEditableException();

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Gets / sets event to which this value belongs
        /// </summary>
        [Browsable(false)]
        public long EventId
        {
            get { return _eventId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _eventId = value;
                OnPropertyChanged(nameof(EventId));
            }
        }

        /// <summary>
        /// Gets / sets the session to which this value belongs
        /// </summary>
        [Browsable(false)]
        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _sessionId = value;
                OnPropertyChanged(nameof(SessionId));
            }
        }

        /// <summary>
        /// Gets / sets the car to which the data belongs
        /// </summary>
        [Browsable(false)]
        public long CarId
        {
            get { return _carId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }

        /// <summary>
        /// Gets / sets lap number to which the data belongs
        /// </summary>
        [Browsable(false)]
        public int LapNumber
        {
            get { return _lapNumber; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _lapNumber = value;
                OnPropertyChanged(nameof(LapNumber));
            }
        }

        /// <summary>
        /// Gets / sets the string value
        /// </summary>
        [DisplayName("String Value"), Description("The string value.")]
        [PropertyOrderAttribute(1)]
        [Browsable(true)]
        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _stringValue = value;
                OnPropertyChanged(nameof(StringValue));
            }
        }

        /// <summary>
        /// Gets / sets the number value
        /// </summary>
        [DisplayName("Number Value"), Description("The number value.")]
        [PropertyOrderAttribute(2)]
        [Browsable(true)]
        public double? NumberValue
        {
            get { return _numberValue; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _numberValue = value;
                OnPropertyChanged(nameof(NumberValue));
            }
        }
        /// <summary>
        /// Gets / sets the timespan value in seconds
        /// </summary>
        [DisplayName("Timespan Value"), Description("The Timespan value in s. For instance, 300s")]
        [PropertyOrderAttribute(3)]
        [Browsable(true)]
        public double? TimespanValue
        {
            get { return _timespanValue; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _timespanValue = value;
                OnPropertyChanged(nameof(TimespanValue));
            }
        }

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
        /// Gets / sets the UTC date of the last update
        /// </summary>
        [Browsable(false)]
        public DateTime LastUpdateDateUtc
        {
            get { return _lastUpdateDateUtc; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _lastUpdateDateUtc = value;
                OnPropertyChanged(nameof(LastUpdateDateUtc));
            }
        }

        #endregion

        #region IEntity / IKey Implementation

        /// <summary>
        /// Gets / sets the key.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public object Key
        {
            get
            {
                return Id;
            }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                // A null key is ignored rather than clearing the id. Any other value must be a
                // boxed long, since the unboxing cast throws for a boxed int or any other type.
                if (value == null)
                    return;

                // Going through Id repeats the read-only check and raises PropertyChanged for Id,
                // not for Key.
                Id = (long)value;
            }
        }

        /// <summary>
        /// Gets / sets whether the entity is a new entity.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public bool IsNewEntity
        {
            // An id of zero or below counts as new. A default-constructed value has Id 0 and so
            // reports true.
            get { return (Id <= 0); }
        }

        #endregion

        #region Atom.Mvp.IParentKey<TKey> Implementation

        /// <summary>
        /// Gets the parent key.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public long ParentId
        {
            get
            {
                // The car id serves as the parent key, so values group under cars rather than
                // under sessions or laps.
                return _carId;
            }
        }

        #endregion

        #region Atom.Mvp.IItemKey<TKey> Implementation

        /// <summary>
        /// Gets the item key.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public long ItemId
        {
            get
            {
                return Id;
            }
        }

        #endregion

        /// <summary>
        /// Packs the context into one 64-bit key by shifting each id to its own bit position and
        /// ORing them: customFieldId in the low bits, lapNumber from bit 14, sessionId from bit 26,
        /// carId from bit 38 and eventId from bit 53. The parts stay separate only while
        /// customFieldId &lt; 16384, lapNumber &lt; 4096, sessionId &lt; 4096 and carId &lt; 32768.
        /// Example: event 1, car 2, session 3, lap 4, field 5 gives 9007199254740992 + 549755813888
        /// + 201326592 + 65536 + 5 = 9007749211947013.
        /// </summary>
        public static ulong GenerateKey(long eventId, long carId, long sessionId, int lapNumber, long customFieldId)
        {
            return (ulong)(eventId << 53 | carId << 38 | sessionId << 26) | (ulong)lapNumber << 14 | (ulong)customFieldId;
        }

        #region System.ICloneable Implementation

        /// <summary>
        /// Copies all ten fields straight into a new instance, so the clone passes Equals against
        /// its source and no change events fire.
        /// </summary>
        public override object Clone()
        {
            return new CustomValue
            {
                _id = _id,
                _eventId = _eventId,
                _sessionId = _sessionId,
                _carId = _carId,
                _lapNumber = _lapNumber,
                _numberValue = _numberValue,
                _stringValue = _stringValue,
                _timespanValue = _timespanValue,
                _lastUpdateDateUtc = _lastUpdateDateUtc,
                _customFieldId = _customFieldId,
            };
        }

        #endregion

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the fields FNV style: it starts from the offset basis, then for each
                // field multiplies by the prime and XORs in that field's hash, with unchecked
                // letting the int arithmetic wrap. NumberValue is not mixed in, so values that
                // differ only in the number share a hash and Equals tells them apart. A null
                // string or an empty timespan counts as 0.
                return ((((((((((int)2166136261 * 16777619 ^ _id.GetHashCode()) * 16777619 ^ _eventId.GetHashCode()) * 16777619 ^ _sessionId.GetHashCode()) * 16777619 ^ _carId.GetHashCode()) * 16777619 ^ _lapNumber.GetHashCode()) * 16777619 ^ (_stringValue != null ? _stringValue.GetHashCode() : 0)) * 16777619 ^ (_timespanValue.HasValue ? _timespanValue.Value.GetHashCode() : 0)) * 16777619 ^ _lastUpdateDateUtc.GetHashCode()) * 16777619 ^ _customFieldId.GetHashCode());
            }
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a CustomValue, including null, yields false through the as
            // cast.
            var key = obj as CustomValue;

            if (key == null)
                return false;

            // All ten properties must match. Nullable doubles are equal when both are null or both
            // hold the same number, strings compare by content, and DateTime compares by ticks
            // alone.
            return (CarId == key.CarId
                 && CustomFieldId == key.CustomFieldId
                 && EventId == key.EventId
                 && Id == key.Id
                 && LapNumber == key.LapNumber
                 && LastUpdateDateUtc == key.LastUpdateDateUtc
                 && NumberValue == key.NumberValue
                 && SessionId == key.SessionId
                 && StringValue == key.StringValue
                 && TimespanValue == key.TimespanValue
            );
        }

        /// <summary>
        /// Instance form of the static GenerateKey, using this value's own fields with the same bit
        /// layout and limits.
        /// </summary>
        public ulong GenerateKey()
        {
            return (ulong)(_eventId << 53 | _carId << 38 | _sessionId << 26) | (ulong)_lapNumber << 14 | (ulong)_customFieldId;
        }
    }
}
