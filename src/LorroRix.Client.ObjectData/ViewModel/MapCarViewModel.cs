/*
 * Represents one car, or a ghost copy of a car, as a marker on the track map. The constructors
 * copy a snapshot of a CarViewModel into the backing fields (number, display name, category, team,
 * colors, watch and safety-car flags) and choose the following mode. Later changes arrive through
 * the setters, which raise notifications only on real changes and also raise the names of derived
 * properties such as CarNameDisplay and LeaderType. A foreground color is computed from the
 * background color through CarColorHelper. A static option shared by every instance decides
 * whether the short driver name or the car number is displayed.
 */
using System;
using System.Windows.Media;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.StaticData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class MapCarViewModel : ViewModelBase
    {
        long _id;
        string _carNumber;
        string _driverShortName;
        string _teamName;
        string _category;
        string _categoryShrotName;
        Color _color;
        Color _foreColor;
        CoordonneeGps _geoPosition;
        bool _isGhost;
        string _ghostName;
        GhostIcon _ghostIcon;
        bool _hide;
        FollowingCarMode _followingMode;
        TrackCarHighlightMode _trackCarHighlightMode;
        bool _watch;
        double _lastGeoPosUpdateTime;
        bool _isSafetyCar;
        bool _isRaceLeader;
        bool _isClassLeader;

        /// <summary>
        /// Leaves every field at its type default and raises nothing.
        /// </summary>
        public MapCarViewModel()
        {

        }

        public MapCarViewModel(CarViewModel car, bool enableNotifyPropertyChanged)
        {
            // A null car leaves the object at its defaults, and BeginUpdate is not called either.
            if (car == null)
            {
                return;
            }

            // BeginUpdate is called only when the caller disables notifications; the fields below
            // are written directly, so the copy itself raises no property changes in either case.
            if (!enableNotifyPropertyChanged)
            {
                BeginUpdate();
            }

            _id = car.Id;
            _carNumber = car.CarNumber;
            // A null or empty category becomes "Default", so every car lands in a named category
            // group.
            _category = string.IsNullOrEmpty(car.Category) ? "Default" : car.Category; // Group by category
            _followingMode = FollowingCarMode.None;
            _trackCarHighlightMode = TrackCarHighlightMode.None;

            _driverShortName = car.CarDisplayName;

            // Checked in priority order: a car that is both the enemy to follow and in my team
            // gets EnemyCar, a watched car in my team gets MyCar, and a car with none of the flags
            // keeps None.
            if (car.IsEnemyToFollow)
            {
                _followingMode = FollowingCarMode.EnemyCar;
            }
            else if (car.IsInMyTeam)
            {
                _followingMode = FollowingCarMode.MyCar;
            }
            else if (car.Watch)
            {
                _followingMode = FollowingCarMode.WatchedCar;
            }

            _color = car.CarColorDisplay;
            // If the helper throws for this color, the fore color falls back to the default Color,
            // whose channels are all zero.
            try
            {
                _foreColor = CarColorHelper.GetForeColor(_color);
            }
            catch(Exception)
            {
                _foreColor = new Color();
            }

            _teamName = car.TeamName;
            _watch = car.Watch;
            _isSafetyCar = car.IsSafetyCar;

        }

        /// <summary>
        /// Runs the plain constructor first, then layers the ghost details on top; for a ghost the
        /// marker carries ghostId instead of the car's id, and the colors are recomputed.
        /// </summary>
        public MapCarViewModel(CarViewModel car, bool isGhost, long ghostId, string ghostName, GhostIcon ghostIcon, bool enableNotifyPropertyChanged)
            : this(car, enableNotifyPropertyChanged)
        {
            this._isGhost = isGhost;
            this._ghostName = ghostName;
            this._ghostIcon = ghostIcon;

            if (this._isGhost)
            {
                this._id = ghostId;
            }

            try
            {
                // A ghost's color is built by CarColorHelper from the car color's "#AARRGGBB" text
                // and parsed back with ColorConverter; any failure, including a null car reaching
                // this point, leaves the all-zero default Color.
                if (isGhost)
                {
                    _color = (Color)ColorConverter.ConvertFromString(CarColorHelper.ConvertToGhostColor(car.CarColorDisplay.ToString() ?? "#428AFF"));
                }
                else
                {
                    _color = car.CarColorDisplay;
                }
            }
            catch (Exception)
            {
                _color = new Color();
            }
            
            // Recomputed because _color may have changed above; the same all-zero fallback
            // applies.
            try
            {
                _foreColor = CarColorHelper.GetForeColor(_color);
            }
            catch (Exception)
            {
                _foreColor = new Color();
            }

        }


        /// <summary>
        /// Static, so it applies to every marker at once; changing it raises no notification, so a
        /// displayed name changes only when CarNumber or DriverShortName next changes or a binding
        /// re-reads it.
        /// </summary>
        public static bool UseShortNameDisplayOption { get; set; }

        public long Id
        {
            get { return _id; }
            set
            {
                if (this._id != value)
                {
                    this._id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        public string CarNumber
        {
            get
            {
                return this._carNumber;
            }
            set
            {
                if (this._carNumber != value)
                {
                    this._carNumber = value;
                    OnPropertyChanged("CarNumber");
                    // CarNameDisplay is raised only while the short-name option is off, the mode
                    // in which it normally shows the number.
                    if (!UseShortNameDisplayOption)
                    {
                        OnPropertyChanged("CarNameDisplay");
                    }
                }
            }
        }

        public string DriverShortName
        {
            get
            {
                return this._driverShortName;
            }
            set
            {
                if (this._driverShortName != value)
                {
                    this._driverShortName = value;
                    OnPropertyChanged("DriverShortName");
                    if (UseShortNameDisplayOption)
                    {
                        OnPropertyChanged("CarNameDisplay");
                    }
                }
            }
        }

        /// <summary>
        /// Uses the short name only when the option is on and the name is non-empty: with the
        /// option on, short name "ABC" and number "12" the result is "ABC"; with the option off or
        /// an empty short name it is "12".
        /// </summary>
        public string CarNameDisplay
        {
            get
            {
                if (UseShortNameDisplayOption && !string.IsNullOrEmpty(this._driverShortName))
                {
                    return this._driverShortName;
                }
                return this.CarNumber;
            }
        }

        public string TeamName
        {
            get
            {
                return this._teamName;
            }
            set
            {
                if (this._teamName != value)
                {
                    this._teamName = value;
                    OnPropertyChanged("TeamName");
                }
            }
        }

        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                if (this._category != value)
                {
                    this._category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        public string CategoryShortName
        {
            get
            {
                return this._categoryShrotName;
            }
            set
            {
                if (this._categoryShrotName != value)
                {
                    this._categoryShrotName = value;
                    OnPropertyChanged("CategoryShortName");
                }
            }
        }

        public Color Color
        {
            get
            {
                return this._color;
            }
            set
            {
                if (this._color != value)
                {
                    this._color = value;
                    // ForeColor is set through its own setter, so it is notified before Color;
                    // unlike in the constructors, an exception from the helper is not caught here.
                    this.ForeColor = CarColorHelper.GetForeColor(value);
                    OnPropertyChanged("Color");
                }
            }
        }

        public Color ForeColor
        {
            get
            {
                return this._foreColor;
            }
            set
            {
                if (this._foreColor != value)
                {
                    this._foreColor = value;
                    OnPropertyChanged("ForeColor");
                }
            }
        }

        public CoordonneeGps GeoPosition
        {
            get
            {
                return this._geoPosition;
            }
            set
            {
                // Uses the static object.Equals, so a null on either side compares without
                // throwing, and two distinct positions count as equal when their type's Equals
                // says so.
                if (!Equals(this._geoPosition, value))
                {
                    this._geoPosition = value;
                    OnPropertyChanged("GeoPosition");
                }
            }
        }

        public bool Hide
        {
            get { return _hide; }
            set
            {
                if (this._hide != value)
                {
                    this._hide = value;
                    OnPropertyChanged("Hide");
                }
            }
        }


        public bool IsGhost
        {
            get { return _isGhost; }
        }

        public string GhostName
        {
            get { return _ghostName; }
        }

        public GhostIcon GhostIcon
        {
            get { return _ghostIcon; }
        }

        public FollowingCarMode FollowingMode
        {
            get { return _followingMode; }
            set
            {
                if (this._followingMode != value)
                {
                    this._followingMode = value;
                    OnPropertyChanged("FollowingMode");
                }
            }
        }

        public TrackCarHighlightMode TrackCarHighlightMode
        {
            get
            {
                // A safety car always reports SafetyCar; the setter still stores and notifies the
                // assigned mode, which shows only for cars that are not the safety car.
                if (this._isSafetyCar)
                {
                    return TrackCarHighlightMode.SafetyCar;
                }
                return _trackCarHighlightMode;
            }
            set
            {
                if (this._trackCarHighlightMode != value)
                {
                    this._trackCarHighlightMode = value;
                    OnPropertyChanged("TrackCarHighlightMode");
                }
            }
        }

        public bool Watch
        {
            get { return _watch; }
        }

        public bool IsSafetyCar
        {
            get { return _isSafetyCar; }
        }

        public double LastGeoPosUpdateTime
        {
            get { return _lastGeoPosUpdateTime; }
            // Written without notification, so bindings do not see changes to this timestamp.
            set { _lastGeoPosUpdateTime = value; }
        }

        public bool IsRaceLeader
        {
            get { return _isRaceLeader; }
            set
            {
                if (_isRaceLeader != value)
                {
                    _isRaceLeader = value;
                    OnPropertyChanged("IsRaceLeader");
                    // LeaderType is derived from both leader flags, so each flag setter raises it
                    // too.
                    OnPropertyChanged("LeaderType");
                }
            }
        }

        public bool IsClassLeader
        {
            get { return _isClassLeader; }
            set
            {
                if (_isClassLeader != value)
                {
                    _isClassLeader = value;
                    OnPropertyChanged("IsClassLeader");
                    OnPropertyChanged("LeaderType");
                }
            }
        }

        public LeaderType LeaderType
        {
            get
            {
                // A ghost never reports a leader type; otherwise race leader wins over class
                // leader, so a car flagged as both returns RaceLeader.
                if (IsGhost)
                {
                    return LeaderType.None;
                }
                if (IsRaceLeader)
                {
                    return LeaderType.RaceLeader;
                }
                if (IsClassLeader)
                {
                    return LeaderType.ClassLeader;
                }
                return LeaderType.None;
            }
        }

        /// <summary>The car's class is shown on the map.</summary>
        public bool CarClassIsVisible { get; set; } = true;
    }
}
