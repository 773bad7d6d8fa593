namespace Atom.Mvp
{
    /// <summary>
    /// Message names shared by the Mvp components.
    /// </summary>
    public static class Msg
    {
        /// <summary>
        /// Asks every client connection to disconnect from its server.
        /// </summary>
        public const string DisconnectServerAll = "DisconnectServerAll";
    }
}
