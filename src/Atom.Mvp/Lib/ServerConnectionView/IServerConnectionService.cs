/*
 * Service contract for server connections: connect asynchronously with address, port, mode,
 * credentials or Windows authentication, proxy and optional client id; disconnect; switch and
 * report local mode; and list binding modes.
 */
using Atom.Core.Proxy;
using System;
using System.Threading.Tasks;

namespace Atom.Mvp.Lib.ServerConnectionView
{
    /// <summary>
    /// Service de connexion au serveur
    /// </summary>
    public interface IServerConnectionService : IService
    {
        bool IsLocalMode { get; }

        string[] GetBindingModes { get; }

        Task ConnectToServer(string serverAddress, int serverPort, string connectionMode, string user, string password, bool isWindowsAuthentication, ProxySetting proxySetting, Guid? clientId = null);

        void DisconnectToServer();

        void ActiveLocalMode(bool value);
    }
}
