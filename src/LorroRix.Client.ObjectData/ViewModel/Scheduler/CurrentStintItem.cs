/*
 * Presents one stint row that pairs a finished stint with an extrapolated one, turning their
 * millisecond figures into display text such as "1:35.123 / 1:34.500" through
 * TimeSpanToFormattedString. ApplyVisibleOptions takes the visibility flags from SchedulerOptions,
 * passes the options down to both stints and the children, and recomputes HasCompletedStint and
 * HasExtrapolatedStint. CopyValueFrom merges a fresher instance into this one: it adopts or
 * updates the two stints and the pit window in place, and raises notifications only for the
 * computed strings that changed. Dispatcher, update batching, colors and display width are
 * forwarded to the contained stints and pit window.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler;

public sealed class CurrentStintItem : SchedulerItemBase
{
    private StintItem? _completedStint;
    private CurrentExtrapolatedStintItem? _extrapolatedStint;
    private PitWindow? _pitWindow;
    private bool _isPitWindowVisible;
    private bool _isPitWindowLapCountVisible;
    private bool _isPitWindowTimeVisible;
    private bool _isAvgLaptimeVisible;
    private bool _isLapCountVisible;
    private bool _isPitStopDurationVisible;
    private bool _isTrackTimeInVisible;
    private bool _isTrackTimeOutVisible;
    private bool _isStintDurationVisible;
    private bool _hasExtrapolatedStint;
    private bool _hasCompletedStint;

    public CurrentStintItem(SynchronizationContext synchronizationContext) : base(synchronizationContext)
    {
    }

    /// <summary>
    /// This is a plain auto-property, so setting it raises no change notification; CopyValueFrom
    /// copies it from the source.
    /// </summary>
    public int StintNumber { get; set; }

    public StintItem? CompletedStint
    {
        get => _completedStint;
        set
        {
            if (_completedStint != value)
            {
                _completedStint = value;
                OnPropertyChanged(nameof(CompletedStint));
                // HasCompletedStint is true only for a non-null stint with at least one of this
                // row's flags on or the stint's own IsLapsVisible set. The flags are read as they
                // stand at assignment, and ApplyVisibleOptions recomputes the value later. The
                // null-forgiving access is reached only after the null check has passed.
                HasCompletedStint = value is not null && (IsVisible || IsPitWindowVisible || IsAvgLaptimeVisible || IsLapCountVisible || IsPitStopDurationVisible || IsStintDurationVisible || _completedStint!.IsLapsVisible);
            }
        }
    }

    public CurrentExtrapolatedStintItem? ExtrapolatedStint
    {
        get => _extrapolatedStint;
        set
        {
            if (_extrapolatedStint != value)
            {
                _extrapolatedStint = value;
                OnPropertyChanged(nameof(ExtrapolatedStint));
                // This uses the same rule as CompletedStint, but reads IsLapsVisible from the
                // extrapolated stint.
                HasExtrapolatedStint = value is not null && (IsVisible || IsPitWindowVisible || IsAvgLaptimeVisible || IsLapCountVisible || IsPitStopDurationVisible || IsStintDurationVisible || ExtrapolatedStint!.IsLapsVisible);
            }
        }
    }

    public bool HasExtrapolatedStint
    {
        get => _hasExtrapolatedStint;
        set
        {
            if (_hasExtrapolatedStint != value)
            {
                _hasExtrapolatedStint = value;
                OnPropertyChanged(nameof(HasExtrapolatedStint));
            }
        }
    }

    public bool HasCompletedStint
    {
        get => _hasCompletedStint;
        set
        {
            if (_hasCompletedStint != value)
            {
                _hasCompletedStint = value;
                OnPropertyChanged(nameof(HasCompletedStint));
            }
        }
    }

    /// <summary>
    /// Builds "completed / extrapolated" text from the two average lap times in milliseconds,
    /// skipping any that is NaN. For example, 95123 and 94500 give "1:35.123 / 1:34.500", and with
    /// only the extrapolated value present the result is "1:34.500". The result is empty when
    /// neither contributes. The text is computed on each read, which is why CopyValueFrom raises
    /// its notification by hand.
    /// </summary>
    public string AvgLaptime
    {
        get
        {
            var avgLaptime = string.Empty;

            if (_completedStint is not null && !double.IsNaN(_completedStint.AvgLaptime))
            {
                avgLaptime = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_completedStint.AvgLaptime));
            }

            if (_extrapolatedStint is not null && !double.IsNaN(_extrapolatedStint.AvgLaptime))
            {
                if (!string.IsNullOrEmpty(avgLaptime))
                {
                    avgLaptime = avgLaptime + " / " + TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.AvgLaptime));
                }
                else
                {
                    avgLaptime = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.AvgLaptime));
                }
            }

            return avgLaptime;
        }
    }

    /// <summary>
    /// Follows the same pattern as AvgLaptime but without a NaN check: 12 and 30 laps give "12
    /// lap(s) / 30 lap(s)".
    /// </summary>
    public string LapCount
    {
        get
        {
            var lapCount = string.Empty;

            if (_completedStint is not null)
            {
                lapCount = _completedStint.LapCount + " lap(s)";
            }

            if (_extrapolatedStint is not null)
            {
                if (!string.IsNullOrEmpty(lapCount))
                {
                    lapCount = lapCount + " / " + _extrapolatedStint.LapCount + " lap(s)";
                }
                else
                {
                    lapCount = _extrapolatedStint.LapCount + " lap(s)";
                }
            }

            return lapCount;
        }
    }

    /// <summary>
    /// Pairs the completed stint's Duration with the extrapolated stint's TotalDuration, not with
    /// its Duration.
    /// </summary>
    public string DurationConcat
    {
        get
        {
            var duration = string.Empty;

            if (_completedStint is not null)
            {
                duration = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_completedStint.Duration));
            }

            if (_extrapolatedStint is not null)
            {
                if (!string.IsNullOrEmpty(duration))
                {
                    duration = duration + " / " + TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.TotalDuration));
                }
                else
                {
                    duration = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.TotalDuration));
                }
            }

            return duration;
        }
    }

    /// <summary>
    /// Shows a single value, not a pair: the completed stint's pit stop when it is positive,
    /// otherwise the extrapolated one's, otherwise empty. PitStopDurationPrefix uses the same test,
    /// so "P " appears exactly when this text is non-empty.
    /// </summary>
    public string PitStopDuration
    {
        get
        {
            var pitStopDuration = string.Empty;

            if (_completedStint is not null && _completedStint.PitStopDuration > 0)
            {
                pitStopDuration = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_completedStint.PitStopDuration));
            }
            else if (_extrapolatedStint is not null && _extrapolatedStint.PitStopDuration > 0)
            {
                pitStopDuration = TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.PitStopDuration));
            }

            return pitStopDuration;
        }
    }

    public string PitStopDurationPrefix
    {
        get
        {
            if (_completedStint is not null && _completedStint.PitStopDuration > 0 ||
                 _extrapolatedStint is not null && _extrapolatedStint.PitStopDuration > 0)
            {
                return "P ";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same preference order as PitStopDuration, and TrackTimeINPrefix is non-empty under
    /// the same condition.
    /// </summary>
    public string TrackTimeIN
    {
        get
        {
            if (_completedStint is not null && _completedStint.TrackTimeIN > 0)
            {
                return TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_completedStint.TrackTimeIN));
            }
            else if (_extrapolatedStint is not null && _extrapolatedStint.TrackTimeIN > 0)
            {
                return TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.TrackTimeIN));
            }
            return string.Empty;
        }
    }

    public string TrackTimeINPrefix
    {
        get
        {
            if (_completedStint is not null && _completedStint.TrackTimeIN > 0 ||
                 _extrapolatedStint is not null && _extrapolatedStint.TrackTimeIN > 0)
            {
                return " > IN";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same preference order again for the track time out, matched by TrackTimeOUTPrefix.
    /// </summary>
    public string TrackTimeOUT
    {
        get
        {
            if (_completedStint is not null && _completedStint.TrackTimeOUT > 0)
            {
                return TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_completedStint.TrackTimeOUT));
            }
            else if (_extrapolatedStint is not null && _extrapolatedStint.TrackTimeOUT > 0)
            {
                return TimeSpanToFormattedString(TimeSpan.FromMilliseconds(_extrapolatedStint.TrackTimeOUT));
            }
            return string.Empty;
        }
    }

    public string TrackTimeOUTPrefix
    {
        get
        {
            if (_completedStint is not null && _completedStint.TrackTimeOUT > 0 ||
                 _extrapolatedStint is not null && _extrapolatedStint.TrackTimeOUT > 0)
            {
                return "OUT > ";
            }
            return string.Empty;
        }
    }

    public PitWindow? PitWindow
    {
        get => _pitWindow;
        set
        {
            if (_pitWindow != value)
            {
                _pitWindow = value;
                OnPropertyChanged(nameof(PitWindow));
            }
        }
    }

    /// <summary>
    /// The CompletedStint and ExtrapolatedStint setters also read this flag when they compute their
    /// Has... values.
    /// </summary>
    public bool IsPitWindowVisible
    {
        get => _isPitWindowVisible;
        set
        {
            if (_isPitWindowVisible != value)
            {
                _isPitWindowVisible = value;
                OnPropertyChanged(nameof(IsPitWindowVisible));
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

    public bool IsPitWindowTimeVisible
    {
        get => _isPitWindowTimeVisible;
        set
        {
            if (_isPitWindowTimeVisible != value)
            {
                _isPitWindowTimeVisible = value;
                OnPropertyChanged(nameof(IsPitWindowTimeVisible));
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

    public override void InvalidateDisplayWidth(double timeScaletoMilliseconds, double timeScaleWidth)
    {
        // A non-positive scale or width returns early, so neither stint is asked to lay out
        // against a zero or negative scale.
        if (timeScaletoMilliseconds <= 0 || timeScaleWidth <= 0)
        {
            return;
        }

        _completedStint?.InvalidateDisplayWidth(timeScaletoMilliseconds, timeScaleWidth);
        _extrapolatedStint?.InvalidateDisplayWidth(timeScaletoMilliseconds, timeScaleWidth);
    }

    public override void ApplyVisibleOptions(SchedulerOptions options)
    {
        if (options is null)
        {
            return;
        }

        // The row's own IsVisible follows the stint-number option.
        IsVisible = options.IsStintNumberVisible;
        IsPitWindowVisible = options.IsPitWindowVisible;
        IsPitWindowLapCountVisible = options.IsPitWindowLapCountVisible;
        IsPitWindowTimeVisible = options.IsPitWindowTimeVisible;
        IsAvgLaptimeVisible = options.IsAvgLaptimeVisible;
        IsLapCountVisible = options.IsLapCountVisible;
        IsPitStopDurationVisible = options.IsPitStopDurationVisible;
        IsStintDurationVisible = options.IsStintDurationVisible;
        IsTrackTimeInVisible = options.IsTrackTimeInVisible;
        IsTrackTimeOutVisible = options.IsTrackTimeOutVisible;

        CompletedStint?.ApplyVisibleOptions(options);
        // This is recomputed after the stint has received the options. Unlike the setters, this
        // formula leaves out IsPitWindowVisible and reads IsLapsVisible from the options rather
        // than from the stint.
        HasCompletedStint = CompletedStint is not null && (IsVisible || IsAvgLaptimeVisible || IsLapCountVisible || IsPitStopDurationVisible || IsStintDurationVisible || options.IsLapsVisible);

        ExtrapolatedStint?.ApplyVisibleOptions(options);
        HasExtrapolatedStint = ExtrapolatedStint is not null && (IsVisible || IsAvgLaptimeVisible || IsLapCountVisible || IsPitStopDurationVisible || IsStintDurationVisible || options.IsLapsVisible);

        if (Children is not null)
        {
            foreach (var child in Children)
            {
                child.ApplyVisibleOptions(options);
            }
        }
    }

    public override void CopyValueFrom(SchedulerItemBase itemBase)
    {
        base.CopyValueFrom(itemBase);

        if (itemBase is not CurrentStintItem stintItem)
        {
            return;
        }

        StintNumber = stintItem.StintNumber;

        // The flags are copied before the stints so that, if a CompletedStint or ExtrapolatedStint
        // setter runs below, its Has... formula sees the source's flags; the Has... values
        // themselves are first taken straight from the source.
        IsPitWindowVisible = stintItem.IsPitWindowVisible;
        IsPitWindowLapCountVisible = stintItem.IsPitWindowLapCountVisible;
        IsPitWindowTimeVisible = stintItem.IsPitWindowTimeVisible;
        IsAvgLaptimeVisible = stintItem.IsAvgLaptimeVisible;
        IsLapCountVisible = stintItem.IsLapCountVisible;
        IsPitStopDurationVisible = stintItem.IsPitStopDurationVisible;
        IsStintDurationVisible = stintItem.IsStintDurationVisible;

        HasCompletedStint = stintItem.HasCompletedStint;
        HasExtrapolatedStint = stintItem.HasExtrapolatedStint;

        // These are snapshots of the computed strings, taken before the stints change. Comparing
        // them afterwards is how these getter-only properties announce a change.
        var prevAvgLaptime = AvgLaptime;
        var prevLapCount = LapCount;
        var prevPitStopDuration = PitStopDuration;
        var prevDurationConcat = DurationConcat;
        var prevTrackTimeIN = TrackTimeIN;
        var prevTrackTimeOUT = TrackTimeOUT;

        // When this row has no stint yet, the source's instance itself is adopted, so both rows
        // then share one object. Otherwise the existing stint is updated in place through its
        // CopyValueFrom.
        if (CompletedStint is null && stintItem.CompletedStint is not null)
        {
            CompletedStint = stintItem.CompletedStint;
        }
        else
        {
            CompletedStint?.CopyValueFrom(stintItem.CompletedStint);
        }

        if (ExtrapolatedStint is null && stintItem.ExtrapolatedStint is not null)
        {
            ExtrapolatedStint = stintItem.ExtrapolatedStint;
        }
        else
        {
            ExtrapolatedStint?.CopyValueFrom(stintItem.ExtrapolatedStint);
        }

        // A null pit window in the source clears this one, a first pit window is adopted as is,
        // and an existing one is updated in place.
        if (stintItem.PitWindow is null)
        {
            PitWindow = null;
        }
        else if (PitWindow is null)
        {
            PitWindow = stintItem.PitWindow;
        }
        else
        {
            PitWindow.CopyValueFrom(stintItem.PitWindow);
        }

        // Each snapshot is compared with the source's getter rather than reread from this item,
        // and any difference raises that property's notification.
        if (prevAvgLaptime != stintItem.AvgLaptime)
        {
            OnPropertyChanged(nameof(AvgLaptime));
        }

        if (prevLapCount != stintItem.LapCount)
        {
            OnPropertyChanged(nameof(LapCount));
        }

        if (prevPitStopDuration != stintItem.PitStopDuration)
        {
            // The prefix depends on the same values as PitStopDuration, so it is announced
            // together with it; the two track time prefixes follow the same rule below.
            OnPropertyChanged(nameof(PitStopDuration));
            OnPropertyChanged(nameof(PitStopDurationPrefix));
        }

        if (prevDurationConcat != stintItem.DurationConcat)
        {
            OnPropertyChanged(nameof(DurationConcat));
        }

        if (prevTrackTimeIN != stintItem.TrackTimeIN)
        {
            OnPropertyChanged(nameof(TrackTimeIN));
            OnPropertyChanged(nameof(TrackTimeINPrefix));
        }

        if (prevTrackTimeOUT != stintItem.TrackTimeOUT)
        {
            OnPropertyChanged(nameof(TrackTimeOUT));
            OnPropertyChanged(nameof(TrackTimeOUTPrefix));
        }
    }

    public override void ApplyColors((string Lap, string LapFg, string PitLap, string PitLapFg, string Cell1, string Cell2, string PitCell1, string PitCell2) colors)
    {
        if (_completedStint is not null)
        {
            // Both stints take colors.Lap as background. The completed stint uses LapFg as
            // foreground while the extrapolated one uses PitLapFg, and each stint then applies the
            // full tuple itself before the base handles this row.
            _completedStint.Color = colors.Lap;
            _completedStint.ForegroundColor = colors.LapFg;

            _completedStint.ApplyColors(colors);
        }

        if (_extrapolatedStint is not null)
        {
            _extrapolatedStint.Color = colors.Lap;
            _extrapolatedStint.ForegroundColor = colors.PitLapFg;

            _extrapolatedStint.ApplyColors(colors);
        }

        base.ApplyColors(colors);
    }

    public override void SetDispatcherCascade(Dispatcher syncCtx)
    {
        _extrapolatedStint?.SetDispatcherCascade(syncCtx);
        _completedStint?.SetDispatcherCascade(syncCtx);
        // The pit window is given no cascade call here, so its SyncContext is set directly.
        if (_pitWindow is not null) _pitWindow.SyncContext = syncCtx;
        base.SetDispatcherCascade(syncCtx);
    }

    public override void BeginUpdateCascade()
    {
        // Opens batched updates on the extrapolated stint, the completed stint and the pit window
        // before the base.
        _extrapolatedStint?.BeginUpdateCascade();
        _completedStint?.BeginUpdateCascade();
        _pitWindow?.BeginUpdate();
        base.BeginUpdateCascade();
    }

    public override void EndUpdateCascade()
    {
        // Closes what BeginUpdateCascade opened, member for member and in the same order.
        _extrapolatedStint?.EndUpdateCascade();
        _completedStint?.EndUpdateCascade();
        _pitWindow?.EndUpdate();
        base.EndUpdateCascade();
    }

    private string TimeSpanToFormattedString(TimeSpan timespan)
    {
        // Chooses the format by the largest non-zero component. For example, 3725004 ms gives
        // "1:02:05.004", 725000 ms gives "12:05.000", 8250 ms gives "8.250" and 45 ms gives
        // "0.045". A span with no hours, minutes, seconds or milliseconds returns "-".
        if (timespan.Hours != 0)
        {
            return timespan.ToString(@"h\:mm\:ss\.fff");
        }
        else if (timespan.Minutes != 0)
        {
            if (timespan.Minutes <= 9)
            {
                return timespan.ToString(@"m\:ss\.fff");
            }
            return timespan.ToString(@"mm\:ss\.fff");
        }
        else if (timespan.Seconds != 0)
        {
            if (timespan.Seconds <= 9)
            {
                return timespan.ToString(@"s\.fff");
            }
            return timespan.ToString(@"ss\.fff");
        }
        else if (timespan.Milliseconds != 0)
        {
            // The "fff" format alone prints only the digits, such as 045, so "0." is prepended.
            return "0." + timespan.ToString(@"fff");
        }

        return "-";
    }
}
