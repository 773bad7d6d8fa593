/*
 * Declares the custom field and custom value service contract. Ask methods read, set or delete
 * fields and values, each with a sendSynchrone flag. Lookups filter by event, session, car or lap,
 * and two managers are exposed.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCustomFieldValue
{
    void AskAllCustomFields(long eventId, bool sendSynchrone);
    void AskAllCustomValuesByEvent(long eventId, bool sendSynchrone);
    void AskAllCustomValuesBySession(long eventId, long sessionId, bool sendSynchrone);
    void AskDeleteAllCustomValues(IEnumerable<long> ids, bool sendSynchrone);
    void AskDeleteCustomFields(IEnumerable<long> ids, bool sendSynchrone);
    /// <summary>
    /// The two set methods return a string, while every other Ask method here returns nothing.
    /// </summary>
    string AskSetCustomFields(IEnumerable<CustomField> cfs, bool sendSynchrone);
    string AskSetCustomValues(IEnumerable<CustomValue> cfs, bool sendSynchrone);
    void ClearAlreadyAskCustomValuesList();
    ICustomFieldManager FieldMng { get; }
    IList<CustomField> GetAllCustomFields(long eventId);
    SortedList<long, ICustomColumn> GetCustomColumns(long eventId);
    IList<CustomValue> GetCustomValuesByCar(long carId, IList<CustomField> fields);
    IList<CustomValue> GetCustomValuesByCarSession(long sessionId, long carId, IList<CustomField> fields);
    IList<CustomValue> GetCustomValuesByEvent(long eventId, IList<CustomField> fields);
    /// <summary>
    /// Returns the values grouped in a dictionary keyed by int, with one list per key, for the
    /// given lap numbers.
    /// </summary>
    Dictionary<int, List<CustomValue>> GetCustomValuesByLap(long sessionId, long carId, IList<int> lapNumbers, IList<CustomField> fields);
    IList<CustomValue> GetCustomValuesBySession(long sessionId, IList<CustomField> fields);
    ICustomValueManager ValueMng { get; }
}
