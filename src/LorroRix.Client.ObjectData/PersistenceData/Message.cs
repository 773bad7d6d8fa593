namespace LorroRix.Client.ObjectData.PersistenceData
{
    /// <summary>
    /// Names of the connection messages (SendMvpMsg / SubscribeMvpMsg).
    /// </summary>
    public static class Message
    {
        public const string ConnectionEnded = Atom.Mvp.MvpLabelMsg.ConnectionRemotingValidated, ConnectionError = Atom.Mvp.MvpLabelMsg.ConnectionRemotingFailed;
    }
}
