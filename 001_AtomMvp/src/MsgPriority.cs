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

        // Other names used by the subscribers; each is delivered at one of the four levels above.
        Asap = Major,
        Immediate = Major,
        Urgent = Major,
        CRITICAL = Major,
        Max = Major,
        Highest = Major,
        High = Before,
        HIGH = Before,
        Hight = Before,
        Higher = Before,
        AboveNormal = Before,
        Important = Before,
        MediumHigh = Before,
        NORMAL = Normal,
        Medium = Normal,
        Regular = Normal,
        Service = Normal,
        Sync = Normal,
        Asynchrone = Normal,
        ProcessMessage = Normal,
        ProcessData = Normal,
        Low = After,
        LOW = After,
        BelowNormal = After,
        Lowest = After,
        Loose = After,
        Logging = After
    }
}
