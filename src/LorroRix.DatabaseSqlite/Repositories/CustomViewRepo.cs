/*
 * Reads, saves and deletes custom views, keyed by id and grouped by event, through the base
 * repository helpers.
 */
using Atom.Core;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class CustomViewRepo : BaseRepoSqlite, ICustomViewRepo
{
    #region Constructors

    public CustomViewRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #endregion Constructors

    #region Methods

    public IEnumerable<CustomView>? GetViews(long eventId)
    {
        // There is no id check here: a non-positive event id simply runs the query and matches
        // whatever rows carry that value.
        return GetAllByQuery<CustomView, CustomViewDB>("Select * from CustomView where EventId = ?", eventId);
    }

    public CustomView? GetView(long id)
    {
        if (id <= 0)
        {
            return null;
        }

        return Db.Find<CustomViewDB>(id);
    }

    public CustomView? SetView(CustomView? view)
    {
        if (view == null)
        {
            return null;
        }

        return SetEntity<CustomView, CustomViewDB>(view);
    }

    public IEnumerable<CustomView>? SetCustomViews(IEnumerable<CustomView>? views)
    {
        // Only null is rejected, so an empty sequence is passed on to SetEntities rather than
        // returning null.
        if (views == null)
        {
            return null;
        }

        return SetEntities<CustomView, CustomViewDB>(views);
    }

    public bool DeleteView(long id)
    {
        if (id <= 0)
        {
            return false;
        }

        return DeleteEntity<CustomViewDB>(id);
    }

    public bool DeleteAllViews(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
        {
            return false;
        }

        // Ids are boxed to object for the base delete helper; a null or empty list returns false
        // before any SQL runs.
        return DeleteEntities<CustomViewDB>(ids.Cast<object>());
    }

    #endregion Methods
}
