/*
 * Shows one driver's driving time for a car in a session and flags it against the limits held in a
 * DriverParameters object. Times are kept in milliseconds and divided by 1000 before they are
 * compared with the limits, which the code treats as seconds. UpdateDrivingTimes fills the times
 * and averages from a DriverResult. UpdateProperties copies identity, colours, parameters and
 * times from another instance for the same car and session. The warning and error flags are
 * computed in their getters, and each time setter raises PropertyChanged for the flags that depend
 * on it.
 */
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.ObjectData;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media; //Color, ColorConverter

namespace LorroRix.Client.ObjectData.ViewModel;

public class DrivingTimeViewModel : ViewModelBase
{
    public DrivingTimeViewModel()
    {
    }

    public DrivingTimeViewModel(long sessionId, Car? car, string? carColor, Driver? driver, DriverParameters driverParameters, bool isExtrapolated)
    {
        // The fields are written directly rather than through the setters, between BeginUpdate and
        // EndUpdate.
        BeginUpdate();
        _sessionId = sessionId;
        _driverParameters = driverParameters;
        _isExtrapolated = isExtrapolated;

        if (car != null)
        {
            _carId = car.Id;
            _carNumber = car.CarNumber;
            _category = car.Category;
            _teamName = car.TeamName;
            // The driver's own colour wins over the car colour. Without a car, neither colour nor
            // fore colour is set, even if the driver has a colour. The fore colour comes from
            // CarColorHelper.GetForeColor on the parsed colour and is stored as its string form.
            _color = driver?.Color ?? carColor;
            if (!string.IsNullOrEmpty(_color))
                _foreColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(_color)!).ToString();
        }

        if (driver != null)
        {
            _driverId = driver.Id;
            _driverName = driver.Name;
            _driverShortName = driver.ShortName;
        }

