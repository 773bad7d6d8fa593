/*
 * Projects, for each car in an endurance race, how its current stint, any remaining full stints
 * and its final stint will play out, ending in a predicted finishing lap count and racetime.
 * ComputeHeuristics runs three passes over the same cars. Heuristic fills the car's VariablesCar
 * fields in a fixed order, and several getters read fields written just before them.
 * SetRaceLapCount then picks the projected winner among non-retired cars on the leading lap and
 * stores its values in the global context. AdjustHeuristic uses those winner values to give one
 * extra lap to cars projected to finish short of the winner's laps but before its time. All
 * results are written in place into carCtx.Var and globalCtx.Var.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
    /// <summary>
    /// Stateless helper: every result is written into the context objects passed in, never kept in
    /// the class.
    /// </summary>
    internal static class Heuristicor
    {
        #region Public Methods

        /// <summary>
        /// Compute all heuristics for cars and the context globaly
        /// </summary>
        /// <param name="carsCtx">Cars context</param>
        /// <param name="globalCtx">Global context</param>
        public static void ComputeHeuristics(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
        {
            // carsCtx is enumerated three times, so it must yield the same cars each time. A
            // one-shot sequence would leave the winner search and the adjustment pass with nothing
            // to read.
            foreach (var c in carsCtx)
            {
                Heuristic(c, globalCtx);
            }

            // Must run after the first pass, because the winner is chosen from every car's freshly
            // computed EndLapCount and EndRacetime.
            SetRaceLapCount(carsCtx, globalCtx);

            // Second pass adjusts every car with the global winner values now set.
            foreach (var c in carsCtx)
            {
                AdjustHeuristic(c, globalCtx);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Compute all heuristics for a car
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        private static void Heuristic(ContextCar carCtx, ContextGlobal globalCtx)
        {
            VariablesCar varCar = carCtx.Var;

            // Order matters. RemainingLaps reads TotalLapCount. EndRacetime reads RemainingLaps or
            // TotalLapCount. Duration and EndLapNumber read the values before them. FullStintCount
            // feeds FinalStintLeftTime, which feeds FinalStintLapCount, then FinalStintTime,
            // SlackTime and the two end values.
            varCar.CurrentStintTotalLapCount = GetCurrentStintTotalLapCount(carCtx, globalCtx);
            varCar.CurrentStintRemainingLaps = GetCurrentStintRemainingLaps(carCtx);
            varCar.CurrentStintEndRacetime = GetCurrentStintEndRacetime(carCtx, globalCtx);
            varCar.CurrentStintDuration = GetCurrentStintDuration(carCtx, globalCtx);
            varCar.CurrentStintEndLapNumber = GetCurrentStintEndLapNumber(carCtx);
            varCar.RemainingFullStintCount = GetRemainingFullStintCount(carCtx, globalCtx);
            varCar.FinalStintLeftTime = GetFinalStintLeftTime(carCtx, globalCtx);
            varCar.FinalStintLapCount = GetFinalStintLapCount(carCtx, globalCtx);
            varCar.FinalStintTime = GetFinalStintTime(carCtx);
            varCar.SlackTime = GetSlackTime(carCtx);
            varCar.EndLapCount = GetEndLapCount(carCtx);
            varCar.EndRacetime = GetEndRacetime(carCtx, globalCtx);
        }

        private static void AdjustHeuristic(ContextCar carCtx, ContextGlobal globalCtx)
        {
            // Both comparisons are strict and only one lap is added per call. Example: the winner
            // is projected at 300 laps and 86400 s (stored as 86399.9); a car projected at 299
            // laps ending at 86300 s becomes 300 laps ending at 86300 + LapTime.
            if ((carCtx.Var.EndLapCount < globalCtx.Var.WinnerEndLapCount) && (carCtx.Var.EndRacetime < globalCtx.Var.WinnerEndRacetime))
            {
                carCtx.Var.EndLapCount++;

                carCtx.Var.FinalStintLapCount++;
                carCtx.Var.EndRacetime += carCtx.Var.LapTime;
                carCtx.Var.FinalStintTime += carCtx.Var.LapTime;
                // Shifted by the same lap as the other end times so later readers of the context
                // see a consistent final stint.
                carCtx.Var.MinFinalInRacetime += carCtx.Var.LapTime;

                // Once the final stint has started it is the current stint, so the current stint
                // counters and times grow with it.
                if (carCtx.Var.IsFinalStintStarted)
                {
                    carCtx.Var.CurrentStintTotalLapCount++;
                    carCtx.Var.CurrentStintEndLapNumber++;

                    carCtx.Var.CurrentStintDuration += carCtx.Var.LapTime;
                    carCtx.Var.CurrentStintEndRacetime += carCtx.Var.LapTime;
                }
            }
        }

        /// <summary>
        /// Set race duration heuristic value for a car
        /// </summary>
        /// <param name="carsContext">Car context to set heurisic value</param>
        /// <param name="globalCtx">Global context</param>
        private static void SetRaceLapCount(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx)
        {
            // Sentinels: no laps, an infinitely late time and no car, so the first car on the
            // leading lap with a positive EndLapCount becomes the candidate.
            int endLapCnt = 0;
            double endRaceTime = double.MaxValue;
            var winnerCarNb = string.Empty;
            var maxCurLapNum = 0;

            foreach (var c in carsContext)
            {
                if (!c.Var.IsRetired)
                {
                    VariablesCar varCar = c.Var;

                    // A car on a later lap discards the current candidate, so only cars sharing
                    // the highest LastLapNumber compete. That car then falls into the check below.
                    if (varCar.LastLapNumber > maxCurLapNum)
                    {
                        maxCurLapNum = varCar.LastLapNumber;

                        endLapCnt = 0;
                        endRaceTime = double.MaxValue;
                        winnerCarNb = string.Empty;
                    }

                    if (varCar.LastLapNumber == maxCurLapNum)
                    {
                        // A higher projected lap count wins outright; continue skips the tie-break
                        // for this car.
                        if (varCar.EndLapCount > endLapCnt)
                        {
                            endLapCnt = varCar.EndLapCount;
                            endRaceTime = varCar.EndRacetime;
                            winnerCarNb = c.CarObj.CarNumber;
                            continue;
                        }

                        // On equal lap counts the earlier projected finish wins. With exactly
                        // equal times, the car met first keeps the title because the comparison is
                        // strict.
                        if (varCar.EndLapCount == endLapCnt)
                        {
                            if (varCar.EndRacetime < endRaceTime)
                            {
                                endRaceTime = varCar.EndRacetime;
                                winnerCarNb = c.CarObj.CarNumber;
                            }
                        }
                    }
                }
            }

            // With no non-retired car, the winner lap count stays 0 and the car number stays
            // empty.
            globalCtx.Var.WinnerEndLapCount = endLapCnt;
            globalCtx.Var.WinnerCarNumber = winnerCarNb;
            // Lowered by 0.1 s, so a car must finish at least 0.1 s before the winner's projected
            // time to receive an extra lap in AdjustHeuristic.
            globalCtx.Var.WinnerEndRacetime = endRaceTime - 0.1;
        }

        /// <summary>
        /// Get current stint total lap count
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>Current stint lap count</returns>
        private static int GetCurrentStintTotalLapCount(ContextCar carCtx, ContextGlobal globalCtx)
        {
            int ret = 0;
            // Laps that still fit in the stint time after the in-lap allowance; the time is
            // floored at zero before dividing, and one is added for the lap under way. Example:
            // StintDuration 3600, elapsed 3000, TrackInTime 30, LapTime 100 gives floor(5.7) + 1 =
            // 6.
            int maxLapCountInStint = (int)Math.Floor(Math.Max(0, carCtx.Param.StintDuration - carCtx.Var.CurrentStintTimeElapsed - carCtx.Var.TrackInTime) / carCtx.Var.LapTime) + 1;
            // Also capped by the race's remaining laps, and never negative.
            int realLapCount = Math.Max(0, Math.Min(carCtx.Var.RemainingLaps, maxLapCountInStint));
            int calcStintTotalLapMin;

            // For PIT_OUT, one lap is subtracted from the lap-done count and it alone sets the
            // minimum. Otherwise the lap under way counts while RemainingTime is positive. Once
            // time is up, the stint ends with the laps already done.
            if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
            {
                calcStintTotalLapMin = carCtx.Var.CurrentStintLapDoneCount;
                ret = realLapCount + carCtx.Var.CurrentStintLapDoneCount - 1;
            }
            else
            {
                if (carCtx.Var.RemainingTime > 0)
                {
                    calcStintTotalLapMin = carCtx.Var.CurrentStintLapDoneCount + 1;
                    ret = realLapCount + carCtx.Var.CurrentStintLapDoneCount;
                }
                else
                {
                    calcStintTotalLapMin = carCtx.Var.CurrentStintLapDoneCount;
                    ret = carCtx.Var.CurrentStintLapDoneCount;
                }
            }

            // The cap is the planned StintLapCount unless laps done already exceed it. Example:
            // done 10, real 25, StintLapCount 30 gives ret 35, cap max(11, 30) = 30, result 30.
            int stintTotalLapMin = Math.Max(calcStintTotalLapMin, carCtx.Param.StintLapCount);

            return Math.Min(ret, stintTotalLapMin);
        }

        /// <summary>
        /// Get current stint remaining laps
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <returns>Current stint remaining laps</returns>
        private static int GetCurrentStintRemainingLaps(ContextCar carCtx)
        {
            // Clamped at zero when the stint has already run past its computed length.
            return Math.Max(0, carCtx.Var.CurrentStintTotalLapCount - carCtx.Var.CurrentStintLapDoneCount);
        }

        /// <summary>
        /// Get racetime at end of current stint
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>End racetime of current stint</returns>
        private static double GetCurrentStintEndRacetime(ContextCar carCtx, ContextGlobal globalCtx)
        {
            double ret = 0.0;

            // si le stint est déjà commencé
            if (carCtx.Var.IsCurrentStintStarted)
            {
                // Stint under way: last lap time plus time lost, then every remaining lap but the
                // in-lap at LapTime, then the in-lap allowance. Example: 5000 + 0 + 3×100 + 110 =
                // 5410.
                ret = carCtx.Var.LastLapRacetime
                    + carCtx.Var.CurrentStintLostedTime
                    + (carCtx.Var.CurrentStintRemainingLaps - 1) * carCtx.Var.LapTime
                    + carCtx.Var.TrackInTime;
            }
            else
            {
                double pitStopTime;
                // Pit cost depends on where the car sits: PIT_OUT adds nothing, PIT_IN adds only
                // the pit exit time, and any other position adds the stop itself plus pit exit.
                // The last stop's duration is used once the final stint has started.
                switch (carCtx.Param.PitPosition)
                {
                    case ISePitPositionEnum.PIT_OUT:
                        pitStopTime = 0.0;
                        break;

                    case ISePitPositionEnum.PIT_IN:
                        pitStopTime = globalCtx.Param.PitLaneOutTime;
                        break;

                    default:
                        double pitStopTimeCar = carCtx.Var.IsFinalStintStarted ?
                            carCtx.Param.LastPitstopTime :
                            carCtx.Param.PitstopTime;
                        pitStopTime = globalCtx.Param.PitLaneOutTime + pitStopTimeCar;
                        break;
                }

                // Two laps are subtracted because the out-lap and in-lap are covered by
                // TrackOutTime and TrackInTime instead of LapTime.
                ret = carCtx.Var.LastLapRacetime
                    + carCtx.Var.CurrentStintLostedTime
                    + pitStopTime
                    + carCtx.Var.TrackOutTime
                    + (carCtx.Var.CurrentStintTotalLapCount - 2) * carCtx.Var.LapTime
                    + carCtx.Var.TrackInTime;
            }

            return ret;
        }

        /// <summary>
        /// Get current stint duration
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>Current stint duration</returns>
        private static double GetCurrentStintDuration(ContextCar carCtx, ContextGlobal globalCtx)
        {
            double ret = 0.0;

            // When the last lap was an in-lap, the stop and pit exit still lie ahead, so they are
            // added to the span from that lap. Otherwise the stint is measured from the last pit
            // exit.
            if ((carCtx.Var.LastLapNumber > 0) && (carCtx.Var.LastLapNumber == carCtx.Var.LastInLapNumber))
            {
                ret = carCtx.Var.CurrentStintEndRacetime - carCtx.Var.LastLapRacetime + carCtx.Param.PitstopTime + globalCtx.Param.PitLaneOutTime;
            }
            else
            {
                ret = carCtx.Var.CurrentStintEndRacetime - carCtx.Var.LastOutRacetime;
            }

            return ret;
        }

        /// <summary>
        /// Get current stint end lap number
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <returns>Current stint end lap number</returns>
        private static int GetCurrentStintEndLapNumber(ContextCar carCtx)
        {
            // Example: last lap 120 with 25 laps left ends the stint on lap 145.
            return carCtx.Var.LastLapNumber + carCtx.Var.CurrentStintRemainingLaps;
        }

        /// <summary>
        /// Get remaing number of stint
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>Remaining number of stint</returns>
        private static int GetRemainingFullStintCount(ContextCar carCtx, ContextGlobal globalCtx)
        {
            // Two limits are taken. The time limit divides the span up to MinFinalInRacetime by
            // one full cycle (stop, pitlane and stint) and adds one. The lap limit divides the
            // laps left after this stint by FullStintLapCount. The smaller wins, floored at zero.
            int stintsCountFuelChar = (int)Math.Floor((carCtx.Var.MinFinalInRacetime - carCtx.Var.CurrentStintEndRacetime) / (carCtx.Param.PitstopTime + globalCtx.Param.PitlaneTime + carCtx.Var.FullStintTime)) + 1;
            int stintsCountLapChar = (int)Math.Floor((globalCtx.Param.RaceLapCount - carCtx.Var.CurrentStintEndLapNumber) / (double)carCtx.Var.FullStintLapCount);

            return Math.Max(0, Math.Min(stintsCountFuelChar, stintsCountLapChar));
        }

        /// <summary>
        /// Get final machine time left
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>Final machine time left</returns>
        private static double GetFinalStintLeftTime(ContextCar carCtx, ContextGlobal globalCtx)
        {
            // Race time left for the final stint once the current stint, every full cycle, and the
            // last stop with its pitlane pass are removed. It may be negative when these already
            // exceed the race.
            return globalCtx.RaceDuration
                - carCtx.Var.CurrentStintEndRacetime
                - (carCtx.Var.RemainingFullStintCount * (carCtx.Param.PitstopTime + globalCtx.Param.PitlaneTime + carCtx.Var.FullStintTime))
                - carCtx.Param.LastPitstopTime
                - globalCtx.Param.PitlaneTime;
        }

        /// <summary>
        /// Get final stint lap count
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>Final stint lap count</returns>
        private static int GetFinalStintLapCount(ContextCar carCtx, ContextGlobal globalCtx)
        {
            int ret;

            if (!carCtx.Var.IsFinalStintStarted)
            {
                // Laps that fit after the out-lap allowance, plus two for the out-lap and the lap
                // in progress. This is capped by the laps the race still allows after the planned
                // stints, and never less than one.
                ret = (int)Math.Floor((carCtx.Var.FinalStintLeftTime - carCtx.Var.TrackOutTime) / carCtx.Var.LapTime + 2);
                var plannedLapCount = globalCtx.Param.RaceLapCount - carCtx.Var.CurrentStintEndLapNumber - (carCtx.Var.RemainingFullStintCount * carCtx.Param.StintLapCount);
                ret = Math.Min(ret, plannedLapCount);
                return Math.Max(ret, 1);
            }

            // Final stint running: whole laps that fit before the race ends, plus laps already
            // done and the lap under way. This is capped by the race lap count less the laps
            // completed before this stint.
            var defaultLapCount = (int)Math.Floor((globalCtx.RaceDuration - carCtx.Var.LastLapRacetime - carCtx.Var.CurrentStintLostedTime) / carCtx.Var.LapTime) + carCtx.Var.CurrentStintLapDoneCount + 1;
            var minLapCount = globalCtx.Param.RaceLapCount - (carCtx.Var.LastLapNumber - carCtx.Var.CurrentStintLapDoneCount);

            return Math.Min(defaultLapCount, minLapCount);
        }

        /// <summary>
        /// Get final stint full time
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <returns>Final stint time</returns>
        private static double GetFinalStintTime(ContextCar carCtx)
        {
            // Time already driven since the last pit exit up to the last lap, plus the laps still
            // to come at LapTime.
            if (carCtx.Var.IsFinalStintStarted && carCtx.Var.CurrentStintLapDoneCount > 0)
            {
                int currentLapDone = carCtx.Var.FinalStintLapCount - carCtx.Var.CurrentStintLapDoneCount;
                return carCtx.Var.LastLapRacetime + (currentLapDone * carCtx.Var.LapTime) - carCtx.Var.LastOutRacetime;
            }
            // Not yet under way: every lap but the out-lap at LapTime, plus the out-lap allowance.
            return ((carCtx.Var.FinalStintLapCount - 1) * carCtx.Var.LapTime) + carCtx.Var.TrackOutTime;
        }

        /// <summary>
        /// Get stint slack
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <returns>Stint slack</returns>
        private static double GetSlackTime(ContextCar carCtx)
        {
            // Positive when the final stint is shorter than a full stint; negative when it runs
            // longer.
            return carCtx.Var.FullStintTime - carCtx.Var.FinalStintTime;
        }

        /// <summary>
        /// Get end lap count
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <returns>End lap count</returns>
        private static int GetEndLapCount(ContextCar carCtx)
        {
            if (!carCtx.Var.IsFinalStintStarted)
            {
                // Laps at the end of the current stint, plus every full stint, plus the final
                // stint.
                return carCtx.Var.CurrentStintEndLapNumber + (carCtx.Var.RemainingFullStintCount * carCtx.Var.FullStintLapCount) + carCtx.Var.FinalStintLapCount;
            }

            // Laps before this final stint began, plus its projected length.
            return carCtx.Var.LastLapNumber - carCtx.Var.CurrentStintLapDoneCount + carCtx.Var.FinalStintLapCount;
        }

        /// <summary>
        /// Get end racetime
        /// </summary>
        /// <param name="carCtx">Car context</param>
        /// <param name="globalCtx">Global context</param>
        /// <returns>End racetime, ie total duration needed for the car to compensate its delay with its rivals</returns>
        private static double GetEndRacetime(ContextCar carCtx, ContextGlobal globalCtx)
        {
            if (!carCtx.Var.IsFinalStintStarted)
            {
                // Current stint end, plus each full cycle, plus the last stop with its pitlane
                // pass, plus the final stint.
                return carCtx.Var.CurrentStintEndRacetime +
                     carCtx.Var.RemainingFullStintCount *
                      (carCtx.Param.PitstopTime + globalCtx.Param.PitlaneTime + carCtx.Var.FullStintTime)
                     + carCtx.Param.LastPitstopTime + globalCtx.Param.PitlaneTime
                     + carCtx.Var.FinalStintTime;
            }
            //The [Final Stint Time] contains the track out time

            return carCtx.Var.LastOutRacetime + carCtx.Var.FinalStintTime;
        }

        public enum HeuristicMode { RaceDuration, LapCount };

        #endregion Private Methods
    }
}
