/*
 * Declares a Class store keyed by long, with lookups and deletion by event id. It also offers an
 * existence check and a short-name lookup by class name and event.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IClassManager : IReadOnlyDataManager<long, Class>
{
    void DeleteClass(long id);
    void DeleteClassByEvent(long eventId);
    bool Exists(string className, long eventId);
    IEnumerable<Class> GetAllClassByEvent(long eventId);
    Class GetClass(long id);
    Class GetClassByEventAndName(long eventId, string className);
    string GetClassShortName(string className, long eventId);
    void SetClass(Class item);
}
