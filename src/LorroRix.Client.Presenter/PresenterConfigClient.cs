/*
 * Edits the client configuration for one view. The constructor sets editor attributes on the
 * LorroRixClientConfig type and the view's strategy-engine flags from the connection mode and
 * license permissions. Refresh loads the stored configuration into Config. The Save command
 * adjusts the edited object, compares it field by field with the stored value, stores it and
 * broadcasts which areas changed. Refresh must run before Save, because Save dereferences Config
 * without a null check.
 */
using System.Windows.Input;
using Atom.Core.Editors;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.IService.Service;
using LorroRix.Client.StaticData;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter;

public class PresenterConfigClient : PresenterBaseWpf<IViewClientConfig>
{
    #region Fields

    private readonly IServiceClientConfig srvConfig;
    private readonly IServiceGpsLivePosition srvGps;
    private readonly IServiceRpcClient srvRpc;
    private ICommand? cmdSave;
    private LorroRixClientConfig? config;

    #endregion

    #region Constructor

    public PresenterConfigClient(IViewClientConfig aView, IServiceClientConfig srvConfig, IServiceGpsLivePosition srvGps, IServiceRpcClient srvRpc) : base(aView)
    {
        this.srvConfig = srvConfig;
        this.srvGps = srvGps;
        this.srvRpc = srvRpc;
        // Computed once here and reused below, both for the read-only lock and for the visibility
        // of the strategy-engine fields.
        bool isRemote = this.srvRpc.ConnectionMode == EConnectionMode.Remote;

        if (isRemote)
        {
            // In remote mode the stored engine type is reset before it is read on the next lines.
            this.srvConfig.ConfigMng!.StrategyEngineInstanceType = StrategyEngineInstanceType.Not_Defined;
            // Read-only and browsable flags are set on the LorroRixClientConfig type, not on one
            // instance, so they stay in force for every later editor of that type.
            PropertyTools.SetReadOnlyAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.StrategyEngineInstanceType), true);
        }

        // Read after the remote reset above, so in remote mode it sees the reset value rather than
        // the one loaded from storage.
        bool isExternal = this.srvConfig.ConfigMng!.StrategyEngineInstanceType == StrategyEngineInstanceType.Custom;

        // Without the strategy-engine permission, the web API and engine fields are hidden, the
        // external engine is disallowed and a stored Custom selection is cleared.
        if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.Wpf_StrategyEngine))
        {
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.WebApiEnabled), false);
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.WebApiHostAddress), false);
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.WebApiHostPort), false);
            this.View.AllowExternalStrategyEngine = false;
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.StrategyEngineInstanceType), false);
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.StrategyEnginePort), false);

            if (isExternal)
            {
                this.srvConfig.ConfigMng.StrategyEngineInstanceType = StrategyEngineInstanceType.Not_Defined;
            }
        }
        else
        {
            // Both view flags need the external-engine permission and a non-remote connection. The
            // engine type and port are shown only when a Custom engine is already selected and the
            // connection is not remote.
            this.View.AllowExternalStrategyEngine = this.View.AllowInternalStrategyEngine = LicenseInformation.Instance.GetPermission(LorroRixPermissions.Wpf_ExternalStrategyEngine) && !isRemote;
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.StrategyEngineInstanceType), isExternal && !isRemote);
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.StrategyEnginePort), isExternal && !isRemote);
        }

        // Runs after both branches and overwrites AllowInternalStrategyEngine from the permission
        // alone, so its final value ignores remote mode. AllowExternalStrategyEngine keeps the
        // value its branch gave it.
        this.View.AllowInternalStrategyEngine = LicenseInformation.Instance.GetPermission(LorroRixPermissions.Wpf_ExternalStrategyEngine);

        if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.Core_RemotingMode))
        {
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), nameof(LorroRixClientConfig.IsGpsActive), false);
        }
    }

    #endregion

    #region Public properties

    public LorroRixClientConfig? Config { get => config; set => config = value; }

    /// <summary>
    /// Created on first read and reused afterwards.
    /// </summary>
    public ICommand CmdSave => cmdSave ??= new RelayCommand(o => Save());

    #endregion

    #region Overriden Methods

    public override void Refresh()
    {
        // The Config setter raises no change notification, so Refresh raises it itself after
        // replacing the object.
        Config = this.srvConfig.ConfigMng!.GetValue();
        OnPropertyChanged(nameof(Config));
    }

    #endregion

    #region Private Methods

    private void Save()
    {
        // Engine choices the view no longer allows become Not_Defined before the comparison, so a
        // stored Custom engine that is now forbidden counts as changed.
        if (!View.AllowExternalStrategyEngine && Config!.StrategyEngineInstanceType == StrategyEngineInstanceType.Custom)
        {
            Config.StrategyEngineInstanceType = StrategyEngineInstanceType.Not_Defined;
        }

        if (!View.AllowInternalStrategyEngine)
        {
            if (Config!.StrategyEngineInstanceType == StrategyEngineInstanceType.Endurance || Config.StrategyEngineInstanceType == StrategyEngineInstanceType.Zenvetor)
            {
                Config.StrategyEngineInstanceType = StrategyEngineInstanceType.Not_Defined;
            }
        }

        // Read before SetValue, so each flag below compares the previous stored state with the
        // edit.
        LorroRixClientConfig savedConfig = this.srvConfig.ConfigMng!.GetValue()!;
        bool webApiChanged = savedConfig.WebApiHostAddress != Config!.WebApiHostAddress || savedConfig.WebApiHostPort != Config.WebApiHostPort || savedConfig.WebApiEnabled != Config.WebApiEnabled;
        bool strategyEngineChanged = savedConfig.StrategyEngineInstanceType != Config.StrategyEngineInstanceType;

        // The Custom-only paths are cleared before externalStrategyChanged is computed, so stored
        // paths dropped by switching away from Custom count as a change.
        if (Config.StrategyEngineInstanceType != StrategyEngineInstanceType.Custom)
        {
            Config.ExternalStrategyExePath = null;
            Config.ExternalStrategyExeArgs = null;
        }

        bool externalStrategyChanged = (savedConfig.ExternalStrategyExePath != Config.ExternalStrategyExePath || savedConfig.ExternalStrategyExeArgs != Config.ExternalStrategyExeArgs) || strategyEngineChanged;
        bool followSessionChanged = savedConfig.FollowCurrentSession != Config.FollowCurrentSession;
        bool movingAverageChanged = savedConfig.MovingAverageLapCount != Config.MovingAverageLapCount || savedConfig.MovingAverageDeltaLaptime != Config.MovingAverageDeltaLaptime;
        bool driverNameChanged = savedConfig.UseDriverShortName != Config.UseDriverShortName;
        // A changed PitBoardConfig is detected only when the stored one is not null. With a null
        // stored config, only a different PitBoardType sets the flag.
        bool pitBoardChanged = savedConfig.PitBoardType != Config.PitBoardType || (savedConfig.PitBoardConfig != null && !savedConfig.PitBoardConfig.Equals(Config.PitBoardConfig));
        // Compared against the manager's IsGpsActive rather than against savedConfig.
        bool gpsChanged = !this.srvConfig.ConfigMng!.IsGpsActive.Equals(Config.IsGpsActive);
        this.srvConfig.ConfigMng!.SetValue(Config);
        // The message carries six flags. An engine type change is reported only through
        // externalStrategyChanged, and the GPS change is not included.
        this.SendMvpMsg(Message.WriteConfigFile, new LorroRixClientConfigArg(webApiChanged, externalStrategyChanged, followSessionChanged, movingAverageChanged, driverNameChanged, pitBoardChanged));

        // Called on any toggle of the GPS flag, whether it was switched on or off.
        if (gpsChanged)
        {
            this.srvGps.EnableReceiver();
        }

        CloseView();
    }

    #endregion
}
