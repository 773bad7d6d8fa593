/*
 * Holds one driver of a car as a data-contract entity that a property editor can show and edit.
 * Each guarded setter throws the exception from GetNoEditableException while IsReadOnly is set,
 * otherwise stores the field and raises PropertyChanged with the property name. Serialization
 * works on the private fields in their declared Order. The driving-time limits therefore travel as
 * nullable seconds while the editor sees TimeSpan values, and the WPF DriverColor is left out of
 * the contract. Key, ParentId and ItemId expose Id and CarId to the entity interfaces, and Clone
 * copies every field without going through the setters.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;

using Atom.Core.Editors;
using Atom.Mvp;

using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// Description of Driver.
    /// </summary>
    [DataContract]
    public class Driver : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
    {
        #region Fields
        // just for DataMember order
        [DataMember(Order = 1)]
        private long _id;
        [DataMember(Order = 2)]
        private long _carId;
        [DataMember(Order = 3)]
        private string _name;
        [DataMember(Order = 4)]
        private string _category;
        [DataMember(Order = 5)]
        private int _order;
        [DataMember(Order = 6)]
        private string _providerId;
        [DataMember(Order = 7)]
        private bool _isUsed;
        [DataMember(Order = 8)]
        private string _shortName;
        /// <summary>
        /// The four driving-time fields hold seconds as double, with null meaning no value. Only
        /// these fields are serialized; the TimeSpan? properties that wrap them carry
        /// IgnoreDataMember.
        /// </summary>
        [DataMember(Order = 9)]
        private double? _drivingTimeWindowSize;
        [DataMember(Order = 10)]
        private double? _drivingTimeMaxTimeInWindow;
        [DataMember(Order = 11)]
        private double? _drivingTimeMaxTimeInRace;
        [DataMember(Order = 12)]
        private double? _drivingTimeMinTimeInRace;
        /// <summary>
        /// Serialized string color, kept apart from _driverColor; nothing in this class converts
        /// one into the other.
        /// </summary>
        [DataMember(Order = 13)]
        private string  _color;
        /// <summary>
        /// Excluded from serialization, so a deserialized driver has default(Color), all channels
        /// zero, until DriverColor is set again.
        /// </summary>
        [IgnoreDataMember]
        private Color _driverColor;
        [DataMember(Order = 14)]
        private GraphLineStyle _driverLineStyle;
        [DataMember(Order = 15)]
        private bool _noPitApi;
        #endregion

        #region properties

        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set
            {
                // The throw comes before the field is written, so a read-only driver keeps its old
                // Id and no notification fires; every setter that checks IsReadOnly follows this
                // order.
                if (IsReadOnly) { throw GetNoEditableException(); }
                _id = value;
                // The string must match the property name exactly, or bound views listening for
                // this property are not told about the change.
                OnPropertyChanged( "Id" );
            }
        }
        [Browsable(false)]
        public long CarId
        {
            get { return _carId; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _carId = value;
                OnPropertyChanged( "CarId" );
            }
        }
        [DisplayName( "Name" )]
        [global::System.ComponentModel.Description( "The driver name." )]
        [PropertyOrder(1)]
        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        [DisplayName("Short Name")]
        [global::System.ComponentModel.Description("The driver short name.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string ShortName
        {
            get { return _shortName; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _shortName = value;
                OnPropertyChanged("ShortName");
            }
        }
        [DisplayName("Class")]
        [global::System.ComponentModel.Description("The driver class.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public string Category
        {
            get { return _category; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _category = value;
                OnPropertyChanged("Category");
            }
        }
        [DisplayName("Order")]
        [global::System.ComponentModel.Description("The driver position. Help to specify the driver order in the car.")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public int Order
        {
            get { return _order; }
            set 
            { 
                if (IsReadOnly) { throw GetNoEditableException(); }
                _order = value; 
                OnPropertyChanged("Order");
            }
        }
        [Browsable(false)]
        public string ProviderId
        {
            get { return _providerId; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _providerId = value;
                OnPropertyChanged("ProviderId");
            }
        }
        
        [DisplayName("Is Used")]
        [global::System.ComponentModel.Description("Specify if the driver is used.")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _isUsed = value;
                OnPropertyChanged("IsUsed");
            }
        }

        #region Driving time

        [Category("Driving time")]
        [DisplayName("Window size")]
        [global::System.ComponentModel.Description("The size of the moving driving time window.")]
        [PropertyOrder(10)]
        [Browsable(true)]
        [DefaultValue(null)]
        [IgnoreDataMember]
        public TimeSpan? DrivingTimeWindowSize
        {
            get 
            { 
                // A null field stays null. Otherwise stored seconds become a TimeSpan, e.g. 5400.0
                // gives 01:30:00.
                if (!_drivingTimeWindowSize.HasValue)
                {
                    return null;
                }

                return TimeSpan.FromSeconds(_drivingTimeWindowSize.Value);
            }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // A negative span matches neither branch. The field keeps its old value, but
                // PropertyChanged below still fires, e.g. setting -00:05:00 over a stored 600.0
                // leaves 600.0 and the getter still returns 00:10:00.
                if (value.HasValue && value.Value.TotalSeconds >= 0)
                {
                    // TotalSeconds keeps fractions, so 00:01:30.5 is stored as 90.5.
                    _drivingTimeWindowSize = value.Value.TotalSeconds;
                }
                else if (!value.HasValue)
                {
                    _drivingTimeWindowSize = null;
                }
                OnPropertyChanged("DrivingTimeWindowSize");
            }
        }
        [Category("Driving time")]
        [DisplayName("Max driving time in window")]
        [global::System.ComponentModel.Description("The max driving time allowed in the window.")]
        [PropertyOrder(11)]
        [Browsable(true)]
        [DefaultValue(null)]
        [IgnoreDataMember]
        public TimeSpan? DrivingTimeMaxTimeInWindow
        {
            get
            {
                if (!_drivingTimeMaxTimeInWindow.HasValue)
                {
                    return null;
                }

                return TimeSpan.FromSeconds(_drivingTimeMaxTimeInWindow.Value);
            }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // Same rule as the window size: negative values are dropped silently, null clears
                // the field, and the notification fires either way.
                if (value.HasValue && value.Value.TotalSeconds >= 0)
                {
                    _drivingTimeMaxTimeInWindow = value.Value.TotalSeconds;
                }
                else if (!value.HasValue)
                {
                    _drivingTimeMaxTimeInWindow = null;
                }
                OnPropertyChanged("DrivingTimeMaxTimeInWindow");
            }
        }
        [Category("Driving time")]
        [DisplayName("Max driving time in race")]
        [global::System.ComponentModel.Description("The max driving time allowed in the whole race.")]
        [PropertyOrder(12)]
        [Browsable(true)]
        [DefaultValue(null)]
        [IgnoreDataMember]
        public TimeSpan? DrivingTimeMaxTimeInRace
        {
            get
            {
                if (!_drivingTimeMaxTimeInRace.HasValue)
                {
                    return null;
                }

                return TimeSpan.FromSeconds(_drivingTimeMaxTimeInRace.Value);
            }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // Same conversion and negative-value rule as the other driving-time setters.
                if (value.HasValue && value.Value.TotalSeconds >= 0)
                {
                    _drivingTimeMaxTimeInRace = value.Value.TotalSeconds;
                }
                else if (!value.HasValue)
                {
                    _drivingTimeMaxTimeInRace = null;
                }
                OnPropertyChanged("DrivingTimeMaxTimeInRace");
            }
        }
        [Category("Driving time")]
        [DisplayName("Min driving time in race")]
        [global::System.ComponentModel.Description("The min driving time to perform in the whole race.")]
        [PropertyOrder(13)]
        [Browsable(true)]
        [DefaultValue(null)]
        [IgnoreDataMember]
        public TimeSpan? DrivingTimeMinTimeInRace
        {
            get
            {
                if (!_drivingTimeMinTimeInRace.HasValue)
                {
                    return null;
                }

                return TimeSpan.FromSeconds(_drivingTimeMinTimeInRace.Value);
            }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // Same conversion and negative-value rule as the other driving-time setters.
                if (value.HasValue && value.Value.TotalSeconds >= 0)
                {
                    _drivingTimeMinTimeInRace = value.Value.TotalSeconds;
                }
                else if (!value.HasValue)
                {
                    _drivingTimeMinTimeInRace = null;
                }
                OnPropertyChanged("DrivingTimeMinTimeInRace");
            }
        }

        #endregion

        /// <summary>
        /// the color
        /// </summary>
        [Browsable(false)]
        public string Color
        {
            get { return _color; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        [DisplayName("Color")]
        [global::System.ComponentModel.Description("The driver color.")]
        [PropertyOrder(14)]
        [Browsable(true)]
        public Color DriverColor
        {
            get { return _driverColor; }

            set
            {
                // Unlike the stored properties, this setter has no IsReadOnly check. The event
                // fires only when the new color differs by Color's own != comparison.
                if (_driverColor != value)
                {
                    _driverColor = value;
                    OnPropertyChanged("DriverColor");
                }
            }
        }

        [DisplayName("Graph line style")]
        [global::System.ComponentModel.Description("The driver line style in the graphs when in driver mode.")]
        [PropertyOrder(15)]
        [Browsable(true)]
        public GraphLineStyle DriverLineStyle
        {
            get { return _driverLineStyle; }

            set
            {
                // Same change-only notification and no read-only guard as DriverColor, but this
                // value is serialized (Order 14).
                if (_driverLineStyle != value)
                {
                    _driverLineStyle = value;
                    OnPropertyChanged("DriverLineStyle");
                }
            }
        }

        /// <summary>
        /// Drivers flagged here are left out of the graphs in driver mode.
        /// </summary>
        [Browsable(false)]
        public bool NoPitApi
        {
            get { return _noPitApi; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _noPitApi = value;
                OnPropertyChanged("NoPitApi");
            }
        }

        #endregion

        [Browsable(false)]
        [IgnoreDataMember]
        public object Key
        {
            get { return Id; }
            set 
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // A null key is ignored. Any value that is not a boxed long, even a boxed int,
                // throws InvalidCastException at the unboxing cast.
                if (value == null) { return; }
                // Goes through the Id setter, so the read-only check runs again and the
                // notification raised is for Id, not Key.
                Id = (long)value;
            }
        }


        #region IObject implementation

        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsNewEntity
        {
            // Ids of zero or below count as new; a freshly constructed Driver has Id 0, so it
            // stays new until an id is assigned.
            get { return Id <= 0; }
        }

        #endregion

        #region IParentIdItemId implementation

        [Browsable(false)]
        [IgnoreDataMember]
        public long ParentId
        {
            // ParentId and ItemId let code written against IParentIdItemId address the driver by
            // its car and by its own id.
            get { return CarId; }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public long ItemId
        {
            get { return Id; }
        }

        #endregion

        #region IClonable implementation
        public override object Clone()
        {
            // Fields are written directly in the object initializer, so no read-only check runs
            // and no PropertyChanged fires on the copy. All sixteen fields are copied, including
            // the non-serialized _driverColor, and strings are shared by reference, which is
            // harmless since they are immutable.
            return new Driver()
            {
                _id = this._id,
                _carId = this._carId,
                _category = this._category,
                _name = this._name,
                _order = this._order,
                _providerId = this._providerId,
                _isUsed = this._isUsed,
                _shortName = this._shortName,
                _drivingTimeMaxTimeInRace = this._drivingTimeMaxTimeInRace,
		        _drivingTimeMaxTimeInWindow = this._drivingTimeMaxTimeInWindow,
		        _drivingTimeMinTimeInRace = this._drivingTimeMinTimeInRace,
		        _drivingTimeWindowSize = this._drivingTimeWindowSize,
                _color = this._color,
                _driverColor = this._driverColor,
                _driverLineStyle = this._driverLineStyle,
                _noPitApi = this._noPitApi
            };
        }


        #endregion
    }
}
