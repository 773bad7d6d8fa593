namespace Atom.Network
{
    /// <summary>
    /// Which clients a message is forwarded to.
    /// </summary>
    public enum PropagationType
    {
        /// <summary>
        /// Le message ne sera pas transmis
        /// </summary>
        None = 1,

        /// <summary>
        /// Le message transmis uniquement a l'emetteur
        /// </summary>
        OnlyMe = 2,

        /// <summary>
        /// Le message transmis a tout les clients
        /// </summary>
        All = 3,

        // Names the messages and the handlers use for the same three kinds; a message combining
        // Local and Broadcast goes to all clients.
        Local = None,
        JustTarget = None,
        UpToDownOnly = None,
        ToSender = OnlyMe,
        SenderClient = OnlyMe,
        ToAll = All,
        AllClients = All,
        Broad = All,
        Broadcast = All,
        BroadcastToSource = All,
        ToServerAndAll = All
    }
}
