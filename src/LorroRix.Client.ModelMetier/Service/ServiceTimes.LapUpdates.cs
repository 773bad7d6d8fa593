/*
 * Keeps the per-car lap list in _dataByCar in step with incoming lap data, and derives display
 * values from it. It copies extrapolated lap data (driver, car, times, pit information) onto a lap
 * view model and flags where a lap beat the car's running bests for lap, sectors, loops and extra
 * sections. It looks up track condition and brightness for each lap's time window, formats gaps,
 * and queues overall and per-car calculation results for the UI. The shared state is _dataByCar,
 * guarded by lockObject, which the event handlers and RefreshTrackStatuses hold while reading the
 * laps. ApplyExtrapolatedLap updates the car id before calling ApplyExtrapolatedPitInfo, which
 * reads that id and the car's previous lap through FindLap.
 */
using Atom;
using Atom.Core;
using Atom.IO.LapReportFiles;
using Atom.IO.PitBoard;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
namespace LorroRix.Client.ModelMetier.Service
{
    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes, Atom.Mvp.IService
    {
        /// <summary>
        /// Only the first payload item that is a deletion result with at least one id does any
        /// work. The lock is released after the check, and RefreshTrackStatuses takes it again
        /// itself.
        /// </summary>
        private void OnRaceItemsDeleted(List<object> e)
        {
            for (int index = 0; index < e.Count; index++)
            {
                WcfMsgDeleteRaceItems.Results results = e[index] as WcfMsgDeleteRaceItems.Results;
                if (results != null && !results.RaceitemIds.IsNullOrEmpty<long>())
                {
                    bool hasLaps;
                    lock (lockObject)
                    {
                        // Laps carry no race item id: any deletion may change the track statuses,
                        // so they are refreshed whenever laps are displayed.
                        hasLaps = _dataByCar.SafeDataCopy.Any();
                    }
                    if (hasLaps)
                    {
                        RefreshTrackStatuses();
                    }
                    // Returning here means the refresh runs at most once per event, even when
                    // several results in the list carry ids.
                    return;
                }
            }
        }

        /// <summary>
        /// Stores nothing: it only raises a change notification for IsReadyStartManual on each lap,
        /// so anything bound to it reads the value again.
        /// </summary>
        private void OnReadyStartManualChanged(List<object> e)
        {
            lock (lockObject)
            {
                foreach (LaptimeViewModel current in _dataByCar.SafeDataCopy)
                {
                    current.OnPropertyChanged("IsReadyStartManual");
                }
            }
        }

        private void OnRebuildLaptimes(List<object> e)
        {
            RebuildAllLaptimes();
        }

        /// <summary>
        /// Each field is written only when the incoming value differs, so unchanged values are not
        /// reassigned. A null message or view model does nothing.
        /// </summary>
        private void ApplyExtrapolatedLap(LapExtrapolated e, LaptimeViewModel vm)
        {
            if (e != null && vm != null)
            {
                if (vm.DriverId != e.DrvId)
                {
                    // A missing driver id becomes 0, and SetDriver ignores 0, so the current
                    // driver stays in place.
                    SetDriver(vm, (e.DrvId.HasValue ? e.DrvId.Value : 0L));
                }
                if (vm.CarId != e.CarId)
                {
                    vm.CarId = e.CarId;
                    Car car = base.Mdl.SrvCarDriver.CarMng.GetValue(e.CarId);
                    // An unknown car gets an empty number and the IN_PIT_FL_OUT pit position,
                    // rather than keeping the previous car's values.
                    vm.CarNumber = ((car != null) ? car.CarNumber : null) ?? string.Empty;
                    vm.PitPosition = ((car != null) ? car.PitPosition : CarPitStopPosition.IN_PIT_FL_OUT);
                }
                if (vm.LapNumber != e.LapNumber)
                {
                    vm.LapNumber = e.LapNumber;
                }
                // A lap time of zero or less leaves the last lap time, race time and passing time
                // untouched. Lap time is in milliseconds, so 83500 becomes 1:23.5.
                if (e.Laptime > 0.0)
                {
                    TimeSpan? timeSpan = new TimeSpan?(TimeSpan.FromMilliseconds(e.Laptime));
                    TimeSpan? lastLaptime = vm.LastLaptime;
                    // Nullable comparison: the two values count as equal only if both are null, or
                    // both have the same value.
                    if (!(timeSpan.GetValueOrDefault() == lastLaptime.GetValueOrDefault() & timeSpan.HasValue == lastLaptime.HasValue))
                    {
                        vm.LastLaptime = timeSpan;
                    }
                    double? currentRaceTime = vm.Racetime;
                    double raceTime = e.RaceTime;
                    // Assigns when the current race time is null or differs from the message.
                    if (!(currentRaceTime.GetValueOrDefault() == raceTime & currentRaceTime.HasValue))
                    {
                        vm.Racetime = new double?(e.RaceTime);
                    }
                    long? currentPassingTime = vm.PassingTime;
                    long passingTime = e.PassingTime;
                    if (!(currentPassingTime.GetValueOrDefault() == passingTime & currentPassingTime.HasValue))
                    {
                        vm.PassingTime = new long?(e.PassingTime);
                    }
                }
                if (vm.IsUsed != e.IsUsed)
                {
                    vm.IsUsed = e.IsUsed;
                }
                // Must run after CarId is updated, because the pit record is built from vm.CarId
                // and the car's status.
                ApplyExtrapolatedPitInfo(e, vm);
                if (vm.SessionId != e.SessionId)
                {
                    vm.SessionId = e.SessionId;
                }
                if (!vm.IsExtrapolatedLap)
                {
                    vm.IsExtrapolatedLap = true;
                }
                // The data source also records whether intermediate times are already present on
                // this lap.
                vm.LapDataSource = ((vm.InterTime != null && vm.InterTime.HasIntertimeValue) ? LapDataSource.ByIntermediateTimeAndExtrapolatedLapTime : LapDataSource.ByExtrapolatedLapTime);
            }
        }

        /// <summary>
        /// The last pit stop lap is this lap if a pit-out time is known. Otherwise it is copied
        /// from the car's previous lap, or 0 on lap 1 or when that lap is not found. For example,
        /// lap 12 with no pit-out, after a lap 11 whose value is 8, gets 8.
        /// </summary>
        private void ApplyExtrapolatedPitInfo(LapExtrapolated e, LaptimeViewModel vm)
        {
            if (e != null && vm != null)
            {
                int lastPitStopLapNumber = 0;
                if (e != null && e.PitInfos != null && e.PitInfos.PitOutRacetime != null)
                {
                    lastPitStopLapNumber = e.LapNumber;
                }
                else if (e.LapNumber > 1)
                {
                    LaptimeViewModel laptimeViewModel = FindLap(e.CarId, e.LapNumber - 1);
                    if (laptimeViewModel != null)
                    {
                        lastPitStopLapNumber = laptimeViewModel.LastPitStopLapNumber;
                    }
                }
                if (e.PitInfos == null)
                {
                    vm.LastPitStopLapNumber = lastPitStopLapNumber;
                    return;
                }
                double? pitTime = e.PitInfos.PitTime;
                // Pit time is derived when not supplied. For example, pit-in 3600.0 and pit-out
                // 3625.5 give 25.5.
                if (pitTime == null && e.PitInfos.PitInRacetime != null && e.PitInfos.PitOutRacetime != null)
                {
                    pitTime = new double?(e.PitInfos.PitOutRacetime.Value - e.PitInfos.PitInRacetime.Value);
                }
                int nbPitstop = e.NbPitstop;
                // A pit-in with no stop counted yet counts as the first stop, and the count is
                // written back onto the message as well.
                if (e.PitInfos.PitInRacetime != null && nbPitstop == 0)
                {
                    nbPitstop++;
                    e.NbPitstop = nbPitstop;
                }
                InOutInfo inOutInfo = new InOutInfo
                {
                    CarId = vm.CarId,
                    CarStatus = (vm.IsRetired ? CarStatus.Retired : vm.CarStatus),
                    LapNumber = e.LapNumber,
                    PitInRacetime = e.PitInfos.PitInRacetime,
                    PitOutRacetime = e.PitInfos.PitOutRacetime,
                    PitTime = pitTime,
                    SessionId = e.SessionId,
                    NbPitStop = nbPitstop,
                    LastPitStopLapNumber = lastPitStopLapNumber
                };
                vm.SetInOutTime(inOutInfo);
            }
        }

        /// <summary>
        /// The ref value and the three arrays are running bests owned by the caller and updated in
        /// place, so laps must be passed in order. The arrays need at least 10, 49 and 10 slots. An
        /// empty best always counts as improved, even when this lap's value is null; a null best
        /// therefore flags the next lap too.
        /// </summary>
        private void UpdateImprovedFlags(LaptimeViewModel e, ref TimeSpan? carSectorBest, TimeSpan?[] calcSectorRacetimeBest, TimeSpan?[] calcLoopTime, TimeSpan?[] calcXtraSectorBest)
        {
            if (!carSectorBest.HasValue || (e.LastLaptime.HasValue && e.LastLaptime.Value < carSectorBest.Value))
            {
                e.IsImprovedCarLapTime = true;
                carSectorBest = e.LastLaptime;
            }
            bool improved = false;
            bool[] carSectorImproved = new bool[10];
            for (int i = 0; i < 10; i++)
            {
                TimeSpan? interTime = e.InterTime.GetInterTime(TimeType.I1 + i);
                if (!calcSectorRacetimeBest[i].HasValue || (interTime.HasValue && interTime.Value < calcSectorRacetimeBest[i].Value))
                {
                    carSectorImproved[i] = true;
                    calcSectorRacetimeBest[i] = interTime;
                    improved = true;
                }
            }
            if (improved)
            {
                // Improvement arrays are assigned only when at least one slot improved, so a lap
                // with no improvement keeps whatever arrays it already had.
                e.InterTime.IsImprovedCarSectorArray = carSectorImproved;
            }
            bool[] loopImproved = new bool[49];
            improved = false;
            for (int i = 0; i < 49; i++)
            {
                TimeSpan? loopTime = e.LoopTime.GetLoopTime(TimeType.L1 + i);
                if (!calcLoopTime[i].HasValue || (loopTime.HasValue && loopTime.Value < calcLoopTime[i].Value))
                {
                    loopImproved[i] = true;
                    calcLoopTime[i] = loopTime;
                    improved = true;
                }
            }
            if (improved)
            {
                e.LoopTime.IsImprovedCarLoopArray = loopImproved;
            }
            bool[] bestXtraSectionImproved = new bool[10];
            improved = false;
            for (int i = 0; i < 10; i++)
            {
                TimeSpan? interTime2 = e.XtraSectionTime.GetInterTime(TimeType.XTRAFEED_I1 + i);
                if (!calcXtraSectorBest[i].HasValue || (interTime2.HasValue && interTime2.Value < calcXtraSectorBest[i].Value))
                {
                    bestXtraSectionImproved[i] = true;
                    calcXtraSectorBest[i] = interTime2;
                    improved = true;
                }
            }
            if (improved)
            {
                e.XtraSectionTime.IsImprovedCarSectorArray = bestXtraSectionImproved;
            }
        }

        private void RefreshTrackStatuses()
        {
            // Runs under lockObject so the lap set cannot change while statuses are applied.
            lock (lockObject)
            {
                foreach (LaptimeViewModel current in _dataByCar.SafeDataCopy)
                {
                    UpdateTrackStatus(current);
                }
            }
        }

        /// <summary>
        /// Queries the track status over the lap's own window, from lap start to passing time. For
        /// example, passing time 600000 with a 90 s lap gives 510000 to 600000. Without a passing
        /// time the window is 0 to double.MaxValue; with a passing time but no lap time, it is 0 to
        /// the passing time.
        /// </summary>
        private void UpdateTrackStatus(LaptimeViewModel e)
        {
            long? passingTime = e.PassingTime;
            double toPassingTime;
            if (!(passingTime.GetValueOrDefault() > 0L & passingTime.HasValue))
            {
                toPassingTime = double.MaxValue;
            }
            else
            {
                passingTime = e.PassingTime;
                toPassingTime = passingTime.Value;
            }
            passingTime = e.PassingTime;
            double fromPassingTime;
            if (passingTime.GetValueOrDefault() > 0L & passingTime.HasValue && e.LastLaptime != null && (e.LastLaptime ?? throw new InvalidOperationException()).TotalMilliseconds > 0.0)
            {
                double? lapEndTime = e.PassingTime.HasValue ? new double?((double)e.PassingTime.GetValueOrDefault()) : default(double?);
                double totalMilliseconds = (e.LastLaptime ?? throw new InvalidOperationException()).TotalMilliseconds;
                double? lapStartTime = default(double?);
                if (lapEndTime.HasValue)
                {
                    lapStartTime = new double?(lapEndTime.GetValueOrDefault() - totalMilliseconds);
                }
                fromPassingTime = lapStartTime ?? default(double);
            }
            else
            {
                fromPassingTime = 0.0;
            }
            TrackStatus trackStatus = base.Mdl.SrvRaceItem.GetTrackStatus(e.SessionId, fromPassingTime, toPassingTime, false);
            // A null status leaves the lap's existing condition and brightness unchanged.
            if (trackStatus != null)
            {
                e.TrackCondition = trackStatus.TrackCondition;
                e.Brightness = trackStatus.Brightness;
            }
        }

        /// <summary>
        /// Returns null when there is no gap. The sign is dropped, since only the absolute value is
        /// formatted.
        /// </summary>
        private string FormatGap(SessionType e, TimeSpan? t, int i, double? laptimePrevious)
        {
            if (!t.HasValue)
            {
                return null;
            }
            if (e == SessionType.Race)
            {
                // In a race, a gap longer than the previous lap time is shown as the value of i,
                // for example "2", instead of a time.
                if (laptimePrevious.HasValue && i > 0 && (t ?? throw new InvalidOperationException()).TotalMilliseconds > laptimePrevious.GetValueOrDefault())
                {
                    return string.Format("{0}", i);
                }
                // Race gaps are rounded to whole seconds and shown as m:ss, so 75.4 s becomes
                // "1:15".
                double totalSeconds = Math.Round(Math.Abs((t ?? throw new InvalidOperationException()).TotalSeconds));
                int minutes = (int)Math.Truncate(totalSeconds / 60.0);
                int seconds = (int)(totalSeconds - minutes * 60);
                return string.Format("{0}:{1:00}", minutes, seconds);
            }
            else
            {
                // In other sessions, gaps are rounded to 0.1 s. Under 10 they use invariant
                // culture, so 7.26 becomes "07.3 s". From 10 up they are capped at 99 and rounded
                // to whole seconds, so 45.6 becomes "46 s" and 120 becomes "99 s".
                double seconds = Math.Round(Math.Abs((t ?? throw new InvalidOperationException()).TotalSeconds), 1);
                if (seconds < 10.0)
                {
                    return string.Create(CultureInfo.InvariantCulture, $"{seconds:00.0} s");
                }
                return string.Format("{0:00} s", Math.Round(Math.Min(seconds, 99.0)));
            }
        }

        /// <summary>
        /// Returns the driver only when the id is positive and differs from the current one. In
        /// every other case it returns null, as it also does when the lookup finds nothing, and
        /// then the names are blanked.
        /// </summary>
        private Driver SetDriver(LaptimeViewModel e, long driverId)
        {
            if (driverId > 0L && e.DriverId != driverId)
            {
                e.DriverId = driverId;
                Driver driver = base.Mdl.SrvCarDriver.DriverMng.GetValue(driverId);
                if (driver != null)
                {
                    e.DriverName = (driver.Name ?? string.Empty);
                    e.DriverShortName = (driver.ShortName ?? string.Empty);
                }
                else
                {
                    e.DriverName = string.Empty;
                    e.DriverShortName = string.Empty;
                }
                return driver;
            }
            return null;
        }

        /// <summary>
        /// Queues the overall result first, flagged IsOverallResult, then one result per car of the
        /// current event. When the event has no cars, only the overall result is sent.
        /// </summary>
        private void PublishCalculationResults()
        {
            LorroRix.Client.ObjectData.Calculation.CalculationResult overallCalculationResult = base.Mdl.CalculationOverallResultManager.GetOverallCalculationResult();
            base.TryAddToMsQueue(new KeyValuePair<string, object>(GlobalDictionaries.UITopic.CALCULATION_RESULT, new CalculationResultArgs(overallCalculationResult, false)
            {
                IsOverallResult = true
            }));
            IList<Car> allCars = base.Mdl.SrvCarDriver.GetAllCars(base.Mdl.SrvContextSelector.CurrentEventId, false);
            if (!allCars.IsNullOrEmpty<Car>())
            {
                foreach (Car current in allCars)
                {
                    LorroRix.Client.ObjectData.Calculation.CalculationResult calculationResult = base.Mdl.CalculByCarResultManager.GetCalculationResult(current.Id);
                    base.TryAddToMsQueue(new KeyValuePair<string, object>(GlobalDictionaries.UITopic.CALCULATION_RESULT, new CalculationResultArgs(calculationResult, false)));
                }
            }
        }
    }
}
