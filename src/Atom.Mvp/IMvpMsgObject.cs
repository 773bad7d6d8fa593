namespace Atom.Mvp
{
    /// <summary>
    /// Une priorité est attribuée à une notification, elle peut être de
    /// différents types: Before, Normal, After.
    /// </summary>
    public interface IMvpMsgObject
    {
        /// <summary>
        /// Callback method for msg receiving
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        void OnMvpMsgreceived(string message, object args);

        /// <summary>
        /// Methode global to send message to the business layers
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        void SendMvpMsg(string message, object args);
    }
}
