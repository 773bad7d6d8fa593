/*
 * Manages events and sessions and runs cascading deletes across the other repositories. Deleting
 * an event removes each of its sessions, then its cars, custom fields and classes, and finally the
 * event row. Deleting a session removes its timing, custom values, race messages and items, speed
 * data, media, text messages and stream configuration before the session row. Each cascade holds
 * the write lock and builds the child repositories on this same connection, so their SQL runs
 * inside the transaction opened here. Steps are chained through a boolean result that is committed
 * only if every step succeeded and rolled back otherwise.
 */
using Atom.Core;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using SessionDB = LorroRix.DatabaseSqlite.Model.SessionDB;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class EventSessionRepo : BaseRepoSqlite, IEventSessionRepo
{
    #region Constructors

    public EventSessionRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #endregion Constructors

    #region Methods

    public Event? GetEvent(long eventId)
    {
        return Db.Find<EventDB>(eventId);
    }

    public IEnumerable<Event>? GetAllEvents()
    {
        // Table returns a query: Count runs it once to size the array, and the foreach runs it
        // again to fill it.
        var result = Db.Table<EventDB>();
        if (result.IsNullOrEmpty())
        {
            // An empty array rather than null is returned when there are no events.
            return new Event[0];
        }

        var count = 0;
        var evs = new Event[result.Count()];
        foreach (var ev in result)
        {
            evs[count++] = ev;
        }

        return evs;
    }

    public Event? SetEvent(Event ev)
    {
        if (ev == null)
        {
            return null;
        }

        return SetEntity<Event, EventDB>(ev);
    }

    public bool DeleteEvent(long eventId)
    {
        if (eventId <= 0)
        {
            return false;
        }

        var result = true;

        try
        {
            SyncLock.EnterWriteLock();
            Db.BeginTransaction();

            // 删除sessions
            var sessions = GetAllSessionsByEvent(eventId);
            if (!sessions.IsNullOrEmpty())
            {
                foreach (var session in sessions)
                {
                    // Passing false makes the session delete join this transaction instead of
                    // opening its own, so a later failure rolls back the deleted sessions too.
                    result &= DeleteSession(session.Id, false);
                    if (result == false)
                    {
                        // The first failed session stops the loop; the car, field and class
                        // deletes still run, but the event row is kept and everything is rolled
                        // back.
                        break;
                    }
                }
            }

            // 删除有关的car
            var carDriverRepo = new CarDriverRepo(Db);
            var cars = carDriverRepo.GetAllCarByEvent(eventId);
            if (!cars.IsNullOrEmpty())
            {
                // The false argument likewise keeps the car deletes inside this transaction.
                result &= carDriverRepo.DeleteCars(cars.Select(x => x.Id), false);
            }

            var cfRepo = new CustomFieldValueRepo(Db);
            result &= cfRepo.DeleteAllCustomFieldByEvent(eventId);

            // delete class
            var clRepo = new ClassRepo(Db);
            result &= clRepo.DeleteAllClassByEvent(eventId);

            if (result)
            {
                // Delete reports the rows removed, so a missing event row still counts as success
                // once its children are gone.
                result &= Db.Delete<EventDB>(eventId) >= 0;
            }
        }
        catch (Exception)
        {
            // Clearing result makes the finally block roll back before the exception leaves the
            // method.
            result = false;
            throw;
        }
        finally
        {
            if (result == false)
            {
                Db.Rollback();
            }
            else
            {
                Db.Commit();
            }

            // The lock is released last, so the commit or rollback happens while it is still held.
            SyncLock.ExitWriteLock();
        }

        return result;
    }

    public Session? GetSession(long sessionId)
    {
        return Db.Find<SessionDB>(sessionId);
    }

    public IEnumerable<Session>? GetAllSessions()
    {
        var result = Db.Table<SessionDB>();
        if (result.IsNullOrEmpty())
        {
            return new Session[0];
        }

        var count = 0;
        var sessions = new Session[result.Count()];
        foreach (var s in result)
        {
            sessions[count++] = s;
        }

        return sessions;
    }

    public IEnumerable<Session>? GetAllSessionsByEvent(long eventId)
    {
        // There is no id check here: a non-positive id simply runs the query.
        return GetAllByQuery<Session, SessionDB>("Select * from Session where EventId = ?", eventId);
    }

    public Session? SetSession(Session? session)
    {
        if (session == null)
        {
            return null;
        }

        return SetEntity<Session, SessionDB>(session);
    }

    public IEnumerable<Session>? SetSessions(IEnumerable<Session>? sessions)
    {
        if (sessions.IsNullOrEmpty())
        {
            return null;
        }
        
        return SetEntities<Session, SessionDB>(sessions);
    }

    public bool DeleteSession(long sessionId, bool useNewTransaction = true)
    {
        if (sessionId <= 0)
        {
            return false;
        }

        var result = true;

        try
        {
            SyncLock.EnterWriteLock();
            // When this is false, the caller owns the transaction and this method neither commits
            // nor rolls back.
            if (useNewTransaction)
            {
                Db.BeginTransaction();
            }

            // 先判断是否存在
            var session = Db.Find<SessionDB>(sessionId);
            // A missing session sets result to false; the in/out delete below still runs because
            // &= evaluates its right side, and every later step is skipped by its if (result)
            // guard.
            if (session == null)
            {
                result = false;
            }

            // 删除相关的数据 - interTime/lapTime
            var timeRepo = new TimeRepo(Db);
            result &= timeRepo.DeleteInoutBySession(sessionId);
            if (result)
            {
                result &= timeRepo.DeleteInterTimeBySession(sessionId);
            }

            if (result)
            {
                result &= timeRepo.DeleteLapTimeBySession(sessionId);
            }

            // delte custom field
            var customFieldValueRepo = new CustomFieldValueRepo(Db);
            if (result)
            {
                result &= customFieldValueRepo.DeleteAllCustomValueBySession(sessionId);
            }

            // delete raceMessage
            var raceMessageRepo = new RaceMessageRepo(Db);
            if (result)
            {
                result &= raceMessageRepo.DeleteAllRaceMessageySession(sessionId);
            }

            var raceItemRepo = new RaceItemRepo(Db);
            if (result)
            {
                result &= raceItemRepo.DeleteAllRaceItemBySession(sessionId);
            }

            var speedAcRepo = new SpeedAcRepo(Db);
            if (result)
            {
                result &= speedAcRepo.DeleteSpeedAcBySession(sessionId);
            }

            // delete media
            var mediaRepo = new MediaRepo(Db);
            if (result)
            {
                // Each media record's files and logs are removed before the session's records
                // themselves.
                var mediaRecordInfos = mediaRepo.GetAllMediaRecordInfosBySession(sessionId);
                if (!mediaRecordInfos.IsNullOrEmpty())
                {
                    foreach (var info in mediaRecordInfos)
                    {
                        if (result)
                        {
                            result &= mediaRepo.DeleteAllMediaRecordFileByRecord(info.Id);
                        }

                        if (result)
                        {
                            result &= mediaRepo.DeleteAllMediaRecordLogByRecord(info.Id);
                        }
                    }
                }

                if (result)
                {
                    result &= mediaRepo.DeleteAllMediaRecordBySession(sessionId);
                }
            }

            // delete text message
            var textMessageRepo = new TextMessageRepo(Db);
            if (result)
            {
                result &= textMessageRepo.DeleteAllTextMessageBySession(sessionId);
            }

            if (result)
            {
                // The stream configuration is keyed by session id, so it is deleted with the same
                // id.
                result &= Db.Delete<DataStreamConfigDB>(sessionId) >= 0;
            }

            // 删除session
            if (result)
            {
                result &= Db.Delete<SessionDB>(sessionId) >= 0;
            }
        }
        catch (Exception)
        {
            result = false;
            throw;
        }
        finally
        {
            // When the caller owns the transaction, commit and rollback are skipped here; the
            // returned result tells the caller whether to roll back.
            if (useNewTransaction)
            {
                if (result == false)
                {
                    Db.Rollback();
                }
                else
                {
                    Db.Commit();
                }
            }

            SyncLock.ExitWriteLock();
        }

        return result;
    }

    public bool UpdateSessionCarList(Session? currentSession)
    {
        if (currentSession == null || currentSession.Id <= 0)
        {
            return false;
        }

        var result = true;

        try
        {
            SyncLock.EnterWriteLock();
            Db.BeginTransaction();

            var session = Db.Find<SessionDB>(currentSession.Id);
            if (session == null)
            {
                result = false;
                // Returning here still runs the finally block, which rolls back because result is
                // false.
                return result;
            }

            // Only the car list is copied onto the stored row, so any other session fields changed
            // by the caller are not saved.
            var curSessionDb = (SessionDB)currentSession;
            session.SessionCarList = curSessionDb.SessionCarList;

            // Update returns the number of rows changed; zero counts as failure and causes a
            // rollback.
            result = Db.Update(session) > 0;
        }
        catch (Exception)
        {
            result = false;
            throw;
        }
        finally
        {
            if (result == false)
            {
                Db.Rollback();
            }
            else
            {
                Db.Commit();
            }

            SyncLock.ExitWriteLock();
        }

        return result;
    }

    #endregion Methods
}
