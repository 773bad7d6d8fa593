/*
 * Builds the predicted laps of one car from its last recorded lap to the end of the race, then
 * adds the predicted driving time to each driver's total. ExtrapolateCar lays out up to three
 * phases through AddStint: the rest of the current stint, the remaining full stints, and a final
 * stint run to the race end. AddStint passes the lap number, passing time, race time, stop count,
 * last pit-in time, tyre and swap stint numbers, current driver and driver sequence by reference,
 * so each call continues where the previous one stopped. GetCurrentDriver and GetDriverByOrder
 * choose the driver, GetLaptime gives the lap time, and GetPitInRacetime, GetPitOutRacetime and
 * GetPitStop give the pit timings.
 */
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.StrategyEngine.Zenvetor.Model;
using System;

namespace LorroRix.StrategyEngine.Zenvetor
{
    /*
    This class extrapolates the laps from the last received lap through to the end of the race,
    taking stints, pitstops, drivers order and drivers driving time limit into account.
    It doesn't take custom events into account.
    */

    internal static class Extrapolator
    {
        /// <summary>
        /// A retired car produces no laps but still goes through AddDrivingTime. Any exception
        /// during extrapolation is logged with the car number and rethrown unchanged.
        /// </summary>
        public static IEnumerable<ISeLap> ExtrapolateCar(
            ContextCar carCtx,
            ContextGlobal globalCtx,
            List<ISeCustomValue> newCustomValues,
            ISeLapsProxy lapsProxy)
        {
            List<ISeLap> mergedLaps = [];

            if (!carCtx.Var.IsRetired)
            {
                try
                {
                    int currentLapNumber = carCtx.Var.LastLapNumber;
                    int currentNbPitstop = carCtx.Var.PitstopDoneCount;
                    long currentPassingtimeMs = carCtx.Var.LastLapPassingtimeMs;
                    double currentRacetime = carCtx.Var.LastLapRacetime;
                    bool isFirstExtrapolatedStint = true;
                    double currentInRacetime = carCtx.Var.LastInRacetime;
                    bool containsLastOutLap = carCtx.Var.IsLastStintStarted;
                    // When the last lap already reached the race duration or the race lap count,
                    // the final stint is skipped.
                    bool hasCarRetired = carCtx.Var.LastLapRacetime >= globalCtx.RaceDuration || carCtx.Var.LastLapNumber >= globalCtx.Param.RaceLapCount;
                    // With PIT_OUT this holds for any non-negative count of laps done in the
                    // stint; otherwise at least one lap must be done.
                    bool hasProcessedOutLap = carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT ? carCtx.Var.CurrentStintLapDoneCount >= 0 : carCtx.Var.CurrentStintLapDoneCount > 0;
                    // True only while the car has made no pit stop yet.
                    bool hasPitted = currentNbPitstop == 0;
                    int lastTyresChangeStintNb = carCtx.Var.LastTyresPitStopStint;
                    int lastDriverSwapStintNb = carCtx.Var.LastDriverSwapStintNb;
                    List<long> driversSequence = carCtx.Var.DriversSequence;
                    // The sequence must hold at least one entry. Its last entry becomes the
                    // starting driver, and the oldest entry is dropped before AddStint appends new
                    // swaps.
                    long previousDriver = driversSequence[^1];
                    driversSequence.RemoveAt(0);

                    if (!containsLastOutLap) // When it's the last lap, the driver doesn't change and the car takes it in the middle of a stint
                    {
                        // True when the car has pitted and the current stint has no processed
                        // out-lap. It goes into the PitOnFirstLap position, so the first
                        // extrapolated lap then becomes an out-lap.
                        bool containsLastInLap = !hasPitted && !hasProcessedOutLap;
                        // Example: a stint of 30 laps with 22 done leaves 8; an overrun stint
                        // gives 0, and AddStint then adds nothing.
                        int lapCount = Math.Max(0, carCtx.Var.CurrentStintTotalLapCount - carCtx.Var.CurrentStintLapDoneCount);

                        // The trailing flags map by position to PitOnFirstLap, containsLastInLap,
                        // containsLastOutLap and isFirstExtrapolatedStint.
                        AddStint(carCtx, globalCtx, mergedLaps, lapsProxy,
                        lapCount, ref currentLapNumber, ref currentPassingtimeMs, ref currentRacetime,
                        ref currentNbPitstop, ref currentInRacetime, ref lastTyresChangeStintNb, ref lastDriverSwapStintNb, ref previousDriver, ref driversSequence,
                        containsLastInLap, false, false, isFirstExtrapolatedStint);
                        // The flag is only cleared when laps were produced, so the lost time and
                        // the driver carry-over go to the first stint that yields laps.
                        if (lapCount > 0)
                        {
                            isFirstExtrapolatedStint = false;
                        }

                        // Every full stint starts with an out-lap. Only the last one sets
                        // containsLastInLap, which selects LastInLaptime for its in-lap and,
                        // unless the pit position is PIT_OUT, LastPitStop for its pit-in time.
                        for (int j = 1; j <= carCtx.Var.RemainingFullStintCount; j++)
                        {
                            bool isLastFullStint = j == carCtx.Var.RemainingFullStintCount;

                            AddStint(carCtx, globalCtx, mergedLaps, lapsProxy,
                            carCtx.Var.FullStintLapCount, ref currentLapNumber, ref currentPassingtimeMs, ref currentRacetime,
                            ref currentNbPitstop, ref currentInRacetime, ref lastTyresChangeStintNb, ref lastDriverSwapStintNb, ref previousDriver, ref driversSequence,
                            true, isLastFullStint, false, isFirstExtrapolatedStint);
                            isFirstExtrapolatedStint = false;
                        }
                    }

                    // If the car hasn't already done enough lap to finish the race
                    if (!hasCarRetired)
                    {
                        int lastStintLapCount = carCtx.Var.LastStintLapCount; // Stint length of the last stint extrapolated
                        // Passed in the PitOnFirstLap position, so the final stint opens with an
                        // out-lap unless it is the current stint with fewer laps left than its
                        // total. Its containsLastOutLap flag means that, outside PIT_OUT, no
                        // in-lap is created.
                        bool containsLastInLap = true;

                        if (containsLastOutLap) // Change the stint length == number of lap left if the car has done more lap in this stint than the average stint length
                        {
                            // Example: a last stint of 25 laps with 10 already done leaves 15.
                            lastStintLapCount = Math.Max(0, carCtx.Var.LastStintLapCount - carCtx.Var.CurrentStintLapDoneCount);
                            if (lastStintLapCount < carCtx.Var.CurrentStintTotalLapCount) // if it's not the last lap in this stint the car needs an inlap, cars can make pitstop on the first lap on the track, lap with count 0 would be possible
                            {
                                containsLastInLap = false;
                            }
                        }

                        // Extrapolates the last lap until the race end
                        AddStint(carCtx, globalCtx, mergedLaps, lapsProxy,
                        lastStintLapCount, ref currentLapNumber, ref currentPassingtimeMs, ref currentRacetime,
                        ref currentNbPitstop, ref currentInRacetime, ref lastTyresChangeStintNb, ref lastDriverSwapStintNb, ref previousDriver, ref driversSequence,
                        containsLastInLap, false, true, isFirstExtrapolatedStint);
                    }
                }
                catch (Exception)
                {
                    StrategyEngineZenvetor.Instance.Logger.Error("Error when extrapolate the car " + carCtx.CarObj.CarNumber);
                    throw;
                }
            }

            // For a retired car the list is empty, so nothing is added.
            AddDrivingTime(carCtx, globalCtx, mergedLaps);

            return mergedLaps;
        }

