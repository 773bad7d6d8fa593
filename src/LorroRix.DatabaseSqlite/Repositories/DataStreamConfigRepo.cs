/*
 * Keeps one data stream configuration per session, using the session id as the row key. Saving
 * first looks up that key to choose between insert and update. It then writes under the write lock
 * inside its own transaction, committing on success and rolling back on a zero row count or an
 * exception.
 */
using Atom.Core;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class DataStreamConfigRepo : BaseRepoSqlite, IDataStreamConfigRepo
{
    public DataStreamConfigRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    public DataStreamConfig? GetDataStreamConfig(long sessionId)
    {
        // The session id is the primary key, so this returns null when the session has no
        // configuration.
        return Db.Find<DataStreamConfigDB>(sessionId);
    }

    public DataStreamConfig? SetDataStreamConfig(DataStreamConfig conf)
    {
        if (conf == null)
        {
            return null;
        }

        var isNew = false;
        // The existing row only decides insert versus update; its stored values are not merged
        // into the one being saved.
        var confDb= Db.Find<DataStreamConfigDB>(conf.SessionId);
        if (confDb == null)
        {
            isNew = true;
        }

        confDb = conf;

        if (confDb != null)
        {
            try
            {
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();
                if (isNew)
                {
                    if (Db.Insert(confDb) <= 0)
                    {
                        // Setting conf to null is how failure reaches the finally block, which
                        // then rolls back, and the method returns null.
                        conf = null;
                    }
                }
                else
                {
                    if (Db.Update(confDb) <= 0)
                    {
                        conf = null;
                    }
                }
            }
            catch (Exception)
            {
                conf = null;
                // The exception is rethrown only after the finally block has rolled back and
                // released the lock.
                throw;
            }
            finally
            {
                if (conf == null)
                {
                    Db.Rollback();
                }
                else
                {
                    Db.Commit();
                }

                SyncLock.ExitWriteLock();
            }

            return conf;
        }

        return null;
    }

    public bool DeleteDataStreamConfig(long sessionId)
    {
        if (sessionId <= 0)
        {
            return false;
        }

        return DeleteEntity<DataStreamConfigDB>(sessionId);
    }

    public bool DeleteDataStreamConfigs(IEnumerable<long> sessionIds)
    {
        if (sessionIds.IsNullOrEmpty())
        {
            return false;
        }

        return DeleteEntities<DataStreamConfigDB>(sessionIds.Cast<object>());
    }
}
