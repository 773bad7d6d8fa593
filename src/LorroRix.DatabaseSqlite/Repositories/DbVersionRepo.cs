/*
 * Repository on the shared SQLite connection with no members beyond those of BaseRepoSqlite.
 */
using LorroRix.IDatabase.Repositories;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class DbVersionRepo : BaseRepoSqlite, IDatabaseVersionRepo
{
    #region Constructors

    public DbVersionRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #endregion Constructors
}
