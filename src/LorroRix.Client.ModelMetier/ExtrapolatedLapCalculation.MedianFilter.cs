using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.ObjectData.Calculation;

internal sealed partial class ExtrapolatedLapCalculation
{
    /// <summary>
    /// Keeps the finished lap times of each car in order; the lap just copied is no longer used
    /// when it is slower than the median of the car's laps so far plus the moving-average delta
    /// (the margin the lap statistics allow). Example: laps 90, 91, 130 s with a 5 s delta: the
    /// 130 s lap is left out.
    /// </summary>
    private void ApplyMedianFilter(CalculationContext context)
    {
        if (!_lapExtrapolateds.TryGetValue(context.CurrentLap.LapNumber, out var lap) || lap.IsCurrentRunningLap || lap.Laptime <= 0)
        {
            return;
        }
        if (!_medianFilter.TryGetValue(lap.CarId, out var laps))
        {
            _medianFilter[lap.CarId] = laps = new System.Collections.Generic.SortedList<double, Lap>();
        }
        laps[lap.Laptime] = lap;
        if (lap.Laptime > laps.Keys[laps.Count / 2] + context.MovingAverageLaptimeDelta)
        {
            lap.IsUsed = false;
        }
    }
}
