/*
 * Collects, for one car result at a time, the race time at which that car ended each lap number,
 * and keeps the car's last completed lap. FinalizeCalculation then ranks the cars lap number by
 * lap number and builds the end-of-race order. Every car must go through CalculateIteration before
 * FinalizeCalculation, because the two fields below are filled across iterations and read only at
 * the end.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs
{
    using System.Collections.Generic;
    using System.Linq;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.ObjectData.Calculation;

    /// <summary>
    /// Overall bloc run after the ranking: for each lap number, ranks the cars by the race time at
    /// which they ended that lap (completed, then extrapolated laps) with their gaps to the first
    /// and to the car ahead; the end-of-race order is by laps done, then by the time the last lap ended.
    /// </summary>
    public class GapRankingBlock : CalculationBlocBase
    {
        private readonly Dictionary<int, List<(long CarId, long DrvId, double RaceTime, bool IsExtrapolated)>> _byLap = new();
        private readonly List<(long CarId, int Laps, double RaceTime)> _lastLaps = new();

        public GapRankingBlock(LorroRixClientModel model) : base(model)
        {
        }

        public override void CalculateIteration(CalculationContext ctx)
        {
            CalculationResult res = ctx?.CurrentOverAllResult;
            if (res == null) return;
            Lap last = null;
            // Completed laps come before extrapolated ones, so a car that has both for a lap
            // number keeps the completed one. The running lap and laps with no positive laptime
            // are left out.
            foreach (Lap lap in (res.LapsCompleted ?? Enumerable.Empty<Lap>()).Where(l => !l.IsCurrentRunningLap && l.Laptime > 0)
                .Concat(res.LapsExtrapolated ?? Enumerable.Empty<Lap>()))
            {
                bool isExtrapolated = lap is LapExtrapolated;
                if (!_byLap.TryGetValue(lap.LapNumber, out var list)) _byLap[lap.LapNumber] = list = new();
                // Only the first entry per car and lap number is kept.
                if (list.Any(e => e.CarId == res.CarId)) continue;
                list.Add((res.CarId, lap.DrvId ?? 0, lap.RaceTime, isExtrapolated));
                // The end-of-race order uses only completed laps, and of those the highest lap
                // number.
                if (!isExtrapolated && (last == null || lap.LapNumber > last.LapNumber)) last = lap;
            }
            // A car with no valid completed lap is left out of EndRaceRank.
            if (last != null) _lastLaps.Add((res.CarId, last.LapNumber, last.RaceTime));
        }

        public override void FinalizeCalculation(CalculationContext ctx)
        {
            if (ctx == null) return;
            ctx.Result ??= new CalculationResult { CarId = CalculationResult.OverallCalulcationCarId };
            var rankResults = new Dictionary<int, List<RankLapResult>>();
            foreach (var kv in _byLap.OrderBy(kv => kv.Key))
            {
                // Example: race times 300, 302 and 307 give ranks 1, 2 and 3. The gaps to the
                // first are 0, 2 and 7. The gaps to the car ahead are 0, 2 and 5. The gaps to the
                // following car are 2, 5 and 0.
                var ordered = kv.Value.OrderBy(e => e.RaceTime).ToList();
                rankResults[kv.Key] = ordered.Select((e, i) => new RankLapResult
                {
                    CarId = e.CarId,
                    DrvId = e.DrvId,
                    Rank = i + 1,
                    IsExtrapolated = e.IsExtrapolated,
                    GapWithFirstCar = e.RaceTime - ordered[0].RaceTime,
                    GapWithFrontCar = i == 0 ? 0 : e.RaceTime - ordered[i - 1].RaceTime,
                    GapWithFollowingCar = i == ordered.Count - 1 ? 0 : ordered[i + 1].RaceTime - e.RaceTime,
                }).ToList();
            }
            ctx.Result.RankResults = rankResults;
            // Example: A has 10 laps ending at 600, B has 10 laps ending at 605, and C has 9 laps
            // ending at 580. The order is A, then B, then C.
            ctx.Result.EndRaceRank = _lastLaps.OrderByDescending(e => e.Laps).ThenBy(e => e.RaceTime)
                .Select((e, i) => new KeyValuePair<int, long>(i + 1, e.CarId)).ToList();
        }
    }
}
