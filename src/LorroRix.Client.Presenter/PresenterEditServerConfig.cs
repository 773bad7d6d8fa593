/*
 * Shows and saves the server configuration held by the configuration service. The constructor
 * takes a first snapshot of the config as the baseline for change detection. It also hides
 * database and recording fields from property grids when the license lacks the matching
 * permissions. Refresh asks the service for the config and binds what it returns. Saving compares
 * it with the baseline, normalizes the record path, and sends it back through the service, telling
 * the user when a database name or record path change needs a restart. Only admin users can save,
 * and IsReadOnly reports the same rule to the view.
 */
namespace LorroRix.Client.Presenter
{
    using System;
    using System.Windows.Input;

    using Atom.Mvp;
    using Atom.Mvp.Wpf;
    using Atom.Core.Editors;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.Helpers;
    using LorroRix.StaticData;
    using LorroRix.Client.IView.View;
    using LorroRix.Client.IService.Service;

    public class PresenterEditServerConfig : PresenterBaseWpf<IViewEditServerConfig>
    {
        #region ----- Variables -----

        /// <summary>
        /// Database URL at construction; it stays null when there was no config then, and in that
        /// case any non-null URL on save counts as a change.
        /// </summary>
        private readonly String _savedUrlDataBase;
        private readonly IServiceServerConfig mSrvConfig;
        private readonly IServiceRpcClient mSrvWcfClient;
        private readonly IServiceVideoStream mSrvVideoStream;

        private ICommand mCommandSave;
        
        /// <summary>
        /// Baseline from construction, compared with Config on save; Refresh does not replace it.
        /// </summary>
        private LorroRixConfig mOriginalConfig;
        private LorroRixConfig currentConfig;

        #endregion

        #region ----- Constructor -----

