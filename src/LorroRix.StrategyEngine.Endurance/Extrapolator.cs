using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance;

/// <summary>
/// Extrapoler of car's laps.
/// </summary>
internal static class Extrapolator
{
    /// <summary>
    /// Extrapolates future lap information for a specified car, based on the current race context.
    /// </summary>
    /// <param name="carCtx">The context representing the current state of the car, including its identifier, previous lap data, and relevant metrics used for extrapolation.</param>
    /// <param name="globalCtx">The global race context containing event-wide information required to compute race duration and lap calculations accurately.</param>
    /// <param name="newCustomValues">A list of custom values generated during race simulation.</param>
    /// <param name="lapsProxy">The proxy used to create new lap objects for assignment to the car's race selection.</param>
    /// <returns>An enumerable collection of <see cref="ISe.Model.ISeLap"/> objects representing the extrapolated laps for the specified car and race context.</returns>
    public static IEnumerable<ISeLap> ExtrapolateCar(ContextCar carCtx, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues, ISe.Proxy.ISeLapsProxy lapsProxy)
    {
        List<ISeLap> extrapolatedLaps = [];
        try
        {
            // These locals start from the car's last known lap. AddStint advances them by
            // reference, so each stint continues where the previous one ended.
            int lapNumber = carCtx.Var.LastLapNumber;
            int nbPitstop = carCtx.Var.PitstopDoneCount;
            long passingtimeMs = carCtx.Var.LastLapPassingtimeMs;
            double racetime = carCtx.Var.LastLapRacetime;
            double lastInRacetime = carCtx.Var.LastInRacetime;
            bool isFirstExtrapolatedStint = true;
            bool carFinish = carCtx.Var.IsFinalStintStarted;
            // The race counts as finished once either the time limit or the lap limit is reached,
            // whichever comes first.
            bool raceFinish = carCtx.Var.LastLapRacetime >= globalCtx.RaceDuration || carCtx.Var.LastLapNumber >= globalCtx.Param.RaceLapCount;
            // This is true when the car has already completed laps in its current stint.
            bool inLap = carCtx.Var.CurrentStintLapDoneCount > 0;
            bool isFirstEventStint = nbPitstop == 0;

            if (carFinish == false)
            {
                // The first extrapolated lap starts with a pit stop only when the car has pitted
                // before and has not yet done a lap in the current stint.
                bool pitMediumStintOnFirstLap = !isFirstEventStint && !inLap;
                // These are the laps left in the current stint, clamped to zero. For example, 30
                // total laps with 12 done gives 18. Zero adds no laps.
                int lapCountWithoutOutLap = Math.Max(0, carCtx.Var.CurrentStintTotalLapCount - carCtx.Var.CurrentStintLapDoneCount);
                AddStint(carCtx, globalCtx, extrapolatedLaps, lapsProxy, lapCountWithoutOutLap, ref lapNumber, ref passingtimeMs, ref racetime, ref nbPitstop, ref lastInRacetime, pitMediumStintOnFirstLap, false, false, isFirstExtrapolatedStint);
                isFirstExtrapolatedStint = false;

                // Each full stint begins with a pit stop on its first lap. Only the last one is
                // flagged so that its in lap can use the last in lap time.
                for (int i = 1; i <= carCtx.Var.RemainingFullStintCount; i++)
                {
                    bool lastInLap = i == carCtx.Var.RemainingFullStintCount;
                    AddStint(carCtx, globalCtx, extrapolatedLaps, lapsProxy, carCtx.Var.FullStintLapCount, ref lapNumber, ref passingtimeMs, ref racetime, ref nbPitstop, ref lastInRacetime, true, lastInLap, false, false);
                    isFirstExtrapolatedStint = false;
                }
            }

            if (raceFinish == false)
            {
                // The final stint is added whenever the race is not over. This happens even if the
                // car is already in its final stint.
                int finalStintLapCount = carCtx.Var.FinalStintLapCount;
                bool pitOutLapDone = true;
                if (carFinish)
                {
                    // When the final stint has started, only its remaining laps are added, and the
                    // first of them does not begin with a pit stop. For example, 40 final laps
                    // with 15 done leaves 25.
                    finalStintLapCount = Math.Max(0, carCtx.Var.FinalStintLapCount - carCtx.Var.CurrentStintLapDoneCount);
                    pitOutLapDone = false;
                }

                // Passing true for containsLastOutLap keeps the final stint's last lap from being
                // marked as a pit lap, so no further stop is counted.
                AddStint(carCtx, globalCtx, extrapolatedLaps, lapsProxy, finalStintLapCount, ref lapNumber, ref passingtimeMs, ref racetime, ref nbPitstop, ref lastInRacetime, pitOutLapDone, false, true, isFirstExtrapolatedStint);
            }
        }
        catch (Exception)
        {
            // The car number is logged and the exception is rethrown unchanged. Callers still get
            // the original error.
            StrategyEngineEndurance.Instance.Logger.Error("Error when extrapolate the car " + carCtx.CarObj.CarNumber);
            throw;
        }

        return extrapolatedLaps;
    }

