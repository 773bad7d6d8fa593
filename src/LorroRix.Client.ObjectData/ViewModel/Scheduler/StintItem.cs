/*
 * Scheduler entry for one stint that carries lap and timing figures plus a flag per figure saying
 * whether it should be shown. Every setter stores and notifies only when the value actually
 * changes, so repeated copies of equal values raise nothing. ApplyVisibleOptions sets the flags
 * from a SchedulerOptions object and then pushes the same options down to each child.
 * CopyValueFrom lets the base copy its part first and then takes the flags and figures from
 * another StintItem. The three prefix properties are derived from their times and have no setter,
 * so the setters of those times also notify them.
 */
using LorroRix.Client.StaticData;
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
  public class StintItem : SchedulerItemBase
  {
    #region fields

    private bool _isCurrentStint;

    private double _avgLaptime;
    private int _lapCount;
    private double _pitStopDuration;
    private double _trackTimeIN;
    private double _trackTimeOUT;

    private bool _isLapsVisible;

    private bool _isAvgLaptimeVisible;

    private bool _isLapCountVisible;

    private bool _isPitStopDurationVisible;

    private bool _isTrackTimeInVisible;

    private bool _isTrackTimeOutVisible;

    private bool _isStintDurationVisible;

    #endregion

    /// <summary>
    /// The synchronization context is only passed on to SchedulerItemBase.
    /// </summary>
    public StintItem(SynchronizationContext synchronizationContext)
      : base(synchronizationContext)
    {
    }

    #region properties

    public bool IsCurrentStint
    {
      get => _isCurrentStint;
      set
      {
        if (_isCurrentStint != value)
        {
          _isCurrentStint = value;
          OnPropertyChanged(nameof(IsCurrentStint));
        }
      }
    }

    public double AvgLaptime
    {
      get => _avgLaptime;
      set
      {
        if (_avgLaptime != value)
        {
          _avgLaptime = value;
          OnPropertyChanged(nameof(AvgLaptime));
        }
      }
    }
    public int LapCount
    {
      get => _lapCount;
      set
      {
        if (_lapCount != value)
        {
          _lapCount = value;
          OnPropertyChanged(nameof(LapCount));
        }
      }
    }
    public double PitStopDuration
    {
      get => _pitStopDuration;
      set
      {
        if (_pitStopDuration != value)
        {
          _pitStopDuration = value;
          OnPropertyChanged(nameof(PitStopDuration));
          // Needed because the prefix is computed from _pitStopDuration; without this, a view
          // bound to it would keep the old text. Going from 0 to 12.5 changes the prefix from
          // empty to "P ".
          OnPropertyChanged(nameof(PitStopDurationPrefix));
        }
      }
    }
    /// <summary>
    /// Only strictly positive durations get the prefix; 0 and negative values give an empty string.
    /// </summary>
    public string PitStopDurationPrefix => _pitStopDuration > 0 ? "P " : string.Empty;
    public double TrackTimeIN
    {
      get => _trackTimeIN;
      set
      {
        if (_trackTimeIN != value)
        {
          _trackTimeIN = value;
          OnPropertyChanged(nameof(TrackTimeIN));
          OnPropertyChanged(nameof(TrackTimeINPrefix));
        }
      }
    }
    /// <summary>
    /// Yields " &gt; IN" for a positive track time in, and an empty string for 0 or less.
    /// </summary>
    public string TrackTimeINPrefix => _trackTimeIN > 0 ? " > IN" : string.Empty;
    public double TrackTimeOUT
    {
      get => _trackTimeOUT;
      set
      {
        if (_trackTimeOUT != value)
        {
          _trackTimeOUT = value;
          OnPropertyChanged(nameof(TrackTimeOUT));
          OnPropertyChanged(nameof(TrackTimeOUTPrefix));
        }
      }
    }
    /// <summary>
    /// Yields "OUT &gt; " for a positive track time out, and an empty string for 0 or less.
    /// </summary>
    public string TrackTimeOUTPrefix => _trackTimeOUT > 0 ? "OUT > " : string.Empty;

    public bool IsLapsVisible
    {
      get => _isLapsVisible;
      set
      {
        if (_isLapsVisible != value)
        {
          _isLapsVisible = value;
          OnPropertyChanged(nameof(IsLapsVisible));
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
    public bool IsLapCountVisible
    {
      get => _isLapCountVisible;
      set
      {
        if (_isLapCountVisible != value)
        {
          _isLapCountVisible = value;
          OnPropertyChanged(nameof(IsLapCountVisible));
        }
      }
    }
    public bool IsPitStopDurationVisible
    {
      get => _isPitStopDurationVisible;
      set
      {
        if (_isPitStopDurationVisible != value)
        {
          _isPitStopDurationVisible = value;
          OnPropertyChanged(nameof(IsPitStopDurationVisible));
        }
      }
    }
    public bool IsTrackTimeInVisible
    {
      get => _isTrackTimeInVisible;
      set
      {
        if (_isTrackTimeInVisible != value)
        {
          _isTrackTimeInVisible = value;
          OnPropertyChanged(nameof(IsTrackTimeInVisible));
        }
      }
    }
    public bool IsTrackTimeOutVisible
    {
      get => _isTrackTimeOutVisible;
      set
      {
        if (_isTrackTimeOutVisible != value)
        {
          _isTrackTimeOutVisible = value;
          OnPropertyChanged(nameof(IsTrackTimeOutVisible));
        }
      }
    }
    public bool IsStintDurationVisible
    {
      get => _isStintDurationVisible;
      set
      {
        if (_isStintDurationVisible != value)
        {
          _isStintDurationVisible = value;
          OnPropertyChanged(nameof(IsStintDurationVisible));
        }
      }
    }

    #endregion

    public override void ApplyVisibleOptions(SchedulerOptions options)
    {
      // A null options object leaves every flag and every child untouched.
      if (options == null)
      {
        return;
      }

      // The item's own visibility follows the stint number option, not a flag of this class.
      IsVisible = options.IsStintNumberVisible;
      IsAvgLaptimeVisible = options.IsAvgLaptimeVisible;
      IsLapCountVisible = options.IsLapCountVisible;
      IsLapsVisible = options.IsLapsVisible;
      IsPitStopDurationVisible = options.IsPitStopDurationVisible;
      IsStintDurationVisible = options.IsStintDurationVisible;
      IsTrackTimeInVisible = options.IsTrackTimeInVisible;
      IsTrackTimeOutVisible = options.IsTrackTimeOutVisible;

      // Children is checked for null before the loop; each child then runs its own override of
      // ApplyVisibleOptions with the same options.
      if (Children != null)
      {
        foreach (SchedulerItemBase item in Children)
        {
          item.ApplyVisibleOptions(options);
        }
      }
    }

    public override void CopyValueFrom(SchedulerItemBase itemBase)
    {
      // Runs before the type check, so the base part is copied even when the source is not a
      // StintItem.
      base.CopyValueFrom(itemBase);

      if (itemBase is not StintItem stintItem)
      {
        return;
      }

      // IsVisible is not set here; only the flags declared in this class are copied, followed by
      // the stint figures.
      IsAvgLaptimeVisible = stintItem.IsAvgLaptimeVisible;
      IsLapCountVisible = stintItem.IsLapCountVisible;
      IsLapsVisible = stintItem.IsLapsVisible;
      IsPitStopDurationVisible = stintItem.IsPitStopDurationVisible;
      IsStintDurationVisible = stintItem.IsStintDurationVisible;
      IsTrackTimeInVisible = stintItem.IsTrackTimeInVisible;
      IsTrackTimeOutVisible = stintItem.IsTrackTimeOutVisible;

      IsCurrentStint = stintItem.IsCurrentStint;
      AvgLaptime = stintItem.AvgLaptime;
      LapCount = stintItem.LapCount;
      // Assigning through the properties also raises the prefix notifications whenever the pit
      // stop or track times differ.
      PitStopDuration = stintItem.PitStopDuration;
      TrackTimeIN = stintItem.TrackTimeIN;
      TrackTimeOUT = stintItem.TrackTimeOUT;
    }
  }
}