        public PresenterEditServerConfig(IViewEditServerConfig aView, IServiceServerConfig srvConfig, IServiceRpcClient srvWcfClient, IServiceVideoStream srvVideoStream) : base(aView)
        {
            // Service
            mSrvConfig = srvConfig;
            mSrvWcfClient = srvWcfClient;
            mSrvVideoStream = srvVideoStream;

            mOriginalConfig = srvConfig.GetServerConfig();
            if (mOriginalConfig != null)
            {
                _savedUrlDataBase = mOriginalConfig.UrlDataBase;
            }

            // Browsable is set on the LorroRixConfig type itself, so it hides these fields for
            // every grid that shows that type.
            if (LicenseInformation.Instance.GetPermission(LorroRixPermissions.DataBaseAccessConfig) == false)
            {
                PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixConfig), "DbProviderName", false);
                PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixConfig), "DbConnectionString", false);
            }

            if (LicenseInformation.Instance.GetPermission(LorroRixPermissions.RecordVideoAccessConfig) == false)
            {
                PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixConfig), "RecordPath", false);
                PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixConfig), "RecordSegmentMaxSeconds", false);
            }
        }

        #endregion

        #region ----- Properties -----

        public LorroRixConfig Config { get { return currentConfig; } set { currentConfig = value; OnPropertyChanged("Config"); } }

        /// <summary>
        /// Computed on each read; Refresh raises PropertyChanged for it so bindings read it again.
        /// </summary>
        public Boolean IsReadOnly { get { return (mSrvWcfClient.UserLevel != MvpUserLevel.Admin); } }

        #endregion

        #region ----- Command -----

        public ICommand CmdSave { get { return mCommandSave ?? (mCommandSave = new RelayCommand(SaveConfigAction, CanSaveConfigAction)); } }

		#endregion

		#region ----- Methods -----

        public override void Refresh()
        {
            // Asks the service first, then binds what GetServerConfig returns; RecordPath is shown
            // expanded, so an empty value appears as the expanded %userprofile% folder.
            mSrvConfig.AskGetServerConfig(true);
            Config = mSrvConfig.GetServerConfig();
            Config.RecordPath = GetConfFullPath(Config.RecordPath);
            // Refresh Propriétés read-Only
            OnPropertyChanged("IsReadOnly");
        }

		#region ----- Save Config -----

        private void SaveConfigAction()
        {
            Boolean wSaveConfig = false;
            Boolean wRestart = false;

            // CheckUrlDatabase runs before the comparison, so the URL compared
            // (case-insensitively) is the value it leaves in place.
            Config.CheckUrlDatabase();
            // A database change shows a message and saves the config, together with other edits
            // made in the same pass.
            if (!Config.UrlDataBase.Equals(_savedUrlDataBase, StringComparison.InvariantCultureIgnoreCase))
            {
                wSaveConfig = true;
                View.ShowConfirmationMessage("Vous venez de changer le nom du paramétrage DataBase (Utile si la Database considérée se situe sur un réseau LAN local)." + Environment.NewLine +"Ces changements ne seront effectifs qu'au redémarrage de l'application.",
                                                 delegate (Boolean yes)
                                                 {
                                                 },
                                                 (int)System.Windows.MessageBoxImage.Question, "Confirmation");
            }
            else if (!Config.Equals(mOriginalConfig))
            {
                // With the URL unchanged, the config is saved only when it differs from the
                // construction baseline by Equals.
                wSaveConfig = true;
            }


            // Traitement du path pour stocker la variable
            String wOrgPath = GetConfFullPath(mOriginalConfig != null ? mOriginalConfig.RecordPath : null);
            // Both paths go through GetConfFullPath, so an empty original and an empty or
            // %userprofile% new path compare as equal and do not count as a move of the record
            // folder.
            String wNewPath = GetConfFullPath(Config.RecordPath);
            Boolean wRestartVideo = !wOrgPath.Equals(wNewPath, StringComparison.InvariantCultureIgnoreCase);
            // This runs before the save below, so a path equal to the profile folder is stored as
            // null and reads back as the default.
            if (String.IsNullOrEmpty(wNewPath) || 
                wNewPath.Equals(Environment.ExpandEnvironmentVariables(@"%userprofile%"), StringComparison.InvariantCultureIgnoreCase))
            {
                // Par défaut laissage à vide la config (absolu sinon on ne peut pas changer une machine)
                Config.RecordPath = null;
            }

            if (wSaveConfig)
            {
                mSrvConfig.AskSetServerConfig(Config, true);
                
            }

            // Shown after the save; the callback ignores the answer, so the dialog acts as a
            // notice.
            if (wRestartVideo)
            {
                View.ShowConfirmationMessage("Pour activer le changement de de l'arborescence des fichi où sont sauvegardée La video record, redémarrez LorroRix.", delegate (Boolean yes)
                {
                },
                            (int)System.Windows.MessageBoxImage.Question, "Confirmation");
            }


            if (wRestart)
            {
                if (mSrvWcfClient.UserLevel == MvpUserLevel.Admin)
                {
                    // The restart runs on a worker thread; CloseAppProcess then reaches the UI
                    // through the view dispatcher.
                    System.Threading.Tasks.Task.Run(delegate { CloseAppProcess("LorroRix CONFIG UPDATE", true); });
                }
            }
            else
            {
                // Without a restart the view closes once the save and notices are done.
                CloseView();
            }

        }

        /// <summary>
        /// Starts a new instance of the application, then closes this one (reason logged).
        /// </summary>
        private void CloseAppProcess(string reason, bool restart)
        {
            Logger.Info($"Application closed: {reason}");
            if (restart) System.Diagnostics.Process.Start(Environment.ProcessPath!);
            // Shutdown goes through the dispatcher with Invoke because this method is called from
            // Task.Run; the new process is started before this one shuts down.
            View.ViewDispatcher.Invoke(() => System.Windows.Application.Current.Shutdown());
        }

        private string GetConfFullPath(string aPath)
        {
            // Example: null, empty or whitespace becomes %userprofile%, which expands to the
            // current user's profile folder; other values only have their environment variables
            // expanded, such as %TEMP%\rec.
            if (String.IsNullOrWhiteSpace(aPath))
            {
                aPath = @"%userprofile%";
            }

            return Environment.ExpandEnvironmentVariables(aPath);
        }

        private void SaveConfigAction(Object aObj)
        {
            SaveConfigAction();
        }

        private Boolean CanSaveConfigAction(Object aObj)
        {
            // Same admin rule as IsReadOnly, so non-admin users see the form but cannot save.
            return (mSrvWcfClient.UserLevel == MvpUserLevel.Admin);
        }

        #endregion

		#endregion
	}
}