        /// <summary>
        /// Does nothing when lapCount is zero or less, and leaves every ref value unchanged.
        /// Otherwise it appends up to lapCount laps numbered on from the last lap and updates the
        /// ref values so the next call continues from there.
        /// </summary>
        private static void AddStint(ContextCar carCtx, ContextGlobal globalCtx,
        List<ISeLap> extrapolatedLaps, ISeLapsProxy lapsProxy,
        int lapCount, ref int lapNumber, ref long passingtimeMs, ref double racetime,
        ref int nbPitstop, ref double lastInRacetime, ref int lastTyresChangeStintNb, ref int lastDriverSwapStintNb, ref long previousDriver, ref List<long> driversSequence,
        bool PitOnFirstLap = false, bool containsLastInLap = false, bool containsLastOutLap = false, bool isFirstExtrapolatedStint = false)
        {
            if (lapCount > 0)
            {
                bool firstLapOfStint = true;
                long carId = carCtx.CarObj.Id;
                string carNumber = carCtx.CarObj.CarNumber;
                // A swap is due when the stop count still equals the count recorded at the last
                // swap, which happens right after a driver was appended at the end of the previous
                // stint.
                bool hasSwappedDriver = nbPitstop == lastDriverSwapStintNb;
                long driverId = GetCurrentDriver(carCtx, driversSequence, isFirstExtrapolatedStint, hasSwappedDriver, previousDriver);
                previousDriver = driverId;
                // Tyres change every TyresStintsCount stops after the last change, and at each
                // driver swap. Example: TyresStintsCount 2, a last change at stop 3 and 5 stops
                // done give a change, and 5 becomes the new reference.
                bool hasChangedTyres = nbPitstop == carCtx.Var.TyresStintsCount + lastTyresChangeStintNb || hasSwappedDriver;
                if (hasChangedTyres)
                {
                    lastTyresChangeStintNb = nbPitstop;
                }
                bool isFixedPitPosition = carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT;
                lapNumber++;
                int firstLapNumber = lapNumber;

                // Covers lap numbers firstLapNumber through firstLapNumber + lapCount - 1. For example, with a last lap of
                // 50 and lapCount 3, laps 51, 52 and 53 are produced.
                for (int lastLapNumber = firstLapNumber + lapCount - 1, newLapNumber = firstLapNumber; newLapNumber <= lastLapNumber; newLapNumber++)
                {
                    lapNumber = newLapNumber;
                    // Only the first lap of a stint started with PitOnFirstLap is an out-lap.
                    bool isOutLap = PitOnFirstLap && lapNumber == firstLapNumber;
                    // With PIT_OUT, the in-lap and the out-lap are the same lap; otherwise the
                    // stint's last lap is the in-lap, except in a stint that runs to the race end.
                    bool isInLap = isFixedPitPosition ? isOutLap : newLapNumber == lastLapNumber && !containsLastOutLap;
                    bool isFirstLap = isFirstExtrapolatedStint && firstLapOfStint;
                    double laptime = GetLaptime(carCtx, isInLap, isOutLap, containsLastInLap, containsLastOutLap, hasChangedTyres, driverId);

                    // The time already lost in the current stint is added once, to the very first
                    // extrapolated lap.
                    if (isFirstLap)
                    {
                        laptime += carCtx.Var.CurrentStintLostedTime;
                    }

                    // Passing time is kept in milliseconds, and a negative lap time adds 0 ms
                    // while race time takes the lap time as it is. Example: 101.25 s adds 101250
                    // ms.
                    passingtimeMs += (long)Math.Max(laptime * 1000, 0);
                    racetime += laptime;

                    ISeLap iLap = lapsProxy.CreateObject();
                    iLap.IsUsed = true;
                    iLap.LapNumber = lapNumber;
                    iLap.CarId = carId;
                    iLap.CarNumber = carNumber;
                    iLap.Laptime = laptime;
                    iLap.PassingTimeMs = passingtimeMs;
                    iLap.RaceTime = racetime;

                    iLap.DriverId = driverId;
                    iLap.DriverName = carCtx.CarObj.GetDriverName(driverId);

                    // The stop counter rises before NbPitStop is stored, so an in-lap already
                    // carries the new count, and pit laps are marked unused.
                    if (isInLap)
                    {
                        nbPitstop++;
                        // For PIT_OUT the last-stint choice follows containsLastOutLap; otherwise
                        // it follows containsLastInLap.
                        double pitInTime = GetPitInRacetime(carCtx, globalCtx, isFixedPitPosition ? containsLastOutLap : containsLastInLap, racetime, laptime, hasChangedTyres);
                        iLap.PitInRacetime = pitInTime;
                        lastInRacetime = pitInTime;
                        iLap.IsUsed = false;
                    }
                    iLap.NbPitStop = nbPitstop;

                    if (PitOnFirstLap && lapNumber == firstLapNumber) // out lap in case of position fixed time control
                    {
                        double pitOutTime = GetPitOutRacetime(carCtx, globalCtx, containsLastOutLap, racetime, laptime, hasChangedTyres);
                        iLap.PitOutRacetime = pitOutTime;
                        // Pit time is measured from the latest pit-in: the previous stint's
                        // in-lap, the context's last value when none was extrapolated, or, for
                        // PIT_OUT, the pit-in set on this same lap.
                        iLap.PitTime = Math.Abs(pitOutTime - lastInRacetime);
                        iLap.IsUsed = false;
                    }

                    extrapolatedLaps.Add(iLap);
                    firstLapOfStint = false;

                    // Stops early only once race time is past both the winner's end time and the
                    // race duration.
                    if (racetime > globalCtx.Var.WinnerEndRacetime && racetime > globalCtx.Param.RaceDuration)
                    {
                        break;
                    }
                }

                // Once the driver has done NbConsecutiveStint stints since the last swap, the
                // driver is appended to the sequence and the swap point moves to the current stop
                // count. Example: a swap at stop 2, NbConsecutiveStint 2 and 4 stops done give an
                // append and a swap point of 4, so the next stint sees a swap.
                if (carCtx.ExtendedDriversInfo.ContainsKey(driverId) && nbPitstop >= lastDriverSwapStintNb + carCtx.ExtendedDriversInfo[driverId].NbConsecutiveStint)
                {
                    driversSequence.Add(driverId);
                    lastDriverSwapStintNb = nbPitstop;
                }
            }
        }

