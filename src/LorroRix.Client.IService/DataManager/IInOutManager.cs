/*
 * Declares an InOutTime store keyed by long with listing and deletion by car or session. It adds a
 * car-and-session listing filtered by a double race time value.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IInOutManager : IReadOnlyDataManager<long, InOutTime>
{
    void DeleteInOutTime(long id);
    void DeleteInOutTimeByCar(long carId);
    void DeleteInOutTimeBySession(long sessionId);
    IEnumerable<InOutTime> GetAllInOutTimesByCar(long carId);
    IEnumerable<InOutTime> GetAllInOutTimesByCarAndSessionFilteredByRaceTime(long carId, long sessionId, double raceTimeFilter);
    IEnumerable<InOutTime> GetAllInOutTimesBySession(long sessionId);
    void SetInOutTime(InOutTime item);
}
