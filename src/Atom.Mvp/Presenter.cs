using Castle.Core;
using System;
using System.Collections.Generic;
using Atom.Core.EventArguments;
using Atom.Core.Persistence;
using System.Linq;
using Atom.Core.Security;
using Atom.Mvp.Factory;


namespace Atom.Mvp
{
    /// <summary>
    /// <para>
    /// Presenter class from MVP/MVC design patern
    /// </para>
    /// </summary>
    [Transient]
    public abstract class Presenter<T> : MvpObject, IPresenter, IDisposable,
        IDialogService 
        where T : class, IView
    {
        #region variables
        /// <summary>
        /// <see cref="IView"/> interface of the view charge with this presenter
        /// </summary>
        private T _viewInterface;

        private bool _webUsage;

        private object _param;

        /// <summary>
        /// check if it's in closing process
        /// </summary>
        private bool _isClosing;


        private readonly object _locker = new object();
        #endregion
        #region constructeurs
        /// <summary>
        /// Constructeur of <see cref="Presenter"/>
        /// </summary>
        /// <param name="aview">View initialise from MVP</param>
        protected Presenter(T aview)
            : this(aview, false)
        {
            // Redundant with the chained constructor, which already sets this flag to false.
            _webUsage = false;
        }

        /// <summary>
        /// Constructeur of <see cref="Presenter"/>
        /// </summary>
        /// <param name="aview">View initialise from MVP</param>
        /// <param name="disableLicenceCheck">Bool for Licence Check</param>
        protected Presenter(T aview, bool disableLicenceCheck)
        {
            // Passing true skips the security check. Otherwise a failed check throws before any
            // subscription is made or any view is attached.
            if (!disableLicenceCheck && !AtomSecurity.CheckSecurity(string.Empty))
            {
                throw new Exception("SecurityModules error");
            }

            // This subscription happens in the constructor, before the view exists, so the
            // presenter is already on the bus even if registering the view fails.
            SubscribeMvpMsg(MvpLabelMsg.ApplicationClosing, MsgPriority.Normal);
            _viewInterface = aview;
            _webUsage = false;
            if (aview != null)
            {
                // The view is told about its presenter last, once the presenter's own fields are
                // set.
                aview.RegisterPresenter(this);
            }
        }

        /// <summary>
        /// The parameterless constructor marks web usage: no security check, no subscription and no
        /// view, so every view-related method does nothing.
        /// </summary>
        protected Presenter()
        {
            _webUsage = true;
        }
        #endregion

        #region destructeurs
        /// <summary>
        /// Called when destruct
        /// </summary>
        ~Presenter()
        {
            Dispose(false);
        }
        #endregion 
        #region proprietes
        public bool IsClosingView
        {
            get
            {
                lock (_locker)
                {
                    return _isClosing;
                }
            }
        }

        public IView ViewInterface
        {
            get
            {
                return _viewInterface;
            }
        }

        public object Param
        {
            get
            {
                return _param;
            }
            set
            {
                _param = value;
                // Refresh failures from a null reference are ignored, so Param can be set before
                // the view or its dependencies exist.
                try
                {
                    Refresh();
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        /// <summary>
        /// Gets the view of generic type T linked to this presenter instance
        /// </summary>
        protected T View
        {
            get
            {
                return _viewInterface;
            }
        }

        /// <summary>
        /// Gets the View action to perform when web usage is used
        /// </summary>
        protected bool WebUsage
        {
            get
            {
                return _webUsage;
            }
            set
            {
                _webUsage = value;
            }
        }
        #endregion

        #region methodes
        /// <summary>
        /// Gets permissions depending on the context.
        /// </summary>
        /// <param name="permissions">The list of permissions to check</param>
        /// <param name="context">The context related to action</param>
        /// <returns>Dictionary which associate a permission to a boolean authorization</returns>
        public virtual Dictionary<int, bool> GetPermissions(IEnumerable<int> permissions, object context)
        {
            return null;
        }

        /// <summary>
        /// Shows View(regarding of <see cref="ViewMode"/> mode) linked to this presenter
        /// </summary>
        /// <param name="mode">Mode REF for the view</param>
        /// <param name="parent">Parent View calling this view</param>
        public virtual void ShowView(ViewMode mode, IView parent = null)
        {
            if (!WebUsage && View != null)
            {
                View.Show(mode, parent);
            }
        }

        public void ShowDockContent(object dockPanel)
        {
            if (!WebUsage && View != null)
            {
                View.ShowDockContent(dockPanel);
            }
        }

        /// <summary>
        /// Refresh View 
        /// </summary>
        public virtual void Refresh()
        {
            if (!WebUsage && View != null)
            {
                View.SetViewAuthorization(GetUserLevel());
            }
        }

        public void CheckAndExecuteOnViewReady()
        {
            try
            {
                // No ready callback runs while this view or all views are closing. Any exception,
                // including a null ViewManager, is logged as a warning and not rethrown.
                if (ViewManager.LayoutManager.IsClosingAllViews || _isClosing)
                {
                    return;
                }

                OnViewReady();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".OnViewReady : " + ex.Message);
            }
        }

        public virtual void OnViewReady()
        {

        }

        public void ResetParam()
        {
            _param = null;
        }

        

        /// <summary>
        /// Get Persistance data from the selected view
        /// </summary>
        /// <param name="formName"></param>
        /// <returns></returns>
        public virtual AtomPersistenceData GetPersistenceData(string formName)
        {
            return null;
        }

        /// <summary>
        /// Remove Persistance data for the selected view
        /// </summary>
        /// <param name="formName"></param>
        public virtual void RemovePersistenceData(string formName)
        {
        }

        /// <summary>
        /// Implementation of dispose fonction off interface <see cref="IDisposable"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // code added to change dispose model
            GC.SuppressFinalize(this);
        }

        public virtual void CloseView()
        {
            try
            {
                if (!WebUsage)
                {
                    lock (_locker)
                    {
                        // This flag is set under the lock before teardown, so IsClosingView reads
                        // true while the view is shutting down.
                        _isClosing = true;
                    }

                    // Unsubscribing first stops messages from reaching a presenter that is half
                    // torn down.
                    UnsubscribeForAllMvpMsg();
                    //modified to force save the current config when the view closing before others views
                    if (ViewManager.MainPresenter != null)
                    {
                        if (ViewInterface != null)
                        {
                            // Saved data for this view name is removed through the main presenter
                            // before the view closes.
                            ViewManager.MainPresenter.RemovePersistenceData(ViewInterface.ViewName);
                        }
                    }

                    ViewManager.RemoveListPresenter(this);

                    if (View != null)
                    {
                        View.CloseView();
                    }
                }

                //le componant lifecycle est stoppé par le systeme. remplacement de l'ancienne méthode dispose
                Kernel.ReleaseComponent(this);
            }
            finally
            {
                lock (_locker)
                {
                    // The closing flag is reset even when teardown throws, so IsClosingView is
                    // true only during CloseView.
                    _isClosing = false;
                }
            }
        }

        /// <summary>
        /// Registers the specified view in this presenter.
        /// </summary>
        /// <param name="myView"></param>
        public void RegisterView(IView myView)
        {
            // The cast throws InvalidCastException if the view is not of type T.
            _viewInterface = (T)myView;
        }

        public void ViewFormActivated(ObjectEventArgs e)
        {
            if (ViewManager != null)
            {
                IPresenter mainPres = ViewManager.MainPresenter;
            }
        }

        public void ViewFormDeActivate(ObjectEventArgs e)
        {
            if (ViewManager != null)
            {
                IPresenter mainPres = ViewManager.MainPresenter;
            }
        }

        public virtual bool ViewCanClose()
        {
            return true;
        }

        public void ViewCloseAsked()
        {
            if (!WebUsage)
            {
                CloseView();
            }
        }

        public void ViewLoadOption()
        {
            if (!WebUsage && ViewManager != null && ViewManager.MainPresenter != null)
            {
                // The data is read from ViewManager, but the guard above only requires that a
                // MainPresenter exists.
                AtomPersistenceData persistenceData = ViewManager.GetPersistenceData(ViewInterface.ViewName);

                // BeforeLoadViewOptions is always called, even with null data. The view loads its
                // options before the presenter does.
                BeforeLoadViewOptions(persistenceData);

                if (persistenceData != null)
                {
                    ViewInterface.LoadOptions(persistenceData);
                    LoadOptions(persistenceData);
                }
            }
        }

        /// <summary>
        /// Load the data for the selected view from Persistance data
        /// </summary>
        /// <param name="persistenceData"></param>
        public virtual void LoadOptions(AtomPersistenceData persistenceData)
        {
        }

        /// <summary>
        /// Check if the message review action key has been disabled
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual bool IsHiddenConfirmationMessage(string key)
        {
            return false;
        }

        /// <summary>
        /// Save the disabled message review action
        /// </summary>
        /// <param name="key"></param>
        public virtual void SaveHiddenConfirmationMessage(string key)
        {
        }

        /// <summary>
        /// Before loading the view forms send persistance data
        /// </summary>
        /// <param name="persistenceData"></param>
        public virtual void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
        }

        public virtual bool CanSwitchLayout()
        {
            return true;
        }

        #endregion

        #region IDialogService
        /// <summary>
        /// Display a modal popup with specified <paramref name="message" />
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message">The message</param>
        /// <param name="msgType"></param>
        /// <param name="key">The key param will be used as key for the local storage of the don't ask me again checkbox.</param>
        /// <param name="owner">The owner param is the View that will be the centered parent</param>
        public void DisplayMessage(string title, string message, ViewMessageType msgType, string key = null, IView owner = null)
        {
            // In web usage View is null, so these dialog methods throw there.
            View.DisplayMessage(title, message, msgType, key, owner);
        }

        /// <summary>
        /// Shows the confirmation message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="callbackResponse">The callback response.</param>
        /// <param name="icon">0 error 1 question 2 warning 3 info </param>
        /// <param name="title">The title.</param>
        /// <param name="key">The key param will be used as key for the local storage of the don't ask me again checkbox.</param>
        public void ShowConfirmationMessage(string message, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string key = null)
        {
            View.ShowConfirmationMessage(message, callbackResponse, icon, title, key);
        }

        /// <summary>
        /// Shows the confirmation message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="btYesText">The Bouton YES label</param>
        /// <param name="btNoText">The Bouton No label</param>
        /// <param name="callbackResponse">The callback response.</param>
        /// <param name="icon">0 error 1 question 2 warning 3 info </param>
        /// <param name="title">The title.</param>
        /// <param name="key">The key param will be used as key for the local storage of the don't ask me again checkbox.</param>
        /// <param name="focusNoButton">Focus on the default No button when the form is shown</param>
        public void ShowConfirmationMessage(string message, string btYesText, string btNoText, Action<bool> callbackResponse, int icon = 32, string title = "Confirmation", string key = null, bool focusNoButton = false)
        {
            View.ShowConfirmationMessage(message, btYesText, btNoText, callbackResponse, icon, title, key, focusNoButton);
        }

        /// <summary>
        /// Display a modal popup to confirm an action with the reponse of the user
        /// </summary>
        /// <param name="message">Message displayed in the textbox</param>
        /// <param name="buttonNames">String array of button names</param>
        /// <param name="callbackResponse">A ConfirmationDialogResult object containing the button clicked and the 'Do not Ask me anymore ' checkbox status</param>
        public void ShowConfirmationMessage3Buttons(string message, string[] buttonNames, Action<ConfirmationDialogResult> callbackResponse, int icon = 32, string title = "Confirmation", string key = null)
        {
            View.ShowConfirmationMessage3Buttons(message, buttonNames, callbackResponse, icon, title, key);
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Finalizer calls pass false and do nothing, so kernel and bus cleanup only happen in
            // an explicit Dispose.
            if (!WebUsage)
            {
                if (disposing)
                {
                    UnsubscribeForAllMvpMsg();
                    if (View != null)
                    {
                        IView view = View;
                        // The field is cleared before the release, so View is null from then on.
                        _viewInterface = null;

                        Kernel.ReleaseComponent(view);
                    }                    
                }
            }
        }

        /// <summary>
        /// Gets the user level.
        /// </summary>
        /// <returns>Value of the user level</returns>
        protected virtual MvpUserLevel GetUserLevel()
        {
            return MvpUserLevel.User;
        }

        protected ThemeStyle GetViewTheme()
        {
            ITheme viewTheme = View as ITheme;

            if (viewTheme == null)
            {
                // Views that do not implement ITheme report ThemeStyle.None.
                return ThemeStyle.None;
            }

            return viewTheme.Theme;
        }

        #endregion
    }
}
