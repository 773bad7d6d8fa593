namespace Atom.Mvp
{
    /// <summary>
    /// Enumeration pour les différents types de details d'information
    /// </summary>
    public enum ViewMessageType
    {
        /// <summary>
        /// Severity of a message shown to the user.
        /// </summary>
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
