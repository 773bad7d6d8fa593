/*
 * Declares a GpsInfo store keyed by long, adding HasValue and a per-key position count.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IGpsInfoManager : IReadOnlyDataManager<long, GpsInfo>
{
    bool HasValue(long key);
    int PositionCount(long key);
    void SetGpsInfo(GpsInfo item);
}
