/*
 * Holds one car's race summary for display: identity values (id, number, background color and a
 * derived foreground color), aggregate figures such as rank, lap and stint counts, average lap
 * time, pit stop and track times, and a visibility flag beside most figures. Every setter compares
 * against the stored value and raises a change notification through the view-model base only when
 * the value differs, so writing an equal value is silent. ResetSummaryData zeroes the figures and
 * CopySummaryDataFrom pulls them from another instance. Both go through the setters, so bound
 * views are notified, and neither touches the identity values or the visibility flags.
 */
using System.Windows.Media;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler;

/// <summary>
/// Each setter calls the base OnPropertyChanged with nameof of its own property, so renaming a
/// property keeps the notification name in step with it.
/// </summary>
public sealed class CarSummary : ViewModelBase
{
    private long _carId;
    private string? _carNumber;
    /// <summary>
    /// _color keeps the raw string given to CarColor; _foregroundColor is derived from it, but only
    /// when a non-empty color arrives.
    /// </summary>
    private string? _color;
    private string? _foregroundColor;
    private int _rank;
    /// <summary>
    /// Each Is...Visible flag belongs to the figure declared just before it. This class only stores
    /// these flags and notifies when they change, and neither ResetSummaryData nor
    /// CopySummaryDataFrom alters any of them.
    /// </summary>
    private bool _isRankVisible;
    private double _totalStintCount;
    private bool _isTotalStintCountVisible;
    private string? _tyreSummary;
    private bool _isTyreSummaryVisible;
    /// <summary>
    /// Unlike the other flags, this one has no matching value field in this class.
    /// </summary>
    private bool _isTyreDegrationSummaryVisible;
    private double _avgLaptime;
    private bool _isAvgLaptimeVisible;
    private int _totalLapCount;
    private bool _isTotalLapCountVisible;
    private double _totalStopTime;
    /// <summary>
    /// The pit stop count and the minimum pit stop time have no visibility flag of their own.
    /// </summary>
    private int _nbPitStop;
    private double _minPitStopTime;
    private bool _isTotalStopTimeVisible;
    private double _avgTrackTimeIN;
    private bool _isTrackTimeInAvgVisible;
    private double _avgTrackTimeOUT;
    private bool _isTrackTimeOutAvgVisible;
    private double _totalRacetime;
    private bool _isTotalRacetimeVisible;
    private double _totalDrivingTime;
    private bool _isTotalDrivingTimeVisible;
    private int _pitWindowLapCount;
    private bool _isPitWindowLapCountVisible;
    private double _pitWindowTime;
    private bool _ispitWindowTimeVisible;
    private bool _isLapLaptimeVisible;
    private bool _isLapRelativeLaptCountVisible;
    private bool _isLapAbsoluteLaptCountVisible;

    #region Public Properties

