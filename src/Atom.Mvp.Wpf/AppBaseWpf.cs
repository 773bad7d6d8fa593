/*
 * WPF application base that holds the app's configuration record and drives startup and shutdown.
 * Setting Infos copies its app id, release date, license flags, name, manufacturer and
 * data-directory type into the static AtomSecurity and PathTools settings. ViewManager and Kernel
 * read straight from that record, so Infos must be set before startup or before either is used.
 * OnStartup stores the command-line arguments and hands the instance to AppStarter, and OnExit
 * releases the model component and disposes the kernel. The empty virtual methods are hooks a
 * derived application can override.
 */
namespace Atom.Mvp.Wpf
{
    #region using

    using Atom.Core;

    #endregion using

    #region using

    using System;
    using System.Windows;
    using Atom.Mvp.Factory;
    using Atom.Mvp.Wpf.Views;
    using Atom.Mvp.Wpf.Views.Interfaces;
    using Atom.Core.Listener;
    using Atom.Core.Security;
    using Castle.Core;
    using Castle.MicroKernel;
    using Castle.MicroKernel.Registration;
    using System.Threading;

    #endregion using

    /// <summary>
    /// Manageview application
    /// </summary>
    public class AppBaseWpf : Application, IApp
    {
        /// <summary>
        /// Configuration record for the running app; it stays null until Infos is assigned.
        /// </summary>
        private AppData _infos;

        /// <summary>
        /// Set only by EnableUnitTestMode and never cleared; InitIocBase reads it to skip
        /// registering the security view.
        /// </summary>
        private bool _isUnitTestMode;

        /// <summary>
        /// Get Infos
        /// </summary>
        public AppData Infos
        {
            get
            {
                return this._infos;
            }
            protected set
            {
                this._infos = value;
                // A null value is stored, but the static security and path settings are left
                // alone, so they keep the values from the last non-null record.
                if (value != null)
                {
                    AtomSecurity.AppId = value.AppId;
                    AtomSecurity.AppFingerprintLicenseEnabled = value.FingerprintLicenseEnabled;
                    AtomSecurity.AppOfflineLicenseEnabled = value.OfflineLicenseEnabled;
                    AtomSecurity.AppCloudLicenseEnabled = value.CloudLicenseEnabled;
                    AtomSecurity.AppReleaseDate = value.AppReleaseDate;
                    AtomSecurity.AppTrialLicenseEnabled = value.TrialLicenseEnabled;
                    AtomSecurity.AppStarterLicenseAllowed = value.StarterLicenseAllowed;
                    AtomSecurity.AppIsLicenseActionReader = value.IsLicenseActionReader;
                    AtomSecurity.AppIsLicenseActionWriter = value.IsLicenseActionWriter;
                    PathTools.SetAppName(value.Name);
                    PathTools.SetAppManufacturer(value.Manufacturer);
                    PathTools.SetAppDataDirectoryType(value.AppDataDirectory);
                }
            }
        }

        /// <summary>
        /// Get View Manager
        /// </summary>
        public IViewFactory ViewManager
        {
            // Reads from the record, so this throws a NullReferenceException if Infos has not been
            // set; Kernel has the same dependency.
            get { return this._infos.ViewManager; }
        }

        /// <summary>
        /// Kernel
        /// </summary>
        public IKernel Kernel
        {
            get { return this._infos.Kernel; }
        }        
        
        /// <summary>
        /// Unit test mode
        /// </summary>
        public bool IsUnitTestMode
        {
            get { return this._isUnitTestMode; }
        }
        
        /// <summary>
        /// Enable unit test mode
        /// </summary>
        public void EnableUnitTestMode()
        {
            this._isUnitTestMode = true;
        }    

        /// <summary>
        /// Init IOC
        /// </summary>
        public void InitIocBase()
        {
            // The listener and the WPF view factory are registered as named singletons, so each
            // resolve of either contract returns one shared instance for the kernel's lifetime.
            this.Kernel.Register(Component.For(typeof(IServiceListening)).ImplementedBy(typeof(QueueTraceListener)).Named(MvpLabelComponent.Listener).LifeStyle.Is(LifestyleType.Singleton));
            this.Kernel.Register(Component.For(typeof(IViewFactory)).ImplementedBy(typeof(ViewFactoryWpf)).Named(MvpLabelComponent.ViewFactory).LifeStyle.Is(LifestyleType.Singleton));
            // The security view is registered through Infos.ViewManager and is left out in unit
            // test mode.
            if (!this.IsUnitTestMode)
            {
                this.ViewManager.RegisterView("Security", typeof(PresenterSecurity), typeof(ViewSecurity), typeof(IViewSecurity));
            }
        }
        