        /// <summary>
        /// Works back from the race time at the end of the in-lap. Example for PIT_IN: race time
        /// 3700, a 60 s stop and a pit lane in time of 15 give 3625. PIT_OUT also takes off the
        /// track-out time and the pit lane time, while any other position only takes off the pit
        /// lane in time.
        /// </summary>
        private static double GetPitInRacetime(
            ContextCar carCtx,
            ContextGlobal globalCtx,
            bool isLastStint,
            double racetime,
            double laptime,
            bool isTyresPitStop)
        {
            double pitInTime;
            double pitStopDuration = GetPitStop(carCtx, isLastStint, isTyresPitStop);
            if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
            {
                pitInTime = racetime - carCtx.Var.TrackOutTime - pitStopDuration - globalCtx.Param.PitlaneTime;
            }
            else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
            {
                pitInTime = racetime - pitStopDuration - globalCtx.Param.PitLaneInTime;
            }
            else
            {
                pitInTime = racetime - globalCtx.Param.PitLaneInTime;
            }

            return pitInTime;
        }

        /// <summary>
        /// Example for a position other than PIT_OUT and PIT_IN: race time 3800 and lap time 120
        /// put the lap start at 3680, and adding a 60 s stop and a 20 s pit lane out time gives
        /// 3760.
        /// </summary>
        private static double GetPitOutRacetime(
            ContextCar carCtx,
            ContextGlobal globalCtx,
            bool isLastStint,
            double racetime,
            double laptime,
            bool isTyresPitStop)
        {
            double pitOutTime;
            double pitStopDuration = GetPitStop(carCtx, isLastStint, isTyresPitStop);

            if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
            {
                pitOutTime = racetime - carCtx.Var.TrackOutTime; // retrieve the track out time on the new tyres
            }
            else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
            {
                pitOutTime = racetime - laptime + globalCtx.Param.PitLaneOutTime; // Subtract inlap time and add pit lane out time
            }
            else
            {
                pitOutTime = racetime - laptime + pitStopDuration + globalCtx.Param.PitLaneOutTime;
            }

            return pitOutTime;
        }
        /// <summary>
        /// The last-stint duration takes priority over the tyre stop, which in turn takes priority
        /// over the fuel stop.
        /// </summary>
        private static double GetPitStop(ContextCar carCtx, bool isLastStint, bool isTyresPitStop)
        {
            double pitStopDuration;

            if (isLastStint)
            {
                pitStopDuration = carCtx.Var.LastPitStop;
            }
            else if (isTyresPitStop)
            {
                pitStopDuration = carCtx.Var.TyresPitStop;
            }
            else
            {
                pitStopDuration = carCtx.Var.FuelPitStop;
            }

            return pitStopDuration;
        }

