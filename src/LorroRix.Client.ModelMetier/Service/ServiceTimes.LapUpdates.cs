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
        private void OnRaceItemsDeleted(List<object> e)
        {
            for (int index = 0; index < e.Count; index++)
            {
                WcfMsgDeleteRaceItems.Results results = e[index] as WcfMsgDeleteRaceItems.Results;
                if (results != null && !results.RaceitemIds.IsNullOrEmpty<long>())
                {
                    bool flag;
                    lock (lockObject)
                    {
                        // Laps carry no race item id: any deletion may change the track statuses,
                        // so they are refreshed whenever laps are displayed.
                        flag = _dataByCar.SafeDataCopy.Any();
                    }
                    if (flag)
                    {
                        RefreshTrackStatuses();
                    }
                    // Only the first message carrying deleted ids is examined; later entries in e
                    // are skipped.
                    return;
                }
            }
        }

        private void OnReadyStartManualChanged(List<object> e)
        {
            // Only raises the notification; no lap data changes.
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

        private void ApplyExtrapolatedLap(LapExtrapolated e, LaptimeViewModel vm)
        {
            if (e != null && vm != null)
            {
                if (vm.DriverId != e.DrvId)
                {
                    // A missing driver id is passed as 0, which SetDriver ignores, so the current
                    // driver is kept.
                    SetDriver(vm, (e.DrvId.HasValue ? e.DrvId.Value : 0L));
                }
                if (vm.CarId != e.CarId)
                {
                    vm.CarId = e.CarId;
                    Car value = base.Mdl.SrvCarDriver.CarMng.GetValue(e.CarId);
                    vm.CarNumber = ((value != null) ? value.CarNumber : null) ?? string.Empty;
                    vm.PitPosition = ((value != null) ? value.PitPosition : CarPitStopPosition.IN_PIT_FL_OUT);
                }
                if (vm.LapNumber != e.LapNumber)
                {
                    vm.LapNumber = e.LapNumber;
                }
                // A non-positive lap time leaves lap time, race time and passing time unchanged.
                if (e.Laptime > 0.0)
                {
                    TimeSpan? timeSpan = new TimeSpan?(TimeSpan.FromMilliseconds(e.Laptime));
                    TimeSpan? lastLaptime = vm.LastLaptime;
                    // Compares value and presence, so a change between null and a value also
                    // counts as a change.
                    if (!(timeSpan.GetValueOrDefault() == lastLaptime.GetValueOrDefault() & timeSpan.HasValue == lastLaptime.HasValue))
                    {
                        vm.LastLaptime = timeSpan;
                    }
                    double? num = vm.Racetime;
                    double raceTime = e.RaceTime;
                    if (!(num.GetValueOrDefault() == raceTime & num.HasValue))
                    {
                        vm.Racetime = new double?(e.RaceTime);
                    }
                    long? num2 = vm.PassingTime;
                    long passingTime = e.PassingTime;
                    if (!(num2.GetValueOrDefault() == passingTime & num2.HasValue))
                    {
                        vm.PassingTime = new long?(e.PassingTime);
                    }
                }
                if (vm.IsUsed != e.IsUsed)
                {
                    vm.IsUsed = e.IsUsed;
                }
                // Runs after CarId is updated, because the pit info is built with vm.CarId.
                ApplyExtrapolatedPitInfo(e, vm);
                if (vm.SessionId != e.SessionId)
                {
                    vm.SessionId = e.SessionId;
                }
                if (!vm.IsExtrapolatedLap)
                {
                    vm.IsExtrapolatedLap = true;
                }
                // "[EBT] " marks laps that carry intermediate times; all others get "[PBT] ".
                vm.LapDataSource = ((vm.InterTime != null && vm.InterTime.HasIntertimeValue) ? "[EBT] " : "[PBT] ");
            }
        }

        private void ApplyExtrapolatedPitInfo(LapExtrapolated e, LaptimeViewModel vm)
        {
            if (e != null && vm != null)
            {
                // The last pit stop lap is this lap when the car left the pits on it. Otherwise it
                // is inherited from the car's previous lap. It stays 0 on lap 1 or when the
                // previous lap is not found.
                int num = 0;
                if (e != null && e.PitInfos != null && e.PitInfos.PitOutRacetime != null)
                {
                    num = e.LapNumber;
                }
                else if (e.LapNumber > 1)
                {
                    LaptimeViewModel laptimeViewModel = FindLap(e.CarId, e.LapNumber - 1);
                    if (laptimeViewModel != null)
                    {
                        num = laptimeViewModel.LastPitStopLapNumber;
                    }
                }
                if (e.PitInfos == null)
                {
                    vm.LastPitStopLapNumber = num;
                    return;
                }
                double? num2 = e.PitInfos.PitTime;
                // The pit time is derived when it is absent, e.g. in at 3600.0 and out at 3625.5
                // gives 25.5.
                if (num2 == null && e.PitInfos.PitInRacetime != null && e.PitInfos.PitOutRacetime != null)
                {
                    num2 = new double?(e.PitInfos.PitOutRacetime.Value - e.PitInfos.PitInRacetime.Value);
                }
                int nbPitstop = e.NbPitstop;
                // A pit-in with a zero count becomes one stop, and the count is written back into
                // the incoming lap as well.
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
                    PitTime = num2,
                    SessionId = e.SessionId,
                    NbPitStop = nbPitstop,
                    LastPitStopLapNumber = num
                };
                vm.SetInOutTime(inOutInfo);
            }
        }

        /// <summary>
        /// A null best always counts as improved and is replaced by this lap's value, even when
        /// that value is null too. The sector and extra-section arrays need at least 10 entries and
        /// the loop array at least 49. An improved-flag array is assigned only when something
        /// improved, so otherwise the lap keeps its previous flags.
        /// </summary>
        private void UpdateImprovedFlags(LaptimeViewModel e, ref TimeSpan? carSectorBest, TimeSpan?[] calcSectorRacetimeBest, TimeSpan?[] calcLoopTime, TimeSpan?[] calcXtraSectorBest)
        {
            // carSectorBest holds the best lap time so far and is updated through ref.
            if (!carSectorBest.HasValue || (e.LastLaptime.HasValue && e.LastLaptime.Value < carSectorBest.Value))
            {
                e.IsImprovedCarLapTime = true;
                carSectorBest = e.LastLaptime;
            }
            bool flag3 = false;
            bool[] carSectorImproved = new bool[10];
            for (int i = 0; i < 10; i++)
            {
                TimeSpan? interTime = e.InterTime.GetInterTime(TimeType.I1 + i);
                if (!calcSectorRacetimeBest[i].HasValue || (interTime.HasValue && interTime.Value < calcSectorRacetimeBest[i].Value))
                {
                    carSectorImproved[i] = true;
                    calcSectorRacetimeBest[i] = interTime;
                    flag3 = true;
                }
            }
            if (flag3)
            {
                e.InterTime.IsImprovedCarSectorArray = carSectorImproved;
            }
            bool[] loopImproved = new bool[49];
            flag3 = false;
            for (int i = 0; i < 49; i++)
            {
                TimeSpan? loopTime = e.LoopTime.GetLoopTime(TimeType.L1 + i);
                if (!calcLoopTime[i].HasValue || (loopTime.HasValue && loopTime.Value < calcLoopTime[i].Value))
                {
                    loopImproved[i] = true;
                    calcLoopTime[i] = loopTime;
                    flag3 = true;
                }
            }
            if (flag3)
            {
                e.LoopTime.IsImprovedCarLoopArray = loopImproved;
            }
            bool[] bestXtraSectionImproved = new bool[10];
            flag3 = false;
            for (int i = 0; i < 10; i++)
            {
                TimeSpan? interTime2 = e.XtraSectionTime.GetInterTime(TimeType.XTRAFEED_I1 + i);
                if (!calcXtraSectorBest[i].HasValue || (interTime2.HasValue && interTime2.Value < calcXtraSectorBest[i].Value))
                {
                    bestXtraSectionImproved[i] = true;
                    calcXtraSectorBest[i] = interTime2;
                    flag3 = true;
                }
            }
            if (flag3)
            {
                e.XtraSectionTime.IsImprovedCarSectorArray = bestXtraSectionImproved;
            }
        }

        private void RefreshTrackStatuses()
        {
            // Runs under beh so the lap set cannot change while statuses are applied.
            lock (lockObject)
            {
                foreach (LaptimeViewModel current in _dataByCar.SafeDataCopy)
                {
                    UpdateTrackStatus(current);
                }
            }
        }

        /// <summary>
        /// The track status is looked up over the lap's own window, from passing time minus the
        /// last lap's milliseconds up to passing time. Passing 125000 with a 62.5 s lap gives
        /// 62500..125000. Without a positive passing time the window is 0..double.MaxValue. A null
        /// status keeps the previous condition.
        /// </summary>
        private void UpdateTrackStatus(LaptimeViewModel e)
        {
            long? passingTime = e.PassingTime;
            long num = 0L;
            double num2;
            if (!(passingTime.GetValueOrDefault() > num & passingTime.HasValue))
            {
                num2 = double.MaxValue;
            }
            else
            {
                passingTime = e.PassingTime;
                num2 = (double)passingTime.Value;
            }
            double num3 = num2;
            passingTime = e.PassingTime;
            num = 0L;
            double num4;
            if (passingTime.GetValueOrDefault() > num & passingTime.HasValue && e.LastLaptime != null && (e.LastLaptime ?? throw new InvalidOperationException()).TotalMilliseconds > 0.0)
            {
                double? num5 = e.PassingTime.HasValue ? new double?((double)e.PassingTime.GetValueOrDefault()) : default(double?);
                double totalMilliseconds = (e.LastLaptime ?? throw new InvalidOperationException()).TotalMilliseconds;
                double? num6 = default(double?);
                if (num5.HasValue)
                {
                    num6 = new double?(num5.GetValueOrDefault() - totalMilliseconds);
                }
                num4 = num6 ?? default(double);
            }
            else
            {
                num4 = 0.0;
            }
            double num7 = num4;
            TrackStatus trackStatus = base.Mdl.SrvRaceItem.GetTrackStatus(e.SessionId, num7, num3, false);
            if (trackStatus != null)
            {
                e.TrackCondition = trackStatus.TrackCondition;
                e.Brightness = trackStatus.Brightness;
            }
        }

        /// <summary>
        /// In a race, a gap longer than the previous lap time (when known and i &gt; 0) is shown as
        /// the count i instead of a time. Otherwise the sign is dropped and the gap is shown as
        /// m:ss in whole seconds, e.g. 75.6 s gives "1:16".
        /// </summary>
        private string FormatGap(SessionType e, TimeSpan? t, int i, double? laptimePrevious)
        {
            if (!t.HasValue)
            {
                return null;
            }
            if (e == SessionType.Race)
            {
                if (laptimePrevious.HasValue && i > 0 && (t ?? throw new InvalidOperationException()).TotalMilliseconds > laptimePrevious.GetValueOrDefault())
                {
                    return string.Format("{0}", i);
                }
                double num = Math.Round(Math.Abs((t ?? throw new InvalidOperationException()).TotalSeconds));
                int num2 = (int)Math.Truncate(num / 60.0);
                int num3 = (int)(num - (double)(num2 * 60));
                return string.Format("{0}:{1:00}", num2, num3);
            }
            else
            {
                double num4 = Math.Round(Math.Abs((t ?? throw new InvalidOperationException()).TotalSeconds), 1);
                if (num4 < 10.0)
                {
                    CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                    IFormatProvider provider = invariantCulture;
                    return string.Create(provider, $"{num4:00.0} s");
                }
                return string.Format("{0:00} s", Math.Round(Math.Min(num4, 99.0)));
            }
        }

        /// <summary>
        /// Returns null when the id is non-positive or unchanged. An unknown driver still takes the
        /// new id, but its names are cleared.
        /// </summary>
        private Driver SetDriver(LaptimeViewModel e, long driverId)
        {
            if (driverId > 0L && e.DriverId != driverId)
            {
                e.DriverId = driverId;
                Driver value = base.Mdl.SrvCarDriver.DriverMng.GetValue(driverId);
                if (value != null)
                {
                    e.DriverName = (value.Name ?? string.Empty);
                    e.DriverShortName = (value.ShortName ?? string.Empty);
                }
                else
                {
                    e.DriverName = string.Empty;
                    e.DriverShortName = string.Empty;
                }
                return value;
            }
            return null;
        }

        private void PublishCalculationResults()
        {
            // The overall result is published first and flagged IsOverallResult. Then one result
            // follows per car of the current event, and none when the event has no cars.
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
