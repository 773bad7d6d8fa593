/*
 * Speed records are read per session or per car, written in a batch with a flag that defaults to
 * false, and deleted by ids.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ISpeedAcRepo
{
    IEnumerable<SpeedAc> GetAllSpeedAcSession(long sessionId);
    IEnumerable<SpeedAc> GetAllSpeedAcByCar(long carId);
    IEnumerable<SpeedAc> SetSpeedAcs(IEnumerable<SpeedAc> sp, bool fromDataStream = false);
    bool DeleteAllSpeedAc(IEnumerable<long> ids);
}
