/*
 * Serves a car's loop, extra-section and speed-acquisition data, and rebuilds the lap-time rows
 * for the current event and session. Query methods read from InterMng or SpeedMng, optionally
 * narrow the results by session or lap, and then pass them through the race-time filter unless the
 * caller turns it off. Header methods start from default column names and replace them with names
 * from the current track's JSON mappings. Speed-acquisition requests go out as WCF messages, and
 * failures are logged, not thrown. RebuildAllLaptimes pauses processing, clears state, and
 * rebuilds rows per car under a lock. It then flags improved-overall laps and sectors in race-time
 * order, resumes, and starts best-time initialization in the background.
 */
using Atom.Core;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.ModelMetier.Service.Helpers;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroRix.StrategyEngine.Core;

namespace LorroRix.Client.ModelMetier.Service
{
    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
    {
        #region Loop Times

        public IEnumerable<InterTime> GetAllLoopTimesByCar(long carId, bool useRaceTimeFilter = true)
        {
            var laps = InterMng.GetAllLoopTimeByCar(carId);
       
            // With the filter off, the manager's result is returned as is, with no copy and no
            // null check.
            if (!useRaceTimeFilter) return laps;

            return Mdl.SrvRaceTime.FilterByRaceTime(laps);
        }

        public IEnumerable<InterTime> GetAllLoopTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            var c = InterMng.GetAllLoopTimeByCar(carId);

            // Null or empty source data yields null rather than an empty sequence, so callers must
            // check for null.
            if (c.IsNullOrEmpty()) return null;

            var laps = c.Where(l => l.SessionId == sessionId);
            
            // ToArray runs the lazy session filter now, so the caller gets a materialized result
            // and not a query over the manager's data.
            if (!useRaceTimeFilter) return laps.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime(laps);
        }

