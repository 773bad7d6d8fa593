using Atom.Mvp;
using Atom.Mvp.Wpf;

namespace LorroRix.Client.View.Base
{
    /// <summary>
    /// Base of the client views built with the third-party WPF controls: a ViewBaseWpf (window,
    /// dock content, options, dialogs) whose bound data can be updated in one block.
    /// </summary>
    public class ViewWpfDevExpress : ViewBaseWpf
    {
        /// <summary>
        /// Shows a warning message.
        /// </summary>
        public void DisplayMessage(string title, string message)
        {
            DisplayMessage(title, message, ViewMessageType.Warning);
        }

        /// <summary>
        /// Start of a block update of the bound data; views with a grid have their own.
        /// </summary>
        public virtual void BeginDataUpdate() { }

        /// <summary>
        /// End of a block update of the bound data.
        /// </summary>
        public virtual void EndDataUpdate() { }
    }
}
