/*
 * Builds one row of stint data for a car in a session from a car, its display colour, a driver, a
 * stint result and a track status, and keeps that row current. The constructor copies the inputs
 * straight into the backing fields, and `UpdateProperties` later pushes newer values through the
 * setters, so only real changes raise property notifications. Lap-time statistics arrive in
 * thousandths and are stored divided by 1000, and NaN inputs become null. `CarNameDisplay` and
 * `StintStartPassingtimeLocal` are computed on read and are notified from the setters they depend
 * on. `ForeColor` is derived from `Color` whenever a colour string is present.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.ObjectData;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace LorroRix.Client.ObjectData.ViewModel;

public class StintViewModel : ViewModelBase
{
    /// <summary>
    /// Backing fields are written directly by the constructor and through the setters everywhere
    /// else; null in the nullable ones means the input was missing or NaN.
    /// </summary>
    private long _carId;
    private string? _carNumber;
    /// <summary>
    /// Holds the average already divided by 1000, as do the median, min, max and deviation fields
    /// below.
    /// </summary>
    private Double? _stintAverage;
    private Double? _stintStdDeviation;
    private long? _driverId;
    private string? _driverName;
    private string? _driverShortName;
    private int? _driverStintNumber;
    private long _sessionId;
    private string? _teamName;
    private string? _category;
    private int _stintLapCount;
    private int _stintValidLapCount;
    private Double? _stintMedian;
    private Double? _stintLapMin;
    private Double? _stintLapMax;
    private Double? _stintStartRacetime;
    private long? _stintStartPassingtime;
    private Double? _stintDuration;
    private int _stintNumber;
    private string? _color;
    private string? _foreColor;
    private string? _tyreManufacturer;
    private Double? _trackCondition;
    private Double? _brightness;
    private bool _isInMyTeam;
    private bool _isEnemy;

    public StintViewModel() { }

    /// <summary>
    /// Every input may be null; each null input leaves its group of fields at their defaults, e.g.
    /// a null stint keeps the lap counts at 0 and all statistics null.
    /// </summary>
    public StintViewModel(Int64 sessionId, Car? car, String? carColor, Driver? driver, StintResult? stint,
        TrackStatus? trackStatus)
    {
        BeginUpdate();

        // Fields are assigned here rather than through the setters, so no per-property change
        // notifications come from the setters during construction.
        _sessionId = sessionId;

        if (car != null)
        {
            _carId = car.Id;
            _carNumber = car.CarNumber;
            _category = car.Category;
            _teamName = car.TeamName;
            _color = carColor;
            _tyreManufacturer = car.TyreManufacturer;
            _isInMyTeam = car.IsInMyTeam;
            _isEnemy = car.IsEnemyToFollow;
            // The foreground colour is computed only when a colour string is given; ColorConverter
            // throws for a string it cannot parse, so carColor must be a WPF colour string such as
            // "#FF2060A0".
            if (!string.IsNullOrEmpty(carColor))
            {
                _foreColor = CarColorHelper
                    .GetForeColor((Color)ColorConverter.ConvertFromString(carColor)!).ToString();
            }
        }

        if (driver != null)
        {
            _driverId = driver.Id;
            _driverName = driver.Name;
            _driverShortName = driver.ShortName;
        }

        if (stint != null)
        {
            _driverStintNumber = stint.DriverStintCount;
            // NaN is mapped to null, and valid values are divided by 1000, e.g. an average of
            // 95432 is stored as 95.432.
            _stintAverage = !Double.IsNaN(stint.AverageLaptime) ? stint.AverageLaptime / 1000.0 : null;
            // Duration and start racetime are copied unscaled, unlike the lap-time statistics.
            _stintDuration = !Double.IsNaN(stint.StintDuration) ? stint.StintDuration : null;
            _stintLapCount = stint.LapCount;
            _stintNumber = stint.StintNumber;
            _stintValidLapCount = stint.ValidLapCount;
            _stintLapMax = !Double.IsNaN(stint.MaxLaptime) ? stint.MaxLaptime / 1000.0 : null;
            _stintLapMin = !Double.IsNaN(stint.MinLaptime) ? stint.MinLaptime / 1000.0 : null;
            _stintMedian = !Double.IsNaN(stint.MedianLaptime) ? stint.MedianLaptime / 1000.0 : null;
            _stintStdDeviation = !Double.IsNaN(stint.DeviationLaptime) ? stint.DeviationLaptime / 1000.0 : null;
            _stintStartRacetime = !Double.IsNaN(stint.StintStartTime) ? stint.StintStartTime : null;
            _stintStartPassingtime = !Double.IsNaN(stint.StintStartPassingtime) ? stint.StintStartPassingtime : null;
        }

        if (trackStatus != null)
        {
            _trackCondition = trackStatus.TrackCondition;
            _brightness = trackStatus.Brightness;
        }

        EndUpdate();
    }

    #region Properties

    /// <summary>
    /// Static and shared by every instance; changing it raises no notification, so bound
    /// `CarNameDisplay` values refresh only when something raises that property name, for example
    /// through `NotifyPropertyChanged`.
    /// </summary>
    public static Boolean UseShortNameDisplayOption { get; set; }

    /// <summary>
    /// AutoGenerateField = false keeps this key out of automatically generated columns; the other
    /// hidden properties use the same setting.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public Int64 SessionId
    {
        get => _sessionId;
        set
        {
            if (_sessionId != value)
            {
                _sessionId = value;
                OnPropertyChanged(nameof(SessionId));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public Int64 CarId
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

    [Display(ShortName = "Car Number", Description = "Car number")]
    public String? CarNumber
    {
        get => _carNumber;
        set
        {
            if (_carNumber != value)
            {
                _carNumber = value;
                OnPropertyChanged(nameof(CarNumber));

                // notify dependent property as well
                if (!UseShortNameDisplayOption)
                {
                    OnPropertyChanged(nameof(CarNameDisplay));
                }
            }
        }
    }

    /// <summary>
    /// Shows the car number unless the short-name option is on and a short name exists, e.g. option
    /// on with short name "ABC" gives "ABC", option on with an empty short name gives the car
    /// number.
    /// </summary>
    public String? CarNameDisplay =>
        !UseShortNameDisplayOption || String.IsNullOrEmpty(_driverShortName) ? CarNumber : _driverShortName;

    [Display(AutoGenerateField = false)]
    public Int64? DriverId
    {
        get => _driverId;
        set
        {
            if (_driverId != value)
            {
                _driverId = value;
                OnPropertyChanged(nameof(DriverId));
            }
        }
    }

    [Display(ShortName = "Driver", Description = "Driver name")]
    public String? DriverName
    {
        get => _driverName;
        set
        {
            if (_driverName != value)
            {
                _driverName = value;
                OnPropertyChanged(nameof(DriverName));

                // notify dependent property as well
                if (UseShortNameDisplayOption)
                {
                    OnPropertyChanged(nameof(CarNameDisplay));
                }
            }
        }
    }

    [Display(ShortName = "ShortName", Description = "Driver short name")]
    public String? DriverShortName
    {
        get => _driverShortName;
        set
        {
            if (_driverShortName != value)
            {
                _driverShortName = value;
                OnPropertyChanged(nameof(DriverShortName));

                // With the option on, `CarNameDisplay` can show the short name, so it is refreshed
                // along with it.
                if (UseShortNameDisplayOption)
                {
                    OnPropertyChanged(nameof(CarNameDisplay));
                }
            }
        }
    }

    [Display(ShortName = "Drv Stint Num", Description = "Driver stint number")]
    public int? DriverStintNumber
    {
        get => _driverStintNumber;
        set
        {
            if (_driverStintNumber != value)
            {
                _driverStintNumber = value;
                OnPropertyChanged(nameof(DriverStintNumber));
            }
        }
    }

    [Display(ShortName = "Team", Description = "Team name")]
    public String? TeamName
    {
        get => _teamName;
        set
        {
            if (_teamName != value)
            {
                _teamName = value;
                OnPropertyChanged(nameof(TeamName));
            }
        }
    }

    [Display(ShortName = "Category", Description = "Category name")]
    public String? Category
    {
        get => _category;
        set
        {
            if (_category != value)
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }
    }

    [Display(ShortName = "Tyres", Description = "Tyres manufacturer")]
    public String? TyreManufacturer
    {
        get => _tyreManufacturer;
        set
        {
            if (_tyreManufacturer != value)
            {
                _tyreManufacturer = value;
                OnPropertyChanged(nameof(TyreManufacturer));
            }
        }
    }

    [Display(ShortName = "Stint Number", Description = "Stint number")]
    public Int32 StintNumber
    {
        get => _stintNumber;
        set
        {
            if (_stintNumber != value)
            {
                _stintNumber = value;
                OnPropertyChanged(nameof(StintNumber));
            }
        }
    }

    [Display(ShortName = "Lap count", Description = "Stint lap count")]
    public Int32 StintLapCount
    {
        get => _stintLapCount;
        set
        {
            if (_stintLapCount != value)
            {
                _stintLapCount = value;
                OnPropertyChanged(nameof(StintLapCount));
            }
        }
    }

    [Display(ShortName = "Valid lap count", Description = "Valid laps in the stint used for calculation")]
    public Int32 StintValidLapCount
    {
        get => _stintValidLapCount;
        set
        {
            if (_stintValidLapCount != value)
            {
                _stintValidLapCount = value;
                OnPropertyChanged(nameof(StintValidLapCount));
            }
        }
    }

    [Display(ShortName = "Average", Description = "Stint average laptime")]
    public Double? StintAverage
    {
        get => _stintAverage;
        set
        {
            if (_stintAverage != value)
            {
                _stintAverage = value;
                OnPropertyChanged(nameof(StintAverage));
            }
        }
    }

    [Display(ShortName = "Median", Description = "Stint median laptime")]
    public Double? StintMedian
    {
        get => _stintMedian;
        set
        {
            if (_stintMedian != value)
            {
                _stintMedian = value;
                OnPropertyChanged(nameof(StintMedian));
            }
        }
    }

    [Display(ShortName = "Min laptime", Description = "Min laptime")]
    public Double? StintLapMin
    {
        get => _stintLapMin;
        set
        {
            if (_stintLapMin != value)
            {
                _stintLapMin = value;
                OnPropertyChanged(nameof(StintLapMin));
            }
        }
    }

    [Display(ShortName = "Max laptime", Description = "Max laptime")]
    public Double? StintLapMax
    {
        get => _stintLapMax;
        set
        {
            if (_stintLapMax != value)
            {
                _stintLapMax = value;
                OnPropertyChanged(nameof(StintLapMax));
            }
        }
    }

    [Display(ShortName = "Deviation", Description = "Stint standard deviation in s")]
    public Double? StintStdDeviation
    {
        get => _stintStdDeviation;
        set
        {
            if (_stintStdDeviation != value)
            {
                _stintStdDeviation = value;
                OnPropertyChanged(nameof(StintStdDeviation));
            }
        }
    }

    [Display(ShortName = "Racetime", Description = "Stint start racetime")]
    public Double? StintStartRacetime
    {
        get => _stintStartRacetime;
        set
        {
            if (_stintStartRacetime != value)
            {
                _stintStartRacetime = value;
                OnPropertyChanged(nameof(StintStartRacetime));
            }
        }
    }

    [Display(ShortName = "PassingTime (UTC)", Description = "Stint start passing time as UTC")]
    public Int64? StintStartPassingtime
    {
        get => _stintStartPassingtime;
        set
        {
            if (_stintStartPassingtime != value)
            {
                _stintStartPassingtime = value;
                OnPropertyChanged(nameof(StintStartPassingtime));
                // The local-time property has no field of its own, so it is notified here whenever
                // the UTC value changes.
                OnPropertyChanged(nameof(StintStartPassingtimeLocal));
            }
        }
    }

    /// <summary>
    /// Read-only and computed on every read by passing the UTC value through
    /// `DateTimeHelper.UtcToLocal`; null when no start passing time is set.
    /// </summary>
    [Display(ShortName = "PassingTime (local)", Description = "Stint start passing time as local time")]
    public Int64? StintStartPassingtimeLocal => _stintStartPassingtime != null
        ? DateTimeHelper.UtcToLocal((Int64)_stintStartPassingtime)
        : null;

    [Display(ShortName = "Duration", Description = "Stint duration")]
    public Double? StintDuration
    {
        get => _stintDuration;
        set
        {
            if (_stintDuration != value)
            {
                _stintDuration = value;
                OnPropertyChanged(nameof(StintDuration));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public String? Color
    {
        get => _color;
        set
        {
            if (_color != value)
            {
                _color = value;
                // `ForeColor` is recalculated from the new colour before `Color` is announced, so
                // listeners reading both see a matching pair; an empty or null colour clears it.
                ForeColor = string.IsNullOrEmpty(value)
                    ? null
                    : CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)!).ToString();
                OnPropertyChanged(nameof(Color));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public String? ForeColor
    {
        // An empty or null stored value reads as "#CACACA", while the setter still compares
        // against the stored field, not against this fallback.
        get => !string.IsNullOrEmpty(_foreColor)
            ? _foreColor
            : "#CACACA";
        set
        {
            if (_foreColor != value)
            {
                _foreColor = value;
                OnPropertyChanged(nameof(ForeColor));
            }
        }
    }

    [Display(ShortName = "Track cond.", Description = "Average track condition")]
    public Double? TrackCondition
    {
        get => _trackCondition;
        set
        {
            if (_trackCondition != value)
            {
                _trackCondition = value;
                OnPropertyChanged(nameof(TrackCondition));
            }
        }
    }

    [Display(ShortName = "Brightness", Description = "Average brightness")]
    public Double? Brightness
    {
        get => _brightness;
        set
        {
            if (_brightness != value)
            {
                _brightness = value;
                OnPropertyChanged(nameof(Brightness));
            }
        }
    }

    [Display(ShortName = "Is In My Team", Description = "Specifies whether or not the car is in my team.")]
    public Boolean IsInMyTeam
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
    public Boolean IsEnemy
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

    #endregion

    #region Methods

    /// <summary>
    /// Raises a change for any property name given and ignores null or empty names.
    /// </summary>
    public void NotifyPropertyChanged(String? propName)
    {
        if (!String.IsNullOrEmpty(propName))
        {
            OnPropertyChanged(propName);
        }
    }

    public override String ToString() => $"Car {CarId}";

    /// <summary>
    /// Copies values only from a view model for the same car, session and stint number; a null
    /// argument also returns early because null never equals the long key fields.
    /// </summary>
    public void UpdateProperties(StintViewModel? vm)
    {
        if (vm?._carId != _carId || vm?._sessionId != _sessionId ||
            vm?._stintNumber != _stintNumber)
        {
            return;
        }

        // The key fields are not copied, and neither are `TrackCondition` and `Brightness`, so
        // those two keep the values from construction or from direct sets.
        CarNumber = vm.CarNumber;
        Category = vm.Category;
        // Going through the `Color` setter means `ForeColor` is recomputed from the new colour
        // rather than copied.
        Color = vm.Color;
        DriverId = vm.DriverId;
        DriverName = vm.DriverName;
        DriverShortName = vm.DriverShortName;
        DriverStintNumber = vm.DriverStintNumber;
        StintAverage = vm.StintAverage;
        StintDuration = vm.StintDuration;
        StintLapCount = vm.StintLapCount;
        StintLapMax = vm.StintLapMax;
        StintLapMin = vm.StintLapMin;
        StintMedian = vm.StintMedian;
        StintStartPassingtime = vm.StintStartPassingtime;
        StintStartRacetime = vm.StintStartRacetime;
        StintStdDeviation = vm.StintStdDeviation;
        StintValidLapCount = vm.StintValidLapCount;
        TeamName = vm.TeamName;
        TyreManufacturer = vm.TyreManufacturer;
        IsInMyTeam = vm.IsInMyTeam;
        IsEnemy = vm.IsEnemy;
    }
    #endregion
}
