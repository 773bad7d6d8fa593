/*
 * Gathers one car's timing data for the current session, turns it into an ordered list of real
 * laps plus a synthetic lap for the lap in progress, and runs three phases of calculation blocs
 * over them. StartCalculation groups in/out, speed, sector, loop and extra-section times by lap
 * number. It then builds LapReal entries with cumulative pitstop and tyre-lap counts and appends
 * the running lap. Calculate drives each phase: every bloc sees each lap in turn through the
 * shared CalculationContext, then finalizes once. The Result left in the context is handed to the
 * _setResult delegate and may be announced.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    /// <summary>
    /// Calculation engine dedicated to a single car.
    /// Builds and processes the list of race laps (real + extrapolated) for one car: lap times,
    /// pitstops, sectors, speeds, tyre laps, consistency, predictions, anomalies, etc.
    /// The final result is stored in <see cref="LorroRixClientModel.CalculByCarResultManager"/><br/>
    /// Default result destination set to <see cref="LorroRixClientModel.CalculByCarResultManager"/>.
    /// </summary>
    public class CalculationEngineLap : CalculationEngineBase<Lap>
    {
        #region Attributes
        /// <summary>
        /// Car whose laps are calculated; it is fixed for the engine's lifetime and passed to every
        /// data query and to the context.
        /// </summary>
        private long _carId;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of <see cref="CalculationEngineLap"/> for the specified car.
        /// </summary>
        /// <param name="model">The LorroRix client model.</param>
        /// <param name="carId">The car identifier used for the calculation.</param>
        public CalculationEngineLap(LorroRixClientModel model, long carId) : base(model)
        {
            _carId = carId;
            // StartCalculation invokes this delegate only when the blocs leave a non-null Result
            // in the context.
            _setResult = (mdl, res) => mdl.CalculByCarResultManager.SetCalculationResult(res);
        }
        #endregion

        #region ICalculationEngine
        /// <summary>
        /// Runs the whole lap-level calculation for the car: builds real and extrapolated laps,
        /// executes the pre/process/post calculation blocs, stores the result
        /// and, if enabled, publishes the result notification.
        /// </summary>
        public override void StartCalculation()
        {
            // Any exception thrown while gathering data or running the phases is logged here and
            // ends the calculation without storing a result.
            try
            {
                Session session = _mdl.SessionManager.GetValue(_mdl.SrvContextSelector.CurrentSessionId);
                if (session == null)
                    return;

                bool absoluteLoopTime = _mdl.DataStreamConfigManager.IsAbsoluteLoopTime(_mdl.SrvContextSelector.CurrentSessionId);
                Car currentCar = _mdl.CarManager.GetValue(_carId);
                // Safety cars and unknown car ids produce no calculation and no notification.
                if (currentCar is null || currentCar.IsSafetyCar)
                    return;

                IEnumerable<RaceItem> raceItems = _mdl.SrvRaceItem.GetAllRaceItems(session.Id, _useRaceTimeFilter);

                // Both configured values are scaled by 1000 before being stored in the context
                // alongside the session data.
                double movingAverageDurationMs = _mdl.ConfigMng.MovingAverageDeltaLaptime * 1000;
                double carLapTimeRefMs = _mdl.SrvRaceParameters.CarLaptimeRef(_carId) * 1000;
                Dictionary<long, DriverParameters> driversByCar = _mdl.SrvRaceParameters.GetDriverParametersByCar(_carId);

                _ctx = new CalculationContext(_carId, currentCar, session, raceItems,
                                              absoluteLoopTime, movingAverageDurationMs, carLapTimeRefMs, driversByCar);

                IEnumerable<LapTime> laps = _mdl.SrvTimes.GetAllLapTimesByCarAndSession(_carId, session.Id, _useRaceTimeFilter);
                IEnumerable<InOutTime> inOutsTmp = _mdl.SrvTimes.GetAllInOutTimesByCarAndSession(_carId, session.Id, _useRaceTimeFilter);

                // Groups in/out entries by lap number, keeping their source order within each lap;
                // an empty or null source leaves an empty dictionary, not null, in the context.
                Dictionary<int, List<InOutTime>> inOutsDico = [];
                if (!inOutsTmp.IsNullOrEmpty())
                {
                    //sort th ds in a dico
                    foreach (InOutTime inOut in inOutsTmp)
                    {
                        if (inOutsDico.ContainsKey(inOut.LapNumber))
                        {
                            inOutsDico[inOut.LapNumber].Add(inOut);
                        }
                        else
                        {
                            inOutsDico[inOut.LapNumber] = [inOut];
                        }
                    }
                }
                _ctx.InOutsByLap = inOutsDico;


                IEnumerable<SpeedAc> speedsTmp = _mdl.SrvTimes.GetAllSpeedAcsByCarAndSession(_carId, session.Id, _useRaceTimeFilter);
                Dictionary<int, List<SpeedAc>> speedsDico = [];
                if (!speedsTmp.IsNullOrEmpty())
                {
                    //sort th ds in a dico
                    foreach (SpeedAc speedAc in speedsTmp)
                    {
                        if (speedsDico.ContainsKey(speedAc.LapNumber))
                        {
                            speedsDico[speedAc.LapNumber].Add(speedAc);
                        }
                        else
                        {
                            speedsDico[speedAc.LapNumber] = [speedAc];
                        }
                    }
                }
                _ctx.SpeedsByLap = speedsDico;


                // Splits the combined query into three per-lap groups by kind; an entry that is
                // none of sector, loop or extra-section time is dropped.
                IEnumerable<InterTime> interAndLoopsTmp = _mdl.SrvTimes.GetAllInterAndLoopTimesByCarAndSession(_carId, session.Id, _useRaceTimeFilter);

                Dictionary<int, List<InterTime>> interTimesTmp = [];
                Dictionary<int, SortedList<TimeType, InterTime>> loopTimesTmp = [];
                Dictionary<int, List<InterTime>> xtraSectionTimesTmp = [];

                if (!interAndLoopsTmp.IsNullOrEmpty())
                {
                    //sort th ds in a dico
                    foreach (InterTime intTime in interAndLoopsTmp)
                    {
                        if (intTime.IsSector)
                        {
                            if (interTimesTmp.ContainsKey(intTime.LapNumber))
                            {
                                interTimesTmp[intTime.LapNumber].Add(intTime);
                            }
                            else
                            {
                                interTimesTmp[intTime.LapNumber] = [intTime];
                            }
                        }
                        else if (intTime.IsLoop)
                        {
                            if (!loopTimesTmp.ContainsKey(intTime.LapNumber))
                            {
                                // Loop times are keyed by TimeType, so they come out sorted by it;
                                // a second loop time with the same TimeType on one lap makes
                                // SortedList.Add throw, which aborts the whole calculation through
                                // the outer catch.
                                loopTimesTmp[intTime.LapNumber] = [];
                            }
                            loopTimesTmp[intTime.LapNumber].Add(intTime.TimeType, intTime);

                        }
                        else if (intTime.IsXtraSectionTime)
                        {
                            if (xtraSectionTimesTmp.ContainsKey(intTime.LapNumber))
                            {
                                xtraSectionTimesTmp[intTime.LapNumber].Add(intTime);
                            }
                            else
                            {
                                xtraSectionTimesTmp[intTime.LapNumber] = [intTime];
                            }
                        }
                    }
                }

                if (laps != null)
                {
                    SortedList<int, LapReal> orderedLaps = [];
                    long? prevDrvId = null;
                    int nbTyre = 0;
                    foreach (LapTime lap in laps)
                    {
                        // Lap 0 is never turned into a LapReal.
                        if (lap.LapNumber == 0)
                            continue;
                        // NbPitstop is cumulative: it counts every IN entry on this lap or any
                        // earlier one. Example: IN entries on laps 5 and 12 give 0 for lap 4, 1
                        // for laps 5 to 11 and 2 from lap 12 on.
                        int nbPitstop = 0;
                        bool isSpecialLap = false;
                        if (!inOutsTmp.IsNullOrEmpty())
                        {
                            foreach (InOutTime inOut in inOutsTmp)
                            {
                                if (inOut.LapNumber <= lap.LapNumber && inOut.TimeType == TimeType.IN)
                                {
                                    nbPitstop++;
                                }
                                if (inOut.LapNumber == lap.LapNumber && inOut.TimeType == TimeType.SpecialLap)
                                {
                                    isSpecialLap = true;
                                }
                            }
                        }
                        interTimesTmp.TryGetValue(lap.LapNumber, out List<InterTime> interTimes);
                        loopTimesTmp.TryGetValue(lap.LapNumber, out SortedList<TimeType, InterTime> loopTimes);
                        xtraSectionTimesTmp.TryGetValue(lap.LapNumber, out List<InterTime> xtraSectionTimes);
                        // Tyre lap counter reset rules: a manual lap with IsTyreChanged always
                        // resets it, a non-manual lap resets it when its driver differs from the
                        // previous lap's, and a manual lap without a tyre change keeps counting
                        // even across a driver change. Example with one driver: laps 1 to 3 get 1,
                        // 2, 3, and a manual tyre change on lap 4 gives 1 again.
                        if (!lap.IsManualTyreChange || !lap.IsTyreChanged)
                        {
                            if (!lap.IsManualTyreChange && prevDrvId != lap.DriverId)
                                nbTyre = 0;
                        }
                        else
                        {
                            nbTyre = 0;
                        }
                        // Updated for every kept lap, so a driver change is judged against the
                        // directly preceding lap; the first lap is compared with null.
                        prevDrvId = lap.DriverId;

                        nbTyre++;

                        // Keyed by lap number, so a duplicate lap number throws; the SortedList
                        // also puts laps in ascending lap order whatever the source order.
                        orderedLaps.Add(lap.LapNumber, new LapReal()
                        {
                            LapId = lap.Id,
                            SessionId = lap.SessionId,
                            CarId = _carId,
                            DrvId = lap.DriverId,
                            LapNumber = lap.LapNumber,
                            Laptime = lap.Laptime,
                            PassingTime = lap.PassingTime,
                            RaceTime = lap.RaceTime,
                            NbPitstop = nbPitstop,
                            IsSpecialLap = isSpecialLap,
                            InterTimes = interTimes,
                            LoopTimes = loopTimes?.Values,
                            XtraSectionTimes = xtraSectionTimes,
                            IsUsed = lap.IsUsed,
                            IsRetired = lap.IsRetired,
                            IsRetiredLapNumber = lap.IsRetiredLapNumber,
                            TyreLapCount = nbTyre,
                            Comment = lap.Comment,
                        });

                    }
                    // LapsReal stays in ascending lap order, which ManageCurrentRunningLap relies
                    // on when it takes the last element as the latest completed lap.
                    _ctx.LapsReal = [.. orderedLaps.Values];
                }

                //extrapolated laps:
                IList<LapExtrapolated> lapsExtrapolated = _mdl.LapExtrapolatedManager.GetExtrapolatedLaps(_carId);
                if (!lapsExtrapolated.IsNullOrEmpty())
                {
                    // Extrapolated laps are processed in lap order.
                    _ctx.LapsExtrapolated = [.. lapsExtrapolated.OrderBy(e => e.LapNumber)];
                }

                // Runs after LapsReal is complete and before any phase, so the synthetic running
                // lap takes part in the phases that iterate over real laps.
                ManageCurrentRunningLap(_carId, session);

                // Phases run in a fixed order on the same context: pre-process blocs over the real
                // laps, process blocs over the context's LapsCompleted, then post-process blocs
                // over the extrapolated laps; each phase sees what the earlier ones left in the
                // context.
                Calculate(_ctx.LapsReal, _preProcessCalculationBlocs);

                Calculate(_ctx.LapsCompleted, _processCalculationBlocs);
                Calculate(_ctx.LapsExtrapolated, _postProcessCalculationBlocs);

                if (_ctx.Result != null)
                {
                    _setResult?.Invoke(_mdl, _ctx.Result);
                    if (_sendNotification)
                    {
                        // The notification reads the result back from CalculByCarResultManager by
                        // car id rather than passing _ctx.Result directly.
                        _mdl.SendMvpMsg(Service.ServiceMsg.MsgCalculationResults,
                            new CalculationResultArgs(_mdl.CalculByCarResultManager.GetCalculationResult(_carId))
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                _mdl.Logger.Error("LorroRixClient::StartCalculationLap Error: " + ex.Message);
            }
        }

        /// <inheritdoc/>
        protected override void Calculate(IEnumerable<Lap> laps, IEnumerable<CalculationBlocBase> calBlocs)
        {
            // An empty lap set or bloc list skips the phase entirely, including
            // FinalizeCalculation.
            if (laps.IsNullOrEmpty() || calBlocs.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                // Resets the lap cursors so that a lap from an earlier phase is never seen as this
                // phase's first predecessor.
                _ctx.CurrentLap = null;
                _ctx.PreviousLap = null;
                foreach (Lap lap in laps)
                {
                    if (lap.LapNumber == 0)
                        continue;

                    // For each lap all blocs run in list order with CurrentLap set, while
                    // PreviousLap holds the prior non-zero lap, or null for the first one.
                    _ctx.CurrentLap = lap;
                    foreach (CalculationBlocBase calBloc in calBlocs)
                    {
                        calBloc.CalculateIteration(_ctx);
                    }
                    _ctx.PreviousLap = lap;
                }

                // Finalization runs once per bloc after the last lap, in the same bloc order.
                foreach (CalculationBlocBase calBloc in calBlocs)
                {
                    calBloc.FinalizeCalculation(_ctx);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, so StartCalculation goes on to the next
                // phase.
                _mdl.Logger.Error("LorroRixClient::StartCalculationOverAll Error: " + ex.Message);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Appends a LapReal flagged IsCurrentRunningLap for the lap after the last completed one,
        /// built from whatever sector, loop and extra-section times already exist for it. Nothing
        /// is added when the lap has none of these. Sector gaps are filled with evenly spaced
        /// synthetic entries. The lap's passing and race times are the later of its last sector
        /// time and last loop time.
        /// </summary>
        private void ManageCurrentRunningLap(long carId, Session session)
        {
            //add a fake running lap
            LapReal prevLapReal = _ctx.LapsReal?.LastOrDefault();
            // With no real laps the running lap is lap 1.
            int currentLap = prevLapReal != null ? prevLapReal.LapNumber + 1 : 1;

            InterTime inTime = null;
            InterTime outTime = null;

            IEnumerable<InOutTime> inOuts = _mdl.SrvTimes.GetAllInOutTimesByCarAndSession(carId, session.Id, _useRaceTimeFilter);
            int nbPits = 0;
            bool isSpecialLap = false;
            bool hasPitted = false;
            if (!inOuts.IsNullOrEmpty())
            {
                foreach (InOutTime inOut in inOuts)
                {
                    // Same cumulative pitstop count as for real laps, here up to and including the
                    // running lap; hasPitted only looks at IN or OUT entries on the running lap
                    // itself.
                    if (inOut.LapNumber <= currentLap && inOut.TimeType == TimeType.IN)
                    {
                        nbPits++;
                    }
                    if (inOut.LapNumber == currentLap && inOut.TimeType == TimeType.SpecialLap)
                    {
                        isSpecialLap = true;
                    }
                    if (inOut.LapNumber == currentLap)
                    {
                        //pit exit or in
                        if (inOut.TimeType == TimeType.IN || inOut.TimeType == TimeType.OUT)
                        {
                            hasPitted = true;
                        }
                    }
                }
            }


            List<InterTime> currentInterTimes = [];

            IEnumerable<InterTime> currentInterTimeSectors = _mdl.SrvTimes.GetInterTimesByCarSessionLapNumber(carId, session.Id, currentLap, _useRaceTimeFilter);
            IEnumerable<InterTime> currentLoops = _mdl.SrvTimes.GetLoopTimesByCarSessionLapNumber(carId, session.Id, currentLap, _useRaceTimeFilter);
            IEnumerable<InterTime> currentXtras = _mdl.SrvTimes.GetXtraSectionTimesByCarSessionLapNumber(carId, session.Id, currentLap, _useRaceTimeFilter);

            if (currentInterTimeSectors.IsNullOrEmpty() && currentLoops.IsNullOrEmpty() && currentXtras.IsNullOrEmpty())
                return;


            if (!currentInterTimeSectors.IsNullOrEmpty())
            {
                // Holds the last seen sector TimeType value; starting at 100 means a first sector
                // whose TimeType value exceeds 101 triggers gap filling from the previous lap's
                // times.
                int prevSectorTimeType = 100;
                // For the first sector the reference is the previous lap's race and passing times,
                // or 0 when there is no previous lap.
                double refRaceTime = prevLapReal?.RaceTime ?? 0;
                long refPassingTime = prevLapReal?.PassingTime ?? 0;
                // ToDictionary throws on two sectors with the same TimeType; sorting makes each
                // gap the difference between consecutive TimeType values.
                foreach (KeyValuePair<TimeType, InterTime> interT in currentInterTimeSectors.OrderBy(e => e.TimeType).ToDictionary(e => e.TimeType))
                {
                    int nbMissingTime = (int)interT.Key - prevSectorTimeType;
                    if (nbMissingTime > 1)
                    {
                        // Splits the time from the reference to the start of this sector by the
                        // number of missing sectors. Example: reference 0, RaceTime 4000 with
                        // IntermediaryTime 1000, gap 3: 1500 each, at race times 1500 and 3000.
                        double intermediaryTime = (interT.Value.RaceTime - interT.Value.IntermediaryTime - refRaceTime) / (nbMissingTime - 1);
                        double missingRaceTime = refRaceTime + intermediaryTime;
                        long missingPassingTime = refPassingTime + (long)intermediaryTime;
                        for (int i = 0; i < nbMissingTime - 1; i++)
                        {
                            // Each synthetic entry takes the next TimeType value after the last
                            // one, so together with the real sector the sequence has no holes.
                            int newSectorTime = ++prevSectorTimeType;
                            InterTime newInterTime = new()
                            {
                                CarId = carId,
                                SessionId = session.Id,
                                LapNumber = interT.Value.LapNumber,
                                TimeType = (TimeType)newSectorTime,
                                IntermediaryTime = intermediaryTime,
                                PassingTime = missingPassingTime,
                                RaceTime = missingRaceTime,
                            };
                            currentInterTimes.Add(newInterTime);
                            missingRaceTime += intermediaryTime;
                            missingPassingTime += (long)intermediaryTime;
                        }

                    }


                    // The real sector becomes the reference for the next gap and, if it is the
                    // last one, supplies inTime for the running lap's timing.
                    currentInterTimes.Add(interT.Value);
                    inTime = interT.Value;
                    refRaceTime = inTime.RaceTime;
                    refPassingTime = inTime.PassingTime;
                    prevSectorTimeType = (int)inTime.TimeType;
                }
            }

            List<InterTime> currentXtraSectionTimes = [];
            if (currentXtras is not null)
            {
                // Extra-section times are only put in TimeType order; they do not affect the
                // running lap's passing or race time.
                foreach (KeyValuePair<TimeType, InterTime> xtra in currentXtras.OrderBy(e => e.TimeType).ToDictionary(e => e.TimeType))
                {
                    currentXtraSectionTimes.Add(xtra.Value);
                }
            }

            List<InterTime> currentLoopTimes = [];
            if (currentLoops is not null)
            {
                foreach (KeyValuePair<TimeType, InterTime> loop in currentLoops.OrderBy(e => e.TimeType).ToDictionary(e => e.TimeType))
                {
                    // After the loop, outTime holds the loop time with the highest TimeType.
                    outTime = loop.Value;
                    currentLoopTimes.Add(loop.Value);
                }
            }

            // Last line in ds giving the used lap for the lap time calculation for all cars
            bool useTheLapAtLeastOneCar = false;
            // When the data source gives a flag it decides IsUsed; without one the lap counts as
            // used unless the car entered or left the pits on it.
            bool? currentLapIsUsed = _mdl.SrvTimes.GetCurrentLapIsUsedFlag(carId);
            if (!currentLapIsUsed.HasValue)
            {
                // We are before the first 30s marker. We use this lap for the current car
                useTheLapAtLeastOneCar = !hasPitted;
            }
            else
            {
                useTheLapAtLeastOneCar = currentLapIsUsed.Value;
            }

            bool isRetired = false;
            int retiredLapNumber = 0;
            if (prevLapReal is not null)
            {
                retiredLapNumber = prevLapReal.IsRetiredLapNumber;
                // The running lap is retired only when the previous lap is flagged retired with a
                // retired lap number equal to the running lap's number; otherwise the stored
                // number is 0.
                isRetired = prevLapReal.IsRetired && retiredLapNumber == currentLap;
            }

            // Use the last timing to be up to date with the most recent timings from ds (for exemple with Amateur drivers in intermediate laps after pit exit)
            long passingTime = Math.Max(outTime?.PassingTime ?? 0, inTime?.PassingTime ?? 0);
            // With only extra-section times, both the passing time and the race time stay 0.
            double raceTime = Math.Max(outTime?.RaceTime ?? 0, inTime?.RaceTime ?? 0);
            // DrvId is inherited from the previous lap, while LapId 0 and an unset Laptime set
            // this entry apart from completed laps.
            _ctx.LapsReal.Add(new LapReal()
            {
                LapId = 0,
                SessionId = session.Id,
                CarId = carId,
                DrvId = prevLapReal?.DrvId,
                LapNumber = currentLap,
                //need a value for sorting
                IsCurrentRunningLap = true,
                PassingTime = passingTime,
                RaceTime = raceTime,
                NbPitstop = nbPits,
                IsSpecialLap = isSpecialLap,
                InterTimes = currentInterTimes,
                LoopTimes = currentLoopTimes,
                XtraSectionTimes = currentXtraSectionTimes,
                IsUsed = useTheLapAtLeastOneCar,
                IsRetired = isRetired,
                IsRetiredLapNumber = isRetired ? retiredLapNumber : 0,
            });
        }


        #endregion
    }
}
