/*
 * Derives each car's race parameters into ContextCar.Var. Most quantities have an Auto, Manual and
 * Ref variant selected by a choice string: Manual falls back to Ref when not positive, and any
 * unknown choice gives Ref. ParamOneCar works in a fixed order: it resolves driver pace, the
 * windowed average lap time and the chosen lap time, then the stint and pit times, and last the in
 * and out lap times and the latest final racetimes. Later steps read fields set by earlier ones.
 * MeanLapTime, GetInLaptime, GetOutLaptime and GetCurrentStintLostedTime are public and are also
 * used by Heuristicor.
 */
namespace LorroRix.StrategyEngine.Zenvetor;

internal static class ParamCalculator
{
    #region Const - Pit type
    /// <summary>
    /// These values select which stop time GetPitTime adds to an in or out lap; any other string
    /// adds nothing.
    /// </summary>
    public const string fuelPitType = "fuel";
    public const string tyresPitType = "tyres";
    public const string lastPitType = "last";
    #endregion Const - Pit type

    #region Public methods

    /*******************************************************************************/
    /// <summary>
    /// Parameters calculation for each car
    /// </summary>
    /// <param name="carsCtx"></param>
    /// <param name="globalCtx"></param>
    /*******************************************************************************/
    public static void ComputeParam(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
    {
        foreach (ContextCar c in carsCtx)
        {
            ParamOneCar(c, globalCtx);
        }
    }
    #endregion Public Methods


    #region Private Methods

    /*******************************************************************************/
    /// <summary>
    /// Car parameters calculations
    /// </summary>
    /// <param name="carCtx"></param>
    /// <param name="globalCtx"></param>
    /*******************************************************************************/
    private static void ParamOneCar(ContextCar carCtx, ContextGlobal globalCtx)
    {
        VariablesCar v = carCtx.Var;

        // Driver Pace is resolved first because GetMovingAverage and every MeanLapTime call read
        // it. MeanLapTime also needs Var.LapTime, which is set before its first use on the fuel
        // stint line.
        GetDriversInfos(carCtx);
        v.MovingAvg = GetMovingAverage(carCtx, globalCtx);
        v.LapTimeAuto = GetLaptimeAuto(carCtx);
        v.LapTime = GetLapTime(carCtx);
        v.FuelStintDurationAuto = GetFuelStintDurationAuto(carCtx, globalCtx);
        v.FuelStintDurationRef = GetFuelStintDurationRef(carCtx, globalCtx);
        v.FuelStintDurationManual = GetFuelStintDurationManual(carCtx, globalCtx);
        // Lost time is set before remaining laps because GetRemainingLaps subtracts it.
        v.CurrentStintLostedTime = GetCurrentStintLostedTime(carCtx, globalCtx);
        v.RemainingLaps = GetRemainingLaps(carCtx);
        v.TrackInTime = GetTrackInTime(carCtx, globalCtx);
        v.TrackOutTime = GetTrackOutTime(carCtx, globalCtx);
        // FullStintLapCount feeds the full stint duration, the automatic fuel stop time and the
        // tyre stint lap counts below.
        v.FullStintLapCount = GetFullStintLapCount(carCtx);
        v.FullStintDuration = GetFullStintDuration(carCtx);
        v.FuelPitStop = GetFuelPitStop(carCtx);

        // Laps per tyre set are stints per set times laps per stint, for example 3 × 30 = 90.
        v.TyresStintLapCountAuto = v.TyresStintsCountAuto * v.FullStintLapCount;
        v.TyresStintLapCountRef = carCtx.Param.TyresStintsCountRef * v.FullStintLapCount;
        v.TyresStintLapCountManual = carCtx.Param.TyresStintsCountManual * v.FullStintLapCount;
        v.TyresStintsCount = GetTyresStintsCount(carCtx);

        // A tyre stop is a fuel stop plus the tyre change time, so FuelPitStop must already be
        // set.
        v.TyresPitStopAuto = carCtx.Var.FuelPitStop + v.TyresChangeTimeAuto;
        v.TyresPitStopRef = carCtx.Var.FuelPitStop + carCtx.Param.TyresChangeTimeRef;
        v.TyresPitStopManual = carCtx.Var.FuelPitStop + carCtx.Param.TyresChangeTimeManual;
        v.TyresPitStop = GetTyresPitStop(carCtx);

        // In and out lap times read FuelPitStop or TyresPitStop, which are both set above.
        v.FuelInLaptime = GetInLaptime(carCtx, globalCtx, fuelPitType);
        v.FuelOutLaptime = GetOutLaptime(carCtx, globalCtx, fuelPitType);

        v.TyresInLaptime = GetInLaptime(carCtx, globalCtx, tyresPitType);
        v.TyresOutLaptime = GetOutLaptime(carCtx, globalCtx, tyresPitType);

        // The final out time comes first because the final in time is derived from it.
        v.MinFinalOutRacetime = GetMinFinalOutRaceTime(carCtx, globalCtx);
        v.MinFinalInRacetime = GetMinFinalInRacetime(carCtx, globalCtx);
    }
    /*******************************************************************************/
    private static void GetDriversInfos(ContextCar carCtx)
    {
        // Only the first four drivers, in the order the Keys collection yields them, get Pace and
        // NbConsecutiveStint resolved. Manual takes the manual value; any other choice takes the
        // auto value, without a Ref fallback.
        var d = carCtx.ExtendedDriversInfo.Keys;
        List<long> driversList = [.. d];
        if (driversList.Any())
        {
            long d1 = driversList[0];
            DriverEx driver1 = carCtx.ExtendedDriversInfo[d1];
            driver1.Pace = (driver1.PaceChoice == "Manual") ? driver1.PaceManual : driver1.PaceAuto;
            driver1.NbConsecutiveStint = (driver1.NbConsecutiveStintChoice == "Manual") ? driver1.NbConsecutiveStintManual : driver1.NbConsecutiveStintAuto;
        }
        if (driversList.Count() > 1)
        {
            long d2 = driversList[1];
            DriverEx driver2 = carCtx.ExtendedDriversInfo[d2];
            driver2.Pace = (driver2.PaceChoice == "Manual") ? driver2.PaceManual : driver2.PaceAuto;
            driver2.NbConsecutiveStint = (driver2.NbConsecutiveStintChoice == "Manual") ? driver2.NbConsecutiveStintManual : driver2.NbConsecutiveStintAuto;
        }
        if (driversList.Count() > 2)
        {
            long d3 = driversList[2];
            DriverEx driver3 = carCtx.ExtendedDriversInfo[d3];
            driver3.Pace = (driver3.PaceChoice == "Manual") ? driver3.PaceManual : driver3.PaceAuto;
            driver3.NbConsecutiveStint = (driver3.NbConsecutiveStintChoice == "Manual") ? driver3.NbConsecutiveStintManual : driver3.NbConsecutiveStintAuto;
        }
        if (driversList.Count() > 3)
        {
            long d4 = driversList[3];
            DriverEx driver4 = carCtx.ExtendedDriversInfo[d4];
            driver4.Pace = (driver4.PaceChoice == "Manual") ? driver4.PaceManual : driver4.PaceAuto;
            driver4.NbConsecutiveStint = (driver4.NbConsecutiveStintChoice == "Manual") ? driver4.NbConsecutiveStintManual : driver4.NbConsecutiveStintAuto;
        }
    }
    /*******************************************************************************/
    /// <summary>
    /// Moving average laptime calculation
    /// </summary>
    /// <param name="car"></param>
    /// <param name="globalCtx"></param>
    /*******************************************************************************/
    private static double GetMovingAverage(ContextCar car, ContextGlobal globalCtx)
    {
        List<double> windowLapTimes = [];

        long carId = car.CarObj.Id;

        // Search in the API call Laps list
        var laps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);
        // The window spans LapTimeRef × LapsForTimeWindow of racetime. For example, 5 laps at 100
        // looks back 500 from the current racetime.
        double window = car.Param.LapTimeRef * globalCtx.Param.LapsForTimeWindow;
        if (laps != null)
        {
            foreach (var lap in laps)
            {
                // Keep only last minutes laps for the Laptime evolution estimation
                if (lap.RaceTime >= globalCtx.Var.CurrentRacetime - window)
                {
                    // Laps that pass the filter have the driver's Pace subtracted when the driver
                    // is known, because MeanLapTime adds Pace back later. Filtered-out laps count
                    // as LapTimeRef rather than being dropped, which pulls the average toward the
                    // reference.
                    if (Analysor.FilterLaps(car, globalCtx, lap))
                    {
                        if (car.ExtendedDriversInfo.ContainsKey(lap.DriverId))
                        {
                            double pace = car.ExtendedDriversInfo[lap.DriverId].Pace;
                            windowLapTimes.Add(lap.Laptime - pace);
                        }
                        else
                        {
                            windowLapTimes.Add(lap.Laptime);
                        }
                    }
                    else
                    {
                        windowLapTimes.Add(car.Param.LapTimeRef);
                    }
                }
            }
        }

        // With no lap in the window, the reference lap time is used.
        if (!windowLapTimes.Any())
            return car.Param.LapTimeRef;
        return windowLapTimes.Average();
    }
    /*******************************************************************************/
    private static double GetLaptimeAuto(ContextCar carCtx)
    {
        var lapTimeRef = carCtx.Param.LapTimeRef;
        var movingAvg = carCtx.Var.MovingAvg;
        // A non-positive average falls back to the reference lap time.
        return movingAvg > 0 ? movingAvg : lapTimeRef;
    }
    /*******************************************************************************/
    /// <summary>
    /// Automatic fuel stint duration calculation
    /// </summary>
    /// <param name="carCtx"></param>
    /// <param name="globalCtx"></param>
    /*******************************************************************************/
    private static double GetFuelStintDurationAuto(ContextCar carCtx, ContextGlobal globalCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        // The out and in segments are the RatioOut and RatioIn shares of a mean lap minus the pit
        // lane time. RatioOut 0.2, a mean of 100 and PitLaneOutTime 15 give 5.
        double pitLaneOut = globalCtx.Param.RatioOut * lapTimeMean - globalCtx.Param.PitLaneOutTime;
        double pitLaneIn = globalCtx.Param.RatioIn * lapTimeMean - globalCtx.Param.PitLaneInTime;
        double ret;
        // On PIT_OUT the stint is laps-1 whole laps plus both segments; other positions use
        // laps-2. The result is floored at 0.
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            ret = (carCtx.Var.FuelStintLapCountAuto - 1) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        else
        {
            ret = (carCtx.Var.FuelStintLapCountAuto - 2) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        return Math.Max(0, ret);
    }
    /*******************************************************************************/
    private static double GetFuelStintDurationRef(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // Same formula as GetFuelStintDurationAuto, using the reference lap count.
        double lapTimeMean = MeanLapTime(carCtx);
        double pitLaneOut = globalCtx.Param.RatioOut * lapTimeMean - globalCtx.Param.PitLaneOutTime;
        double pitLaneIn = globalCtx.Param.RatioIn * lapTimeMean - globalCtx.Param.PitLaneInTime;
        double ret;
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            ret = (carCtx.Param.FuelStintLapCountRef - 1) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        else
        {
            ret = (carCtx.Param.FuelStintLapCountRef - 2) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        return Math.Max(0, ret);
    }
    /*******************************************************************************/
    private static double GetFuelStintDurationManual(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // Same formula again, using the manual lap count; no fallback to Ref applies here.
        double lapTimeMean = MeanLapTime(carCtx);
        double pitLaneOut = globalCtx.Param.RatioOut * lapTimeMean - globalCtx.Param.PitLaneOutTime;
        double pitLaneIn = globalCtx.Param.RatioIn * lapTimeMean - globalCtx.Param.PitLaneInTime;
        double ret;
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            ret = (carCtx.Param.FuelStintLapCountManual - 1) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        else
        {
            ret = (carCtx.Param.FuelStintLapCountManual - 2) * lapTimeMean + pitLaneOut + pitLaneIn;
        }
        return Math.Max(0, ret);
    }
    /*******************************************************************************/
    private static double GetLapTime(ContextCar carCtx)
    {
        if (carCtx.Param.LapTimeChoice == "Auto")
        {
            return carCtx.Var.LapTimeAuto;
        }
        if (carCtx.Param.LapTimeChoice == "Manual")
        {
            // A non-positive manual lap time falls back to the reference.
            return carCtx.Param.LapTimeManual > 0 ? carCtx.Param.LapTimeManual : carCtx.Param.LapTimeRef;
        }

        return carCtx.Param.LapTimeRef;
    }
    /*******************************************************************************/
    public static double GetCurrentStintLostedTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        // Time past the expected crossing of the current lap. A last lap at 5000, a mean of 100
        // and now 5130 give 30; before the expected crossing, the result is 0.
        double expectedCrossingRacetime = carCtx.Var.LastLapRacetime + lapTimeMean;
        return Math.Max(0, globalCtx.Var.CurrentRacetime - expectedCrossingRacetime);
    }
    /*******************************************************************************/
    private static int GetRemainingLaps(ContextCar carCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        // Whole mean laps in the remaining time after lost time, plus the running lap. With 1030
        // remaining, 30 lost and a mean of 100, this gives 10+1 = 11.
        return (int)Math.Floor((carCtx.Var.RemainingTime - carCtx.Var.CurrentStintLostedTime) / lapTimeMean) + 1;
    }
    /*******************************************************************************/
    private static int GetTyresStintsCount(ContextCar carCtx)
    {
        if (carCtx.Param.TyresStintsCountChoice == "Auto")
        {
            return carCtx.Var.TyresStintsCountAuto;
        }
        if (carCtx.Param.TyresStintsCountChoice == "Manual")
        {
            return carCtx.Param.TyresStintsCountManual > 0 ? carCtx.Param.TyresStintsCountManual : carCtx.Param.TyresStintsCountRef;
        }
        return carCtx.Param.TyresStintsCountRef;
    }
    /*******************************************************************************/
    private static double GetTrackInTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        // This is the in segment also used inside the fuel stint durations.
        return globalCtx.Param.RatioIn * lapTimeMean - globalCtx.Param.PitLaneInTime;
    }
    /*******************************************************************************/
    private static double GetTrackOutTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        return globalCtx.Param.RatioOut * lapTimeMean - globalCtx.Param.PitLaneOutTime;
    }
    /*******************************************************************************/
    private static int GetFullStintLapCount(ContextCar carCtx)
    {
        if (carCtx.Param.FuelStintLapCountChoice == "Auto")
        {
            return carCtx.Var.FuelStintLapCountAuto;
        }
        if (carCtx.Param.FuelStintLapCountChoice == "Manual")
        {
            return carCtx.Param.FuelStintLapCountManual > 0 ? carCtx.Param.FuelStintLapCountManual : carCtx.Param.FuelStintLapCountRef;
        }
        return carCtx.Param.FuelStintLapCountRef;
    }
    /*******************************************************************************/
    private static double GetFullStintDuration(ContextCar carCtx)
    {
        double lapTimeMean = MeanLapTime(carCtx);
        double ret;
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            // PIT_OUT counts FullStintLapCount-1 whole laps plus the out and in segments; other
            // positions count two whole laps fewer.
            ret = (carCtx.Var.FullStintLapCount - 1) * lapTimeMean + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime;
        }
        else
        {
            ret = (carCtx.Var.FullStintLapCount - 2) * lapTimeMean + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime;
        }
        return ret;
    }
    /*******************************************************************************/
    private static double GetMinFinalOutRaceTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // Race duration minus one full stint, for example 86400 - 3000 = 83400.
        return globalCtx.RaceDuration - carCtx.Var.FullStintDuration;
    }
    /*******************************************************************************/
    private static double GetMinFinalInRacetime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        // Moves the final out time earlier by one fuel stop and a pit lane pass, for example 83400
        // - 40 - 60 = 83300. GetRemainingFullStintCount measures against this value.
        return carCtx.Var.MinFinalOutRacetime - carCtx.Var.FuelPitStop - globalCtx.Param.PitlaneTime;
    }
    /*******************************************************************************/
    private static double GetFuelPitStop(ContextCar carCtx)
    {
        if (carCtx.Param.FuelPitStopChoice == "Auto")
        {
            // Auto scales the refuel time per lap by the laps in a full stint, for example 30 ×
            // 1.2 = 36, and falls back to FuelPitStopAuto when RefuelTime is not positive.
            return carCtx.Var.RefuelTime > 0 ? carCtx.Var.FullStintLapCount * carCtx.Var.RefuelTime : carCtx.Var.FuelPitStopAuto;
        }
        if (carCtx.Param.FuelPitStopChoice == "Manual")
        {
            return carCtx.Param.FuelPitStopManual > 0 ? carCtx.Param.FuelPitStopManual : carCtx.Param.FuelPitStopRef;
        }
        return carCtx.Param.FuelPitStopRef;
    }
    /*******************************************************************************/
    private static double GetTyresPitStop(ContextCar carCtx)
    {
        if (carCtx.Param.TyresChangeTimeChoice == "Auto")
        {
            // Auto builds the stop from refuel and change times only when both are positive;
            // otherwise it uses TyresPitStopAuto, which is the fuel stop plus the auto change
            // time.
            return carCtx.Var.RefuelTime > 0 && carCtx.Var.TyresChangeTimeAuto > 0 ? carCtx.Var.FullStintLapCount * carCtx.Var.RefuelTime + carCtx.Var.TyresChangeTimeAuto : carCtx.Var.TyresPitStopAuto;
        }
        if (carCtx.Param.TyresChangeTimeChoice == "Manual")
        {
            // Manual tests the combined manual stop, fuel plus change, for positivity, not the
            // change time alone.
            return carCtx.Var.TyresPitStopManual > 0 ? carCtx.Var.TyresPitStopManual : carCtx.Var.TyresPitStopRef;
        }
        return carCtx.Var.TyresPitStopRef;
    }
    /*******************************************************************************/
    public static double GetInLaptime(ContextCar carCtx, ContextGlobal globalCtx, string pitType)
    {
        double pitTime = GetPitTime(carCtx, pitType);

        double ret;
        // On PIT_OUT the whole pit cycle, with both segments, the full pit lane and the stop, is
        // charged to the in lap, and GetOutLaptime charges the same amount to the out lap. On
        // PIT_IN the stop belongs to the in lap. Other positions leave it to the out lap.
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            ret = carCtx.Var.TrackInTime + globalCtx.Param.PitlaneTime + carCtx.Var.TrackOutTime + pitTime;
        }
        else if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_IN)
        {
            ret = carCtx.Var.TrackInTime + globalCtx.Param.PitLaneInTime + pitTime;
        }
        else
        {
            ret = carCtx.Var.TrackInTime + globalCtx.Param.PitLaneInTime;
        }
        return ret;
    }
    /*******************************************************************************/
    public static double GetOutLaptime(ContextCar carCtx, ContextGlobal globalCtx, string pitType)
    {
        double pitTime = GetPitTime(carCtx, pitType);

        double ret;
        if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_OUT)
        {
            ret = carCtx.Var.TrackInTime + globalCtx.Param.PitlaneTime + carCtx.Var.TrackOutTime + pitTime;
        }
        else if (carCtx.Param.PitPosition == ISe.Model.ISePitPositionEnum.PIT_IN)
        {
            // On PIT_IN the stop was already charged to the in lap, so the out lap has only the
            // pit lane exit and the out segment.
            ret = globalCtx.Param.PitLaneOutTime + carCtx.Var.TrackOutTime;
        }
        else
        {
            ret = pitTime + globalCtx.Param.PitLaneOutTime + carCtx.Var.TrackOutTime;
        }
        return ret;
    }
    /*******************************************************************************/
    private static double GetPitTime(ContextCar carCtx, string pitType)
    {
        // Unknown pit types add no stop time.
        double pitTime = 0;

        if (pitType == fuelPitType)
        {
            pitTime = carCtx.Var.FuelPitStop;
        }
        else if (pitType == tyresPitType)
        {
            pitTime = carCtx.Var.TyresPitStop;
        }
        else if (pitType == lastPitType)
        {
            pitTime = carCtx.Var.LastPitStop;
        }
        return pitTime;
    }
    /*******************************************************************************/
    public static double MeanLapTime(ContextCar carCtx)
    {
        double ret = 0;

        int count = 0;
        var drivers = carCtx.ExtendedDriversInfo.Keys;
        // Each driver contributes LapTime plus their Pace, so the result is LapTime plus the mean
        // driver pace. LapTime 100 with paces 0.5 and -0.3 gives 100.1. With no drivers, LapTime
        // is returned unchanged.
        foreach (long dr in drivers)
        {
            count += 1;
            ret += carCtx.Var.LapTime;
            ret += carCtx.ExtendedDriversInfo[dr].Pace;
        }

        ret = count > 0 ? ret / count : carCtx.Var.LapTime;

        return ret;
    }
    #endregion Private Methods
}
