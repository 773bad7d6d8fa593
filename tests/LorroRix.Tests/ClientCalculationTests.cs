/*
 * Runs single calculation blocs over laps and contexts built by hand, with no model behind them.
 * LapEngine and OverAllEngine expose the protected Calculate and point the engine's _ctx at the
 * test's context. Completed first runs the pre-pass that turns LapsReal into LapsCompleted. The
 * stint and sector blocs then read LapsCompleted, as the model chains them.
 */
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The client calculations (LorroRix.Client.ModelMetier) over laps made here, run by the engines' own passes as the model
/// chains them. The services above them are refused without a licence, and so is the model.
/// </summary>
public class ClientCalculationTests
{
    /// <summary>
    /// The context, every lap and the engine share this car id.
    /// </summary>
    private const long CarId = 3;

    /// <summary>The per-car engine, its passes run on a given context (no model behind it).</summary>
    private sealed class LapEngine() : CalculationEngineLap(null, CarId)
    {
        /// <summary>
        /// _ctx is set before Calculate so the blocs read and write this context, and the same
        /// context is returned for its results.
        /// </summary>
        public CalculationContext Run(CalculationContext ctx, IEnumerable<Lap> laps, params CalculationBlocBase[] blocs)
        {
            _ctx = ctx;
            Calculate(laps, blocs);
            return ctx;
        }
    }

    private sealed class OverAllEngine() : CalculationEngineOverAll(null)
    {
        /// <summary>
        /// The over-all blocs work on the per-car results already stored in ctx.OverAllResults.
        /// </summary>
        public CalculationContext Run(CalculationContext ctx, params CalculationBlocBase[] blocs)
        {
            _ctx = ctx;
            Calculate(ctx.OverAllResults, blocs);
            return ctx;
        }
    }

    /// <summary>
    /// Session 5 is a race, and movingAverageDelta defaults to NaN. The two by-lap maps start as
    /// empty collections.
    /// </summary>
    private static CalculationContext Context(double movingAverageDelta = double.NaN) =>
        new(CarId, null, new Session { Id = 5, SessionType = SessionType.Race }, null, false, movingAverageDelta, double.NaN, null)
        {
            InOutsByLap = [],
            SpeedsByLap = [],
        };

    /// <summary>
    /// Laptime is given in seconds and stored in ms, while raceTime is passed in ms as is. For
    /// example, Lap(2, 10, 91, 181_000) gives LapId 102, Laptime 91_000 and RaceTime 181_000.
    /// </summary>
    private static LapReal Lap(int n, long drv, double seconds, double raceTime, int pits = 0, bool used = true, params InterTime[] inters) =>
        new() { LapId = 100 + n, CarId = CarId, SessionId = 5, LapNumber = n, DrvId = drv, Laptime = seconds * 1000, RaceTime = raceTime, NbPitstop = pits, IsUsed = used, InterTimes = inters };

    /// <summary>The pre-pass makes the completed laps, which the process pass then reads.</summary>
    private static CalculationContext Completed(CalculationContext ctx, params LapReal[] laps)
    {
        var engine = new LapEngine();
        // LapsReal must be set before the pre-pass runs, because that is what it reads.
        ctx.LapsReal = [.. laps];
        return engine.Run(ctx, ctx.LapsReal, new LapsCompletedCalculationBloc(null));
    }

    [Fact]
    public void Stints_EndAtAPitStopOrADriverChange_AndTheRunningLapIsLeftOut()
    {
        // Lap 3 is not used, the pit count rises to 1 at lap 4, the driver changes to 11 at lap 5,
        // and lap 6 is the running lap.
        var ctx = Completed(Context(),
            Lap(1, 10, 90, 90_000), Lap(2, 10, 91, 181_000), Lap(3, 10, 120, 301_000, used: false),
            Lap(4, 10, 100, 401_000, pits: 1), Lap(5, 11, 92, 493_000, pits: 1),
            new LapReal { CarId = CarId, LapNumber = 6, DrvId = 11, NbPitstop = 1, IsCurrentRunningLap = true });

        new LapEngine().Run(ctx, ctx.LapsCompleted, new StintCalculationBloc(null));

        var stints = ctx.Result.StintResults;
        // Laps 1 to 3 form the first stint, lap 4 (after the pit count rises) the second, and lap
        // 5 (the new driver) the third. Running lap 6 adds to none of them.
        Assert.Equal([3, 1, 1], stints.Select(s => s.LapCount));
        Assert.Equal([10L, 10L, 11L], stints.Select(s => s.DriverId!.Value));
        Assert.Equal([1, 2, 1], stints.Select(s => s.DriverStintCount!.Value));
        Assert.Equal([false, false, true], stints.Select(s => s.IsCurrentStint));
        // Only used laps count in the statistics; the stint lasts from its first lap's start.
        Assert.Equal((2, 90_500d, 0d, 301_000d), (stints[0].ValidLapCount, stints[0].AverageLaptime, stints[0].StintStartTime, stints[0].StintDuration));
        // Driver 10 drove until the end of lap 4, at race time 401_000.
        Assert.Equal(401_000, ctx.Result.DriverResults[10].TotalDrivingTimeInRace);
    }

