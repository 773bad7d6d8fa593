/*
 * Describes one connected client: identity fields fixed at construction, settable message counters
 * and a send duration, and a disposed flag. CreateNotifiableComponentFrom derives a second
 * identity that shares the client's credentials and user fields but has its own id, the current
 * time and the WebComponent category.
 */
using System;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// A client connected to the server, with its message counters.
    /// </summary>
    public class ClientInfo : IDisposable
    {
        /// <summary>
        /// Every value is stored as given, with no checks; the credentials object is kept alongside
        /// the separate identity fields, and nothing ensures that the two agree.
        /// </summary>
        public ClientInfo(ClientCredentials credentials, string versionClient, Guid idClient, string typeClient, string userLogin,
            DateTime connectionTime, string userName, string hostMachine, ClientInfoCategory category)
        {
            Credentials = credentials;
            VersionClient = versionClient;
            IdClient = idClient;
            TypeClient = typeClient;
            UserLogin = userLogin;
            ConnectionTime = connectionTime;
            UserName = userName;
            HostMachine = hostMachine;
            Category = category;
        }

        public ClientCredentials Credentials { get; }
        public string VersionClient { get; }
        public Guid IdClient { get; }
        public string TypeClient { get; }
        public string UserLogin { get; }
        public DateTime ConnectionTime { get; }
        public string UserName { get; }
        public string HostMachine { get; }
        public ClientInfoCategory Category { get; }

        public int ClientToServerMsgCount { get; set; }
        public int ServerToClientMsgCount { get; set; }

        /// <summary>
        /// Duration in seconds of the last send to this client.
        /// </summary>
        public double ServerToClientRate { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Identity of a component of this client that receives its own notifications.
        /// </summary>
        public ClientInfo CreateNotifiableComponentFrom(Guid notifiableComponentId)
        {
            return new ClientInfo(Credentials, VersionClient, notifiableComponentId, TypeClient, UserLogin, DateTime.Now, UserName, HostMachine, ClientInfoCategory.WebComponent);
        }

        /// <summary>
        /// Only sets IsDisposed; nothing is released, and calling it again changes nothing.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        public override string ToString()
        {
            return $"{HostMachine}\\{UserName ?? UserLogin} ({UserLogin}, {Category}, {IdClient})";
        }
    }
}
