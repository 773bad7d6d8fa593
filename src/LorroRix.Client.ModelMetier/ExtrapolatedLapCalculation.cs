/*
 * Collects extrapolated copies of the laps passed through a calculation and hands them to the
 * result. Each CalculateIteration copies the current lap into a dictionary sorted by lap number,
 * when that lap's number is not below the completed-lap count, and then calls ApplyMedianFilter.
 * FinalizeCalculation creates the result if needed and publishes the stored laps as
 * LapsExtrapolated. The dictionary is the state the two methods share: what the iterations add is
 * what finalization publishes. Errors in either method are logged rather than thrown.
 */
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StrategyEngine.Core;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

internal sealed partial class ExtrapolatedLapCalculation : CalculationBlocBase
{
    /// <summary>
    /// Keyed by lap number, so the laps come out in ascending lap order when finalized.
    /// </summary>
    private readonly SortedDictionary<int, LapExtrapolated> _lapExtrapolateds;
    private readonly Dictionary<Int64, SortedList<double, Lap>> _medianFilter;

    public ExtrapolatedLapCalculation(LorroRixClientModel model) : base(model)
    {
        _lapExtrapolateds = new SortedDictionary<int, LapExtrapolated>();
        _medianFilter = new Dictionary<Int64, SortedList<double, Lap>>();
    }


    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            if (context == null)
            {
                return;
            }

            if (context.CurrentLap != null)
            {
                int lapCompletedCount = context.LapsCompleted.Count;
                // Laps numbered below the completed-lap count are not copied but still reach
                // ApplyMedianFilter; e.g. with 5 completed laps, a lap numbered 4 is skipped and
                // one numbered 5 or higher is copied.
                if (context.CurrentLap.LapNumber >= lapCompletedCount)
                {

                    bool isCurrentRunningLap = context.CurrentLap.IsCurrentRunningLap;
                    // The lap right after the completed ones is marked as running when the last
                    // completed lap has no positive laptime, whatever the current lap says; e.g. 5
                    // completed laps, current lap 5, and the lap at index 4 with laptime 0.
                    if (context.CurrentLap.LapNumber == lapCompletedCount)
                    {
                        Lap lastLap = null;
                        if (lapCompletedCount > 0)
                        {
                            lastLap = context.LapsCompleted[lapCompletedCount - 1];
                        }

                        if (lastLap != null && lastLap.Laptime <= 0)
                        {
                            isCurrentRunningLap = true;
                        }
                    }

                    LapExtrapolated extrapolatedLap = new LapExtrapolated()
                    {
                        LapId = context.CurrentLap.LapId,
                        CarId = context.CurrentLap.CarId,
                        DrvId = context.CurrentLap.DrvId,
                        LapNumber = context.CurrentLap.LapNumber,
                        Laptime = context.CurrentLap.Laptime,
                        PassingTime = context.CurrentLap.PassingTime,
                        RaceTime = context.CurrentLap.RaceTime,
                        SessionId = context.CurrentLap.SessionId,
                        IsCurrentRunningLap = isCurrentRunningLap,
                        IsSpecialLap = context.CurrentLap.IsSpecialLap,
                        NbPitstop = context.CurrentLap.NbPitstop,
                        IsUsed = context.CurrentLap.IsUsed,
                        PitInfos = (context.CurrentLap as LapExtrapolated)?.PitInfos?.Clone() as PitInfoExtrapolated,
                        Comment = context.CurrentLap.Comment,
                    };

                    // Add throws on a lap number that is already stored; the catch logs it, and
                    // ApplyMedianFilter is then skipped for that lap.
                    _lapExtrapolateds.Add(extrapolatedLap.LapNumber, extrapolatedLap);
                }

                ApplyMedianFilter(context);
            }
        }
        catch (Exception ex)
        {
            this.Model.Logger.Error(string.Concat(GetType().Name, Messages.ExceptionError, ex.Message));
        }
    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            if (context == null)
            {
                return;
            }

            if (context.Result == null)
            {
                context.Result = new CalculationResult();
                context.Result.CarId = context.CarId;
            }

            // A new list is handed over, so later additions to the dictionary don't reach the
            // result.
            context.Result.LapsExtrapolated = new List<LapExtrapolated>(_lapExtrapolateds.Values);
        }
        catch (Exception ex)
        {
            this.Model.Logger.Error(GetType().Name + Messages.ExceptionError + ex.Message);
        }
    }
}
