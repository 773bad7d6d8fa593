namespace Atom.Mvp
{
    /// <summary>
    /// These are constants used to identify a component.
    /// This component is included in database layer.
    /// This constant is used to retrieve component or view in MVP
    /// </summary>
    public abstract class MvpLabelComponent
    {
        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Listener = "Listener";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string Model = "Model";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string ViewFactory = "ViewFactory";

        /// <summary>
        /// MvpIc.GetInstance.Get value
        /// </summary>
        public const string WcfClient = "WcfClient";

        public const string WcfClientLocal = "WcfClientLocal";
    }
}
