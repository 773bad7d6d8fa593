/*
 * Reads, saves and deletes pit board presets in SQLite through the base repository helpers,
 * returning PitBoardPreset objects built from PitBoardPresetDB rows.
 */
using Atom.Core;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class PitBoardRepo(SQLiteConnection dbConnection) : BaseRepoSqlite(dbConnection), IPitBoardRepo
{
    #region PUBLIC METHODS

    public PitBoardPreset GetPreset(long id)
    {
        // Ids of zero or less return null without a lookup.
        return id <= 0 ? null : Db.Find<PitBoardPresetDB>(id);
    }


    public IEnumerable<PitBoardPreset> GetAllPresets()
    {
        return GetAllByQuery<PitBoardPreset, PitBoardPresetDB>("Select * from PitBoardPreset");
    }
    
    public IEnumerable<PitBoardPreset> SetPresets(IEnumerable<PitBoardPreset> presets)
    {
        // A null or empty list returns null instead of calling SetEntities.
        return presets.IsNullOrEmpty() ? null : SetEntities<PitBoardPreset, PitBoardPresetDB>(presets);
    }

    public bool DeletePresets(IEnumerable<long> presetIds)
    {
        // Short-circuits to false for a null or empty id list, so DeleteEntities is never called
        // with nothing.
        return !presetIds.IsNullOrEmpty() && DeleteEntities<PitBoardPresetDB>(presetIds.Cast<object>());
    }

    #endregion PUBLIC METHODS
}
