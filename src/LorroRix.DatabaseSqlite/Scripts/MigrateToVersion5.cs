/*
 * Upgrade step to schema version 5 that overwrites the driving-time limits of the class table
 * inside one transaction.
 */
using SQLite;
using System;

namespace LorroRix.DatabaseSqlite.Scripts;

internal static class MigrateToVersion5
{
    public static void MigrateDatabase(SQLiteConnection db)
    {
        if (db == null)
            return;

        try
        {
            // The UPDATE has no WHERE clause, so every class row gets the same four values: 6 ×
            // 3600 = 21600, 4 × 3600 = 14400, 12 × 3600 = 43200, and 0. With no rows it affects
            // nothing and still commits.
            db.BeginTransaction();

            // classes updates
            if (db.Execute("update class set DrivingTimeWindowSize = ?, DrivingTimeMaxTimeInWindow = ?, DrivingTimeMaxTimeInRace = ?, DrivingTimeMinTimeInRace = ?", 6d * 3600, 4d * 3600, 12d * 3600, 0d) < 0)
                throw new Exception("Error while updating Class table.");

            db.Commit();
        }
        catch (Exception)
        {
            // Rolls back before rethrowing so the caller's backup restore starts from an unchanged
            // table.
            db.Rollback();
            throw;
        }
    }
}
