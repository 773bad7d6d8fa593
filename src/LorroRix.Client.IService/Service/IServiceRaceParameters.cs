/*
 * Declares per-car and per-driver race parameters and a car's laptime reference. It also maps
 * between ghost ids and real car ids, with ghost time offsets and a nullable ghost GPS position
 * derived from a nullable real position.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRaceParameters
{
    double CarLaptimeRef(long carId);
    IEnumerable<long> GetAllGhostIdsByCar(long carId);
    RaceParameters GetCarParameters(long carId);
    DriverParameters GetDriverParameters(long drvId);
    Dictionary<long, DriverParameters> GetDriverParametersByCar(long carId);
    CoordonneeGps? GetGhostGpsPosition(long ghostId, CoordonneeGps? realCarPosition);
    long GetGhostIdFromRealCarId(long realCarId, string ghostName);
    double GetGhostTimeOffset(long ghostId);
    long GetRealCarIdFromGhostId(long ghostCarId);
}