    /// <summary>
    /// Adds stint laps to the sequence of extrapolated laps based on the current simulation context and updates stint timing and metadata.
    /// </summary>
    /// <param name="carCtx">The context of the car being simulated, including identifiers, pit stop configuration, and performance metrics.</param>
    /// <param name="globalCtx">The global race context containing event-wide parameters such as pit lane times and race lap counts.</param>
    /// <param name="extrapolatedLaps">The collection to which newly generated laps are added. This list is updated as laps are simulated.</param>
    /// <param name="lapsProxy">The proxy used for creating individual lap records in the extrapolated laps sequence.</param>
    /// <param name="lapCount">The number of laps to simulate in this stint.</param>
    /// <param name="lapNumber">The current lap number, passed by reference and updated as laps are simulated.</param>
    /// <param name="passingtimeMs">The cumulative passing time in milliseconds up to the start of the stint, passed by reference and updated as laps are simulated.</param>
    /// <param name="racetime">The cumulative race time in seconds up to the start of the stint, passed by reference and updated as laps are simulated.</param>
    /// <param name="nbPitstop">The cumulative number of pit stops up to the start of the stint, passed by reference and updated as pit stops occur in simulation.</param>
    /// <param name="lastInRacetime">The race time at which the last pit in lap occurs, passed by reference and updated as needed in simulation.</param>
    /// <param name="PitOnFirstLap">Specifies whether a pit stop occurs on the first lap of the stint.</param>
    /// <param name="containsLastInLap">Determines whether the last lap in the sequence is an 'in' lap, affecting lap timing calculations.</param>
    /// <param name="containsLastOutLap">Determines whether the last lap in the sequence is an 'out' lap, affecting lap timing calculations.</param>
    /// <param name="isFirstExtrapolatedStint">Specifies whether the current stint is the first being simulated in the sequence of extrapolated laps.</param>
    private static void AddStint(ContextCar carCtx, ContextGlobal globalCtx, List<ISeLap> extrapolatedLaps, ISe.Proxy.ISeLapsProxy lapsProxy, int lapCount, ref int lapNumber, ref long passingtimeMs, ref double racetime, ref int nbPitstop, ref double lastInRacetime, bool PitOnFirstLap = false, bool containsLastInLap = false, bool containsLastOutLap = false, bool isFirstExtrapolatedStint = false)
    {
        // A zero or negative lap count leaves every by-reference value untouched, including
        // lapNumber.
        if (lapCount > 0)
        {
            bool addLosedTime = true;
            long carId = carCtx.CarObj.Id;
            string carNumber = carCtx.CarObj.CarNumber;

            bool forceOutLap = containsLastOutLap;
            // The number is incremented first, so the new stint starts on the lap after the last
            // known one. After the loop, lapNumber equals endLapNumber.
            lapNumber++;
            int startLapNumber = lapNumber;
            int endLapNumber = startLapNumber + lapCount - 1;
            for (int iLap = startLapNumber; iLap <= endLapNumber; iLap++)
            {
                lapNumber = iLap;
                bool inLap = PitOnFirstLap == true && lapNumber == startLapNumber;
                // The last lap of each stint is the one that ends with a pit entry, except in the
                // final stint, where forceOutLap is true.
                bool outLap = iLap == endLapNumber && forceOutLap == false;

                // This is true only for the first lap of the first extrapolated stint, because
                // addLosedTime is cleared after every lap.
                bool isExtrapolatedOutLap = isFirstExtrapolatedStint && addLosedTime == true;
                double laptime = GetLaptime(carCtx, outLap, inLap, containsLastInLap, containsLastOutLap);
                if (isExtrapolatedOutLap == true)
                {
                    // Cars has already done it's out lap. We need add the losted time.
                    laptime += carCtx.Var.CurrentStintLostedTime;
                }

                // The passing time never goes backward for a negative lap time, but racetime still
                // adds the raw value.
                passingtimeMs += (long)Math.Max(laptime * 1000, 0);
                racetime += laptime;

                ISeLap newLap = lapsProxy.CreateObject();
                newLap.LapNumber = lapNumber;
                newLap.CarId = carId;
                newLap.CarNumber = carNumber;
                newLap.Laptime = laptime;
                newLap.PassingTimeMs = passingtimeMs;
                newLap.RaceTime = racetime;
                newLap.DriverId = 0;

                if (outLap)
                {
                    // A pit stop is counted on the lap that ends a stint, so NbPitStop on that lap
                    // already includes it.
                    nbPitstop++;
                    double pitInRacetime = GetPitInRacetime(carCtx, globalCtx, containsLastInLap, racetime, laptime);
                    newLap.PitInRacetime = pitInRacetime;
                    lastInRacetime = pitInRacetime;
                }

                newLap.NbPitStop = nbPitstop;

                // The pit time spans from the race time of the previous pit entry to this exit.
                // That start comes either from the previous stint's last lap or from the car's
                // stored LastInRacetime.
                if (PitOnFirstLap == true && lapNumber == startLapNumber)
                {
                    double pitOutRacetime = GetPitOutRacetime(carCtx, globalCtx, forceOutLap, racetime, laptime);
                    double pitTime = pitOutRacetime - lastInRacetime;

                    newLap.PitOutRacetime = pitOutRacetime;
                    newLap.PitTime = pitTime;
                }

                extrapolatedLaps.Add(newLap);

                // Clearing this flag ensures the current stint's lost time is added to only one
                // lap.
                addLosedTime = false;
            }
        }
    }