    public long CarId
    {
        get => _carId;
        set
        {
            // This guard is the pattern nearly every property here follows: assigning the current
            // value raises no PropertyChanged, so copying unchanged data produces no
            // notifications.
            if (_carId != value)
            {
                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }
    }

    public string? CarNumber
    {
        get => _carNumber;
        set
        {
            if (_carNumber != value)
            {
                _carNumber = value;
                OnPropertyChanged(nameof(CarNumber));
            }
        }
    }

    public string? CarColor
    {
        get => _color;
        set
        {
            if (_color != value)
            {
                _color = value;

                // A null or empty color leaves ForegroundColor as it was instead of clearing it,
                // so the last derived text color stays.
                if (!string.IsNullOrEmpty(value))
                {
                    // ColorConverter.ConvertFromString parses a color name or hex string into an
                    // object that is cast to Color. CarColorHelper.GetForeColor then picks a text
                    // color for that background, and that color's ToString form is stored. A
                    // string the converter cannot parse makes it throw, and in that case the
                    // CarColor notification below is not raised.
                    ForegroundColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();
                }

                // ForegroundColor is updated before CarColor is announced, so a listener reacting
                // to CarColor already sees the matching foreground.
                OnPropertyChanged(nameof(CarColor));
            }
        }
    }

    public string? ForegroundColor
    {
        get => _foregroundColor;
        set
        {
            // This property can be set directly, but the next non-empty CarColor assignment
            // replaces it with the derived value.
            if (_foregroundColor != value)
            {
                _foregroundColor = value;

                OnPropertyChanged(nameof(ForegroundColor));
            }
        }
    }

    /// <summary>
    /// CopySummaryDataFrom treats a rank of 0 as 'no rank known', so an incoming zero does not
    /// erase a known position.
    /// </summary>
    public int Rank
    {
        get => _rank;
        set
        {
            if (_rank != value)
            {
                _rank = value;
                OnPropertyChanged(nameof(Rank));
            }
        }
    }

    public bool IsRankVisible
    {
        get => _isRankVisible;
        set
        {
            if (_isRankVisible != value)
            {
                _isRankVisible = value;
                OnPropertyChanged(nameof(IsRankVisible));
            }
        }
    }

    public double TotalStintCount
    {
        get => _totalStintCount;
        set
        {
            if (_totalStintCount != value)
            {
                _totalStintCount = value;
                OnPropertyChanged(nameof(TotalStintCount));
            }
        }
    }

    public bool IsTotalStintCountVisible
    {
        get => _isTotalStintCountVisible;
        set
        {
            if (_isTotalStintCountVisible != value)
            {
                _isTotalStintCountVisible = value;
                OnPropertyChanged(nameof(IsTotalStintCountVisible));
            }
        }
    }

    public string? TyreSummary
    {
        get => _tyreSummary;
        set
        {
            if (_tyreSummary != value)
            {
                _tyreSummary = value;
                OnPropertyChanged(nameof(TyreSummary));
            }
        }
    }

    public bool IsTyreSummaryVisible
    {
        get => _isTyreSummaryVisible;
        set
        {
            if (_isTyreSummaryVisible != value)
            {
                _isTyreSummaryVisible = value;
                OnPropertyChanged(nameof(IsTyreSummaryVisible));
            }
        }
    }

    public bool IsTyreDegrationSummaryVisible
    {
        get => _isTyreDegrationSummaryVisible;
        set
        {
            if (_isTyreDegrationSummaryVisible != value)
            {
                _isTyreDegrationSummaryVisible = value;
                OnPropertyChanged(nameof(IsTyreDegrationSummaryVisible));
            }
        }
    }

    public double AvgLaptime
    {
        get => _avgLaptime;
        set
        {
            // The comparison is exact floating-point equality; NaN never equals itself, so
            // assigning NaN raises the notification every time.
            if (_avgLaptime != value)
            {
                _avgLaptime = value;
                OnPropertyChanged(nameof(AvgLaptime));
            }
        }
    }

    public bool IsAvgLaptimeVisible
    {
        get => _isAvgLaptimeVisible;
        set
        {
            if (_isAvgLaptimeVisible != value)
            {
                _isAvgLaptimeVisible = value;
                OnPropertyChanged(nameof(IsAvgLaptimeVisible));
            }
        }
    }

    public int TotalLapCount
    {
        get => _totalLapCount;
        set
        {
            if (_totalLapCount != value)
            {
                _totalLapCount = value;
                OnPropertyChanged(nameof(TotalLapCount));
            }
        }
    }

    public bool IsTotalLapCountVisible
    {
        get => _isTotalLapCountVisible;
        set
        {
            if (_isTotalLapCountVisible != value)
            {
                _isTotalLapCountVisible = value;
                OnPropertyChanged(nameof(IsTotalLapCountVisible));
            }
        }
    }

    public int NbPitStop
    {
        get => _nbPitStop;
        set
        {
            if (_nbPitStop != value)
            {
                _nbPitStop = value;
                OnPropertyChanged(nameof(NbPitStop));
            }
        }
    }

    public double MinPitStopTime
    {
        get => _minPitStopTime;
        set
        {
            if (_minPitStopTime != value)
            {
                _minPitStopTime = value;
                OnPropertyChanged(nameof(MinPitStopTime));
            }
        }
    }

    public double TotalStopTime
    {
        get => _totalStopTime;
        set
        {
            if (_totalStopTime != value)
            {
                _totalStopTime = value;
                OnPropertyChanged(nameof(TotalStopTime));
            }
        }
    }

    public bool IsTotalStopTimeVisible
    {
        get => _isTotalStopTimeVisible;
        set
        {
            if (_isTotalStopTimeVisible != value)
            {
                _isTotalStopTimeVisible = value;
                OnPropertyChanged(nameof(IsTotalStopTimeVisible));
            }
        }
    }

    public double AvgTrackTimeIN
    {
        get => _avgTrackTimeIN;
        set
        {
            if (_avgTrackTimeIN != value)
            {
                _avgTrackTimeIN = value;
                OnPropertyChanged(nameof(AvgTrackTimeIN));
            }
        }
    }

    public bool IsTrackTimeInAvgVisible
    {
        get => _isTrackTimeInAvgVisible;
        set
        {
            if (_isTrackTimeInAvgVisible != value)
            {
                _isTrackTimeInAvgVisible = value;
                OnPropertyChanged(nameof(IsTrackTimeInAvgVisible));
            }
        }
    }

    public double AvgTrackTimeOUT
    {
        get => _avgTrackTimeOUT;
        set
        {
            if (_avgTrackTimeOUT != value)
            {
                _avgTrackTimeOUT = value;
                OnPropertyChanged(nameof(AvgTrackTimeOUT));
            }
        }
    }

    public bool IsTrackTimeOutAvgVisible
    {
        get => _isTrackTimeOutAvgVisible;
        set
        {
            if (_isTrackTimeOutAvgVisible != value)
            {
                _isTrackTimeOutAvgVisible = value;
                OnPropertyChanged(nameof(IsTrackTimeOutAvgVisible));
            }
        }
    }

    public double TotalRacetime
    {
        get => _totalRacetime;
        set
        {
            if (_totalRacetime != value)
            {
                _totalRacetime = value;
                OnPropertyChanged(nameof(TotalRacetime));
            }
        }
    }

    public bool IsTotalRacetimeVisible
    {
        get => _isTotalRacetimeVisible;
        set
        {
            if (_isTotalRacetimeVisible != value)
            {
                _isTotalRacetimeVisible = value;
                OnPropertyChanged(nameof(IsTotalRacetimeVisible));
            }
        }
    }

    public double TotalDrivingTime
    {
        get => _totalDrivingTime;
        set
        {
            if (_totalDrivingTime != value)
            {
                _totalDrivingTime = value;
                OnPropertyChanged(nameof(TotalDrivingTime));
            }
        }
    }

    public bool IsTotalDrivingTimeVisible
    {
        get => _isTotalDrivingTimeVisible;
        set
        {
            if (_isTotalDrivingTimeVisible != value)
            {
                _isTotalDrivingTimeVisible = value;
                OnPropertyChanged(nameof(IsTotalDrivingTimeVisible));
            }
        }
    }

    public int PitWindowLapCount
    {
        get => _pitWindowLapCount;
        set
        {
            if (_pitWindowLapCount != value)
            {
                _pitWindowLapCount = value;
                OnPropertyChanged(nameof(PitWindowLapCount));
            }
        }
    }

    public bool IsPitWindowLapCountVisible
    {
        get => _isPitWindowLapCountVisible;
        set
        {
            if (_isPitWindowLapCountVisible != value)
            {
                _isPitWindowLapCountVisible = value;
                OnPropertyChanged(nameof(IsPitWindowLapCountVisible));
            }
        }
    }

    public double PitWindowTime
    {
        get => _pitWindowTime;
        set
        {
            if (_pitWindowTime != value)
            {
                _pitWindowTime = value;
                OnPropertyChanged(nameof(PitWindowTime));
            }
        }
    }

    public bool IsPitWindowTimeVisible
    {
        get => _ispitWindowTimeVisible;
        set
        {
            if (_ispitWindowTimeVisible != value)
            {
                _ispitWindowTimeVisible = value;
                OnPropertyChanged(nameof(IsPitWindowTimeVisible));
            }
        }
    }

    public bool IsLapLaptimeVisible
    {
        get => _isLapLaptimeVisible;
        set
        {
            if (_isLapLaptimeVisible != value)
            {
                _isLapLaptimeVisible = value;
                OnPropertyChanged(nameof(IsLapLaptimeVisible));
            }
        }
    }

    public bool IsLapRelativeLaptCountVisible
    {
        get => _isLapRelativeLaptCountVisible;
        set
        {
            if (_isLapRelativeLaptCountVisible != value)
            {
                _isLapRelativeLaptCountVisible = value;
                OnPropertyChanged(nameof(IsLapRelativeLaptCountVisible));
            }
        }
    }

    public bool IsLapAbsoluteLaptCountVisible
    {
        get => _isLapAbsoluteLaptCountVisible;
        set
        {
            if (_isLapAbsoluteLaptCountVisible != value)
            {
                _isLapAbsoluteLaptCountVisible = value;
                OnPropertyChanged(nameof(IsLapAbsoluteLaptCountVisible));
            }
        }
    }

    #endregion

    /// <summary>
    /// Resets all summary fields to their default values.
    /// Identity properties (CarId, CarNumber, CarColor, ForegroundColor) are
    /// preserved.
    /// </summary>
    public void ResetSummaryData()
    {
        // Each assignment goes through its setter, so only figures that were non-zero raise a
        // notification.
        AvgLaptime = 0;
        TotalStintCount = 0;
        Rank = 0;
        TotalLapCount = 0;
        TotalRacetime = 0;
        TotalStopTime = 0;
        NbPitStop = 0;
        MinPitStopTime = 0;
        // TyreSummary becomes an empty string rather than null, which matches what
        // CopySummaryDataFrom stores for a missing summary.
        TyreSummary = string.Empty;
        TotalDrivingTime = 0;
        PitWindowLapCount = 0;
        PitWindowTime = 0;
        AvgTrackTimeIN = 0;
        AvgTrackTimeOUT = 0;
    }

    /// <summary>
    /// Copies summary numbers from another CarSummary instance without
    /// touching the identity properties (CarId, CarNumber, CarColor,
    /// ForegroundColor). A zero rank does not overwrite a known rank.
    /// </summary>
    public void CopySummaryDataFrom(CarSummary? carSummary)
    {
        // A null source leaves every figure unchanged instead of resetting it; ResetSummaryData is
        // the call that zeroes them.
        if (carSummary is null)
        {
            return;
        }

        AvgLaptime = carSummary.AvgLaptime;
        TotalStintCount = carSummary.TotalStintCount;
        // Keeps the current rank when the source has none. Current 3 with source 0 gives 3;
        // current 0 with source 0 gives 0; current 3 with source 5 gives 5. Every other figure is
        // overwritten even when the source value is zero.
        Rank = carSummary.Rank == 0 && Rank != 0 ? Rank : carSummary.Rank;
        TotalLapCount = carSummary.TotalLapCount;
        TotalRacetime = carSummary.TotalRacetime;
        TotalStopTime = carSummary.TotalStopTime;
        // A null summary in the source becomes an empty string, so a copy never stores null here.
        TyreSummary = carSummary.TyreSummary ?? string.Empty;
        TotalDrivingTime = carSummary.TotalDrivingTime;
        PitWindowLapCount = carSummary.PitWindowLapCount;
        PitWindowTime = carSummary.PitWindowTime;
        AvgTrackTimeIN = carSummary.AvgTrackTimeIN;
        AvgTrackTimeOUT = carSummary.AvgTrackTimeOUT;
        MinPitStopTime = carSummary.MinPitStopTime;
        NbPitStop = carSummary.NbPitStop;
    }
}
