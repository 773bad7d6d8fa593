/*
 * Stores timing data per session: pit in and out times, intermediate times, lap times and speeds.
 * Each kind has a list method, a bulk save that returns the stored items and a delete by an array
 * of ids that returns a success flag. The list methods take one id plus an isSessionId flag that
 * says which kind of id it is. Narrower lookups pick items by car, session and lap number, by an
 * external id, or the closest earlier pit-in for a passing time.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceTimes : Atom.Mvp.IService
    {
        IEnumerable<InOutTime> GetAllInOutTimes(long id, bool isSessionId);
        
        /// <summary>
        /// Finds a single in/out time within a session by its external id string.
        /// </summary>
        InOutTime GetInOutTimeByExternalId(long sessionId, string externalId);

        /// <summary>
        /// Used to find closer pit in corresponding to a passing time
        /// We can have many Pit between a session due to Threshold
        /// </summary>
        long? GetClosestPitInSmallerThanGivenPassingTime(long carId, long sessionId, long passingTime);

        IEnumerable<InOutTime> SetInOutTimes(IEnumerable<InOutTime> inOutTimes, out string errMsg);
        bool DeleteInOutTimes(long[] inouttimes, out string errMsg);

        IEnumerable<InterTime> GetAllInterTimes(long id, bool isSessionId);

        IEnumerable<InterTime> GetInterTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber);

        IEnumerable<InterTime> SetInterTimes(IEnumerable<InterTime> interTimes, out string errMsg);
        bool DeleteInterTimes(long[] interTimes, out string errMsg);

        IEnumerable<LapTime> GetAllLapTimes(long id, bool isSessionId);

        IEnumerable<LapTime> GetAllLapTimesByCarAndSession(long carId, long sessionId);

        IEnumerable<LapTime> SetLapTimes(IEnumerable<LapTime> lapTimes, out string errMsg);

        LapTime GetLapTimeByCarAndSessionAndLapNumber(long carId, long sessionId, int lapNumber);

        bool DeleteLapTimes(long[] lapTimes, out string errMsg);

        IEnumerable<SpeedAc> GetAllSpeedAcs(long id, bool isSessionId);
        IEnumerable<SpeedAc> SetSpeedAcs(IEnumerable<SpeedAc> speedAcs, out string errMsg);
        bool DeleteSpeedAcs(long[] speedAcs, out string errMsg);


        /// <summary>
        /// Lets callers check whether a session holds stored data before acting on it.
        /// </summary>
        bool SessionHasData(long sessionId);
    }
}
