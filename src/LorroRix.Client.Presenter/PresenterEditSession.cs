/*
 * Creates or edits a session on a separate object, validates it, and sends it to the session
 * service, then waits for the service's message before finishing the save. InitSession picks
 * either a new blank session or a copy of the Param session. It hooks that session's
 * PropertyChanged to mark HasChanges and to toggle which distance and duration fields a grid
 * shows. Save marks the presenter busy and sends the session; the view closes when a save-session
 * message comes back carrying this client's instance id. The same message, from any client,
 * reloads the session when the id matches and nothing is being edited. An ask-save message
 * replaces pending edits with a new blank session.
 */
namespace LorroRix.Client.Presenter
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    using Atom.Core;
    using Atom.Core.Editors;
    using Atom.Mvp;
    using Atom.Mvp.Wpf;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.WcfMessages;
    using LorroRix.StaticData;
    using LorroRix.Client.IView.View;
    using LorroRix.Client.IService.Service;
    using System.Linq;
    using static LorroRix.Client.Presenter.PresenterMsg;

    public class PresenterEditSession : PresenterBaseWpf<IViewEditSession>
    {
        private readonly IServiceEventSession mSrvSession;
        private readonly IServiceRpcClient mSrvClient;
        private readonly IServiceContextSelector mSrvContext;
        private readonly IServiceTrack mSrvTrack;

        private Boolean mHasChanges = false;
        private Session mCurrentSession;
        /// <summary>
        /// True when the edited session did not come from Param; only then does validation check
        /// that the name is unique within the event.
        /// </summary>
        private Boolean mNewSession;
        private ICommand mCommandSave;

        public PresenterEditSession(IViewEditSession aView, IServiceEventSession srvEventSession,
                                    IServiceContextSelector srvCtxSelector,
                                    IServiceTrack srvTrack,
                                    IServiceRpcClient srvClient) : base(aView)
        {
            mSrvSession = srvEventSession;
            mSrvContext = srvCtxSelector;
            mSrvTrack = srvTrack;
            mSrvClient = srvClient;
            this.SubscribeMvpMsg(MsgIdSaveSession, MsgPriority.Before);
            this.SubscribeMvpMsg(MsgIdAskSaveSession, MsgPriority.Before);
        }

        public Boolean HasChanges { get { return mHasChanges; } set { mHasChanges = value; OnPropertyChanged("HasChanges"); } }

        public Session CurrentSession { get { return mCurrentSession; } set { mCurrentSession = value; OnPropertyChanged("CurrentSession"); } }

        public ICommand CmdSave { get { return mCommandSave ?? (mCommandSave = new RelayCommand(SaveAction, CanSaveAction)); } }


        #region ----- Methods -----

        public override void Refresh()
        {
            base.Refresh();
            if (mCurrentSession != null)
            {
                // The old session is unhooked before InitSession replaces it, so edits to it no
                // longer set HasChanges.
                mCurrentSession.PropertyChanged -= OnSessionPropertyChanged;
            }

            InitSession();
        }

        public override void OnMvpMsgreceived(string message, Object args)
        {
            try
            {
                if (message == MsgIdSaveSession)
                {
                    // With no session loaded, the busy flag is cleared and the message is
                    // otherwise ignored.
                    if (mCurrentSession == null)
                    {
                        IsWorking = false;
                        return;
                    }

                    WcfMsgSetSession.Results wRes = args as WcfMsgSetSession.Results;
                    // Args of any other type are ignored.
                    if (wRes is null)
                    {
                        return;
                    }

                    // SI transmission confirmé par ce dispatcher du retour de ses infos.
                    if (wRes.InstanceId == mSrvClient.InstanceId)
                    {
                        // IsWorking is set by Save while it waits for this echo: the echo clears
                        // the changes and the flag and queues the close on the UI thread with
                        // BeginInvoke.
                        if (IsWorking)
                        {
                            HasChanges = false;
                            IsWorking = false;
                            View.ViewDispatcher.BeginInvoke(new Action(CloseViewCatch));
                            return;
                        }
                        
                        // Otherwise a matching session id with no pending edits triggers Refresh,
                        // which rebuilds the edited session from Param; pending edits are left
                        // alone.
                        if (wRes.Session?.Id == mCurrentSession?.Id)
                        {
                            if (!HasChanges)
                            {
                                // chargement
                                Refresh();
                            }
                        }
                    }
                    else // Update external
                    {
                        // Saves from other clients follow the same rule: reload only when the id
                        // matches and nothing is edited here.
                        if (wRes.Session?.Id == mCurrentSession?.Id)
                        {
                            if (!HasChanges)
                            {
                                // chargement
                                Refresh();
                            }
                        }
                    }
                }
                else if (message == MsgIdAskSaveSession)
                {
                    // Only with unsaved edits: they are dropped and a blank session for the
                    // current event takes their place; with no edits the message does nothing.
                    if (HasChanges)
                    {
                        mNewSession = true;
                        if (mCurrentSession != null)
                            mCurrentSession.PropertyChanged -= OnSessionPropertyChanged;
                        CurrentSession = new Session { Name = "Nouvelle Session", DateSession = DateTime.UtcNow, EventId = mSrvContext.CurrentEventId };
                        HasChanges = false;
                        IsWorking = false;

                        UpdateAllProperty();
                        // Hooked after setup, so only later edits set HasChanges.
                        mCurrentSession.PropertyChanged += OnSessionPropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Init Session error: " + ex.Message);
            }
        }

        public override void CloseView()
        {
            // The answer only counts if the callback runs before ShowConfirmationMessage returns;
            // anything but yes keeps the view open and the session hooked.
            bool ignoreChanges = false;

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
                return;

            if (mCurrentSession != null)
            {
                // Unhooked so a closed presenter stops reacting to the session's changes.
                mCurrentSession.PropertyChanged -= OnSessionPropertyChanged;
            }


            base.CloseView();
        }

        private void InitSession()
        {
            // Example: Param null or not a Session gives a new 'Nouvelle Session' dated now in UTC
            // for the context's current event, flagged as new; a Session in Param is edited
            // through the object CreateWritableCopy returns, flagged as existing.
            if (Param == null)
            {
                mNewSession = true;
                CurrentSession = new Session() { Name = "Nouvelle Session", DateSession = DateTime.UtcNow, EventId = mSrvContext.CurrentEventId };
            }
            else
            {
                Session wSession = Param as Session;
                if (wSession == null)
                {
                    mNewSession = true;
                    CurrentSession = new Session() { Name = "Nouvelle Session", DateSession = DateTime.UtcNow, EventId = mSrvContext.CurrentEventId };
                }
                else
                {
                    mNewSession = false;
                    CurrentSession = wSession.CreateWritableCopy<Session>();
                }
            }

            // Field visibility is computed for the chosen session before its handler is hooked.
            UpdateAllProperty();

            if (mCurrentSession != null)
            {
                mCurrentSession.PropertyChanged += OnSessionPropertyChanged;
            }
        }

        private void UpdateAllProperty()
        {
            if (mCurrentSession != null)
            {
                // The attributes are set on the Session type, so they apply wherever a Session is
                // shown. Example: DurationAndDistance shows both fields, Duration shows only
                // SessionDuration, Distance shows only SessionDistance, and Not_Defined shows
                // neither; with no session both are hidden.
                PropertyTools.SetBrowsableAttributeProperty(typeof(Session), "SessionDistance", mCurrentSession.DurationType == DurationType.Distance || mCurrentSession.DurationType == DurationType.DurationAndDistance);
                PropertyTools.SetBrowsableAttributeProperty(typeof(Session), "SessionDuration", mCurrentSession.DurationType == DurationType.Duration || mCurrentSession.DurationType == DurationType.DurationAndDistance);
            }
            else
            {
                PropertyTools.SetBrowsableAttributeProperty(typeof(Session), "SessionDistance", false);
                PropertyTools.SetBrowsableAttributeProperty(typeof(Session), "SessionDuration", false);

            }
        }


        private void OnSessionPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            // Any property change marks the session dirty and recomputes visibility, so switching
            // DurationType shows or hides the fields at once.
            HasChanges = true;
            UpdateAllProperty();
        }

        private Boolean Save()
        {
            try
            {
                if (HasChanges == true)
                {
                    // Validation runs before IsWorking is set, so a rejected session leaves the
                    // command enabled for another try.
                    if (!SaveValidation())
                    {
                        return false;
                    }

                    // IsWorking stays set until the save-session message with this client's
                    // instance id clears it and closes the view.
                    IsWorking = true;
                    // The service gets what CreateWritableCopy returns rather than the object
                    // bound to the view.
                    mSrvSession.AskSetSession(mCurrentSession.CreateWritableCopy<Session>(), false);
                }
                // Returns true also when there was nothing to save.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Setting update error: " + ex.Message);
                // A failed send clears the busy flag so Save can be tried again.
                IsWorking = false;
                return false;
            }
        }

        private bool SaveValidation()
        {
            // Checks run in order and stop at the first failure, which shows a single warning.
            if (mCurrentSession is null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(mCurrentSession.Name))
            {
                View.DisplayMessage("Attention", "Veuillez renseigner le nom de la session.", ViewMessageType.Warning);
                return false;
            }

            if (mNewSession)
            {

                // Only new sessions are checked; names match case-insensitively within the event,
                // so 'Qualif' clashes with an existing 'qualif'.
                if (mSrvSession.GetAllSessionsByEvent(mCurrentSession.EventId).Any(s => s.Name.Equals(mCurrentSession.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    View.DisplayMessage("Attention", "Veuillez renseigner un nom de session unique.", ViewMessageType.Warning);
                    return false;
                }
            }



            if (mCurrentSession.SessionType == SessionType.Not_Defined)
            {
                View.DisplayMessage("Attention", "Veuillez renseigner le type de session.", ViewMessageType.Warning);
                return false;
            }

            if (mCurrentSession.DurationType == DurationType.Not_Defined)
            {
                View.DisplayMessage("Attention", "Veuillez renseigner le type de durée.", ViewMessageType.Warning);
                return false;
            }

            // Distance must be above zero when the duration type includes distance, so 0 or a
            // negative value is rejected; the duration check below follows the same rule.
            if (mCurrentSession.DurationType == DurationType.Distance || mCurrentSession.DurationType == DurationType.DurationAndDistance)
            {
                if (mCurrentSession.SessionDistance <= 0)
                {
                    View.DisplayMessage("Attention", "Veuillez renseigner la distance de la session.", ViewMessageType.Warning);
                    return false;
                }
            }

            if (mCurrentSession.DurationType == DurationType.Duration || mCurrentSession.DurationType == DurationType.DurationAndDistance)
            {
                if (mCurrentSession.SessionDuration <= 0)
                {
                    View.DisplayMessage("Attention", "Veuillez renseigner la durée de la session.", ViewMessageType.Warning);
                    return false;
                }
            }

            return true;
        }

        private void SaveAction(Object aObj)
        {
            // The result is not used: the view closes when the service's message arrives, not
            // here.
            Save();
        }

        private Boolean CanSaveAction(Object aObj)
        {
            return HasChanges == true && IsWorking == false;
        }

        /// <summary>
        /// Called from the dispatcher queue; any exception from CloseView is discarded here.
        /// </summary>
        private void CloseViewCatch()
        {
            try
            {
                CloseView();
            }
            catch (Exception)
            {
            }
        }

        #endregion

	}
}
