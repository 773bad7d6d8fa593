namespace Atom.Core
{
    /// <summary>
    /// Connection state of the client: to a remote server, or to the server in this process.
    /// </summary>
    public static class ConnectionStatus
    {
        public static bool IsRemoteConnected { get; set; }

        public static bool IsLocalConnected { get; set; }
    }
}
