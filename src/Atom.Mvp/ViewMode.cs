namespace Atom.Mvp
{
    /// <summary>
    /// Mode d'apparition de l'écran.
    /// </summary>
    public enum ViewMode
    {
        Normal = 0,
        Dialog = 1,
        SplashScreen = 2,
        ///<summary>
        /// Parent is not active for generating automatically modal screens.
        ///</summary>
        Modal = 3,
        /// <summary>
        /// Value kept under its existing name.
        /// </summary>
        AllwaysOnTop = 4,
        DockableContent = 5,
        /// <summary>
        /// Shown in its own form; its options are not kept in the global persistence data.
        /// </summary>
        InSeparatedForm = 6,
    }
}
