/*
 * Declares the car and driver service contract. Ask methods take cars, drivers or their ids and
 * return nothing. Read methods return cars, drivers, ghosts, colours and view models. It also
 * exposes a car manager and a driver manager.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCarDriver
{
    void AskDeleteCars(IEnumerable<long> ids);
    void AskDeleteDrivers(IEnumerable<long> ids);
    void AskSetCars(IEnumerable<Car> cars);
    void AskSetDrivers(IEnumerable<Driver> drivers);
    ICarManager CarMng { get; }
    IDriverManager DriverMng { get; }
    IEnumerable<string> GetAllCarClassInMyTeamEvent(long eventId);
    /// <summary>
    /// Safety cars are left out unless includeSafetyCars is passed as true, and
    /// GetCurrentCarViewModels has the same default.
    /// </summary>
    IList<Car> GetAllCars(long eventId, bool includeSafetyCars = false);
    IEnumerable<Driver> GetAllDrivers(long carId);
    /// <summary>
    /// Takes a set of car ids, where GetAllDrivers takes a single car id.
    /// </summary>
    IEnumerable<Driver> GetAllDriversByCarIds(IEnumerable<long> carIds);
    IEnumerable<Ghost> GetAllGhosts(long carId);
    string GetCarLocalColor(string carNumber);
    CarViewModel GetCurrentCarViewModel(long carId);
    IEnumerable<CarViewModel> GetCurrentCarViewModels(bool includeSafetyCars = false);
    IEnumerable<GraphCarDriverViewModel> GetCurrentGraphCarDriverViewModels(bool driversMode=false);
    IEnumerable<DrivingTimeViewModel> GetCurrentSessionDrivingTimeViewModels();
    string GetDisplayCarColor(long carId,string carColor, string carClass);
    DrivingTimeViewModel GetDrivingTimeViewModel(long driverId);
    double GetGhostOffset(long carId, string ghostName);
    (string carColor, string fontColor, string ghostColor, string ghostFontColor, string darkCarColor, string lightCarColor, string lightGhostColor, string darkGhostColor) GetViewModelCarColors(CarViewModel carVm);
}
