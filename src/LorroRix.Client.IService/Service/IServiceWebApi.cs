/*
 * Declares per-client records of the last car and lap calls with UTC dates, queries of whether car
 * or lap data changed since, and a per-client reset.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceWebApi
{
    bool CarDataHasChangedFromLastCall(string clientId);
    bool LapDataHasChangedFromLastCall(string clientId, long carId);
    void ResetClientMonitoring(string clientId);
    void SetLastCallGetCars(string clientId, IEnumerable<long> carIds, DateTime lastCallDateUtc);
    void SetLastCallGetLaps(string clientId, long carId, DateTime lastCallDateUtc);
}
