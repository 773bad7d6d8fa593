namespace Atom.Network.Rpc
{
    /// <summary>
    /// Authorization levels a message asks of its sender (Message.AutorizationLevel).
    /// </summary>
    public static class AutorizationStatus
    {
        public const int LeaderOrClient = 1;
        public const int Leader = 2;
    }
}
