/*
 * Holds one car's row for one lap as a bindable view model, covering identity, driver and team,
 * ranking gaps, lap and race times, pit in/out timing, power-mode usage and per-column custom
 * values. Most values live in fields behind setters that do nothing when the value is unchanged.
 * Otherwise they store it and raise change notifications for the property and for the derived
 * properties that read it, such as InTime, OutTime, PitlaneTime, StintNumber or IsCheckeredFlag.
 * Race-time values are kept in milliseconds and converted to seconds by read-only properties.
 * Child view models for loop, intermediate, speed and extra-section data get the dispatcher and
 * async mode whenever these are set here. SetInOutTime copies a pit record in one pass, and the
 * Reset methods clear child data.
 */
using Atom.Core;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.Helpers;

using LorroRix.ObjectData.Types;
using LorroRix.StaticData;


using System;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;


namespace LorroRix.Client.ObjectData.ViewModel
{
    #region LaptimeViewModel
    /// <summary>
    /// Display attributes give each column a short name and description, and AutoGenerateField =
    /// false keeps a property out of automatically generated fields. The custom-value members near
    /// the end serve IViewModelWithCustomValues.
    /// </summary>
    public class LaptimeViewModel : ViewModelBase, IViewModelWithCustomValues, IObjectWithContext
    {
        /// <summary>
        /// Builds children with no session, car or lap. Both intermediate children get the true
        /// flag, which the full constructor passes only to the extra-section child.
        /// SpeedAccLoopTimes stays null here, which is why every access to it in this class is
        /// null-checked.
        /// </summary>
        public LaptimeViewModel()
        {
            LoopTime = new LoopTimeViewModel();
            InterTime = new InterTimeViewModel(true);
            Speeds = new SpeedViewModel();
            XtraSectionTime = new InterTimeViewModel(true);
        }

        /// <summary>
        /// Car id and lap number are written straight into fields, while SessionId, IsUsed and
        /// IsRetired go through their properties. Their setters therefore run between BeginUpdate
        /// and EndUpdate. All five children are built from the same session, car and lap values.
        /// </summary>
        public LaptimeViewModel(long sessionId, long carId, int lapNumber, bool isUsed, bool isRetired) : base()
        {
            BeginUpdate();
            _carId = carId;
            _lapNumber = lapNumber;
            SessionId = sessionId;
            IsUsed = isUsed;
            IsRetired = isRetired;

            LoopTime = new LoopTimeViewModel(sessionId, carId, lapNumber);
            InterTime = new InterTimeViewModel(sessionId, carId, lapNumber);
            Speeds = new SpeedViewModel(sessionId, carId, lapNumber);
            SpeedAccLoopTimes = new SpeedAccLoopTimeViewModel(sessionId, carId, lapNumber);
            XtraSectionTime = new InterTimeViewModel(sessionId, carId, lapNumber, true);
            EndUpdate();
        }

        /// <summary>
        /// Chains to the lap constructor first, then fills the display fields directly, so none of
        /// these assignments raise change notifications.
        /// </summary>
        public LaptimeViewModel(long sessionId, long carId,
                                string carNumber,
                                CarPitStopPosition pitPosition,
                                bool isUsed,
                                bool isRetired,
                                string teamName,
                                int lapNumber,
                                string color,
                                string category,
                                string tyreManufacturer) : this(sessionId, carId, lapNumber, isUsed, isRetired)
        {
            _teamName = teamName;
            _carNumber = carNumber;
            _pitPosition = pitPosition;
            _color = color;
            _category = category;
            _tyreManufacturer = tyreManufacturer;
            // A null or empty colour skips the conversion and leaves _foreColor unset, so
            // ForeColor returns its fallback string. A non-empty string that ColorConverter cannot
            // parse makes construction throw.
            if (!string.IsNullOrEmpty(color))
            {
                _foreColor = CarColorHelper.GetForeColor((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color)).ToString();
            }
        }

        /// <summary>
        /// Full snapshot constructor. The chained call passes color before carCartegory because the
        /// previous constructor takes colour then category, so both strings reach the right fields
        /// despite the different parameter order here. Every remaining value is copied into a field
        /// without notifications.
        /// </summary>
        public LaptimeViewModel(long sessionId, long carId,
                                 string carNumber,
                                 CarPitStopPosition pitPosition,
                                 bool isUsed,
                                 bool isRetired,
                                 string teamName,
                                 int lapNumber,
                                 string carCartegory,
                                 string tyreManufacturer,

                                 long driverId,
                                 string driverName,
                                 string driverShortName,
                                 TimeSpan? laptime,

                                 int nbPitStop,

                                 TimeSpan? bestCarLaptime,
                                 TimeType bestCarLaptimePowerMode,
                                 int rank,

                                 TimeSpan? diff,

                                 TimeSpan? diffFollowingCar,

                                 TimeSpan? gap,

                                 string color,
                                 double? racetime,

                                 long? passingtime,

                                 TimeSpan? movingAverageLaptime,

                                 TimeSpan? idealLaptime,

                                 bool isInMyTeam,
                                 bool isEnemy,

                                 int rankCategory,

                                 TimeSpan? diffCategory,

                                 TimeSpan? diffCategoryFollowingCar,

                                 TimeSpan? gapCategory,
                                 string comment) : this(sessionId, carId, carNumber, pitPosition, isUsed,
                                                        isRetired, teamName, lapNumber, color, carCartegory, tyreManufacturer)
        {
            _driverId = driverId;
            _driverName = driverName;
            _driverShortName = driverShortName;
            _lastLaptime = laptime;
            _nbPitStop = nbPitStop;
            _bestLaptime = bestCarLaptime;
            _bestLaptimePowerMode = bestCarLaptimePowerMode;
            // A rank of 0 means the car has no position, so Position becomes null rather than 0,
            // while a rank of 3 stays 3.
            _position = rank != 0 ? (int?)rank : null;
            _diff = diff;
            _diffFollowingCar = diffFollowingCar;
            _gap = gap;
            _racetime = racetime;
            _passingTime = passingtime;
            _movingAverageLaptime = movingAverageLaptime;
            _idealLaptime = idealLaptime;
            _isInMyTeam = isInMyTeam;
            _isEnemy = isEnemy;
            // Same rule for the class ranking: a rankCategory of 0 gives a null ClassPosition.
            _classPosition = rankCategory != 0 ? (int?)rankCategory : null;
            _classDiff = diffCategory;
            _classDiffFollowingCar = diffCategoryFollowingCar;
            _classGap = gapCategory;
            _comment = comment;
        }

