/*
 * Declares an InterTime store keyed by long that serves three kinds of rows: inter times, loop
 * times and extra section times. Each kind is listed by car, by session, or by car, session and
 * lap number, and fetched singly by adding a TimeType. Deletion works per id, per car or per
 * session.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IInterTimeManager : IReadOnlyDataManager<long, InterTime>
{
    void DeleteInterTime(long id);
    void DeleteInterTimeByCar(long carId);
    void DeleteInterTimeBySession(long sessionId);
    IEnumerable<InterTime> GetAllInterAndLoopTimesByCarAndSession(long carId, long sessionId);
    IEnumerable<InterTime> GetAllInterTimeByCar(long carId);
    IEnumerable<InterTime> GetAllInterTimeByCarAndSession(long carId, long sessionId);
    /// <summary>
    /// Bounds the result by a start and an end TimeType rather than by a single type.
    /// </summary>
    IEnumerable<InterTime> GetAllInterTimeByCarSessionAndTimeTypeRange(long carId, long sessionId, TimeType start, TimeType end);
    IEnumerable<InterTime> GetAllInterTimeBySession(long sessionId);
    IEnumerable<InterTime> GetAllInterTimeBySessionAndTimeTypeRange(long sessionId, TimeType start, TimeType end);
    IEnumerable<InterTime> GetAllInterTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber);
    IEnumerable<InterTime> GetAllLoopTimeByCar(long carId);
    IEnumerable<InterTime> GetAllLoopTimeBySession(long sessionId);
    IEnumerable<InterTime> GetAllLoopTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber);
    IEnumerable<InterTime> GetAllXtraSectionTimeByCar(long carId);
    IEnumerable<InterTime> GetAllXtraSectionTimeBySession(long sessionId);
    IEnumerable<InterTime> GetAllXtraSectionTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber);
    InterTime GetInterTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber, TimeType timeType);
    InterTime GetLoopTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber, TimeType timeType);
    InterTime GetXtraSectionTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber, TimeType timeType);
    bool HasIntertimes(long carId);
    void SetInterTime(InterTime item);
    /// <summary>
    /// Takes one session's loops nested as a long key, then an int key, then a SortedList ordered
    /// by TimeType, so orderedLoops[k][3] holds the InterTime rows under int key 3 in TimeType
    /// order; the result comes back as a List of InterTime.
    /// </summary>
    List<InterTime> SetLoopTime(long sessionId, Dictionary<long, Dictionary<int, SortedList<TimeType, InterTime>>> orderedLoops);
}
