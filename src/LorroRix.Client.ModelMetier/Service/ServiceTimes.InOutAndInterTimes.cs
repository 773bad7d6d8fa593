/*
 * Provides client-side access to pit in/out records and intermediate timing records for cars and
 * sessions. The set and delete methods wrap the records or ids in WCF messages stamped with
 * Mdl.InstanceID and send them through Mdl.SrvWcfClient, logging any exception as a warning. The
 * getters read from InOutMng or InterMng and, by default, pass the result through the race-time
 * filter of Mdl.SrvRaceTime. GetInOutInfosLapByLap combines in/out records, lap times and the
 * per-car calculation result into one InOutInfo per lap, carrying pit-stop counts and car status
 * from lap to lap.
 */
using Atom.Core;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
    {
        #region Method

        /// <summary>
        /// Sends all records as one array in a single set message; a null or empty input sends
        /// nothing. A failure while building or sending is logged and swallowed, so the caller gets
        /// no error back.
        /// </summary>
        public void AskSetInOutTimes(IEnumerable<InOutTime> inouttimes)
        {
            if (EnumerableTools.IsNullOrEmpty(inouttimes))
                return;
            try
            {
                WcfMsgSetInOutTimes msg = new WcfMsgSetInOutTimes(new WcfMsgSetInOutTimes.Arguments(inouttimes.ToArray(), Mdl.InstanceID));
                Mdl.SrvWcfClient.SendWcfMsg(msg);

            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Same pattern as the setter, with record ids in a delete message.
        /// </summary>
        public void AskDeleteInOutTimes(IEnumerable<long> ids)
        {
            if (EnumerableTools.IsNullOrEmpty(ids))
                return;
            try
            {
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteInOutTimes(new WcfMsgDeleteInOutTimes.Arguments(ids.ToArray(), Mdl.InstanceID)));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }

        }

        /// <summary>
        /// Returns the manager's sequence unchanged when filtering is off, with no emptiness check,
        /// unlike the car-and-session variant.
        /// </summary>
        public IEnumerable<InOutTime> GetAllInOutTimesBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InOutTime> values = InOutMng.GetAllInOutTimesBySession(sessionId);
            if (!useRaceTimeFilter)
                return values;

            return Mdl.SrvRaceTime.FilterByRaceTime<InOutTime>(values);
        }

        /// <summary>
        /// Same as the session lookup, keyed by car.
        /// </summary>
        public IEnumerable<InOutTime> GetAllInOutTimesByCar(long carId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InOutTime> values = InOutMng.GetAllInOutTimesByCar(carId);
            if (!useRaceTimeFilter)
                return values;

            return Mdl.SrvRaceTime.FilterByRaceTime<InOutTime>(values);
        }

        /// <summary>
        /// Unlike the other in/out getters, the race-time limit goes into the manager query. It is
        /// the current filter when useRaceTimeFilter is set, otherwise double.MaxValue so no record
        /// is cut. Returns null, not an empty list, when nothing matches.
        /// </summary>
        public IEnumerable<InOutTime> GetAllInOutTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InOutTime> values = InOutMng.GetAllInOutTimesByCarAndSessionFilteredByRaceTime(carId, sessionId, useRaceTimeFilter ? Mdl.SrvRaceTime.CurrentRaceTimeFilter : double.MaxValue);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            List<InOutTime> retValue = new List<InOutTime>();

            // Index in retValue of the last pit-in added, or -1 before any. A pit-in on the same
            // lap as that one overwrites its slot instead of being appended. Example: IN lap 3,
            // OUT lap 3, IN lap 3 gives [second IN, OUT]. Only the most recent pit-in is compared,
            // so IN lap 3, IN lap 4, IN lap 3 keeps all three.
            int indexPitIn = -1;
            foreach (InOutTime value in values)
            {
                if (value.TimeType == TimeType.IN)
                {
                    if (indexPitIn >= 0)
                    {
                        InOutTime existing = retValue[indexPitIn];
                        if (existing != null && existing.LapNumber == value.LapNumber)
                        {
                            retValue[indexPitIn] = value;
                            continue;
                        }
                    }

                    // A pit-in on a different lap is appended and becomes the slot that later
                    // pit-ins are compared with.
                    retValue.Add(value);
                    indexPitIn = retValue.Count - 1;
                    continue;
                }
                retValue.Add(value);
            }

            return retValue;
        }


        /// <summary>
        /// Builds a map from lap number to InOutInfo for one car and session. lapNum -1 keeps every
        /// lap. A positive lapNum keeps only that lap and stops reading records past it.
        /// onlyFirstValue returns right after the first lap stored. createDefaultWhenEmpty lets a
        /// positive lapNum still get a summary when no in/out record exists. Any exception is
        /// logged and the map built so far is returned.
        /// </summary>
        public Dictionary<int, InOutInfo> GetInOutInfosLapByLap(long carId, long sessionId, int lapNum = -1, bool useRaceTimeFilter = true, bool onlyFirstValue = false, bool createDefaultWhenEmpty = false)
        {
            Dictionary<int, InOutInfo> retValue = new Dictionary<int, InOutInfo>();
            try
            {
                // Denominator for the power-mode percentages, in milliseconds. It is 30000 by
                // default, or FullLoadMeanTime times 1000 when the stream config is an
                // IDataStreamFE with a positive value. Example: FullLoadMeanTime 12.5 gives 12500.
                double meanMsTimeOnFastestLoadFullTL = 30000;
                if (Mdl.SrvDataStream.CurrentDeserializedDataStreamConfig is IDataStreamFE currentConfigFE)
                {
                    if (currentConfigFE.FullLoadMeanTime > 0)
                        meanMsTimeOnFastestLoadFullTL = currentConfigFE.FullLoadMeanTime * 1000;
                }
                // currentInfo is the lap being filled. previousInfo is the last lap closed; it
                // seeds the counters and status of the next lap and the fallback summary at the
                // end.
                InOutInfo? currentInfo = null;
                InOutInfo? previousInfo = null;

                // End race time and lap time of the current lap, taken from its lap-time record.
                // Both reset to 0 at each new lap and stay 0 when the lap has no lap time, which
                // disables the end-of-lap duration estimate and the percentages.
                double lastRaceTime = 0;
                double lastLaptime = 0;

                //Get all In/Out for current car/session
                var inOutTimes = GetAllInOutTimesByCarAndSession(carId, sessionId, useRaceTimeFilter);
                if (EnumerableTools.IsNullOrEmpty(inOutTimes))
                {
                    // An empty array lets the loop run zero times, so the fallback summary below
                    // can still be built.
                    if (createDefaultWhenEmpty)
                        inOutTimes = new InOutTime[0];
                    else
                        return retValue;
                }

                // Lap times indexed by lap number. Dictionary.Add throws on a repeated lap number,
                // and the outer catch then returns the still-empty map. lapNumberRetired takes
                // IsRetiredLapNumber from the last retired record met in enumeration order.
                Dictionary<int, LapTime> lapTimeByLapNumber = new Dictionary<int, LapTime>();
                LapTime? lastLap = null;
                int lapNumberRetired = -1;
                var laptimes = GetAllLapTimesByCarAndSession(carId, sessionId, useRaceTimeFilter);
                if (!EnumerableTools.IsNullOrEmpty(laptimes))
                {
                    foreach (var laptime in laptimes)
                    {
                        if (lastLap == null || lastLap.LapNumber < laptime.LapNumber)
                            lastLap = laptime;
                        lapTimeByLapNumber.Add(laptime.LapNumber, laptime);
                        if (laptime.IsRetired)
                            lapNumberRetired = laptime.IsRetiredLapNumber;
                    }
                }

                // A missing result leaves the four in/out section times at 0, which are stored as
                // null below.
                CalculationResult? calculationResult = Mdl.CalculByCarResultManager.GetCalculationResult(carId);

                Car? car = Mdl.CarManager.GetValue(carId);

                int currentLapNumber = -1;
                // Records are processed in race-time order, not lap order. A new lap starts only
                // when a record's lap number exceeds the current one, so a record with a lower lap
                // number than one already seen is added to the current lap.
                InOutTime[] sortedInOutTimes = inOutTimes.OrderBy(x => x.RaceTime).ToArray();
                for (int index = 0; index < sortedInOutTimes.Length; index++)
                {
                    InOutTime ioTime = sortedInOutTimes[index];
                    // The next record decides whether the current lap closes after this one, and
                    // it bounds the power-mode durations.
                    InOutTime? nextInoutTime = index + 1 < sortedInOutTimes.Length ? sortedInOutTimes[index + 1] : null;

                    // Every record after the first one past the requested lap is skipped, even one
                    // with a lower lap number.
                    if (lapNum > 0 && ioTime.LapNumber > lapNum)
                        break;

                    // Evaluated before currentLapNumber moves on, so the first record of a new lap
                    // is judged by the previous lap that had records. Example: with retirement at
                    // lap 10, the first lap-10 record sees 9 and is not retired, but the next
                    // lap-10 record is.
                    bool isRetired = lapNumberRetired > 0 && currentLapNumber >= lapNumberRetired;

                    if (ioTime.LapNumber > currentLapNumber)
                    {
                        lastRaceTime = 0;
                        lastLaptime = 0;
                        currentLapNumber = ioTime.LapNumber;
                        // Counters, status and last pit-stop lap carry over from the last closed
                        // lap; the first lap starts from zero.
                        int nbPitStop = previousInfo != null ? previousInfo.NbPitStop : 0;
                        int nbSpecialLap = previousInfo != null ? previousInfo.NbSpecialLap : 0;
                        // With no previous lap, the status starts as Retired once retired,
                        // otherwise InPits.
                        CarStatus carStatus = previousInfo != null ? previousInfo.CarStatus : isRetired ? CarStatus.Retired : CarStatus.InPits;
                        int lastPitStopLapNumber = previousInfo != null ? previousInfo.LastPitStopLapNumber : 0;

                        //LastInterToInTime
                        double lastInterToInTime = 0.0;
                        // Each TryGetValue leaves its local at 0.0 when the result, its
                        // InOutResult, the dictionary or the lap key is missing. Any non-positive
                        // time is stored as null.
                        calculationResult?.InOutResult?.LastInterToInTimeByLap?.TryGetValue(currentLapNumber, out lastInterToInTime);

                        //LastLoopToInTime
                        double lastLoopToInTime = 0.0;
                        calculationResult?.InOutResult?.LastLoopToInTimeByLap?.TryGetValue(currentLapNumber, out lastLoopToInTime);

                        //OutToFirstInter
                        double outToFirstInterTime = 0.0;
                        calculationResult?.InOutResult?.OutToFirstInterTimeByLap?.TryGetValue(currentLapNumber, out outToFirstInterTime);

                        //OutToFirstLoop
                        double outToFirstLoopTime = 0.0;
                        calculationResult?.InOutResult?.OutToFirstLoopTimeByLap?.TryGetValue(currentLapNumber, out outToFirstLoopTime);

                        currentInfo = new InOutInfo()
                        {
                            CarId = carId,
                            LapNumber = currentLapNumber,
                            SessionId = sessionId,
                            NbPitStop = nbPitStop,
                            NbSpecialLap = nbSpecialLap,
                            CarStatus = carStatus,
                            LastPitStopLapNumber = lastPitStopLapNumber,
                            LastInterToInTime = lastInterToInTime > 0 ? lastInterToInTime : null,
                            LastLoopToInTime = lastLoopToInTime > 0 ? lastLoopToInTime : null,
                            OutToFirstInterTime = outToFirstInterTime > 0 ? outToFirstInterTime : null,
                            OutToFirstLoopTime = outToFirstLoopTime > 0 ? outToFirstLoopTime : null
                        };

                        LapTime? currentLapTime;
                        // The lap's RaceTime serves as its end time for the power-mode duration
                        // estimate below.
                        if (lapTimeByLapNumber.TryGetValue(currentLapNumber, out currentLapTime))
                        {
                            lastRaceTime = currentLapTime.RaceTime;
                            lastLaptime = currentLapTime.Laptime;
                        }
                    }

                    // The counts are running session totals because they start from the previous
                    // lap's totals. IsSpecialLap reflects only the latest record processed for the
                    // lap.
                    currentInfo.NbPitStop += ioTime.TimeType == TimeType.IN ? 1 : 0;
                    currentInfo.NbSpecialLap += ioTime.TimeType == TimeType.SpecialLap ? 1 : 0;
                    currentInfo.IsSpecialLap = ioTime.TimeType == TimeType.SpecialLap;

                    if (ioTime.TimeType == TimeType.CarOnTrack ||
                        ioTime.TimeType == TimeType.PowerModeFanboost ||
                        ioTime.TimeType == TimeType.PowerModeAttack ||
                        ioTime.TimeType == TimeType.PowerModeStandard)
                    {
                        // Car on track and the power modes set the status to Running. A pit-in or pit-out
                        // later on the same lap overrides it.
                        currentInfo.CarStatus = CarStatus.Running;
                    }

                    // A pit-in stores its race time; with several on one lap the last one wins.
                    if (ioTime.TimeType == TimeType.IN)
                    {
                        currentInfo.PitInRacetime = ioTime.RaceTime;
                        currentInfo.CarStatus = CarStatus.InPits;
                    }

                    // A pit-out stores the pit duration and marks this lap as the last pit stop,
                    // which later laps inherit.
                    if (ioTime.TimeType == TimeType.OUT)
                    {
                        currentInfo.PitOutRacetime = ioTime.RaceTime;
                        currentInfo.PitTime = ioTime.InOut_Time;
                        currentInfo.CarStatus = CarStatus.Running;
                        currentInfo.LastPitStopLapNumber = ioTime.LapNumber;
                    }

                    // Once retired, Retired wins over any status set above for this record.
                    if (isRetired)
                        currentInfo.CarStatus = CarStatus.Retired;

                    // Duration runs to the next record. It runs to the end of the lap instead when
                    // the next record comes after the lap's end, or when there is no next record.
                    // Example: attack at 1000, lap end at 3500 and next record at 4000 give 2500.
                    // With no lap time and no next record it stays 0.
                    if (ioTime.TimeType == TimeType.PowerModeAttack || ioTime.TimeType == TimeType.PowerModeFanboost)
                    {
                        double durationMs = 0;
                        if (nextInoutTime == null)
                        {
                            if (lastRaceTime > 0)
                            {
                                //on prend la durée de fin de lap pour estimer la durée de l'attack									
                                durationMs = lastRaceTime - ioTime.RaceTime;
                            }
                        }
                        else
                        {
                            if (lastRaceTime > 0 && nextInoutTime.RaceTime > lastRaceTime)
                            {
                                //si l'in/out suivant est décalé du au retard de timing on prend la durée de fin de lap pour estimer la durée de l'attack
                                durationMs = lastRaceTime - ioTime.RaceTime;
                            }
                            else
                            {
                                //sinon on prend la durée normal de l'attack/fanboost                                       
                                durationMs = nextInoutTime.RaceTime - ioTime.RaceTime;
                            }
                        }
                        // Attack and fanboost durations are kept apart. Durations add
                        // up over the lap when the mode is used more than once.
                        if (ioTime.TimeType == TimeType.PowerModeAttack)
                        {
                            currentInfo.PowerModeAttackOn = true;
                            currentInfo.PowerModeAttackDurationOnLap = (currentInfo.PowerModeAttackDurationOnLap ?? 0) + durationMs;
                        }
                        else
                        {
                            currentInfo.PowerModeFanboostOn = true;
                            currentInfo.PowerModeFanboostDurationOnLap = (currentInfo.PowerModeFanboostDurationOnLap ?? 0) + durationMs;
                        }
                    }
                    else if (ioTime.TimeType == TimeType.PowerModeStandard)
                    {
                        // The standard power mode turns both modes off but keeps the durations already added.
                        currentInfo.PowerModeFanboostOn = false;
                        currentInfo.PowerModeAttackOn = false;
                    }

                    // The lap closes on its last record: either none follows, or the next one is
                    // on a later lap.
                    if (nextInoutTime == null || nextInoutTime.LapNumber > currentLapNumber)
                    {
                        if (currentInfo != null)
                        {
                            // Percentages need a lap time; without one they stay null even when
                            // durations exist.
                            if (lastLaptime > 0)
                            {
                                double laptimeMs = currentInfo.PitTime > 0 && car.PitPosition != CarPitStopPosition.FL_IN_PIT_OUT ? lastLaptime - (double)currentInfo.PitTime : lastLaptime;
                                if (currentInfo.PowerModeFanboostDurationOnLap != null)
                                {
                                    // Duration over the full-load mean time, clamped to 0..1, then
                                    // scaled to percent. Example: 5000 ms over 12500 gives 0.4, so
                                    // 40. 20000 ms gives 1.6, which is clamped and becomes 100.
                                    currentInfo.PowerModeFanboostPercentageOnLap = (double)currentInfo.PowerModeFanboostDurationOnLap / meanMsTimeOnFastestLoadFullTL;
                                    currentInfo.PowerModeFanboostPercentageOnLap = Math.Min(1, currentInfo.PowerModeFanboostPercentageOnLap.Value);
                                    currentInfo.PowerModeFanboostPercentageOnLap = Math.Max(0, currentInfo.PowerModeFanboostPercentageOnLap.Value);
                                    currentInfo.PowerModeFanboostPercentageOnLap *= 100;
                                }

                                if (currentInfo.PowerModeAttackDurationOnLap != null)
                                {
                                    // Same computation for attack mode.
                                    currentInfo.PowerModeAttackPercentageOnLap = (double)currentInfo.PowerModeAttackDurationOnLap / meanMsTimeOnFastestLoadFullTL;
                                    currentInfo.PowerModeAttackPercentageOnLap = Math.Min(1, currentInfo.PowerModeAttackPercentageOnLap.Value);
                                    currentInfo.PowerModeAttackPercentageOnLap = Math.Max(0, currentInfo.PowerModeAttackPercentageOnLap.Value);
                                    currentInfo.PowerModeAttackPercentageOnLap *= 100;
                                }
                            }

                            // Only the requested lap, or every lap when lapNum is -1, is stored.
                            // previousInfo still moves on at every closed lap, so the carried
                            // counters stay correct for the lap that is kept.
                            if (lapNum == -1 || lapNum == currentLapNumber)
                            {
                                retValue[currentLapNumber] = currentInfo;
                                if (onlyFirstValue)
                                {
                                    return retValue;
                                }
                            }
                            previousInfo = currentInfo;
                        }
                    }
                }


                // If the requested lap has no records, a summary is built from the last lap
                // processed. With createDefaultWhenEmpty and no lap at all, that summary starts
                // from a bare Running status.
                if (lapNum > 0 && !retValue.ContainsKey(lapNum))
                {
                    if (createDefaultWhenEmpty && previousInfo == null)
                        previousInfo = new InOutInfo() { CarStatus = CarStatus.Running };
                    // The summary copies status, counters, power-mode flags and last pit-stop lap
                    // from previousInfo. It copies no durations, percentages or pit times. The
                    // section times are looked up for lapNum itself.
                    if (previousInfo != null)
                    {
                        //LastInterToInTime
                        double lastInterToInTime = 0.0;
                        calculationResult?.InOutResult?.LastInterToInTimeByLap?.TryGetValue(lapNum, out lastInterToInTime);

                        //LastLoopToInTime
                        double lastLoopToInTime = 0.0;
                        calculationResult?.InOutResult?.LastLoopToInTimeByLap?.TryGetValue(lapNum, out lastLoopToInTime);

                        //OutToFirstInter
                        double outToFirstInterTime = 0.0;
                        calculationResult?.InOutResult?.OutToFirstInterTimeByLap?.TryGetValue(lapNum, out outToFirstInterTime);

                        //OutToFirstLoop
                        double outToFirstLoopTime = 0.0;
                        calculationResult?.InOutResult?.OutToFirstLoopTimeByLap?.TryGetValue(lapNum, out outToFirstLoopTime);

                        // Unlike the loop, this test uses the requested lap number directly, so
                        // any lapNum at or past the retired lap gives Retired.
                        bool isRetired = lapNumberRetired > 0 && lapNum >= lapNumberRetired;

                        InOutInfo info = new InOutInfo()
                        {
                            CarId = carId,
                            CarStatus = isRetired ? CarStatus.Retired : previousInfo.CarStatus,
                            LapNumber = lapNum,
                            NbPitStop = previousInfo.NbPitStop,
                            NbSpecialLap = previousInfo.NbSpecialLap,
                            SessionId = sessionId,
                            PowerModeAttackOn = previousInfo.PowerModeAttackOn,
                            PowerModeFanboostOn = previousInfo.PowerModeFanboostOn,
                            LastPitStopLapNumber = previousInfo.LastPitStopLapNumber,
                            LastInterToInTime = lastInterToInTime > 0 ? lastInterToInTime : null,
                            LastLoopToInTime = lastLoopToInTime > 0 ? lastLoopToInTime : null,
                            OutToFirstInterTime = outToFirstInterTime > 0 ? outToFirstInterTime : null,
                            OutToFirstLoopTime = outToFirstLoopTime > 0 ? outToFirstLoopTime : null
                        };

                        retValue[lapNum] = info;
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever was added before the failure is still returned.
                Mdl.Logger.Warn(ex);
            }

            return retValue;
        }

        /// <summary>
        /// Asks for all intermediate times, passing id and isSessionId as they are. When synchrone
        /// is true, SendWcfMsgSynchrone is used instead of SendWcfMsg. No result is returned here
        /// either way, and errors are only logged.
        /// </summary>
        public void AskAllInterTimes(long id, bool isSessionId, bool synchrone = false)
        {
            try
            {
                if (!synchrone)
                {
                    Mdl.SrvWcfClient.SendWcfMsg(
                        new WcfMsgGetAllInterTimes(
                            new WcfMsgGetAllInterTimes.Arguments(id, isSessionId)));
                }
                else
                {
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(
                        new WcfMsgGetAllInterTimes(
                            new WcfMsgGetAllInterTimes.Arguments(id, isSessionId)));
                }

            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Same send pattern as the in/out setter, with intermediate times.
        /// </summary>
        public void AskSetInterTimes(IEnumerable<InterTime> interTimes)
        {
            if (EnumerableTools.IsNullOrEmpty(interTimes))
                return;
            try
            {
                WcfMsgSetInterTimes msg = new WcfMsgSetInterTimes(new WcfMsgSetInterTimes.Arguments(interTimes.ToArray(), Mdl.InstanceID));
                Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Delete counterpart; null or empty ids send nothing.
        /// </summary>
        public void AskDeleteInterTimes(IEnumerable<long> ids)
        {
            if (EnumerableTools.IsNullOrEmpty(ids))
                return;
            try
            {
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteInterTimes(new WcfMsgDeleteInterTimes.Arguments(ids.ToArray(), Mdl.InstanceID)));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Like the in/out session getter, this returns the manager result with no emptiness check.
        /// </summary>
        public IEnumerable<InterTime> GetAllInterTimesBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllInterTimeBySession(sessionId);
            if (!useRaceTimeFilter)
                return values;

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        public IEnumerable<InterTime> GetAllInterTimesByCar(long carId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllInterTimeByCar(carId);
            if (!useRaceTimeFilter)
                return values;

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        /// <summary>
        /// Returns null on empty. An unfiltered result is copied into an array; a filtered one is
        /// whatever FilterByRaceTime returns.
        /// </summary>
        public IEnumerable<InterTime> GetAllInterTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllInterTimeByCarAndSession(carId, sessionId);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            if (!useRaceTimeFilter)
                return values.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        /// <summary>
        /// Same null-on-empty and array-copy pattern, limited to one lap.
        /// </summary>
        public IEnumerable<InterTime> GetInterTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllInterTimesByCarSessionAndLapNumber(carId, sessionId, lapNumber);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            if (!useRaceTimeFilter)
                return values.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        /// <summary>
        /// No race-time filtering is applied to this single-record lookup.
        /// </summary>
        public InterTime? GetInterTimeByCarSessionLapNumberAndType(long carId, long sessionId, int lapNumber, TimeType timeType)
        {
            return InterMng.GetInterTimeByCarSessionLapNumberAndTimeType(carId, sessionId, lapNumber, timeType);
        }

        /// <summary>
        /// Same null-on-empty and array-copy pattern as the car-and-session getter.
        /// </summary>
        public IEnumerable<InterTime> GetAllInterAndLoopTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllInterAndLoopTimesByCarAndSession(carId, sessionId);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            if (!useRaceTimeFilter)
                return values.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        public IEnumerable<InterTime> GetAllSpeedAccLoopTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
        {
            // Selects by the time-type range bounded by A18_2 and A18_1, passed in that order.
            IEnumerable<InterTime> values = InterMng.GetAllInterTimeByCarSessionAndTimeTypeRange(carId, sessionId, TimeType.A18_2, TimeType.A18_1);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            if (!useRaceTimeFilter)
                return values.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        public IEnumerable<InterTime> GetAllSpeedAccLoopTimesBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            // Same range as the car variant, over the whole session.
            IEnumerable<InterTime> values = InterMng.GetAllInterTimeBySessionAndTimeTypeRange(sessionId, TimeType.A18_2, TimeType.A18_1);
            if (EnumerableTools.IsNullOrEmpty(values))
                return null;

            if (!useRaceTimeFilter)
                return values.ToArray();

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }

        /// <summary>
        /// Like the other session-wide getters, this does no emptiness check.
        /// </summary>
        public IEnumerable<InterTime> GetAllLoopTimesBySession(long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<InterTime> values = InterMng.GetAllLoopTimeBySession(sessionId);
            if (!useRaceTimeFilter)
                return values;

            return Mdl.SrvRaceTime.FilterByRaceTime<InterTime>(values);
        }
        #endregion
    }
}
