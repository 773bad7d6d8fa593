namespace Atom.Mvp
{
    /// <summary>
    /// Interface d'une vue avec pending changes
    /// </summary>
    public interface IPresenterWithPendingChanges
    {
        /// <summary>
        /// When true, pending changes do not block the application from closing.
        /// </summary>
        bool IgnorePendingChangesOnAppClosing { get; }

        /// <summary>
        /// Queried before closing to decide whether to ask the user.
        /// </summary>
        bool HasPendingChanges { get; }
    }
}
