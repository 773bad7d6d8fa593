namespace Atom.Mvp
{
    /// <summary>
    /// Les différents types de priorités de notification.
    /// Major: reservé au système ( ne peut pas être utilisé )
    /// Before: première notification.
    /// After: dernière notification.
    /// Normal: notification standard.
    /// Les priorités sont classées par ordre ascendant.
    /// </summary>
    public enum MsgPriority
    {
        /// <summary>
        /// le système a la prioritée absolue.
        /// </summary>
        Major = 0,

        /// <summary>
        /// pour la première notification.
        /// </summary>
        Before,

        /// <summary>
        /// Pour la notification normale.
        /// </summary>
        Normal,

        /// <summary>
        /// Pour la dernière notification.
        /// </summary>
        After,

    }
}
