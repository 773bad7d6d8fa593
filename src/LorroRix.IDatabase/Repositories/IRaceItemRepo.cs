/*
 * Race items are read per session, written in a batch and deleted by ids. GetRaceStartBySession
 * returns a single item.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IRaceItemRepo
{
    IEnumerable<RaceItem> GetAllRaceItemBySession(long sessionId);
    RaceItem GetRaceStartBySession(long sessionId);
    IEnumerable<RaceItem> SetRaceItems(IEnumerable<RaceItem> ris, bool fromDataStream = false);
    bool DeleteAllRaceItem(IEnumerable<long> ids);
}
