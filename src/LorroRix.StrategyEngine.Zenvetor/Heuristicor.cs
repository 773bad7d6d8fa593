/*
 * Projects how the rest of the race plays out for each car. It uses per-car values that
 * ParamCalculator.ComputeParam writes into ContextCar.Var, such as lap time, full stint length,
 * pit stop times and the track in and out segments. ComputeHeuristics first fills each car's
 * projection: current stint end, full stints and tyre stops left, last stint length, and projected
 * finishing lap and racetime. It then picks a projected winner into ContextGlobal.Var. Next it
 * lets every car's projection grow by at most one lap against that winner, and repeats the pick
 * and the adjustment once. Most getters read fields assigned just before them on the same Var, so
 * the order of assignments in Heuristic and AdjustHeuristic carries meaning.
 */
namespace LorroRix.StrategyEngine.Zenvetor;

internal static class Heuristicor
{
    #region enum
    public enum HeuristicMode
    {
        RaceDuration,
        LapCount
    }
    #endregion enum

    #region Public Methods

    /*******************************************************************************/
    public static void ComputeHeuristics(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
    {
        // Create/update the heuristic dictionnary for each competitor: 
        // His remaining number of stint before SC, his expected arrival before the end of race, etc...
        foreach (var c in carsCtx)
        {
            // Each car is projected on its own here; no car reads another car's values until
            // SetRaceLapCount compares them.
            Heuristic(c, globalCtx);
        }

        // Calculate winner laps and racetime.
        SetRaceLapCount(carsCtx, globalCtx);

        // For the winner estimation, we need to have first the heuristic (stint working or not), then adjust in case of 
        // the heuristics values changed and mismatch the new winner estimation. Then we will have to readjust again him 
        // to mach hid new heuristic values e.g., his stint estimation.
        foreach (var c in carsCtx)
        {
            AdjustHeuristic(c, globalCtx);
        }

        // The winner is picked again from the end values the first adjustment pass may have
        // changed, so the second pass compares against the updated winner.
        SetRaceLapCount(carsCtx, globalCtx);

        foreach (var c in carsCtx)
        {
            // The lap-adding branch of AdjustHeuristic adds at most one lap per call, so one
            // ComputeHeuristics call extends a projection by at most two laps that way.
            AdjustHeuristic(c, globalCtx);
        }
    }
    #endregion Public Methods


    #region Private Methods

    /*******************************************************************************/
    private static void Heuristic(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // Order matters: GetCurrentStintRemainingLaps reads CurrentStintTotalLapCount,
        // GetCurrentStintRemainingTime reads CurrentStintDuration, GetRemainingFullStintCount
        // reads CurrentStintEndRacetime, and GetLastPitStop reads LastStintLapCount, each assigned
        // just above it.
        VariablesCar v = carCtx.Var;
        v.CurrentStintTotalLapCount = GetCurrentStintTotalLapCount(carCtx);
        v.CurrentStintRemainingLaps = GetCurrentStintRemainingLaps(carCtx);
        v.CurrentStintDuration = GetCurrentStintDuration(carCtx, globalCtx);
        v.CurrentStintEndLapNumber = GetCurrentStintEndLapNumber(carCtx);
        v.CurrentStintRemainingTime = GetCurrentStintRemainingTime(carCtx);
        v.CurrentStintEndRacetime = GetCurrentStintEndRacetime(carCtx);
        v.RemainingFullStintCount = GetRemainingFullStintCount(carCtx, globalCtx);
        v.RemainingTyresStintCount = GetRemainingTyresPitStops(carCtx);
        v.LastStintLeftTime = GetLastStintLeftTime(carCtx, globalCtx);
        v.LastStintLapCount = GetLastStintLapCount(carCtx);
        v.LastPitStop = GetLastPitStop(carCtx);
        // With lastPitType, the in and out lap times include the LastPitStop value assigned on the
        // line above.
        v.LastInLaptime = ParamCalculator.GetInLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
        v.LastOutLaptime = ParamCalculator.GetOutLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
        v.LastStintDuration = GetLastStintDuration(carCtx);
        v.SlackTime = GetSlackTime(carCtx);
        v.EndLapCount = GetEndLapCount(carCtx);
        v.EndRacetime = GetEndRacetime(carCtx, globalCtx);
    }
    /*******************************************************************************/
    private static void AdjustHeuristic(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // A projected last stint with no laps, while the last stint has not begun, means the final
        // full stint is turned into the last stint. One full stint is dropped, floored at 0, and
        // everything derived from it is recomputed. For example, 3 full stints and 0 last-stint
        // laps become 2 full stints, and the time freed by that stint flows into LastStintLeftTime
        // and then LastStintLapCount.
        if (carCtx.Var.LastStintLapCount < 1 && !carCtx.Var.IsLastStintStarted)
        {
            carCtx.Var.RemainingFullStintCount = Math.Max(carCtx.Var.RemainingFullStintCount - 1, 0);
            carCtx.Var.RemainingTyresStintCount = GetRemainingTyresPitStops(carCtx);
            carCtx.Var.LastStintLeftTime = GetLastStintLeftTime(carCtx, globalCtx);
            carCtx.Var.LastStintLapCount = GetLastStintLapCount(carCtx);
            carCtx.Var.LastPitStop = GetLastPitStop(carCtx);
            carCtx.Var.LastInLaptime = ParamCalculator.GetInLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
            carCtx.Var.LastOutLaptime = ParamCalculator.GetOutLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
            carCtx.Var.LastStintDuration = GetLastStintDuration(carCtx);
            carCtx.Var.SlackTime = GetSlackTime(carCtx);
            carCtx.Var.EndLapCount = GetEndLapCount(carCtx);
            carCtx.Var.EndRacetime = GetEndRacetime(carCtx, globalCtx);
        }
        
        // Both conditions in each test must hold. The winner itself never counts as behind,
        // because its EndLapCount is not below its own count and its EndRacetime is above the
        // threshold that is reduced by 0.1.
        bool behindWinner = carCtx.Var.EndLapCount < globalCtx.Var.WinnerEndLapCount && carCtx.Var.EndRacetime < globalCtx.Var.WinnerEndRacetime;
        bool endsBeforeRaceLimits = globalCtx.Param.RaceDuration > carCtx.Var.EndRacetime && globalCtx.Param.RaceLapCount > carCtx.Var.EndLapCount;
        if (behindWinner || endsBeforeRaceLimits)
        {
            // One mean lap is appended to the projection, and the latest final in and out
            // racetimes move later by that same lap time.
            double lapTimeMean = ParamCalculator.MeanLapTime(carCtx);
            carCtx.Var.EndLapCount++;
            carCtx.Var.MinFinalInRacetime += lapTimeMean;
            carCtx.Var.MinFinalOutRacetime += lapTimeMean;

            carCtx.Var.LastStintLapCount++;
            // Once the last stint has begun, it is the current stint, so the added lap also
            // lengthens the current stint's counts, duration and end racetime.
            if (carCtx.Var.IsLastStintStarted)
            {
                carCtx.Var.CurrentStintTotalLapCount++;
                carCtx.Var.CurrentStintRemainingLaps++;
                carCtx.Var.CurrentStintEndLapNumber++;
                carCtx.Var.CurrentStintDuration += lapTimeMean;
                // Duration grew by lapTimeMean while the elapsed and lost times are unchanged, so
                // the remaining time also grows by lapTimeMean unless the 0 clamp applies.
                carCtx.Var.CurrentStintRemainingTime = GetCurrentStintRemainingTime(carCtx);
                carCtx.Var.CurrentStintEndRacetime += lapTimeMean;
            }
            else
            {
                // An added lap that pushes the last stint past a full stint becomes one more full
                // stint, and the last stint keeps the overflow. With FullStintLapCount 30,
                // LastStintLapCount goes from 30 to 31, RemainingFullStintCount rises by one and
                // LastStintLapCount becomes 1.
                if (carCtx.Var.LastStintLapCount > carCtx.Var.FullStintLapCount)
                {
                    carCtx.Var.RemainingFullStintCount += 1;
                    carCtx.Var.LastStintLapCount -= carCtx.Var.FullStintLapCount;
                }
            }

            // EndLapCount and LastStintLapCount are not recomputed here, so the added lap is kept.
            // GetLastStintLapCount would derive the count again from the left time.
            carCtx.Var.RemainingTyresStintCount = GetRemainingTyresPitStops(carCtx);
            carCtx.Var.LastStintLeftTime = GetLastStintLeftTime(carCtx, globalCtx);
            carCtx.Var.LastPitStop = GetLastPitStop(carCtx);
            carCtx.Var.LastInLaptime = ParamCalculator.GetInLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
            carCtx.Var.LastOutLaptime = ParamCalculator.GetOutLaptime(carCtx, globalCtx, ParamCalculator.lastPitType);
            carCtx.Var.LastStintDuration = GetLastStintDuration(carCtx);
            carCtx.Var.SlackTime = GetSlackTime(carCtx);
            carCtx.Var.EndRacetime = GetEndRacetime(carCtx, globalCtx);
        }
    }
    /*******************************************************************************/
    private static void SetRaceLapCount(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
    {
        //First, we get the winner by searching the lowest racetime of the car with the most laps done.
        int winnerEndLapCount = 0;
        // double.MaxValue lets the first car at the leading lap count win the time comparison.
        double winnerEndRacetime = double.MaxValue;
        string winnerCarNumber = string.Empty;
        int lastLapNumber = 0;

        foreach (ContextCar c in carsCtx)
        {
            // Retired cars never become the projected winner.
            if (!c.Var.IsRetired)
            {
                VariablesCar v = c.Var;

                // Only cars with the highest LastLapNumber seen so far compete, and finding a car
                // further ahead resets the candidate. For example, car A at lap 50 projecting 100
                // laps is replaced by car B at lap 51 projecting 98 laps, if B comes later in the
                // sequence.
                if (v.LastLapNumber > lastLapNumber)
                {
                    lastLapNumber = v.LastLapNumber;

                    winnerEndLapCount = 0;
                    winnerEndRacetime = double.MaxValue;
                    winnerCarNumber = string.Empty;
                }

                if (v.LastLapNumber == lastLapNumber)
                {
                    // Among the leading cars, the most projected laps wins. A tie is broken by the
                    // lower EndRacetime, and on an exact tie the first car seen stays.
                    if (v.EndLapCount > winnerEndLapCount)
                    {
                        winnerEndLapCount = v.EndLapCount;
                        winnerEndRacetime = v.EndRacetime;
                        winnerCarNumber = c.CarObj.CarNumber;
                    }
                    else if (v.EndLapCount == winnerEndLapCount && v.EndRacetime < winnerEndRacetime)
                    {
                        winnerEndRacetime = v.EndRacetime;
                        winnerCarNumber = c.CarObj.CarNumber;
                    }
                }
            }
        }
        // With no non-retired car, the winner is 0 laps and an empty car number, and the racetime
        // stays double.MaxValue, because subtracting 0.1 does not change it.
        globalCtx.Var.WinnerEndLapCount = winnerEndLapCount;
        globalCtx.Var.WinnerCarNumber = winnerCarNumber;
        globalCtx.Var.WinnerEndRacetime = winnerEndRacetime-0.1; // -100ms: we are suppose to cross the finish line before for bonus.
    }
    /*******************************************************************************/
    /// <summary>
    /// Number of laps for this stint
    /// </summary>
    /// <param name="carCtx">Car</param>
    /// <returns></returns>
    /*******************************************************************************/
    private static int GetCurrentStintTotalLapCount(ContextCar carCtx)
    {
        // Laps already done in this stint plus the laps that fit before the end, capped at one
        // full stint. With 10 done, 12 remaining and FullStintLapCount 30, the result is 22; with
        // 40 remaining, it is 30.
        return Math.Min(carCtx.Var.RemainingLaps + carCtx.Var.CurrentStintLapDoneCount, carCtx.Var.FullStintLapCount);
    }
    /*******************************************************************************/
    private static int GetCurrentStintRemainingLaps(ContextCar carCtx)
    {
        // Floored at 0 for a stint that has already run more laps than its computed total.
        return Math.Max(0, (carCtx.Var.CurrentStintTotalLapCount - carCtx.Var.CurrentStintLapDoneCount));
    }
    /*******************************************************************************/
    /// <summary>
    /// Current stint duration
    /// </summary>
    /// <param name="carCtx"></param>
    /// <param name="globalCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static double GetCurrentStintDuration(ContextCar carCtx, ContextGlobal globalCtx)
    {
        double lapTimeMean = ParamCalculator.MeanLapTime(carCtx);
        double timeToStintEnd;
        // No laps left leaves only the time lost past the expected crossing of the current lap.
        if (carCtx.Var.CurrentStintRemainingLaps == 0)
        {
            timeToStintEnd = carCtx.Var.CurrentStintLostedTime;
        }
        else if (carCtx.Var.IsLastStintStarted)
        {
            // With the last stint begun and no lap done, the first lap is counted as the out
            // segment TrackOutTime. The remaining laps use Var.LapTime rather than the
            // driver-weighted mean.
            if (carCtx.Var.CurrentStintLapDoneCount == 0)
            {
                timeToStintEnd = (carCtx.Var.CurrentStintTotalLapCount - 1) * carCtx.Var.LapTime + carCtx.Var.TrackOutTime + carCtx.Var.CurrentStintLostedTime;
            }
            else
            {
                timeToStintEnd = (carCtx.Var.CurrentStintRemainingLaps) * carCtx.Var.LapTime + carCtx.Var.CurrentStintLostedTime;
            }
        }
        else if (carCtx.Var.CurrentStintRemainingLaps == carCtx.Var.FullStintLapCount)
        {
            // A fresh full stint on PIT_OUT counts total-1 whole laps plus both the out and in
            // segments; other pit positions count total-2 whole laps.
            if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
            {
                timeToStintEnd = (carCtx.Var.CurrentStintTotalLapCount - 1) * lapTimeMean + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime + carCtx.Var.CurrentStintLostedTime;
            }
            else
            {
                timeToStintEnd = (carCtx.Var.CurrentStintTotalLapCount - 2) * lapTimeMean + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime + carCtx.Var.CurrentStintLostedTime;
            }
        }
        else if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            // A stint in progress counts the laps not yet done plus the in segment. For example,
            // 20 total and 18 done at a mean of 100, with TrackInTime 40 and lost time 5, gives
            // 245.
            timeToStintEnd = (carCtx.Var.CurrentStintTotalLapCount - carCtx.Var.CurrentStintLapDoneCount) * lapTimeMean + carCtx.Var.TrackInTime + carCtx.Var.CurrentStintLostedTime;
        }
        else
        {
            timeToStintEnd = (carCtx.Var.CurrentStintTotalLapCount - 1 - carCtx.Var.CurrentStintLapDoneCount) * lapTimeMean + carCtx.Var.TrackInTime + carCtx.Var.CurrentStintLostedTime;
        }
        // Adding the elapsed time makes the result the whole stint length, not just what is left
        // of it.
        return timeToStintEnd + carCtx.Var.CurrentStintTimeElapsed;
    }
    /*******************************************************************************/
    /// <summary>
    /// Current stint remaining time
    /// </summary>
    /// <param name="carCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static double GetCurrentStintRemainingTime(ContextCar carCtx)
    {
        // Removes the elapsed and lost parts that GetCurrentStintDuration added, floored at 0.
        double ret = carCtx.Var.CurrentStintDuration - carCtx.Var.CurrentStintTimeElapsed - carCtx.Var.CurrentStintLostedTime;
        return Math.Max(0, ret);
    }
    /*******************************************************************************/
    /// <summary>
    /// Estimation of the stint end lap number
    /// </summary>
    /// <param name="carCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static int GetCurrentStintEndLapNumber(ContextCar carCtx)
    {
        return carCtx.Var.LastLapNumber + carCtx.Var.CurrentStintRemainingLaps;
    }
    /*******************************************************************************/
    /// <summary>
    /// Estimation of the stint end time
    /// </summary>
    /// <param name="carCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static double GetCurrentStintEndRacetime(ContextCar carCtx)
    {
        // The last lap's racetime plus the part of the stint not yet elapsed; lost time stays
        // included because the duration contains it.
        return carCtx.Var.LastLapRacetime + carCtx.Var.CurrentStintDuration - carCtx.Var.CurrentStintTimeElapsed;
    }
    /*******************************************************************************/
    /// <summary>
    /// Number of stint to reach the end of the race.
    /// </summary>
    /// <param name="carCtx"></param>
    /// <param name="globalCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static int GetRemainingFullStintCount(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // A started last stint means no full stint remains.
        if (carCtx.Var.IsLastStintStarted) 
            return 0;

        // Average stop time over one tyre cycle: one tyre stop and TyresStintsCount-1 fuel stops.
        // With TyresPitStop 60, FuelPitStop 40 and 3 stints per set, this is (60+80)/3, about
        // 46.7.
        double pitMeanDuration = (carCtx.Var.TyresPitStop + (carCtx.Var.TyresStintsCount - 1) * carCtx.Var.FuelPitStop) / carCtx.Var.TyresStintsCount;
        // Counts how many full stint cycles, each made of stop, pit lane and driving, fit between
        // the end of the current stint and the latest final in time, plus one. A 7000 gap over a
        // cycle of 46.7+60+3000 gives floor(2.25)+1 = 3. A gap of minus half a cycle gives
        // floor(-0.5)+1 = 0.
        int ret = (int)Math.Floor((carCtx.Var.MinFinalInRacetime - carCtx.Var.CurrentStintEndRacetime) /
            (pitMeanDuration + globalCtx.Param.PitlaneTime + carCtx.Var.FullStintDuration)) + 1;

        return Math.Max(ret, 0);
    }
    /*******************************************************************************/
    /// <summary>
    /// Number of pit stop with tyre change to reach the end of the race.
    /// </summary>
    /// <param name="carCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static int GetRemainingTyresPitStops(ContextCar carCtx)
    {
        if (carCtx.Var.IsLastStintStarted || carCtx.Var.RemainingFullStintCount == 0)
            return 0;

        // Stints driven since the last tyre stop plus the stints still to come, divided by stints
        // per tyre set and capped at the remaining stints. For example, 5 stops done, last tyres
        // at 3, 4 to come and 3 per set gives floor(6/3) = 2.
        int t = (int)Math.Floor((double)(carCtx.Var.PitstopDoneCount - carCtx.Var.LastTyresPitStopStint + carCtx.Var.RemainingFullStintCount) / carCtx.Var.TyresStintsCount);
        int ret = Math.Min(t, carCtx.Var.RemainingFullStintCount);

        return Math.Max(ret, 0);
    }
    /*******************************************************************************/
    private static double GetLastStintLeftTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // In the last stint, the car's own remaining race time is used directly.
        if (carCtx.Var.IsLastStintStarted)
        {
            return Math.Max(0, carCtx.Var.RemainingTime);
        }
        // Race duration minus the current stint end, every remaining full stint's pit lane and
        // driving time, the tyre stops, the fuel stops for the other stints, the final stop and
        // its pit lane pass, floored at 0.
        return Math.Max(globalCtx.RaceDuration - carCtx.Var.CurrentStintEndRacetime
             - carCtx.Var.RemainingFullStintCount * (globalCtx.Param.PitlaneTime + carCtx.Var.FullStintDuration)
             - carCtx.Var.RemainingTyresStintCount * carCtx.Var.TyresPitStop
             - (carCtx.Var.RemainingFullStintCount - carCtx.Var.RemainingTyresStintCount) * carCtx.Var.FuelPitStop
             - carCtx.Var.LastPitStop
             - globalCtx.Param.PitlaneTime, 0);
    }
    /*******************************************************************************/
    private static int GetLastStintLapCount(ContextCar carCtx)
    {
        // A started last stint is the current stint, so its lap total is already known.
        double lapTimeMean = ParamCalculator.MeanLapTime(carCtx);
        if (carCtx.Var.IsLastStintStarted)
        {
            return carCtx.Var.CurrentStintTotalLapCount;
        }
        // Whole mean laps that fit after the out segment, plus one for the lap that is running at
        // the end. With 950 left, TrackOutTime 50 and a mean of 100, this gives floor(9)+1 = 10.
        // With 0 left it gives floor(-0.5)+1 = 0, which triggers the first branch of
        // AdjustHeuristic.
        return (int)Math.Floor((carCtx.Var.LastStintLeftTime - carCtx.Var.TrackOutTime) / lapTimeMean) + 1;
    }
    /*******************************************************************************/
    private static double GetLastPitStop(ContextCar carCtx)
    {
        // Auto scales the refuel time per lap by the last stint's laps, so LastStintLapCount must
        // be set first. Manual uses its value only if positive, and any other choice uses the
        // reference.
        if (carCtx.Param.LastPitStopChoice == "Auto")
        {
            return carCtx.Var.RefuelTime > 0 ? carCtx.Var.LastStintLapCount * carCtx.Var.RefuelTime : carCtx.Param.LastPitStopRef;
        }
        if (carCtx.Param.LastPitStopChoice == "Manual")
        {
            return carCtx.Param.LastPitStopManual > 0 ? carCtx.Param.LastPitStopManual : carCtx.Param.LastPitStopRef;
        }
        return carCtx.Param.LastPitStopRef;
    }
    /*******************************************************************************/
    private static double GetLastStintDuration(ContextCar carCtx)
    {
        double lapTimeMean = ParamCalculator.MeanLapTime(carCtx);
        // The first lap is the out segment and the rest are mean laps; zero or negative laps give
        // 0.
        return carCtx.Var.LastStintLapCount <= 0 ? 0 : (carCtx.Var.LastStintLapCount-1) * lapTimeMean + carCtx.Var.TrackOutTime;
    }
    /*******************************************************************************/
    private static double GetSlackTime(ContextCar carCtx)
    {
        // How much shorter the last stint is than a full stint, never negative.
        return Math.Max(0, carCtx.Var.FullStintDuration - carCtx.Var.LastStintDuration);
    }
    /*******************************************************************************/
    private static int GetEndLapCount(ContextCar carCtx)
    {
        if (carCtx.Var.IsLastStintStarted)
        {
            // LastLapNumber minus the laps done in this stint is the lap where the last stint
            // began; its lap count is added to that.
            return carCtx.Var.LastLapNumber - carCtx.Var.CurrentStintLapDoneCount + carCtx.Var.LastStintLapCount;
        }
        // Example: a current stint ending at lap 40, 2 full stints of 30 and a last stint of 12
        // give 112.
        return carCtx.Var.CurrentStintEndLapNumber + carCtx.Var.RemainingFullStintCount * carCtx.Var.FullStintLapCount + carCtx.Var.LastStintLapCount;
    }
    /*******************************************************************************/
    /// <summary>
    /// Estimation of car arrival before the end of the race
    /// </summary>
    /// <param name="carCtx"></param>
    /// <param name="globalCtx"></param>
    /// <returns></returns>
    /*******************************************************************************/
    private static double GetEndRacetime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // When the latest pit entry is later than the latest pit exit, the last stint is timed
        // from that entry plus the final stop and the pit lane in time.
        if (carCtx.Var.IsLastStintStarted && carCtx.Var.LastInRacetime > carCtx.Var.LastOutRacetime)
        {
            return carCtx.Var.LastInRacetime + carCtx.Var.LastPitStop + globalCtx.Param.PitLaneInTime + carCtx.Var.LastStintDuration;
        }
        if (carCtx.Var.IsLastStintStarted)
        {
            return carCtx.Var.LastOutRacetime + carCtx.Var.LastStintDuration;
        }
        // Same terms as GetLastStintLeftTime, added instead of subtracted, plus the last stint
        // duration. With equal field values and no clamp, this equals RaceDuration -
        // LastStintLeftTime + LastStintDuration.
        return carCtx.Var.CurrentStintEndRacetime + carCtx.Var.RemainingFullStintCount * (globalCtx.Param.PitlaneTime + carCtx.Var.FullStintDuration)
             + carCtx.Var.RemainingTyresStintCount * carCtx.Var.TyresPitStop
             + (carCtx.Var.RemainingFullStintCount - carCtx.Var.RemainingTyresStintCount) * carCtx.Var.FuelPitStop
             + carCtx.Var.LastPitStop + globalCtx.Param.PitlaneTime + carCtx.Var.LastStintDuration;
    }
    #endregion Private Methods
}
