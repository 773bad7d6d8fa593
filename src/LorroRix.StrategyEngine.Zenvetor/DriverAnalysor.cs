/*
 * Derives per-driver statistics for each car from its recorded laps, adjusted by the category's
 * track evolution. For each matching car, Analyse runs four steps in a fixed order. First it
 * normalizes the lap times and averages them into the car's AvgNormLapTime. It then splits those
 * laps per driver to fill the driving time, lap, stint and pace fields of ExtendedDriversInfo, and
 * finally rebases each PaceAuto on the fastest driver. Each step reads values written by the one
 * before it, so the steps cannot be reordered.
 */
using LorroRix.StrategyEngine.Zenvetor.Model;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;

namespace LorroRix.StrategyEngine.Zenvetor
{
    /*
    This class updates Driver's infos in the context.
    These informations will be used for extrapolation.
    */

    internal static class DriverAnalysor
    {
        /// <summary>
        /// Nothing happens when the category collection is null or empty. A car is only processed
        /// for a category whose name equals its class and which has at least one track evolution
        /// point; otherwise it keeps its previous values.
        /// </summary>
        public static void Analyse(
            IEnumerable<ContextCar> carsCtx,
            IEnumerable<ContextCategory> catsCtx,
            ContextGlobal globalCtx,
            ISeLapsProxy lapsProxy)
        {
            if (catsCtx is not null && catsCtx.Any())
            {
                foreach (ContextCar iCar in carsCtx)
                {
                    foreach (ContextCategory iCat in catsCtx)
                    {
                        if (iCar.CarObj.Class == iCat.Param.CategoryName && iCat.Var.TrackEvolution.Count > 0)
                        {
                            List<ISeLap> normLapTimes = GetNormalizedLapTime(iCar, iCat, globalCtx, lapsProxy);
                            iCar.Var.AvgNormLapTime = GetAvgNormLapTime(normLapTimes);
                            // Runs after AvgNormLapTime is set because each driver's PaceAuto
                            // subtracts its first element.
                            GetDriversInfoAuto(iCar, globalCtx, normLapTimes);
                            UpdateDriverPace(iCar);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns new lap objects from the proxy and leaves the stored laps untouched. A lap is
        /// skipped when Analysor.FilterLaps rejects it, when no positive track reference exists for
        /// it, or when its normalized time is at or under the lower bound.
        /// </summary>
        private static List<ISeLap> GetNormalizedLapTime(ContextCar carCtx, ContextCategory catCtx, ContextGlobal globalCtx, ISeLapsProxy lapsProxy)
        {
            List<ISeLap> normalizedLaptimes = [];

            long carId = carCtx.CarObj.Id;
            IEnumerable<ISeLap> carLapsFull = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);

            if (carLapsFull is not null)
            {
                foreach (ISeLap iLap in carLapsFull)
                {
                    if (Analysor.FilterLaps(carCtx, globalCtx, iLap))
                    {
                        double trackRefTime = GetClosestTrackRefTime(catCtx, iLap);

                        if (trackRefTime > 0)
                        {
                            ISeLap clonedLap = lapsProxy.CreateObject();

                            clonedLap.LapNumber = iLap.LapNumber;
                            clonedLap.CarId = carCtx.CarObj.Id;
                            clonedLap.CarNumber = carCtx.CarObj.CarNumber;
                            // Example: 95.0 with a track reference of 93.0 and a LapTimeRef of
                            // 92.0 gives 95.0 - 1.0 = 94.0.
                            clonedLap.Laptime = iLap.Laptime - (trackRefTime - carCtx.Param.LapTimeRef); // Normalize the laptime depending on the track evolution
                            clonedLap.PassingTimeMs = iLap.PassingTimeMs;
                            clonedLap.RaceTime = iLap.RaceTime;
                            clonedLap.DriverId = iLap.DriverId;
                            clonedLap.DriverName = iLap.DriverName;

                            // Only a lower bound applies: with LapTimeRef 92.0 and
                            // DeltaOfLapTimeRef 0.05 the limit is 87.4, so laps of 87.4 or less
                            // are dropped while slow laps are kept.
                            if (clonedLap.Laptime > carCtx.Param.LapTimeRef * (1 - globalCtx.Param.DeltaOfLapTimeRef))
                            {
                                normalizedLaptimes.Add(clonedLap);
                            }
                        }
                    }
                }
            }

            return normalizedLaptimes;
        }

        /// <summary>
        /// TrackEvolution holds pairs of race time and reference lap time, and the pair whose race
        /// time is nearest the lap's RaceTime wins. Ties go to the earlier index because the
        /// comparison is strict. For points at 600 and 1200 and a lap at 1000, the gaps are 400 and
        /// 200, so the second reference is returned. An empty list yields 0, which the caller
        /// treats as no reference.
        /// </summary>
        private static double GetClosestTrackRefTime(ContextCategory catCtx, ISeLap l)
        {
            double leastGap = double.MaxValue;
            int k = -1;
            if (catCtx.Var.TrackEvolution.Count > 0)
            {
                for (int i = 0; i < catCtx.Var.TrackEvolution.Count; i++)
                {
                    double diff = Math.Abs(l.RaceTime - catCtx.Var.TrackEvolution[i].Item1);

                    if (diff < leastGap)
                    {
                        leastGap = diff;
                        k = i;
                    }
                }
                return catCtx.Var.TrackEvolution[k].Item2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty list when there are no laps; otherwise it returns two elements, the
        /// average normalized lap time and the lap count stored as a double.
        /// </summary>
        private static List<double> GetAvgNormLapTime(List<ISeLap> listNormLaps)
        {
            List<double> laptimes = [];
            List<double> apNormLapTimeRes = [];

            if (listNormLaps.Count > 0)
            {
                foreach (ISeLap lap in listNormLaps)
                {
                    laptimes.Add(lap.Laptime);
                }
                double avgNormLapTime = laptimes.Any() ? laptimes.Average() : 0;

                apNormLapTimeRes = [avgNormLapTime, listNormLaps.Count()];
            }

            return apNormLapTimeRes;
        }

        /// <summary>
        /// Driving figures come from all of the driver's recorded laps, while pace figures use only
        /// that driver's normalized laps.
        /// </summary>
        private static void GetDriversInfoAuto(ContextCar carCtx, ContextGlobal globalCtx, List<ISeLap> normLapTimes)
        {
            foreach (var iDrv in carCtx.CarObj.Drivers)
            {
                List<double> driverNormLaps = GetDriverNormLaps(iDrv.Id, normLapTimes);
                IEnumerable<ISeLap> driverAllLaps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carCtx.CarObj.Id, iDrv.Id);
                List<double> lstDrivingInfo = DriverRaceInfo(carCtx, iDrv, globalCtx, driverAllLaps);

                DriverEx drivEx = carCtx.ExtendedDriversInfo[iDrv.Id];

                drivEx.ActualDrivingTime = lstDrivingInfo[0];
                drivEx.TotalDrivingTime = lstDrivingInfo[1];
                drivEx.TotalLapCount = (int)lstDrivingInfo[2];
                drivEx.TotalStintCount = (int)lstDrivingInfo[3];
                drivEx.NbConsecutiveStintAuto = (int)lstDrivingInfo[4];

                drivEx.NormLapTimeAvg = driverNormLaps.Any() ? driverNormLaps.Average() : 0;
                drivEx.NormedLapCount = driverNormLaps.Any() ? driverNormLaps.Count : 0;
                // A negative value means faster than the car average; for example, 93.5 against
                // 94.0 gives -0.5. The Count guard also ensures AvgNormLapTime has elements,
                // because the driver's laps are a subset of the car's normalized laps.
                drivEx.PaceAuto = driverNormLaps.Count > 0 ? drivEx.NormLapTimeAvg - carCtx.Var.AvgNormLapTime[0] : 0;
            }
        }

        private static List<double> GetDriverNormLaps(long driverId, List<ISeLap> normLapTimes)
        {
            List<double> driverNormLaps = [];

            foreach (ISeLap iL in normLapTimes)
            {
                if (iL.DriverId == driverId)
                {
                    driverNormLaps.Add(iL.Laptime);
                }
            }

            return driverNormLaps;
        }

        /// <summary>
        /// A non-zero PitOutRacetime opens a stint, and a non-zero PitInRacetime closes it and adds
        /// its span; before any pit-out, the stint starts at race time 0. Example: a pit-in at
        /// 3600, then a pit-out at 7200 with no later pit-in, and a current race time of 9000 give
        /// 3600 + 1800 = 5400 and one stint.
        /// </summary>
        private static List<double> DriverRaceInfo(ContextCar carCtx, ISeDriver driver, ContextGlobal globalCtx, IEnumerable<ISeLap> driverAllLaps)
        {
            double driverActualDrivingTime = 0;
            double startStintRt = 0;
            double previousEndStintRt = 0;
            int nbLap = 0;
            int nbStint = 0;
            double driverLastRt = 0;
            List<double> lstDrivingInfo = [];

            if (driverAllLaps is not null && driverAllLaps.Any())
            {
                foreach (ISeLap lapDrv in driverAllLaps)
                {
                    nbLap += 1;
                    driverLastRt = lapDrv.RaceTime;

                    if (lapDrv.PitOutRacetime != 0) // Pit-out
                    {
                        startStintRt = lapDrv.PitOutRacetime;
                        previousEndStintRt = 0;
                    }
                    if (lapDrv.PitInRacetime != 0) // Pit-in
                    {
                        previousEndStintRt = lapDrv.PitInRacetime;
                        driverActualDrivingTime += previousEndStintRt - startStintRt;
                        nbStint += 1;
                    }
                }

                // A stint still open after the last lap is closed at the current race time while
                // that lap is before the race duration, otherwise at the lap's own race time.
                if (previousEndStintRt == 0)
                {
                    if (driverLastRt < globalCtx.Param.RaceDuration)
                    {
                        driverActualDrivingTime += globalCtx.Var.CurrentRacetime - startStintRt; // driver is still pilotting the car
                    }
                    else
                    {
                        driverActualDrivingTime += driverLastRt - startStintRt;
                    }
                }
            }

            double driverTotalDrivingTime = driverActualDrivingTime;
            lstDrivingInfo.Add(driverActualDrivingTime);
            lstDrivingInfo.Add(driverTotalDrivingTime);
            lstDrivingInfo.Add(nbLap);
            lstDrivingInfo.Add(nbStint);

            // Takes the most frequent stint value of the car, and the most frequent among the
            // entries where DriversSequence holds this driver when there are more than two, then
            // keeps the smaller. Example: [2,2,3] gives 2 and [3,3,1] gives 3, so the result is 2.
            // A copy is passed because GetMaxFreq sorts its argument.
            int maxFreq_All = GetMaxFreq(new List<int>(carCtx.Var.StintsSequence));

            List<int> listFilteredStints = [];

            for (int i = 0; i < carCtx.Var.DriversSequence.Count(); i++)
            {
                if (carCtx.Var.DriversSequence[i] == driver.Id)
                {
                    listFilteredStints.Add(carCtx.Var.StintsSequence[i]);
                }
            }

            int maxFreq_L4P = listFilteredStints.Count() > 2 ? GetMaxFreq(listFilteredStints) : maxFreq_All;

            int maxFreq = Math.Min(maxFreq_All, maxFreq_L4P);

            lstDrivingInfo.Add(maxFreq); // Driver NbConsecutiveStint Value Auto
            return lstDrivingInfo;
        }

        /// <summary>
        /// Sorts the list in place and returns the most frequent value. Since groups come in
        /// ascending order and the test is &gt;=, ties go to the largest value, so [1,2,2,3,3]
        /// gives 3. An empty list gives 0.
        /// </summary>
        public static int GetMaxFreq(List<int> listStints)
        {
            int highestKeyFrequency = 0, highestKey = 0;
            listStints.Sort();

            foreach (var grp in listStints.GroupBy(i => i))
            {
                if (grp.Count() >= highestKeyFrequency)
                {
                    highestKeyFrequency = grp.Count();
                    highestKey = grp.Key;
                }
            }

            return highestKey;
        }

        /// <summary>
        /// Rebases PaceAuto so the fastest driver gets PaceAutoUp 0 and the others their gap to
        /// that driver; for example, -0.5 and 0.3 give 0 and 0.8. A driver without normalized laps
        /// has PaceAuto 0 and still counts toward the minimum.
        /// </summary>
        private static void UpdateDriverPace(ContextCar carCtx)
        {
            double minPace = double.MaxValue;

            foreach (var drv in carCtx.CarObj.Drivers)
            {
                DriverEx driv = carCtx.ExtendedDriversInfo[drv.Id];

                if (driv.PaceAuto < minPace)
                {
                    minPace = driv.PaceAuto;
                }
            }

            foreach (var drv in carCtx.CarObj.Drivers)
            {
                DriverEx driv = carCtx.ExtendedDriversInfo[drv.Id];
                driv.PaceAutoUp = driv.PaceAuto - minPace;
            }
        }
    }
}
