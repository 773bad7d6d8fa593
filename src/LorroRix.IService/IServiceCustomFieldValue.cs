/*
 * Manages custom fields for each event, and custom values that can be read by event or by session.
 * Fields and values follow the same pattern: a bulk save returns the stored items, and a delete by
 * ids returns a success flag, both with an error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceCustomFieldValue : Atom.Mvp.IService
    {
        IEnumerable<CustomField> GetAllCustomFields(long eventId);
        IEnumerable<CustomField> SetCustomFields(IEnumerable<CustomField> cfs, out string errMsg);
        bool DeleteAllCustomFields(IEnumerable<long> ids, out string errMsg);

        IEnumerable<CustomValue> GetAllCustomValuesByEvent(long eventId);
        IEnumerable<CustomValue> GetAllCustomValuesBySession(long sessionId);
        IEnumerable<CustomValue> SetCustomValues(IEnumerable<CustomValue> cvs, out string errMsg);
        bool DeleteAllCustomValues(IEnumerable<long> ids, out string errMsg);
    }
}
