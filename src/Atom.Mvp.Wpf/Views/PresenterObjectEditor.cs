/*
 * Base for an edit dialog: subclasses supply Save. OK saves only when an object is being edited,
 * then closes; Cancel closes without saving.
 */
using System.Windows.Input;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public abstract class PresenterObjectEditor : PresenterBaseWpf<IViewObjectEditor>
    {
        private string _title;
        private object _editedObjectInstance;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public virtual object EditedObjectInstance
        {
            get { return _editedObjectInstance; }
            set
            {
                // No check that the value changed; every set raises the notification.
                _editedObjectInstance = value;

                OnPropertyChanged("EditedObjectInstance");
            }
        }

        public ICommand OkClickCmd
        {
            get
            {
                // A new command is built on each read and wrapped by CommandViewModel under this
                // name.
                RelayCommand onOkClickCmd = new RelayCommand(actionClick => OnOkClick());
                return new CommandViewModel("OkClickCmd", onOkClickCmd).Command;
            }
        }

        public ICommand CancelClickCmd
        {
            get
            {
                RelayCommand onCancelClickCmd = new RelayCommand(actionClick => OnCancelClick());
                return new CommandViewModel("CancelClickCmd", onCancelClickCmd).Command;
            }
        }

        protected PresenterObjectEditor(IViewObjectEditor aView) : base(aView)
        { }

        private void OnOkClick()
        {
            // With nothing to edit, OK simply closes without calling Save.
            if (EditedObjectInstance != null)
            {
                Save();
            }

            CloseView();
        }

        private void OnCancelClick()
        {
            CloseView();
        }

        protected abstract void Save();
    }
}
