/*
 * Stores GPS points per lap and loads or deletes them by lap id through the base repository
 * helpers.
 */
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.IDatabase.Repositories;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class GpsRepo : BaseRepoSqlite, IGpsRepo
{
    public GpsRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    public IEnumerable<GpsInfo>? GetAllGpsInfos(List<long> lapIds)
    {
        if (lapIds.IsNullOrEmpty())
        {
            return null;
        }
        
        // The ids are joined into the SQL text; for ids 3 and 7 the query ends in "LapId in
        // (3,7)". Because the ids are longs, the joined text holds only digits, minus signs and
        // commas.
        string idsStr = string.Join(",", lapIds);
        
        return GetAllByQuery<GpsInfo, GpsInfoDB>(
            "Select * from Gps where LapId in (" + idsStr + ")");
    }

    public GpsInfo? SetGpsInfo(GpsInfo gpsInfo)
    {
        if (gpsInfo == null)
        {
            return null;
        }

        return SetEntity<GpsInfo, GpsInfoDB>(gpsInfo);
    }

    public IEnumerable<GpsInfo>? SetGpsInfos(IEnumerable<GpsInfo>? gpsInfos)
    {
        if (gpsInfos.IsNullOrEmpty())
        {
            return null;
        }
        
        return SetEntities<GpsInfo, GpsInfoDB>(gpsInfos);
    }

    public bool DeleteAllGpsInfoByLap(long lapId)
    {
        if (lapId <= 0)
        {
            return false;
        }

        // Zero rows deleted still counts as success; only a negative count returns false.
        return this.Db.Execute("Delete from Gps where LapId = ?", lapId) >= 0;
    }
}
