/*
 * Upgrade step to schema version 3 that rebuilds the LapTime table from the current LapTimeDB
 * model. It renames the old table, creates the new one, copies the rows across and drops the old
 * copy. All of this runs in one transaction, which is rolled back and rethrown on any error.
 */
using LorroRix.DatabaseSqlite.Model;
using SQLite;
using System;

namespace LorroRix.DatabaseSqlite.Scripts;

internal static class MigrateToVersion3
{
    public static void MigrateDatabase(SQLiteConnection db)
    {
        if (db == null)
            return;

        try
        {
            // Keeps the rename, copy and drop together, so a failure leaves the original LapTime
            // table in place.
            db.BeginTransaction();

            // Rename old table
            if (db.Execute("ALTER TABLE LapTime RENAME TO temp_LapTime;") < 0)
                throw new Exception("Error while renaming LapTime table.");

            // recreate table
            db.CreateTable<LapTimeDB>();
            // The INSERT has no target column list, so the new table must have exactly these
            // eleven columns in this order; otherwise values land in the wrong columns or the
            // statement fails.
            if (db.Execute("INSERT INTO LapTime SELECT Id, SessionId, CarId, DriverId, LapNumber, Laptime, PassingTime, LapType, TimeType, IsUsed, RaceTime FROM temp_LapTime;") < 0)
                throw new Exception("Error while inserting data in LapTime table.");
            // Dropping temp_LapTime also drops the indexes that moved with it on rename, which is
            // why the indexes are created again on the new table below.
            if (db.Execute("DROP TABLE temp_LapTime;") < 0)
                throw new Exception("Error while deleting table temp_LapTime.");

            // recreate indexes
            if (db.CreateIndex("LapTimeSearchFullIndex", "LapTime", ["SessionId", "CarId", "LapNumber"]) < 0)
                throw new Exception("Error while creating LapTimeSearchFullIndex index.");
            if (db.CreateIndex("LapTime_CarId", "LapTime", ["CarId"]) < 0)
                throw new Exception("Error while creating LapTime_CarId index.");
            if (db.CreateIndex("LapTime_SessionId", "LapTime", ["SessionId"]) < 0)
                throw new Exception("Error while creating LapTime_SessionId index.");

            db.Commit();
        }
        catch (Exception)
        {
            // Restores the original LapTime table and its indexes before rethrowing.
            db.Rollback();
            throw;
        }
    }
}
