/*
 * Serves timing records (pit in/out times, intermediate times, lap times and speed records) by
 * passing each read, write and delete to the time or speed repository of the injected database
 * manager. Each method first rejects non-positive ids or null or empty input by returning null or
 * false without touching the database, then makes a single repository call. Any exception is
 * caught and logged, so callers get null or false instead. The Set and Delete methods also return
 * the exception message through errMsg, which stays null on success or on rejected input. The
 * database manager is the only state kept between calls.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;

namespace LorroRix.ModelMetier.Service
{
    public class ServiceTimes : Service<LorroRixModel>, IServiceTimes
    {
        #region FIELDS
        /// <summary>
        /// Source of TimeRepo and SpeedAcRepo; it is set once by the constructor and used by every
        /// method.
        /// </summary>
        private readonly IDbManager _db;

        #endregion FIELDS


        #region CTOR
        /// <summary>
        /// The manager is stored without a null check; a null here would only show up as a caught
        /// and logged exception on the first repository call, since every call sits inside a try.
        /// </summary>
        public ServiceTimes(IDbManager db)
        {
            _db = db;
        }
        #endregion CTOR

        #region METHODS

        #region INOUTTIMES
        /// <param name="isSessionId">false = isCarId</param>
        public IEnumerable<InOutTime> GetAllInOutTimes(long id, bool isSessionId)
        {
            try
            {
                // A zero or negative id returns null without a query. A caught exception returns
                // the same null, so callers cannot tell the two cases apart.
                if (id <= 0)
                    return null;

                // The flag picks the filter: true reads the pit in/out times of the session with
                // this id, and false reads those of the car with this id.
                if (isSessionId)
                    return _db.TimeRepo.GetAllInoutBySession(id);

                return _db.TimeRepo.GetAllInoutByCar(id);
            }
            catch (Exception e) { Logger.Error("GetAllInOutTimes err : " + e.Message); }
            return null;
        }

        public InOutTime GetInOutTimeByExternalId(long sessionId, string externalId)
        {
            try
            {
                // Both keys are required because the lookup uses the pair, so a missing external
                // id returns null with no query.
                if (sessionId <= 0 || string.IsNullOrEmpty(externalId))
                    return null;
                return _db.TimeRepo.GetInoutBySessionAndExternalId(sessionId, externalId);
            }
            catch (Exception e) { Logger.Error("GetInOutTimeByExternalId err : " + e.Message); }
            return null;
        }

        public long? GetClosestPitInSmallerThanGivenPassingTime(long carId, long sessionId, long passingTime)
        {
            try
            {
                // Any non-positive car, session or passing time yields null, the same value a
                // caught exception yields.
                if (carId <= 0 || sessionId <= 0 || passingTime <= 0)
                    return null;
                return _db.TimeRepo.GetClosestPitInSmallerThanGivenPassingTime(carId, sessionId, passingTime);
            }
            catch (Exception e) { Logger.Error("GetNearestPitInSmallerThanGivenPassingTime err : " + e.Message); }
            return null;
        }

        public IEnumerable<InOutTime> SetInOutTimes(IEnumerable<InOutTime> inOutTimes, out string errMsg)
        {
            // Assigned first because an out parameter must be set on every path; it stays null
            // unless the repository call throws.
            errMsg = null;

            try
            {
                // Null or empty input returns null with errMsg still null, which separates a
                // rejected call from a failed one.
                if (EnumerableTools.IsNullOrEmpty(inOutTimes))
                    return null;

                // Returns whatever the repository hands back for the saved records; every Set
                // method in this class passes false as the second argument.
                return _db.TimeRepo.SetInouts(inOutTimes, false);
            }
            catch (Exception e)
            {
                // Only the message reaches the caller; the exception itself is just logged.
                errMsg = e.Message;
                Logger.Error("SetInOutTimes err : " + e.Message);
            }

            return null;
        }

        public bool DeleteInOutTimes(long[] inouttimes, out string errMsg)
        {
            errMsg = null;

            try
            {
                // An empty id array returns false with errMsg null, so false alone does not mean
                // an error happened; a non-null errMsg does.
                if (EnumerableTools.IsNullOrEmpty(inouttimes))
                    return false;

                // The result is the repository's own success flag for deleting the given ids.
                return _db.TimeRepo.DeleteAllInout(inouttimes);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("DeleteInOutTimes err : " + e.Message);
            }

            return false;
        }
        #endregion INOUTTIMES

        #region INTERTIMES
        /// <param name="isSessionId">false = isCarId</param>
        public IEnumerable<InterTime> GetAllInterTimes(long id, bool isSessionId)
        {
            try
            {
                if (id <= 0)
                    return null;

                // Same flag meaning as in GetAllInOutTimes: true filters by session, false by car.
                if (isSessionId)
                    return _db.TimeRepo.GetAllInterBySession(id);

                return _db.TimeRepo.GetAllInterTimeByCar(id);
            }
            catch (Exception e) { Logger.Error("GetAllInterTimes err : " + e.Message); }
            return null;
        }

        public IEnumerable<InterTime> GetInterTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber)
        {
            try
            {
                // The lap number is checked like the ids, so lap 0 or below returns null without a
                // query.
                if (carId <= 0 || sessionId <= 0 || lapNumber <= 0)
                    return null;

                return _db.TimeRepo.GetAllInterTimeByCarSessionLap(carId, sessionId, lapNumber);
            }
            catch (Exception e) { Logger.Error("GetInterTimesByCarSessionAndLapNumber err : " + e.Message); }
            return null;
        }

        public IEnumerable<InterTime> SetInterTimes(IEnumerable<InterTime> interTimes, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(interTimes))
                    return null;

                // Follows the same pattern as SetInOutTimes, writing through the intermediary
                // method of the time repository.
                return _db.TimeRepo.SetIntermediaries(interTimes, false);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("SetInterTimes err : " + e.Message);
            }

            return null;
        }

        public bool DeleteInterTimes(long[] interTimes, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(interTimes))
                    return false;

                return _db.TimeRepo.DeleteAllInterTime(interTimes);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("DeleteInterTimes err : " + e.Message);
            }

            return false;
        }
        #endregion INTERTIMES


        #region LAPTIMES
        /// <param name="isSessionId">false = isCarId</param>
        public IEnumerable<LapTime> GetAllLapTimes(long id, bool isSessionId)
        {
            try
            {
                if (id <= 0)
                    return null;

                if (isSessionId)
                    return _db.TimeRepo.GetAllLapTimeBySession(id);

                return _db.TimeRepo.GetAllLapTimeByCar(id);
            }
            catch (Exception e) { Logger.Error("GetAllLapTimes err : " + e.Message); }
            return null;
        }

        public IEnumerable<LapTime> GetAllLapTimesByCarAndSession(long carId, long sessionId)
        {
            try
            {
                // Both ids must be positive; a car id of 0 returns null even when the session id
                // is valid.
                if (carId <= 0 || sessionId <= 0)
                    return null;

                return _db.TimeRepo.GetAllLapTimeByCarAndSession(carId, sessionId);
            }
            catch (Exception e) { Logger.Error("GetAllLapTimesByCarAndSession err : " + e.Message); }
            return null;
        }

        public LapTime GetLapTimeByCarAndSessionAndLapNumber(long carId, long sessionId, int lapNumber)
        {
            try
            {
                if (carId <= 0 || sessionId <= 0 || lapNumber <= 0)
                    return null;

                // Returns a single lap record, while GetInterTimesByCarSessionAndLapNumber returns
                // every intermediate time of a lap.
                return _db.TimeRepo.GetLapTimeByCarAndSessionAndLapNumber(carId, sessionId, lapNumber);
            }
            catch (Exception e) { Logger.Error("GetLapTimeByCarAndSessionAndLapNumber err : " + e.Message); }
            return null;
        }

        public IEnumerable<LapTime> SetLapTimes(IEnumerable<LapTime> lapTimes, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(lapTimes))
                    return null;

                return _db.TimeRepo.SetLapTimes(lapTimes, false);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("SetLapTimes err : " + e.Message);
            }

            return null;
        }

        public bool DeleteLapTimes(long[] lapTimes, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(lapTimes))
                    return false;

                return _db.TimeRepo.DeleteAllLapTime(lapTimes);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("DeleteLapTimes err : " + e.Message);
            }

            return false;
        }
        #endregion LAPTIMES

        #region SPEEDACS
        /// <param name="isSessionId">false = isCarId</param>
        public IEnumerable<SpeedAc> GetAllSpeedAcs(long id, bool isSessionId)
        {
            try
            {
                if (id <= 0)
                    return null;

                // Speed records come from the separate speed repository, not the time repository
                // used by the other sections.
                if (isSessionId)
                    return _db.SpeedAcRepo.GetAllSpeedAcSession(id);

                return _db.SpeedAcRepo.GetAllSpeedAcByCar(id);
            }
            catch (Exception e) { Logger.Error("GetAllSpeedAcs err : " + e.Message); }
            return null;
        }

        public IEnumerable<SpeedAc> SetSpeedAcs(IEnumerable<SpeedAc> speedAcs, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(speedAcs))
                    return null;

                return _db.SpeedAcRepo.SetSpeedAcs(speedAcs, false);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("SetSpeedAcs err : " + e.Message);
            }

            return null;
        }

        public bool DeleteSpeedAcs(long[] speedAcs, out string errMsg)
        {
            errMsg = null;

            try
            {
                if (EnumerableTools.IsNullOrEmpty(speedAcs))
                    return false;

                return _db.SpeedAcRepo.DeleteAllSpeedAc(speedAcs);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Logger.Error("DeleteSpeedAcs err : " + e.Message);
            }

            return false;
        }
        #endregion SPEEDACS

        /// <summary>
        /// Unlike the other methods, the session id is not range-checked and goes straight to the
        /// repository. An exception returns false, which looks the same as a session with no data.
        /// </summary>
        public bool SessionHasData(long sessionId)
        {
            try
            {
                return _db.TimeRepo.HasData(sessionId);
            }
            catch (Exception e) { Logger.Error("SessionHasData err : " + e.Message); }

            return false;
        }

        #endregion METHODS
    }
}
