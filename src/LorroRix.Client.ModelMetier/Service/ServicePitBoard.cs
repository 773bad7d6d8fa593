/*
 * Drives a pit board device for one chosen car. It picks the preset to show from the car's stint
 * progress, renders the preset's items into an image, and deploys or retracts the board as the car
 * crosses set track distances. Three sources drive the work: MVP messages (handled at once or
 * queued for ProcessActions handlers), a 500 ms position timer that computes track distance and
 * the auto deploy state, and a 2 s ping timer that checks the device. OnTimerCheck refreshes the
 * car and lap view models, chooses the preset and raises CurrentPresetId_Changed; OnTimerPosition
 * hands the deploy decision to OnTimerPositionTask, which moves the board. Every device call goes
 * through LockResultFunc, which creates the device lazily under one shared lock, and most settings
 * live in Mdl.ConfigMng, where each setter reruns the check or position step only when the value
 * really changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Atom.Core;
using Atom.IO.PitBoard;
using Atom.Mvp;
using LorroRix.Client.IService;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Serializer;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using FontStyle = System.Drawing.FontStyle;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Keeps the device handle, the last seen car, timing and position state, and the auto select and
/// auto control flags that the timers and message handlers share.
/// </summary>
public class ServicePitBoard : ServiceAsync<LorroRixClientModel>, IServicePitBoard
{
    /// <summary>
    /// Font style values above this are drawn italic; the test compares the integer value of
    /// item.FontStyle, so a value of 2 gives italic and 0 or 1 stay regular.
    /// </summary>
    private const int ObliqueFontStyle = 1;
    /// <summary>
    /// Font weights strictly above 400 are drawn bold, so 700 gives bold while 400 itself stays
    /// regular.
    /// </summary>
    private const int NormalFontWeight = 400;

    /// <summary>
    /// Stopped at the start of each position tick and restarted in OnTimerPositionTask's finally
    /// block, so ticks never overlap while a board move is running.
    /// </summary>
    private readonly System.Threading.Timer _timerPosition;
    /// <summary>
    /// Stopped during each ping and restarted afterwards, so a slow ping cannot stack up calls.
    /// </summary>
    private readonly System.Threading.Timer _timerPing;
    /// <summary>
    /// Null when the board type is None, when the stored config does not match the type, or before
    /// the first lazy creation in TryInitPitBoard.
    /// </summary>
    private IPitBoard? _pitBoard;
    /// <summary>
    /// The car whose number equals PitPoardControlCarNumber in the current event; while it is null,
    /// OnTimerCheck and OnTimerPosition return early.
    /// </summary>
    private Car? _car;
    private CarViewModel? _currentCarVm;
    private CalculationResult? _calculationResult;
    /// <summary>
    /// Last lap timing of the controlled car; it feeds the fixed fields and the stint lap number,
    /// and OnRaceTimeChanged resets it to null.
    /// </summary>
    private LaptimeViewModel? _lastLapTimeView;
    private long _currentPresetId;
    /// <summary>
    /// Stint length computed by OnTimerCheck from calculation results; it is used unless a positive
    /// manual count is enabled.
    /// </summary>
    private int _stintLapCount;
    /// <summary>
    /// Track distance in metres, or null while no position can be computed.
    /// </summary>
    private double? _carPosition;
    private bool _isPitBoardDeployed;
    /// <summary>
    /// Candidate deploy state waiting out its delay; null means no candidate, and it is reset to
    /// null each time a change is committed.
    /// </summary>
    private bool? _autoResponderPendingState;
    /// <summary>
    /// UTC time at which the current candidate state first appeared; the delay in OnTimerPosition
    /// is measured from it.
    /// </summary>
    private DateTime _autoResponderPendingSince;
    /// <summary>
    /// Set when the auto-selected preset does not exist or a device move failed; while set,
    /// OnTimerPositionTask makes no move and PitBoardLastError reports a block message.
    /// </summary>
    private bool _skipOneAutoControlMove;
    /// <summary>
    /// Set by OnTimerCheck when the stint lap number equals the stint length minus two.
    /// </summary>
    private bool _isSecondToLastLapStint;
    private bool _isLastLapStint;
    private PitBoardDisplayStatus _pitBoardDisplayStatus;
    /// <summary>
    /// Serialises device creation and every device call; C# lock is reentrant, so TryInitPitBoard
    /// can take it again from inside LockResultFunc.
    /// </summary>
    private readonly object _lockSetPresetAndDisplayOrCheck = new();

    #region constructor

    public ServicePitBoard()
        : base(400, true)
    {
        // First position tick after 500 ms and first ping after 2 s, each repeating at the same
        // period until paused by its handler.
        _timerPosition = new(OnPositionTimerElapsed, null, 500, 500);
        _timerPing = new(OnPingTimerElapsed, null, 2000, 2000);

        // RefreshCar runs before ClearPitBoard, and the clear creates the device through
        // LockResultFunc, so the board starts blank.
        RefreshCar();
        ClearPitBoard();

        // Handlers for messages that OnMvpMsgreceived queues: car and event changes reload the
        // car, race time changes reset position and lap data, and preset changes only recheck.
        ProcessActions.Add(MsgDefine.MSG_Event_Changed, OnEventChanged);
        ProcessActions.Add(MsgDefine.MSG_CarLive_Changed, OnEventChanged);
        ProcessActions.Add(MsgDefine.MSG_CarDriver_Changed, OnEventChanged);
        ProcessActions.Add(MsgDefine.MSG_CarForm_Changed, OnEventChanged);
        ProcessActions.Add(MsgDefine.MSG_CarDriverChangements_Changed, OnRaceTimeChanged);
        ProcessActions.Add(MsgDefine.MSG_RaceTime_Changed, OnRaceTimeChanged);
        ProcessActions.Add(MsgDefine.MSG_RaceTimeFilter_Changed, OnRaceTimeChanged);

        ProcessActions.Add(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Changed, OnPresetsChanged);
        ProcessActions.Add(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Changed, OnPresetsChanged);
        ProcessActions.Add(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_DataChanged, OnPresetsChanged);
        ProcessActions.Add(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Added, OnPresetsChanged);
        ProcessActions.Add(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Deleted, OnPresetsChanged);

        // Subscriptions route messages into OnMvpMsgreceived; ClientConfig_Changed and the three
        // ModelMetier tick, stint count and position messages have no ProcessActions entry because
        // they are handled there directly.
        SubscribeMvpMsg(MsgDefine.MSG_Event_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_CarLive_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_CarDriver_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_CarForm_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_CarDriverChangements_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ClientConfig_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_Duration_Tick, MsgPriority.Normal);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_StintCount_Changed, MsgPriority.Normal);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_Position_Changed, MsgPriority.Normal);
        SubscribeMvpMsg(MsgDefine.MSG_RaceTime_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_RaceTimeFilter_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Changed, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_DataChanged, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Added, MsgPriority.After);
        SubscribeMvpMsg(MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Deleted, MsgPriority.After);

        // Started only after every handler and subscription is registered.
        ProcessTimer.Start();
    }

    #endregion

    public IPitBoardPresetManager PitBoardPresetMng
    {
        get {return Mdl.PitBoardPresetManager; }
    }

    /// <summary>
    /// Preset utilisé dès que la voiture à fait son avant dernier tour au box
    /// Si 0 => retour à l'autre preset
    /// </summary>
    public long SecondToLastLapPitPoardPreset
    {
        get { return Mdl.ConfigMng.SecondToLastLapPitPoardPreset; }
        set
        {
            if(Mdl.ConfigMng.SecondToLastLapPitPoardPreset != value)
            {
                Mdl.ConfigMng.SecondToLastLapPitPoardPreset = value;
                // Reruns the check so that, with auto select on, the new preset is chosen without
                // waiting for the next tick.
                OnTimerCheck();
            }
        }
    }

    /// <summary>
    /// Preset utilisé dès que la voiture est au box sur dernier tour
    /// Si 0 => retour à l'autre preset
    /// </summary>
    public long LastLapPitPoardPreset
    {
        get { return Mdl.ConfigMng.LastLapPitPoardPreset; }
        set
        {
            if(Mdl.ConfigMng.LastLapPitPoardPreset != value)
            {
                Mdl.ConfigMng.LastLapPitPoardPreset = value;
                OnTimerCheck();
            }
        }
    }

    /// <summary>
    /// Preset utilisé dès que la voiture est au box pour tous les tour qui ne sont pas définis
    /// dans SecondToLastLapPitPoardPreset ou LastLapPitPoardPreset
    /// </summary>
    public long OtherLapsPitPoardPreset
    {
        get { return Mdl.ConfigMng.OtherLapsPitPoardPreset; }
        set
        {
            if(Mdl.ConfigMng.OtherLapsPitPoardPreset != value)
            {
                Mdl.ConfigMng.OtherLapsPitPoardPreset = value;
                OnTimerCheck();
            }
        }
    }

    /// <summary>
    /// Numéro de la voiture qui pilote le panneau que se soit en autoselection ou non
    /// </summary>
    public string PitPoardControlCarNumber
    {
        get {return Mdl.ConfigMng.PitPoardControlCarNumber; }
        set
        {
            if(Mdl.ConfigMng.PitPoardControlCarNumber != value)
            {
                Mdl.ConfigMng.PitPoardControlCarNumber = value;
                // RefreshCar must come first, because the check and position steps both return
                // early while _car is null.
                RefreshCar();
                OnTimerCheck();
                OnTimerPosition();
            }
        }
    }

    /// <summary>
    /// Si le preset à afficher est automatiquement selectionné en fonction du stint ou non
    /// </summary>
    public bool IsAutoSelect
    {
        get { return Mdl.ConfigMng.IsPitBoardAutoSelect; }
        set
        {
            if (Mdl.ConfigMng.IsPitBoardAutoSelect != value)
            {
                Mdl.ConfigMng.IsPitBoardAutoSelect = value;
                OnTimerCheck();
            }
        }
    }

    /// <summary>
    /// Si le sorti de panneau au box est automatique ou non
    /// </summary>
    public bool IsAutoControl
    {
        get { return Mdl.ConfigMng.IsPitBoardAutoControl; }
        set
        {
            if (Mdl.ConfigMng.IsPitBoardAutoControl != value)
            {
                Mdl.ConfigMng.IsPitBoardAutoControl = value;
                // Only the position step is rerun, since the deploy and retract decision is made
                // there.
                OnTimerPosition();
            }
        }
    }

    /// <summary>
    /// Utilisation de la position estimée (basé sur distance calculée depuis le temps, utile dans le cas ou le gps est trop imprécis)
    /// </summary>
    public bool UseEstimatedPos
    {
        // The stored flag holds the opposite of this property, so a change means the stored value
        // equals the new one; for example, setting true while GPS is on stores false.
        get { return !Mdl.ConfigMng.IsPitBoardUseGps; }
        set
        {
            if (Mdl.ConfigMng.IsPitBoardUseGps == value)
            {
                Mdl.ConfigMng.IsPitBoardUseGps = !value;
                OnTimerPosition();
            }
        }
    }

    /// <summary>
    /// Utilisation de la position GPS
    /// </summary>
    public bool UseGps
    {
        get { return Mdl.ConfigMng.IsPitBoardUseGps; }
        set
        {
            if (Mdl.ConfigMng.IsPitBoardUseGps != value)
            {
                Mdl.ConfigMng.IsPitBoardUseGps = value;
                OnTimerPosition();
            }
        }
    }

    public double? PitBoardBrightness
    {
        // Falls back to 0.5 when nothing is stored, so the getter never returns null.
        get { return Mdl.ConfigMng.PitBoardBrightness ?? 0.5; }
        set
        {
            // Writes when nothing is stored yet or the value differs, then pushes the brightness
            // to the device on a worker thread.
            if (!Mdl.ConfigMng.PitBoardBrightness.HasValue || Mdl.ConfigMng.PitBoardBrightness != value)
            {
                Mdl.ConfigMng.PitBoardBrightness = value;
                Task.Run(SetPitBoardBrightness);
            }
        }
    }

    /// <summary>
    /// Track distance in metres where auto control deploys the board; it works with the retract
    /// distance in OnTimerPosition.
    /// </summary>
    public int PitBoardDeployTrackDistance
    {
        get { return Mdl.ConfigMng.PitBoardDeployTrackDistance; }
        set
        {
            if (Mdl.ConfigMng.PitBoardDeployTrackDistance != value)
            {
                Mdl.ConfigMng.PitBoardDeployTrackDistance = value;
                OnTimerPosition();
            }
        }
    }

    /// <summary>
    /// Track distance in metres where auto control retracts the board; setting both distances to 0
    /// turns auto control movement off.
    /// </summary>
    public int PitBoardRetractTrackDistance
    {
        get { return Mdl.ConfigMng.PitBoardRetractTrackDistance; }
        set
        {
            if (Mdl.ConfigMng.PitBoardRetractTrackDistance != value)
            {
                Mdl.ConfigMng.PitBoardRetractTrackDistance = value;
                OnTimerPosition();
            }
        }
    }

    /// <summary>
    /// A manual change marks the status Selected and raises the change message; OnTimerCheck writes
    /// the field directly, so with auto select on, the next check can replace a manual choice.
    /// </summary>
    public long CurrentPresetId
    {
        get {return _currentPresetId; }
        set
        {
            if (_currentPresetId != value)
            {
                _currentPresetId = value;
                _pitBoardDisplayStatus = PitBoardDisplayStatus.Selected;
                SendMvpMsg(MsgDefine.MSG_ModelMetier_PitBoard_CurrentPresetId_Changed);
            }
        }
    }

    /// <summary>
    /// Utilisation du nombre de stint manuel
    /// </summary>
    public bool IsManualStintLapCountEnabled
    {
        get { return Mdl.ConfigMng.IsPitBoardManualStintLapCountEnabled; }
        set
        {
            if (Mdl.ConfigMng.IsPitBoardManualStintLapCountEnabled != value)
            {
                Mdl.ConfigMng.IsPitBoardManualStintLapCountEnabled = value;
                OnTimerCheck();
            }
        }
    }

    /// <summary>
    /// Nombre de tours d'un stint
    /// </summary>
    public int StintLapCount
    {
        // A manual count is used only when it is above zero; for example, manual mode with a
        // stored 0 still returns the computed count.
        get
        {
            if (IsManualStintLapCountEnabled)
            {
                if (Mdl.ConfigMng.PitBoardStintLapCount <= 0)
                    return _stintLapCount;
                return Mdl.ConfigMng.PitBoardStintLapCount;
            }
            return _stintLapCount;
        }
        set
        {
            // Writes to whichever source is active, although the computed field is also rewritten
            // by OnTimerCheck whenever the calculation result changes.
            if (IsManualStintLapCountEnabled)
            {
                if (Mdl.ConfigMng.PitBoardStintLapCount != value)
                {
                    Mdl.ConfigMng.PitBoardStintLapCount = value;
                    OnTimerCheck();
                }
            }
            else
            { 
                if (_stintLapCount != value)
                {
                    _stintLapCount = value;
                    OnTimerCheck();
                }
            }
        }
    }

    /// <summary>
    /// Nombre de tours du stint courant
    /// </summary>
    public int? CurrentStintLapNumber
    {
        // Null until a lap time view has been loaded.
        get { return _lastLapTimeView?.StintLapNumber; }
    }

    /// <summary>
    /// Position de la voiture en distance en m sur le circuit
    /// </summary>
    public double? CarTrackDistance
    {
        get { return _carPosition; }
    }

    /// <summary>
    /// Etat de déployement du panneau au box pour faire face au mur
    /// </summary>
    public bool IsPitBoardDeployed
    {
        get { return _isPitBoardDeployed; }
    }

    /// <summary>
    /// Retourne la dernière erreur associée au pitboard
    /// </summary>
    public string? PitBoardLastError
    {
        // Checks run in order: no device, then a blocked move with its stint-specific message,
        // then the device's own last error.
        get
        {
            if(_pitBoard == null)
            { 
                return LorroRixClientModelManager.BONUS_COMMAND_PITBOARD_DISABLED;
            }
            if(_skipOneAutoControlMove)
            {
                if(_isSecondToLastLapStint)
                {
                    return LorroRixClientModelManager.BONUS_COMMAND_BLOCK_INOUT_RETRACT;
                }
                else if (_isLastLapStint)
                {
                    return LorroRixClientModelManager.BONUS_COMMAND_BLOCK_INOUT_DEPLOY;
                }
                else
                {
                    return LorroRixClientModelManager.BONUS_COMMAND_BLOCK_INOUT;
                }
            }
            return _pitBoard?.LastError;
        }
    }

    public System.Drawing.Size PitBoardSize
    {
        get { return Mdl.ConfigMng.PitBoardSize; }
    }

    public bool IsPitBoardEnabled
    {
        get {return _pitBoard != null; }
    }

    /// <summary>
    /// Etat d'affichage du pitboard en facult autoselect
    /// </summary>
    public PitBoardDisplayStatus PitBoardDisplayStatus
    {
        get { return _pitBoardDisplayStatus; }
    }

    /// <summary>
    /// Tick, stint count and position messages run the check at once on the calling thread; a
    /// config change reloads the board in the background only when its pit board part changed; the
    /// rest are queued for the ProcessActions handlers.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object? args)
    {
        try
        {
            switch (message)
            {
                case MsgDefine.MSG_ModelMetier_Duration_Tick:
                case MsgDefine.MSG_ModelMetier_StintCount_Changed:
                case MsgDefine.MSG_ModelMetier_Position_Changed:
                    OnTimerCheck();
                    break;
                case MsgDefine.MSG_ClientConfig_Changed:
                    if (args is LorroRixClientConfigArg configArg && configArg.PitBoardHasChanged)
                        Task.Run(ReloadPitBoard);
                    break;
                case MsgDefine.MSG_Event_Changed:
                case MsgDefine.MSG_CarDriver_Changed:
                case MsgDefine.MSG_CarDriverChangements_Changed:
                case MsgDefine.MSG_CarForm_Changed:
                case MsgDefine.MSG_CarLive_Changed:
                case MsgDefine.MSG_RaceTime_Changed:
                case MsgDefine.MSG_RaceTimeFilter_Changed:
                case MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Changed:
                case MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Changed:
                case MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_DataChanged:
                case MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Added:
                case MsgDefine.MSG_ModelMetier_PitPoardPresetManager_Preset_Deleted:
                    TryAddToMsQueue(new KeyValuePair<string, object?>(message, args));
                    break;
            }
        }
        catch(Exception ex)
        {
            // Exceptions are logged rather than thrown back to the message sender.
            Logger.Error(ex.Message);
        }
    }

    /// <summary>
    /// Sends a request for all presets; send failures are logged as warnings, not thrown.
    /// </summary>
    public void AskAllPresets()
    {
        try
        {
            Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllPitBoardPresets());
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    /// <summary>
    /// An empty or null list sends nothing; otherwise the presets go out with this instance's id.
    /// </summary>
    public void AskSetPresets(IEnumerable<PitBoardPreset> presets)
    {
        if (presets.IsNullOrEmpty())
            return;

        try
        {
            Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgSetPitBoardPresets(new WcfMsgSetPitBoardPresets.Arguments(presets.ToArray(), Mdl.InstanceID)));
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    /// <summary>
    /// An empty or null id list sends nothing; otherwise the ids go out with this instance's id.
    /// </summary>
    public void AskDeletePresets(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
            return;

        try
        {
            Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeletePitBoardPresets(new WcfMsgDeletePitBoardPresets.Arguments(ids.ToArray(), Mdl.InstanceID)));
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    public IEnumerable<PitBoardPreset>? GetAllPresets()
    {
        return PitBoardPresetMng.GetAllPresets();
    }

    public PitBoardPreset? GetPreset(long id)
    {
        return PitBoardPresetMng.GetPreset(id);
    }

    /// <summary>
    /// On an exception, the view models built so far are still returned.
    /// </summary>
    public IEnumerable<PitBoardPresetViewModel> GetAllPresetViewModels()
    {
        List<PitBoardPresetViewModel> presetVms = new();
        try
        {
            var presets = GetAllPresets();

            if (presets != null)
            {
                foreach (PitBoardPreset preset in presets)
                {
                    var vm = GetPresetViewModel(preset);
                    presetVms.Add(vm);
                }
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
        return presetVms;
    }

    /// <summary>
    /// Items are deserialised from JSON only when Items is empty and JSON exists; each role flag is
    /// true when the preset id equals the id stored for that role.
    /// </summary>
    public PitBoardPresetViewModel? GetPresetViewModel(PitBoardPreset preset)
    {
        if (preset == null)
            return null;

        if (preset.Items.IsNullOrEmpty() && !preset.JsonItems.IsNullOrEmpty())
            preset.DeserializeItemsFromJSON();

        return new(preset)
        {
            IsSecondToLastLapPreset = preset.Id == this.Mdl.SrvClientConfig.ConfigMng.SecondToLastLapPitPoardPreset,
            IsLastLapPreset = preset.Id == this.Mdl.SrvClientConfig.ConfigMng.LastLapPitPoardPreset,
            IsOtherLapsPreset = preset.Id == this.Mdl.SrvClientConfig.ConfigMng.OtherLapsPitPoardPreset,
        };
    }

    /// <summary>
    /// Only the id, name and serialised JSON are filled in; empty content leaves the JSON unset.
    /// </summary>
    public PitBoardPreset? GetPresetFromViewModel(PitBoardPresetViewModel vm)
    {
        PitBoardPreset? preset = new PitBoardPreset()
        {
            Id = vm.Id,
            Name = vm.Name,
        };
        if (!vm.Content.IsNullOrEmpty())
        { 
            var items = GetPresetItemsFromViewModel(vm.Content);
            preset.SerializeItemsToJSON(items);
        }
        return preset;
    }

    /// <summary>
    /// Each element becomes a fixed field, a label or an image, checked in that order; an element
    /// with none of these adds nothing, and every call assigns new Guid ids.
    /// </summary>
    public IEnumerable<DisplayItemInformation>? GetPresetItemsFromViewModel(IEnumerable<PitBoardPresetElementViewModel> vms)
    { 
        var items = new List<DisplayItemInformation>();
        foreach (var elt in vms)
        {
            var item = default(DisplayItemInformation);
            if (elt.IsFixedField)
            {
                item = new DisplayFixedFieldInformation()
                {
                     FixedField = elt.FixedField,
                };
            }
            else if (elt.Text != null)
            {
                item = new DisplayLabelInformation()
                {
                    LabelText = elt.Text,
                };
            }
            else if (elt.Image != null)
            {
                // The image is stored as compressed bytes and read back with
                // ByteArrayDecompressedToObject when the board is drawn.
                item = new DisplayImageInformation()
                {
                    Image = RcSerializer.Instance.ObjectToByteArrayCompressed(elt.Image),
                };
            }
            if (item != null)
            {
                item.Id = Guid.NewGuid();
                item.LocationX = elt.Left;
                item.LocationY = elt.Top;
                item.Width = elt.Width;
                item.Height = elt.Height;
                item.FontFamilyName = elt.FontFamilyName;
                item.FontSize = elt.FontSize;
                item.FontStyle = elt.FontStyle;
                item.FontStretch = elt.FontStretch;
                item.FontWeight = elt.FontWeight;
                item.BackColorArgb = elt.BackColorArgb;
                item.ForeColorArgb = elt.ForeColorArgb;
                item.ZOrder = elt.ZOrder;
                item.TextAlign = elt.TextAlign;
                items.Add(item);
            }
        }
        return items;
    }

    /// <summary>
    /// The renderer is sized from the configured board size, so the preview matches the device.
    /// </summary>
    public ImageRenderer? GetImageRendererFromPresetContent(IEnumerable<DisplayItemInformation> items, bool isDesignMode = false)
    {
        var size = PitBoardSize;
        ImageRenderer img = new ImageRenderer(size.Width, size.Height);

        SetPresetElementIntoImageRenderer(items, img, isDesignMode);
        return img;
    }

    /// <summary>
    /// Works like the overload above but takes editor view models directly, so no conversion step
    /// is needed.
    /// </summary>
    public ImageRenderer? GetImageRendererFromPresetContent(IEnumerable<PitBoardPresetElementViewModel> items)
    {
        var size = PitBoardSize;
        ImageRenderer img = new ImageRenderer(size.Width, size.Height);

        SetPresetElementIntoImageRenderer(items, img);
        return img;
    }

    /// <summary>
    /// An id of zero or less clears the board; an unknown id fails without touching the device;
    /// otherwise the items are drawn onto the device image and sent, all under the lock.
    /// </summary>
    public Result SendToPitBoard(long presetId)
    {
        if (presetId <= 0)
            return ClearPitBoard();

        var preset = PitBoardPresetMng.GetPreset(presetId);
        if (preset == null)
            return Result.Fail("Aucun Preset selectionné");

        Result result = LockResultFunc(() =>
        {
            SetPresetElementIntoImageRenderer(preset.Items, _pitBoard!.Image, false);
            return _pitBoard.Draw();
        });


        // Success marks the preset Displayed; a failure leaves it Selected, so the status shows a
        // pending display.
        _pitBoardDisplayStatus = result.IsSuccess ? PitBoardDisplayStatus.Displayed : PitBoardDisplayStatus.Selected;

        return result;
    }

    /// <summary>
    /// Like SendToPitBoard, this goes through LockResultFunc, so it creates the device on first
    /// use.
    /// </summary>
    public Result ClearPitBoard()
    {
        Result result = LockResultFunc(() =>
        {
            return _pitBoard!.Clear();
        });

        // A successful clear returns the status to Default.
        _pitBoardDisplayStatus = result.IsSuccess ? PitBoardDisplayStatus.Default : PitBoardDisplayStatus.Selected;

        return result;
    }

    public Result DeployPitBoard()
    {
        Result result = LockResultFunc(() =>
        {
            return _pitBoard!.Deploy();
        });

        // The flag follows a successful move, and also a failure whose message equals
        // BONUS_COMMAND_PITBOARD_DISABLED.
        if(result.IsSuccess || result.ErrorMsg == LorroRixClientModelManager.BONUS_COMMAND_PITBOARD_DISABLED)
            _isPitBoardDeployed = true;

        return result;
    }

    public Result RetractPitBoard()
    {
        Result result = LockResultFunc(() =>
        {
            return _pitBoard!.Retract();
        });

        // The same rule as DeployPitBoard applies, so the flag becomes false.
        if (result.IsSuccess || result.ErrorMsg == LorroRixClientModelManager.BONUS_COMMAND_PITBOARD_DISABLED)
            _isPitBoardDeployed = false;

        return result;
    }

    #region Private

    /// <summary>
    /// Items are added in descending ZOrder, for example 3, then 2, then 1; images are
    /// decompressed, and everything else is drawn as text.
    /// </summary>
    private void SetPresetElementIntoImageRenderer(IEnumerable<DisplayItemInformation>? items, ImageRenderer img, bool isDesignMode)
    {
        if (items.IsNullOrEmpty())
            return;

        foreach (DisplayItemInformation item in items!.OrderByDescending(x => x.ZOrder))
        {
            if (item is DisplayImageInformation imgInfo)
            {
                img.AddImage(item.Id, item.LocationX, item.LocationY, item.Width, item.Height, (Image)RcSerializer.Instance.ByteArrayDecompressedToObject(imgInfo.Image));
            }
            else
            {
                FontStyle fontStyle = FontStyle.Regular;
                // For example, a style value of 2 with weight 700 gives Italic combined with Bold.
                if ((int)item.FontStyle > ObliqueFontStyle)
                    fontStyle = FontStyle.Italic;
                if ((int)item.FontWeight > NormalFontWeight)
                    fontStyle |= FontStyle.Bold;
                // Colours are parsed as HTML colour strings, defaulting to black background and
                // white text when empty.
                Color backColor = (!item.BackColorArgb.IsNullOrEmpty()) ? ColorTranslator.FromHtml(item.BackColorArgb) : Color.Black;
                Color foreColor = (!item.ForeColorArgb.IsNullOrEmpty()) ? ColorTranslator.FromHtml(item.ForeColorArgb) : Color.White;


                var txt = string.Empty;
                if(item is DisplayLabelInformation labelInfo)
                { 
                    txt = labelInfo.LabelText;
                }
                else if(item is DisplayFixedFieldInformation fixedFieldInfo)
                {
                    // Design mode shows the field's enum value after a "[" marker instead of live
                    // data.
                    if(isDesignMode)
                        txt = "[" + (fixedFieldInfo.FixedField.GetEnumValue<FixedField>() as string);
                    else
                        txt = GetFixedFieldString(fixedFieldInfo.FixedField);
                }
                // A new Font is built for each text item from the family, size and computed style.
                img.AddText(item.Id, item.LocationX, item.LocationY, item.Width, item.Height, txt, new Font(item.FontFamilyName, (float)item.FontSize, fontStyle), backColor, foreColor, item.TextAlign);
            }
        }
    }

    /// <summary>
    /// Elements with neither image nor text are skipped; the font and colours come from the
    /// element's own helpers.
    /// </summary>
    private void SetPresetElementIntoImageRenderer(IEnumerable<PitBoardPresetElementViewModel> items, ImageRenderer img)
    {
        if (items.IsNullOrEmpty())
            return;

        foreach (PitBoardPresetElementViewModel item in items.OrderByDescending(x => x.ZOrder))
        {
            if (item.Image != null)
            {
                img.AddImage(item.Id, item.Left, item.Top, item.Width, item.Height, item.Image);
            }
            else if(item.Text != null)
            {
                img.AddText(item.Id, item.Left, item.Top, item.Width, item.Height, item.Text, item.GetFont(), item.GetBackColor(), item.GetForeColor(), item.TextAlign);
            }
        }
    }

    /// <summary>
    /// Car number and driver name do not need lap timing; every other field returns an empty string
    /// until a lap time view exists.
    /// </summary>
    private string GetFixedFieldString(FixedField enm)
    {
        switch (enm)
        {
            case FixedField.None:
                return string.Empty;
            case FixedField.CarNumber:
                return PitPoardControlCarNumber;
            case FixedField.DrvShortName:
                // Empty until OnTimerCheck has loaded a car view model.
                return _currentCarVm?.CurrentDriverShortName ?? string.Empty;
            default:
                if (_lastLapTimeView != null)
                { 
                    switch (enm)
                    {
                        case FixedField.GapLeader:
                            return _lastLapTimeView.FormatedGap;
                        case FixedField.DiffCarFront:
                            return _lastLapTimeView.FormatedDiff;
                        case FixedField.DiffCarBehind:
                            return _lastLapTimeView.FormatedDiffFollowingCar;
                        case FixedField.Position:
                            // Position is nullable, and ToString on a null value gives an empty
                            // string.
                            return _lastLapTimeView.Position.ToString()!;
                        case FixedField.GapClassLeader:
                            return _lastLapTimeView.FormatedClassGap;
                        case FixedField.DiffClassCarFront:
                            return _lastLapTimeView.FormatedClassDiff;
                        case FixedField.DiffClassCarBehind:
                            return _lastLapTimeView.FormatedClassDiffFollowingCar;
                        case FixedField.PositionClass:
                            return _lastLapTimeView.ClassPosition.ToString()!;
                        case FixedField.LapStintDone:
                            // An empty string is shown while the stint lap number is null.
                            return CurrentStintLapNumber.ToString()!;
                        case FixedField.LapStintTodo:
                            int stintLapCount = StintLapCount;
                            int? stintLapNber = CurrentStintLapNumber;
                            // For example, 20 stint laps with 17 done shows 3; 17 done of 15 shows
                            // 0; a null lap number makes the difference null, which shows 0.
                            return Math.Max(0, (stintLapCount - stintLapNber) ?? 0).ToString();
                    }
                }
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Opére un lock avant d'appeler la fonction fourni en paramétre pour s'assurer qu'il n'y a pas de conflit avec le thread de calcul de l'autoselect
    /// </summary>
    private Result LockResultFunc(Func<bool> func)
    {
        // Creates the device if needed, runs the call and turns a false return or an exception
        // into a failed Result carrying the device error or the exception message.
        lock (_lockSetPresetAndDisplayOrCheck)
        {
            try
            {
                if (!TryInitPitBoard(false))
                    return Result.Fail("Erreur.UseAutoresponder");

                if (func.Invoke())
                    return Result.Ok();
                else
                    return Result.Fail(_pitBoard?.LastError ?? "Erreur.UseAutoresponder");
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }
    }

    /// <summary>
    /// Builds the device when it is absent or a rebuild is forced; a config object that does not
    /// match the selected type leaves it null and returns false, while an existing device returns
    /// true without rebuilding.
    /// </summary>
    private bool TryInitPitBoard(bool forceReConstruct)
    {
        lock (_lockSetPresetAndDisplayOrCheck)
        {
            if (_pitBoard == null || forceReConstruct)
            {
                var cfg = Mdl.ConfigMng.GetValue();
                switch (cfg.PitBoardType)
                {
                    case PitBoardType.SodaRacingEquipement:
                        if (cfg.PitBoardConfig is PitBoardSodaConfig sodConfig)
                            _pitBoard = new PitBoardSoda(sodConfig);
                        else
                            _pitBoard = null;
                        break;
                    case PitBoardType.Caseliner:
                        if (cfg.PitBoardConfig is PitBoardCaselinerConfig csConfig)
                            _pitBoard = new PitBoardCaseliner(csConfig);
                        else
                            _pitBoard = null;
                        break;
                    case PitBoardType.None:
                        _pitBoard = null;
                        break;
                }

                if (_pitBoard == null)
                    return false;

                // Brightness is pushed here only on first use, when none is stored; later changes
                // go through SetPitBoardBrightness.
                if (!Mdl.ConfigMng.PitBoardBrightness.HasValue)
                {
                    Mdl.ConfigMng.PitBoardBrightness = 0.5;
                    _pitBoard.SetBrightness(PitBoardBrightness!.Value);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Because the getter falls back to 0.5, a brightness value is always present here and is sent
    /// through the lock.
    /// </summary>
    private Result SetPitBoardBrightness()
    {
        if (!PitBoardBrightness.HasValue)
            return Result.Ok();
        return LockResultFunc(() => { return _pitBoard!.SetBrightness(PitBoardBrightness!.Value); });
    }

    private void RefreshCar()
    {
        // Takes the first car of the current event whose number matches exactly, or null when none
        // matches.
        _car = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false).FirstOrDefault(IsPitBoardCarNumber);
    }

    /// <summary>
    /// Refreshes the car and lap view models, recomputes the stint length, chooses the auto preset,
    /// and raises the change message when the display needs updating.
    /// </summary>
    private void OnTimerCheck()
    {
        // Does nothing without a car or when the board type is None.
        if (_car == null || Mdl.ConfigMng.GetValue().PitBoardType == PitBoardType.None)
            return;

        bool changed = false;
        bool needDraw = false;
        long carId = _car.Id;

        var newCarVm = Mdl.SrvCarDriver.GetCurrentCarViewModel(carId);
        var newLastLapTiming = Mdl.SrvTimes.CreateLaptimeViewModel(_car, null);
        // A redraw is needed when the car number or driver changed, or when exactly one of the old
        // and new models is null.
        if (newCarVm != null && _currentCarVm != null)
        {
            if (newCarVm.CarNumber != _currentCarVm.CarNumber || newCarVm.CurrentDriverShortName != _currentCarVm.CurrentDriverShortName)
                needDraw = true;
        }
        else if(newCarVm != null || _currentCarVm != null)
        {
            needDraw = true;
        }
        _currentCarVm = newCarVm;

        // Nine timing values are compared; any difference, or a null on one side only, marks a
        // redraw.
        if (newLastLapTiming != null && _lastLapTimeView != null)
        {
            if (newLastLapTiming.StintLapNumber == _lastLapTimeView.StintLapNumber &&
                newLastLapTiming.Position == _lastLapTimeView.Position &&
                newLastLapTiming.Gap == _lastLapTimeView.Gap &&
                newLastLapTiming.Diff == _lastLapTimeView.Diff &&
                newLastLapTiming.DiffFollowingCar == _lastLapTimeView.DiffFollowingCar &&
                newLastLapTiming.ClassPosition == _lastLapTimeView.ClassPosition &&
                newLastLapTiming.ClassGap == _lastLapTimeView.ClassGap &&
                newLastLapTiming.ClassDiff == _lastLapTimeView.ClassDiff &&
                newLastLapTiming.ClassDiffFollowingCar == _lastLapTimeView.ClassDiffFollowingCar)
            {
                //Rien a changer sur l'affichage 
            }
            else
            { 
                needDraw= true;
            }
        }
        else if (newLastLapTiming != null || _lastLapTimeView != null)
        {
            needDraw = true;
        }
        _lastLapTimeView = newLastLapTiming;

        //evite de changer le preset en plein milieu du processus manuel d'entrée aux stands
        if (_isPitBoardDeployed && IsAutoSelect)
            return;

        // The stint length is the lap count of stint number 1 plus that of stint number 2 when
        // present; for example, 12 plus 3 gives 15.
        _calculationResult = Mdl.CalculByCarResultManager.GetCalculationResult(carId);

        var currentStintResult = _calculationResult?.StintResults?.FirstOrDefault(x => x.StintNumber == 1);

        if(currentStintResult != null)
        { 
            var stint = currentStintResult.LapCount;
            var stintNextRule = _calculationResult?.StintResults?.FirstOrDefault(x => x.StintNumber == 2);
            if (stintNextRule != null)
            {
                stint += stintNextRule.LapCount;
            }
            // A new computed length marks a redraw, because the remaining-laps field depends on
            // it.
            if (_stintLapCount != stint)
            {
                _stintLapCount = stint;
                needDraw = true;
            }       
        }

        // Auto select stays on preset 0 unless the car is running and not retired; in that case it
        // starts from the other-laps preset.
        if(IsAutoSelect)
        { 
            long currentPresetId = 0;
            if (_lastLapTimeView != null && !_lastLapTimeView.IsRetired && _lastLapTimeView.CarStatus == CarStatus.Running)
            {
                currentPresetId = OtherLapsPitPoardPreset;

                var stintLapCount = StintLapCount;
                if (stintLapCount > 0)
                {
                    var stintCurrentNumber = _lastLapTimeView.StintLapNumber;

                    // With 20 stint laps, lap 18 is the second-to-last lap and laps 19 or more
                    // count as the last.
                    _isSecondToLastLapStint = stintCurrentNumber == stintLapCount - 2;
                    _isLastLapStint = stintCurrentNumber >= stintLapCount - 1;

                    // A role preset of 0 is not used, so the other-laps preset stays in place for
                    // that lap.
                    if (_isSecondToLastLapStint && SecondToLastLapPitPoardPreset > 0)
                        currentPresetId = SecondToLastLapPitPoardPreset;
                    else if (_isLastLapStint && LastLapPitPoardPreset > 0)
                        currentPresetId = LastLapPitPoardPreset;
                }
                else
                {
                    _isSecondToLastLapStint = false;
                    _isLastLapStint = false;
                }

                // A preset id that does not exist, including 0, blocks auto control moves until a
                // later check finds a valid preset.
                var dbgpreset = PitBoardPresetMng.GetPreset(currentPresetId);
                _skipOneAutoControlMove = (dbgpreset == null);
            }
            if(_currentPresetId != currentPresetId)
            {
                _currentPresetId = currentPresetId;
                changed = true;
            }
        }
        else
        { 
            // Turning auto select off clears the block.
            _skipOneAutoControlMove = false;
        }

        // The non-short-circuit OR is harmless here, since both flags are already computed.
        if (changed | needDraw)
        {
            // A preset change always notifies; a data-only change notifies only for a real,
            // non-extrapolated lap that has a position.
            if (changed || _lastLapTimeView != null && !_lastLapTimeView.IsExtrapolatedLap && _lastLapTimeView.Position != null)
            {
                _pitBoardDisplayStatus = PitBoardDisplayStatus.Selected;
                SendMvpMsg(MsgDefine.MSG_ModelMetier_PitBoard_CurrentPresetId_Changed);
            }
        }
    }

    /// <summary>
    /// Computes the car's track distance, decides whether the board should be out, and confirms a
    /// change only after a delay.
    /// </summary>
    private void OnTimerPosition()
    {
        // The device is dropped under the lock when the type is None, so later calls recreate it
        // if the type changes.
        if (Mdl.ConfigMng.GetValue().PitBoardType == PitBoardType.None)
        {
            lock (_lockSetPresetAndDisplayOrCheck)
            {
                _pitBoard = null;
            }
            return;
        }

        if (_car == null)
            return;

        // The timer is paused here and restarted in OnTimerPositionTask's finally block.
        _timerPosition.Change(-1, -1);
        bool inout = false;
        bool stateChanged = false;
        double carPosition = double.NaN;
        var carId = _car.Id;

        if (UseGps)
        {
            if(Mdl.SrvRaceTime.RaceTimeViewModel != null)
            { 
                // Live race time uses the live GPS fix; otherwise the fix at the current filter
                // time is used, along with the previous distance or 0.
                var gps = Mdl.SrvRaceTime.RaceTimeViewModel.IsLive ? Mdl.SrvCalculPosition.GetCarGpsLivePositionAt(carId) : Mdl.SrvCalculPosition.GetCarGpsPositionAt(carId, Mdl.SrvRaceTime.CurrentRaceTimeFilter);
                if (gps != null)
                    carPosition = Mdl.SrvCalculPosition.DataManagerKml.GetDistanceAt(gps.Value, _carPosition ?? 0);
            }
        }
        else
        { 
            carPosition = Mdl.SrvCalculPosition.GetCarPositionAt(carId, Mdl.SrvRaceTime.CurrentRaceTimeFilter, false);
        }

        // A NaN result clears the stored distance to null.
        if (!double.IsNaN(carPosition))
        {
            if (_carPosition == null || _carPosition != carPosition)
            {
                _carPosition = carPosition;
            }
        }
        else if(double.IsNaN(carPosition) && _carPosition != null)
        {
            _carPosition = null;
        }

        if (IsAutoControl)
        { 
            // A car that is retired or not running keeps the target at false, which retracts the
            // board.
            if (_lastLapTimeView == null || (!_lastLapTimeView.IsRetired && _lastLapTimeView.CarStatus == CarStatus.Running))
            { 
                if(PitBoardDeployTrackDistance == 0 && PitBoardRetractTrackDistance == 0) //Auto response inactive
                {
                    inout = false;
                }
                else if(PitBoardDeployTrackDistance <= PitBoardRetractTrackDistance)
                {
                    // For example, with deploy at 100 and retract at 300, a car at 250 is inside
                    // and a car at 300 is outside.
                    inout = (_carPosition >= PitBoardDeployTrackDistance && _carPosition < PitBoardRetractTrackDistance);
                }
                else
                {
                    // The window wraps past the line; with deploy at 5000 and retract at 200,
                    // positions 5100 and 150 are inside and 1000 is outside; a null distance
                    // compares false.
                    inout = (_carPosition >= PitBoardDeployTrackDistance || _carPosition < PitBoardRetractTrackDistance);
                }
            }
            // A change is committed only after the same target has held for 500 ms when deploying
            // or 1000 ms when retracting.
            if (_isPitBoardDeployed != inout && _autoResponderPendingState != null && _autoResponderPendingState == inout) //wait X ms before change order state
            {
                if (DateTime.UtcNow > _autoResponderPendingSince.AddMilliseconds(inout ? 500 : 1000))
                {
                    _isPitBoardDeployed = inout;
                    _autoResponderPendingState = null;
                    stateChanged = true;
                }
            }
            // A new target restarts the clock; after a commit, the cleared candidate is set again
            // here to the committed state.
            if (_autoResponderPendingState == null || _autoResponderPendingState != inout)
            {
                _autoResponderPendingState = inout;
                _autoResponderPendingSince = DateTime.UtcNow;
            }
        }
        // The device move runs off the timer thread, which is also where the timer is restarted.
        Task.Run(() => OnTimerPositionTask(stateChanged));
    }

    /// <summary>
    /// Moves the board only for a committed auto control change; a failed move sets the block flag,
    /// and _isPitBoardDeployed keeps its new value.
    /// </summary>
    private void OnTimerPositionTask(bool stateChanged)
    {
        try
        {
            // An early return still restarts the timer through the finally block.
            if (_skipOneAutoControlMove)
                return;

            if (IsAutoControl && stateChanged)
            {
                if (_isPitBoardDeployed)
                {
                    if (!LockResultFunc(() => { return _pitBoard!.Deploy(); }).IsSuccess)
                        _skipOneAutoControlMove = true; //Bloque la facult d'un mouvement jusqu'a en que la prochaine selection de preset arrive.
                }
                else
                {
                    if (!LockResultFunc(() => { return _pitBoard!.Retract(); }).IsSuccess)
                        _skipOneAutoControlMove = true; //Bloque la facult d'un mouvement jusqu'a en que la prochaine selection de preset arrive.
                }
            }
        }
        finally
        {
            _timerPosition.Change(500, 500);
        }
    }

    /// <summary>
    /// Pings the device and raises a message on failure; with type None the timer keeps running but
    /// does nothing.
    /// </summary>
    private void OnTimerPing()
    {
        if (Mdl.ConfigMng.GetValue().PitBoardType == PitBoardType.None)
            return;

        _timerPing.Change(-1, -1);
        if(!LockResultFunc(() => { return _pitBoard!.Ping(); }).IsSuccess)
        {
            SendMvpMsg(MsgDefine.MSG_ModelMetier_PitBoard_Ping_Failed);
        }
        _timerPing.Change(2000, 2000);
    }

    /// <summary>
    /// Reloads the car first, because both the check and position steps depend on it.
    /// </summary>
    private void OnEventChanged(List<object> delegateList)
    {
        try
        {
            RefreshCar();
            OnTimerCheck();
            OnTimerPosition();
        }
        catch (Exception ex)
        {
            Logger.Warn((GetType()).Name + "::" + ex.Message);
        }
    }

    private void OnRaceTimeChanged(List<object> delegateList)
    {
        try
        {
            // Resetting the distance and lap view makes the next check treat all timing as
            // changed.
            _carPosition = 0; //Change la position interne pour forcer l'update
            _lastLapTimeView = null;
            OnTimerCheck();
            OnTimerPosition();
        }
        catch (Exception ex)
        {
            Logger.Warn((GetType()).Name + "::" + ex.Message);
        }
    }

    /// <summary>
    /// Preset edits can add, remove or rename a role preset, so both steps are rerun.
    /// </summary>
    private void OnPresetsChanged(List<object> delegateList)
    {
        try
        {
            OnTimerCheck();
            OnTimerPosition();
        }
        catch (Exception ex)
        {
            Logger.Warn((GetType()).Name + "::" + ex.Message);
        }
    }

    private void OnPositionTimerElapsed(object? args)
    {
        OnTimerPosition();
    }

    private void OnPingTimerElapsed(object? args)
    {
        OnTimerPing();
    }

    /// <summary>
    /// Rebuilds the device from the new config, blanks it, then recomputes the preset and the
    /// position state.
    /// </summary>
    private void ReloadPitBoard()
    {
        TryInitPitBoard(true);
        ClearPitBoard();
        OnTimerCheck();
        OnTimerPosition();
    }

    private bool IsPitBoardCarNumber(Car car)
    {
        // Exact, case-sensitive comparison; a null number on either side matches only another
        // null.
        return String.Equals(PitPoardControlCarNumber, car.CarNumber);
    }

    #endregion
}
