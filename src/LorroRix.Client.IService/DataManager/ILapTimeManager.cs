/*
 * Declares a LapTime store keyed by long with listing by car or session, a single-lap lookup, and
 * a car listing filtered by race time. In that listing, raceTimeFilterGreaterThan defaults to
 * false.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ILapTimeManager : IReadOnlyDataManager<long, LapTime>
{
    void DeleteLapTime(long id);
    void DeleteLapTimeByCar(long carId);
    void DeleteLapTimeBySession(long sessionId);
    IEnumerable<LapTime> GetAllLapTimeByCar(long carId);
    IEnumerable<LapTime> GetAllLapTimeByCarFilteredByRaceTime(long carId, long sessionId, double raceTimeFilter, bool raceTimeFilterGreaterThan = false);
    LapTime GetAllLapTimeByCarSessionLapNumber(long carId, long sessionId, int lapNumber);
    LapTime GetLapTime(long id);
    IEnumerable<LapTime> GetLapTimeBySession(long sessionId);
    bool HasLaptimes(long carId);
    void SetLapTime(LapTime item);
}
