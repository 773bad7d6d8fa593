/*
 * Reads, saves and deletes race classes per event, with an error message out on save and delete.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceClass : Atom.Mvp.IService
    {
        IEnumerable<Class> GetAllClass(long eventId);
        IEnumerable<Class> SetClass(IEnumerable<Class> classList, out string errMsg);
        bool DeleteClass(long[] classIds, out string errMsg);
    }
}
