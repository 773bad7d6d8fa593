/*
 * Declares the server link: async connect with optional credentials, Windows authentication, proxy
 * and client id, then disconnect and reconnect. Messages go out through a bool-returning send or a
 * synchronous send returning ClientSendServerResult. It also exposes the instance id, user level
 * and connected clients.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRpcClient
{
    void ActiveLocalMode(bool value);
    void AskClientConnected();
    void AskDisconnectClients(List<Guid> clientsToDisconnect);
    ClientCredentials ClientInfo { get; }
    Task ConnectToServer(string serverAddress, int serverPort, string connectionMode, string user = "", string password = "", bool isWindowsAuthentication = false, ProxySetting proxySetting = null, Guid? clientId = null);
    IClientConnectedManager ConnectedClientMgr { get; }
    EConnectionMode ConnectionMode { get; set; }
    void DisconnectToServer();
    Guid InstanceId { get; }
    bool IsClientConnected { get; }
    bool SendWcfMsg(IMessagesLorroRix? msg);
    ClientSendServerResult SendWcfMsgSynchrone(IMessagesLorroRix msg);
    bool TryReconnect();
    string GetServerHostName();
    MvpUserLevel UserLevel { get; }
}