        EndUpdate();
    }

    /// <summary>
    /// AutoGenerateField = false keeps the id and colour properties out of generated columns; the
    /// other Display attributes supply a short name and a description for the generated ones.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public long SessionId
    {
        get
        {
            return _sessionId;
        }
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
    public long CarId
    {
        get
        {
            return _carId;
        }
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
    public string? CarNumber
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
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public long DriverId
    {
        get
        {
            return _driverId;
        }
        set
        {
            if (value != _driverId)
            {
                _driverId = value;
                OnPropertyChanged(nameof(DriverId));
            }
        }
    }

    [Display(ShortName = "Driver", Description = "Driver name")]
    public string? DriverName
    {
        get
        {
            return _driverName;
        }
        set
        {
            if (_driverName != value)
            {
                _driverName = value;
                OnPropertyChanged(nameof(DriverName));
            }
        }
    }

    [Display(ShortName = "ShortName", Description = "Driver short name")]
    public string? DriverShortName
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
            }
        }
    }

    [Display(ShortName = "Team", Description = "Team name")]
    public string? TeamName
    {
        get
        {
            return _teamName;
        }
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
    public string? Category
    {
        get
        {
            return _category;
        }
        set
        {
            if (_category != value)
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public string? Color
    {
        get => _color;
        set
        {
            if (_color != value)
            {
                _color = value;
                // Changing Color recomputes ForeColor from it, or clears it when the colour is
                // null or empty, before Color itself is announced.
                ForeColor = string.IsNullOrEmpty(value) ? null : CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)!).ToString();
                OnPropertyChanged(nameof(Color));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public string ForeColor
    {
        get
        {
            // A null or empty stored fore colour falls back to #CACACA, so this getter never
            // returns null.
            if (!string.IsNullOrEmpty(_foreColor))
                return _foreColor;

            return "#CACACA";
        }
        set
        {
            if (_foreColor != value)
            {
                _foreColor = value;
                OnPropertyChanged(nameof(ForeColor));
            }
        }
    }

    [Display(ShortName = "Total race", Description = "Driving time in race")]
    public double? DrivingTimeInRace
    {
        get { return _drivingTimeInRace; }
        set
        {
            if (_drivingTimeInRace != value)
            {
                _drivingTimeInRace = value;
                // The flag properties have no setters of their own, so the time setter announces
                // every flag computed from this value.
                OnPropertyChanged(nameof(DrivingTimeInRace));
                OnPropertyChanged(nameof(WarningDrivingTimeInRace));
                OnPropertyChanged(nameof(ErrorDrivingTimeInRace));
                OnPropertyChanged(nameof(ErrorDrivingMinTimeInRace));
            }
        }
    }

    [Display(ShortName = "Total window", Description = "Driving time in window")]
    public double? DrivingTimeInWindow
    {
        get { return _drivingTimeInWindow; }
        set
        {
            if (_drivingTimeInWindow != value)
            {
                _drivingTimeInWindow = value;
                OnPropertyChanged(nameof(DrivingTimeInWindow));
                OnPropertyChanged(nameof(WarningDrivingTimeInWindow));
                OnPropertyChanged(nameof(ErrorDrivingTimeInWindow));
            }
        }
    }

    [Display(ShortName = "Final race", Description = "Driving time extrapolated in race")]
    public double? DrivingTimeExtrapolatedInRace
    {
        get { return _drivingTimeExtrapolatedInRace; }
        set
        {
            if (_drivingTimeExtrapolatedInRace != value)
            {
                _drivingTimeExtrapolatedInRace = value;
                OnPropertyChanged(nameof(DrivingTimeExtrapolatedInRace));
                OnPropertyChanged(nameof(WarningDrivingTimeInRaceExtrapolated));
                OnPropertyChanged(nameof(ErrorDrivingTimeInRaceExtrapolated));
                OnPropertyChanged(nameof(ErrorDrivingMinTimeInRaceExtrapolated));
            }
        }
    }

    [Display(ShortName = "Max time window", Description = "Max driving time extrapolated in window")]
    public double? DrivingTimeExtrapolatedInWindow
    {
        get { return _drivingTimeExtrapolatedInWindow; }
        set
        {
            if (_drivingTimeExtrapolatedInWindow != value)
            {
                _drivingTimeExtrapolatedInWindow = value;
                OnPropertyChanged(nameof(DrivingTimeExtrapolatedInWindow));
                OnPropertyChanged(nameof(WarningDrivingTimeInWindowExtrapolated));
                OnPropertyChanged(nameof(ErrorDrivingTimeInWindowExtrapolated));
            }
        }   
    }

    /// <summary>
    /// The four averages have private setters and are filled only by UpdateDrivingTimes.
    /// </summary>
    [Display(ShortName = "Avg laptime", Description = "Driver average laptime")]
    public double? AvgDriverLaptime
    {
        get { return _avgDriverLaptime; }
        private set
        {
            if (_avgDriverLaptime != value)
            {
                _avgDriverLaptime = value;
                OnPropertyChanged(nameof(AvgDriverLaptime));
            }
        }
    }

    [Display(ShortName = "Avg Tracktime IN", Description = "Driver average tracktime IN lap")]
    public double? AvgDriverTrackTimeIN
    {
        get { return _avgDriverTrackTimeIN; }
        private set
        {
            if (_avgDriverTrackTimeIN != value)
            {
                _avgDriverTrackTimeIN = value;
                OnPropertyChanged(nameof(AvgDriverTrackTimeIN));
            }
        }
    }

    [Display(ShortName = "Avg Tracktime OUT", Description = "Driver average tracktime OUT lap")]
    public double? AvgDriverTrackTimeOUT
    {
        get { return _avgDriverTrackTimeOUT; }
        private set
        {
            if (_avgDriverTrackTimeOUT != value)
            {
                _avgDriverTrackTimeOUT = value;
                OnPropertyChanged(nameof(AvgDriverTrackTimeOUT));
            }
        }
    }

    [Display(ShortName = "Avg Best 20%", Description = "Driver average 20 % best laptime")]
    public double? AvgDriver20PercentBestLaptime
    {
        get { return _avgDriver20PercentBestLaptime; }
        private set
        {
            if (_avgDriver20PercentBestLaptime != value)
            {
                _avgDriver20PercentBestLaptime = value;
                OnPropertyChanged(nameof(AvgDriver20PercentBestLaptime));
            }
        }
    }

    public bool WarningDrivingTimeInRace
    {
        get
        {
            if (_drivingTimeInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInRace.HasValue)
                {
                    // The warning is set when the race time in seconds lies within one hour of the
                    // race maximum, on either side. For example, with a 14400 s maximum,
                    // 12,000,000 ms gives 12000 s, a gap of 2400 s, so the warning is set;
                    // 19,000,000 ms gives a gap of 4600 s, so it is not. A missing time, parameter
                    // object or maximum gives false.
                    return Math.Abs(_driverParameters.DrivingTimeMaxTimeInRace.Value - _drivingTimeInRace.Value / 1000) <= 3600;
                }
            }

            return false;
        }
    }

    public bool WarningDrivingTimeInWindow
    {
        get
        {
            if (_drivingTimeInWindow.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInWindow.HasValue)
                {
                    // Uses the same one-hour band as the race warning, measured against the window
                    // maximum.
                    return Math.Abs(_driverParameters.DrivingTimeMaxTimeInWindow.Value - _drivingTimeInWindow.Value / 1000) <= 3600;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingTimeInRace
    {
        get
        {
            if (_drivingTimeInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInRace.HasValue)
                {
                    // The error is set at or above the maximum; with a 14400 s limit, exactly
                    // 14,400,000 ms already counts. Close to the limit, the warning and the error
                    // are both true.
                    return _drivingTimeInRace.Value / 1000 >= _driverParameters.DrivingTimeMaxTimeInRace.Value;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingTimeInWindow
    {
        get
        {
            if (_drivingTimeInWindow.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInWindow.HasValue)
                {
                    // Window counterpart of the race error, checked against
                    // DrivingTimeMaxTimeInWindow.
                    return _drivingTimeInWindow.Value / 1000 >= _driverParameters.DrivingTimeMaxTimeInWindow.Value;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingMinTimeInRace
    {
        get
        {
            if (_drivingTimeInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMinTimeInRace.HasValue)
                {
                    // Flags a race time still under the minimum; for example, a 3600 s minimum
                    // with 2,000,000 ms (2000 s) sets it. The window has no minimum check.
                    return _drivingTimeInRace.Value / 1000 < _driverParameters.DrivingTimeMinTimeInRace.Value;
                }
            }

            return false;
        }
    }

    public bool WarningDrivingTimeInRaceExtrapolated
    {
        get
        {
            if (_drivingTimeExtrapolatedInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInRace.HasValue)
                {
                    // The extrapolated flags apply the same bands and limits as the live flags, to
                    // the extrapolated race and window times.
                    return Math.Abs(_driverParameters.DrivingTimeMaxTimeInRace.Value - _drivingTimeExtrapolatedInRace.Value / 1000) <= 3600;
                }
            }

            return false;
        }
    }

    public bool WarningDrivingTimeInWindowExtrapolated
    {
        get
        {
            if (_drivingTimeExtrapolatedInWindow.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInWindow.HasValue)
                {
                    return Math.Abs(_driverParameters.DrivingTimeMaxTimeInWindow.Value - _drivingTimeExtrapolatedInWindow.Value / 1000) <= 3600;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingTimeInRaceExtrapolated
    {
        get
        {
            if (_drivingTimeExtrapolatedInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInRace.HasValue)
                {
                    return _drivingTimeExtrapolatedInRace.Value / 1000 >= _driverParameters.DrivingTimeMaxTimeInRace.Value;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingTimeInWindowExtrapolated
    {
        get
        {
            if (_drivingTimeExtrapolatedInWindow.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMaxTimeInWindow.HasValue)
                {
                    return _drivingTimeExtrapolatedInWindow.Value / 1000 >= _driverParameters.DrivingTimeMaxTimeInWindow.Value;
                }
            }

            return false;
        }
    }

    public bool ErrorDrivingMinTimeInRaceExtrapolated
    {
        get
        {
            if (_drivingTimeExtrapolatedInRace.HasValue && _driverParameters != null)
            {
                if (_driverParameters.DrivingTimeMinTimeInRace.HasValue)
                {
                    return _drivingTimeExtrapolatedInRace.Value / 1000 < _driverParameters.DrivingTimeMinTimeInRace.Value;
                }
            }

            return false;
        }
    }

    public bool HasDrivingTimeValue
    {
        // This is true only with parameters and both live times present; UpdateProperties copies
        // the live times from another instance only when this holds for that instance.
        get { return _driverParameters != null && _drivingTimeInRace.HasValue && _drivingTimeInWindow.HasValue; }
    }

    public bool HasDrivingTimeExtrapolatedValue
    {
        // The same rule applies to the extrapolated pair, and it gates their copy in
        // UpdateProperties.
        get { return _driverParameters != null && _drivingTimeExtrapolatedInRace.HasValue && _drivingTimeExtrapolatedInWindow.HasValue; }
    }

    public void NotifyPropertyChanged(string propName)
    {
        // Null or empty names are ignored rather than raised.
        if (!string.IsNullOrEmpty(propName))
        {
            OnPropertyChanged(propName);
        }
    }
    public override string ToString()
    {
        // Gives, for example, Car 42 for CarId 42.
        return string.Format("Car {0}", CarId);
    }

    public void UpdateProperties(DrivingTimeViewModel vm)
    {
        if (vm is null)
            return;
        
        // Data for another car or session is ignored entirely, including its parameters.
        if (vm._carId != _carId || vm._sessionId != _sessionId) // only update info of same car/session
            return;

        // Compares the parameter objects before they are overwritten below. One null and one set
        // counts as changed, two nulls as unchanged, and two objects go through
        // DriverParameters.Equals.
        bool driverParametersChanged = (vm._driverParameters == null && _driverParameters != null)
        || (vm._driverParameters != null && _driverParameters == null)
                || (vm._driverParameters != null && !vm._driverParameters.Equals(_driverParameters));

        // Copied through the setters, so only values that really differ raise notifications.
        CarNumber = vm.CarNumber;
        Category = vm.Category;
        TeamName = vm.TeamName;
        DriverId = vm.DriverId;
        DriverName = vm.DriverName;
        DriverShortName = vm.DriverShortName;
        Color = vm.Color;
        // Copied after Color, whose setter has already recomputed it. This takes the other
        // instance's ForeColor getter result, so a missing fore colour there arrives here as
        // #CACACA.
        ForeColor = vm.ForeColor;

        // Parameters and the extrapolation switch are taken as they are, without notification; the
        // flag notifications below cover their effect.
        _driverParameters = vm._driverParameters;
        _isExtrapolated = vm._isExtrapolated;

        // Times are copied only when the other instance has parameters and both values of a pair,
        // so partial times there never wipe the times held here. The averages are not copied by
        // this method.
        if(vm.HasDrivingTimeValue)
        {
            DrivingTimeInRace = vm.DrivingTimeInRace;
            DrivingTimeInWindow = vm.DrivingTimeInWindow;
        }

        if (vm.HasDrivingTimeExtrapolatedValue)
        {
            DrivingTimeExtrapolatedInRace = vm.DrivingTimeExtrapolatedInRace;
            DrivingTimeExtrapolatedInWindow = vm.DrivingTimeExtrapolatedInWindow;
        }
            
        // The flags read the parameters, so they can change even when no time changed and no time
        // setter announced them.
        if (driverParametersChanged)
        {
            // set update property for all the Indicator property
            OnPropertyChanged(nameof(WarningDrivingTimeInRace));
            OnPropertyChanged(nameof(ErrorDrivingTimeInRace));
            OnPropertyChanged(nameof(ErrorDrivingMinTimeInRace));
            OnPropertyChanged(nameof(WarningDrivingTimeInWindow));
            OnPropertyChanged(nameof(ErrorDrivingTimeInWindow));

            OnPropertyChanged(nameof(WarningDrivingTimeInRaceExtrapolated));
            OnPropertyChanged(nameof(ErrorDrivingTimeInRaceExtrapolated));
            OnPropertyChanged(nameof(ErrorDrivingMinTimeInRaceExtrapolated));
            OnPropertyChanged(nameof(WarningDrivingTimeInWindowExtrapolated));
            OnPropertyChanged(nameof(ErrorDrivingTimeInWindowExtrapolated));
        }
    }

    public void UpdateDrivingTimes(DriverResult? driverResult, double racetime)
    {
        // A null result, or a result for another driver, leaves every value unchanged.
        if (driverResult is null || driverResult.DriverId != DriverId)
            return;

        // A non-positive average counts as unavailable and becomes null, so the column shows
        // nothing instead of 0.
        AvgDriver20PercentBestLaptime = driverResult.AvgDriver20PercentBestLaptime > 0 ? driverResult.AvgDriver20PercentBestLaptime : null;
        AvgDriverLaptime = driverResult.AvgDriverLaptime > 0 ? driverResult.AvgDriverLaptime : null;
        AvgDriverTrackTimeIN = driverResult.AvgDriverTrackTimeIN > 0 ? driverResult.AvgDriverTrackTimeIN : null;
        AvgDriverTrackTimeOUT = driverResult.AvgDriverTrackTimeOUT > 0 ? driverResult.AvgDriverTrackTimeOUT : null;

        // NaN totals become null.
        DrivingTimeInRace = double.IsNaN(driverResult.TotalDrivingTimeInRace) ? null : driverResult.TotalDrivingTimeInRace;
        DrivingTimeExtrapolatedInRace = double.IsNaN(driverResult.TotalDrivingTimeExtrapolated) ? null : driverResult.TotalDrivingTimeExtrapolated;
        // A null extrapolated time does not equal 0, so only an exact 0 reaches this branch. When
        // _isExtrapolated is set, that 0 is replaced by the live race time (for example, 5,400,000
        // ms); otherwise it becomes null.
        if(DrivingTimeExtrapolatedInRace == 0) // only show extrapolated time if no extrapolated time was set
        {
            DrivingTimeExtrapolatedInRace = _isExtrapolated ? DrivingTimeInRace : null;
        }


        // Window values need a positive race time and a window size in the parameters.
        // GetDrivingTimeInWindow returns the live and extrapolated window times as a pair; NaN
        // maps to null, and a 0 extrapolated value is handled as for the race.
        if (racetime > 0 && _driverParameters?.DrivingTimeWindowSize != null)
        {
            (double listTimespanInWindow, double timeExtrapolatedInWindow) values = driverResult.GetDrivingTimeInWindow(_driverParameters.DrivingTimeWindowSize.Value, racetime);
            DrivingTimeInWindow = double.IsNaN(values.listTimespanInWindow) ? null : values.listTimespanInWindow;
            DrivingTimeExtrapolatedInWindow = double.IsNaN(values.timeExtrapolatedInWindow) ? null : values.timeExtrapolatedInWindow;
            if(DrivingTimeExtrapolatedInWindow == 0) // only show extrapolated time if no extrapolated time was set
            {
                DrivingTimeExtrapolatedInWindow = _isExtrapolated ? DrivingTimeInWindow : null;
            }
        }
        else
        {
            // Without a race time or window size, both window values are cleared, which also
            // clears the window flags.
            DrivingTimeInWindow = null;
            DrivingTimeExtrapolatedInWindow = null;
        }
    }
    #region Private

    private long _carId;
    private string? _carNumber;
    private long _sessionId;
    private long _driverId;
    private string? _driverName;
    private string? _driverShortName;
    private string? _teamName;
    private string? _category;
    private string? _color;
    private string? _foreColor;

    /// <summary>
    /// With null parameters, every flag and both Has properties read false.
    /// </summary>
    private DriverParameters? _driverParameters;
    private double? _drivingTimeInRace;
    private double? _drivingTimeInWindow;
    private double? _drivingTimeExtrapolatedInRace;
    private double? _drivingTimeExtrapolatedInWindow;
    /// <summary>
    /// When set, UpdateDrivingTimes replaces a zero extrapolated time with the live time.
    /// </summary>
    private bool _isExtrapolated;

    private double? _avgDriverLaptime;
    private double? _avgDriverTrackTimeIN;
    private double? _avgDriverTrackTimeOUT;
    private double? _avgDriver20PercentBestLaptime;

    #endregion Private
}
