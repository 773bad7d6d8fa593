/*
 * Declares a RaceItem store keyed by long with per-session listing and deletion, plus a
 * per-session race start item lookup.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IRaceItemManager : IReadOnlyDataManager<long, RaceItem>
{
    void DeleteRaceItem(long id);
    void DeleteRaceItemBySession(long sessionId);
    IEnumerable<RaceItem> GetAllRaceItemBySession(long sessionId);
    RaceItem GetRaceItem(long id);
    RaceItem GetRaceStartItem(long sessionId);
    void SetRaceItem(RaceItem item);
}
