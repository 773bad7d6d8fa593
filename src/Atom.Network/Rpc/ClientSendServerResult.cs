namespace Atom.Network.Rpc
{
    /// <summary>
    /// Outcome of a client send: whether sending worked, whether the call waited for a reply, and
    /// the reply if one came.
    /// </summary>
    public struct ClientSendServerResult
    {
        #region Constructor

        public ClientSendServerResult(bool sendMsgSuccess, bool isSynchroneCall, IMessage resultMessage) : this()
        {
            SendMsgSuccess = sendMsgSuccess;
            IsSynchroneCall = isSynchroneCall;
            ResultMessage = resultMessage;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Indique si l'envoi du message a été effectué sans erreurs.
        /// </summary>
        /// <remarks>Cette propriété n'indique pas que le serveur a répondu.</remarks>
        public bool SendMsgSuccess { get; private set; }

        /// <summary>
        /// When false, ResultMessage is not expected to carry a server reply.
        /// </summary>
        public bool IsSynchroneCall { get; private set; }

        /// <summary>
        /// le résultat de l'appel.
        /// </summary>
        /// <remarks>Cette propriété peut valoir NULL.</remarks>
        public IMessage ResultMessage { get; private set; }

        #endregion Properties
    }
}
