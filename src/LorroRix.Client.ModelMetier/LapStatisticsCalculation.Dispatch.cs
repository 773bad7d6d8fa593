using LorroRix.Client.ModelMetier.CalculationEngine;

internal sealed partial class LapStatisticsCalculation
{
    /// <summary>
    /// Files each finished, used lap with a time under its driver, the driver's laps kept sorted
    /// by lap time (a second lap with the same time replaces the first).
    /// </summary>
    private void AvgLaptimesCalculationMethodDispatch(CalculationContext context)
    {
        var lap = context.CurrentLap;
        if (lap == null || lap.IsCurrentRunningLap || !lap.IsUsed || lap.Laptime <= 0)
        {
            return;
        }
        long driverId = lap.DrvId.GetValueOrDefault();
        if (!lastNBestLaptimesSortedByDriverId.TryGetValue(driverId, out var laps))
        {
            lastNBestLaptimesSortedByDriverId[driverId] = laps = new();
        }
        laps[lap.Laptime] = lap;
    }
}
