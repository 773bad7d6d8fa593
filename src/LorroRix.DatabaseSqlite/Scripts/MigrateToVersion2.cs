/*
 * Upgrade step to schema version 2: inside one transaction it drops six single-column indexes. It
 * commits only if every drop succeeds; otherwise it rolls back and rethrows so the caller can
 * restore its backup.
 */
using SQLite;
using System;

namespace LorroRix.DatabaseSqlite.Scripts;

internal static class MigrateToVersion2
{
    public static void MigrateDatabase(SQLiteConnection db)
    {
        // A null connection returns without doing anything.
        if (db == null)
            return;

        try
        {
            // By the time this runs, CreateIndexes has already built the composite indexes. IF
            // EXISTS lets each drop succeed on a database that never had that index.
            db.BeginTransaction();

            // Delete old indexes
            if (db.Execute("DROP INDEX IF EXISTS CustomValue_EventId") < 0)
                throw new Exception("Error while deleting index CustomValue_EventId.");
            if (db.Execute("DROP INDEX IF EXISTS CustomValue_CustomFieldId") < 0)
                throw new Exception("Error while deleting index CustomValue_CustomFieldId.");
            if (db.Execute("DROP INDEX IF EXISTS InOutTime_SessionId") < 0)
                throw new Exception("Error while deleting index InOutTime_SessionId.");
            if (db.Execute("DROP INDEX IF EXISTS InterTime_SessionId") < 0)
                throw new Exception("Error while deleting index InterTime_SessionId.");
            if (db.Execute("DROP INDEX IF EXISTS LapTime_SessionId") < 0)
                throw new Exception("Error while deleting index LapTime_SessionId.");
            if (db.Execute("DROP INDEX IF EXISTS SpeedAc_SessionId") < 0)
                throw new Exception("Error while deleting index SpeedAc_SessionId.");

            db.Commit();
        }
        catch (Exception)
        {
            // Undoes any drops already made in this step before the error propagates to the
            // migration loop.
            db.Rollback();
            throw;
        }
    }
}