        /// <summary>
        /// A lap that is both in-lap and out-lap uses the out-lap values, an in-lap the in-lap
        /// values, an out-lap the out-lap values, and any other lap uses LapTime. The tyre or fuel
        /// variant follows isTyresPitStop, and the Last values replace it when the matching last
        /// flag is set. A listed driver's Pace is added, for example 100.0 + 0.4 = 100.4; a driver
        /// missing from ExtendedDriversInfo gets the base time.
        /// </summary>
        private static double GetLaptime(ContextCar carCtx, bool isInLap, bool isOutLap, bool containsLastInLap, bool containsLastOutLap, bool isTyresPitStop, long driverId)
        {
            double laptime;

            if (carCtx.ExtendedDriversInfo.ContainsKey(driverId))
            {
                double driverPace = carCtx.ExtendedDriversInfo[driverId].Pace;

                if (isTyresPitStop)
                {
                    if (isInLap && isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime + driverPace : carCtx.Var.TyresOutLaptime + driverPace;
                    }
                    else if (isInLap)
                    {
                        laptime = containsLastInLap ? carCtx.Var.LastInLaptime + driverPace : carCtx.Var.TyresInLaptime + driverPace;
                    }
                    else if (isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime + driverPace : carCtx.Var.TyresOutLaptime + driverPace;
                    }
                    else
                    {
                        laptime = carCtx.Var.LapTime + driverPace;
                    }
                }
                else
                {
                    if (isInLap && isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime + driverPace : carCtx.Var.FuelOutLaptime + driverPace;
                    }
                    else if (isInLap)
                    {
                        laptime = containsLastInLap ? carCtx.Var.LastInLaptime + driverPace : carCtx.Var.FuelInLaptime + driverPace;
                    }
                    else if (isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime + driverPace : carCtx.Var.FuelOutLaptime + driverPace;
                    }
                    else
                    {
                        laptime = carCtx.Var.LapTime + driverPace;
                    }

                }
            }
            else
            {
                if (isTyresPitStop)
                {
                    if (isInLap && isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.TyresOutLaptime;
                    }
                    else if (isInLap)
                    {
                        laptime = containsLastInLap ? carCtx.Var.LastInLaptime : carCtx.Var.TyresInLaptime;
                    }
                    else if (isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.TyresOutLaptime;
                    }
                    else
                    {
                        laptime = carCtx.Var.LapTime;
                    }
                }
                else
                {
                    if (isInLap && isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.FuelOutLaptime;
                    }
                    else if (isInLap)
                    {
                        laptime = containsLastInLap ? carCtx.Var.LastInLaptime : carCtx.Var.FuelInLaptime;
                    }
                    else if (isOutLap)
                    {
                        laptime = containsLastOutLap ? carCtx.Var.LastOutLaptime : carCtx.Var.FuelOutLaptime;
                    }
                    else
                    {
                        laptime = carCtx.Var.LapTime;
                    }
                }
            }

            return laptime;
        }

