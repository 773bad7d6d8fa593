/*
 * Stores the custom fields defined for each event and the custom values attached to them, and
 * keeps a cache of custom values in step with the table. Values saved or deleted one at a time or
 * by id list pass the cache manager to the base helpers, while bulk deletes by event, car or
 * session clear the whole cache after the SQL succeeds. Deleting a field always removes its values
 * first, so no value is left pointing at a missing field. The car, session and lap delete reads
 * the matching rows beforehand to learn which cache keys to drop.
 */
using Atom.Core;
using Atom.Mvp.Cache;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class CustomFieldValueRepo : BaseRepoSqlite, ICustomFieldValueRepo
{
    #region Fields

    /// <summary>
    /// Each repository instance creates its own cache, so clearing it here affects only this
    /// instance; it is never reassigned in this class, though the null checks below allow for a
    /// missing cache.
    /// </summary>
    private ICacheManager? _customValueCacheManager = new AtomCacheManager(60 * 4);

    #endregion

    #region Constructors

    public CustomFieldValueRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Exposed so callers can read or invalidate the same cache that this repository updates.
    /// </summary>
    public ICacheManager? CustomValueCacheManager => _customValueCacheManager;

    #endregion

    #region Methods

    public IEnumerable<CustomField>? GetAllCustomFields(long eventId)
    {
        if (eventId <= 0)
        {
            return null;
        }
      
        return GetAllByQuery<CustomField, CustomFieldDB>("Select * from CustomField where EventId = ?", eventId);
    }

    public CustomField? SetCustomField(CustomField cf)
    {
        if (cf == null)
        {
            return null;
        }

        return SetEntity<CustomField, CustomFieldDB>(cf);
    }

    public IEnumerable<CustomField>? SetCustomFields(IEnumerable<CustomField>? cfs)
    {
        if (cfs.IsNullOrEmpty())
        {
            return null;
        }

        return SetEntities<CustomField, CustomFieldDB>(cfs);
    }

    public bool DeleteCustomField(long id)
    {
        if (id <= 0)
        {
            return false;
        }

        return ExecuteSqlInTransaction(() =>
        {
            // Values go first inside the same transaction; a negative result returns false before
            // the field row is touched.
            if (Db.Execute("Delete from CustomValue where CustomFieldId = ?", id) < 0)
            {
                return false;
            }

            // Zero deleted rows still counts as success, so deleting an absent field returns true.
            return Db.Delete<CustomFieldDB>(id) >= 0;
        });
    }

    public bool DeleteAllCustomFields(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
        {
            return false;
        }

        return ExecuteSqlInTransaction(() =>
        {
            // Each id has its values deleted and then its field; the first negative result stops
            // the loop and returns false, so later ids in the list are not processed.
            foreach (var id in ids)
            {
                if (Db.Execute("Delete from CustomValue where CustomFieldId = ?", id) < 0)
                {
                    return false;
                }

                if (Db.Delete<CustomFieldDB>(id) < 0)
                {
                    return false;
                }
            }

            return true;
        });
    }

    public bool DeleteAllCustomFieldByEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return false;
        }

        // Values are matched through a subquery on CustomField, so they must be deleted while the
        // event's field rows still exist.
        if (Db.Execute("Delete from CustomValue where CustomFieldId in (select Id from CustomField where EventId = ?)", eventId) < 0)
        {
            return false;
        }

        if (_customValueCacheManager != null)
        {
            // The whole cache is cleared because the ids of the deleted values are not known here.
            _customValueCacheManager.Clear();
        }

        return Db.Execute("Delete from CustomField where EventId = ?", eventId) >= 0;
    }

    public IEnumerable<CustomValue>? GetAllCustomValuesByEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return null;
        }

        // The join keeps only values whose field has ParentType 0 or 1; values of the event under
        // other parent types are left out.
        return GetAllByQuery<CustomValue, CustomValueDB>(
            "Select c.* from CustomValue c, CustomField f where c.EventId = ? and c.CustomFieldId = f.Id and (f.ParentType = 0 or f.ParentType = 1)", eventId);
    }
    
    public IEnumerable<CustomValue>? GetAllCustomValuesBySession(long sessionId)
    {
        if (sessionId <= 0)
        {
            return null;
        }

        return GetAllByQuery<CustomValue, CustomValueDB>(
            "Select c.* from CustomValue c where c.SessionId = ?", sessionId);
    }

    public CustomValue? SetCustomValue(CustomValue? cv)
    {
        if (cv == null)
        {
            return null;
        }

        // The timestamp is written onto the caller's object before saving, so the caller sees the
        // new time even if the save returns null.
        cv.LastUpdateDateUtc = DateTime.UtcNow;
        return SetEntity<CustomValue, CustomValueDB>(cv, _customValueCacheManager);
    }

    public IEnumerable<CustomValue>? SetCustomValues(IEnumerable<CustomValue>? cvs)
    {
        if (cvs.IsNullOrEmpty())
        {
            return null;
        }

        // Each item reads UtcNow separately, so the times within one batch can differ slightly.
        foreach (var cv in cvs)
        {
            cv.LastUpdateDateUtc = DateTime.UtcNow;
        }

        return SetEntities<CustomValue, CustomValueDB>(cvs, cacheManager: _customValueCacheManager);
    }

    public bool DeleteCustomValue(long id)
    {
        if (id <= 0)
        {
            return false;
        }

        return DeleteEntity<CustomValueDB>(id, _customValueCacheManager);
    }

    public bool DeleteAllCustomValues(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
        {
            return false;
        }

        return DeleteEntities<CustomValueDB>(ids.Cast<object>(), _customValueCacheManager);
    }

    public bool DeleteAllCustomValueByEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return false;
        }

        var result = this.Db.Execute("Delete from CustomValue where EventId = ?", eventId) >= 0;
        // The cache is cleared only after a non-negative result, so a failed delete leaves cached
        // values as they were.
        if (result && _customValueCacheManager != null)
        {
            _customValueCacheManager.Clear();
        }

        return result;
    }

    public bool DeleteAllCustomValueByCar(long carId)
    {
        if (carId <= 0)
        {
            return false;
        }

        var result = this.Db.Execute("Delete from CustomValue where CarId = ?", carId) >= 0;
        if (result && _customValueCacheManager != null)
        {
            _customValueCacheManager.Clear();
        }

        return result;
    }

    public bool DeleteAllCustomValueBySession(long sessionId)
    {
        if (sessionId <= 0)
        {
            return false;
        }


        var result = this.Db.Execute("Delete from CustomValue where SessionId = ?", sessionId) >= 0;
        if (result && _customValueCacheManager != null)
        {
            _customValueCacheManager.Clear();
        }

        return result;
    }

    public bool DeleteAllCustomValueByCarSessionLapNumber(long carId, long sessionId, int lapNumber)
    {
        if (sessionId <= 0)
        {
            return false;
        }

        if (carId <= 0)
        {
            return false;
        }

        if (lapNumber <= 0)
        {
            return false;
        }

        // Keys are gathered before the delete because the rows, and so their keys, cannot be read
        // afterwards.
        var keys = new List<string>();
        if (_customValueCacheManager != null)
        {
            var oldCvs = GetAllByQuery<CustomValue, CustomValueDB>(
                "Select c.* from CustomValue c where c.CarId = ? and c.SessionId = ? and c.LapNumber = ?", carId, sessionId, lapNumber);

            // With a cache present and no matching rows, this returns false without running the
            // delete; with no cache, the delete runs and zero rows counts as success.
            if (oldCvs.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var cv in oldCvs)
            {
                keys.Add(cv.GenerateKey().ToString());
            }
        }

        var result = this.Db.Execute("Delete from CustomValue where CarId = ? and SessionId = ? and LapNumber = ?", carId, sessionId, lapNumber) >= 0;

        // Only the entries of the removed values are dropped, so the rest of the cache stays
        // filled.
        if (result && _customValueCacheManager != null && keys.Count > 0)
        {
            foreach (var key in keys)
            {
                _customValueCacheManager.Remove(key);
            }
        }

        return result;
    }

    #endregion
}
