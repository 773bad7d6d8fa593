namespace LorroRix.IDatabase.Repositories;

/// <summary>
/// The DatabaseVersion table; versions are written by the database manager's migration.
/// </summary>
public interface IDatabaseVersionRepo
{
}
