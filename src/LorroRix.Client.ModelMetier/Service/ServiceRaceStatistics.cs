/*
 * Turns one car's calculated stints, live lap times and race-wide results into a nested timeline
 * for a scheduler view, plus a summary of totals and averages for that car. CreateCarItem walks
 * the car's stint results in order and builds a tree. At the top level sit blank items, driver
 * blocks and driver-change pit stops; each driver block holds a tyre block, which holds stints and
 * pit stops; each stint holds blank gaps and laps. Driven laps take their times from the session
 * lap data, and extrapolated laps take theirs from the calculation's extrapolated laps.
 * GetRaceStatisticsViewModels calls CreateCarItem once per car with results, while BuildLapLabel
 * and ConvertTimeSpanToString make each lap's short text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceRaceStatistics : Service<LorroRixClientModel>, IServiceRaceStatistics
    {
        public ServiceRaceStatistics() : base()
        {
        }

        /// <summary>
        /// Returns null when there is no current session, the car is unknown, or any step throws;
        /// otherwise returns the car row with its CarSummary filled. Items sit on a race-time axis
        /// in milliseconds, since lap durations come from TimeSpan.TotalMilliseconds and are
        /// subtracted from race times. totalCarItemDuration receives the last top-level item's end
        /// time divided by 1000, and is 0 on the early null returns.
        /// </summary>
        public CarItem CreateCarItem(long carId, SynchronizationContext synchronizationContext, SchedulerOptions schedulerOptions, out double totalCarItemDuration, double currentHeight = 50)
        {
            // An out parameter must be assigned on every path, including the early null returns
            // and the catch block.
            totalCarItemDuration = 0;

            CarItem carItem = null;
            double totalDrivingTime = 0;
            double totalStopTime = 0;
            int nbPitStop = 0;
            // MaxValue marks that no pit stop was seen; the summary turns it into 0.
            double minPitStopTime = double.MaxValue;
            int stintCount = 0;
            int totalLapCount = 0;
            List<double> avgTrackTimeIn = new List<double>();
            List<double> avgTrackTimeOut = new List<double>();
            // Pairs of stint average lap time and valid lap count, later combined into a
            // lap-weighted car average.
            List<Tuple<double, int>> laptimes = new List<Tuple<double, int>>();
            // Valid lap count of the driven part of the current stint, needed when its
            // extrapolated remainder is merged with it.
            int currentStintValidLapCount = 0;

            bool isWatchedCar = false;

            try
            {
                // Everything depends on the selected session; with none, no row is built.
                Session currentSession = ((IReadOnlyDataManager<long, Session>)Mdl.SessionManager).GetValue(Mdl.SrvContextSelector.CurrentSessionId);
                if (currentSession == null)
                {
                    return null;
                }

                bool isRace = currentSession.SessionType == SessionType.Race;

                Car car = ((IReadOnlyDataManager<long, Car>)Mdl.CarManager).GetValue(carId);
                if (car == null) { return null; }

                // Only a watched car with a strategy engine type set shows rank and total race
                // time in the summary.
                isWatchedCar = car.Watch && Mdl.ConfigMng.StrategyEngineInstanceType != StrategyEngineInstanceType.Not_Defined;

                // A car may hold several rows with the same lap number, for example laps from two
                // sessions; the last row of each lap is kept, as FindLap does.
                Dictionary<int, LaptimeViewModel> sessionLaptimes = Mdl.SrvTimes.GetLaptimeViewModelsForCar(carId)?.GroupBy(e => e.LapNumber).ToDictionary(g => g.Key, g => g.Last());
                // A missing lap list becomes an empty dictionary, so later lookups simply miss
                // instead of failing.
                sessionLaptimes = sessionLaptimes ?? new Dictionary<int, LaptimeViewModel>();

                IEnumerable<Driver> drivers = Mdl.SrvCarDriver.GetAllDrivers(carId);

                string userTeamcolor = Mdl.SrvCarDriver.GetCarLocalColor(car?.CarNumber);
                CarViewModel carViewModel = new CarViewModel(car, Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, car.Color, car.Category), userTeamcolor, drivers);

                // The reference lap time and allowed delta are scaled by 1000, the same scaling
                // the track times in and out get below; their sum is the upper bound for those
                // averages.
                double reflaptime = Mdl.SrvRaceParameters.CarLaptimeRef(carId) * 1000d;
                double allowedDeltaLaptime = Mdl.ConfigMng.MovingAverageDeltaLaptime * 1000d;

                // Colors arrive as an eight-item tuple. Item1 and Item2 color the driver rows and
                // Item4 the extrapolated lap text. Item5 and Item6, then Item7 and Rest.Item1, are
                // the two pairs of alternating lap backgrounds.
                ValueTuple<string, string, string, string, string, string, string, ValueTuple<string>> carColors = Mdl.SrvCarDriver.GetViewModelCarColors(carViewModel);
                string driverRowColor = carColors.Item1;
                string driverForegroundColor = carColors.Item2;
                string colorCarColorByCategory = carColors.Item5;
                string colorCarColorByCategory2 = carColors.Item6;
                string colorCarColorByCategory3 = carColors.Item7;
                string colorCarColorByCategory4 = carColors.Rest.Item1;
                string foregroundColorCarColorByCategory = carColors.Item4;

                // Shared by all stints of the car, so lap shading keeps alternating across stint
                // boundaries instead of restarting per stint.
                bool lapcolorflag = true;

                // Row flags copy the scheduler options; the summary below reads the same options
                // for its own flags.
                carItem = new CarItem(synchronizationContext)
                {
                    CarColor = carViewModel.CarColorDisplay.ToString(),
                    CarId = carId,
                    CarNumber = carViewModel.CarNumber,
                    TeamName = carViewModel.TeamName,
                    IsEnemy = carViewModel.IsEnemyToFollow,
                    IsInMyTeam = carViewModel.IsInMyTeam,
                    ClassName = carViewModel.Category,
                    Height = currentHeight,
                    IsDriverVisible = schedulerOptions.IsDriverVisible,
                    IsLapsVisible = schedulerOptions.IsLapsVisible,
                    IsStintsVisible = schedulerOptions.IsStintsVisible,
                    IsPitWindowVisible = schedulerOptions.IsPitWindowVisible,
                    IsTyresVisible = schedulerOptions.IsTyresVisible,
                    IsSummaryvisible = schedulerOptions.IsSummaryVisible
                };
                // Paired with EndUpdateCascade at the end of the try; if anything throws in
                // between, that call is skipped and the item is dropped anyway.
                carItem.BeginUpdateCascade();

                // Built lazily on the first extrapolated stint that has laps, then reused for
                // later extrapolated stints.
                Dictionary<int, LapExtrapolated> carLapsExtrapolatedByLapNumber = null;

                CalculationResult calculResults = Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(carId);
                if (calculResults?.StintResults != null)
                {
                    DriverItem driverItm = null;
                    TyreItem tyreItm = null;
                    StintItem lastStint = null;
                    CurrentStintItem carCurrentStintItem = null;

                    // Marks the first stint, so a leading blank can be added and a driver block is
                    // always opened.
                    bool isFirstIteration = true;
                    bool extrapolationFlag = false;
                    foreach (StintResult calculStint in calculResults.StintResults)
                    {
                        if (!extrapolationFlag && calculStint.IsExtrapolatedStint)
                        {
                            extrapolationFlag = true;
                        }

                        // A first stint starting after 0 gets a blank item from 0 to its start, so
                        // the row begins at race start.
                        if (isFirstIteration && calculStint.StintStartTime > 0)
                        {
                            BlankItem blank = new BlankItem(synchronizationContext)
                            {
                                CarId = carId,
                                StartTime = 0,
                                EndTime = calculStint.StintStartTime,
                                IsVisible = true,
                            };

                            blank.BeginUpdateCascade();
                            carItem.SchedulerItems.Add(blank);
                        }

                        string driverName = null;
                        // A missing driver id and an id not found among the car's drivers both
                        // show the no-driver name.
                        if (calculStint.DriverId != null)
                        {
                            driverName = drivers?.FirstOrDefault(e => e.Id == calculStint.DriverId)?.Name ?? DataTools.NoDriverName;
                        }
                        else
                        {
                            driverName = DataTools.NoDriverName;
                        }

                        // A new driver block opens on the first stint, or when the driver name
                        // differs (ignoring case) and this is not another result for the current
                        // stint already seen. The extrapolated remainder shares the current
                        // stint's number, so it never splits a driver block. Otherwise the running
                        // block is extended by this stint's duration.
                        if (isFirstIteration || (!driverName.Equals(driverItm?.Caption, StringComparison.InvariantCultureIgnoreCase) && (carCurrentStintItem == null || carCurrentStintItem.StintNumber != calculStint.StintNumber)))
                        {
                            DriverItem newDriverItm = new DriverItem(synchronizationContext)
                            {
                                Caption = driverName,
                                CarId = carId,
                                Color = driverRowColor,
                                ForegroundColor = driverForegroundColor,
                                IsTyresVisible = schedulerOptions.IsTyresVisible,
                                IsVisible = schedulerOptions.IsDriverVisible,
                                Description = string.Empty,
                                IsExtrapolated = calculStint.IsExtrapolatedStint,
                                StartTime = calculStint.StintStartTime,
                                EndTime = calculStint.StintStartTime + calculStint.StintDuration
                            };
                            newDriverItm.BeginUpdateCascade();

                            if (driverItm != null)
                            {
                                // When the previous tyre block ends with a pit stop, that stop is
                                // treated as the driver change. It is moved out of the tyre block
                                // and the last stint to the top level, between the two drivers,
                                // and both driver blocks are trimmed to meet it.
                                PitStopItem driverChangePitStop = tyreItm?.Children?.LastOrDefault() as PitStopItem;
                                if (driverChangePitStop != null)
                                {
                                    tyreItm.Children.Remove(driverChangePitStop);
                                    lastStint?.Children?.Remove(driverChangePitStop);

                                    carItem.SchedulerItems.Add(driverChangePitStop);

                                    driverItm.EndTime = driverChangePitStop.StartTime;

                                    newDriverItm.StartTime = driverChangePitStop.EndTime;
                                }
                            }

                            carItem.SchedulerItems.Add(newDriverItm);
                            driverItm = newDriverItm;

                            // Clearing the tyre block forces a fresh one under the new driver just
                            // below.
                            tyreItm = null;
                        }
                        else
                        {
                            if (driverItm != null)
                            {
                                driverItm.EndTime = driverItm.EndTime + calculStint.StintDuration;
                            }

                        }

                        // A tyre block spans the stints of one driver block: a new one starts with
                        // each driver block, and later stints only extend its end.
                        if (tyreItm == null)
                        {
                            tyreItm = new TyreItem(synchronizationContext)
                            {
                                Caption = LabelProvider.TyreTypeHeader,
                                DegradationInfos = LabelProvider.DegradationInfosHeader,
                                Color = driverRowColor,
                                ForegroundColor = driverForegroundColor,
                                IsDegradationInfosVisible = schedulerOptions.IsDegradationInfosVisible,
                                IsStintsVisible = schedulerOptions.IsStintsVisible,
                                IsVisible = schedulerOptions.IsTyreTypeVisible,
                                IsExtrapolated = calculStint.IsExtrapolatedStint,
                                StartTime = calculStint.StintStartTime,
                                EndTime = calculStint.StintStartTime + calculStint.StintDuration
                            };
                            tyreItm.BeginUpdateCascade();
                            driverItm.Children.Add(tyreItm);
                        }
                        else
                        {
                            if (tyreItm != null)
                            {
                                tyreItm.EndTime += calculStint.StintDuration;
                            }
                        }

                        // Only the first stint flagged current creates the current-stint item. Its
                        // pit window takes the lap count and duration of the stint before it, or 0
                        // when there is none.
                        if (calculStint.IsCurrentStint && carCurrentStintItem == null)
                        {
                            carCurrentStintItem = new CurrentStintItem(synchronizationContext)
                            {
                                StintNumber = calculStint.StintNumber,
                                CarId = carId,
                                Color = driverRowColor,
                                ForegroundColor = driverForegroundColor,
                                Caption = calculStint.StintNumber.ToString(),
                                HasExtrapolatedStint = false,
                                HasCompletedStint = false,
                                IsVisible = schedulerOptions.IsStintNumberVisible,
                                PitWindow = new PitWindow() { NbLap = lastStint?.LapCount ?? 0, Time = lastStint?.Duration ?? 0 },
                                IsPitWindowVisible = schedulerOptions.IsPitWindowVisible,
                                IsPitWindowLapCountVisible = schedulerOptions.IsPitWindowVisible && schedulerOptions.IsPitWindowLapCountVisible,
                                IsPitWindowTimeVisible = schedulerOptions.IsPitWindowVisible && schedulerOptions.IsPitWindowTimeVisible,
                                IsAvgLaptimeVisible = schedulerOptions.IsAvgLaptimeVisible,
                                IsLapCountVisible = schedulerOptions.IsLapCountVisible,
                                IsStintDurationVisible = schedulerOptions.IsStintDurationVisible,
                                IsPitStopDurationVisible = schedulerOptions.IsPitStopDurationVisible,
                                IsTrackTimeInVisible = schedulerOptions.IsTrackTimeInVisible,
                                IsTrackTimeOutVisible = schedulerOptions.IsTrackTimeOutVisible
                            };
                            carCurrentStintItem.BeginUpdateCascade();
                        }

                        // Overwritten on each pass, so the summary reports the number of the last
                        // stint result rather than a count of items.
                        stintCount = calculStint.StintNumber;

                        totalDrivingTime += calculStint.StintDuration;

                        // Stints without a positive average are left out of the car average.
                        if (calculStint.AverageLaptime > 0)
                        {
                            laptimes.Add(new Tuple<double, int>(calculStint.AverageLaptime, calculStint.ValidLapCount));
                        }

                        // PitStopDuration is the gap between this stint's start and the previous
                        // shown stint's end. The first stint gets 0, so no pit stop is drawn
                        // before it.
                        StintItem stint = new StintItem(synchronizationContext)
                        {
                            Caption = calculStint.StintNumber.ToString(),
                            AvgLaptime = calculStint.AverageLaptime,
                            Color = driverRowColor,
                            ForegroundColor = driverForegroundColor,
                            IsAvgLaptimeVisible = schedulerOptions.IsAvgLaptimeVisible,
                            IsCurrentStint = calculStint.IsCurrentStint,
                            IsExtrapolated = calculStint.IsExtrapolatedStint,
                            IsPitStopDurationVisible = schedulerOptions.IsPitStopDurationVisible,
                            IsTrackTimeInVisible = schedulerOptions.IsTrackTimeInVisible,
                            IsTrackTimeOutVisible = schedulerOptions.IsTrackTimeOutVisible,
                            IsLapsVisible = schedulerOptions.IsLapsVisible,
                            IsLapCountVisible = schedulerOptions.IsLapCountVisible,
                            IsVisible = schedulerOptions.IsStintNumberVisible,
                            IsStintDurationVisible = schedulerOptions.IsStintDurationVisible,
                            CarId = carId,
                            LapCount = calculStint.LapCount,
                            PitStopDuration = (lastStint != null) ? calculStint.StintStartTime - lastStint.EndTime : 0,
                            StartTime = calculStint.StintStartTime,
                            EndTime = calculStint.StintStartTime + calculStint.StintDuration
                        };


                        StintItem currentStint = stint;
                        currentStint.BeginUpdateCascade();

                        // The current stint may arrive as two results with the same number. Its
                        // driven part becomes CompletedStint, and its extrapolated remainder is
                        // wrapped in ExtrapolatedStint, which then replaces currentStint so the
                        // pit stops and laps below attach to the wrapper.
                        if (calculStint.IsCurrentStint)
                        {
                            if (!calculStint.IsExtrapolatedStint)
                            {
                                carCurrentStintItem.CompletedStint = currentStint;
                                currentStintValidLapCount = calculStint.ValidLapCount;
                            }
                            else
                            {
                                carCurrentStintItem.ExtrapolatedStint = new CurrentExtrapolatedStintItem(currentStint, synchronizationContext);
                                carCurrentStintItem.BeginUpdateCascade();
                                currentStint = carCurrentStintItem.ExtrapolatedStint;

                                if (carCurrentStintItem.CompletedStint != null)
                                {
                                    // The merged average lap time covers the whole current stint,
                                    // weighted by valid laps. For example, 90000 over 10 laps and
                                    // 92000 over 20 give (900000 + 1840000) / 30 = 91333.3. It
                                    // falls to 0 with no valid laps or a NaN average.
                                    int calculatedStintValidLapCount = currentStintValidLapCount + calculStint.ValidLapCount;

                                    double calculatedAvgLaptime = (calculatedStintValidLapCount > 0 && !double.IsNaN(carCurrentStintItem.CompletedStint.AvgLaptime) && !double.IsNaN(carCurrentStintItem.ExtrapolatedStint.AvgLaptime)) ? ((carCurrentStintItem.CompletedStint.AvgLaptime * currentStintValidLapCount) + (carCurrentStintItem.ExtrapolatedStint.AvgLaptime * calculStint.ValidLapCount)) / calculatedStintValidLapCount : 0;

                                    // Lap count and total duration are likewise summed across the
                                    // driven and extrapolated parts.
                                    carCurrentStintItem.ExtrapolatedStint.LapCount += carCurrentStintItem.CompletedStint.LapCount;
                                    carCurrentStintItem.ExtrapolatedStint.AvgLaptime = calculatedAvgLaptime;
                                    carCurrentStintItem.ExtrapolatedStint.TotalDuration = carCurrentStintItem.ExtrapolatedStint.Duration + carCurrentStintItem.CompletedStint.Duration;
                                }
                            }
                        }

                        // A positive gap before the stint becomes a pit-stop item from the
                        // previous stint's end to this stint's start. It counts toward the total
                        // stop time, the stop count and the shortest stop.
                        if (currentStint.PitStopDuration > 0)
                        {
                            PitStopItem mandatoryPitstopItem = new PitStopItem(synchronizationContext)
                            {
                                CarId = carId,
                                IsExtrapolated = calculStint.IsExtrapolatedStint,
                                IsVisible = true,
                                StartTime = (lastStint != null) ? lastStint.EndTime : 0,
                                EndTime = currentStint.StartTime,
                            };
                            mandatoryPitstopItem.BeginUpdateCascade();

                            totalStopTime += mandatoryPitstopItem.Duration;
                            nbPitStop++;
                            if (minPitStopTime > mandatoryPitstopItem.Duration)
                            {
                                minPitStopTime = mandatoryPitstopItem.Duration;
                            }

                            bool isPitAdded = true;
                            if (tyreItm != null)
                            {
                                // A childless tyre block was just opened for a new driver, so the
                                // stop belongs between drivers. It is inserted at the top level
                                // after the last item other than the new driver block; that item
                                // is cut back to the stop's start, and the new tyre and driver
                                // blocks start at its end. If that item is a blank or there is
                                // none, the stop goes to the usual place below.
                                if (tyreItm.Children?.IsNullOrEmpty() == true && driverItm != null)
                                {
                                    SchedulerItemBase last = carItem.SchedulerItems?.LastOrDefault(e => e != driverItm);
                                    if (last != null && !(last is BlankItem))
                                    {
                                        int index = carItem.SchedulerItems.IndexOf(last);
                                        carItem.SchedulerItems.Insert(index + 1, mandatoryPitstopItem);

                                        isPitAdded = false;

                                        last.EndTime = mandatoryPitstopItem.StartTime;
                                        if (tyreItm != null)
                                        {
                                            tyreItm.StartTime = mandatoryPitstopItem.EndTime;
                                        }

                                        driverItm.StartTime = mandatoryPitstopItem.EndTime;
                                    }

                                }
                            }

                            // Otherwise the stop sits in the tyre block and is also listed under
                            // the previous stint, and the tyre and driver blocks are lengthened by
                            // its duration.
                            if (isPitAdded)
                            {
                                tyreItm?.Children?.Add(mandatoryPitstopItem);
                            }

                            if (tyreItm != null && isPitAdded)
                            {
                                tyreItm.EndTime += mandatoryPitstopItem.Duration;
                            }

                            if (lastStint != null && isPitAdded)
                            {
                                lastStint.Children.Add(mandatoryPitstopItem);
                            }

                            if (driverItm != null && isPitAdded)
                            {
                                driverItm.EndTime = driverItm.EndTime + mandatoryPitstopItem.Duration;
                            }
                        }

                        if (calculStint.Laptimes != null)
                        {
                            // For the extrapolated part of the current stint, relative lap numbers
                            // continue from the driven part; for example, 12 driven laps make the
                            // first extrapolated lap number 13. lastLapCount is the relative
                            // number this result's final lap will get.
                            int cumulativeLapCount = (calculStint.IsCurrentStint && calculStint.IsExtrapolatedStint && carCurrentStintItem?.CompletedStint != null) ? carCurrentStintItem.CompletedStint.LapCount : 0;
                            int lastLapCount = cumulativeLapCount + calculStint.Laptimes.Count();

                            // Extrapolated laps of this car, keyed by lap number; a later entry
                            // with the same number replaces an earlier one.
                            if (calculStint.IsExtrapolatedStint && carLapsExtrapolatedByLapNumber == null && calculResults.LapsExtrapolated != null)
                            {
                                carLapsExtrapolatedByLapNumber = new Dictionary<int, LapExtrapolated>();

                                foreach (LapExtrapolated carLapExtrapolated in calculResults.LapsExtrapolated)
                                {
                                    if (carLapExtrapolated.CarId == carId)
                                    {
                                        carLapsExtrapolatedByLapNumber[carLapExtrapolated.LapNumber] = carLapExtrapolated;
                                    }
                                }
                            }

                            foreach (LapInfo calculLap in calculStint.Laptimes)
                            {
                                // Both counters advance before any skip below, so a lap without
                                // data still uses up a relative number and counts in
                                // TotalLapCount.
                                cumulativeLapCount++;
                                totalLapCount++;

                                string lapDurationDisplay = null;
                                int absoluteLapNumber = 0;
                                double calcRacetime = 0;
                                double calcDuration = 0;
                                bool isImprovedCarLapTime = false;
                                bool isImprovedOverallLapTime = false;

                                if (calculStint.IsExtrapolatedStint)
                                {
                                    // Extrapolated laps are looked up by the lap's Id, not its
                                    // LapNumber, and a lap not found keeps zero race time and
                                    // duration. The session lap with the same lap number only
                                    // supplies the shown track times in and out, which are not
                                    // added to the averages.
                                    if (carLapsExtrapolatedByLapNumber?.TryGetValue((int)calculLap.Id, out LapExtrapolated carCalculLap) == true)
                                    {
                                        if (carCalculLap == null) { continue; }

                                        absoluteLapNumber = carCalculLap.LapNumber;
                                        calcRacetime = carCalculLap.RaceTime;
                                        calcDuration = carCalculLap.Laptime;

                                        if (sessionLaptimes.TryGetValue(calculLap.LapNumber, out LaptimeViewModel laptimeViewModel) == true)
                                        {
                                            if (laptimeViewModel != null)
                                            {
                                                if (laptimeViewModel.PitInRaceTime != null)
                                                {
                                                    currentStint.TrackTimeIN = (laptimeViewModel.EstimatedLaptimeWithoutPitstop ?? 0) * 1000d;
                                                }

                                                if (laptimeViewModel.PitOutRaceTime != null)
                                                {
                                                    currentStint.TrackTimeOUT = (laptimeViewModel.EstimatedLaptimeWithoutPitstop ?? 0) * 1000d;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Driven laps need a session lap with a race time or they are
                                    // skipped; the duration comes from LastLaptime in
                                    // milliseconds.
                                    if (!sessionLaptimes.TryGetValue(calculLap.LapNumber, out LaptimeViewModel sessionLap) || sessionLap == null || sessionLap.Racetime == null) { continue; }

                                    absoluteLapNumber = sessionLap.LapNumber;
                                    calcRacetime = sessionLap.Racetime.Value;
                                    calcDuration = sessionLap.LastLaptime.Value.TotalMilliseconds;
                                    isImprovedCarLapTime = sessionLap.IsImprovedCarLapTime;
                                    isImprovedOverallLapTime = sessionLap.IsImprovedOverallLapTime;

                                    if (sessionLap.PitInRaceTime != null)
                                    {
                                        currentStint.TrackTimeIN = (sessionLap.EstimatedLaptimeWithoutPitstop ?? 0) * 1000d;

                                        // Only plausible times feed the averages: positive and at
                                        // most the reference plus the delta. For example, with
                                        // 100000 and 5000, 104000 is kept and 106000 dropped. Each
                                        // in or out lap also overwrites the stint's shown value,
                                        // so the stint keeps the last one.
                                        if (currentStint.TrackTimeIN > 0 && currentStint.TrackTimeIN <= (reflaptime + allowedDeltaLaptime))
                                        {
                                            avgTrackTimeIn.Add(currentStint.TrackTimeIN);
                                        }
                                    }

                                    if (sessionLap.PitOutRaceTime != null)
                                    {
                                        currentStint.TrackTimeOUT = (sessionLap.EstimatedLaptimeWithoutPitstop ?? 0) * 1000d;

                                        if (currentStint.TrackTimeOUT > 0 && currentStint.TrackTimeOUT <= (reflaptime + allowedDeltaLaptime))
                                        {
                                            avgTrackTimeOut.Add(currentStint.TrackTimeOUT);
                                        }
                                    }
                                }

                                lapDurationDisplay = BuildLapLabel(calculLap, calcDuration, cumulativeLapCount);

                                // A lap spans from its race time minus its duration up to its race
                                // time.
                                double lapStartTime = calcRacetime - calcDuration;

                                // The first lap of a stint is fitted to the stint start: a later
                                // start leaves a blank gap item, and an earlier one is clamped. If
                                // the driven part of the current stint has laps, its extrapolated
                                // part never reaches 1 here.
                                if (cumulativeLapCount == 1)
                                {
                                    if (lapStartTime > currentStint.StartTime)
                                    {
                                        BlankItem blankItem = new BlankItem(synchronizationContext)
                                        {
                                            CarId = carId,
                                            StartTime = currentStint.StartTime,
                                            EndTime = lapStartTime,
                                            IsVisible = true
                                        };
                                        blankItem.BeginUpdateCascade();

                                        currentStint.Children.Add(blankItem);
                                    }
                                    else if (lapStartTime < currentStint.StartTime)
                                    {
                                        lapStartTime = currentStint.StartTime;
                                    }
                                }

                                // The result's last lap ends at the stint's end instead of its own
                                // race time, so the laps fill the stint. Extrapolated laps get the
                                // gray background and the second pair of alternating colors.
                                LapItem litteralLapItem = new LapItem(synchronizationContext)
                                {
                                    AbsoluteLapNumber = absoluteLapNumber,
                                    CarId = carId,
                                    LapTime = lapDurationDisplay,
                                    Color = (calculStint.IsExtrapolatedStint) ? ColorValues.LightGray : driverRowColor,
                                    ForegroundColor = (calculStint.IsExtrapolatedStint) ? foregroundColorCarColorByCategory : driverForegroundColor,
                                    AlternateColor = (calculStint.IsExtrapolatedStint) ? ((lapcolorflag) ? colorCarColorByCategory3 : colorCarColorByCategory4) : ((lapcolorflag) ? colorCarColorByCategory : colorCarColorByCategory2),
                                    IsAbsoluteLapNumberVisible = schedulerOptions.IsAbsoluteLapNumberVisible,
                                    IsExtrapolated = calculStint.IsExtrapolatedStint,
                                    IsVisible = schedulerOptions.IsLaptimeVisible,
                                    RelativeLapNumber = cumulativeLapCount,
                                    IsRelativeLapNumberVisible = schedulerOptions.IsRelativeLapNumberVisible,
                                    StartTime = lapStartTime,
                                    EndTime = cumulativeLapCount == lastLapCount ? currentStint.EndTime : calcRacetime,
                                    IsImprovedCarLaptime = isImprovedCarLapTime,
                                    IsImprovedOverallLapTime = isImprovedOverallLapTime
                                };
                                litteralLapItem.BeginUpdateCascade();

                                currentStint.Children.Add(litteralLapItem);

                                // Skipped laps never reach this toggle, so they leave the shading
                                // unchanged.
                                lapcolorflag = !lapcolorflag;
                            }
                        }


                        // The stint just built, or the current-stint wrapper, is what the next
                        // stint measures its pit gap from.
                        lastStint = currentStint;

                        // The current-stint item is added to the tyre block once, even when the
                        // current stint arrives as both a driven and an extrapolated result; other
                        // stints are added as they come.
                        if (calculStint.IsCurrentStint)
                        {
                            if (tyreItm?.Children != null && !tyreItm.Children.Contains(carCurrentStintItem))
                            {
                                tyreItm?.Children?.Add(carCurrentStintItem);
                            }
                        }
                        else
                        {
                            tyreItm?.Children?.Add(lastStint);
                        }

                        isFirstIteration = false;
                    }
                }

                // The car average lap time is weighted by valid laps. For example, stints of 90000
                // over 10 laps and 91000 over 20 give 2720000 / 30 = 90666.7; the result is 0 when
                // no stint had valid laps.
                double avgLaptime = 0;
                int totalLaptime = 0;
                foreach (Tuple<double, int> lap in laptimes)
                {
                    avgLaptime += lap.Item1 * lap.Item2;
                    totalLaptime += lap.Item2;
                }
                avgLaptime = (totalLaptime > 0) ? avgLaptime / totalLaptime : 0;

                // The car's own rank result is the default. A matching car id in the overall
                // end-of-race ranking replaces it with that entry's key, and the first match wins.
                int rank = calculResults?.RankResult?.Rank ?? 0;
                CalculationResult overallcalculResults = Mdl.SrvCalcul.CalculResultOverallManager.GetOverallCalculationResult();
                if (overallcalculResults?.EndRaceRank != null)
                {
                    foreach (KeyValuePair<int, long> rankByCarId in overallcalculResults.EndRaceRank)
                    {
                        if (rankByCarId.Value == carId)
                        {
                            rank = rankByCarId.Key;
                            break;
                        }
                    }
                }

                // With no positive driver id in the rank result, the driver lowest in Order
                // is shown.
                long firstDriverId = calculResults?.RankResult?.DrvId ?? 0;
                if (firstDriverId <= 0)
                {
                    Driver firstDriver = drivers?.OrderBy(e => e.Order).FirstOrDefault();
                    if (firstDriver != null)
                    {
                        carItem.DriverShortName = firstDriver.ShortName;
                    }
                }
                else
                {
                    Driver firstDriver = drivers.FirstOrDefault(e => e.Id == firstDriverId);
                    if (firstDriver != null)
                    {
                        carItem.DriverShortName = firstDriver.ShortName;
                    }
                }

                // The total race time is the end of the last item in the top-level list. It goes
                // out divided by 1000 through the out value and back in milliseconds in the
                // summary.
                double totalRacetime = 0;
                SchedulerItemBase lastItem = carItem.SchedulerItems.LastOrDefault();
                if (lastItem != null)
                {
                    totalRacetime = lastItem.EndTime / 1000d;
                }

                carItem.IsWatchedCar = isWatchedCar;
                carItem.IsRace = isRace;
                carItem.CarSummary = new CarSummary()
                {
                    CarColor = carViewModel.CarColorDisplay.ToString(),
                    CarId = carId,
                    CarNumber = carViewModel.CarNumber,
                    AvgLaptime = avgLaptime,
                    Rank = rank,
                    TotalLapCount = totalLapCount,
                    TotalRacetime = totalRacetime * 1000d,
                    TotalStopTime = totalStopTime,
                    AvgTrackTimeIN = avgTrackTimeIn.IsNullOrEmpty() ? 0 : avgTrackTimeIn.Average(),
                    AvgTrackTimeOUT = avgTrackTimeOut.IsNullOrEmpty() ? 0 : avgTrackTimeOut.Average(),
                    TyreSummary = LabelProvider.TyreSummaryHeader,
                    TotalStintCount = stintCount,
                    TotalDrivingTime = totalDrivingTime,
                    NbPitStop = nbPitStop,
                    MinPitStopTime = minPitStopTime == double.MaxValue ? 0 : minPitStopTime,

                    IsRankVisible = schedulerOptions.IsDriverVisible && isRace && isWatchedCar,
                    IsTotalRacetimeVisible = schedulerOptions.IsDriverVisible && isRace && isWatchedCar,
                    IsTotalStintCountVisible = schedulerOptions.IsStintNumberVisible,
                    IsTyreSummaryVisible = schedulerOptions.IsTyreTypeVisible,
                    IsTyreDegrationSummaryVisible = schedulerOptions.IsDegradationInfosVisible,
                    IsAvgLaptimeVisible = schedulerOptions.IsAvgLaptimeVisible,
                    IsTotalLapCountVisible = schedulerOptions.IsLapCountVisible,
                    IsTotalStopTimeVisible = schedulerOptions.IsPitStopDurationVisible,
                    IsTotalDrivingTimeVisible = schedulerOptions.IsStintDurationVisible,
                    IsPitWindowLapCountVisible = schedulerOptions.IsPitWindowVisible && schedulerOptions.IsPitWindowLapCountVisible,
                    IsPitWindowTimeVisible = schedulerOptions.IsPitWindowVisible && schedulerOptions.IsPitWindowTimeVisible,
                    IsLapLaptimeVisible = schedulerOptions.IsLaptimeVisible,
                    IsLapRelativeLaptCountVisible = schedulerOptions.IsRelativeLapNumberVisible,
                    IsLapAbsoluteLaptCountVisible = schedulerOptions.IsAbsoluteLapNumberVisible,
                    IsTrackTimeInAvgVisible = schedulerOptions.IsTrackTimeInVisible,
                    IsTrackTimeOutAvgVisible = schedulerOptions.IsTrackTimeOutVisible,
                };

                totalCarItemDuration = totalRacetime;

                carItem.EndUpdateCascade();

            }
            catch (Exception ex)
            {
                // A failure is only logged. The caller gets null, and the out value keeps whatever
                // was set before the failure.
                Logger.Warn(GetType().Name + " CreateCarItem error " + ex.Message);
                carItem = null;
            }

            return carItem;
        }

        /// <summary>
        /// Builds one entry per car with calculation results, each made by CreateCarItem with the
        /// default scheduler options and row height 50; the out duration is not used. Cars whose
        /// item or summary comes back null are skipped, and an empty id list or an exception yields
        /// an empty sequence.
        /// </summary>
        public IEnumerable<RaceStatisticsViewModel> GetRaceStatisticsViewModels(SynchronizationContext syncCtx)
        {
            try
            {
                List<RaceStatisticsViewModel> models = new List<RaceStatisticsViewModel>();

                IEnumerable<long> carIds = Mdl.SrvCalcul.CalculResultByCarManager.GetCarIds();
                if (carIds.IsNullOrEmpty())
                {
                    return Enumerable.Empty<RaceStatisticsViewModel>();
                }

                foreach (long carId in carIds)
                {
                    CarItem carItem = CreateCarItem(carId, syncCtx, SchedulerOptions.CreateDefault(), out double totalCarItemDuration, 50);

                    if (carItem?.CarSummary != null)
                    {
                        models.Add(new RaceStatisticsViewModel(carItem));
                    }
                }

                return models;
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " GetRaceStatistics error " + ex.Message);
                return Enumerable.Empty<RaceStatisticsViewModel>();
            }
        }

        /// <summary>
        /// Shows a duration with one decimal, picking the format from the largest nonzero unit. For
        /// example, 1 h 2 min 3.4 s gives "01:02:03.4", 83.4 s gives "1:23.4", 12.3 s gives "12.3"
        /// and 0.4 s gives "0.4". Below a tenth, such as 40 ms, the tenths digit is 0, giving
        /// "0.0".
        /// </summary>
        private string ConvertTimeSpanToString(TimeSpan time)
        {
            if (time.Hours != 0)
            {
                return time.ToString(@"hh\:mm\:ss\.f");
            }
            else if (time.Minutes != 0)
            {
                if (time.Minutes <= 9)
                {
                    return time.ToString(@"m\:ss\.f");
                }
                return time.ToString(@"mm\:ss\.f");
            }
            else if (time.Seconds != 0)
            {
                if (time.Seconds <= 9)
                {
                    return time.ToString(@"s\.f");
                }
                return time.ToString(@"ss\.f");
            }
            else if (time.Milliseconds != 0)
            {
                // "%f" formats a lone tenths digit; the percent sign keeps a one-letter custom
                // format from being read as a standard format.
                return @"0." + time.ToString(@"%f");
            }
            return @"0.0";
        }

        /// <summary>
        /// The lap types Out, In, formation lap and grid walk replace the time with a short tag.
        /// Other laps show their duration, except relative lap 1, which is labelled "In".
        /// </summary>
        private string BuildLapLabel(LapInfo lap, double lapDuration, int lapNumb)
        {
            string lapLabel = ConvertTimeSpanToString(TimeSpan.FromMilliseconds(lapDuration));

            switch (lap.LapType)
            {
                case LapType.Out:
                    lapLabel = @"Out";
                    break;

                case LapType.In:
                    lapLabel = @"In";
                    break;

                case LapType.FormationLap:
                    lapLabel = @"Fo";
                    break;

                case LapType.GridWalk:
                    lapLabel = @"Gw";
                    break;

                default:
                    if (lapNumb == 1)
                    {
                        lapLabel = @"In";
                    }
                    break;
            }

            return lapLabel;
        }
    }
}
