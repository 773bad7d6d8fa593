/*
 * Declares a single member that enables the live GPS position receiver.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceGpsLivePosition
{
    void EnableReceiver();
}
