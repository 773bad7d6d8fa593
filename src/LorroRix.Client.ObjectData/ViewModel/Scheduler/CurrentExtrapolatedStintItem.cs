/*
 * Wraps a StintItem as a separate instance that adds TotalDuration, seeded from the source's
 * Duration and refreshed by CopyValueFrom; CurrentStintItem reads this TotalDuration for the
 * extrapolated half of its duration text.
 */
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler;

public sealed class CurrentExtrapolatedStintItem : StintItem
{
    private double _totalDuration;

    public CurrentExtrapolatedStintItem(StintItem stintItem, SynchronizationContext synchronizationContext) : base(synchronizationContext)
    {
        AvgLaptime = stintItem.AvgLaptime;
        Caption = stintItem.Caption;
        CarId = stintItem.CarId;

        // A null Children on the source adds nothing; otherwise each child is added to this item's
        // own Children collection.
        if (stintItem.Children is not null)
        {
            foreach (var child in stintItem.Children) Children.Add(child);
        }

        Color = stintItem.Color;
        ForegroundColor = stintItem.ForegroundColor;
        Description = stintItem.Description;
        EndTime = stintItem.EndTime;
        Id = stintItem.Id;
        IsCurrentStint = stintItem.IsCurrentStint;
        IsExtrapolated = stintItem.IsExtrapolated;
        IsLapCountVisible = stintItem.IsLapCountVisible;
        IsLapsVisible = stintItem.IsLapsVisible;
        IsPitStopDurationVisible = stintItem.IsPitStopDurationVisible;
        IsTrackTimeInVisible = stintItem.IsTrackTimeInVisible;
        IsTrackTimeOutVisible = stintItem.IsTrackTimeOutVisible;
        IsStintDurationVisible = stintItem.IsStintDurationVisible;
        IsVisible = stintItem.IsVisible;
        LapCount = stintItem.LapCount;
        PitStopDuration = stintItem.PitStopDuration;
        StartTime = stintItem.StartTime;
        IsAvgLaptimeVisible = stintItem.IsAvgLaptimeVisible;
        TotalDuration = stintItem.Duration;
    }

    public double TotalDuration
    {
        get => _totalDuration;
        set
        {
            // This setter has no equality guard, so every assignment, including one with an
            // unchanged value, raises PropertyChanged.
            _totalDuration = value;
            OnPropertyChanged(nameof(TotalDuration));
        }
    }

    public override void CopyValueFrom(SchedulerItemBase itemBase)
    {
        base.CopyValueFrom(itemBase);

        // When the source is any other SchedulerItemBase, only the base values are copied and
        // TotalDuration keeps its current value.
        if (itemBase is not CurrentExtrapolatedStintItem stintItem)
        {
            return;
        }

        TotalDuration = stintItem.TotalDuration;
    }
}
