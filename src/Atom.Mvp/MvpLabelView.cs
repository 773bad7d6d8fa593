namespace Atom.Mvp
{
    /// <summary>
    /// These are constants used to identify a componant.
    /// This componant is included in database layer.
    /// This constant is used to retrieve componant or view in MVP
    /// </summary>
    public abstract class MvpLabelView
    {
        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Main = "Main";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string About = "About";

        /// <summary>
        /// Unlike its neighbours, this constant has no comment.
        /// </summary>
        public const string SplashScreen = "SplashScreen";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Log = "Log";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Loading = "Loading";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string ConnectionRemoting = "ConnectionRemoting";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string ConnectionWcf = "ConnectionWcf";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Security = "Security";

        public const string ConfigEditor = "ConfigEditor";

        public const string ClientConnected = "ClientConnected";

        public const string Notifications = "Notifications";

        public const string ChangeLog = "ChangeLog";
    }
}
