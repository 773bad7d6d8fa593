/*
 * Reads, saves and deletes class rows for an event through the base repository helpers on the
 * given SQLite connection. Each method rejects a non-positive id or a null or empty input before
 * touching the database, returning null for reads and saves and false for deletes.
 */
using Atom.Core;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class ClassRepo : BaseRepoSqlite, IClassRepo
{
    public ClassRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    public Class? GetClass(long id)
    {
        if (id <= 0)
        {
            return null;
        }

        // Find returns null when no row has this primary key.
        return Db.Find<ClassDB>(id);
    }

    public IEnumerable<Class>? GetAllClassByEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return null;
        }

        return GetAllByQuery<Class, ClassDB>("Select * from Class where EventId = ?", eventId);
    }

    public Class? SetClass(Class aClass)
    {
        if (aClass == null)
        {
            return null;
        }

        return SetEntity<Class, ClassDB>(aClass);
    }

    public IEnumerable<Class>? SetClass(IEnumerable<Class>? classList, bool fromDataStream = false)
    {
        if (classList.IsNullOrEmpty())
        {
            return null;
        }
        
        return SetEntities<Class, ClassDB>(classList);
    }

    public bool DeleteClass(long classId)
    {
        if (classId <= 0)
        {
            return false;
        }

        return DeleteEntity<ClassDB>(classId);
    }

    public bool DeleteClass(IEnumerable<long> classIds, bool useNewTransaction = true)
    {
        if (classIds.IsNullOrEmpty())
        {
            return false;
        }

        // Ids are boxed to object because the base delete helper takes its keys as objects.
        return DeleteEntities<ClassDB>(classIds.Cast<object>());
    }

    public bool DeleteAllClassByEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return false;
        }

        // Execute returns the number of rows removed, so an event with no classes still counts as
        // success; only a negative count reports false.
        return Db.Execute("Delete from Class where EventId = ?", eventId) >= 0;
    }
}
