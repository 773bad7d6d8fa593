/*
 * Declares a CustomField store keyed by long, with per-event listing and deletion. It also
 * converts fields into a SortedList of ICustomColumn keyed by long.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICustomFieldManager : IReadOnlyDataManager<long, CustomField>
{
    void DeleteAllCustomFieldByEvent(long eventId);
    void DeleteCustomField(long id);
    IList<CustomField> GetAllCustomFields(long eventId);
    SortedList<long, ICustomColumn> GetCustomColumns(IEnumerable<CustomField> fields);
    CustomField GetCustomField(long fieldId);
    void SetCustomField(CustomField cf);
}
