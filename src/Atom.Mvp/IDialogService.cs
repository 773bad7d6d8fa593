using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour la génération de messages d'informations ou de confirmations.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// key and owner are optional; a null owner leaves the choice of parent window to the
        /// implementation. Without a type, a warning (as the views' own two-argument form).
        /// </summary>
        void DisplayMessage(string title, string message, ViewMessageType msgType = ViewMessageType.Warning, string key = null, IView owner = null);

        /// <summary>
        /// The callback receives the user's answer, so the call may return before the answer is
        /// given.
        /// </summary>
        void ShowConfirmationMessage(string message, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string key = null);

        /// <summary>
        /// focusNoButton puts the default focus on the No button.
        /// </summary>
        void ShowConfirmationMessage(string message, string btYesText, string btNoText, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string key = null, bool focusNoButton = false);

        /// <summary>
        /// Open a messagebox with three buttons
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="buttonNames">order flag is : Yes, No, Other</param>
        /// <param name="callbackResponse"></param>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="key"></param>
        void ShowConfirmationMessage3Buttons(string message, string[] buttonNames, Action<ConfirmationDialogResult> callbackResponse, int icon = 32, string title = "Confirmation", string key = null);
    }
}
