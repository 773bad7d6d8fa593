/*
 * View model that pairs a display name with the command it exposes for binding.
 */
namespace Atom.Mvp.Wpf
{
    #region using

    using Atom.Mvp;
    using System;
    using System.Windows.Input;

    #endregion using

    /// <summary>
    /// Command binding
    /// </summary>
    public class CommandViewModel : ViewModelBase
    {
        public CommandViewModel(string displayName, ICommand command)
        {
            if (command == null)
            {
                // A null command is rejected, but a null display name is accepted.
                throw new ArgumentNullException("command");
            }
            this.DisplayName = displayName;
            this.Command = command;
        }
        public ICommand Command { get; private set; }
    }
}
