/*
 * Declares the event and session service the client calls: Ask-prefixed requests for import and
 * updates, readers that return events and sessions, and the two managers exposed as properties.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceEventSession
{
    void AskImportEvent(long eventId, string dbFilePath);
    Result<IEnumerable<Event>> AskLoadEventsFromDbFile(string dbFilePath);
    void AskSetEvent(Event ev, long trackId, bool adjustSessionsDates, bool sendSynchrone = false);
    void AskSetSession(Session session, bool sendSynchrone = false);
    IEventManager EventMng { get; }
    IEnumerable<Event> GetAllEvents();
    IEnumerable<Session> GetAllSessions();
    IEnumerable<Session> GetAllSessionsByEvent(long eventId);
    ISessionManager SessionMng { get; }
}
