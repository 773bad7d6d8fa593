/*
 * Declares a SpeedAc store keyed by long with listing and deletion by car or session, plus set and
 * delete by id.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ISpeedAcManager : IReadOnlyDataManager<long, SpeedAc>
{
    void DeleteSpeedAc(long id);
    void DeleteSpeedAcByCar(long carId);
    void DeleteSpeedAcBySession(long sessionId);
    IEnumerable<SpeedAc> GetAllSpeedAcByCar(long carId);
    IEnumerable<SpeedAc> GetAllSpeedAcBySession(long sessionId);
    void SetSpeedAc(SpeedAc item);
}
