using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;
using Atom.Core;
using Atom.Mvp.Wpf.Controls;
using Atom.Mvp.Wpf.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Base class for all Wpf views
    /// </summary>
    public class ViewBaseWpf : System.Windows.Controls.UserControl, IViewBaseWpf
    {
        /// <summary>
        /// Stays null until the first RenderWindow and for docked views. The window-related setters
        /// below store their value first and push it only when a window exists. RenderWindow copies
        /// the stored values when it builds the window.
        /// </summary>
        private System.Windows.Window _viewWindow;
        /// <summary>
        /// Docking content if the view is dockable
        /// </summary>
        private ContentItem _dockableContent = null;
        /// <summary>
        /// Presenter associated with the view
        /// </summary>
        private Atom.Mvp.IPresenter _presenter;
        /// <summary>
        /// True if the close has been asked by the presenter
        /// </summary>
        private bool _isCloseAskedByPresenter = false;
        /// <summary>
        /// True if the view is closing
        /// </summary>
        private volatile bool _onClosing = false;
        
        /// <summary>
        /// True if window must be top most
        /// </summary>
        private bool _topMost;
        /// <summary>
        /// Caption for the window
        /// </summary>
        private string _title;
        /// <summary>
        /// WindowStartupLocation
        /// </summary>
        private System.Windows.WindowStartupLocation _windowStartupLocation;
        /// <summary>
        /// Window state
        /// </summary>
        private System.Windows.WindowState _windowState;
        /// <summary>
        /// Window resize mode
        /// </summary>
        private System.Windows.ResizeMode _resizeMode;
        /// <summary>
        /// If true, the view is 'read only'
        /// </summary>
        private bool _readOnlyView;
        /// <summary>
        /// True if LoadOptions is called
        /// </summary>
        private bool _isLoadingOptions;
        /// <summary>
        /// True if view is loaded (can be used by presenter)
        /// </summary>
        private bool _isViewLoaded;
        /// <summary>
        /// Window Style
        /// </summary>
        private System.Windows.WindowStyle _windowStyle = System.Windows.WindowStyle.SingleBorderWindow;

        /// <summary>
        /// Basic constructor
        /// </summary>
        public ViewBaseWpf() : base() 
        {
            // Removed again in DisposeEventsDelegate. WPF raises Loaded each time the control
            // enters a visual tree, so Load can fire more than once.
            this.Loaded += OnViewLoaded;
            // UserControl is not focusable by default, so without this the view itself could not
            // take keyboard focus.
            this.Focusable = true;
        }

        /// <summary>
        /// The finalizer passes false, so the disposing branch is skipped and no Dispatcher or
        /// Application call is made from the finalizer thread.
        /// </summary>
        ~ViewBaseWpf()
        {
            Dispose(false);
        }

        /// <summary>
        /// Load event on a view triggered after the constructor & assignation of the presenter
        /// </summary>
        public event EventHandler Load;
        /// <summary>
        /// Is triggered when the view is loaded
        /// </summary>
        public event EventHandler Shown
        {
            add { }
            remove { }
        }
        /// <summary>
        /// Is triggered when the window close button is hit
        /// </summary>
        public event EventHandler Closing
        {
            add { }
            remove { }
        }

        /// <summary>
        /// True if view is in loading mode
        /// </summary>
        public bool IsLoadingOptions => _isLoadingOptions;

        /// <summary>
        /// Presenter associated with the view
        /// </summary>
        public IPresenter Presenter => _presenter;

        /// <summary>
        /// TopMost property
        /// </summary>
        public bool TopMost
        {
            get
            {
                return _topMost;
            }

            set
            {
                // The value is kept even when no window exists yet, so a later RenderWindow
                // applies it.
                _topMost = value;
                if (this.ViewWindow != null)
                    this.ViewWindow.Topmost = value;
            }
        }
        /// <summary>
        /// Unique view name used to get the view from the view factory
        /// </summary>
        public string ViewName
        {
            get { return this.Name; }
            set
            {
                this.Name = value;
                // This needs a registered presenter: setting ViewName before RegisterPresenter
                // throws NullReferenceException. Setting TabText goes through this same path.
                this.Presenter.ViewLoadOption();
            }
        }
        /// <summary>
        /// Name displayed on a tabulated view
        /// </summary>
        public string TabText
        {
            get { return this.ViewName; }
            set{this.ViewName = value;}
        }
        /// <summary>
        /// Container dispatcher
        /// </summary>
        public Dispatcher ViewDispatcher => this.Dispatcher;
        /// <summary>
        /// Window Title
        /// </summary>
        public string Title
        {
            get
            { return _title; }
            set
            {
                _title = value;
                // A null or empty title is stored but not pushed, so the current caption stays. A
                // window takes precedence over dock content.
                if (!string.IsNullOrEmpty(value))
                {
                    if (this.ViewWindow != null)
                        this.ViewWindow.Title = value;
                    else if (_dockableContent != null)
                        _dockableContent.Caption = value;
                }
            }
        }
        /// <summary>
        /// WindowStartupLocation
        /// </summary>
        public System.Windows.WindowStartupLocation WindowStartupLocation
        {
            get
            { return _windowStartupLocation; }
            set
            {
                _windowStartupLocation = value;
                if (this.ViewWindow != null)
                    this.ViewWindow.WindowStartupLocation = value;
            }
        }
        /// <summary>
        /// Window State
        /// </summary>
        public System.Windows.WindowState WindowState
        {
            get
            { return _windowState; }
            set
            {
                _windowState = value;
                if (this.ViewWindow != null)
                    this.ViewWindow.WindowState = value;
            }
        }
        /// <summary>
        /// Window ResizeMode
        /// </summary>
        public System.Windows.ResizeMode ResizeMode
        {
            get
            { return _resizeMode; }
            set
            {
                _resizeMode = value;
                if (this.ViewWindow != null)
                    this.ViewWindow.ResizeMode = value;
            }
        }
        /// <summary>
        /// Window Style
        /// </summary>
        public System.Windows.WindowStyle WindowStyle
        {
            get
            { return _windowStyle; }
            set
            {
                _windowStyle = value;
                if (this.ViewWindow != null)
                    this.ViewWindow.WindowStyle = value;
            }
        }
        /// <summary>
        /// Allow to set the view to read only mode
        /// </summary>
        public bool ReadOnlyView
        {
            get { return _readOnlyView; } set{if(_readOnlyView != value)_readOnlyView = value;}
        }
        /// <summary>
        /// Will the app shutdown when the dialog closes?
        /// </summary>
        public bool CanShutDownApp { get; set; }
        /// <summary>
        /// Window containing the view
        /// </summary>
        public System.Windows.Window ViewWindow => _viewWindow;
        /// <summary>
        /// Render mode of the view
        /// <para>Refer to atomvp.chm for details</para>
        /// </summary>
        public ViewMode OpenViewMode { get; private set; }
        /// <summary>
        /// True if view is loaded
        /// </summary>
        public bool IsViewLoaded => _isViewLoaded;
        /// <summary>
        /// Scale factor of the DPI of the display
        /// </summary>
        public float DpiScaleFactor { get => throw new NotSupportedException(); }
        /// <summary>
        /// Dockable content of the view if the view is dockable
        /// </summary>
        protected ContentItem DockableContent => _dockableContent;

        /// <summary>
        /// Allow to focus the dock panel if the view is shown in a document panel
        /// </summary>
        public void ActiveContent()
        {
            // The view must already be docked. The layout manager is used without a null check,
            // and Invoke blocks until activation has run on its dispatcher.
            DockLayoutManager lm = LayoutItemsHelper.GetDockLayoutManager(DockableContent);
            lm.Dispatcher.Invoke(() => lm.Activate(DockableContent));
        }
        /// <summary>
        /// Set the permissions on a view
        /// </summary>
        /// <param name="permissions"></param>
        public virtual void SetPermissions(Dictionary<int, bool> permissions)
        {
            
        }
        /// <summary>
        /// Display a modal warning message, not available with WPF
        /// </summary>
        public void DisplayWarningMessage(string title, string msg, int defaultWidth,
            int defaultHeight)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Open a window to display a text report with copy to clipboard and close button
        /// </summary>
        /// <param name="title">Title of the window</param>
        /// <param name="buttonText">Text of the bottom button</param>
        /// <param name="logs">Text to display, it will be word wrapped so no line return required</param>
        /// <param name="defaultWidth">Default width of the window</param>
        /// <param name="defaultHeight">Default height of the window</param>
        public void DisplayReport(string title, string buttonText, string logs, int defaultWidth = 600, int defaultHeight = 400)
        {
            // Every exception is swallowed, so a report that cannot be built or shown fails
            // silently.
            try
            {
                // ShowDialog is modal, so the caller stays blocked until the report window is
                // closed.
                Dispatcher.Invoke(() =>
                {
                    Atom.Mvp.Wpf.Views.DisplayReportBox dialog = new Views.DisplayReportBox(title, buttonText, logs, defaultWidth, defaultHeight);
                    dialog.ShowDialog();
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Show the view according to the specified OpenViewMode.
        /// <para>The OpenViewMode is used by the ViewManager to save the position & size of the view
        /// when closing the view, also there is two different modes for dockable views, DockContent
        /// and TabDocument.</para>
        /// </summary>
        /// <param name="mode">Mode of the view</param>
        /// <param name="parent">Parent view, used as owner of a modal window</param>
        public void Show(ViewMode mode, IView parent = null)
        {
            // The mode is recorded before rendering because CloseViewDelegate uses it to decide
            // whether options are saved. ViewMode.DockableContent matches no case, so only the
            // mode is recorded for it.
            OpenViewMode = mode;
            switch (mode)
            {
                case ViewMode.Normal:
                    // RenderWindow touches WPF objects directly, so Show must be called on the
                    // view's UI thread.
                    RenderWindow();
                    // The window is queued with InvokeAsync, so Show returns before it appears.
                    this.ViewDispatcher.InvokeAsync(() =>
                    {
                        ViewWindow.Show();
                    });
                    break;
                case ViewMode.Dialog:
                    RenderWindow();
                    // The owner is only taken from a parent that is a ViewBaseWpf with a window.
                    // It is never set when RenderWindow already assigned one for CenterOwner.
                    if (parent != null && ViewWindow != null && ViewWindow.Owner == null)
                        ViewWindow.Owner = (parent as ViewBaseWpf)?.ViewWindow;
                    // Invoke blocks until the modal window closes.
                    this.ViewDispatcher.Invoke(() => { return ViewWindow.ShowDialog(); });
                    break;
                case ViewMode.AllwaysOnTop:
                    RenderWindow();
                    // This is set after RenderWindow so the setter reaches the window that now
                    // exists. _topMost stays true for later renders.
                    TopMost = true;
                    this.ViewDispatcher.InvokeAsync(() =>
                    {
                        ViewWindow.Show();
                    });
                    break;
                case ViewMode.Modal:
                    RenderWindow();
                    // Shown modally like WindowModal, but no parent owner is assigned here.
                    this.ViewDispatcher.Invoke(() => { return ViewWindow.ShowDialog(); });
                    break;
            }
        }

        /// <summary>
        /// Automatically called by the view factory
        /// </summary>
        public void CloseView()
        {
            // The flag must be set before closing so that OnViewClosing and the dock CloseCommand
            // do not call back into Presenter.ViewCloseAsked. Send priority with Invoke runs the
            // close synchronously, ahead of other queued work.
            _isCloseAskedByPresenter = true;
            base.Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(CloseViewDelegate), null);
        }

        /// <summary>
        /// Allow to bind a view to an existing dock control.
        /// <para>For WPF Only!</para>
        /// </summary>
        /// <param name="dockPanel">Instance of an AtomDockDx</param>
        public void ShowDockContent(object dockPanel)
        {
            OpenViewMode = ViewMode.DockableContent;
            // The type test already rejects null. Anything other than an AtomDockDx only records
            // the mode.
            if (dockPanel != null && dockPanel is AtomDockDx)
            {
                RenderDock((AtomDockDx)dockPanel);
            }
            else
            {
                Show(ViewMode.DockableContent);
            }
        }

        /// <summary>
        /// Dock the view in the dock control
        /// </summary>
        /// <param name="viewDockState"></param>
        public void DockViewAtPosition(ViewDockState viewDockState)
        {
            // Only docked views with a known state move. States not listed below leave
            // DockType.None.
            if (_dockableContent != null && this.OpenViewMode == ViewMode.DockableContent && viewDockState != ViewDockState.Unknown)
                {
                    DockType dt = DockType.None;
                    switch (viewDockState)
                    {
                        case ViewDockState.DockLeft:
                        case ViewDockState.DockedLeftChildRow1:
                            dt = DockType.Left;
                            break;
                        case ViewDockState.DockRight:
                        case ViewDockState.DockedRightChildRow1:
                            dt = DockType.Right;
                            break;
                        case ViewDockState.DockedBottomChildRow1:
                        case ViewDockState.DockBottom:
                            dt = DockType.Bottom;
                            break;
                        case ViewDockState.DockedTopChildRow1:
                        case ViewDockState.DockTop:
                            dt = DockType.Top;
                            break;
                        case ViewDockState.Document:
                            dt = DockType.Fill;
                            break;
                    }

                    DockLayoutManager dlm = LayoutItemsHelper.GetDockLayoutManager(_dockableContent);
                    if (dlm != null)
                    {
                        // The target is found by its name, so the layout must contain an item
                        // called MAIN_DOC_GROUP.
                        dlm.DockController.Dock(_dockableContent, dlm.GetItem(LayoutManagerWpf.MAINDOCGROUP), dt);
                    }
                }
        }

        /// <summary>
        /// Called when you load options, use a temporary XmlDocument to load options and then
        /// recover them from {AtomPersistenceData.DataContent.Load()}
        /// <para>Don't forget to use <see cref="BeginLoadOptions()">BeginLoad()</see> before loading
        /// persisted data and to use <see cref="EndLoadOptions()">EndLoad()</see> after loading persisted data.</para>
        /// <example>
        /// <code>
        /// public override void LoadOptions(AtomPersistenceData data)
        /// {
        ///     BeginLoad();
        ///     if (data != null)
        ///     {
        ///         if (!string.IsNullOrEmpty(data.DataContent))
        ///         {
        ///             System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        ///             doc.Load(data.DataContent);
        ///             if(!string.IsNullOrEmpty(data.GlobalId))
        ///                 MyGlobalId = data.GlobalId;
        ///         }
        ///     }
        ///     EndLoad();
        /// }
        /// </code>>
        /// </example>
        /// </summary>
        /// <param name="data">Persistence data to load, if null you must set default options</param>
        public virtual void LoadOptions(Atom.Core.Persistence.AtomPersistenceData data)
        {

        }

        /// <summary>
        /// Display a message box with his icon according to the msgType
        /// </summary>
        /// <param name="title">Title of a message box or message of a flyout alert</param>
        /// <param name="message">Message content of a messagebox or uppper title of a flyout alert</param>
        /// <param name="msgType">Icon type</param>
        /// <param name="key">Unused for WPF</param>
        /// <param name="owner">Owner</param>
        public virtual void DisplayMessage(string title, string message, ViewMessageType msgType, string key = null, IView owner = null)
        {
            // BeginInvoke returns before the box is shown, so the caller cannot wait for it to be
            // dismissed.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Message types not mapped below show no icon.
                MessageBoxImage messageImage = MessageBoxImage.None;
                switch (msgType)
                {
                    case ViewMessageType.Info:
                        messageImage = MessageBoxImage.Information;
                        break;
                    case ViewMessageType.Warning:
                        messageImage = MessageBoxImage.Warning;
                        break;
                    case ViewMessageType.Error:
                        messageImage = MessageBoxImage.Error;
                        break;
                }
                Window parent = this._viewWindow;
                // The owner parameter only counts when it is a Window. Otherwise the view's own
                // window is used, and with neither the box has no owner.
                Window ownerWindow = owner as Window;
                if (ownerWindow is not null)
                    parent = ownerWindow;
                if (parent != null)
                    MessageBox.Show(parent, message, title, MessageBoxButton.OK, messageImage);
                else
                    MessageBox.Show(message, title, MessageBoxButton.OK, messageImage);
            }));
        }

        /// <summary>
        /// Set the role of the view by the MVP backbone, this can be a fixed role
        /// or the current role of the user (see the 2.1 documentation)
        /// <param name="userLevel">User authorization level</param>
        /// </summary>
        public virtual void SetViewAuthorization(MvpUserLevel userLevel)
        {
        }

        /// <summary>
        /// Associate a presenter with the view
        /// </summary>
        /// <param name="myPresenter">The parent of your view</param>
        public void RegisterPresenter(Atom.Mvp.IPresenter myPresenter)
        {
            // This must run before ViewName or TabText is set, because those setters call into the
            // presenter.
            _presenter = myPresenter;
            // Bindings in the view resolve against the presenter once its constructor and first
            // refresh have ended: a bound command asks its CanExecute at once, and that reads the
            // fields the derived presenter sets.
            base.Dispatcher.BeginInvoke(new Action(() => base.DataContext = myPresenter));
        }

        /// <summary>
        /// Able you to creae a custom persistence data
        /// </summary>
        public virtual Atom.Core.Persistence.AtomPersistenceData SaveOptions()
        {
            // The default is null. CloseViewDelegate passes this result on when it saves window
            // options.
            return default(Atom.Core.Persistence.AtomPersistenceData);
        }

        /// <summary>
        /// Show/Hides an hourglass
        /// </summary>
        /// <param name="enabled"></param>
        public void SetWaitCursor(bool enabled)
        {
            if (enabled)
            {
                this.Cursor = Cursors.Wait;
            }
            else
            {
                // Null lets the cursor inherit again. Only this control's cursor changes.
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Called automatically by the framework, create a docking content if the view is docking
        /// </summary>
        /// <param name="layoutContent"></param>
        public ContentItem CreateDockableContent(ContentItem layoutContent)
        {
            // A supplied item is reused. Null creates one through DockContentFactory, named after
            // ViewName.
            _dockableContent = layoutContent;
            if(_dockableContent == null)
            {
                _dockableContent = DockContentFactory();
                _dockableContent.Name = ViewName;
            }
            // re-set alignment because GridControl does not have the default values
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            // NaN means auto size, so the view fills the panel instead of keeping a fixed design
            // size.
            this.Height=double.NaN;
            this.Width=double.NaN;
            this.DockableContent.Content = this;
            // Unlike the Title setter, this copies a null or empty title as well.
            this.DockableContent.Caption = Title;
            SetTheme();
            this.DockableContent.ClosingBehavior = ClosingBehavior.ImmediatelyRemove;
            // A user close marks _onClosing and asks the presenter. A close started by CloseView
            // skips the presenter so the close does not loop.
            this.DockableContent.CloseCommand = new RelayCommand((_)=> 
            {
                _onClosing = true;
                if (!_isCloseAskedByPresenter)
                    this.Presenter.ViewCloseAsked();
            });

            return this.DockableContent;
        }

        /// <summary>
        /// Call it if you want to trigger a localized text refresh on your views, it will automatically
        /// refresh controls tagged with {Localize} markup extension
        /// </summary>
        public void RefreshLocalization()
        {
            _ = Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// Dispose the view
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Cleanup is done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Display the confirmation message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="callbackResponse"></param>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="key">Key of the messagebox</param>
        public virtual void ShowConfirmationMessage(string message, Action<bool> callbackResponse, int icon = 0x20, string title = "Confirmation", string key = null)
        {
            bool res;

            try
            {
                res = false;

                // Invoke blocks until the box closes. The callback then runs on the caller's
                // thread, not the UI thread.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // icon is cast straight to MessageBoxImage: the default 0x20 is
                    // MessageBoxImage.Question.
                    if (_viewWindow != null)
                        res = (MessageBox.Show(_viewWindow, message, title, MessageBoxButton.YesNo, (MessageBoxImage)icon) == MessageBoxResult.Yes);
                    else
                        res = (MessageBox.Show(message, title, MessageBoxButton.YesNo, (MessageBoxImage)icon) == MessageBoxResult.Yes);
                }));

                // Only ObjectDisposedException is swallowed, including one thrown from the
                // callback. Other exceptions propagate.
                if (callbackResponse != null)
                {
                    callbackResponse(res);
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }


        /// <summary>
        /// Display the confirmation message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="btYesText">Affiché dans le bouton oui</param>
        /// <param name="btNoText">Affiché dans le bouton non</param>
        /// <param name="callbackResponse"></param>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="key">Key of the messagebox</param>
        public virtual void ShowConfirmationMessage(string message, string btYesText, string btNoText, Action<bool> callbackResponse, int icon = 0x20, string title = "Confirmation", string key = null, bool focusNoButton = false)
        {
            throw new NotSupportedException("Confirmation with cancel mode not available with WPF for now.");
        }


        /// <summary>
        /// Display the confirmation message with 3 buttons
        /// </summary>
        /// <param name="message"></param>
        /// <param name="buttonNames">l'utilisateur peut définir les noms de ses boutons, il faut cependant en définir 3, si null ou pas 3 noms de boutons, les boutons ["Yes", "No", "Cancel"] seront utilisés par défaut</param>
        /// <param name="callbackResponse"></param>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="key"></param>
        public virtual void ShowConfirmationMessage3Buttons(string message, string[] buttonNames, Action<ConfirmationDialogResult> callbackResponse,
            int icon = 32, string title = "Confirmation", string key = null)
        {
            ConfirmationDialogResult res;

            try
            {
                // Cancel is kept when the dialog is closed without pressing a button.
                res = ConfirmationDialogResult.Other;

                // Anything but exactly three names falls back to the defaults: for example, two
                // names give Yes, No and Cancel.
                if (buttonNames == null || buttonNames.Length != 3)
                    buttonNames = new string[] { "Yes", "No", "Cancel" };

                this.Dispatcher.Invoke((Action)(() =>
                {
                    MessageBoxResult msgRes = MessageBoxResult.None;

                    // Each command writes the pressed button into msgRes, which is read after
                    // ThemedMessageBox.Show returns. The third button is the cancel button.
                    IEnumerable<DevExpress.Mvvm.UICommand> commands = new List<DevExpress.Mvvm.UICommand>()
                    {
                        new DevExpress.Mvvm.UICommand() {
                            Id = buttonNames[0],
                            Caption = buttonNames[0],
                            AllowCloseWindow = true,
                            Command = new RelayCommand((_) =>
                            {
                                msgRes = MessageBoxResult.Yes;
                            })
                        },
                        new DevExpress.Mvvm.UICommand() {
                            Id = buttonNames[1],
                            Caption = buttonNames[1],
                            AllowCloseWindow = true,
                            Command = new RelayCommand((_) =>
                            {
                                msgRes = MessageBoxResult.No;
                            })
                        },
                        new DevExpress.Mvvm.UICommand() {
                            Id = buttonNames[2],
                            Caption = buttonNames[2],
                            AllowCloseWindow = true,
                            Command = new RelayCommand((_) =>
                            {
                                msgRes = MessageBoxResult.Cancel;
                            }),
                            IsCancel = true
                        }
                    };

                    if (_viewWindow != null)
                        DevExpress.Xpf.Core.ThemedMessageBox.Show(commands, _viewWindow, title, new System.Windows.Controls.TextBlock { Text = message }, MessageBoxImage.Question);
                    else
                        DevExpress.Xpf.Core.ThemedMessageBox.Show(commands, null, title, new System.Windows.Controls.TextBlock { Text = message }, MessageBoxImage.Question);

                    // Cancel or no button leaves res at ConfirmationDialogResult.Other.
                    switch (msgRes)
                    {
                        case MessageBoxResult.Yes:
                            res = ConfirmationDialogResult.Yes;
                            break;
                        case MessageBoxResult.No:
                            res = ConfirmationDialogResult.No;
                            break;
                    }

                }));

                if (callbackResponse != null)
                {
                    callbackResponse(res);
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void ShowUserProofWarningBox(string title, string message, Action<bool> callbackResponse)
        {
        }


        /// <summary>
        /// Implement it if you can set the theme, use the ThemeChooser to know the
        /// current theme
        /// </summary>
        public virtual void SetTheme()
        {
        }

        /// <summary>
        /// Display an inputbox
        /// </summary>
        /// <param name="title">Title of the input box</param>
        /// <param name="inputQuestion">Question above the inputtext</param>
        /// <param name="defaultInput">if not empty, prefill the inputbox with a default value</param>
        /// <param name="callbackResponse">Function called when user is done</param>
        public virtual void ShowInputBox(string title, string inputQuestion, string defaultInput, Action<bool, string> callbackResponse)
        {
            bool res;
            string value;

            try
            {
                res = false;
                value = string.Empty;
                // Invoke blocks until the input box closes. Every exception is swallowed,
                // including one thrown from callbackResponse.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    SimpleInputBox inputBox = new SimpleInputBox(title, inputQuestion, defaultInput);
                    // A null DialogResult, as when the box is closed from its title bar, counts as
                    // cancel. The value then stays an empty string.
                    if (inputBox.ShowDialog().GetValueOrDefault())
                    {
                        res = true;
                        value = inputBox.InputValue;
                    }
                }));

                if (callbackResponse != null)
                {
                    callbackResponse(res, value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Display an inputbox with a TextBox and a button to open a file picker to get a file path, not available with WPF
        /// </summary>
        /// <param name="title">Title of the input box</param>
        /// <param name="inputQuestion">Question above the inputtext</param>
        /// <param name="defaultInput">if not empty, prefill the inputbox with a default value</param>
        /// <param name="callbackResponse">Function called when user is done</param>
        public virtual void ShowInputBoxWithFilePathSelection(string title, string inputQuestion, string defaultInput, Action<bool, string, string> callbackResponse)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Call it before loading options
        /// </summary>
        protected void BeginLoadOptions()
        {
            // Nothing resets this flag automatically, so EndLoadOptions must still be reached when
            // loading fails.
            _isLoadingOptions = true;
        }

        /// <summary>
        /// Call it after loading options
        /// </summary>
        protected void EndLoadOptions()
        {
            _isLoadingOptions = false;
        }

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // With CanShutDownApp the whole application shuts down, and the event release
                // below is skipped.
                if(this.CanShutDownApp)
                {
                    Application.Current?.Shutdown();
                }
                else
                {
                    // release event
                    base.Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(DisposeEventsDelegate), null);
                }
            }
        }

        /// <summary>
        /// Close the current view
        /// </summary>
        /// <param name="arg"></param>
        protected virtual object CloseViewDelegate(object arg)
        {
            // False means the close came from code, not from the user. The window and dock item
            // are closed here. True means the user is already closing, so only options are saved.
            if (!_onClosing)
            {
                // Content is cleared at the end of this method, so a repeated CloseView does not
                // close the window twice.
                if (this._viewWindow != null && _viewWindow.Content != null)
                {
                    this._viewWindow.Close();
                }
                DockLayoutManager dlm = LayoutItemsHelper.GetDockLayoutManager((_dockableContent as BaseLayoutItem));
                if (dlm != null && dlm.DockController != null)
                {
                    dlm.DockController.Close((_dockableContent as BaseLayoutItem));
                    // Nulling it makes the second dock check below skip.
                    _dockableContent = null;
                }
            }
            else
            {
                // Docked views do not save options here.
                if (OpenViewMode != ViewMode.DockableContent)
                {
                    if (_presenter != null)
                        _presenter.ViewManager?.LayoutManager?.SaveGlobalPersistenceDataOptions(OpenViewMode, ViewName, SaveOptions());
                }
            }

            // This handles a user-started dock close, where the first branch did not close the
            // dock item.
            if (_dockableContent != null && _dockableContent.Content != null)
            {
                DockLayoutManager dlm = LayoutItemsHelper.GetDockLayoutManager((_dockableContent as BaseLayoutItem));
                if (dlm != null && dlm.DockController != null)
                {
                    dlm.DockController.Close((_dockableContent as BaseLayoutItem));
                    _dockableContent = null;
                }
            }

            // Detaching releases the view's parent, so a later RenderWindow does not throw for an
            // existing parent.
            if (this._viewWindow != null)
                this._viewWindow.Content = null;

            return null;
        }

        /// <summary>
        /// This function must be called from the UI thread to avoid unhandled exception.
        /// </summary>
        /// <param name="arg"></param>
        protected virtual object DisposeEventsDelegate(object arg)
        {
            // This mirrors the subscription in CreateWindow. Delegates with the same target and
            // method compare equal, so a new instance removes the old handler.
            if (this._viewWindow != null)
                this._viewWindow.Closing -= new CancelEventHandler(this.OnViewClosing);
            this.Loaded -= OnViewLoaded;

            return null;
        }

        /// <summary>
        /// Create a Window, it is virtual so you can create and use your own window instead of the default one,
        /// refer to atomvp.chm documentation.
        /// </summary>
        protected virtual void CreateWindow()
        {
            // RenderWindow only calls this while _viewWindow is null, so Closing is hooked once
            // per window.
            _viewWindow = WindowFactory();
            this._viewWindow.Closing += new System.ComponentModel.CancelEventHandler(this.OnViewClosing);
        }

        /// <summary>
        /// Factory for the window, it is virtual so you can create and use your own window instead of the default one,
        /// refer to atomvp.chm documentation.
        /// </summary>
        protected virtual System.Windows.Window WindowFactory()
        {
            return new System.Windows.Window();
        }

        /// <summary>
        /// Dock content Factory, it is virtual so you can create and use your own window instead of the default one,
        /// refer to atomvp.chm documentation.
        /// </summary>
        protected virtual ContentItem DockContentFactory()
        {
            return new DocumentPanel();
        }

        /// <summary>
        /// Create window and render view in it
        /// </summary>
        private void RenderWindow()
        {
            // A view that already sits in a window or dock panel cannot be put into a new window,
            // and this throws.
            if (this.Parent == null)
            {
                if (_viewWindow == null)
                    CreateWindow();
                if (_viewWindow != null)
                {
                    // The properties stored while no window existed are applied here.
                    _viewWindow.Topmost = TopMost;
                    if (!String.IsNullOrEmpty(Title))
                        _viewWindow.Title = Title;
                    this._viewWindow.WindowStartupLocation = this.WindowStartupLocation;
                    if (WindowStartupLocation == System.Windows.WindowStartupLocation.CenterOwner)
                        _viewWindow.Owner = ((ViewFactoryWpf)this.Presenter.ViewManager).MainWindow;
                    _viewWindow.WindowState = this.WindowState;
                    _viewWindow.ResizeMode = this.ResizeMode;
                    _viewWindow.WindowStyle = this.WindowStyle;
                    // The view's design size becomes the window size before the view is reset to
                    // NaN. A second render therefore gives the window a NaN size, which means auto
                    // size.
                    _viewWindow.Width = this.Width;
                    _viewWindow.Height = this.Height;
                    // re-set alignment because GridControl does not have the default values
                    this.HorizontalAlignment = HorizontalAlignment.Stretch;
                    this.VerticalAlignment = VerticalAlignment.Stretch;
                    this.Height = double.NaN;
                    this.Width = double.NaN;
                    // Content is assigned after sizing so that the view stretches to fill the
                    // window.
                    this._viewWindow.Content = this;
                    SetTheme();
                }
            }
            else
            {
                throw new System.NullReferenceException("Impossible d'injecter la vue dans une Window car elle possède déjà un parent.");
            }
        }

        /// <summary>
        /// Render view in the dock panel
        /// </summary>
        private void RenderDock(AtomDockDx atomDock)
        {
            // The first call creates the dock item and fills the AtomDockDx panel with it. Later
            // calls only reactivate it. With no MainDock, the Dock call is skipped but the item is
            // still marked active.
            if (DockableContent == null)
            {
                CreateDockableContent(null);
                atomDock.MainDock?.DockController.Dock(_dockableContent, atomDock.DockPanel, DockType.Fill);
                _dockableContent.IsActive = true;
            }
            else
            {
                _dockableContent.IsActive = true;
            }
        }

        /// <summary>
        /// Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Load is raised before _isViewLoaded is set, so Load handlers still see IsViewLoaded
            // as false.
            if (this.Load != null)
            {
                this.Load(this, System.EventArgs.Empty);
            }
            _isViewLoaded = true;
        }

        /// <summary>
        /// Call when view is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is cancelled first, then the presenter is asked. If the presenter calls
            // CloseView synchronously, _isCloseAskedByPresenter becomes true and the close goes
            // ahead. Otherwise the window stays open.
            _onClosing = true;
            if (!_isCloseAskedByPresenter)
            {
                e.Cancel = true;
                this.Presenter.ViewCloseAsked();
                if (_isCloseAskedByPresenter)
                {
                    e.Cancel = false;
                }
            }
        }
    }
}