        /// <summary>
        /// Init IOC
        /// </summary>
        public virtual void InitIoc()
        {
        }

        /// <summary>
        /// Init Open Source List
        /// </summary>
        public virtual void InitOpenSourceList()
        {
        }

        /// <summary>
        /// Set the user theme
        /// </summary>
        public virtual void SetTheme()
        {
        }

        /// <summary>
        /// Set the DevExpress theme
        /// </summary>
        public virtual void SetThemeDevExpress()
        {
        }

        /// <summary>
        /// Generate External License
        /// </summary>
        public virtual void GenerateExternalLicense()
        {
        }

        /// <summary>
        /// Check External License
        /// </summary>
        public virtual void CheckExternalLicense()
        {
        }

        /// <summary>
        /// Show Splash DevExpress
        /// </summary>
        public virtual void ShowSplashDevExpress()
        {
        }

        /// <summary>
        /// Close Splash DevExpress
        /// </summary>
        public virtual void CloseSplashDevExpress()
        {
        }

        /// <summary>
        /// Set the message of the Splash DevExpress
        /// </summary>
        /// <param name="msg"></param>
        public virtual void SetMessageSplashDevExpress(string msg)
        {
        }

        /// <summary>
        /// Display the DevExpress splash scren
        /// </summary>
        public virtual void DisplaySplashScreen()
        {
        }

        /// <summary>
        /// Display the main form
        /// </summary>
        public void DisplayMainForm()
        {
            // These direct casts throw InvalidCastException if the view manager is not a
            // ViewFactoryWpf or the main view is not a ViewMainBaseWpf.
            var viewManager = (ViewFactoryWpf)this.Infos.ViewManager;
            // The order matters: the presenter is set before the view is fetched, and the dock
            // panel and main window are handed to the view manager before the view is shown.
            viewManager.SetPresenter(MvpLabelView.Main);
            var viewMain = (ViewMainBaseWpf)viewManager.GetView(MvpLabelView.Main);
            this.Infos.ViewManager.DockPanel = (ILayoutControl)((IViewMainBaseWpf)viewMain).AtomDockManager;
            viewManager.SetMainWindow(viewMain.GetWindow());            
            viewMain.Show(ViewMode.Normal, null);
        }

        /// <summary>
        /// Close App
        /// </summary>
        public void CloseApp()
        {
            // Application.Shutdown ends the WPF app and leads to OnExit, where the kernel is
            // disposed.
            this.Shutdown();
        }

        /// <summary>
        /// Create App Directories Or Files
        /// </summary>
        public virtual void CreateAppDirectoriesOrFiles()
        {
        }

        /// <summary>
        /// Reaction to an argument
        /// </summary>
        /// <returns></returns>
        public virtual bool AutoConnectWithArgs()
        {
            return false;
        }       

        /// <summary>
        /// Pre load 
        /// </summary>
        public virtual void PreLoad(CancellationToken cancellationToken)
        {

        }

        /// <summary>
        /// Fatal Error
        /// </summary>
        public virtual void FatalError(Exception ex)
        {
        }

        #region Protected methodes

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The arguments are stored in Infos before AppStarter.Start runs, so they are present
            // for the start sequence; Infos must already be set at this point.
            this.Infos.Args = e.Args;
            AppStarter.Start(this);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            if (this.Infos.Kernel != null)
            {
                try
                {
                    // The model is resolved by its registered name and released before the kernel
                    // is disposed. Any exception from resolve, release or dispose is swallowed, so
                    // the application still exits.
                    var model = Infos.Kernel.Resolve<Model>(MvpLabelComponent.Model);
                    this.Infos.Kernel.ReleaseComponent(model);
                    this.Infos.Kernel.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion Protected methodes

    }
}
