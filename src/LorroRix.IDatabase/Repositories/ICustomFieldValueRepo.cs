/*
 * Custom fields are read per event, and their values per event or per session. Both kinds are
 * written in batches and deleted by lists of ids.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ICustomFieldValueRepo
{
    IEnumerable<CustomField> GetAllCustomFields(long eventId);
    IEnumerable<CustomField> SetCustomFields(IEnumerable<CustomField> cfs);
    bool DeleteAllCustomFields(IEnumerable<long> ids);
    IEnumerable<CustomValue> GetAllCustomValuesByEvent(long eventId);
    IEnumerable<CustomValue> GetAllCustomValuesBySession(long sessionId);
    IEnumerable<CustomValue> SetCustomValues(IEnumerable<CustomValue> cvs);
    bool DeleteAllCustomValues(IEnumerable<long> ids);
}