        public IEnumerable<InterTime> GetLoopTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true)
        {
            var c = InterMng.GetAllLoopTimesByCarSessionAndLapNumber(carId, sessionId, lapNumber);

            if (c.IsNullOrEmpty()) return null;

            // As in the session variant, the unfiltered path returns a new array and the filtered
            // path leaves materializing to the race-time service.
            if (!useRaceTimeFilter) return c.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime(c);
        }

        /// <summary>
        /// A direct pass-through that applies no race-time filter, unlike the collection queries
        /// above.
        /// </summary>
        public InterTime GetLoopTimeByCarSessionLapNumberAndType(long carId, long sessionId, int lapNumber, TimeType timeType) => InterMng.GetLoopTimeByCarSessionLapNumberAndTimeType(carId, sessionId, lapNumber, timeType);

        public string[] GetLoopColumnHeader()
        {
            LoopTimeInfo[] loops = null;
            var currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);
            // Loop names are optional; without a track or mapping, only the default enum names are
            // returned.
            if (currentTrack?.LoopsMapping is not null) loops = AtomConverter.JsonToObject<LoopTimeInfo[]>(currentTrack.LoopsMapping);

            // The defaults are the enum names of the 49 consecutive TimeType values starting at
            // 151, so the array order follows those values.
            var headers = new string[49];
            for (var h = 0; h < 49; h++)
                headers[h] = ((TimeType)(151 + h)).ToString();

            if (!loops.IsNullOrEmpty())
                foreach (var loop in loops)
                {
                    // A mapping is matched to a slot by its TimeType name, so a time type outside
                    // the 49 gets index -1 and is ignored. For example, a mapping whose TimeType
                    // is value 153 lands at index 2.
                    var index = Array.IndexOf(headers, loop.TimeType.ToString());

                    if (index > -1)
                        headers[index] = !string.IsNullOrWhiteSpace(loop.LoopName) ? loop.LoopName : loop.TimeType.ToString();
                }

            return headers;
        }

        #endregion

        #region Xtra Section Times

        public IEnumerable<InterTime> GetAllXtraSectionTimesBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            var xtraSections = InterMng.GetAllXtraSectionTimeBySession(sessionId);

            if (!useRaceTimeFilter) return xtraSections;

            return Mdl.SrvRaceTime.FilterByRaceTime(xtraSections);
        }

        public IEnumerable<InterTime> GetAllXtraSectionTimesByCar(long carId, bool useRaceTimeFilter = true)
        {
            var xtraSections = InterMng.GetAllXtraSectionTimeByCar(carId);

            if (!useRaceTimeFilter) return xtraSections;

            return Mdl.SrvRaceTime.FilterByRaceTime(xtraSections);
        }

        public IEnumerable<InterTime> GetAllXtraSectionTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            var xtraSections = InterMng.GetAllXtraSectionTimeByCar(carId);

            // Session narrowing is done here on the car's full list, and an empty list gives null
            // as in the loop variant.
            if (xtraSections.IsNullOrEmpty()) return null;

            var laps = xtraSections.Where(l => l.SessionId == sessionId);
            
            if (!useRaceTimeFilter) return laps.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime(laps);
        }

        public IEnumerable<InterTime> GetXtraSectionTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true)
        {
            var c = InterMng.GetAllXtraSectionTimesByCarSessionAndLapNumber(carId, sessionId, lapNumber);
            
            if (c.IsNullOrEmpty()) return null;

            if (!useRaceTimeFilter) return c.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime(c);
        }

        /// <summary>
        /// A direct pass-through with no race-time filter, mirroring the loop-time version.
        /// </summary>
        public InterTime GetXtraSectionTimeByCarSessionLapNumberAndType(long carId, long sessionId, int lapNumber, TimeType timeType) => InterMng.GetXtraSectionTimeByCarSessionLapNumberAndTimeType(carId, sessionId, lapNumber, timeType);

        public string[] GetXtraSectionColumnHeader()
        {
            XtraSectionInfo[] xtraSections = null;
            var currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);
            if (currentTrack?.ExtraSectionsMapping is not null) xtraSections = AtomConverter.JsonToObject<XtraSectionInfo[]>(currentTrack.ExtraSectionsMapping);

            // Ten default headers XtraSection_1 to XtraSection_10 are created before any track
            // names are applied.
            var headers = new List<string>();
            for (var x = 1; x <= 10; x++)
                headers.Add($"XtraSection_{x}");

            if (!xtraSections.IsNullOrEmpty())
            {
                // Named sections fill slots from the first one in mapping order, and blank names
                // are skipped without using a slot. For example, mapping names [blank, "A", "B"]
                // give "A Times", "B Times", then the defaults XtraSection_3 to XtraSection_10.
                var headerIndex = 0;
                foreach (var xtra in xtraSections)
                {
                    if (string.IsNullOrWhiteSpace(xtra.XtraSectionName)) continue;

                    headers[headerIndex] = $"{xtra.XtraSectionName} Times";
                    headerIndex ++;
                }
            }

            return headers.ToArray();
        }

        #endregion

        #region Speed Ac

        /// <summary>
        /// Uses the same slot-filling rule as GetXtraSectionColumnHeader on the same track mapping,
        /// so speed columns line up with the extra-section time columns but end in KPH.
        /// </summary>
        public string[] GetSpeedColumnHeader()
        {
            XtraSectionInfo[] xtraSections = null;
            var currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);
            if (currentTrack?.ExtraSectionsMapping is not null) xtraSections = AtomConverter.JsonToObject<XtraSectionInfo[]>(currentTrack.ExtraSectionsMapping);

            var headers = new List<string>();
            for (var x = 1; x <= 10; x++)
                headers.Add($"XtraSection_{x}_KPH");

            if (!xtraSections.IsNullOrEmpty())
            {
                var headerIndex = 0;
                foreach (var xtra in xtraSections)
                {
                    // Blank names use no slot, exactly as in the time headers, which keeps both
                    // header arrays aligned.
                    if (string.IsNullOrWhiteSpace(xtra.XtraSectionName)) continue;

                    headers[headerIndex] = $"{xtra.XtraSectionName} KPH";
                    headerIndex++;
                }
            }

            return headers.ToArray();
        }

        public void AskAllSpeedAcs(long id, bool isSessionId)
        {
            try
            {
                // The id and the isSessionId flag travel together in the request, and the flag
                // tells the receiver which kind of id it is.
                var msg = new WcfMsgGetAllSpeedAcs(new(id, isSessionId));

                // The request is only sent; no reply is awaited, so any answer arrives through
                // other handlers.
                Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception e)
            {
                // Any exception from building or sending is logged as a warning and swallowed, so
                // the caller gets no failure signal.
                Mdl.Logger.Warn(e);
            }
        }

        public void AskSeSpeedAcs(IEnumerable<SpeedAc> speedAcs)
        {
            // Null or empty input sends nothing.
            if (speedAcs.IsNullOrEmpty()) return;

            try
            {
                // The speed acquisitions are copied into an array and tagged with this client's
                // InstanceID.
                var msg = new WcfMsgSetSpeedAcs(new(speedAcs.ToArray(), Mdl.InstanceID));

                Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }

        public void AskDeleteSpeedAcs(IEnumerable<long> ids)
        {
            // Null or empty id lists send nothing, as in AskSeSpeedAcs.
            if (ids.IsNullOrEmpty()) return;

            try
            {
                // The ids are sent as an array tagged with this client's InstanceID, and errors
                // are logged and swallowed like the other requests.
                var msg = new WcfMsgDeleteSpeedAcs(new(ids.ToArray(), Mdl.InstanceID));

                Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }

        public IEnumerable<SpeedAc> GetAllSpeedAcsBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            var speedAcs = SpeedMng.GetAllSpeedAcBySession(sessionId);

            if (!useRaceTimeFilter) return speedAcs;
            
            return Mdl.SrvRaceTime.FilterByRaceTime(speedAcs);
        }

        public IEnumerable<SpeedAc> GetAllSpeedAcsByCar(long carId, bool useRaceTimeFilter = true)
        {
            var speedAcs = SpeedMng.GetAllSpeedAcByCar(carId);

            if (!useRaceTimeFilter) return speedAcs;

            return Mdl.SrvRaceTime.FilterByRaceTime(speedAcs);
        }

        public IEnumerable<SpeedAc> GetAllSpeedAcsByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            var speedAcs = SpeedMng.GetAllSpeedAcByCar(carId);

            // Null or empty car data gives null, consistent with the other car-and-session
            // queries.
            if (speedAcs.IsNullOrEmpty()) return null;

            var filteredSpeedAcs = speedAcs.Where(s => s.SessionId == sessionId);

            if (!useRaceTimeFilter) return filteredSpeedAcs.ToArray();
            
            return Mdl.SrvRaceTime.FilterByRaceTime(filteredSpeedAcs);
        }

        public IEnumerable<SpeedAc> GetAllSpeedAcsByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true)
        {
            var speedAcs = SpeedMng.GetAllSpeedAcByCar(carId);

            if (speedAcs.IsNullOrEmpty()) return null;


            // The session and lap number must both match, and the filtering is done on the car's
            // full speed list.
            var filteredSpeedAcs = speedAcs.Where(s => s.SessionId == sessionId && s.LapNumber == lapNumber);
            var filteredSpeedAcsResult = filteredSpeedAcs;

            if (!useRaceTimeFilter) return filteredSpeedAcsResult.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime(filteredSpeedAcsResult);
        }

        #endregion

        #region Public methods

        public bool CarHasData(long carId)
        {
            try
            {
                // Both lookups run before the result is combined, so an exception in either one
                // makes the method return false.
                var hasLaptimes = LapTimeMng.HasLaptimes(carId);
                var hasIntertimes = InterMng.HasIntertimes(carId);

                return hasIntertimes || hasLaptimes;
            }
            catch (Exception e)
            {
                // A failure is treated as having no data, and only the exception message is
                // logged.
                Logger.Warn("Enable to get laptime/intertime for current carId " + e.Message);
                return false;
            }
        }

        #endregion

        #region Private methods

        private void RebuildAllLaptimes()
        {
            try
            {
                // The flags are raised before any clearing and reset in finally, so early returns
                // and exceptions still resume processing and send INTERTIME_VIEW_CHANGED.
                SuspendProcessLoop = true;
                IsInitializing = true;
                
                // Views are told a change is starting before their data is cleared below.
                SendMvpMsg("INTERTIME_VIEW_CHANGING", null);

                bestCalculationHelper.Reset();

                ClearData();

                currentLapIsUsedFlags.Clear();

                var eventId = Mdl.SrvContextSelector.CurrentEventId;
                var sessionId = Mdl.SrvContextSelector.CurrentSessionId;

                // A non-positive event or session id means there is no context to rebuild.
                // Returning here still runs finally, but it skips the InitCarBestTimes task at the
                // end.
                if (eventId <= 0 || sessionId <= 0)
                    return;

                var cars = Mdl.SrvCarDriver.GetAllCars(eventId);

                if (cars.IsNullOrEmpty())
                    return;

                // The lock is held for the whole rebuild and the improved-overall pass, so the
                // rows are not changed elsewhere through this lock while they are flagged.
                lock (lockObject)
                {
                    foreach (var car in cars)
                    {
                        var data = BuildLapTimes(eventId, sessionId, car);

                        try
                        {
                            // Each car's rows are added inside their own BeginUpdate/EndUpdate
                            // pair. A null build result is replaced by an empty list, so no null
                            // reaches SetDataToCollection.
                            this.BeginUpdate();

                            this.SetDataToCollection(data ?? new List<LaptimeViewModel>());
                        }
                        finally
                        {
                            this.EndUpdate();
                        }
                    }

                    #region Improved Overall Calculation

                    // index and current are shared scratch variables for the three passes below.
                    int index;
                    TimeSpan? current;

                    // <= Improved Overall Laptime
                    TimeSpan? bestOverallLaptime = null;
                    // Laps are walked in race-time order, so a lap is flagged when it beats every
                    // earlier valid lap at the moment it was set. For example, laps of 90, 88, 89
                    // and 87 seconds flag the 1st, 2nd and 4th.
                    var laptimes = GetAllLapTimesBySession(sessionId);
                    if (laptimes is not null)
                        foreach (var lt in laptimes.OrderBy(l => l.RaceTime).ToList())
                        {
                            // Unused laps and non-positive lap times never count toward the
                            // running best.
                            if (lt.IsUsed is false || lt.Laptime <= 0) continue;

                            current = lt.Laptime.DoubleMsToTimeSpan();

                            // The first valid lap is always flagged because no best exists yet.
                            if (!bestOverallLaptime.HasValue || (current.HasValue && current.Value < bestOverallLaptime.Value))
                            {
                                // The lap's row is found by car, lap number and session. If there
                                // is no row, nothing is flagged, but the best is still updated, so
                                // later laps must still beat it.
                                if (_dataByCar.TryGetValue(lt.CarId, out var items))
                                {
                                    var ltViewModel = items.FirstOrDefault(ltvm => ltvm.LapNumber == lt.LapNumber && ltvm.SessionId == lt.SessionId);

                                    if (ltViewModel is not null) ltViewModel.IsImprovedOverallLapTime = true;
                                }

                                bestOverallLaptime = current;
                            }
                        }

                    // <= Improved Overall Intertimes
                    TimeSpan?[] bestOverallIntertimes = new TimeSpan?[10];
                    // Each of the ten intermediaries keeps its own running best, indexed by the
                    // time type's offset from I1.
                    var intertimes = GetAllInterTimesBySession(sessionId);
                    // Rows whose sector flags change are collected so that each one raises a
                    // single change notification after the pass, not one per sector.
                    var tempListLT = new List<LaptimeViewModel>();
                    if (intertimes is not null)
                        foreach (var it in intertimes.OrderBy(i => i.RaceTime).ToList())
                        {
                            // Time types outside the ten slots after I1 give an
                            // index outside 0..9 and are ignored, which keeps the array access in
                            // range.
                            index = it.TimeType - TimeType.I1;

                            if (index >= 0 && index < 10)
                            {
                                current = it.IntermediaryTime.DoubleMsToTimeSpan();

                                if (!bestOverallIntertimes[index].HasValue ||
                                    (current.HasValue && current.Value < bestOverallIntertimes[index].Value))
                                {
                                    if (_dataByCar.TryGetValue(it.CarId, out var items))
                                    {
                                        var ltViewModel = items.FirstOrDefault(ltvm => ltvm.LapNumber == it.LapNumber && ltvm.SessionId == it.SessionId);

                                        if (ltViewModel is not null)
                                        {
                                            // The flag is set on an array element in place, so the
                                            // change is announced later through OnPropertyChanged
                                            // on the whole array property.
                                            ltViewModel.InterTime.IsImprovedOverallSectorArray[index] = true;
                                            if (!tempListLT.Contains(ltViewModel))
                                                tempListLT.Add(ltViewModel);
                                        }
                                    }

                                    bestOverallIntertimes[index] = current;
                                }
                            }
                        }

                    foreach (var ltvm in tempListLT)
                        ltvm.InterTime.OnPropertyChanged(nameof(InterTimeViewModel.IsImprovedOverallSectorArray));
                    // The list is cleared so it can be reused for the extra-section pass.
                    tempListLT.Clear();

                    // <= Improved Overall Xtra Sections Times
                    TimeSpan?[] bestOverallXtraSectionTimes = new TimeSpan?[10];
                    var xtraSectionTimes = GetAllXtraSectionTimesBySession(sessionId);
                    // A null result is replaced by an empty sequence, so the loop simply does
                    // nothing.
                    foreach (var xst in xtraSectionTimes?.OrderBy(x => x.RaceTime).ToList() ?? Enumerable.Empty<InterTime>())
                    {
                        // Same ten-slot rule as the intermediaries, offset from XTRAFEED_I1.
                        index = xst.TimeType - TimeType.XTRAFEED_I1;

                        if (index >= 0 && index < 10)
                        {
                            current = xst.IntermediaryTime.DoubleMsToTimeSpan();

                            if (!bestOverallXtraSectionTimes[index].HasValue ||
                                (current.HasValue && current.Value < bestOverallXtraSectionTimes[index].Value))
                            {
                                if (_dataByCar.TryGetValue(xst.CarId, out var items))
                                {
                                    var ltViewModel = items.FirstOrDefault(ltvm => ltvm.LapNumber == xst.LapNumber && ltvm.SessionId == xst.SessionId);

                                    if (ltViewModel is not null)
                                    {
                                        // Extra-section flags go to the row's XtraSectionTime,
                                        // separate from the intermediary flags in InterTime.
                                        ltViewModel.XtraSectionTime.IsImprovedOverallSectorArray[index] = true;
                                        if (!tempListLT.Contains(ltViewModel))
                                            tempListLT.Add(ltViewModel);
                                    }
                                }

                                bestOverallXtraSectionTimes[index] = current;
                            }
                        }
                    }

                    foreach (var ltvm in tempListLT)
                        ltvm.XtraSectionTime.OnPropertyChanged(nameof(InterTimeViewModel.IsImprovedOverallSectorArray));
                    tempListLT.Clear();

                    #endregion
                }
            }
            catch (Exception e)
            {
                // Errors anywhere in the rebuild are logged with only their message, and the
                // method carries on to finally.
                Logger.Warn("Unable to init intertimes : " + e.Message);
            }
            finally
            {
                SuspendProcessLoop = false;
                IsInitializing = false;
                
                // The finished message carries the current session id, read again at this point.
                this.SendMvpMsg("INTERTIME_VIEW_CHANGED", Mdl.SrvContextSelector.CurrentSessionId);
            }
            
            // Best-time initialization starts in the background only when the try block finished
            // or its exception was caught; the early returns above never reach this line.
            Task.Run(InitCarBestTimes);
        }

        private LaptimeViewModel CreateEmptyLaptimeViewModel(long sessionId, long carId, int lapNumber, bool isUsed, bool isRetired)
        {
            // A missing car, a lapNumber of zero
            // or a safety car yields no row.
            var currentCar = Mdl.CarManager.GetValue(carId);
            if (currentCar == null
                || lapNumber == 0
                || currentCar.IsSafetyCar)
                return null;
            
            // A local color for the car number, when non-empty, takes the place of the car's own
            // color before the display color is worked out.
            var localColor = Mdl.SrvCarDriver.GetCarLocalColor(currentCar.CarNumber);

            var displayColor = Mdl.SrvCarDriver.GetDisplayCarColor(currentCar.Id, !string.IsNullOrEmpty(localColor) ? localColor : currentCar.Color, currentCar.Category);
            
            // The row starts empty: it holds the car's identity, its display data and the given
            // lap number, used and retired flags, with no times.
            return new LaptimeViewModel(sessionId, currentCar.Id, currentCar.CarNumber, currentCar.PitPosition, isUsed, isRetired, currentCar.TeamName, lapNumber, displayColor, currentCar.Category, currentCar.TyreManufacturer);
        }

        #endregion


    }
}
