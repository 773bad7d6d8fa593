using SQLite;

namespace LorroRix.DatabaseSqlite.Scripts;

internal static class MigrateToVersion6
{
    public static void MigrateDatabase(SQLiteConnection db, NLog.Logger logger)
    {
        // Not registered in the migration table; the version 6 step changes no data.
        return;
    }
}
