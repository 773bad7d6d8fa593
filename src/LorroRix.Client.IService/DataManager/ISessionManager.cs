/*
 * Declares a Session store keyed by long with listing, per-event listing, set and delete.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ISessionManager : IReadOnlyDataManager<long, Session>
{
    void DeleteSession(long id);
    IEnumerable<Session> GetAllSessions();
    IEnumerable<Session> GetAllSessionsByEvent(long eventId);
    void SetSession(Session item);
}
