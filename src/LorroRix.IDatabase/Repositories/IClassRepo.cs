/*
 * Car classes are read one by id or all for an event, written singly or in a batch, and deleted by
 * one id or by many.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IClassRepo
{
    Class GetClass(long id);
    IEnumerable<Class> GetAllClassByEvent(long eventId);
    Class SetClass(Class aClass);
    IEnumerable<Class> SetClass(IEnumerable<Class> classList, bool fromDataStream = false);
    bool DeleteClass(long classId);
    bool DeleteClass(IEnumerable<long> classIds, bool useNewTransaction = true);
}
