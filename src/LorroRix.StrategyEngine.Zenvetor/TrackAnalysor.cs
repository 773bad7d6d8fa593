/*
 * Builds a per-category time series of mean lap times that tracks how the track speed evolves over
 * the race. For each category, GetCatLaps first gathers the filtered laps of every car in that
 * class from the engine's lap manager. ComputeEvolution then moves a window end time from 0 to
 * 5000 past the current race time in steps of TimeStep. At each step, GetMeanCatLaps averages the
 * laps whose race time falls inside a trailing window of WindowLapsCount reference laps. Each
 * non-zero mean is appended to the category's TrackEvolution, keyed by the window midpoint; the
 * list is never cleared here, so repeated calls append more points.
 */
using LorroRix.StrategyEngine.Zenvetor.Model;
using LorroRix.StrategyEngine.ISe.Model;

using System.Collections.Generic;
using System.Linq;
using System;

namespace LorroRix.StrategyEngine.Zenvetor
{
    internal static class TrackAnalysor
    {
        private const int WindowLapsCount = 25; //mean with X laps before current race state for evolution
        /// <summary>
        /// Gap between sampled window end times, in the same unit as race time.
        /// </summary>
        private const int TimeStep = 300;

        public static void AnalyseTrack(
            IEnumerable<ContextCar> carsCtx,
            IEnumerable<ContextCategory> catsCtx,
            ContextGlobal globalCtx)
        {
            // A null category list makes the call a no-op; carsCtx and globalCtx are not checked
            // here.
            if (catsCtx == null)
            {
                return;
            }

            TrackAnalysor.ComputeEvolution(carsCtx, catsCtx, globalCtx);
        }

        private static void ComputeEvolution(
            IEnumerable<ContextCar> carsCtx,
            IEnumerable<ContextCategory> catsCtx,
            ContextGlobal globalCtx)
        {
            foreach (ContextCategory catCtx in catsCtx)
            {
                IEnumerable<ISeLap> catlaps = GetCatLaps(carsCtx, catCtx, globalCtx);
                // Scans 5000 past the current race time so that the windows covering the latest
                // laps are also sampled.
                for (int time = 0; time <= globalCtx.Var.CurrentRacetime + 5000; time += TimeStep)
                {
                    // The stored time is the window midpoint: with LapTimeRef 100 the window spans
                    // 2500, so time 3000 covers laps from 500 to 3000 and is stored at 1750.
                    double racetime = time - (catCtx.Param.LapTimeRef * WindowLapsCount) / 2d;
                    // Midpoints before race start or beyond the race duration are dropped, so
                    // early steps whose midpoint is negative produce no point.
                    if (racetime < 0 || racetime > globalCtx.Param.RaceDuration) continue;
                    double lapTimeMean = GetMeanCatLaps(catCtx, globalCtx, catlaps, time);
                    // A mean of 0 signals an empty window and is never stored.
                    if (lapTimeMean > 0)
                    {
                        catCtx.Var.TrackEvolution.Add(Tuple.Create(racetime, lapTimeMean));
                    }
                }
            }
        }

        private static double GetMeanCatLaps(ContextCategory catCtx, ContextGlobal globalCtx, IEnumerable<ISeLap> catlaps, int time)
        {
            List<double> catLapsInWindow = GetLapsInWindow(catCtx, globalCtx, catlaps, time);

            if (catLapsInWindow.Any())
            {
                return catLapsInWindow.Average();
            }
            return 0;
        }

        private static List<double> GetLapsInWindow(ContextCategory catCtx, ContextGlobal globalCtx, IEnumerable<ISeLap> catlaps, int time)
        {
            double refLap = catCtx.Param.LapTimeRef * WindowLapsCount;
            List<double> catLapsInWindow = new();

            // With no collected laps the window is empty, so the caller returns 0 for every step.
            if (!catlaps.Any()) return catLapsInWindow;
            foreach (ISeLap lap in catlaps)
            {
                double racetime = lap.RaceTime;
                // Both bounds are inclusive, so a lap that ends exactly at a window edge counts in
                // both adjacent windows when they share that edge.
                if (time - refLap <= racetime && racetime <= time)
                {
                    catLapsInWindow.Add(lap.Laptime);
                }
            }
            return catLapsInWindow;
        }

        private static IEnumerable<ISeLap> GetCatLaps(IEnumerable<ContextCar> carsCtx, ContextCategory catCtx, ContextGlobal globalCtx)
        {
            List<ISeLap> catlaps = new();
            foreach (ContextCar carCtx in carsCtx)
            {
                // Lap time floor below which laps are dropped: with LapTimeRef 100 and
                // DeltaOfLapTimeRef 0.1 the floor is 90, and a 90 lap is excluded by the strict
                // comparison.
                double minDanger = catCtx.Param.LapTimeRef * (1 - globalCtx.Param.DeltaOfLapTimeRef);
                if (carCtx.CarObj.Class == catCtx.Param.CategoryName)
                {
                    var carId = carCtx.CarObj.Id;
                    // A car without stored laps gives null and contributes nothing.
                    IEnumerable<ISeLap> lapsValues = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);

                    if (lapsValues != null)
                    {
                        foreach (ISeLap lap in lapsValues)
                        {
                            // Keeps only laps flagged as used, not special, with no pit entry or
                            // exit time, and slower than the floor.
                            if ((lap.IsUsed) && (!lap.IsSpecialLap) && (lap.PitInRacetime == 0) && (lap.PitOutRacetime == 0) && lap.Laptime > minDanger)
                            {
                                catlaps.Add(lap);
                            }
                        }
                    }
                }
            }
            return catlaps;
        }
    }
}
