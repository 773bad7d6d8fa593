/*
 * Extends IDataManagerXml over a ListCloneable of CarSelection, with a settable file path and
 * lookups by car number, car id or event. SetCarSelection takes doWrite, which defaults to true.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICarSelectionManager : IDataManagerXml<ListCloneable<CarSelection>>
{
    string FilePath { get; set; }
    IEnumerable<CarSelection> GetAllCarSelectionByEvent(long eventId);
    IEnumerable<CarSelection> GetAllCarSelection();
    CarSelection GetCarSelection(string carNumber);
    CarSelection GetCarSelection(long carId);
    void SetCarSelection(CarSelection carSelection, bool doWrite = true);
    void DeleteCarSelection(string carNumber);
    void ResetCarAndEventIds();
}
