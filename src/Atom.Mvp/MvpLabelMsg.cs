/*
 * Message names passed to MvpMsgManager.Send and Subscribe. Subscriptions are keyed by the exact
 * string, so a sender and its listeners must use the same constant to reach each other. For
 * example, every Presenter built with a view subscribes to ApplicationClosing in its constructor.
 */
namespace Atom.Mvp
{
    public class MvpLabelMsg
    {
        public const string LoadingMessage = "LoadingMessage";

        public const string MainFormLoad = "MainFormLoad";

        public const string AllLayoutLoaded = "AllLayoutLoaded";

        public const string ApplicationClosing = "ApplicationClosing";

        /// <summary>
        /// Failure and validation are separate keys, so a listener must subscribe to each one to
        /// hear both outcomes.
        /// </summary>
        public const string ConnectionRemotingFailed = "ConnectionRemotingFailed";

        public const string ConnectionRemotingValidated = "ConnectionRemotingValidated";

        public const string StatusMessage = "StatusMessage";

        public const string WaitingStart = "WaitingStart";

        public const string WaitingMessage = "WaitingMessage";

        public const string WaitingPourcent = "WaitingPourcent";

        public const string WaitingEnd = "WaitingEnd";

        public const string LanguageChanged = "LanguageChanged";

        public const string ClientConnected = "ClientConnected";

        public const string ClientDisconnected = "ClientDisconnected";

        public const string NotificationMessage = "NotificationMessage";

        public const string ActiveViewChanged = "ActiveViewChanged";


        public const string SetPersistantDataManager = "SetPersistantDataManager";

        public const string NotificationClicked = "NotificationClicked";

        public const string NotificationFailed = "NotificationFailed";

    }
}
