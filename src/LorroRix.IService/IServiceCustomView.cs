/*
 * Reads custom views per event, saves them in bulk returning the stored views, and deletes them by
 * id.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceCustomView : Atom.Mvp.IService
    {
        IEnumerable<CustomView> GetAllCustomViews(long eventId);
        IEnumerable<CustomView> SetCustomViews(IEnumerable<CustomView> views, out string errMsg);
        bool DeleteCustomViews(IEnumerable<long> ids, out string errMsg);
    }
}
