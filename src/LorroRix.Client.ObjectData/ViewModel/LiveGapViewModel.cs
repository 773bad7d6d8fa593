/*
 * Holds the bindable state of one car row in a live gap display: the car's own identity, colors
 * and gaps, plus the number, short name and colors of the car in front, the following car and a
 * reference car. Each setter stores a value only when it differs, then calls OnPropertyChanged for
 * that property and for any text derived from it, so formatted gaps and display names are never
 * stored but are recomputed when a view reads them. Gap texts go through ConverterHelper, and the
 * two tied to the reference car also depend on IsGapWithRefCarValid. Display names depend on the
 * static UseShortNameDisplayOption, which every instance shares; setters decide which name
 * notifications to raise from its current value, so it should be set before values arrive. Setting
 * any car color also derives a matching fore color through CarColorHelper.
 */
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.StaticData;
using LorroRix.StaticData;
using System;
using System.Windows.Media;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class LiveGapViewModel : ViewModelBase
    {
        /// <summary>
        /// Own car defaults: the fore color starts as white's text form, "#FFFFFFFF", and is
        /// replaced whenever CarColor receives a non-empty value.
        /// </summary>
        private String _carColor = "#428AFF";
        private String _carForeColor = Colors.White.ToString();

        /// <summary>
        /// The three neighbour cars start with the same background as the own car; their fore
        /// colors below start white and follow the same derivation rule through their own color
        /// setters.
        /// </summary>
        private String _followingCarColor = "#428AFF";
        private String _frontCarColor = "#428AFF";
        private String _refCarColor = "#428AFF";

        private String _followingCarForeColor = Colors.White.ToString();
        private String _frontCarForeColor = Colors.White.ToString();
        private String _refCarForeColor = Colors.White.ToString();

        /// <summary>
        /// Does nothing; all defaults come from the field initializers, and the validity flag
        /// starts false, so both reference gap texts read " - " until IsGapWithRefCarValid is set
        /// true.
        /// </summary>
        public LiveGapViewModel()
        {
            
        }

        private long _carId;
        /// <summary>
        /// A negative id marks a ghost entry, as read by IsGhost.
        /// </summary>
        public long CarId
        {
            get { return _carId; }
            set
            {
                if (_carId != value)
                {
                    _carId = value;
                    OnPropertyChanged(nameof(CarId));
                }
            }
        }

        private String _carNumber;
        /// <summary>
        /// Static, so one value applies to every instance at once; changing it raises no
        /// notification on existing instances, and their display names refresh only when a later
        /// setter raises them.
        /// </summary>
        public static Boolean UseShortNameDisplayOption { get; set; }
        private static String powerModeAttackColor;
        /// <summary>
        /// Static color text shared by all instances; setting it raises no change notification.
        /// </summary>
        public static String PowerModeAttackColor { 
            get { return powerModeAttackColor; } 
            set {
                    powerModeAttackColor = value;
                } 
        }
        private static String powerModeFanboostColor;

        /// <summary>
        /// Static like PowerModeAttackColor: one value for all instances, with no change
        /// notification.
        /// </summary>
        public static String PowerModeFanboostColor {
            get { return powerModeFanboostColor; }
            set
            {
                powerModeFanboostColor = value;
            }
        }

        /// <summary>
        /// Raises CarNameDisplay only while the short name option is off, because with the option
        /// on the display text comes from the short name whenever that is non-empty.
        /// </summary>
        public String CarNumber
        {
            get
            {
                return _carNumber;
            }
            set
            {
                if (_carNumber != value)
                {
                    _carNumber = value;
                    OnPropertyChanged(nameof(CarNumber));
                    if (!UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(CarNameDisplay));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the car number when the option is off or the short name is null or empty,
        /// otherwise the short name; e.g. option on, short name "ABC", number "7" gives "ABC",
        /// while option on with an empty short name gives "7".
        /// </summary>
        public String CarNameDisplay
        {
            get
            {
                return !UseShortNameDisplayOption || String.IsNullOrEmpty(_driverShortName) ? CarNumber : _driverShortName;
            }
        }

        private String _driver;
        public String Driver
        {
            get
            {
                return _driver;
            }
            set
            {
                if (_driver != value)
                {
                    _driver = value;
                    OnPropertyChanged(nameof(Driver));
                }
            }
        }

        private String _driverShortName;
        /// <summary>
        /// Mirror of CarNumber: CarNameDisplay is raised only while the option is on, the only case
        /// in which the short name can be shown.
        /// </summary>
        public String DriverShortName
        {
            get
            {
                return _driverShortName;
            }
            set
            {
                if (_driverShortName != value)
                {
                    _driverShortName = value;
                    OnPropertyChanged(nameof(DriverShortName));
                    if (UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(CarNameDisplay));
                    }
                }
            }
        }

        private Double _gapWithFrontCar;
        /// <summary>
        /// Equal values are skipped, but NaN never equals itself, so writing NaN again still raises
        /// both notifications each time.
        /// </summary>
        public Double GapWithFrontCar
        {
            get
            {
                return _gapWithFrontCar;
            }
            set
            {
                if (_gapWithFrontCar != value)
                {
                    _gapWithFrontCar = value;
                    OnPropertyChanged(nameof(GapWithFrontCar));
                    OnPropertyChanged(nameof(GapWithFrontCarFormated));
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the raw gap, which the converter takes as milliseconds;
        /// the GapWithFrontCar setter raises it because it has no setter of its own.
        /// </summary>
        public String GapWithFrontCarFormated
        {
            get
            {
                return ConverterHelper.ConvertMillisecondToFormatedTimespan(_gapWithFrontCar);
            }
        }

        private Double _gapWithFollowing;
        /// <summary>
        /// Same pattern as GapWithFrontCar: a change raises both the raw value and its formatted
        /// text.
        /// </summary>
        public Double GapWithFollowingCar
        {
            get
            {
                return _gapWithFollowing;
            }
            set
            {
                if (_gapWithFollowing != value)
                {
                    _gapWithFollowing = value;
                    OnPropertyChanged(nameof(GapWithFollowingCar));
                    OnPropertyChanged(nameof(GapWithFollowingCarFormated));
                }
            }
        }

        public String GapWithFollowingCarFormated
        {
            get
            {
                return ConverterHelper.ConvertMillisecondToFormatedTimespan(_gapWithFollowing);
            }
        }

        private Double _cummulatedGap;
        /// <summary>
        /// Cumulative gap to the reference car; its text below depends both on this value and on
        /// IsGapWithRefCarValid.
        /// </summary>
        public Double CummulatedGap
        {
            get
            {
                return _cummulatedGap;
            }
            set
            {
                if (_cummulatedGap != value)
                {
                    _cummulatedGap = value;
                    OnPropertyChanged(nameof(CummulatedGap));
                    OnPropertyChanged(nameof(CummulatedGapFormated));
                }
            }
        }

        public String CummulatedGapFormated
        {
            get
            {
                // While the reference gap is marked invalid, this shows " - " instead of a time.
                // Setting IsGapWithRefCarValid also raises this text, so it is re-read when the
                // flag changes.
                return _isGapWithRefCarValid ? ConverterHelper.ConvertMillisecondToFormatedTimespan(_cummulatedGap) :  " - ";
            }
        }

        private Double _xAxis;
        /// <summary>
        /// Raising GapWithRefCarOnTrackFormatted here is what refreshes the on-track gap text,
        /// which is derived from this value.
        /// </summary>
        public Double XAxis
        {
            get
            {
                return _xAxis;
            }
            set
            {
                if (_xAxis != value)
                {
                    _xAxis = value;
                    OnPropertyChanged(nameof(XAxis));
                    OnPropertyChanged(nameof(GapWithRefCarOnTrackFormatted));
                }
            }
        }

        /// <summary>
        /// Scales XAxis by 1000 before the millisecond converter, so an XAxis of 1.5 passes 1500;
        /// while the reference gap is invalid the text is " - " whatever XAxis holds.
        /// </summary>
        public String GapWithRefCarOnTrackFormatted
        {
            get
            {
                return _isGapWithRefCarValid ? ConverterHelper.ConvertMillisecondToFormatedTimespan((_xAxis * 1000)) : " - ";
            }
        }

        private Boolean _isGapWithRefCarValid;
        /// <summary>
        /// Gates both reference gap texts; raising them here lets a view switch between " - " and
        /// formatted times when only the flag changes and neither gap value does.
        /// </summary>
        public Boolean IsGapWithRefCarValid
        {
            get
            {
                return _isGapWithRefCarValid;
            }
            set
            {
                if (_isGapWithRefCarValid != value)
                {
                    _isGapWithRefCarValid = value;
                    OnPropertyChanged(nameof(IsGapWithRefCarValid));
                    OnPropertyChanged(nameof(CummulatedGapFormated));
                    OnPropertyChanged(nameof(GapWithRefCarOnTrackFormatted));
                }
            }
        }

        /// <summary>
        /// Order seen by listeners: the field is stored, the fore color is derived and its own
        /// setter raises CarForeColor, and only then is CarColor raised.
        /// </summary>
        public String CarColor
        {
            get
            {
                return _carColor;
            }
            set
            {
                if (_carColor != value)
                {
                    _carColor = value;
                    // Null or empty skips derivation and keeps the previous fore color; other text
                    // must be something ColorConverter.ConvertFromString accepts, such as
                    // "#428AFF" or a named color, and text it cannot parse throws after the field
                    // has already been stored.
                    if (!String.IsNullOrEmpty(value))
                    {
                        CarForeColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();
                    }
                    OnPropertyChanged(nameof(CarColor));
                }
            }
        }

        /// <summary>
        /// A null or empty stored value reads back as "#CACACA", so setting "" shows that grey
        /// rather than no color.
        /// </summary>
        public String CarForeColor
        {
            get
            {
                return String.IsNullOrEmpty(_carForeColor) ? "#CACACA" : _carForeColor;
            }
            set
            {
                if (_carForeColor != value)
                {
                    _carForeColor = value;
                    OnPropertyChanged(nameof(CarForeColor));
                }
            }
        }

        private Int32 _carSize;
        /// <summary>
        /// Stored and raised only on change; the class applies no range to the size.
        /// </summary>
        public Int32 CarSize
        {
            get
            {
                return _carSize;
            }
            set
            {
                if (_carSize != value)
                {
                    _carSize = value;
                    OnPropertyChanged(nameof(CarSize));
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification.
        /// </summary>
        public Int32 GroupValue { get; set; }

        /// <summary>
        /// Computed on each read from CarId: -1 gives true, while 0 or any positive id gives false;
        /// no setter raises IsGhost.
        /// </summary>
        public Boolean IsGhost
        {
            get { return CarId < 0; }
        }

        private String _ghostName;
        /// <summary>
        /// Set and raised independently of CarId; nothing here ties it to IsGhost.
        /// </summary>
        public String GhostName
        {
            get
            {
                return _ghostName;
            }
            set
            {
                if (_ghostName != value)
                {
                    _ghostName = value;
                    OnPropertyChanged(nameof(GhostName));
                }
            }
        }

        private GhostIcon _ghostIcon;
        public GhostIcon GhostIcon
        {
            get
            {
                return _ghostIcon;
            }
            set
            {
                if (_ghostIcon != value)
                {
                    _ghostIcon = value;
                    OnPropertyChanged(nameof(GhostIcon));
                }
            }
        }

        private String _followingCarNumber;
        /// <summary>
        /// Follows the same option-dependent rule as CarNumber, raising FollowingCarNameDisplay
        /// only while the option is off.
        /// </summary>
        public String FollowingCarNumber
        {
            get
            {
                return _followingCarNumber;
            }
            set
            {
                if (_followingCarNumber != value)
                {
                    _followingCarNumber = value;
                    OnPropertyChanged(nameof(FollowingCarNumber));
                    if (!UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(FollowingCarNameDisplay));
                    }
                }
            }
        }

        private String _followingDriverShortName;
        /// <summary>
        /// Raises FollowingCarNameDisplay only while the option is on, as DriverShortName does for
        /// the own car.
        /// </summary>
        public String FollowingDriverShortName
        {
            get
            {
                return _followingDriverShortName;
            }
            set
            {
                if (_followingDriverShortName != value)
                {
                    _followingDriverShortName = value;
                    OnPropertyChanged(nameof(FollowingDriverShortName));
                    if (UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(FollowingCarNameDisplay));
                    }
                }
            }
        }

        /// <summary>
        /// Same choice as CarNameDisplay, read from the fields: e.g. option on with a null short
        /// name returns the following car number.
        /// </summary>
        public String FollowingCarNameDisplay
        {
            get
            {
                return !UseShortNameDisplayOption || String.IsNullOrEmpty(_followingDriverShortName)
                    ? _followingCarNumber
                    : _followingDriverShortName;
            }
        }

        private String _frontCarNumber;
        /// <summary>
        /// Raises FrontCarNameDisplay only while the option is off, matching the other car number
        /// setters.
        /// </summary>
        public String FrontCarNumber
        {
            get
            {
                return _frontCarNumber;
            }
            set
            {
                if (_frontCarNumber != value)
                {
                    _frontCarNumber = value;
                    OnPropertyChanged(nameof(FrontCarNumber));
                    if (!UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(FrontCarNameDisplay));
                    }
                }
            }
        }

        private String _frontDriverShortName;
        /// <summary>
        /// Raises FrontCarNameDisplay only while the option is on, when the short name can be
        /// shown.
        /// </summary>
        public String FrontDriverShortName
        {
            get
            {
                return _frontDriverShortName;
            }
            set
            {
                if (_frontDriverShortName != value)
                {
                    _frontDriverShortName = value;
                    OnPropertyChanged(nameof(FrontDriverShortName));
                    if (UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(FrontCarNameDisplay));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the front car number unless the option is on and the front short name is
        /// non-empty.
        /// </summary>
        public String FrontCarNameDisplay
        {
            get
            {
                return !UseShortNameDisplayOption || String.IsNullOrEmpty(_frontDriverShortName)
                    ? _frontCarNumber
                    : _frontDriverShortName;
            }
        }

        private String _refCarNumber;
        /// <summary>
        /// Raises RefCarNameDisplay only while the option is off.
        /// </summary>
        public String RefCarNumber
        {
            get
            {
                return _refCarNumber;
            }
            set
            {
                if (_refCarNumber != value)
                {
                    _refCarNumber = value;
                    OnPropertyChanged(nameof(RefCarNumber));
                    if (!UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(RefCarNameDisplay));
                    }
                }
            }
        }

        private String _refCarDriverShortName;
        /// <summary>
        /// Raises RefCarNameDisplay only while the option is on.
        /// </summary>
        public String RefCarDriverShortName
        {
            get
            {
                return _refCarDriverShortName;
            }
            set
            {
                if (_refCarDriverShortName != value)
                {
                    _refCarDriverShortName = value;
                    OnPropertyChanged(nameof(RefCarDriverShortName));
                    if (UseShortNameDisplayOption)
                    {
                        OnPropertyChanged(nameof(RefCarNameDisplay));
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the other display names, applied to the reference car fields.
        /// </summary>
        public String RefCarNameDisplay
        {
            get
            {
                return !UseShortNameDisplayOption || String.IsNullOrEmpty(_refCarDriverShortName)
                    ? _refCarNumber
                    : _refCarDriverShortName;
            }
        }

        /// <summary>
        /// Same sequence as CarColor: the following car's fore color is derived and raised before
        /// FollowingCarColor itself, and null or empty keeps the previous fore color.
        /// </summary>
        public String FollowingCarColor
        {
            get
            {
                return _followingCarColor;
            }
            set
            {
                if (_followingCarColor != value)
                {
                    _followingCarColor = value;
                    if (!String.IsNullOrEmpty(value))
                    {
                        FollowingCarForeColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();
                    }
                    OnPropertyChanged(nameof(FollowingCarColor));
                }
            }
        }

        public String FollowingCarForeColor
        {
            get
            {
                // Null or empty reads back as the grey "#CACACA", as for the own car.
                return String.IsNullOrEmpty(_followingCarForeColor) ? "#CACACA" : _followingCarForeColor;
            }
            set
            {
                if (_followingCarForeColor != value)
                {
                    _followingCarForeColor = value;
                    OnPropertyChanged(nameof(FollowingCarForeColor));
                }
            }
        }

        /// <summary>
        /// Derives and raises FrontCarForeColor before raising FrontCarColor; the text must parse
        /// with ColorConverter unless it is null or empty.
        /// </summary>
        public String FrontCarColor
        {
            get
            {
                return _frontCarColor;
            }
            set
            {
                if (_frontCarColor != value)
                {
                    _frontCarColor = value;
                    if (!String.IsNullOrEmpty(value))
                    {
                        FrontCarForeColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();
                    }
                    OnPropertyChanged(nameof(FrontCarColor));
                }
            }
        }

        public String FrontCarForeColor
        {
            get
            {
                // Null or empty reads back as "#CACACA".
                return String.IsNullOrEmpty(_frontCarForeColor) ? "#CACACA" : _frontCarForeColor;
            }
            set
            {
                if (_frontCarForeColor != value)
                {
                    _frontCarForeColor = value;
                    OnPropertyChanged(nameof(FrontCarForeColor));
                }
            }
        }

        /// <summary>
        /// Derives and raises RefCarForeColor before raising RefCarColor, with the same parsing
        /// rule as the other color setters.
        /// </summary>
        public String RefCarColor
        {
            get
            {
                return _refCarColor;
            }
            set
            {
                if (_refCarColor != value)
                {
                    _refCarColor = value;
                    if (!String.IsNullOrEmpty(value))
                    {
                        RefCarForeColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();    
                    }
                    OnPropertyChanged(nameof(RefCarColor));
                }
            }
        }

        public String RefCarForeColor
        {
            get
            {
                // Null or empty reads back as "#CACACA".
                return String.IsNullOrEmpty(_refCarForeColor) ? "#CACACA" : _refCarForeColor;
            }
            set
            {
                if (_refCarForeColor != value)
                {
                    _refCarForeColor = value;
                    OnPropertyChanged(nameof(RefCarForeColor));
                }
            }
        }

        private TrackCarHighlightMode _trackCarHighlightMode;
        /// <summary>
        /// Stored and raised only on change.
        /// </summary>
        public TrackCarHighlightMode TrackCarHighlightMode
        {
            get
            {
                return _trackCarHighlightMode;
            }
            set
            {
                if (_trackCarHighlightMode != value)
                {
                    _trackCarHighlightMode = value;
                    OnPropertyChanged(nameof(TrackCarHighlightMode));
                }
            }
        }

        private LeaderType _leaderType;
        /// <summary>
        /// Stored and raised only on change; nothing else in this class reads it.
        /// </summary>
        public LeaderType LeaderType
        {
            get
            {
                return _leaderType;
            }
            set
            {
                if (_leaderType != value)
                {
                    _leaderType = value;
                    OnPropertyChanged(nameof(LeaderType));
                }
            }
        }

        private String _carClass;
        /// <summary>
        /// Full class text, kept separate from the short form below; neither affects the other.
        /// </summary>
        public String CarClass
        {
            get
            {
                return _carClass;
            }
            set
            {
                if (_carClass != value)
                {
                    _carClass = value;
                    OnPropertyChanged(nameof(CarClass));

                }
            }
        }

        private String _carClassShortName;
        /// <summary>
        /// Raised only on change, independently of CarClass.
        /// </summary>
        public String CarClassShortName
        {
            get
            {
                return _carClassShortName;
            }
            set
            {
                if (_carClassShortName != value)
                {
                    _carClassShortName = value;
                    OnPropertyChanged(nameof(CarClassShortName));
                }
            }
        }
    }
}
