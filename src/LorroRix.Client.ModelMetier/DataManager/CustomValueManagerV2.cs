using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <summary>
/// Custom values stored by id under their car id (0 for the values of an event or a session).
/// </summary>
public sealed class CustomValueManagerV2 : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, CustomValue>, ICustomValueManager
{
    /// <summary>
    /// True when none of the ids is held any more.
    /// </summary>
    public bool AreMissing(IEnumerable<long> ids) => ids == null || ids.All(id => GetValue(id) == null);

    public CustomValue GetCustomValue(long id) => GetValue(id);

    public IList<CustomValue> GetAllCustomValuesByCar(long carId) => GetValueByParent(carId, v => v.SessionId == 0 && v.LapNumber == 0) ?? [];

    /// <summary>
    /// CustomValue holds no field name, so insertCustomFieldName changes nothing here.
    /// </summary>
    public IList<CustomValue> GetAllCustomValuesByCarSession(long sessionId, long carId, bool insertCustomFieldName = false)
        => GetValueByParent(carId, v => v.SessionId == sessionId && v.LapNumber == 0) ?? [];

    public IList<CustomValue> GetAllCustomValuesByCustomField(long fieldId) => Values.Where(v => v.CustomFieldId == fieldId).ToList();

    public IList<CustomValue> GetAllCustomValuesByEvent(long eventId) => Values.Where(v => v.EventId == eventId && v.SessionId == 0 && v.CarId == 0).ToList();

    public IList<CustomValue> GetAllCustomValuesBySession(long sessionId, bool insertCustomFieldName = false)
        => Values.Where(v => v.SessionId == sessionId && v.CarId == 0).ToList();

    public IList<CustomValue> GetAllCustomValuesByLap(long sessionId, long carId, int lapNumber)
        => GetValueByParent(carId, v => v.SessionId == sessionId && v.LapNumber == lapNumber) ?? [];

    /// <summary>
    /// The lap values of the car in the session, by lap number (values not tied to a lap left out).
    /// </summary>
    public Dictionary<int, List<CustomValue>> GetAllCustomValuesByLap(long sessionId, long carId)
        => (GetValueByParent(carId, v => v.SessionId == sessionId && v.LapNumber > 0) ?? [])
            .GroupBy(v => v.LapNumber).ToDictionary(g => g.Key, g => g.ToList());

    public void SetCustomValue(CustomValue value)
    {
        if (value == null) return;
        AddValue(value.Id, value);
    }

    public void DeleteCustomValue(long id) => DeleteValue(id);

    public void DeleteAllCustomValueByCar(long carId) => DeleteByParent(carId);

    public void DeleteAllCustomValueByCustomField(long fieldId) => DeleteWhere(Values.Where(v => v.CustomFieldId == fieldId));

    public void DeleteAllCustomValueByLap(long carId, long sessionId, int lapNumber) => DeleteWhere(GetAllCustomValuesByLap(sessionId, carId, lapNumber));

    public void DeleteAllCustomValueBySession(long sessionId) => DeleteWhere(Values.Where(v => v.SessionId == sessionId));

    private void DeleteWhere(IEnumerable<CustomValue> values)
    {
        foreach (var value in values.ToArray()) DeleteValue(value.Id);
    }
}
