/*
 * Reads, saves and deletes a session's race messages in SQLite through the base repository
 * helpers, with no filtering of what is saved.
 */
using Atom.Core;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class RaceMessageRepo(SQLiteConnection dbConnection) : BaseRepoSqlite(dbConnection), IRaceMessageRepo
{
    #region PUBLIC METHODS

    public IEnumerable<RaceMessage> GetAllRaceMessageBySession(long sessionId)
    {
        // Non-positive session ids return null without a query.
        return sessionId <= 0 ? null : GetAllByQuery<RaceMessage, RaceMessageDB>("Select * from RaceMessage where SessionId = ?", sessionId);
    }

    public RaceMessage SetRaceMessage(RaceMessage rm)
    {
        return rm == null ? null : SetEntity<RaceMessage, RaceMessageDB>(rm);
    }

    public IEnumerable<RaceMessage> SetRaceMessages(IEnumerable<RaceMessage> rms)
    {
        // Null or empty input returns null without a database call.
        return rms.IsNullOrEmpty() ? null : SetEntities<RaceMessage, RaceMessageDB>(rms);
    }

    public bool DeleteRaceMessage(long id)
    {
        if (id <= 0)
            return false;

        return DeleteEntity<RaceMessageDB>(id);
    }

    public bool DeleteAllRaceMessage(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
            return false;

        // All rows are deleted in one call after the empty check.
        return DeleteEntities<RaceMessageDB>(ids.Cast<object>());
    }

    public bool DeleteAllRaceMessageySession(long sessionId)
    {
        if (sessionId <= 0)
            return false;

        // Zero deleted rows still counts as success; only a negative count fails.
        return Db.Execute("Delete from RaceMessage where SessionId = ?", sessionId) >= 0;
    }

    #endregion PUBLIC METHODS
}