    /// <summary>
    /// Calculates the simulation race time at which a car enters the pit lane, based on the current race context and stint type.
    /// </summary>
    /// <remarks>The pit entry time is computed differently for the last stint and preceding stints, and
    /// depends on the configured pit position. The calculation does not include the duration of the out-lap itself,
    /// but returns the time immediately before the pit stop begins.</remarks>
    /// <param name="carCtx">
    /// The context for the car whose pit entry time is being calculated. Must not be null and should contain
    /// relevant race state and parameters.
    /// </param>
    /// <param name="globalCtx">
    /// The global race context containing race-wide parameters, such as pit lane timings. Must not be null.
    /// </param>
    /// <param name="isLastStint">
    /// Determines whether the calculation applies to the last stint of the race. Set to <see langword="true"/>
    /// if this is the final stint; otherwise, <see langword="false"/>.
    /// </param>
    /// <param name="racetime">
    /// The cumulative race time in seconds up to the current point in the simulation.
    /// </param>
    /// <param name="laptime">
    /// The duration of the lap in seconds, including the out-lap if applicable.
    /// </param>
    /// <returns>
    /// The simulation race time, in seconds, at which the car is scheduled to enter the pit lane, making sure that
    /// the driver has the required amount of time in the out lap, defined by drivers settings.
    /// </returns>
    private static double GetPitInRacetime(ContextCar carCtx, ContextGlobal globalCtx, bool isLastStint, double racetime, double laptime)
    {
        double pitInRacetime = 0;
        // The final stop can take a different amount of time from the regular stops.
        double pitstopTime = isLastStint ? carCtx.Param.LastPitstopTime : carCtx.Param.PitstopTime;

        // This works back from the end of the lap. For example, with racetime 3600, TrackOutTime
        // 20, pitstop 60 and PitlaneTime 30, the result is 3490.
        if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
        {
            // We are already in the pitlane
            pitInRacetime = racetime - carCtx.Var.TrackOutTime - pitstopTime - globalCtx.Param.PitlaneTime;
        }
        else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
        {
            // We are already in the pitlane
            pitInRacetime = racetime - pitstopTime - globalCtx.Param.PitLaneInTime;
        }
        else
        {
            // We track in the pitlane and pit straight after
            pitInRacetime = racetime - globalCtx.Param.PitLaneInTime;
        }

        return pitInRacetime;
    }

