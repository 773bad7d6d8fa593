/*
 * A SQLite repository base that turns model objects into database rows and writes them under one
 * process-wide write lock and a connection transaction. Each write method takes the lock, opens a
 * transaction, works out whether each row exists and so needs an insert or an update, then commits
 * or rolls back depending on whether a result survived. Afterwards it puts changed rows into an
 * optional cache or removes them from it. The lock is static, so every repository instance shares
 * it. Its recursion policy lets derived repositories call these methods while they already hold
 * the write lock.
 */
using Atom.Core;
using Atom.Mvp.Cache;
using NLog;
using LorroRix.IDatabase;
using LorroRix.IDatabase.Repositories;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LorroRix.DatabaseSqlite.Repositories
{
    public class BaseRepoSqlite
    {
        /// <summary>
        /// Static, so every repository in the process, whatever connection it holds, is held to one
        /// writer at a time. SupportsRecursion lets a thread that already holds the write lock
        /// enter it again, as SetCar does when it reaches SetEntities through SetDrivers.
        /// </summary>
        private static ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private SQLiteConnection _db;
        public BaseRepoSqlite(SQLiteConnection dbConnection) 
        {
            _db = dbConnection;
        }

        public static ReaderWriterLockSlim SyncLock { get { return _lock; } }

        public SQLiteConnection Db { get { return _db; } }

        /// <summary>
        /// Returns the largest primary key value in T's table, or 0 when the table has no rows
        /// because of ifnull.
        /// </summary>
        public long GetLastId<T>()
        {
            var table = _db.GetMapping<T>();
            return _db.ExecuteScalar<long>($"Select ifnull(Max({table.PK.Name}), 0) from {table.TableName};");
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the query text is empty or no rows match.
        /// Otherwise it returns an array with one model per row, in query order, each built by the
        /// row's ConvertToModel.
        /// </summary>
        public IEnumerable<T> GetAllByQuery<T, TDB>(string sql, params object[] sqlArgs)
            where T : class, IEntity, new()
            where TDB : class, IEntity, IEntityDbConvertible<T, TDB>, new() 
        {
            if (string.IsNullOrEmpty(sql))
                return null;

            var queryEntities = Db.Query<TDB>(sql, sqlArgs);
            if (queryEntities.IsNullOrEmpty())
                return null;

            int idx = 0;
            var entities = new T[queryEntities.Count];
            foreach (TDB entityDB in queryEntities)
                entities[idx++] = entityDB.ConvertToModel();

            return entities;
        }

        /// <summary>
        /// Returns the saved model with its Key set, or null when the entity is null, the stored
        /// row refuses the update, or the insert or update changes no row. An exception rolls back
        /// and is rethrown.
        /// </summary>
        public T SetEntity<T, TDB>(T entity, ICacheManager cacheManager = null, bool fromDataStream = false)
            where T : class, IEntity, new()
            where TDB : EntityDbBase<TDB>, IEntityDbExist, IEntityDbConvertible<T, TDB>, IEntity, new()
        {
            if (entity is null)
                return null;

            TDB converter = new TDB();
            TDB? dbEntity = null;
            bool isInsert = false;

            // The converted row supplies SqlExist, SqlExistParams and MemoryCacheKey. These find
            // any stored twin, either through the cache loader or directly.
            dbEntity = converter.ConvertToDb(entity);
            TDB? queryDb = null;

            if (cacheManager != null)
                queryDb = cacheManager.Get<TDB>(dbEntity.MemoryCacheKey, () =>
                {
                    return Db.FindWithQuery<TDB>(dbEntity.SqlExist, dbEntity.SqlExistParams);
                }, true);
            else
                queryDb = Db.FindWithQuery<TDB>(dbEntity.SqlExist, dbEntity.SqlExistParams);

            if (queryDb == null)
                isInsert = true;
            else
            {
                // An existing row's key is copied onto both the row and the model, so the update
                // targets that row and the caller sees its key.
                dbEntity.Key = queryDb.Key;
                entity.Key = queryDb.Key;

                if (fromDataStream)
                    dbEntity.PreserveUserUpdates(queryDb);

                // When CanUpdate rejects the change, dbEntity becomes null and the method returns
                // null without taking the lock or writing.
                if (!dbEntity.CanUpdate(queryDb))
                    dbEntity = null;
            }

            if (dbEntity != null)
            {
                try
                {
                    // ReaderWriterLockSlim throws when a thread that holds a read lock asks for
                    // the write lock, even with recursion allowed, so callers must not hold a read
                    // lock here.
                    System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                    SyncLock.EnterWriteLock();
                    Db.BeginTransaction();

                    if (isInsert)
                    {
                        if (Db.Insert(dbEntity) <= 0)
                        {
                            entity = null;
                            dbEntity = null;
                        }
                        else
                        {
                            // After an insert, the key now held by dbEntity is copied back to the
                            // model.
                            entity.Key = dbEntity.Key;
                        }
                    }
                    else
                    {
                        if (Db.Update(dbEntity) <= 0)
                        {
                            entity = null;
                            dbEntity = null;
                        }
                    }

                }
                catch (Exception)
                {
                    entity = null;

                    throw;
                }
                finally
                {
                    // Setting entity to null is the only failure signal, so the commit or rollback
                    // decision follows it. Rollback runs before ExitWriteLock, so no other writer
                    // starts while the transaction is open.
                    if (entity == null)
                        Db.Rollback();
                    else
                        Db.Commit();

                    SyncLock.ExitWriteLock();
                }

                // The cache is refreshed only after a commit, never after a failed write.
                if (dbEntity != null && cacheManager != null)
                    cacheManager.Set(dbEntity.MemoryCacheKey, dbEntity);
                return entity;
            }
            else
                return null;
        }

        /// <summary>
        /// Does what SetEntity does for a batch, but under one lock and one optional transaction.
        /// If any insert or update changes no row, or anything throws, it returns null and rolls
        /// back. Pass useTransaction false to work inside a caller's transaction, which then
        /// decides commit or rollback. Items that CanUpdate rejects are left out of the result.
        /// </summary>
        public IEnumerable<T> SetEntities<T, TDB>(IEnumerable<T> entities, bool useTransaction = true, ICacheManager cacheManager = null, bool fromDataStream = false)
            where T : class, IEntity, new()
            where TDB : EntityDbBase<TDB>, IEntity, IEntityDbExist, IEntityDbConvertible<T, TDB>, new()
        {
            if (entities.IsNullOrEmpty())
                return null;

            List<T> resultList = new List<T>() ;
            List<TDB?> dbEntityList = new List<TDB?>();
            TDB converter = new TDB();
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                if (useTransaction)
                    Db.BeginTransaction();

                foreach (T entity in entities)
                {
                    TDB? dbEntity = null;
                    bool isInsert = false;

                    dbEntity = converter.ConvertToDb(entity);
                    TDB? queryDb = null;

                    if (cacheManager != null)
                        queryDb = cacheManager.Get<TDB>(dbEntity.MemoryCacheKey, () =>
                        {
                            return Db.FindWithQuery<TDB>(dbEntity.SqlExist, dbEntity.SqlExistParams);
                        }, true);
                    else
                        queryDb = Db.FindWithQuery<TDB>(dbEntity.SqlExist, dbEntity.SqlExistParams);

                    if (queryDb == null)
                        isInsert = true;
                    else
                    {
                        dbEntity.Key = queryDb.Key;
                        entity.Key = dbEntity.Key;

                        if (fromDataStream)
                            dbEntity.PreserveUserUpdates(queryDb);

                        // A rejected item is skipped without making the batch fail, so the result
                        // can hold fewer items than the input.
                        if (!dbEntity.CanUpdate(queryDb))
                            continue;
                    }

                    if (isInsert)
                    {
                        if (Db.Insert(dbEntity) <= 0)
                        {
                            // Nulling both lists marks the batch as failed. The finally block
                            // reads that as rollback, and the cache loop below is skipped.
                            resultList = null;
                            dbEntityList = null;
                            break;
                        }

                        entity.Key = dbEntity.Key;
                        resultList.Add(entity);
                        dbEntityList.Add(dbEntity);
                    }
                    else
                    {
                        if (Db.Update(dbEntity) <= 0)
                        {
                            resultList = null;
                            dbEntityList = null;
                            break;
                        }

                        // An updated item comes back as a fresh model converted from the row that
                        // was written, not as the caller's object. An inserted item comes back as
                        // the caller's object with its new key.
                        resultList.Add(dbEntity.ConvertToModel());
                        dbEntityList.Add(dbEntity);
                    }
                }

            }
            catch (Exception)
            {
                resultList = null;
                dbEntityList = null;

                throw;
            }
            finally
            {
                // Without its own transaction, a failure still returns null, but the rows already
                // written stay in the caller's transaction.
                if (useTransaction)
                {
                    if (resultList == null)
                        Db.Rollback();
                    else
                        Db.Commit();
                }

                SyncLock.ExitWriteLock();
            }

            if (dbEntityList.IsNullOrEmpty() == false && cacheManager != null)
            {
                foreach(TDB? ed in dbEntityList)
                    cacheManager.Set(ed.MemoryCacheKey, ed);
            }

            return resultList;
        }

        /// <summary>
        /// With a cache manager, the row is read first to learn its cache key. If no row has that
        /// id, the method returns true straight away. Without a cache manager, it deletes by id
        /// with no lookup.
        /// </summary>
        public bool DeleteEntity<TDB>(object id, ICacheManager cacheManager = null) 
            where TDB : class, IEntity, IEntityDbExist, new()
        {
            bool result = false;
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();

                string? cacheKey = null;
                if (cacheManager != null)
                {
                    var entityDb = Db.Find<TDB>(id);
                    if (entityDb == null)
                        return true;
                    cacheKey = entityDb.MemoryCacheKey;
                }

                result = Db.Delete<TDB>(id) >= 0;

                if (result && !string.IsNullOrEmpty(cacheKey) && cacheManager != null)
                    cacheManager.Remove(cacheKey);
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                if (!result)
                    Db.Rollback();
                else
                    Db.Commit();

                SyncLock.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// Deletes the ids one by one in a single transaction and stops at the first failed delete.
        /// When a cache manager is given, ids with no stored row are skipped, and cache entries are
        /// removed only if every delete succeeded.
        /// </summary>
        public bool DeleteEntities<TDB>(IEnumerable<object> ids, ICacheManager cacheManager = null)
            where TDB : class, IEntity, IEntityDbExist, new()
        {
            if (ids.IsNullOrEmpty())
                return false;

            bool result = true;
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();

                List<string> cacheKeys = new List<string>();
                foreach (object id in ids)
                {
                    if (cacheManager != null)
                    {
                        var entityDb = Db.Find<TDB>(id);
                        if (entityDb == null)
                            continue;
                        cacheKeys.Add(entityDb.MemoryCacheKey);
                    }

                    result &= Db.Delete<TDB>(id) >= 0;

                    if (!result)
                        break;
                }

                if (result && cacheManager != null && cacheKeys.Count > 0)
                {
                    foreach (var key in cacheKeys)
                    {
                        if (!string.IsNullOrEmpty(key))
                            cacheManager.Remove(key);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                if (!result)
                    Db.Rollback();
                else
                    Db.Commit();

                SyncLock.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// Runs the action under the write lock in a transaction. A true result commits, and a
        /// false result or an exception rolls back, with the exception rethrown. A null action
        /// returns false and opens nothing.
        /// </summary>
        public bool ExecuteSqlInTransaction(Func<bool> action)
        {
            if (action == null)
                return false;

            bool result = false;
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();
                result = action.Invoke();
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                if (!result)
                    Db.Rollback();
                else
                    Db.Commit();

                SyncLock.ExitWriteLock();
            }

            return result;
        }
    }
}
