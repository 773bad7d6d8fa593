/*
 * Declares an Event store keyed by long with list, set and delete.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IEventManager : IReadOnlyDataManager<long, Event>
{
    void DeleteEvent(long id);
    IEnumerable<Event> GetAllEvents();
    void SetEvent(Event item);
}
