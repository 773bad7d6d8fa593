using SQLite;

namespace LorroRix.DatabaseSqlite.Scripts;

internal static class MigrateToVersion6
{
    public static void MigrateDatabase(SQLiteConnection db, NLog.Logger logger)
    {
        // The version 6 step changes no data; running it only stamps the database as version 6.
        return;
    }
}