        /// <summary>
        /// While laps remain in the current stint, the first extrapolated stint keeps the driver of
        /// the car's last recorded lap. Otherwise a due swap picks a driver by order, and in any
        /// other case the previous driver stays.
        /// </summary>
        private static long GetCurrentDriver(ContextCar carCtx, List<long> driversSequence,
        bool isFirstExtrapolatedStint, bool isDriverSwap, long previousDriver)
        {
            long driverId;

            if (carCtx.Var.CurrentStintRemainingLaps > 0 && isFirstExtrapolatedStint && carCtx.Var.LastLapNumber > 0)
            {
                driverId = ManagerLap.Instance.GetValue(carCtx.CarObj.Id, carCtx.Var.LastLapNumber).DriverId;
            }
            else if (isDriverSwap)
            {
                driverId = GetDriverByOrder(carCtx, driversSequence);
            }
            else
            {
                driverId = previousDriver;
            }

            return driverId;
        }

        // Rule R11: This function sets the appropriate driver to the car's next stint.
        private static long GetDriverByOrder(ContextCar carCtx, List<long> driversSequence)
        {
            // Chooses the lowest Order among drivers with a positive NbConsecutiveStint who are
            // not among the last one to three sequence entries; how many entries are checked
            // depends on the sequence length and the size of ExtendedDriversInfo. Example: with
            // three drivers of Order 1, 2 and 3 and a sequence ending with the first two, the
            // third is chosen. When no driver qualifies, a warning is logged and 0 is returned.
            int driverOrder = int.MaxValue;
            long driverId = 0;

            foreach (var iDrv in carCtx.CarObj.Drivers)
            {
                if (carCtx.ExtendedDriversInfo[iDrv.Id].NbConsecutiveStint > 0)
                {
                    if (iDrv.Order < driverOrder && (driversSequence.Count() == 0 || carCtx.ExtendedDriversInfo.Count() == 1))
                    {
                        driverOrder = iDrv.Order;
                        driverId = iDrv.Id;
                    }
                    else if (iDrv.Order < driverOrder && driversSequence.Count() == 1 && iDrv.Id != driversSequence[driversSequence.Count() - 1]
                        || (iDrv.Order < driverOrder && carCtx.ExtendedDriversInfo.Count() == 2 && iDrv.Id != driversSequence[driversSequence.Count() - 1]))
                    {
                        driverOrder = iDrv.Order;
                        driverId = iDrv.Id;
                    }
                    else if (iDrv.Order < driverOrder && driversSequence.Count() == 2 && iDrv.Id != driversSequence[driversSequence.Count() - 1] && iDrv.Id != driversSequence[driversSequence.Count() - 2]
                        || (iDrv.Order < driverOrder && carCtx.ExtendedDriversInfo.Count() == 3 && iDrv.Id != driversSequence[driversSequence.Count() - 1] && iDrv.Id != driversSequence[driversSequence.Count() - 2]))
                    {
                        driverOrder = iDrv.Order;
                        driverId = iDrv.Id;
                    }
                    else if (iDrv.Order < driverOrder && driversSequence.Count() > 2 && iDrv.Id != driversSequence[driversSequence.Count() - 1] && iDrv.Id != driversSequence[driversSequence.Count() - 2] && iDrv.Id != driversSequence[driversSequence.Count() - 3])
                    {
                        driverOrder = iDrv.Order;
                        driverId = iDrv.Id;
                    }
                }
            }
            if (driverId == 0)
            {
                StrategyEngineZenvetor.Instance.Logger.Warn("The car " + carCtx.CarObj.CarNumber + " has no driver with strictly positve number of consecutive stint.");
            }
            return driverId;
        }

