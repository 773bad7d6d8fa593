/*
 * Declares CustomValue storage with deletion and listing by car, custom field, lap, session or
 * event, plus a bulk Clear and an AreMissing check over a set of ids. It does not extend
 * IReadOnlyDataManager.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICustomValueManager
{
    bool AreMissing(IEnumerable<long> ids);
    void Clear();
    void DeleteAllCustomValueByCar(long carId);
    void DeleteAllCustomValueByCustomField(long fieldId);
    void DeleteAllCustomValueByLap(long carId, long sessionId, int lapNumber);
    void DeleteAllCustomValueBySession(long sessionId);
    void DeleteCustomValue(long id);
    IList<CustomValue> GetAllCustomValuesByCar(long carId);
    IList<CustomValue> GetAllCustomValuesByCarSession(long sessionId, long carId, bool insertCustomFieldName = false);
    IList<CustomValue> GetAllCustomValuesByCustomField(long fieldId);
    IList<CustomValue> GetAllCustomValuesByEvent(long eventId);
    /// <summary>
    /// Takes sessionId before carId, the reverse of DeleteAllCustomValueByLap; both are long, so a
    /// swapped call still compiles.
    /// </summary>
    IList<CustomValue> GetAllCustomValuesByLap(long sessionId, long carId, int lapNumber);
    /// <summary>
    /// Drops lapNumber from the other overload and returns lists of values grouped in a dictionary
    /// with int keys.
    /// </summary>
    Dictionary<int, List<CustomValue>> GetAllCustomValuesByLap(long sessionId, long carId);
    IList<CustomValue> GetAllCustomValuesBySession(long sessionId, bool insertCustomFieldName = false);
    /// <summary>
    /// Nullable return, so a caller has to handle an id without a value.
    /// </summary>
    CustomValue? GetCustomValue(long id);
    void SetCustomValue(CustomValue value);
}