        #region Properties

        /// <summary>
        /// Static, so it switches the CarNameDisplay choice for every instance at once. Changing it
        /// raises no notification, so a row only refreshes its display name when one of its own
        /// setters raises CarNameDisplay.
        /// </summary>
        public static bool UseShortNameDisplayOption { get; set; }

        /// <summary>
        /// The dispatcher is pushed to each existing child before it is stored on the base, so
        /// children and row share it. A child assigned later through its property setter does not
        /// receive it.
        /// </summary>
        public override System.Windows.Threading.Dispatcher SyncContext
        {
            get => base.SyncContext;
            set
            {
                if (LoopTime != null)
                {
                    LoopTime.SyncContext = value;
                }

                if (InterTime != null)
                {
                    InterTime.SyncContext = value;
                }
                if (Speeds != null)
                {
                    Speeds.SyncContext = value;
                }
                if (SpeedAccLoopTimes != null)
                {
                    SpeedAccLoopTimes.SyncContext = value;
                }
                if (XtraSectionTime != null)
                {
                    XtraSectionTime.SyncContext = value;
                }
                base.SyncContext = value;
            }
        }

        /// <summary>
        /// Same propagation as SyncContext: the async flag reaches each non-null child first, then
        /// the base.
        /// </summary>
        public override bool UseAsyncMode
        {
            get => base.UseAsyncMode;
            set
            {
                if (LoopTime != null)
                {
                    LoopTime.UseAsyncMode = value;
                }

                if (InterTime != null)
                {
                    InterTime.UseAsyncMode = value;
                }
                if (Speeds != null)
                {
                    Speeds.UseAsyncMode = value;
                }
                if (SpeedAccLoopTimes != null)
                {
                    SpeedAccLoopTimes.UseAsyncMode = value;
                }
                if (XtraSectionTime != null)
                {
                    XtraSectionTime.UseAsyncMode = value;
                }
                base.UseAsyncMode = value;
            }
        }


        [Display(ShortName = "Is Used", Description = "To take into account or not, the lap for calculations.")]
        public bool IsUsed
        {
            get => _isUsed;
            set
            {
                if (_isUsed != value)
                {
                    _isUsed = value;
                    OnPropertyChanged(nameof(IsUsed));
                }
            }
        }

        /// <summary>
        /// Only stored and notified; no derived property in this class reads it.
        /// </summary>
        [Display(ShortName = "Is Retired", Description = "Specifies whether or not the car is retired.")]
        public bool IsRetired
        {
            get => _isRetired;
            set
            {
                if (_isRetired != value)
                {
                    _isRetired = value;
                    OnPropertyChanged(nameof(IsRetired));
                }
            }
        }

        [Display(ShortName = "Finished", Description = "Specifies whether or not the car completed the race.")]
        public bool IsCheckeredFlag => _racetime >= _checkeredFlagRaceTime;

        /// <summary>
        /// IsCheckeredFlag reads this value, so it is re-notified together with it.
        /// </summary>
        public double? CheckeredFlagRaceTime
        {
            get => _checkeredFlagRaceTime;
            set
            {
                if (_checkeredFlagRaceTime != value)
                {
                    _checkeredFlagRaceTime = value;
                    OnPropertyChanged(nameof(CheckeredFlagRaceTime));
                    OnPropertyChanged(nameof(IsCheckeredFlag));
                }
            }
        }


        #region Car Data
        /// <summary>
        /// StintLapNumber is computed from the lap number, so it is re-notified here too.
        /// </summary>
        [Display(ShortName = "Lap Number", Description = "Lap number")]
        public int LapNumber
        {
            get => _lapNumber;
            set
            {
                if (_lapNumber != value)
                {
                    _lapNumber = value;
                    OnPropertyChanged(nameof(LapNumber));
                    OnPropertyChanged(nameof(StintLapNumber));
                }
            }
        }

        /// <summary>
        /// Changing the id here does not touch the child view models, which were built with the
        /// constructor's car id.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public long CarId
        {
            get => _carId;
            set
            {
                if (_carId != value)
                {
                    _carId = value;
                    OnPropertyChanged(nameof(CarId));
                }
            }
        }