    [Fact]
    public void LapRanks_FollowTheTimeEachCarEndedTheLap_AndTheEndOfRaceOrderTheLapsDone()
    {
        // A lap flagged as extrapolated goes to LapsExtrapolated; the others go to LapsCompleted.
        static CalculationResult Car(long id, params (int lap, double raceTime, bool extrapolated)[] laps) => new()
        {
            CarId = id,
            LapsCompleted = laps.Where(l => !l.extrapolated).Select(l => new LapCompleted { CarId = id, LapNumber = l.lap, Laptime = 1, RaceTime = l.raceTime }).ToList(),
            LapsExtrapolated = laps.Where(l => l.extrapolated).Select(l => new LapExtrapolated { CarId = id, LapNumber = l.lap, Laptime = 1, RaceTime = l.raceTime }).ToList(),
        };
        var ctx = Context();
        ctx.OverAllResults = [Car(1, (1, 100_000, false), (2, 200_000, false)), Car(2, (1, 101_500, false), (2, 203_000, false)), Car(7, (1, 99_000, false), (2, 250_000, true))];

        new OverAllEngine().Run(ctx, new GapRankingBlock(null));

        var lap1 = ctx.Result.RankResults[1];
        // Lap 1 is ranked by race time: 99_000 for car 7, then 100_000 for car 1, then 101_500 for
        // car 2.
        Assert.Equal([7L, 1L, 2L], lap1.Select(r => r.CarId));
        // The gaps to the leader are 100_000 − 99_000 = 1_000 and 101_500 − 99_000 = 2_500. The
        // gaps to the car in front are 1_000 and 101_500 − 100_000 = 1_500.
        Assert.Equal([0d, 1_000d, 2_500d], lap1.Select(r => r.GapWithFirstCar));
        Assert.Equal([0d, 1_000d, 1_500d], lap1.Select(r => r.GapWithFrontCar));
        Assert.True(ctx.Result.RankResults[2].Single(r => r.CarId == 7).IsExtrapolated);
        // Car 7 only ended one real lap, so it is last at the end, whatever its extrapolated lap.
        Assert.Equal([1L, 2L, 7L], ctx.Result.EndRaceRank.OrderBy(p => p.Key).Select(p => p.Value));
    }

    [Fact]
    public void BestSectors_KeepTheFirstTime_UntilAStrictlyFasterOne()
    {
        static InterTime S(long id, TimeType type, double ms) => new() { Id = id, CarId = CarId, TimeType = type, IntermediaryTime = ms };
        var ctx = Completed(Context(),
            Lap(1, 10, 90, 90_000, inters: [S(1, TimeType.I1, 30_000), S(2, TimeType.I2, 31_000)]),
            Lap(2, 10, 90, 180_000, inters: [S(3, TimeType.I1, 29_500), S(4, TimeType.I2, 31_000)]));

        new LapEngine().Run(ctx, ctx.LapsCompleted, new InterTimeCalculation(null));

        var best = ctx.Result.InterTimeResult.BestSectors;
        // At I1, lap 2's 29_500 is strictly faster than 30_000, so sector id 3 replaces id 1.
        Assert.Equal(3, best[TimeType.I1].Id);
        // At I2, both laps give 31_000, and the tie keeps the first time, id 2.
        Assert.Equal(2, best[TimeType.I2].Id);
    }

    [Fact]
    public void ExtrapolatedLaps_StartAtTheLastCompletedLap_AndASlowLapIsNotUsed()
    {
        var ctx = Completed(Context(movingAverageDelta: 5_000), Lap(1, 10, 90, 90_000), Lap(2, 10, 91, 181_000), Lap(3, 10, 90, 271_000));
        // Extrapolated laps 2 to 5 are supplied. Lap 5, at 130 s, is about 40 s over the others,
        // far beyond the 5_000 ms delta.
        ctx.LapsExtrapolated = [.. new[] { (2, 91d), (3, 90d), (4, 91d), (5, 130d) }.Select(l => new LapExtrapolated { CarId = CarId, LapNumber = l.Item1, Laptime = l.Item2 * 1000, IsUsed = true })];

        new LapEngine().Run(ctx, ctx.LapsExtrapolated, new ExtrapolatedLapCalculation(null));

        // The last completed lap is 3, so extrapolated lap 2 is left out.
        Assert.Equal([3, 4, 5], ctx.Result.LapsExtrapolated.Select(l => l.LapNumber));
        Assert.Equal([true, true, false], ctx.Result.LapsExtrapolated.Select(l => l.IsUsed));
    }

    [Fact]
    public void Services_AreRefusedWithoutALicence()
    {
        // ServiceStint is built from the test assembly, so its constructor throws.
        Assert.Contains("trusted assembly", Assert.Throws<Exception>(() => new ServiceStint()).Message);
    }
}
