/*
 * Groups a car's laps, handed in one per iteration, into stints held in _stints.
 * FinalizeCalculation turns each group into a StintResult with laptime statistics and builds each
 * driver's driving-time ranges. It also writes each driver's longest single stint into the
 * context.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.Client.ObjectData.Entities;
    using LorroRix.ObjectData.Calculation;
    using LorroRix.StaticData;

    /// <summary>
    /// Process bloc: cuts the completed laps into stints. A stint ends at a pit stop (the lap's
    /// pit count goes up) or a driver change; the last stint is the current one. Each driver gets
    /// his driving time, stint by stint. The extrapolated stints are added later by StintCalculation.
    /// </summary>
    public class StintCalculationBloc : CalculationBlocBase
    {
        private readonly List<List<Lap>> _stints = new List<List<Lap>>();

        public StintCalculationBloc(LorroRixClientModel model) : base(model)
        {
        }

        public override void CalculateIteration(CalculationContext ctx)
        {
            Lap lap = ctx?.CurrentLap;
            // The running lap belongs to no stint.
            if (lap == null || lap.IsCurrentRunningLap) return;
            Lap prev = _stints.LastOrDefault()?.LastOrDefault();
            // Each lap is compared with the lap handed before it, so laps must come in race order.
            // Example: pit counts 0, 0, 1, 1 with one driver give two stints, and the lap whose
            // count rose opens the second one.
            if (prev == null || lap.NbPitstop > prev.NbPitstop || lap.DrvId != prev.DrvId)
                _stints.Add(new List<Lap>());
            _stints[_stints.Count - 1].Add(lap);
        }

        public override void FinalizeCalculation(CalculationContext ctx)
        {
            if (ctx == null) return;
            ctx.Result ??= new CalculationResult { CarId = ctx.CarId };
            var stints = new List<StintResult>();
            var countByDriver = new Dictionary<long, int>();
            var rangesByDriver = new Dictionary<long, SortedDictionary<int, DrivingTimeRange>>();
            for (int i = 0; i < _stints.Count; i++)
            {
                List<Lap> laps = _stints[i];
                Lap first = laps[0];
                long driverId = first.DrvId ?? 0;
                // Gives the n-th stint of this driver; laps without a driver are counted under 0.
                countByDriver[driverId] = countByDriver.TryGetValue(driverId, out int n) ? n + 1 : 1;
                // Example: a first lap with RaceTime 1000 and Laptime 90 starts the stint at 910.
                // A last lap ending at 1450 gives a duration of 540.
                double start = first.RaceTime - first.Laptime;
                double duration = laps[^1].RaceTime - start;
                // Sorted ascending, so the minimum is the first entry and the maximum the last.
                // Example median: 88, 90, 92 and 95 give (90 + 92) / 2 = 91.
                double[] valid = laps.Where(l => l.IsUsed && l.Laptime > 0).Select(l => l.Laptime).OrderBy(t => t).ToArray();
                double avg = valid.Length > 0 ? valid.Average() : 0;
                stints.Add(new StintResult
                {
                    StintNumber = i + 1,
                    DriverId = first.DrvId,
                    DriverStintCount = countByDriver[driverId],
                    StintStartTime = start,
                    StintStartPassingtime = first.PassingTime - (long)first.Laptime,
                    StintDuration = duration,
                    LapCount = laps.Count,
                    ValidLapCount = valid.Length,
                    AverageLaptime = avg,
                    MinLaptime = valid.Length > 0 ? valid[0] : 0,
                    MaxLaptime = valid.Length > 0 ? valid[^1] : 0,
                    MedianLaptime = valid.Length == 0 ? 0 : valid.Length % 2 == 1 ? valid[valid.Length / 2] : (valid[valid.Length / 2 - 1] + valid[valid.Length / 2]) / 2,
                    DeviationLaptime = valid.Length > 0 ? Math.Sqrt(valid.Average(t => (t - avg) * (t - avg))) : 0,
                    IsCurrentStint = i == _stints.Count - 1,
                    Laptimes = laps.Select(l => new LapInfo(l.LapId, LapType.Normal, l.LapNumber)).ToList(),
                });
                if (!rangesByDriver.TryGetValue(driverId, out var ranges))
                    rangesByDriver[driverId] = ranges = new SortedDictionary<int, DrivingTimeRange>();
                // Each range is keyed by the stint's overall number, not the driver's own stint
                // count.
                ranges[i + 1] = new DrivingTimeRange { StartTime = start, EndTime = start + duration, IsCurrentStint = i == _stints.Count - 1 };
            }
            ctx.Result.StintResults = stints;
            ctx.Result.DriverResults = rangesByDriver.ToDictionary(kv => kv.Key, kv =>
            {
                // The total is the sum of the driver's stint durations. It is passed for both time
                // arguments.
                double total = kv.Value.Values.Sum(r => r.EndTime - r.StartTime);
                // This stores the driver's longest single stint, which is also passed to
                // DriverResult.
                ctx.MaxDrivingTimeInWindowByDriver[kv.Key] = kv.Value.Values.Max(r => r.EndTime - r.StartTime);
                return new DriverResult(kv.Key, total, total, kv.Value, ctx.MaxDrivingTimeInWindowByDriver[kv.Key]);
            });
        }
    }
}
