using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.ObjectData;

namespace LorroRix.Client.Presenter;

/// <summary>
/// Pit board control: the preset shown, the board commands and the automatic modes, all held by
/// the pit board service. Commands reach the board off the UI thread; its last error is shown.
/// </summary>
public class PresenterPitBoard : PresenterBaseWpf<IViewPitBoard>
{
    private readonly IServicePitBoard _srvPitBoard;
    private ICommand _cmdSend, _cmdClear, _cmdDeploy, _cmdRetract, _cmdEditPresets;

    public PresenterPitBoard(IViewPitBoard aView, IServicePitBoard srvPitBoard) : base(aView)
    {
        _srvPitBoard = srvPitBoard;
        // The preset list, the current preset and the board state, as the pit board service and
        // its result tasks send them.
        SubscribeMvpMsg(SdMessage.SD_ALL_PIT_BOARD_PRESETS_SET, MsgPriority.Normal);
        SubscribeMvpMsg("SwmSetSrvResultsPitBoardPresetsReceived", MsgPriority.Normal);
        SubscribeMvpMsg(MessageDefaultIDs.MVP_MSG_PITBOARDPRESETSDELETED, MsgPriority.Normal);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitBoard_CurrentPresetId_Changed, MsgPriority.Normal);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitBoard_Ping_Failed, MsgPriority.Normal);
    }

    public IEnumerable<PitBoardPreset> Presets => _srvPitBoard.GetAllPresets();

    public long CurrentPresetId { get => _srvPitBoard.CurrentPresetId; set => _srvPitBoard.CurrentPresetId = value; }

    public bool IsAutoSelect { get => _srvPitBoard.IsAutoSelect; set => _srvPitBoard.IsAutoSelect = value; }

    public bool IsAutoControl { get => _srvPitBoard.IsAutoControl; set => _srvPitBoard.IsAutoControl = value; }

    public double? PitBoardBrightness { get => _srvPitBoard.PitBoardBrightness; set => _srvPitBoard.PitBoardBrightness = value; }

    public string PitBoardLastError => _srvPitBoard.PitBoardLastError;

    public ICommand CmdSendToPitBoard => _cmdSend ??= new RelayCommand(_ => Run(() => _srvPitBoard.SendToPitBoard(CurrentPresetId)));

    public ICommand CmdClearPitBoard => _cmdClear ??= new RelayCommand(_ => Run(_srvPitBoard.ClearPitBoard));

    public ICommand CmdDeployPitBoard => _cmdDeploy ??= new RelayCommand(_ => Run(_srvPitBoard.DeployPitBoard));

    public ICommand CmdRetractPitBoard => _cmdRetract ??= new RelayCommand(_ => Run(_srvPitBoard.RetractPitBoard));

    public ICommand CmdEditPresets => _cmdEditPresets ??= new RelayCommand(_ => ViewManager.ShowDialog(ViewsNames.EDITPITBOARDVIEW, View));

    public override void OnMvpMsgreceived(string message, object args)
    {
        // Every message may change what is shown, so all bindings read again.
        OnPropertyChanged(string.Empty);
    }

    private void Run(System.Func<Result> command)
    {
        Task.Run(() =>
        {
            var result = command();
            if (result.IsFailure)
                Logger.Warn(GetType().Name + ": " + result.ErrorMsg);
            OnPropertyChanged(nameof(PitBoardLastError));
        });
    }
}
