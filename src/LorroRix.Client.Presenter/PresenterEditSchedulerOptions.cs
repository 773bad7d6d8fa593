/*
 * Edits scheduler options on a clone of the object passed as the presenter's Param, and writes the
 * clone back to the original only when saved. Refresh keeps the original and makes the clone that
 * the view binds to through CurrentOptions. The save command is enabled while HasChanges is set
 * and no save is running, and closes the view after saving. Closing with pending changes asks for
 * confirmation first.
 */
namespace LorroRix.Client.Presenter
{
    using Atom.Mvp;
    using Atom.Mvp.Wpf;
    using LorroRix.Client.IView.Presenter;
    using LorroRix.Client.IView.View;
    using LorroRix.Client.ObjectData.ViewModel.Scheduler;
    using System;
    using System.Windows.Input;

    public class PresenterEditSchedulerOptions : PresenterBaseWpf<IViewEditSchedulerOptions>, IPresenterEditSchedulerOptions
    {
        private bool mHasChanges = false;
        /// <summary>
        /// Object received through Param; Save calls Copy on it with the edited clone, so it is
        /// left alone until then.
        /// </summary>
        private SchedulerOptions mSchedulerOptions;
        private SchedulerOptions mCurrentOptions;
        private ICommand mCommandSave;

        public PresenterEditSchedulerOptions(IViewEditSchedulerOptions aView) : base(aView)
        { }

        public bool HasChanges { get { return mHasChanges; } set { mHasChanges = value; OnPropertyChanged("HasChanges"); } }

        public SchedulerOptions CurrentOptions { get { return mCurrentOptions; } set { mCurrentOptions = value; OnPropertyChanged("CurrentOptions"); } }

        /// <summary>
        /// Built on first access and then reused, so the view binds to one command instance.
        /// </summary>
        public ICommand CmdSave { get { return mCommandSave ?? (mCommandSave = new RelayCommand(SaveAction, CanSaveAction)); } }

        public override void Refresh()
        {
            base.Refresh();

            // When Param is not a SchedulerOptions, both fields keep whatever an earlier Refresh
            // left in them.
            if (Param is SchedulerOptions options)
            {
                mSchedulerOptions = options;
                CurrentOptions = (SchedulerOptions)options.Clone();
            }
        }

        public override void CloseView()
        {
            bool ignoreChanges = false;

            // The answer only counts if the callback runs before ShowConfirmationMessage returns,
            // since ignoreChanges is read right after the call; any answer other than yes keeps
            // the view open.
            if (HasChanges)
            {
                View.ShowConfirmationMessage("Non sauvegardées. Fermer?",
                                             delegate (bool yes)
                                             {
                                                 if (yes != true)
                                                 {
                                                     ignoreChanges = true;
                                                 }
                                             },
                                             (int)System.Windows.MessageBoxImage.Question, "Confirmation");
            }

            if (ignoreChanges == true)
            {
                return;
            }
            else
            {
                base.CloseView();
            }
        }

        private bool Save()
        {
            try
            {
                if (HasChanges == true)
                {
                    IsWorking = true;
                    // With no original (null), nothing is copied but the method still returns
                    // true.
                    mSchedulerOptions?.Copy(mCurrentOptions);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged, the busy flag is cleared so the command can be enabled
                // again, and false is returned.
                Logger.Error("Option scheduler update error: " + ex.Message);
                IsWorking = false;
                return false;
            }
        }

        private void SaveAction(object aObj)
        {
            try
            {
                Save();
                // Closes through the base method, so the unsaved-changes prompt in the override is
                // skipped; the close runs whatever Save returned.
                base.CloseView();

            }
            catch (Exception ex)
            {
                Logger.Error("Save Options Scheduler error: " + ex.Message);
            }
        }
        private bool CanSaveAction(object aObj)
        {
            // Example: HasChanges true and IsWorking false enables Save; once Save sets IsWorking,
            // the command is disabled.
            return HasChanges == true && IsWorking == false;
        }
    }
}