        // Rule R13: This function sums the total driving time of a driver and attributes it to a driver.
        private static void AddDrivingTime(ContextCar carCtx, ContextGlobal globalCtx, IEnumerable<ISeLap> extrapolatedLaps)
        {
            // For each driver, the first stint is counted from the current race time, and pit-out
            // and pit-in values then open and close further stints. An open stint ends at the
            // driver's last extrapolated lap; for example, now at 5000 and a pit-in at 6800 give
            // 1800. A driver with no extrapolated laps adds 0, and the sum is added to the
            // TotalDrivingTime that DriverAnalysor set from recorded laps.
            foreach (long iDrv in carCtx.ExtendedDriversInfo.Keys)
            {
                double extrapolatedDrivingTime = 0;
                double startStintRt = globalCtx.Var.CurrentRacetime;
                double endStintRt = 0;
                double lastRt = globalCtx.Var.CurrentRacetime;

                if (extrapolatedLaps != null && extrapolatedLaps.Any())
                {
                    foreach (ISeLap iL in extrapolatedLaps)
                    {
                        if (iL.DriverId == iDrv)
                        {
                            lastRt = iL.RaceTime;

                            if (iL.PitOutRacetime != 0) // Pit-out
                            {
                                startStintRt = iL.PitOutRacetime;
                                endStintRt = 0;
                            }
                            if (iL.PitInRacetime != 0) // Pit-in
                            {
                                endStintRt = iL.PitInRacetime;
                                extrapolatedDrivingTime += endStintRt - startStintRt;
                            }
                        }
                    }

                    if (endStintRt == 0)
                    {
                        extrapolatedDrivingTime += lastRt - startStintRt; // driver is still pilotting the car
                    }
                }

                carCtx.ExtendedDriversInfo[iDrv].TotalDrivingTime += extrapolatedDrivingTime;
            }
        }
    }
}
