namespace LorroRix.Client.ObjectData.PersistenceData
{
    /// <summary>
    /// Names of the connection messages (SendMvpMsg / SubscribeMvpMsg).
    /// </summary>
    public static class Message
    {
        public const string ConnectionEnded = nameof(ConnectionEnded), ConnectionError = nameof(ConnectionError);
    }
}
