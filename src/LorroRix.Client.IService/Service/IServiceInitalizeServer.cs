/*
 * Declares server component setup for a connection mode and port, with an optional status callback
 * defaulting to null.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceInitalizeServer
{
    void InitializeServerComponents(EConnectionMode mode, int portNumberForServer, Action<string> updateStatus = null);
}
