/*
 * Declares the class service contract: Ask methods to delete or set classes, lookups by id, by
 * event and name, or the event's default, and the class manager.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceClass
{
    void AskDeleteclass(IEnumerable<long> ids);
    void AskSetclass(IEnumerable<Class> aClass, string[] localClassColorChanged);
    IClassManager ClassMng { get; }
    IEnumerable<Class> GetAllclass(long eventId);
    Class GetClass(long id);
    Class GetClassByEventAndName(long eventId, string className);
    string GetClassLocalColor(string className);
    Class GetDefaultClass(long eventId);
}
