/*
 * Car holds one car's entry data for an event: identity, team and class, drivers, lap and pitstop
 * timings, team-relation flags and ghost definitions. Its state lives in private fields marked for
 * data-contract serialization, while the public properties serve both code and a property-grid
 * editor through their display attributes. Every setter first checks the base class's IsReadOnly
 * flag and throws if it is set; otherwise it stores the value and raises a change notification.
 * Clone produces an independent copy, and HasOverridableValueDiff compares the five timing and
 * class values against another car.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Atom.Mvp;
using Atom.Core.Editors;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized; the properties below are
    /// not serialized themselves and only wrap these fields.
    /// </summary>
    [DataContract]
    public class Car : ReadOnlyViewModelBase, IEntity
    {
        #region Fields

        /// <summary>
        /// The Order values fix the sequence of members in serialized output. Renumbering or
        /// reusing a number changes that layout and can stop existing data from reading back
        /// correctly.
        /// </summary>
        [DataMember(Order = 1)]
        private long _id;
        [DataMember(Order = 2)]
        private long _eventId;
        [DataMember(Order = 3)]
        private string _carNumber;
        [DataMember(Order = 4)]
        private string _teamName;
        [DataMember(Order = 5)]
        private string _category;
        [DataMember(Order = 6)]
        private string _color;
        [DataMember(Order = 7)]
        private string _providerId;
        /// <summary>
        /// The constructor starts this as an empty list. The Drivers setter replaces it with a
        /// fresh copy rather than keeping the caller's sequence.
        /// </summary>
        [DataMember(Order = 8)]
        private List<Driver> _drivers;
        [DataMember(Order = 10)]
        private double? _defaultLapTime;
        [DataMember(Order = 11)]
        private CarPitStopPosition _pitPosition;
        [DataMember(Order = 12)]
        private bool _isInMyTeam;
        [DataMember(Order = 13)]
        private bool _isEnemyToFollow;
        [DataMember(Order = 14)]
        private bool _watch;
        [DataMember(Order = 15)]
        private int? _lapStint;
        [DataMember(Order = 16)]
        private double? _pitStopTime;
        [DataMember(Order = 17)]
        private double? _lastPitStopTime;
        [DataMember(Order = 18)]
        private string _tyreManufacturer;
        [DataMember(Order = 19)]
        private bool _isSafetyCar;
        /// <summary>
        /// The constructor does not create this collection, so it stays null until assigned; Clone
        /// keeps a null here as null.
        /// </summary>
        [DataMember(Order = 20)]
        private ObservableCollection<Ghost> _ghosts;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// A new car starts with an empty driver list and every other field at its default. That
        /// means _id is 0, so IsNewEntity is true.
        /// </summary>
        public Car() { _drivers = new List<Driver>(); }
        
        #endregion Constructors

        #region Properties
        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set
            {
                // The read-only check comes before the assignment, so a locked instance is never
                // changed and raises no notification.
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _id = value;

                // The notification is raised after the field is written, so listeners read the new
                // value. It fires even when the new value equals the old one.
                OnPropertyChanged("Id");
            }
        }

        [Browsable(false)]
        public long EventId
        {
            get { return _eventId; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _eventId = value; 

                OnPropertyChanged("EventId");
            }
        }

        /// <summary>
        /// DisplayName, Description and PropertyOrder control the label, tooltip text and position
        /// in the property grid. Browsable(false) members such as Id stay hidden there.
        /// </summary>
        [DisplayName("Car number")]
        [Description("The car number.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        public string CarNumber
        {
            get { return _carNumber; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _carNumber = value; 

                OnPropertyChanged("CarNumber");
            }
        }

        [DisplayName("Team")]
        [Description("The team name.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string TeamName
        {
            get { return _teamName; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _teamName = value; 

                OnPropertyChanged("TeamName");
            }
        }

        [DisplayName("Class")]
        [Description("The car class.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public string Category
        {
            get { return _category; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _category = value; 

                OnPropertyChanged("Category");
            }
        }

        [DisplayName("Color")]
        [Description("The car color.")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public string Color
        {
            get { return _color; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _color = value;

                OnPropertyChanged("Color");
            }
        }

        [Browsable(false)]
        public string ProviderId
        {
            get { return _providerId; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _providerId = value;

                OnPropertyChanged("ProviderId");
            }
        }

        [Browsable(false)]
        public IEnumerable<Driver> Drivers
        {
            get 
            {
                // A locked car hands out a read-only wrapper, so callers cannot add or remove
                // drivers by casting the result back to a list.
                if (this.IsReadOnly)
                    return _drivers.AsReadOnly();
                
                // An editable car returns the live list itself. Changes made through a cast reach
                // the field directly and raise no Drivers notification.
                return _drivers; 
            }
            set 
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                // The incoming sequence is copied, so later changes to the caller's collection do
                // not affect this car. A null value makes the List constructor throw
                // ArgumentNullException.
                _drivers = new List<Driver>(value); 

                OnPropertyChanged("Drivers");
            }
        }

        [DisplayName("Default laptime")]
        [Description("Reference laptime.")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public double? DefaultLapTime
        {
            get { return _defaultLapTime; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _defaultLapTime = value; 

                OnPropertyChanged("DefaultLapTime");
            }
        }

        /// <summary>
        /// The values of the pit-position type correspond to the three layouts named in the
        /// description.
        /// </summary>
        [DisplayName("Pit position")]
        [Description("The car position inside the pitlane. Between IN and FL, or between FL and OUT or between IN and OUT with FL before or after.")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public CarPitStopPosition PitPosition
        {
            get { return _pitPosition; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _pitPosition = value;

                OnPropertyChanged("PitPosition");
            }
        }

        [DisplayName("Is in my team")]
        [Description("Indicates if the car is part of my team.")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public bool IsInMyTeam
        {
            get { return _isInMyTeam; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _isInMyTeam = value;

                OnPropertyChanged("IsInMyTeam");
            }
        }

        [DisplayName("Is enemy to follow")]
        [Description("Indicates if the car is an enemy to follow.")]
        [PropertyOrder(9)]
        [Browsable(true)]
        public bool IsEnemyToFollow
        {
            get { return _isEnemyToFollow; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _isEnemyToFollow = value;

                OnPropertyChanged("IsEnemyToFollow");
            }
        }

        /// <summary>
        /// The flag is only stored here; the rule about which cars graphs show lives in the code
        /// that reads Watch.
        /// </summary>
        [DisplayName("Watch")]
        [Description("Only “watch” tagged cars can be displayed in graphs.")]
        [PropertyOrder(10)]
        [Browsable(true)]
        public bool Watch
        {
            get { return _watch; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _watch = value;

                OnPropertyChanged("Watch");
            }
        }

        [DisplayName("Laps stint")]
        [Description("Maximum number of laps for a full stint.")]
        [PropertyOrder(11)]
        [Browsable(true)]
        public int? LapStint
        {
            get { return _lapStint; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _lapStint = value;

                OnPropertyChanged("LapStint");
            }
        }

        [DisplayName("Pitstop time")]
        [Description("Standard pitstop time in s (pitlane time excluded).")]
        [PropertyOrder(12)]
        [Browsable(true)]
        public double? PitStopTime
        {
            get { return _pitStopTime; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _pitStopTime = value;

                OnPropertyChanged("PitStopTime");
            }
        }

        [DisplayName("Last pitstop time")]
        [Description("Last pitstop time in s (pitlane time excluded).")]
        [PropertyOrder(13)]
        [Browsable(true)]
        public double? LastPitStopTime
        {
            get { return _lastPitStopTime; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _lastPitStopTime = value;

                OnPropertyChanged("LastPitStopTime");
            }
        }

        [DisplayName("Tyre manufacturer")]
        [Description("The tyre manufacturer.")]
        [PropertyOrder(14)]
        [Browsable(true)]
        public string TyreManufacturer
        {
            get { return _tyreManufacturer; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _tyreManufacturer = value;

                OnPropertyChanged("TyreManufacturer");
            }
        }

        [Browsable(false)]
        public bool IsSafetyCar
        {
            get { return _isSafetyCar; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                _isSafetyCar = value;

                OnPropertyChanged("IsSafetyCar");
            }
        }

        [DisplayName("Ghosts")]
        [Description("Ghost cars definition")]
        [Category("Ghosts")]
        [PropertyOrder(15)]
        [Browsable(true)]
        public ObservableCollection<Ghost> Ghosts
        {
            get { return _ghosts; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                // Unlike Drivers, the given collection is stored by reference, so the caller and
                // this car share the same ObservableCollection.
                _ghosts = value;

                OnPropertyChanged("Ghosts");
            }
        }
        /// <summary>
        /// Key exposes _id as an object for the IEntity contract. IgnoreDataMember stops the id
        /// from being serialized twice, since _id is already a data member.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public object Key 
        {
            get { return _id; }
            set
            {
                if (this.IsReadOnly)
                    throw this.GetNoEditableException();

                // A null key is ignored without error and raises no notification.
                if (value == null)
                    return;
                
                // The cast unboxes, so the value must be a boxed long. A boxed int, for example,
                // throws InvalidCastException even though its number would fit.
                _id = (long) value; 

                OnPropertyChanged("Key");
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsNewEntity { get { return _id <= 0; } }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Determines if one of the overridable property (i.e. defined on the vehicule type)
        /// have been overriden when changed from the car properties
        /// </summary>
        public bool HasOverridableValueDiff(Car aCar)
        {
            // A missing car to compare against is treated as having no differences.
            if (aCar == null)
                return false;

            // The strings compare by value and are case-sensitive. For the nullable numbers, null
            // equals null but null differs from any number. For example, LapStint 30 against null
            // returns true, while DefaultLapTime 92.5 on both cars counts as equal.
            if (aCar.Category != Category 
                || aCar.DefaultLapTime != DefaultLapTime
                || aCar.LapStint != LapStint
                || aCar.LastPitStopTime != LastPitStopTime
                || aCar.PitStopTime != PitStopTime)
                return true;

            return false;
        }

        #endregion Methods

        #region ICloneable

        /// <summary>
        /// The clone is built by direct assignment of private fields, so no setter runs: no
        /// read-only check is made and no notification fires. IsReadOnly is not copied and stays
        /// whatever the base constructor leaves.
        /// </summary>
        public override object Clone()
        {
            // Scalar and string fields are copied as they are. Drivers and ghosts are cloned
            // element by element, so editing a copied driver does not touch the original.
            return new Car()
            {
                _id = _id,
                _eventId = _eventId,
                _teamName = _teamName,
                _carNumber = _carNumber,
                _category = _category,
                _color = _color,
                _providerId = _providerId,
                _drivers = _drivers != null ? new List<Driver>(_drivers.Select(d => d.Clone() as Driver)) : new List<Driver>(),
                _defaultLapTime = _defaultLapTime,
                _pitPosition = _pitPosition,
                _isInMyTeam = _isInMyTeam,
                _isEnemyToFollow = _isEnemyToFollow,
                _watch = _watch,
                _lapStint = _lapStint,
                _pitStopTime = _pitStopTime,
                _lastPitStopTime = _lastPitStopTime,
                _tyreManufacturer = _tyreManufacturer,
                _isSafetyCar = _isSafetyCar,
                _ghosts = _ghosts != null ? new ObservableCollection<Ghost>(_ghosts.Select(x => x.Clone() as Ghost)) : null
            };
        }

        #endregion

    }
}
