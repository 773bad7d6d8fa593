using System;
using Atom.Core;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents a base class for dialog services.
    /// </summary>
    public class DialogServiceBase : MvpObject, IDialogService
    {
        public DialogServiceBase() : base()
        {
        }

        /// <summary>
        /// Displays a message to the user with the specified title, message, and message type.
        /// </summary>
        /// <param name="title">The title of the message.</param>
        /// <param name="message">The message content.</param>
        /// <param name="msgType">The type of message to display.</param>
        /// <param name="key">An optional key associated with the message.</param>
        /// <param name="owner">An optional view that owns the message.</param>
        public virtual void DisplayMessage(string title, string message, ViewMessageType msgType, string? key = null, IView? owner = null)
        {
            // This base has no UI: messages only go to the log, and any other message type is
            // ignored.
            switch (msgType)
            {
                case ViewMessageType.Info:
                    Logger.Info(title + ":" + message);
                    break;
                case ViewMessageType.Warning:
                    Logger.Warn(title + ":" + message);
                    break;
                case ViewMessageType.Error:
                    Logger.Error(title + ":" + message);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows a confirmation message dialog.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        /// <param name="callbackResponse">The callback action to be invoked with the user's response.</param>
        /// <param name="icon">The icon to be displayed in the dialog.</param>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="key">The key associated with the dialog.</param>
        public virtual void ShowConfirmationMessage(string message, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string? key = null)
        {
            Logger.Info("ShowConfirmationMessage-" + message);
            // Without a UI the callback is invoked at once with false, so callers take their
            // negative branch.
            callbackResponse(false);
        }

        /// <summary>
        /// Displays a confirmation message dialog with custom buttons and returns the user's choice.
        /// </summary>
        /// <param name="message">The message to display in the dialog.</param>
        /// <param name="btYesText">The text for the Yes button.</param>
        /// <param name="btNoText">The text for the No button.</param>
        /// <param name="callbackResponse">The callback action to invoke with the user's response (true for Yes, false for No).</param>
        /// <param name="icon">The icon to display in the dialog (default is 32).</param>
        /// <param name="title">The title of the dialog (default is "Confirmation").</param>
        /// <param name="key">An optional key for the dialog.</param>
        /// <param name="focusNoButton">Indicates whether the No button should have initial focus (default is false).</param>
        public virtual void ShowConfirmationMessage(string message, string btYesText, string btNoText, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string? key = null, bool focusNoButton = false)
        {
            Logger.Info("ShowConfirmationMessage-" + message);
            // Same headless behaviour: the callback always gets false, whatever the button texts.
            callbackResponse(false);
        }

        /// <summary>
        /// Shows a confirmation message with three buttons.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        /// <param name="buttonNames">The names of the buttons.</param>
        /// <param name="callbackResponse">The callback action to handle the response.</param>
        /// <param name="icon">The icon to be displayed.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="key">The key associated with the message.</param>
        public virtual void ShowConfirmationMessage3Buttons(string message, string[] buttonNames, Action<ConfirmationDialogResult> callbackResponse, int icon = 32, string title = "Confirmation", string? key = null)
        {
            Logger.Info("ShowConfirmationMessage3Buttons-" + message);
            // Headless default answers No for the three-button case.
            callbackResponse(ConfirmationDialogResult.No);
        }
    }
}
