/*
 * Derives per-car race state from recorded laps and rolls the cars' latest lap race time up into
 * the global context. AnalyseCars runs AnalyseOneCar for each car. AnalyseOneCar first scans the
 * car's laps in AnalyseExistingLaps to fill last-lap, pit-in, pit-out, pit stop, retirement,
 * driver and stint figures on carCtx.Var. It then derives the current stint's lap count, elapsed
 * time and remaining time from those figures. The filter methods decide which lap times count
 * toward an average, and only the looser FilterLapsWeak is applied here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.Zenvetor.Model;

namespace LorroRix.StrategyEngine.Zenvetor
{
    internal static class Analysor
    {

        /// <summary>
        /// Sets CurrentRacetime to the largest LastLapRacetime across all cars once each car is
        /// analysed; with no cars it stays at negative infinity.
        /// </summary>
        public static void AnalyseCars(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
        {
            double lastRacetime = double.NegativeInfinity;
            foreach (var carCtx in carsCtx) {
                AnalyseOneCar(carCtx, globalCtx);
                if (carCtx.Var.LastLapRacetime > lastRacetime) {
                    lastRacetime = carCtx.Var.LastLapRacetime;
                }
            }
            globalCtx.Var.CurrentRacetime = lastRacetime;
        }
        
        /// <summary>
        /// Reads the car's laps from MngLaps and reduces them to running maxima, so most figures do
        /// not depend on the order the laps arrive in. The driver and stint sequences and the
        /// retired lap number do follow iteration order. Only finished laps (not the running lap)
        /// with a positive lap number and lap time feed the maxima.
        /// </summary>
        private static void AnalyseExistingLaps(ContextCar carCtx, ContextGlobal globalCtx)
        {
            double lastLapRacetime = 0;
            int lastLapNumber = 0;
            double lastOutRacetime = 0;
            double lastInRacetime = 0;
            int lastOutLapNumber = 0;
            int lastInLapNumber = 0;
            long lastPassingtime = 0;
            // -1 marks a car with no retired lap; it stays -1 unless some lap is flagged
            // IsRetired.
            int retiredLapNumber = -1;
            int pitstopDoneCount = 0;

            var usedLaptimes = new List<double>();


            long driverId = 0;
            // Both sequences start with a seed entry: driver id 0 and the reference tyre stint
            // count.
            carCtx.Var.DriversSequence.Add(driverId);

            int stintCount = 0;
            carCtx.Var.StintsSequence.Add(carCtx.Param.TyresStintsCountRef);

            // A missing car object or a non-positive id leaves every figure at its default, and
            // TotalAvg falls back to LapTimeRef.
            if (carCtx.CarObj != null && carCtx.CarObj.Id > 0)
            {

                long carId = carCtx.CarObj.Id;

                var currentLaps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);
                if (currentLaps != null)
                {
                    foreach (var curLap in currentLaps) {
                        if (!curLap.IsCurrentRunningLap && curLap.LapNumber > 0 && curLap.Laptime > 0) {
                            double lapRacetime = curLap.RaceTime;
                            lastLapRacetime = Math.Max(lastLapRacetime, lapRacetime);
                            lastLapNumber = Math.Max(lastLapNumber, curLap.LapNumber);
                            lastPassingtime = Math.Max(lastPassingtime, curLap.PassingTimeMs);

                            if (curLap.PitInRacetime > 0) {
                                lastInRacetime = Math.Max(lastInRacetime, curLap.PitInRacetime);
                                lastInLapNumber = Math.Max(lastInLapNumber, curLap.LapNumber);
                                // stintCount counts pit-in laps since the last detected driver
                                // change; it is pushed into StintsSequence and reset to 0 when a
                                // change is found.
                                stintCount++;
                            }
                            if (curLap.PitOutRacetime > 0) {
                                lastOutRacetime = Math.Max(lastOutRacetime, curLap.PitOutRacetime);
                                lastOutLapNumber = Math.Max(lastOutLapNumber, curLap.LapNumber);

                                // A change is detected on a pit-out lap whose driver differs from
                                // the driver of the lap visited just before it, provided at least
                                // one pit stop is recorded.
                                if (curLap.DriverId != driverId && curLap.NbPitStop > 0)
                                {
                                    carCtx.Var.LastDriverSwapStintNb = curLap.NbPitStop;
                                    carCtx.Var.DriversSequence.Add(driverId);
                                    carCtx.Var.StintsSequence.Add(stintCount);
                                    stintCount = 0;
                                }
                            }

                            pitstopDoneCount = Math.Max(pitstopDoneCount, curLap.NbPitStop);
                        }

                        if (curLap.IsRetired) {
                            retiredLapNumber = curLap.LapNumber;
                        }

                        // This check sits outside the completed-lap test, so every lap returned is
                        // offered to the filter, which relies on its own conditions.
                        if (FilterLapsWeak(carCtx, globalCtx, curLap))
                        {
                            usedLaptimes.Add(curLap.Laptime);
                        }

                        // Remembered for the driver comparison on the next lap.
                        driverId = curLap.DriverId;
                    }
                }
            }

            // Average of the filtered lap times, or the car's reference lap time when none passed.
            carCtx.Var.TotalAvg = usedLaptimes.Any() ? usedLaptimes.Average() : carCtx.Param.LapTimeRef;

            carCtx.Var.LastLapRacetime = lastLapRacetime;
            carCtx.Var.LastLapNumber = lastLapNumber;
            carCtx.Var.LastLapPassingtimeMs = lastPassingtime;

            carCtx.Var.LastInRacetime = lastInRacetime;
            carCtx.Var.LastInLapNumber = lastInLapNumber;
            carCtx.Var.LastOutRacetime = lastOutRacetime;
            carCtx.Var.LastOutLapNumber = lastOutLapNumber;

            carCtx.Var.PitstopDoneCount = pitstopDoneCount;
            carCtx.Var.RetiredLapNumber = retiredLapNumber;

        }

        private static void AnalyseOneCar(ContextCar carCtx, ContextGlobal globalCtx)
        {
            AnalyseExistingLaps(carCtx, globalCtx);
            // These derivations read the Var fields just written by AnalyseExistingLaps, so they
            // must run after it.
            carCtx.Var.CurrentStintLapDoneCount = GetCurrentStintLapDoneCount(carCtx);
            carCtx.Var.CurrentStintTimeElapsed = GetCurrentStintTimeElapsed(carCtx);

            carCtx.Var.RemainingTime = GetRemainingTime(carCtx, globalCtx);

        }

        /// <summary>
        /// Example: last lap 20 and last out lap 12 gives 20 - 12 + 1 = 9, counting the out lap. A
        /// last lap equal to the last in lap gives 0 because the car is in the pits. With laps done
        /// but no pit out yet, the count is the last lap number.
        /// </summary>
        private static int GetCurrentStintLapDoneCount(ContextCar carCtx)
        {
            int currentStintLapDoneCount;
            if (carCtx.Var.LastLapNumber == 0 && carCtx.Var.LastOutLapNumber == 0)
            {
                currentStintLapDoneCount = 0;
            }
            else if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastLapNumber == carCtx.Var.LastInLapNumber)
            {
                currentStintLapDoneCount = 0;
            }
            else if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastOutLapNumber == 0)
            {
                currentStintLapDoneCount = carCtx.Var.LastLapNumber;
            }
            else
            {
                currentStintLapDoneCount = carCtx.Var.LastLapNumber - carCtx.Var.LastOutLapNumber + 1;
            }
            return currentStintLapDoneCount;
        }

        private static double GetCurrentStintTimeElapsed(ContextCar carCtx)
        {
            double currentStintTimeElapsed;
            // Zero while the last lap is an in lap. Otherwise, a last lap at race time 5400 and a
            // last pit out at 3600 gives 1800. With no pit out, LastOutRacetime is 0 and the whole
            // race time so far is returned.
            if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastLapNumber == carCtx.Var.LastInLapNumber)
            {
                currentStintTimeElapsed = 0;
            }
            else
            {
                currentStintTimeElapsed = carCtx.Var.LastLapRacetime - carCtx.Var.LastOutRacetime;
            }
            return currentStintTimeElapsed;
        }

        private static double GetRemainingTime(ContextCar carCtx, ContextGlobal globalCtx)
        {
            // RaceDuration is the larger of the set duration and the winner's end race time, so
            // remaining time can grow after the leader finishes. It goes negative once the car's
            // last lap passes that duration.
            return globalCtx.RaceDuration - carCtx.Var.LastLapRacetime;
        }
        
        /// <summary>
        /// Keeps only clean laps: no pit in or out, not special, marked used, and strictly inside
        /// LapTimeRef times (1 ± DeltaOfLapTimeRef). For example, reference 100 and delta 0.07
        /// accept only times between 93 and 107, both excluded.
        /// </summary>
        public static bool FilterLaps(ContextCar carCtx, ContextGlobal globalCtx, ISeLap l)
        {
            bool toBeUsed = false;
            if (l.PitInRacetime == 0 &&
                l.PitOutRacetime == 0 &&
                !l.IsSpecialLap &&
                l.Laptime > (carCtx.Param.LapTimeRef * (1 - globalCtx.Param.DeltaOfLapTimeRef)) &&
                l.Laptime < (carCtx.Param.LapTimeRef * (1 + globalCtx.Param.DeltaOfLapTimeRef)) &&
                l.IsUsed)
            {
                toBeUsed = true;
            }
            return toBeUsed;
        }

        /// <summary>
        /// Same as FilterLaps but with no upper bound on lap time, so slow laps above the band
        /// still count; only laps at or below the lower bound are dropped.
        /// </summary>
        public static bool FilterLapsWeak(ContextCar carCtx, ContextGlobal globalCtx, ISeLap l)
        {
            bool toBeUsed = false;
            if (l.PitInRacetime == 0 &&
                l.PitOutRacetime == 0 &&
                !l.IsSpecialLap &&
                l.Laptime > (carCtx.Param.LapTimeRef * (1 - globalCtx.Param.DeltaOfLapTimeRef)) &&
                l.IsUsed &&
                !l.IsSpecialLap)
            {
                toBeUsed = true;
            }
            return toBeUsed;
        }

    }

}
