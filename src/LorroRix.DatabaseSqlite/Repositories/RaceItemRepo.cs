/*
 * Saves race events for a session only when they add something new to its event history. Both save
 * paths load the session's earlier items ordered by RaceTime. They pass each new item through
 * FilterRaceItem, which scans that history backward and returns the item to keep it or null to
 * drop it. SetRaceItems also merges duplicates within the batch and appends each accepted item to
 * the in-memory history, so later items of the same batch are checked against it. A single item
 * that already has an Id skips the filter.
 */
using Atom.Core;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class RaceItemRepo(SQLiteConnection dbConnection) : BaseRepoSqlite(dbConnection), IRaceItemRepo
{
    #region PUBLIC METHODS

    public IEnumerable<RaceItem> GetAllRaceItemBySession(long sessionId)
    {
        return sessionId <= 0 ? null : GetAllByQuery<RaceItem, RaceItemDB>("Select * from RaceItem where SessionId = ?", sessionId);
    }

    public RaceItem GetRaceStartBySession(long sessionId)
    {
        return sessionId <= 0 ? null : Db.FindWithQuery<RaceItemDB>("Select * from RaceItem where SessionId = ? and ItemType = ?", sessionId, ItemType.RaceStart);
    }

    public RaceItem SetRaceItem(RaceItem ri)
    {
        if (ri == null)
            return null;

        // An existing row (Id above zero) is saved without filtering.
        if (ri.Id > 0)
            return SetEntity<RaceItem, RaceItemDB>(ri);

        // History is limited to items at or before the new item's RaceTime, oldest first, which
        // the backward scans in FilterRaceItem rely on.
        var previousRaceItems = Db.Query<RaceItemDB>("select * from RaceItem where SessionId = ? and RaceTime <= ? order by RaceTime", ri.SessionId, ri.RaceTime);

        // With no earlier items in the session nothing can conflict, so the item is saved
        // unfiltered.
        if (previousRaceItems.IsNullOrEmpty())
            return SetEntity<RaceItem, RaceItemDB>(ri);

        var filteredRaceItem = FilterRaceItem(previousRaceItems, ri);

        // A rejected item reaches SetEntity as null.
        return SetEntity<RaceItem, RaceItemDB>(filteredRaceItem);
    }

    public IEnumerable<RaceItem> SetRaceItems(IEnumerable<RaceItem> ris, bool fromDataStream = false)
    {
        if (ris.IsNullOrEmpty())
            return null;

        // Serves only to convert accepted items into DB rows for the history list.
        var raceItemDB = new RaceItemDB();
        var result = new List<RaceItem>();

        // The whole session history is loaded once, using the first item's SessionId for the
        // entire batch.
        var previousRaceItems = Db.Query<RaceItemDB>("select * from RaceItem where SessionId = ? order by RaceTime", ris.First().SessionId);
        var raceItemsToSave = new List<RaceItem>();

        // Items sharing PassingTime, ItemType and SessionId are treated as one event.
        foreach (var ri in ris.GroupBy(x => new { x.PassingTime, x.ItemType, x.SessionId }))
        {
            //if the RaceItem is duplicated and one of them has stopped time > 0, we keep the one with stopped time info
            if (ri.Count() > 1)
            {
                // Starts from the group's first item and switches to the first later item with
                // TotalStoppedTime above zero. E.g. stopped times 0, 5, 7 keep the 5; times 3, 5
                // also keep the 5.
                RaceItem stoppedRI = null;
                foreach (var item in ri)
                {
                    if (stoppedRI == null)
                    {
                        stoppedRI = item;
                        continue;
                    }
                    if (item.TotalStoppedTime > 0)
                    {
                        stoppedRI = item;
                        break;
                    }
                }

                if (stoppedRI != null)
                    raceItemsToSave.Add(stoppedRI);
            }
            else
                raceItemsToSave.Add(ri.First());
        }
        // Sorting by RaceTime lets each item be checked against every earlier accepted item.
        foreach (var ri in raceItemsToSave.OrderBy(x => x.RaceTime))
        {
            // An empty history is checked too, so the first accepted item starts it.
            if (FilterRaceItem(previousRaceItems.Where(x => x.RaceTime <= ri.RaceTime).OrderBy(x => x.RaceTime).ToList(), ri) != null)
            {
                result.Add(ri);
                // The accepted item joins the history for the rest of the batch. The per-item
                // Where and OrderBy above keep each check limited to earlier items in time order.
                previousRaceItems.Add(raceItemDB.ConvertToDb(ri));
            }
        }

        // Only accepted items are saved; fromDataStream is handed to SetEntities unchanged.
        return SetEntities<RaceItem, RaceItemDB>(result, fromDataStream: fromDataStream);
    }

    public bool DeleteRaceItem(long id)
    {
        if (id <= 0)
            return false;

        return DeleteEntity<RaceItemDB>(id);
    }

    public bool DeleteAllRaceItem(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
            return false;

        return DeleteEntities<RaceItemDB>(ids.Cast<object>());
    }

    public bool DeleteAllRaceItemBySession(long sessionId)
    {
        if (sessionId <= 0)
            return false;

        return Db.Execute("Delete from RaceItem where SessionId = ?", sessionId) >= 0;
    }

    #endregion PUBLIC METHODS


    #region PRIVATE METHODS

    /// <summary>
    /// Returns ri to keep it or null to drop it. previousRaceItems must be ordered by RaceTime
    /// ascending, since every scan walks from the newest item toward older ones. Item types not
    /// named in the switch are kept without checks.
    /// </summary>
    private RaceItem FilterRaceItem(List<RaceItemDB> previousRaceItems, RaceItem ri)
    {
        int greenFlag = (int)ItemType.GreenFlag;
        int raceStart = (int)ItemType.RaceStart;
        int redFlag = (int)ItemType.RedFlag;

        // Drops a global event when the same type occurred since the last global green flag or
        // race start, ignoring sectors. For a new SafetyCar, a red flag also ends the search. E.g.
        // after RaceStart and a YellowFlag in S1, a YellowFlag in S2 is dropped.
        Func<IEnumerable<RaceItemDB>, RaceItemDB, int, RaceItemDB> filterGlobalItem = (prevRaceItems, raceItem, raceItemType) =>
        {
            var sectorId = ri.SectorId ?? string.Empty;

            for (int i = previousRaceItems.Count - 1; i >= 0; i--)
            {
                var prevItem = previousRaceItems[i];
                var secId = prevItem.SectorId ?? string.Empty;

                if ((prevItem.ItemType == greenFlag && string.IsNullOrEmpty(secId))
                || prevItem.ItemType == raceStart
                || (prevItem.ItemType == redFlag && ri.ItemType == ItemType.SafetyCar))
                    break;

                if (prevItem.ItemType == raceItemType)
                    return null;
            }

            return raceItem;
        };

        // Drops an event when the same type was already raised for the same sector (compared
        // ignoring case) since the last global green flag, race start or green flag for that
        // sector. E.g. RaceStart, Clear S1 drops another Clear S1, but RaceStart, Clear S1,
        // GreenFlag S1 keeps it.
        Func<IEnumerable<RaceItemDB>, RaceItemDB, int, RaceItemDB> filterSectoredItem = (prevRaceItems, raceItem, raceItemType) =>
        {
            var sectorId = ri.SectorId ?? string.Empty;

            for (int i = previousRaceItems.Count - 1; i >= 0; i--)
            {
                var prevItem = previousRaceItems[i];
                var secId = prevItem.SectorId ?? string.Empty;

                if ((prevItem.ItemType == greenFlag && string.IsNullOrEmpty(secId))
                || previousRaceItems[i].ItemType == raceStart
                || (prevItem.ItemType == greenFlag && secId.Equals(sectorId, StringComparison.InvariantCultureIgnoreCase)))
                    break;

                if (prevItem.ItemType == raceItemType && sectorId.Equals(secId, StringComparison.InvariantCultureIgnoreCase))
                    return null;
            }

            return raceItem;
        };

        switch (ri.ItemType)
        {
            // Undefined items are always dropped.
            case ItemType.Not_Defined:
                return null;
            // RaceStart, RaceFinished and OvertakeIsAllowed may appear only once in the history,
            // whatever lies between.
            case ItemType.RaceStart:
                if (previousRaceItems.Any(x => x.ItemType == (int)ItemType.RaceStart))
                    return null;
                break;
            case ItemType.RaceFinished:
                if (previousRaceItems.Any(x => x.ItemType == (int)ItemType.RaceFinished))
                    return null;
                break;
            case ItemType.OvertakeIsAllowed:
                if (previousRaceItems.Any(x => x.ItemType == (int)ItemType.OvertakeIsAllowed))
                    return null;
                break;
            case ItemType.Clear:
            case ItemType.CheckeredFlag:
                if (filterSectoredItem(previousRaceItems, ri, (int)ri.ItemType) == null)
                    return null;
                break;
            // Looking back, a green flag must first meet an event it can clear: any non-green
            // event for a global green, or a non-green event in its own sector for a sectored one.
            // Meeting a global green, a green for the same sector or the race start first drops
            // it, and running out of history keeps it. E.g. RaceStart, RedFlag keeps a global
            // green; RaceStart, YellowFlag S2 keeps green S2 but drops green S3, which reaches
            // RaceStart first.
            case ItemType.GreenFlag:
                var sectorId = ri.SectorId ?? string.Empty;

                for (int i = previousRaceItems.Count - 1; i >= 0; i--)
                {
                    var prevItem = previousRaceItems[i];
                    var secId = prevItem.SectorId ?? string.Empty;

                    if ((prevItem.ItemType == greenFlag && (string.IsNullOrEmpty(secId) || secId.Equals(sectorId, StringComparison.InvariantCultureIgnoreCase)))
                    || prevItem.ItemType == raceStart)
                        return null;

                    if (prevItem.ItemType != greenFlag && (string.IsNullOrEmpty(sectorId)
                    || secId.Equals(sectorId, StringComparison.InvariantCultureIgnoreCase)))
                        break;
                }

                break;
            // These types are checked by filterGlobalItem against earlier items of the same type.
            case ItemType.RedFlag:
            case ItemType.SafetyCar:
            case ItemType.YellowFlag:
            case ItemType.BlueFlag:
            case ItemType.SlowDown:
            case ItemType.Stop:
            case ItemType.SlowZone:
            case ItemType.RacePaused:
            case ItemType.VirtualSafetyCar:
            case ItemType.VirtualSafetyCarFinish:
                if (filterGlobalItem(previousRaceItems, ri, (int)ri.ItemType) == null)
                    return null;
                break;
        }

        return ri;
    }

    #endregion PRIVATE METHODS
}
