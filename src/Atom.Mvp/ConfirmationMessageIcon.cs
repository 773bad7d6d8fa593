namespace Atom.Mvp
{
    /// <summary>
    /// Tip pictograme pentru dialogul de confirmare.
    /// </summary>
    public enum ConfirmationMessageIcon : int
    {
        None = 0,

        Hand = 1,

        Question = 2,

        Exclamation = 3,

        Asterisk = 4,

        /// <summary>
        /// Stop, Error and Hand share value 1, so they compare equal everywhere.
        /// </summary>
        Stop = 1,

        Error = 1,

        Warning = 3,

        Information = 4
    }
}
