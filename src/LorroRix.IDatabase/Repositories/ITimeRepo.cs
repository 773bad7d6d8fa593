/*
 * Covers three kinds of time row: pit in or out, intermediate and lap. Each kind is read by
 * session or by car, written in a batch and deleted by ids. Lap times can also be fetched by car,
 * session and lap number, or written singly with SetLapTime.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

/// <summary>
/// Pit in/out, intermediate and lap times.
/// </summary>
public interface ITimeRepo
{
    IEnumerable<InOutTime> GetAllInoutBySession(long sessionId);
    IEnumerable<InOutTime> GetAllInoutByCar(long carId);
    /// <summary>
    /// A pit passing can also be looked up by its session and its external id string.
    /// </summary>
    InOutTime GetInoutBySessionAndExternalId(long sessionId, string externalId);
    /// <summary>
    /// Returns long?, so a caller must handle an empty result.
    /// </summary>
    long? GetClosestPitInSmallerThanGivenPassingTime(long carId, long sessionId, long passingTime);
    IEnumerable<InOutTime> SetInouts(IEnumerable<InOutTime> inouts, bool fromDataStream = false);
    bool DeleteAllInout(IEnumerable<long> ids);
    IEnumerable<InterTime> GetAllInterBySession(long sessionId);
    IEnumerable<InterTime> GetAllInterTimeByCar(long carId);
    IEnumerable<InterTime> GetAllInterTimeByCarSessionLap(long carId, long sessionId, int lapNumber);
    IEnumerable<InterTime> SetIntermediaries(IEnumerable<InterTime> inters, bool fromDataStream = false);
    bool DeleteAllInterTime(IEnumerable<long> ids);
    IEnumerable<LapTime> GetAllLapTimeBySession(long sessionId);
    IEnumerable<LapTime> GetAllLapTimeByCar(long carId);
    IEnumerable<LapTime> GetAllLapTimeByCarAndSession(long carId, long sessionId);
    int GetLastLapNumberFromCarAndSession(long carId, long sessionId);
    LapTime GetLapTimeByCarAndSessionAndLapNumber(long carId, long sessionId, int lapNumber);
    LapTime SetLapTime(LapTime lp);
    IEnumerable<LapTime> SetLapTimes(IEnumerable<LapTime> laptimes, bool fromDataStream = false);
    bool DeleteAllLapTime(IEnumerable<long> ids);
    bool HasData(long sessionId);
}
