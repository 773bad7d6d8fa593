namespace Atom.Mvp
{
    /// <summary>
    /// Enum pour le resultat confirmation, contient les différentes enumérations possibles d'un test.
    /// </summary>
    public enum ConfirmationDialogResult
    {
        /// <summary>
        /// Order matches the buttonNames order Yes, No, Other in IDialogService.
        /// </summary>
        Yes = 0,
        No = 1,
        Other = 2,
    }
}
