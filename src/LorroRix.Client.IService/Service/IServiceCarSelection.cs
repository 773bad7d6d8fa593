/*
 * Declares load, query and set of car and driver selections, listed per event. SetShowGhostCar has
 * two overloads: one for a single car number, one for a list of car number and bool pairs.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCarSelection
{
    IEnumerable<CarSelection> GetAllCarSelectionByEvent(long eventId);
    IEnumerable<DriverSelection> GetAllDriverSelectionByEvent(long eventId);
    CarSelection GetCarSelection(string carNumber);
    CarSelection GetCarSelection(long carId);
    void LoadCarSelections();
    void LoadDriverSelections();
    void SetCarSelection(IEnumerable<CarSelection> items);
    void SetDriverSelection(IEnumerable<DriverSelection> items);
    void SetShowGhostCar(string carNumber, bool value);
    void SetShowGhostCar(List<KeyValuePair<string, bool>> args);
}
