/*
 * Declares a GPS information request by lap ids, and its manager.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceGps
{
    void AskAllGpsInfos(List<long> lapIds, bool synchrone = false);
    IGpsInfoManager GpsInfoMng { get; }
}
