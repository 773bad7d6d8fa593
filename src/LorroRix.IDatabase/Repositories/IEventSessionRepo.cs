/*
 * Events and sessions are read singly by id or as lists, and sessions can also be listed by event.
 * UpdateSessionCarList takes the whole session.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IEventSessionRepo
{
    Event GetEvent(long eventId);
    IEnumerable<Event> GetAllEvents();
    Event SetEvent(Event ev);
    bool DeleteEvent(long eventId);
    Session GetSession(long sessionId);
    IEnumerable<Session> GetAllSessions();
    IEnumerable<Session> GetAllSessionsByEvent(long eventId);
    Session SetSession(Session session);
    IEnumerable<Session> SetSessions(IEnumerable<Session> sessions);
    bool DeleteSession(long sessionId, bool useNewTransaction = true);
    bool UpdateSessionCarList(Session currentSession);
}
