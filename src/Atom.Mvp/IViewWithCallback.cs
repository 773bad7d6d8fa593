using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Interface représentant une vue avec la capacité de pouvoir exécuter des callbacks à la fermeture
    /// </summary>
    public interface IViewWithCallback : IView, IDialogService
    {
        /// <summary>
        /// Delegate run as a security check.
        /// </summary>
        Func<bool> CheckSecurityDelegate { get; set; }

        /// <summary>
        /// Called when the form closes, with a flag as argument.
        /// </summary>
        Action<bool> CloseFormDelegate { get; set; }
    }
}
