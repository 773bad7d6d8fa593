using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour les pannels pour la manipulation de l'event "ViewLoaded"
    /// </summary>
    public interface IViewLoaded
    {
        /// <summary>
        /// Raised when the view's panel has finished loading.
        /// </summary>
        event EventHandler ViewLoaded;
    }
}
