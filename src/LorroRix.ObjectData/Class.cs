using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Atom.Core.Editors;
using Atom.Mvp;
using NLog;
using ProtoBuf;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// Class Entity.
    /// </summary>
    /// <seealso cref="IEntity" />
    [DataContract]
    public class Class : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
    {
        /// <summary>
        /// The default class name
        /// </summary>
        public const string DEFAULTCLASSNAME = "Default";

        /// <summary>
        /// The default driving time window size
        /// </summary>
        public const double DEFAULTDRIVINGTIMEWINDOWSIZE = 3600 * 6; //6 hours

        /// <summary>
        /// The default driving time max time in window
        /// </summary>
        public const double DEFAULTDRIVINGTIMEMAXTIMEINWINDOW = 3600 * 4; //4 hours

        /// <summary>
        /// The default driving time max time in race
        /// </summary>
        public const double DEFAULTDRIVINGTIMEMAXTIMEINRACE = 3600 * 12; //12 hours

        /// <summary>
        /// The default driving time min time in race
        /// </summary>
        public const double DEFAULTDRIVINGTIMEMINTIMEINRACE = 0;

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
        /// The LapTimeRef reference time
        /// </summary>
        [DataMember(Order = 4)]
        private double? _lapTimeRef;

        /// <summary>
        /// The lap stint
        /// </summary>
        [DataMember(Order = 5)]
        private int _lapStint;

        /// <summary>
        /// The pitstop time
        /// </summary>
        [DataMember(Order = 6)]
        private double _pitStopTime;

        /// <summary>
        /// The last pitstop time
        /// </summary>
        [DataMember(Order = 7)]
        private double _lastPitStopTime;

        /// <summary>
        /// The stint duration
        /// </summary>
        [DataMember(Order = 8)]
        private int _stintDuration;

        /// <summary>
        /// if true define end of race in time, otherwise it is defined by last lap
        /// </summary>
        [DataMember(Order = 9)]
        private bool _endRaceMode;

        /// <summary>
        /// The class color
        /// </summary>
        [DataMember(Order = 10)]
        private string _classColor;

        /// <summary>
        /// The local class color
        /// </summary>
        [IgnoreDataMember, ProtoIgnore]
        private string _localClassColor;

        /// <summary>
        /// The moving driving time window
        /// </summary>
        [DataMember(Order = 11)]
        private double _drivingTimeWindowSize;

        /// <summary>
        /// The max driving time allowed in the window
        /// </summary>
        [DataMember(Order = 12)]
        private double _drivingTimeMaxTimeInWindow;

        /// <summary>
        /// The max driving time he is allowed to drive during the whole race
        /// </summary>
        [DataMember(Order = 13)]
        private double _drivingTimeMaxTimeInRace;

        /// <summary>
        /// The min driving time he should perform during the whole race
        /// </summary>
        [DataMember(Order = 14)]
        private double _drivingTimeMinTimeInRace;

        /// <summary>
        /// The short name
        /// </summary>
        [DataMember(Order = 15)]
        private string _shortName;

        /// <summary>
        /// The ghosts
        /// </summary>
        [DataMember(Order = 16)]
        private ObservableCollection<Ghost> _ghosts;

        /// <summary>
        /// Initializes a new instance of the <see cref="Class" /> class.
        /// </summary>
        public Class()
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
                // Every setter follows the same pattern: throw if the entity has been made
                // read-only, otherwise assign and raise the change notification.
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
        [DisplayName("Class Name")]
        [Description("The class name.")]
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
        /// Gets or sets the short name.
        /// </summary>
        /// <value>The short name.</value>
        [DisplayName("Class Short Name")]
        [Description("The short name.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string ShortName
        {
            get
            {
                return _shortName;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _shortName = value;
                OnPropertyChanged("ShortName");
            }
        }

        /// <summary>
        /// Gets or sets the lap time reference.
        /// </summary>
        /// <value>The lap time reference.</value>
        [DisplayName("Laptime ref")]
        [Description("Reference laptime for a car of this class (in seconds).")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public double? LapTimeRef
        {
            get
            {
                return _lapTimeRef;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _lapTimeRef = value;
                OnPropertyChanged("LapTimeRef");
            }
        }

        /// <summary>
        /// Gets or sets the lap stint.
        /// </summary>
        /// <value>The lap stint.</value>
        [DisplayName("Laps stint")]
        [Description("Maximum number of laps possible for a full stint of a car of this class (range).")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public int LapStint
        {
            get
            {
                return _lapStint;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _lapStint = value;
                OnPropertyChanged("LapStint");
            }
        }

        /// <summary>
        /// Gets or sets the stint duration.
        /// </summary>
        /// <value>The stint duration.</value>
        [DisplayName("Time stint")]
        [Description("Maximum duration (in minutes) for a full stint of a car of this class (regulation)")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public int StintDuration
        {
            get
            {
                return _stintDuration;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _stintDuration = value;
                OnPropertyChanged("StintDuration");
            }
        }

        /// <summary>
        /// Gets or sets the pit stop time.
        /// </summary>
        /// <value>The pit stop time.</value>
        [DisplayName("Pitstop time")]
        [Description("Standard pitstop time (in seconds) for a car of this class (pitlane time excluded).")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public double PitStopTime
        {
            get
            {
                return _pitStopTime;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _pitStopTime = value;
                OnPropertyChanged("PitStopTime");
            }
        }

        /// <summary>
        /// Gets or sets the last pit stop time.
        /// </summary>
        /// <value>The last pit stop time.</value>
        [DisplayName("Last pitstop time")]
        [Description("Last pitstop time (in seconds) for a car of this class (pitlane time excluded).")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public double LastPitStopTime
        {
            get
            {
                return _lastPitStopTime;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _lastPitStopTime = value;
                OnPropertyChanged("LastPitStopTime");
            }
        }

        /// <summary>
        /// Gets or sets the end race mode.
        /// </summary>
        /// <value>The end race mode.</value>
        [DisplayName("End race mode")]
        [Description("Used to define the end in time of the last stint, On = end at the scheduled end of the race, Off = end at the end of the last lap.")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public bool EndRaceMode
        {
            get
            {
                return _endRaceMode;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _endRaceMode = value;
                OnPropertyChanged("EndRaceMode");
            }
        }

        /// <summary>
        /// Gets or sets the RGB color of the class.
        /// </summary>
        /// <value>The RGB color of the class.</value>
        [DisplayName("Class color")]
        [Description("The class color used by the car when there is no car color defined.")]
        [Browsable(false)]
        public string ClassColor
        {
            get
            {
                return _classColor;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _classColor = value;
                OnPropertyChanged("ClassColor");
            }
        }

        /// <summary>
        /// Gets or sets the local RGB color of the class.
        /// </summary>
        /// <value>The RGB color of the class.</value>
        [DisplayName("Custom Class color")]
        [Description("The custom class color used by the car when there is no car color defined.")]
        [Browsable(false)]
        public string LocalClassColor
        {
            get
            {
                return _localClassColor;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                // The backing field is excluded from both data-contract and protobuf
                // serialization, so this colour stays with the local instance and is never sent or
                // stored with the class. Clone still copies it.
                _localClassColor = value;
                OnPropertyChanged("LocalClassColor");
            }
        }

        /// <summary>
        /// Gets or sets the class color.
        /// </summary>
        /// <value>The class color.</value>
        [DisplayName("Class color")]
        [Description("The class color used by the car when there is no car color defined.")]
        [PropertyOrder(9)]
        [Browsable(true)]
        [IgnoreDataMember]
        public Color? Color
        {
            get
            {
                try
                {
                    // A blank or whitespace string means no colour. A string ColorConverter cannot
                    // parse is swallowed and also read as no colour, so a bad stored value never
                    // throws into a binding or the property grid.
                    return string.IsNullOrWhiteSpace(this._classColor) ? default(Color?) : (Color?)ColorConverter.ConvertFromString(this._classColor);
                }
                catch (Exception ex)
                {
                    return default(Color?);
                }
            }
            set
            {
                // Color.ToString gives the "#AARRGGBB" form, so that is what ClassColor stores.
                // Assigning null clears the stored string.
                string sValue = value?.ToString();

                // Equal strings are skipped, so setting the same colour raises no notifications. A
                // real change goes through ClassColor, which applies the read-only check and
                // raises "ClassColor" before "Color" is raised here.
                if (_classColor != sValue)
                {
                    ClassColor = sValue;
                    base.OnPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Gets or sets the local class color.
        /// </summary>
        /// <value>The local class color.</value>
        [DisplayName("Custom class color")]
        [Description("The custom class color (local to the LorroRix instance) used by the car when there is no car color defined.")]
        [PropertyOrder(10)]
        [Browsable(true)]
        [IgnoreDataMember]
        public Color? LocalColor
        {
            get
            {
                try
                {
                    // Same rule as Color: a blank or unparsable local string reads as no colour
                    // instead of throwing.
                    return string.IsNullOrWhiteSpace(this._localClassColor) ? default(Color?) : (Color?)ColorConverter.ConvertFromString(this._localClassColor);
                }
                catch (Exception ex)
                {
                    return default(Color?);
                }
            }
            set
            {
                // The stored local string takes the "#AARRGGBB" form from Color.ToString; null
                // clears it.
                string sValue = value?.ToString();

                // Only a changed string is written. LocalClassColor enforces read-only and raises
                // its own notification before "LocalColor".
                if (_localClassColor != sValue)
                {
                    LocalClassColor = sValue;
                    base.OnPropertyChanged("LocalColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the moving driving time window.
        /// </summary>
        /// <value>The moving driving time window.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public double DrivingTimeWindowSize
        {
            // This property is not serialized itself; the driving-time values travel through the
            // backing fields, which are data members.
            get
            {
                return this._drivingTimeWindowSize;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                // No range check here, unlike the TimeSpan setter, so a negative number of seconds
                // is accepted. Only "DrivingTimeWindowSize" is raised, so bindings to the TimeSpan
                // view are not notified.
                _drivingTimeWindowSize = value;
                OnPropertyChanged("DrivingTimeWindowSize");
            }
        }

        /// <summary>
        /// Gets or sets the moving driving time window.
        /// </summary>
        /// <value>The moving driving time window.</value>
        [Category("Driving time")]
        [DisplayName("Window size")]
        [Description("The size of the moving driving time window.")]
        [PropertyOrder(11)]
        [Browsable(true)]
        [IgnoreDataMember]
        public TimeSpan DrivingTimeWindowSizeTimeSpan
        {
            get
            {
                // The field holds seconds. For example, 21600 becomes 06:00:00.
                return TimeSpan.FromSeconds(this._drivingTimeWindowSize);
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }
                // A negative TimeSpan is silently ignored, with no exception and no notification.
                // Only this property's name is raised, not "DrivingTimeWindowSize", although both
                // read the same field.
                if (value.TotalSeconds >= 0)
                {
                    _drivingTimeWindowSize = value.TotalSeconds;
                    base.OnPropertyChanged("DrivingTimeWindowSizeTimeSpan");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max driving time allowed in the window.
        /// </summary>
        /// <value>The max driving time allowed in the window.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public double DrivingTimeMaxTimeInWindow
        {
            get
            {
                return this._drivingTimeMaxTimeInWindow;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _drivingTimeMaxTimeInWindow = value;
                OnPropertyChanged("DrivingTimeMaxTimeInWindow");
            }
        }

        /// <summary>
        /// Gets or sets the max driving time allowed in the window.
        /// </summary>
        /// <value>The max driving time allowed in the window.</value>
        [Category("Driving time")]
        [DisplayName("Max driving time in window")]
        [Description("The max driving time allowed in the window.")]
        [PropertyOrder(12)]
        [Browsable(true)]
        [IgnoreDataMember]
        public TimeSpan DrivingTimeMaxTimeInWindowTimeSpan
        {
            get
            {
                // Seconds to TimeSpan. The default 14400 shows as 04:00:00.
                return TimeSpan.FromSeconds(this._drivingTimeMaxTimeInWindow);
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }
                // A negative TimeSpan is dropped without notice. Only the TimeSpan name is raised;
                // the seconds property sharing the field gets no notification.
                if (value.TotalSeconds >= 0)
                {
                    _drivingTimeMaxTimeInWindow = value.TotalSeconds;
                    base.OnPropertyChanged("DrivingTimeMaxTimeInWindowTimeSpan");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max driving time he is allowed to drive during the whole race.
        /// </summary>
        /// <value>The max driving time he is allowed to drive during the whole race.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public double DrivingTimeMaxTimeInRace
        {
            get
            {
                return this._drivingTimeMaxTimeInRace;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _drivingTimeMaxTimeInRace = value;
                OnPropertyChanged("DrivingTimeMaxTimeInRace");
            }
        }

        /// <summary>
        /// Gets or sets the max driving time he is allowed to drive during the whole race.
        /// </summary>
        /// <value>The max driving time he is allowed to drive during the whole race.</value>
        [Category("Driving time")]
        [DisplayName("Max driving time in race")]
        [Description("The max driving time allowed in the whole race.")]
        [PropertyOrder(13)]
        [Browsable(true)]
        [IgnoreDataMember]
        public TimeSpan DrivingTimeMaxTimeInRaceTimeSpan
        {
            get
            {
                return TimeSpan.FromSeconds(this._drivingTimeMaxTimeInRace);
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }
                // A negative TimeSpan is dropped. The field is in seconds, so the 43200 default
                // reads back as 12:00:00.
                if (value.TotalSeconds >= 0)
                {
                    _drivingTimeMaxTimeInRace = value.TotalSeconds;
                    base.OnPropertyChanged("DrivingTimeMaxTimeInRaceTimeSpan");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min driving time he should perform during the whole race.
        /// </summary>
        /// <value>The min driving time he should perform during the whole race.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public double DrivingTimeMinTimeInRace
        {
            get
            {
                return this._drivingTimeMinTimeInRace;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _drivingTimeMinTimeInRace = value;
                OnPropertyChanged("DrivingTimeMinTimeInRace");
            }
        }

        /// <summary>
        /// Gets or sets the min driving time he should perform during the whole race.
        /// </summary>
        /// <value>The min driving time he should perform during the whole race.</value>
        [Category("Driving time")]
        [DisplayName("Min driving time in race")]
        [Description("The min driving time to perform in the whole race.")]
        [PropertyOrder(14)]
        [Browsable(true)]
        [IgnoreDataMember]
        public TimeSpan DrivingTimeMinTimeInRaceTimeSpan
        {
            get
            {
                return TimeSpan.FromSeconds(this._drivingTimeMinTimeInRace);
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }
                // A negative TimeSpan is dropped. Zero, the default minimum, is accepted and means
                // no minimum driving time is required.
                if (value.TotalSeconds >= 0)
                {
                    _drivingTimeMinTimeInRace = value.TotalSeconds;
                    base.OnPropertyChanged("DrivingTimeMinTimeInRaceTimeSpan");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ghosts.
        /// </summary>
        /// <value>The ghosts.</value>
        [DisplayName("Ghosts")]
        [Description("Ghost cars definition")]
        [Category("Ghosts")]
        [PropertyOrder(15)]
        [Browsable(true)]
        public ObservableCollection<Ghost> Ghosts
        {
            get
            {
                return _ghosts;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                _ghosts = value;
                OnPropertyChanged("Ghosts");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is default class.
        /// </summary>
        /// <value><c>true</c> if this instance is default class; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsDefaultClass
        {
            get
            {
                // The comparison is case-insensitive and culture-invariant, so "default" or
                // "DEFAULT" also marks the default class. A null or empty name is never the
                // default class.
                return (!string.IsNullOrEmpty(_name) && _name.Equals(DEFAULTCLASSNAME, StringComparison.InvariantCultureIgnoreCase));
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
                return _id;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw base.GetNoEditableException();
                }

                // A null key is ignored, leaving the current id unchanged and raising no
                // notification.
                if (value == null)
                {
                    return;
                }

                // This is an unbox, so only a boxed long is accepted. A boxed int or a string
                // throws InvalidCastException. Only "Key" is raised, not "Id".
                _id = (long)value;
                OnPropertyChanged("Key");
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
                // An id of zero or below marks an entity that has not yet been given a stored
                // identity.
                return _id <= 0;
            }
        }

        /// <summary>
        /// Gets the parent id.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public long ParentId
        {
            // The parent is the event, so classes are grouped per event through this pair of ids.
            get { return EventId; }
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
        /// Creates a new entity.
        /// </summary>
        /// <returns>Class.</returns>
        public static Class CreateNewClass(long eventId, bool isDefault = false)
        {
            // The default class is named "Default", which IsDefaultClass recognises, and has an
            // empty short name. Other classes start as "New Class"/"NEW". The driving-time
            // defaults are in seconds: a 21600 s (6 h) window allowing 14400 s (4 h), and at most
            // 43200 s (12 h) in the race. This goes through the setters, so the new object must
            // not be read-only at this point.
            return new Class() { EventId = eventId, Name = isDefault ? DEFAULTCLASSNAME : "New Class", ShortName = isDefault ? string.Empty : "NEW", LapStint = 30, LastPitStopTime = 20, PitStopTime = 20, StintDuration = 60, DrivingTimeMaxTimeInRace = DEFAULTDRIVINGTIMEMAXTIMEINRACE, DrivingTimeMaxTimeInWindow = DEFAULTDRIVINGTIMEMAXTIMEINWINDOW, DrivingTimeMinTimeInRace = 0, DrivingTimeWindowSize = DEFAULTDRIVINGTIMEWINDOWSIZE };
        }

        /// <summary>
        /// Determines whether [has overridable value diff] [the specified class].
        /// </summary>
        /// <param name="aClass">A class.</param>
        /// <returns>System.Boolean.</returns>
        public bool HasOverridableValueDiff(Class aClass)
        {
            // A null comparand counts as no difference, not as a difference.
            if (aClass == null)
            {
                return false;
            }

            // Only the race-rule values are compared. Name, short name, colours, ids and ghosts
            // are ignored. The doubles use exact equality, so 20 and 20.0000001 differ. Two null
            // LapTimeRef values compare equal, while null against a value differs.
            return !(aClass.EndRaceMode == this.EndRaceMode
                && aClass.LapStint == this.LapStint
                && aClass.LapTimeRef == this.LapTimeRef
                && aClass.LastPitStopTime == this.LastPitStopTime
                && aClass.PitStopTime == this.PitStopTime
                && aClass.StintDuration == this.StintDuration
                && aClass.DrivingTimeMaxTimeInRace == this.DrivingTimeMaxTimeInRace
                && aClass.DrivingTimeMaxTimeInWindow == this.DrivingTimeMaxTimeInWindow
                && aClass.DrivingTimeWindowSize == this.DrivingTimeWindowSize
                && aClass.DrivingTimeMinTimeInRace == this.DrivingTimeMinTimeInRace);
        }

        /// <summary>
        /// Determines whether [has class color value diff] [the specified class].
        /// </summary>
        /// <param name="aClass">A class.</param>
        /// <returns>System.Boolean.</returns>
        public bool HasClassColorValueDiff(Class aClass)
        {
            // A null comparand counts as no difference.
            if (aClass == null)
            {
                return false;
            }

            // This is an ordinal, case-sensitive string compare of the stored text. So null and ""
            // differ, and "#FFFF0000" differs from "#ffff0000" even though both are the same
            // colour. LocalClassColor is not compared.
            return aClass.ClassColor != ClassColor;
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>Class.</returns>
        public override object Clone()
        {
            // Fields are assigned directly, so the copy skips the read-only checks and raises no
            // notifications. The read-only state is not copied from this instance.
            return new Class()
            {
                _id = _id,
                _eventId = _eventId,
                _name = _name,
                _shortName = _shortName,
                _lapTimeRef = _lapTimeRef,
                _lapStint = _lapStint,
                _pitStopTime = _pitStopTime,
                _lastPitStopTime = _lastPitStopTime,
                _stintDuration = _stintDuration,
                _endRaceMode = _endRaceMode,
                _classColor = _classColor?.Clone() as string,
                _localClassColor = _localClassColor?.Clone() as string,
                _drivingTimeMaxTimeInRace = _drivingTimeMaxTimeInRace,
                _drivingTimeMaxTimeInWindow = _drivingTimeMaxTimeInWindow,
                _drivingTimeMinTimeInRace = _drivingTimeMinTimeInRace,
                _drivingTimeWindowSize = _drivingTimeWindowSize,
                _ghosts = _ghosts != null ? new ObservableCollection<Ghost>(_ghosts.Select(x => ((ReadOnlyObjectBase)x).Clone() as Ghost)) : null
            };
        }
    }
}
