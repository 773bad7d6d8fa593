/*
 * Declares a Car store keyed by long, with queries by event id, class name or car number that
 * return cars, ids, class names or colour strings. The includeSafetyCars parameters default to
 * false.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICarManager : IReadOnlyDataManager<long, Car>
{
    void DeleteCar(long id);
    IEnumerable<Car> GetAllCarByClassAndEvent(string className, bool isDefaultClass, long eventId);
    IEnumerable<string> GetAllCarClassInMyTeamEvent(long eventId);
    IList<long> GetAllCarIdsByEvent(long eventId, bool includeSafetyCars = false);
    IList<Car> GetAllCarsByEvent(long eventId, bool includeSafetyCars = false);
    IEnumerable<string> GetAllCarsEnemyEvent(long eventId);
    IEnumerable<string> GetAllCarsInMyTeamEvent(long eventId);
    Car GetCarByEventAndCarNumber(long currentEventId, string carNum);
    string GetCarClass(long carId);
    string GetCarColor(long id);
    void SetCar(Car item);
}