        /// <summary>
        /// CarNameDisplay falls back to the car number while the short-name option is off, so it is
        /// refreshed only in that case.
        /// </summary>
        [Display(ShortName = "Car Number", Description = "Car number")]
        public string CarNumber
        {
            get => _carNumber;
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
        /// InTime, OutTime, the estimated lap time and the pitlane time all branch on the pit
        /// position, so each is re-notified when it changes.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public CarPitStopPosition PitPosition
        {
            get => _pitPosition;
            set
            {
                if (_pitPosition != value)
                {
                    _pitPosition = value;
                    OnPropertyChanged(nameof(PitPosition));
                    OnPropertyChanged(nameof(InTime));
                    OnPropertyChanged(nameof(OutTime));
                    OnPropertyChanged(nameof(EstimatedLaptimeWithoutPitstop));
                    OnPropertyChanged(nameof(PitlaneTime));
                }
            }
        }



        /// <summary>
        /// Seconds from the pit-in race time to this lap's race time. Lap 1 and FL_IN_PIT_OUT laps
        /// always give null. Otherwise both race times must be known, in milliseconds. Example:
        /// racetime 125,000 and pit-in 120,500 give (125,000 - 120,500) / 1000 = 4.5 s.
        /// </summary>
        [Display(ShortName = "In Time", Description = "In pit time")]
        public double? InTime
        {
            get
            {
                if (_lapNumber <= 1)
                {
                    return null;
                }
                if (_pitPosition == CarPitStopPosition.FL_IN_PIT_OUT)
                {
                    return null;
                }

                if (_racetime is not null && _pitInRaceTime is not null)
                {
                    return (_racetime - _pitInRaceTime) / 1000.0;
                }

                return null;
            }
        }


        /// <summary>
        /// Lap 1 gives null. An FL_IN_PIT_OUT lap returns the whole pit time converted from
        /// milliseconds, or null without one. Otherwise it subtracts the seconds from pit-out to
        /// the lap's race time from the lap time: a 95 s lap, racetime 500,000 and pit-out 480,000
        /// give 95 - 20 = 75 s.
        /// </summary>
        [Display(ShortName = "Out Time", Description = "Out pit time")]
        public double? OutTime
        {
            get
            {
                if (_lapNumber <= 1)
                {
                    return null;
                }
                if (_pitPosition == CarPitStopPosition.FL_IN_PIT_OUT)
                {
                    return PitTime != null ? PitTime / 1000.0 : null;
                }

                if (_lastLaptime.HasValue && _racetime is not null && _pitOutRaceTime is not null)
                {
                    var laptime = _lastLaptime.Value.TotalSeconds;
                    var outTime = (_racetime - _pitOutRaceTime) / 1000.0;

                    return laptime - outTime;
                }
                return null;
            }
        }

        [Display(ShortName = "PitlaneTime", Description = "Time in pitlane between IN>FL or FL>OUT")]
        public double? PitlaneTime => InTime != null && OutTime != null ? PitTimeSeconds : (InTime != null ? InTime : OutTime);

        [Display(ShortName = "Estimated Laptime", Description = "Time on track between OUT>FL or FL>IN")]
        public double? EstimatedLaptimeWithoutPitstop
        {
            get
            {
                if (!LastLaptime.HasValue)
                {
                    return null;
                }

                if (InTime != null && OutTime != null)
                {
                    var laptime = LastLaptime.Value.TotalSeconds;
                    return laptime - (InTime + OutTime);
                }

                else
                {
                    if (InTime != null)
                    {
                        var laptime = LastLaptime.Value.TotalSeconds;
                        return laptime - InTime;
                    }

                    if (OutTime != null)
                    {
                        var laptime = LastLaptime.Value.TotalSeconds;
                        return laptime - OutTime;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Shows the driver's short name only when the option is on and a short name exists. In
        /// every other case, including the option being on with an empty short name, it shows the
        /// car number.
        /// </summary>
        public string CarNameDisplay
        {
            get
            {
                if (UseShortNameDisplayOption && !string.IsNullOrEmpty(_driverShortName))
                {
                    return _driverShortName;
                }

                return CarNumber;
            }

        }

        [Display(AutoGenerateField = false)]
        public long DriverId
        {
            get => _driverId;
            set
            {
                if (value == _driverId)
                {
                    return;
                }

                _driverId = value;
                OnPropertyChanged(nameof(DriverId));
            }
        }

        [Display(ShortName = "Driver", Description = "Driver name")]
        public string DriverName
        {
            get => _driverName;
            set
            {
                if (_driverName == value)
                {
                    return;
                }

                _driverName = value;
                OnPropertyChanged(nameof(DriverName));
                if (UseShortNameDisplayOption)
                {
                    OnPropertyChanged(nameof(CarNameDisplay));
                }
            }
        }

        [Display(ShortName = "ShortName", Description = "Driver short name")]
        public string DriverShortName
        {
            get => _driverShortName;
            set
            {
                if (_driverShortName == value)
                {
                    return;
                }

                _driverShortName = value;
                OnPropertyChanged(nameof(DriverShortName));
                // CarNameDisplay reads the short name only while the option is on, so the refresh
                // is limited to that case.
                if (UseShortNameDisplayOption)
                {
                    OnPropertyChanged(nameof(CarNameDisplay));
                }
            }
        }

        [Display(ShortName = "Team", Description = "Team name")]
        public string TeamName
        {
            get => _teamName;
            set
            {
                if (_teamName == value)
                {
                    return;
                }

                _teamName = value;
                OnPropertyChanged(nameof(TeamName));
            }
        }

        [Display(ShortName = "Category", Description = "Category name")]
        public string Category
        {
            get => _category;
            set
            {
                if (_category == value)
                {
                    return;
                }

                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        /// <summary>
        /// Null means no rank, as the full constructor sets for a rank of 0.
        /// </summary>
        [Display(ShortName = "Position", Description = "Position of the car")]
        public int? Position
        {
            get => _position;
            set
            {
                if (_position == value)
                {
                    return;
                }

                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>
        /// Diff, Gap and their class counterparts are raw TimeSpans. The Formated* string
        /// properties further down are set separately and are never derived from them, so both must
        /// be updated to stay in step.
        /// </summary>
        [Display(ShortName = "Diff", Description = "Gap with previous car")]
        public TimeSpan? Diff
        {
            get => _diff;
            set
            {
                if (_diff == value)
                {
                    return;
                }

                _diff = value;
                OnPropertyChanged(nameof(Diff));
            }
        }

        [Display(ShortName = "Diff", Description = "Gap with following car")]
        public TimeSpan? DiffFollowingCar
        {
            get => _diffFollowingCar;
            set
            {
                if (_diffFollowingCar == value)
                {
                    return;
                }

                _diffFollowingCar = value;
                OnPropertyChanged(nameof(DiffFollowingCar));
            }
        }

        [Display(ShortName = "Gap", Description = "Gap with leader")]
        public TimeSpan? Gap
        {
            get => _gap;
            set
            {
                if (_gap == value)
                {
                    return;
                }

                _gap = value;
                OnPropertyChanged(nameof(Gap));
            }
        }

        [Display(ShortName = "Tyres", Description = "Tyre manufacturer")]
        public string TyreManufacturer
        {
            get => _tyreManufacturer;
            set
            {
                if (_tyreManufacturer == value)
                {
                    return;
                }

                _tyreManufacturer = value;
                OnPropertyChanged(nameof(TyreManufacturer));
            }
        }

        [Display(ShortName = "Tyres laps", Description = "Tyres lap count")]
        public int? TyreLapCount
        {
            get => _tyreLapCount;
            set
            {
                if (_tyreLapCount == value)
                {
                    return;
                }

                _tyreLapCount = value;
                OnPropertyChanged(nameof(TyreLapCount));
            }
        }

        /// <summary>
        /// Track condition and brightness are stored per lap as given, with no conversion in this
        /// class.
        /// </summary>
        [Display(ShortName = "Track cond.", Description = "Current track condition")]
        public double? TrackCondition
        {
            get => _trackCondition;
            set
            {
                if (_trackCondition == value)
                {
                    return;
                }

                _trackCondition = value;
                OnPropertyChanged(nameof(TrackCondition));
            }
        }

        [Display(ShortName = "Brightness", Description = "Current brightness")]
        public double? Brightness
        {
            get => _brightness;
            set
            {
                if (_brightness == value)
                {
                    return;
                }

                _brightness = value;
                OnPropertyChanged(nameof(Brightness));
            }
        }
        #endregion Car Data

        #region Laptime
        /// <summary>
        /// A new lap time changes the seconds view, both best-lap comparisons and every pit-derived
        /// time that subtracts from it, so all of them are re-notified.
        /// </summary>
        [Display(ShortName = "Lap time", Description = "Lap time")]
        public TimeSpan? LastLaptime
        {
            get => _lastLaptime;
            set
            {
                if (_lastLaptime == value)
                {
                    return;
                }

                _lastLaptime = value;
                OnPropertyChanged(nameof(LastLaptime));
                OnPropertyChanged(nameof(LastLaptimeSeconds));
                OnPropertyChanged(nameof(IsBestCarLapTime));
                OnPropertyChanged(nameof(IsBestOverallLapTime));
                OnPropertyChanged(nameof(OutTime));
                OnPropertyChanged(nameof(EstimatedLaptimeWithoutPitstop));
                OnPropertyChanged(nameof(PitlaneTime));
            }
        }

        /// <summary>
        /// Race time of the lap in milliseconds, as the division by 1000 in RacetimeSeconds and the
        /// pit calculations shows. Each derived value that compares with it or subtracts from it is
        /// re-notified, including IsCheckeredFlag.
        /// </summary>
        [Display(ShortName = "Racetime", Description = "Race time of the lap")]
        public double? Racetime
        {
            get => _racetime;
            set
            {
                if (_racetime == value)
                {
                    return;
                }

                _racetime = value;
                OnPropertyChanged(nameof(Racetime));
                OnPropertyChanged(nameof(RacetimeSeconds));
                OnPropertyChanged(nameof(InTime));
                OnPropertyChanged(nameof(OutTime));
                OnPropertyChanged(nameof(EstimatedLaptimeWithoutPitstop));
                OnPropertyChanged(nameof(PitlaneTime));
                OnPropertyChanged(nameof(IsCheckeredFlag));
            }
        }

        /// <summary>
        /// PassingTimeLocal is recomputed from this field on every read, so it must be re-notified
        /// with it.
        /// </summary>
        [Display(ShortName = "PassingTime (UTC)", Description = "Lap passing time (UTC)")]
        public long? PassingTime
        {
            get => _passingTime;
            set
            {
                if (_passingTime == value)
                {
                    return;
                }

                _passingTime = value;
                OnPropertyChanged(nameof(PassingTime));
                OnPropertyChanged(nameof(PassingTimeLocal));
            }
        }

        [Display(ShortName = "PassingTime (local)", Description = "Lap passing time as local time")]
        public long? PassingTimeLocal => _passingTime != null ? DateTimeHelper.UtcToLocal(_passingTime.GetValueOrDefault(), null) : null;

        /// <summary>
        /// The car's own best; IsBestCarLapTime compares it with this lap's time.
        /// </summary>
        [Display(ShortName = "Best", Description = "Best lap time")]
        public TimeSpan? BestCarLaptime
        {
            get => _bestLaptime;
            set
            {
                if (_bestLaptime == value)
                {
                    return;
                }

                _bestLaptime = value;
                OnPropertyChanged(nameof(BestCarLaptime));
                OnPropertyChanged(nameof(IsBestCarLapTime));
            }
        }

        [Display(ShortName = "Best Power Mode", Description = "Best lap time power mode")]
        public TimeType BestLaptimePowerMode
        {
            get => _bestLaptimePowerMode;
            set
            {
                if (_bestLaptimePowerMode != value)
                {
                    _bestLaptimePowerMode = value;
                    OnPropertyChanged(nameof(BestLaptimePowerMode));
                }
            }
        }

        /// <summary>
        /// Overall best across the field, supplied from outside. Both overall-best flags read it,
        /// so they are refreshed with it.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public TimeSpan? BestOverallLaptime
        {
            get => _bestOverallLaptime;
            set
            {
                if (_bestOverallLaptime == value)
                {
                    return;
                }

                _bestOverallLaptime = value;
                OnPropertyChanged(nameof(BestOverallLaptime));
                OnPropertyChanged(nameof(IsBestOverallLapTime));
                OnPropertyChanged(nameof(HasBestOverallLapTime));
            }
        }

        /// <summary>
        /// Supplied from outside; nothing in this class computes the moving average or the ideal
        /// lap from the row's data.
        /// </summary>
        [Display(ShortName = "Moving Avg", Description = "Moving average lap time")]
        public TimeSpan? MovingAverageLaptime
        {
            get => _movingAverageLaptime;
            set
            {
                if (_movingAverageLaptime == value)
                {
                    return;
                }

                _movingAverageLaptime = value;
                OnPropertyChanged(nameof(MovingAverageLaptime));
            }
        }

        [Display(ShortName = "Ideal laptime", Description = "Idel lap time based on the car best sectors")]
        public TimeSpan? IdealLaptime
        {
            get => _idealLaptime;
            set
            {
                if (_idealLaptime == value)
                {
                    return;
                }

                _idealLaptime = value;
                OnPropertyChanged(nameof(IdealLaptime));
            }
        }

        [Display(AutoGenerateField = false)]
        public bool HasBestOverallLapTime =>  BestCarLaptime != null && BestOverallLaptime != null && BestCarLaptime == BestOverallLaptime;

        [Display(AutoGenerateField = false)]
        public bool IsBestOverallLapTime => LastLaptime  != null && BestOverallLaptime != null && LastLaptime == BestOverallLaptime;

        [Display(AutoGenerateField = false)]
        public bool IsBestCarLapTime => BestCarLaptime != null && LastLaptime != null && BestCarLaptime == LastLaptime;

        [Display(ShortName = "Lap time", Description = "Lap time")]
        public double? LastLaptimeSeconds => LastLaptime?.TotalSeconds;

        [Display(ShortName = "Racetime", Description = "Race time of the lap")]
        public double? RacetimeSeconds => Racetime / 1000;

        #endregion Laptime

        #region decoded data of laptime
        /// <summary>
        /// The decoded children are plain auto-properties. Replacing one raises no notification and
        /// does not pass on SyncContext or UseAsyncMode, which only reach children present when
        /// those are set.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public LoopTimeViewModel LoopTime
        {
            get;
            set;
        }

        [Display(AutoGenerateField = false)]
        public InterTimeViewModel InterTime
        {
            get;
            set;
        }

        [Display(AutoGenerateField = false)]
        public SpeedViewModel Speeds
        {
            get;
            set;
        }

        [Display(AutoGenerateField = false)]
        public SpeedAccLoopTimeViewModel SpeedAccLoopTimes
        {
            get;
            set;
        }

        [Display(AutoGenerateField = false)]
        public InterTimeViewModel XtraSectionTime
        {
            get;
            set;
        }

        #endregion decoded data of laptime

        [Display(ShortName = "Extrapolated", Description = "Extrapolated lap", AutoGenerateField = false)]
        public bool IsExtrapolatedLap
        {
            get => _isExtrapolatedLap;
            set
            {
                if (_isExtrapolatedLap != value)
                {
                    _isExtrapolatedLap = value;
                    OnPropertyChanged(nameof(IsExtrapolatedLap));
                }
            }
        }

        /// <summary>
        /// Starts with the value from the field initialiser rather than null.
        /// </summary>
        [Display(ShortName = "Data source", Description = "Lap data source", AutoGenerateField = false)]
        public string LapDataSource
        {
            get => _lapDataSource;
            set
            {
                if (_lapDataSource != value)
                {
                    _lapDataSource = value;
                    OnPropertyChanged(nameof(LapDataSource));
                }
            }
        }

        /// <summary>
        /// Also sets ForeColor through its setter, so the fore-colour notification fires before the
        /// Color one. A null or empty colour clears the fore colour, leaving the fallback string.
        /// An unparseable string throws inside ColorConverter after _color has already been stored,
        /// before either notification.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;
                    ForeColor = string.IsNullOrEmpty(value) ? null : CarColorHelper.GetForeColor((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(value)).ToString();
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        /// <summary>
        /// Returns the fixed fallback string whenever no fore colour is stored, so bindings never
        /// see null or empty. The setter compares against the stored field, not against that
        /// fallback.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string ForeColor
        {
            get => !string.IsNullOrEmpty(_foreColor) ? _foreColor : "#CACACA";
            set
            {
                if (_foreColor != value)
                {
                    _foreColor = value;
                    OnPropertyChanged(nameof(ForeColor));
                }
            }
        }

  
        /// <summary>
        /// Team flags come from the caller, and nothing here ties IsInMyTeam and IsEnemy to each
        /// other.
        /// </summary>
        [Display(ShortName = "Is In My Team", Description = "Specifies whether or not the car is in my team.")]
        public bool IsInMyTeam
        {
            get => _isInMyTeam;
            set
            {
                if (_isInMyTeam != value)
                {
                    _isInMyTeam = value;
                    OnPropertyChanged(nameof(IsInMyTeam));
                }
            }
        }

        [Display(ShortName = "Is Enemy", Description = "Specifies whether or not the car is an enemy.")]
        public bool IsEnemy
        {
            get => _isEnemy;
            set
            {
                if (_isEnemy != value)
                {
                    _isEnemy = value;
                    OnPropertyChanged(nameof(IsEnemy));
                }
            }
        }

        /// <summary>
        /// Class ranking follows the overall one: null when there is no class rank.
        /// </summary>
        [Display(ShortName = "Class Position", Description = "Position of the car in its class")]
        public int? ClassPosition
        {
            get => _classPosition;
            set
            {
                if (_classPosition == value)
                {
                    return;
                }

                _classPosition = value;
                OnPropertyChanged(nameof(ClassPosition));
            }
        }

        [Display(ShortName = "Class Diff", Description = "Gap with previous car in the class")]
        public TimeSpan? ClassDiff
        {
            get => _classDiff;
            set
            {
                if (_classDiff == value)
                {
                    return;
                }

                _classDiff = value;
                OnPropertyChanged(nameof(ClassDiff));
            }
        }

        [Display(ShortName = "Class Diff", Description = "Gap with following car in the class")]
        public TimeSpan? ClassDiffFollowingCar
        {
            get => _classDiffFollowingCar;
            set
            {
                if (_classDiffFollowingCar == value)
                {
                    return;
                }

                _classDiffFollowingCar = value;
                OnPropertyChanged(nameof(ClassDiffFollowingCar));
            }
        }

        [Display(ShortName = "Class Gap", Description = "Gap with leader in the class")]
        public TimeSpan? ClassGap
        {
            get => _classGap;
            set
            {
                if (_classGap == value)
                {
                    return;
                }

                _classGap = value;
                OnPropertyChanged(nameof(ClassGap));
            }
        }

        [Display(ShortName = "Comment", Description = "Lap comments")]
        public string Comment
        {
            get => _comment;
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged(nameof(Comment));
                }
            }
        }

        [Display(ShortName = "Diff", Description = "Gap with previous car")]
        public string FormatedDiff
        {
            get => _formatedDiff;
            set
            {
                if (_formatedDiff != value)
                {
                    _formatedDiff = value;
                    OnPropertyChanged(nameof(FormatedDiff));
                }
            }
        }

        [Display(ShortName = "Diff", Description = "Gap with following car")]
        public string FormatedDiffFollowingCar
        {
            get => _formatedDiffFollowingCar;
            set
            {
                if (_formatedDiffFollowingCar != value)
                {
                    _formatedDiffFollowingCar = value;
                    OnPropertyChanged(nameof(FormatedDiffFollowingCar));
                }
            }
        }

        [Display(ShortName = "Gap", Description = "Gap with leader")]
        public string FormatedGap
        {
            get => _formatedGap;
            set
            {
                if (_formatedGap != value)
                {
                    _formatedGap = value;
                    OnPropertyChanged(nameof(FormatedGap));
                }
            }
        }

        [Display(ShortName = "Class Diff", Description = "Gap with previous car in the class")]
        public string FormatedClassDiff
        {
            get => _formatedClassDiff;
            set
            {
                if (_formatedClassDiff != value)
                {
                    _formatedClassDiff = value;
                    OnPropertyChanged(nameof(FormatedClassDiff));
                }
            }
        }

        [Display(ShortName = "Class Diff", Description = "Gap with following car in the class")]
        public string FormatedClassDiffFollowingCar
        {
            get => _formatedClassDiffFollowingCar;
            set
            {
                if (_formatedClassDiffFollowingCar != value)
                {
                    _formatedClassDiffFollowingCar = value;
                    OnPropertyChanged(nameof(FormatedClassDiffFollowingCar));
                }
            }
        }

        [Display(ShortName = "Class Gap", Description = "Gap with leader in the class")]
        public string FormatedClassGap
        {
            get => _formatedClassGap;
            set
            {
                if (_formatedClassGap != value)
                {
                    _formatedClassGap = value;
                    OnPropertyChanged(nameof(FormatedClassGap));
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public SortedList<long, ICustomValue> CustomValues => _customValues;

        /// <summary>
        /// Plain auto-property, set by the lap constructor and raising no notification.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public long SessionId { get; set; }

        /// <summary>
        /// StintNumber is derived from the pit-stop count, so it is re-notified here.
        /// </summary>
        [Display(Description = "Pit stop count")]
        public int NbPitStop
        {
            get { return _nbPitStop; }
            set
            {
                if (_nbPitStop != value)
                {
                    _nbPitStop = value;
                    OnPropertyChanged(nameof(NbPitStop));
                    OnPropertyChanged(nameof(StintNumber));
                }
            }
        }

        /// <summary>
        /// Filled by SetInOutTime; the pit-time calculations depend on PitPosition, not on this
        /// status.
        /// </summary>
        [Display(ShortName = "Status", Description = "Car status : Running, In Pits.")]
        public CarStatus CarStatus
        {
            get { return _carStatus; }
            set
            {
                if (_carStatus != value)
                {
                    _carStatus = value;
                    OnPropertyChanged(nameof(CarStatus));
                }
            }
        }

        /// <summary>
        /// Pit-in race time in milliseconds. InTime and StintNumber read it, so both are
        /// re-notified.
        /// </summary>
        [Display(ShortName = "IN", Description = "IN race time (ms).")]
        public double? PitInRaceTime
        {
            get { return _pitInRaceTime; }
            set
            {
                if (_pitInRaceTime != value)
                {
                    _pitInRaceTime = value;
                    OnPropertyChanged(nameof(PitInRaceTime));
                    OnPropertyChanged(nameof(PitInRaceTimeSeconds));
                    OnPropertyChanged(nameof(InTime));
                    OnPropertyChanged(nameof(StintNumber));
                }
            }
        }

        /// <summary>
        /// Pit-out race time in milliseconds, read by OutTime and PitlaneTime.
        /// </summary>
        [Display(ShortName = "OUT", Description = "OUT race time (ms).")]
        public double? PitOutRaceTime
        {
            get { return _pitOutRaceTime; }
            set
            {
                if (_pitOutRaceTime != value)
                {
                    _pitOutRaceTime = value;
                    OnPropertyChanged(nameof(PitOutRaceTime));
                    OnPropertyChanged(nameof(PitOutRaceTimeSeconds));
                    OnPropertyChanged(nameof(OutTime));
                    OnPropertyChanged(nameof(PitlaneTime));
                }
            }
        }

        /// <summary>
        /// The setter stores milliseconds as given and the getter divides by 1000, so writing 2500
        /// reads back 2.5. The equality check compares the incoming value with the stored
        /// milliseconds, not with the seconds the getter returns. The three properties below follow
        /// the same pattern.
        /// </summary>
        [Display(ShortName = "LS IN", Description = "Time between last sector and the IN (s).")]
        public double? LastInterToInTime
        {
            get
            {
                if (!_lastInterToInTime.HasValue)
                {
                    return null;
                }

                return _lastInterToInTime / 1000;
            }
            set
            {
                if (_lastInterToInTime != value)
                {
                    _lastInterToInTime = value;
                    OnPropertyChanged(nameof(LastInterToInTime));
                }
            }
        }

        [Display(ShortName = "LL IN", Description = "Time between last loop and the IN (s).")]
        public double? LastLoopToInTime
        {
            get
            {
                if (!_lastLoopToInTime.HasValue)
                {
                    return null;
                }

                return _lastLoopToInTime / 1000;
            }
            set
            {
                if (_lastLoopToInTime != value)
                {
                    _lastLoopToInTime = value;
                    OnPropertyChanged(nameof(LastLoopToInTime));
                }
            }
        }

        [Display(ShortName = "OUT FS", Description = "Time between OUT and the first sector (s).")]
        public double? OutToFirstInterTime
        {
            get
            {
                if (!_outToFirstInterTime.HasValue)
                {
                    return null;
                }

                return _outToFirstInterTime / 1000;
            }
            set
            {
                if (_outToFirstInterTime != value)
                {
                    _outToFirstInterTime = value;
                    OnPropertyChanged(nameof(OutToFirstInterTime));
                }
            }
        }

        [Display(ShortName = "OUT FL", Description = "Time between OUT and the first loop (s).")]
        public double? OutToFirstLoopTime
        {
            get
            {
                if (!_outToFirstLoopTime.HasValue)
                {
                    return null;
                }

                return _outToFirstLoopTime / 1000;
            }
            set
            {
                if (_outToFirstLoopTime != value)
                {
                    _outToFirstLoopTime = value;
                    OnPropertyChanged(nameof(OutToFirstLoopTime));
                }
            }
        }

        [Display(ShortName = "Special", Description = "Special lap", AutoGenerateField = false)]
        public bool IsSpecialLap
        {
            get => _isSpecialLap;
            set
            {
                if (_isSpecialLap != value)
                {
                    _isSpecialLap = value;
                    OnPropertyChanged(nameof(IsSpecialLap));
                }
            }
        }

        [Display(ShortName = "Nb Special", Description = "Special lap count")]
        public int NbSpecialLap
        {
            get => _nbSpecialLap;
            set
            {
                if (_nbSpecialLap != value)
                {
                    _nbSpecialLap = value;
                    OnPropertyChanged(nameof(NbSpecialLap));
                }
            }
        }

        /// <summary>
        /// Pit time in milliseconds. OutTime uses it on FL_IN_PIT_OUT laps, and PitlaneTime uses it
        /// when both in and out times exist.
        /// </summary>
        [Display(ShortName = "PitTime", Description = "Pit time")]
        public double? PitTime
        {
            get => _pitTime;
            set
            {
                if (_pitTime != value)
                {
                    _pitTime = value;
                    OnPropertyChanged(nameof(PitTime));
                    OnPropertyChanged(nameof(PitTimeSeconds));
                    OnPropertyChanged(nameof(OutTime));
                    OnPropertyChanged(nameof(EstimatedLaptimeWithoutPitstop));
                    OnPropertyChanged(nameof(PitlaneTime));
                }
            }
        }

        /// <summary>
        /// StintLapNumber counts from this lap number, so it is refreshed here.
        /// </summary>
        [Display(Description = "Last pit stop lap number")]
        public int LastPitStopLapNumber
        {
            get { return _lastPitStopLapNumber; }
            set
            {
                if (_lastPitStopLapNumber != value)
                {
                    _lastPitStopLapNumber = value;
                    OnPropertyChanged(nameof(LastPitStopLapNumber));
                    OnPropertyChanged(nameof(StintLapNumber));
                }
            }
        }

        [Display(Description = "Lap number in the stint")]
        public int StintLapNumber
        {
            // Counts laps since the last pit stop, including the stop lap itself: lap 15 after a
            // stop on lap 10 gives 15 - 10 + 1 = 6. With no stop recorded, meaning 0 or negative,
            // the plain lap number is returned.
            get
            {
                if (_lastPitStopLapNumber <= 0)
                {
                    return _lapNumber;
                }

                return _lapNumber - _lastPitStopLapNumber + 1;
            }
        }

        [Display(ShortName = "IN", Description = "IN race time (s).")]
        public double? PitInRaceTimeSeconds => PitInRaceTime / 1000;

        [Display(ShortName = "OUT", Description = "OUT race time (s).")]
        public double? PitOutRaceTimeSeconds => PitOutRaceTime / 1000;

        [Display(ShortName = "PitTime", Description = "Pit time")]
        public double? PitTimeSeconds => PitTime / 1000;

        [Display(Description = "Stint number")]
        public int StintNumber => (_pitInRaceTime == null || _pitInRaceTime == 0) ? _nbPitStop + 1 : _nbPitStop;

        /// <summary>
        /// The power-mode flags are only stored. SetInOutTime fills them together with the
        /// durations and percentages.
        /// </summary>
        [Display(Description = "Attack mode activated")]
        public bool PowerModeAttackOn
        {
            get => _powerModeAttackOn;
            set
            {
                if (_powerModeAttackOn != value)
                {
                    _powerModeAttackOn = value;
                    OnPropertyChanged(nameof(PowerModeAttackOn));
                }
            }
        }

        [Display(Description = "Fan boost mode activated")]
        public bool PowerModeFanboostOn
        {
            get => _powerModeFanboostOn;
            set
            {
                if (_powerModeFanboostOn != value)
                {
                    _powerModeFanboostOn = value;
                    OnPropertyChanged(nameof(PowerModeFanboostOn));
                }
            }
        }

        [Display(Description = "Total duration of the Fan boost power mode on the lap.")]
        public double? PowerModeFanboostDurationOnLap
        {
            get => _powerModeFanboostDurationOnLap;
            set
            {
                if (_powerModeFanboostDurationOnLap != value)
                {
                    _powerModeFanboostDurationOnLap = value;
                    OnPropertyChanged(nameof(PowerModeFanboostDurationOnLap));
                    OnPropertyChanged(nameof(PowerModeFanboostDurationOnLapSeconds));
                }
            }
        }

        /// <summary>
        /// Percentages are stored as given; unlike the durations they have no seconds view.
        /// </summary>
        [Display(Description = "% of time during which the fanboost power mode was activated on the lap.")]
        public double? PowerModeFanboostPercentage
        {
            get => _powerModeFanboostPercentage;
            set
            {
                if (_powerModeFanboostPercentage != value)
                {
                    _powerModeFanboostPercentage = value;
                    OnPropertyChanged(nameof(PowerModeFanboostPercentage));
                }
            }
        }

        [Display(Description = "Total duration of the attack power mode on the lap.")]
        public double? PowerModeAttackDurationOnLap
        {
            get => _powerModeAttackDurationOnLap;
            set
            {
                if (_powerModeAttackDurationOnLap != value)
                {
                    _powerModeAttackDurationOnLap = value;
                    OnPropertyChanged(nameof(PowerModeAttackDurationOnLap));
                    OnPropertyChanged(nameof(PowerModeAttackDurationOnLapSeconds));
                }
            }
        }

        [Display(Description = "% of time during which the attack power mode was activated on the lap.")]
        public double? PowerModeAttackPercentage
        {
            get => _powerModeAttackPercentage;
            set
            {
                if (_powerModeAttackPercentage != value)
                {
                    _powerModeAttackPercentage = value;
                    OnPropertyChanged(nameof(PowerModeAttackPercentage));
                }
            }
        }

        [Display(Description = "Total duration of the Fan boost power mode on the lap.")]
        public double? PowerModeFanboostDurationOnLapSeconds => PowerModeFanboostDurationOnLap / 1000;

        [Display(Description = "Total duration of the attack power mode on the lap.")]
        public double? PowerModeAttackDurationOnLapSeconds => PowerModeAttackDurationOnLap / 1000;

        #region analysis

        /// <summary>
        /// Set from outside by comparison logic; unlike IsBestCarLapTime, nothing here derives it.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool IsImprovedCarLapTime
        {
            get => _isImprovedCarLapTime;
            set
            {
                if (_isImprovedCarLapTime != value)
                {
                    _isImprovedCarLapTime = value;
                    OnPropertyChanged(nameof(IsImprovedCarLapTime));
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public bool IsImprovedOverallLapTime
        {
            get => _isImprovedOverallLapTime;
            set
            {
                if (_isImprovedOverallLapTime != value)
                {
                    _isImprovedOverallLapTime = value;
                    OnPropertyChanged(nameof(IsImprovedOverallLapTime));
                }
            }
        }

        #endregion

        #endregion Properties

        /// <summary>
        /// Lets outside code raise a change notification for any property name. Null or empty names
        /// are ignored rather than forwarded to OnPropertyChanged.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (string.IsNullOrEmpty(propName))
            {
                return;
            }

            OnPropertyChanged(propName);
        }

        /// <summary>
        /// Entries are keyed by ParentColumnId, so each column holds at most one value. Null input
        /// returns None. A new column stores the given instance and returns Added. An existing
        /// non-null entry is updated in place by copying Id and Value, and returns Modified even
        /// when nothing differs.
        /// </summary>
        public CustomValuesChangeType AddCustomValue(ICustomValue value)
        {
            var result = CustomValuesChangeType.None;

            if (value == null)
            {
                return result;
            }

            // The list is created lazily, on the first non-null value.
            if (_customValues == null)
            {
                _customValues = new SortedList<long, ICustomValue>();
            }

            if (!_customValues.ContainsKey(value.ParentColumnId))
            {
                _customValues.Add(value.ParentColumnId, value);
                result = CustomValuesChangeType.Added;
            }
            else
            {
                var customValue = _customValues[value.ParentColumnId];
                // An existing key whose stored entry is null is neither replaced nor updated, and
                // the result stays None.
                if (customValue != null)
                {
                    customValue.Id = value.Id;
                    customValue.Value = value.Value;
                    result = CustomValuesChangeType.Modified;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes by ParentColumnId only, so any value object with the same column id removes the
        /// stored entry. A missing key, null input or no list yet are all no-ops.
        /// </summary>
        public void RemoveCustomValue(ICustomValue value)
        {
            if (value == null)
            {
                return;
            }

            if (_customValues == null)
            {
                return;
            }

            _customValues.Remove(value.ParentColumnId);
        }

        /// <summary>
        /// Empties the list but keeps the instance, so CustomValues stays non-null once it has been
        /// created.
        /// </summary>
        public void ClearCustomValues()
        {
            if (_customValues == null)
            {
                return;
            }

            _customValues.Clear();
        }

        /// <summary>
        /// Clears intermediate, speed and extra-section data unconditionally. Loop times and
        /// SpeedAccLoopTimes are left alone, and the latter has its own reset.
        /// </summary>
        public void ResetInterAndSpeed()
        {
            InterTime?.ResetInter();
            Speeds?.ResetSpeed();
            XtraSectionTime?.ResetInter();
        }

        /// <summary>
        /// Resets only children whose LapNumber is below this row's LapNumber, so data already tied
        /// to the current lap survives. For example, a row moved to lap 12 clears children still on
        /// lap 11.
        /// </summary>
        public void ResetInterAndSpeedByLapNumber()
        {
            if (InterTime != null && (InterTime.LapNumber < LapNumber))
            {
                InterTime.ResetInter();
            }

            if (Speeds != null && (Speeds.LapNumber < LapNumber))
            {
                Speeds.ResetSpeed();
            }

            if (XtraSectionTime != null && (XtraSectionTime.LapNumber < LapNumber))
            {
                XtraSectionTime.ResetInter();
            }
        }

        /// <summary>
        /// Null-conditional because the parameterless constructor never creates this child.
        /// </summary>
        public void ResetSpeedAccLoopTime()
        {
            SpeedAccLoopTimes?.ResetLoops();
        }
        /// <summary>
        /// Copies a pit record through the property setters, so each changed value raises its own
        /// notification and those of its dependants, and unchanged values raise none. A null record
        /// leaves the row untouched.
        /// </summary>
        public void SetInOutTime(InOutInfo inOutInfo)
        {
            if (inOutInfo == null)
            {
                return;
            }

            CarStatus = inOutInfo.CarStatus;
            NbPitStop = inOutInfo.NbPitStop;
            LastPitStopLapNumber = inOutInfo.LastPitStopLapNumber;
            PitTime = inOutInfo.PitTime;
            PitInRaceTime = inOutInfo.PitInRacetime;
            PitOutRaceTime = inOutInfo.PitOutRacetime;
            LastInterToInTime = inOutInfo.LastInterToInTime;
            LastLoopToInTime = inOutInfo.LastLoopToInTime;
            OutToFirstInterTime = inOutInfo.OutToFirstInterTime;
            OutToFirstLoopTime = inOutInfo.OutToFirstLoopTime;
            IsSpecialLap = inOutInfo.IsSpecialLap;
            NbSpecialLap = inOutInfo.NbSpecialLap;
            PowerModeAttackOn = inOutInfo.PowerModeAttackOn;
            PowerModeFanboostOn = inOutInfo.PowerModeFanboostOn;
            PowerModeAttackDurationOnLap = inOutInfo.PowerModeAttackDurationOnLap;
            PowerModeFanboostDurationOnLap = inOutInfo.PowerModeFanboostDurationOnLap;
            PowerModeAttackPercentage = inOutInfo.PowerModeAttackPercentageOnLap;
            PowerModeFanboostPercentage = inOutInfo.PowerModeFanboostPercentageOnLap;
        }

        /// <summary>
        /// Short text label for the row, such as "Car 7 : Lap 12".
        /// </summary>
        public override string ToString()
        {
            return $"Car {CarNumber} : Lap {LapNumber}";
        }

        #region members

        /// <summary>
        /// Backing fields. _racetime, _pitInRaceTime, _pitOutRaceTime, _pitTime and the power-mode
        /// durations hold milliseconds, which the derived properties convert to seconds.
        /// </summary>
        int _lapNumber;
        long _carId;
        string _carNumber;
        CarPitStopPosition _pitPosition;

        long _driverId;
        string _driverName;
        string _driverShortName;
        string _teamName;
        string _category;
        /// <summary>
        /// Null means the car has no rank.
        /// </summary>
        int? _position;
        TimeSpan? _lastLaptime;
        TimeSpan? _bestLaptime;
        TimeType _bestLaptimePowerMode;
        TimeSpan? _bestOverallLaptime;
        TimeSpan? _movingAverageLaptime;
        TimeSpan? _idealLaptime;

        TimeSpan? _diff;
        TimeSpan? _diffFollowingCar;
        TimeSpan? _gap;
        int _nbPitStop;
        SortedList<long, ICustomValue> _customValues;
        bool _isExtrapolatedLap;
        string _color;
        string _foreColor;
        private string _lapDataSource = "Real";

        CarStatus _carStatus;
        double? _pitInRaceTime;
        double? _pitOutRaceTime;
        /// <summary>
        /// These four hold milliseconds, and their properties return seconds.
        /// </summary>
        double? _lastInterToInTime;
        double? _lastLoopToInTime;
        double? _outToFirstInterTime;
        double? _outToFirstLoopTime;
        bool _isSpecialLap;
        int _nbSpecialLap;

        bool _powerModeAttackOn;
        bool _powerModeFanboostOn;
        double? _powerModeFanboostDurationOnLap;
        double? _powerModeFanboostPercentage;
        double? _powerModeAttackDurationOnLap;
        double? _powerModeAttackPercentage;
        double? _racetime;
        long? _passingTime;

        double? _pitTime;
        
        bool _isUsed;
        bool _isRetired;
        /// <summary>
        /// IsCheckeredFlag compares this with _racetime, and null keeps that flag false.
        /// </summary>
        double? _checkeredFlagRaceTime;
        bool _isImprovedCarLapTime;
        bool _isImprovedOverallLapTime;
        string _tyreManufacturer;
        int? _tyreLapCount;
        double? _trackCondition;
        double? _brightness;
        bool _isInMyTeam;
        bool _isEnemy;
        int _lastPitStopLapNumber;
        int? _classPosition;
        TimeSpan? _classDiff;
        TimeSpan? _classDiffFollowingCar;
        TimeSpan? _classGap;
        string _comment;

        string _formatedDiff;
        string _formatedDiffFollowingCar;
        string _formatedGap;
        string _formatedClassDiff;
        string _formatedClassDiffFollowingCar;
        string _formatedClassGap;
        #endregion members

        /// <summary>Kind of the lap (full, in progress, pit...).</summary>
        public LapType LapType { get; set; }
    }
    #endregion LaptimeViewModel
}
