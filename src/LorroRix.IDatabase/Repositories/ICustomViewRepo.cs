/*
 * Custom views are read per event, written in a batch and deleted by ids.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ICustomViewRepo
{
    IEnumerable<CustomView> GetViews(long eventId);
    IEnumerable<CustomView> SetCustomViews(IEnumerable<CustomView> views);
    bool DeleteAllViews(IEnumerable<long> ids);
}
