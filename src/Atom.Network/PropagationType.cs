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

    }
}