    /// <summary>
    /// Calculates the simulation race time at which the car should exit the pit, given the current race context and
    /// stint type.
    /// </summary>
    /// <remarks>The exit time is based on the car's pit position and the stint type, and applies either
    /// standard or last stint pitstop timing, as well as pit lane durations. The returned value reflects the expected
    /// race time after serving the pitstop, but before driving the out-lap.</remarks>
    /// <param name="carCtx">The context for the car, containing its pit position, timing parameters, and current race variables.</param>
    /// <param name="globalCtx">The global race context containing race-wide timing parameters such as pit lane and pit lane exit times.</param>
    /// <param name="isLastStint">true if the calculation should use the last stint's pitstop and timing parameters; otherwise, false.</param>
    /// <param name="racetime">The current race time, in seconds, at which the pit exit time is to be computed.</param>
    /// <param name="laptime">The lap time, in seconds, used to determine the pit exit duration.</param>
    /// <returns>The race time, in seconds, at which the car is expected to exit the pit.</returns>
    private static double GetPitOutRacetime(ContextCar carCtx, ContextGlobal globalCtx, bool isLastStint, double racetime, double laptime)
    {
        double pitOutRacetime = 0;
        // In this method, pitstopTime is used only by the last branch.
        double pitstopTime = isLastStint ? carCtx.Param.LastPitstopTime : carCtx.Param.PitstopTime;

        // For example, with racetime 3600 and TrackOutTime 20, the exit is at 3580.
        if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
        {
            // We are already in the pitlane
            pitOutRacetime = racetime - carCtx.Var.TrackOutTime;
        }
        else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
        {
            // We are already in the pitlane
            pitOutRacetime = racetime - laptime + globalCtx.Param.PitLaneOutTime;
        }
        else
        {
            // We track in the pitlane and pit straight after
            pitOutRacetime = racetime - laptime + pitstopTime + globalCtx.Param.PitLaneOutTime;
        }

        return pitOutRacetime;
    }

    /// <summary>
    /// Calculates the lap time for the specified car, considering whether the lap is an in lap, out lap, or a regular
    /// lap.
    /// </summary>
    /// <param name="carCtx">The context containing the car's current state and recorded lap times.</param>
    /// <param name="isInLap">A value indicating whether the lap is an in lap (entering the pit area).</param>
    /// <param name="isOutLap">A value indicating whether the lap is an out lap (exiting the pit area).</param>
    /// <param name="containsLastInLap">A value indicating whether the current lap contains the car's last recorded in lap time.</param>
    /// <param name="containsLastOutLap">A value indicating whether the current lap contains the car's last recorded out lap time.</param>
    /// <returns>The lap time as a double, representing the car's time for the specified lap type.</returns>
    private static double GetLaptime(ContextCar carCtx, bool isInLap, bool isOutLap, bool containsLastInLap, bool containsLastOutLap)
    {
        double laptime;
        // When both flags are set, the out lap time takes priority over the in lap time.
        if (isInLap & isOutLap)
        {
            laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.OutLaptime;
        }
        else if (isInLap)
        {
            laptime = containsLastInLap ? carCtx.Var.LastInLaptime : carCtx.Var.InLaptime;
        }
        else if (isOutLap)
        {
            laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.OutLaptime;
        }
        else
        {
            laptime = carCtx.Var.LapTime;
        }

        return laptime;
    }
}
