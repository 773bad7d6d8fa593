/*
 * Drives the client's main window: it exposes ribbon commands whose handlers open dialogs or dock
 * views, most of them queued on the view dispatcher, and it reacts to MVP messages by copying
 * service state into MainViewModel. Startup runs in two background steps. LoadLanguage runs after
 * ViewLoaded. InitVlcLib runs from OnViewReady, builds the wired view model, initializes VLC and
 * then starts the race clock. Starting and stopping the data and video streams goes through
 * confirmation prompts whose callbacks call serviceDataStream and serviceVideoStream. Ghost car
 * lists flow both ways between the car selection service and the view model, and CloseView stops
 * the clock timer and reconnect attempts before the base closes the view.
 */
namespace LorroRix.Client.Presenter
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows.Input;
  using Atom.Core;
  using Atom.Core.Security;
  using Atom.Media;
  using Atom.Mvp;
  using Atom.Mvp.Wpf;
  using Atom.Mvp.Wpf.Views;
  using NLog;
  using LorroRix.Client.IService.Service;
  using LorroRix.Client.IView.Presenter;
  using LorroRix.Client.IView.View;
  using LorroRix.Client.ObjectData.PersistenceData;
  using LorroRix.Client.ObjectData.ViewModel;
  using LorroRix.Client.StaticData;
  using LorroRix.ObjectData;
  using LorroRix.ObjectData.Helpers;
  using LorroRix.StaticData;
  using LorroRix.Client.ObjectData.Entities;

  public partial class PresenterMain : PresenterMainBaseWpf<IViewMain>, IPresenterMain, IPresenter
  {
    #region Field

    /// <summary>
    /// Services handed in by the constructor and held for the presenter's life. serviceCtxSelector
    /// supplies the current event, session and stream state that most checks read. serviceConfig
    /// supplies the client settings and stores changes to them.
    /// </summary>
    private readonly IServiceRpcClient serviceRpcClient;

    private readonly IServiceClientConfig serviceConfig;

    private readonly IServiceContextSelector serviceCtxSelector;

    private readonly IServiceEventSession serviceEventSession;

    private readonly IServiceDataStream serviceDataStream;

    private readonly IServiceTimes serviceTimes;

    private readonly IServiceRaceTime serviceRaceTime;

    private readonly IServiceVideoStream serviceVideoStream;

    private readonly IServiceRaceItem serviceRaceItem;

    private readonly IServiceCarSelection serviceCarSelection;

    private readonly IServiceCarDriver serviceCar;

    private readonly IServiceClass serviceClass;

    private readonly IServiceTextMessage serviceTextMessage;

    /// <summary>
    /// Bound state of the main window. InitVlcLib replaces it with a fresh instance wired to
    /// MainViewModel_PropertyChanged. OnMvpMsgreceived creates an unwired one when a message
    /// arrives first. Both pass LoadGhostCars and LoadAvailableGhostCars so the view model can
    /// build its car lists.
    /// </summary>
    private MainViewModel mainViewModel;

    /// <summary>
    /// Taken from serviceRaceTime at construction, so the clock text read by FormatedLocalTimeNow
    /// comes from that service's view model.
    /// </summary>
    private RaceTimeViewModel raceTimeViewModel;

    /// <summary>
    /// Backing fields for the command properties below. Each is built on its first read, and the
    /// same instance is returned afterwards, so bindings keep one command object.
    /// </summary>
    private ICommand cmdChangeLog;

    private ICommand cmdAbout;

    private ICommand cmdLicense;

    private ICommand cmdOpenLogs;

    private ICommand cmdOpenStrategyEngineLogs;

    private ICommand cmdOpenOptions;

    private ICommand cmdOpenConnectedClients;

    private ICommand cmdNewEvent;

    private ICommand cmdEditSession;

    private ICommand cmdStartStopDataStream;

    private ICommand cmdEditDataStreamConfig;

    private ICommand cmdStartStopVideoStream;

    private ICommand cmdOpenNotifications;

    private ICommand cmdOpenLeaderBoard;

    private ICommand cmdOpenReplayerLogs;

    private ICommand cmdOpenLiveGaps;

    private ICommand cmdEditCar;

    private ICommand cmdEditTrack;

    private ICommand cmdDisplayLiveTrack;

    private ICommand cmdDisplayVideo;

    private ICommand cmdDisplayAudio;

    private ICommand cmdDisplayGridLaps;

    private ICommand cmdDisplayGridStints;

    private ICommand cmdDisplayDrivingTimes;

    private ICommand cmdImportTimingReport;

    private ICommand cmdImportEventFromFile;

    private ICommand cmdOpenStrategy;

    private ICommand cmdOpenLaptimeGraph;

    private ICommand cmdOpenStintGraph;

    private ICommand cmdOpenGapGraph;

    private ICommand cmdOpenRaceMessages;

    private ICommand cmdOpenCustomViews;

    private ICommand cmdOpenServerConfig;

    private ICommand cmdOpenInstantSpeedCompre;

    private ICommand cmdOpenTrajectory;

    private ICommand cmdOpenLapDetail;

    private ICommand cmdUpdateGhostCars;

    private ICommand cmdOpenRaceScheduler;

    private ICommand cmdOpenTextMessages;

    private ICommand cmdGpsConfiguration;

    private ICommand cmdOpenEditClass;

    private ICommand cmdOpenRaceItems;

    private ICommand cmdOpenMediaControl;

    private ICommand cmdOpenPitBoard;

    private ICommand cmdOpenRaceStatistics;

    private ICommand cmdGenerateReport;

    private ICommand cmdEditReport;

    /// <summary>
    /// Cleared by CloseView, so a connection close seen while the window shuts down does not open
    /// the login dialog.
    /// </summary>
    private bool tryReconnect = true;

    /// <summary>
    /// Holds the result of VideoTools.InitVlc in InitVlcLib; until it is true, PlayTextMessage
    /// plays nothing.
    /// </summary>
    private bool isVlcInitialized;

    /// <summary>
    /// Fires at once and then every second (due 0, period 1000 ms) on a thread-pool thread to
    /// refresh the clock text; CloseView halts it with Change(-1, -1).
    /// </summary>
    private Timer dateTimer;

    #endregion Field

    #region Constructor

    public PresenterMain(IViewMain aView,
                         IServiceClientConfig srvConfig,
                         IServiceRpcClient srvClient,
                         IServiceContextSelector srvCtxSelector,
                         IServiceEventSession srvEventSession,
                         IServiceDataStream srvDataStream,
                         IServiceTimes srvTimes,
                         IServiceRaceTime srvRaceTime,
                         IServiceVideoStream srvVideoStream,
                         IServiceRaceItem srvRaceItem,
                         IServiceCarSelection srvCarSelection,
                         IServiceCarDriver serviceCar,
                         IServiceClass serviceClass,
                         IServiceTextMessage srvTextMessage)
      : base(aView)
    {
      this.serviceRpcClient    = srvClient;
      this.serviceConfig       = srvConfig;
      this.serviceCtxSelector  = srvCtxSelector;
      this.serviceEventSession = srvEventSession;
      this.serviceDataStream   = srvDataStream;
      this.serviceTimes        = srvTimes;
      this.serviceRaceTime     = srvRaceTime;
      this.serviceVideoStream  = srvVideoStream;
      this.serviceRaceItem     = srvRaceItem;
      this.serviceCarSelection = srvCarSelection;
      this.serviceCar          = serviceCar;
      this.serviceClass        = serviceClass;
      this.serviceTextMessage  = srvTextMessage;

      // The presenter's own reference comes from the race time service, so Tmr_DisplayDate can
      // read FormatedLocalTimeNow from the first tick, before InitVlcLib has run.
      this.raceTimeViewModel = this.serviceRaceTime.RaceTimeViewModel;

      // Every message handled in OnMvpMsgreceived is subscribed here, each with the priority
      // passed to the MVP base. A close from the RPC client leads to the reconnect dialog.
      this.SubscribeMvpMsg(ServiceRpcClientMessages.OnClose, MsgPriority.Major);
      this.SubscribeMvpMsg(MainViewMessages.SelectAndDisplayEvent, MsgPriority.Major);
      this.SubscribeMvpMsg(MainViewMessages.SelectAndDisplaySession, MsgPriority.Major);
      this.SubscribeMvpMsg(ServiceContextMessages.EventsUpdated, MsgPriority.Before);
      this.SubscribeMvpMsg(MainViewMessages.ImportTimingReport, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceContextMessages.CurrentDataStreamStatusChanged, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceContextMessages.VideoStreamStatusUpdated, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceContextMessages.CurrentVideoStreamRecordingCountChanged, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceContextMessages.IsVideoStreamServiceAvailable, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceContextMessages.CurrentMediaProgressChanged, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceRpcClientMessages.ConnectionModeChanged, MsgPriority.Normal);
      this.SubscribeMvpMsg(MainViewMessages.ApplicationMenuRequest, MsgPriority.Before);
      this.SubscribeMvpMsg(MainViewMessages.RefreshData, MsgPriority.Normal);
      this.SubscribeMvpMsg(ServiceContextMessages.RaceItemChanged, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceTextMessageMessages.GpsStatusChanged, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceTextMessageMessages.GpsConfigurationChanged, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceTextMessageMessages.TextMessageRequestRead, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceContextMessages.CarsUpdated, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceContextMessages.CarSelectionUpdated, MsgPriority.Before);
      this.SubscribeMvpMsg(ViewMvpMessages.OpenCarSelectionViewFromMainView, MsgPriority.Before);
      this.SubscribeMvpMsg(ServiceContextMessages.DriversUpdated, MsgPriority.Before);

      // A due time of 0 makes the first tick immediate; the callback runs on a pool thread, not on
      // the UI thread.
      this.dateTimer = new Timer(this.Tmr_DisplayDate, null, 0, 1000);
      ((IViewLoaded)this.View).ViewLoaded += this.View_ViewLoaded;
    }

    private void View_ViewLoaded(object sender, System.EventArgs e)
    {
      // Runs LoadLanguage on a pool thread, so the change-log check, which reads and may write the
      // client config, does not hold up the view's load.
      Task.Run(this.LoadLanguage);
    }

    #endregion Constructor

    #region IPresenterMain Members

    /// <summary>
    /// The layout's active view changed; the other presenters are told with the view as argument.
    /// </summary>
    public void ActiveViewChanged(IView e) => this.SendMvpMsg(MvpLabelMsg.ActiveViewChanged, e);

    #region Property MainViewModel

    /// <summary>
    /// Setting this raises PropertyChanged for the view's bindings. InitVlcLib uses this setter,
    /// while OnMvpMsgreceived writes the field directly and so raises nothing.
    /// </summary>
    public MainViewModel MainViewModel
    {
      get
      {
        return this.mainViewModel;
      }

      set
      {
        this.mainViewModel = value;
        this.OnPropertyChanged(nameof(this.MainViewModel));
      }
    }

    #endregion Property MainViewModel

    #region Property RaceTimeViewModel

    public RaceTimeViewModel RaceTimeViewModel
    {
      get
      {
        return this.raceTimeViewModel;
      }

      set
      {
        this.raceTimeViewModel = value;
        this.OnPropertyChanged(nameof(this.RaceTimeViewModel));
      }
    }

    #endregion Property RaceTimeViewModel

    #region Property FormatedLocalTimeNow

    /// <summary>
    /// Re-read once per second because Tmr_DisplayDate raises PropertyChanged for it; the text
    /// itself comes from raceTimeViewModel.
    /// </summary>
    public string FormatedLocalTimeNow => this.raceTimeViewModel.FormatedLocalTimeNow;

    #endregion Property FormatedLocalTimeNow

    #region Property LocalTimeText

    public string LocalTimeText
    {
      get
      {
        // A null or empty offset text gives "Local time = UTC"; any other text X is appended after
        // a space, giving "Local time = UTC X". The property is re-announced on event selection
        // and on event updates.
        string result = DateTimeHelper.GetLocalTimeOffset();
        if (string.IsNullOrEmpty(result))
        {
          return "Local time = UTC";
        }

        return "Local time = UTC " + result + string.Empty;
      }
    }

    #endregion Property LocalTimeText

    #region Property GhostCarsEnabled

    public bool GhostCarsEnabled
    {
      get
      {
        // Read from the licence on each get; the same GhostCar permission gates UpdateGhostCars.
        return LicenseInformation.Instance.GetPermission(LorroRixPermissions.GhostCar);
      }
    }

    #endregion Property GhostCarsEnabled

    #region Property WebApiEnabled

    public bool WebApiEnabled
    {
      get
      {
        bool result = LicenseInformation.Instance.GetPermission(LorroRixPermissions.WebApi);
        bool config = this.serviceConfig.ConfigMng.WebApiEnabled;
        // True only when the licence grants WebApi and the client config enables it; either one
        // alone gives false. The property is re-announced on each RefreshData message.
        return result && config;
      }
    }

    #endregion Property WebApiEnabled

    #region Property VlcLibDirectory

    public string VlcLibDirectory
    {
      get
      {
        string vlcLibDirectory = this.serviceConfig.ConfigMng.VlcLibDirectory;
        // Returns the configured path only when it is non-empty and the directory exists;
        // otherwise it returns null, which InitVlcLib passes to VideoTools.InitVlc.
        if (string.IsNullOrEmpty(vlcLibDirectory) == false && Directory.Exists(vlcLibDirectory))
        {
          return vlcLibDirectory;
        }

        return null;
      }
    }

    #endregion Property VlcLibDirectory

    #region Property IsFollowCurrentSession

    public bool IsFollowCurrentSession
    {
      get
      {
        // The value lives in the client config, not in a field, so the getter always reflects the
        // stored value.
        return this.serviceConfig.ConfigMng.GetValue().FollowCurrentSession;
      }

      set
      {
        var config = this.serviceConfig.ConfigMng.GetValue();
        // Saves and broadcasts only on a real change; setting the same value again neither saves
        // the config nor sends RefreshData. This presenter subscribes to RefreshData too, so it
        // also rebuilds its own web API URL and re-announces WebApiEnabled.
        if (config.FollowCurrentSession != value)
        {
          config.FollowCurrentSession = value;
          this.serviceConfig.ConfigMng.SetValue(config);

          this.SendMvpMsg(MainViewMessages.RefreshData, new LorroRixClientConfigArg(false, false, true, false, false, false));
        }
      }
    }

    #endregion Property IsFollowCurrentSession

    #region Command CmdChangeLog

    public ICommand CmdChangeLog
    {
      get
      {
        // The ?? creates the command on first read only; the execute lambda ignores its parameter.
        // Commands built with one lambda carry no enabling condition of their own.
        return this.cmdChangeLog ?? (this.cmdChangeLog = new RelayCommand(c => this.Exe_ChangeLog()));
      }
    }

    #endregion Command CmdChangeLog

    #region Command CmdAbout

    public ICommand CmdAbout
    {
      get
      {
        return this.cmdAbout ?? (this.cmdAbout = new RelayCommand(c => this.Exe_About()));
      }
    }

    #endregion Command CmdAbout

    #region Command CmdLicense

    public ICommand CmdLicense
    {
      get
      {
        return this.cmdLicense ?? (this.cmdLicense = new RelayCommand(c => this.Exe_License()));
      }
    }

    #endregion Command CmdLicense

    #region Command CmdOpenLogs

    public ICommand CmdOpenLogs
    {
      get
      {
        return this.cmdOpenLogs ?? (this.cmdOpenLogs = new RelayCommand(c => this.Exe_OpenLogs()));
      }
    }

    #endregion Command CmdOpenLogs

    #region Command CmdOpenStrategyEngineLogs

    public ICommand CmdOpenStrategyEngineLogs
    {
      get
      {
        // The second lambda gates the command: it is enabled only when ApplicationInformation
        // reports the full version. The same gate is used for audio, stint grid, driving times,
        // stint graph, custom views, server config, speed comparison and text messages.
        return this.cmdOpenStrategyEngineLogs ?? (this.cmdOpenStrategyEngineLogs = new RelayCommand(c => this.Exe_OpenStrategyEngineLogs(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenStrategyEngineLogs

    #region Command CmdOpenOptions

    public ICommand CmdOpenOptions
    {
      get
      {
        return this.cmdOpenOptions ?? (this.cmdOpenOptions = new RelayCommand(c => this.Exe_OpenOptions()));
      }
    }

    #endregion Command CmdOpenOptions

    #region Command CmdOpenConnectedClients

    public ICommand CmdOpenConnectedClients
    {
      get
      {
        // Enabled only for an Admin user connected in Remote mode; failing either condition
        // disables it.
        return this.cmdOpenConnectedClients ?? (this.cmdOpenConnectedClients = new RelayCommand(c => this.Exe_OpenConnectedClients(), c => this.serviceRpcClient.UserLevel == MvpUserLevel.Admin && this.serviceRpcClient.ConnectionMode == EConnectionMode.Remote));
      }
    }

    #endregion Command CmdOpenConnectedClients

    #region Command CmdNewEvent

    public ICommand CmdNewEvent
    {
      get
      {
        return this.cmdNewEvent ?? (this.cmdNewEvent = new RelayCommand(c => this.Exe_NewEvent()));
      }
    }

    #endregion Command CmdNewEvent

    #region Command CmdEditSession

    public ICommand CmdEditSession
    {
      get
      {
        return this.cmdEditSession ?? (this.cmdEditSession = new RelayCommand(c => this.Exe_EditSession()));
      }
    }

    #endregion Command CmdEditSession

    #region Command CmdEditCar

    public ICommand CmdEditCar
    {
      get
      {
        return this.cmdEditCar ?? (this.cmdEditCar = new RelayCommand(c => this.Exe_EditCar()));
      }
    }

    #endregion Command CmdEditCar

    #region Command CmdEditTrack

    public ICommand CmdEditTrack
    {
      get
      {
        return this.cmdEditTrack ?? (this.cmdEditTrack = new RelayCommand(c => this.Exe_EditTrack()));
      }
    }

    #endregion Command CmdEditTrack

    #region Command CmdDisplayLiveTrack

    public ICommand CmdDisplayLiveTrack
    {
      get
      {
        return this.cmdDisplayLiveTrack ?? (this.cmdDisplayLiveTrack = new RelayCommand(c => this.Exe_OpenLiveTrack()));
      }
    }

    #endregion Command CmdDisplayLiveTrack

    #region Command CmdDisplayVideo

    public ICommand CmdDisplayVideo
    {
      get
      {
        return this.cmdDisplayVideo ?? (this.cmdDisplayVideo = new RelayCommand(c => this.Exe_OpenVideoContainer()));
      }
    }

    #endregion Command CmdDisplayVideo

    #region Command CmdDisplayAudio

    public ICommand CmdDisplayAudio
    {
      get
      {
        return this.cmdDisplayAudio ?? (this.cmdDisplayAudio = new RelayCommand(c => this.Exe_OpenAudioContainer(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdDisplayAudio

    #region Command CmdDisplayGridLaps

    public ICommand CmdDisplayGridLaps
    {
      get
      {
        return this.cmdDisplayGridLaps ?? (this.cmdDisplayGridLaps = new RelayCommand(c => this.Exe_OpenGridLaps()));
      }
    }

    #endregion Command CmdDisplayGridLaps

    #region Command CmdDisplayGridStints

    public ICommand CmdDisplayGridStints
    {
      get
      {
        return this.cmdDisplayGridStints ?? (this.cmdDisplayGridStints = new RelayCommand(c => this.Exe_OpenGridStints(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdDisplayGridStints

    #region Command CmdDisplayDrivingTimes

    public ICommand CmdDisplayDrivingTimes
    {
      get
      {
        return this.cmdDisplayDrivingTimes ?? (this.cmdDisplayDrivingTimes = new RelayCommand(c => this.Exe_OpenDrivingTimes(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdDisplayDrivingTimes

    #region Command CmdImportTimingReport

    public ICommand CmdImportTimingReport
    {
      get
      {
        // Offered only to Admin users and only while the data stream status is Stopped.
        // CmdOpenReplayerLogs uses the same two conditions.
        return this.cmdImportTimingReport ?? (this.cmdImportTimingReport = new RelayCommand(c => this.Exe_ImportTimingReport(), c => this.serviceRpcClient.UserLevel == MvpUserLevel.Admin && this.serviceCtxSelector.CurrentDataStreamStatus == DataStreamStatus.Stopped));
      }
    }

    #endregion Command CmdImportTimingReport

    #region Command CmdImportEventFromFile

    public ICommand CmdImportEventFromFile
    {
      get
      {
        return this.cmdImportEventFromFile ?? (this.cmdImportEventFromFile = new RelayCommand(c => this.Exe_ImportEventFromFile()));
      }
    }

    #endregion Command CmdImportEventFromFile

    #region Command CmdStartStopDataStream

    public ICommand CmdStartStopDataStream
    {
      get
      {
        // One command toggles the stream. Exe_ValidateDataStreamDialog picks stop or start from
        // the current state, and CanExe_StartDataStream enables the command when either direction
        // is possible.
        return this.cmdStartStopDataStream ?? (this.cmdStartStopDataStream = new RelayCommand(c => this.Exe_ValidateDataStreamDialog(), this.CanExe_StartDataStream));
      }
    }

    #endregion Command CmdStartStopDataStream

    #region Command CmdEditDataStreamConfig

    public ICommand CmdEditDataStreamConfig
    {
      get
      {
        return this.cmdEditDataStreamConfig ?? (this.cmdEditDataStreamConfig = new RelayCommand(c => this.Exe_EditDataStreamConfig()));
      }
    }

    #endregion Command CmdEditDataStreamConfig

    #region Command CmdCancelStartDataStream

    public ICommand CmdCancelStartDataStream
    {
      get
      {
        // Built anew on every read rather than cached. It runs the same toggle handler, but its
        // gate allows it only while the stream can be stopped, so when enabled the handler takes
        // the stop branch.
        return new RelayCommand(c => this.Exe_ValidateDataStreamDialog(), this.CanExe_StopDataStream);
      }
    }

    #endregion Command CmdCancelStartDataStream

    #region Command CmdStartStopVideoStream

    public ICommand CmdStartStopVideoStream
    {
      get
      {
        // Toggle for video recording, gated by CanExe_VideoStream and handled by
        // Exe_ValidateStartStopVideoStreamDialog.
        return this.cmdStartStopVideoStream ?? (this.cmdStartStopVideoStream = new RelayCommand(c => this.Exe_ValidateStartStopVideoStreamDialog(), this.CanExe_VideoStream));
      }
    }

    #endregion Command CmdStartStopVideoStream

    #region Command CmdOpenNotifications

    public ICommand CmdOpenNotifications
    {
      get
      {
        return this.cmdOpenNotifications ?? (this.cmdOpenNotifications = new RelayCommand(c => this.Exe_OpenNotifications()));
      }
    }

    #endregion Command CmdOpenNotifications

    #region Command CmdOpenLeaderBoard

    public ICommand CmdOpenLeaderBoard
    {
      get
      {
        return this.cmdOpenLeaderBoard ?? (this.cmdOpenLeaderBoard = new RelayCommand(c => this.Exe_OpenLeaderBoard()));
      }
    }

    #endregion Command CmdOpenLeaderBoard

    #region Command CmdOpenReplayerLogs

    public ICommand CmdOpenReplayerLogs
    {
      get
      {
        return this.cmdOpenReplayerLogs ?? (this.cmdOpenReplayerLogs = new RelayCommand(c => this.Exe_OpenReplayerServer(), c => this.serviceRpcClient.UserLevel == MvpUserLevel.Admin && this.serviceCtxSelector.CurrentDataStreamStatus == DataStreamStatus.Stopped));
      }
    }

    #endregion Command CmdOpenReplayerLogs

    #region Command CmdOpenLiveGaps

    public ICommand CmdOpenLiveGaps
    {
      get
      {
        return this.cmdOpenLiveGaps ?? (this.cmdOpenLiveGaps = new RelayCommand(c => this.Exe_OpenLiveGaps()));
      }
    }

    #endregion Command CmdOpenLiveGaps

    #region Command CmdOpenStrategy

    public ICommand CmdOpenStrategy
    {
      get
      {
        return this.cmdOpenStrategy ?? (this.cmdOpenStrategy = new RelayCommand(c => this.Exe_OpenStrategy()));
      }
    }

    #endregion Command CmdOpenStrategy

    #region Command CmdOpenLaptimeGraph

    public ICommand CmdOpenLaptimeGraph
    {
      get
      {
        return this.cmdOpenLaptimeGraph ?? (this.cmdOpenLaptimeGraph = new RelayCommand(c => this.Exe_OpenLaptimeGraph()));
      }
    }

    #endregion Command CmdOpenLaptimeGraph

    #region Command CmdOpenStintGraph

    public ICommand CmdOpenStintGraph
    {
      get
      {
        return this.cmdOpenStintGraph ?? (this.cmdOpenStintGraph = new RelayCommand(c => this.Exe_OpenStintGraph(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenStintGraph

    #region Command CmdOpenGapGraph

    public ICommand CmdOpenGapGraph
    {
      get
      {
        return this.cmdOpenGapGraph ?? (this.cmdOpenGapGraph = new RelayCommand(c => this.Exe_OpenGapGraph()));
      }
    }

    #endregion Command CmdOpenGapGraph

    #region Command CmdOpenRaceMessages

    public ICommand CmdOpenRaceMessages
    {
      get
      {
        return this.cmdOpenRaceMessages ?? (this.cmdOpenRaceMessages = new RelayCommand(c => this.Exe_OpenLiveMessages()));
      }
    }

    #endregion Command CmdOpenRaceMessages

    #region Command CmdOpenCustomViews

    public ICommand CmdOpenCustomViews
    {
      get
      {
        return this.cmdOpenCustomViews ?? (this.cmdOpenCustomViews = new RelayCommand(c => this.Exe_OpenCustomViews(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenCustomViews

    #region Command CmdOpenServerConfig

    public ICommand CmdOpenServerConfig
    {
      get
      {
        return this.cmdOpenServerConfig ?? (this.cmdOpenServerConfig = new RelayCommand(c => this.Exe_OpenServerConfig(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenServerConfig

    #region Command CmdOpenInstantSpeedCompre

    public ICommand CmdOpenInstantSpeedCompre
    {
      get
      {
        return this.cmdOpenInstantSpeedCompre ?? (this.cmdOpenInstantSpeedCompre = new RelayCommand(c => this.Exe_OpenInstantSpeedComparison(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenInstantSpeedCompre

    #region Command CmdOpenTrajectory

    public ICommand CmdOpenTrajectory
    {
      get
      {
        return this.cmdOpenTrajectory ?? (this.cmdOpenTrajectory = new RelayCommand(c => this.Exe_OpenTrajectory()));
      }
    }

    #endregion Command CmdOpenTrajectory

    #region Command CmdOpenLapDetail

    public ICommand CmdOpenLapDetail
    {
      get
      {
        return this.cmdOpenLapDetail ?? (this.cmdOpenLapDetail = new RelayCommand(c => this.Exe_OpenLapDetail()));
      }
    }

    #endregion Command CmdOpenLapDetail

    #region Command CmdUpdateGhostCars

    public ICommand CmdUpdateGhostCars
    {
      get
      {
        return this.cmdUpdateGhostCars ?? (this.cmdUpdateGhostCars = new RelayCommand(c => this.Exe_SelectGhostCarDialog()));
      }
    }

    #endregion Command CmdUpdateGhostCars

    #region Command CmdOpenRaceScheduler

    public ICommand CmdOpenRaceScheduler
    {
      get
      {
        return this.cmdOpenRaceScheduler ?? (this.cmdOpenRaceScheduler = new RelayCommand(c => this.Exe_OpenRaceScheduler()));
      }
    }

    #endregion Command CmdOpenRaceScheduler

    #region Command CmdGpsConfiguration

    public ICommand CmdGpsConfiguration
    {
      get
      {
        return this.cmdGpsConfiguration ?? (this.cmdGpsConfiguration = new RelayCommand(c => this.Exe_OpenGpsConfiguration()));
      }
    }

    #endregion Command CmdGpsConfiguration

    #region Command CmdOpenTextMessages

    public ICommand CmdOpenTextMessages
    {
      get
      {
        return this.cmdOpenTextMessages ?? (this.cmdOpenTextMessages = new RelayCommand(c => this.Exe_OpenTextMessages(), c => ApplicationInformation.Instance.IsFullVersion));
      }
    }

    #endregion Command CmdOpenTextMessages

    #region Command CmdOpenEditClass

    public ICommand CmdOpenEditClass
    {
      get
      {
        return this.cmdOpenEditClass ?? (this.cmdOpenEditClass = new RelayCommand(c => this.Exe_OpenEditClass()));
      }
    }

    #endregion Command CmdOpenEditClass

    #region Command CmdOpenRaceItems

    public ICommand CmdOpenRaceItems
    {
      get
      {
        return this.cmdOpenRaceItems ?? (this.cmdOpenRaceItems = new RelayCommand(c => this.Exe_OpenRaceItems()));
      }
    }

    #endregion Command CmdOpenRaceItems

    #region Command CmdOpenMediaControl

    public ICommand CmdOpenMediaControl
    {
      get
      {
        // Enabled for Admin users in any connection mode except StandAlone; ConnectionModeChanged
        // triggers a requery of this gate.
        return this.cmdOpenMediaControl ?? (this.cmdOpenMediaControl = new RelayCommand(c => this.Exe_OpenMediaControl(), c => this.serviceRpcClient.UserLevel == MvpUserLevel.Admin && this.serviceRpcClient.ConnectionMode != EConnectionMode.StandAlone));
      }
    }

    #endregion Command CmdOpenMediaControl

    #region Command CmdOpenPitBoard

    public ICommand CmdOpenPitBoard
    {
      get
      {
        // The config is read each time WPF re-queries the command, so choosing a pit board type
        // other than None enables the command after the next requery, such as the one
        // RefreshCommands asks for.
        return this.cmdOpenPitBoard ?? (this.cmdOpenPitBoard = new RelayCommand(c => this.Exe_OpenPitBoard(), c => this.serviceConfig.ConfigMng.GetValue().PitBoardType != PitBoardType.None));
      }
    }

    #endregion Command CmdOpenPitBoard

    #region Command CmdOpenRaceStatistics

    public ICommand CmdOpenRaceStatistics
    {
      get
      {
        return this.cmdOpenRaceStatistics ?? (this.cmdOpenRaceStatistics = new RelayCommand(c => this.Exe_OpenRaceStatistics()));
      }
    }

    #endregion Command CmdOpenRaceStatistics

    #region Command CmdGenerateReport

    public ICommand CmdGenerateReport
    {
      get
      {
        return this.cmdGenerateReport ?? (this.cmdGenerateReport = new RelayCommand(c => this.Exe_GenerateReport()));
      }
    }

    #endregion Command CmdGenerateReport

    #region Command CmdEditReport

    public ICommand CmdEditReport
    {
      get
      {
        return this.cmdEditReport ?? (this.cmdEditReport = new RelayCommand(c => this.Exe_OpenReport()));
      }
    }

    #endregion Command CmdEditReport

    #region Method Refresh

    public override void Refresh()
    {
      base.Refresh();
    }

    #endregion Method Refresh

    #region Method OnViewReady

    public override void OnViewReady()
    {
      // Starts InitVlcLib on a pool thread. That method builds the wired view model and then
      // starts the race clock, so the window can show before this setup ends.
      Task.Run(this.InitVlcLib);
    }

    #endregion Method OnViewReady

    #region Method OnMvpMsgreceived

    public override void OnMvpMsgreceived(string message, object args)
    {
      // Messages may arrive before InitVlcLib has built the view model, so an unwired instance is
      // created first. The cases below then use MainViewModel without null checks.
      if (this.mainViewModel == null)
      {
        this.mainViewModel = new MainViewModel(this.LoadGhostCars, this.LoadAvailableGhostCars);
      }

      switch (message)
      {
        case ServiceRpcClientMessages.OnClose:
          {
            // On connection loss the race clock stops before the login dialog is offered.
            this.serviceRaceTime.StopClock();
            this.ViewOpenTryReconnect();
            break;
          }

        case MainViewMessages.SelectAndDisplayEvent:
          {
            // args must be a boxed long event id; the cast throws for anything else. Comparing
            // before the assignment below is what detects an event change, and only a change
            // force-stops all video streams.
            if (this.MainViewModel.CurrentEventId != (long)args)
            {
              // Force stop video stream
              this.serviceVideoStream.AskStartStopAllVideoStream(false, true);
            }

            this.MainViewModel.CurrentEventId = (long)args;

            // Once the id is stored, the header name, the ghost car list and the local time text
            // are all rebuilt for the new event.
            this.UpdateEventsAndSessionName();
            this.UpdateGhostCars();
            this.OnPropertyChanged(nameof(this.LocalTimeText));
            break;
          }

        case MainViewMessages.SelectAndDisplaySession:
          {
            this.MainViewModel.CurrentSessionId = (long)args;

            this.UpdateEventsAndSessionName();
            // RefreshCommands makes WPF re-run every command gate after the selection change.
            this.RefreshCommands();
            break;
          }

        case ServiceContextMessages.CurrentDataStreamStatusChanged:
        case ServiceContextMessages.VideoStreamStatusUpdated:
          {
            // UpdateDataStreamStatus copies the service state into the view model and returns
            // false when nothing differed; in that case the session name and command refresh are
            // skipped.
            if (this.UpdateDataStreamStatus() == false)
            {
              break;
            }

            this.UpdateDataStreamSessionName();
            this.RefreshCommands();
            break;
          }

        case ServiceContextMessages.CurrentVideoStreamRecordingCountChanged:
        case ServiceContextMessages.IsVideoStreamServiceAvailable:
          {
            // Recording count and service availability feed only the command gates, so this case
            // rebuilds no session name.
            if (this.UpdateDataStreamStatus() == false)
            {
              break;
            }

            this.RefreshCommands();
            break;
          }

        case ServiceContextMessages.EventsUpdated:
        case MainViewMessages.ImportTimingReport:
          {
            // The event list changed, so the header name is rebuilt from the current ids; if they
            // no longer resolve, it shows "No session selected".
            this.UpdateEventsAndSessionName();
            this.OnPropertyChanged(nameof(this.LocalTimeText));
            break;
          }

        case ServiceContextMessages.CurrentMediaProgressChanged:
        case ServiceRpcClientMessages.ConnectionModeChanged:
          {
            // Media progress and connection mode feed command gates, such as CmdOpenMediaControl's
            // mode check, so only a requery is needed.
            this.RefreshCommands();
            break;
          }

        case MainViewMessages.ApplicationMenuRequest:
          {
            if (this.mainViewModel == null)
            {
              break;
            }

            // Only the exact text "CloseApplicationMenu" is acted on; null, empty or other text is
            // ignored. The closing is queued on the view dispatcher.
            var request = args as string;
            if (string.IsNullOrEmpty(request) || request != "CloseApplicationMenu")
            {
              break;
            }

            ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.CloseApplicationMenu);
            break;
          }

        case MainViewMessages.RefreshData:
          {
            // Rebuilds the web API link from the current config and re-announces WebApiEnabled,
            // whose config half may have changed.
            this.UpdateWebApiUrl();
            this.OnPropertyChanged(nameof(this.WebApiEnabled));
            break;
          }

        case ServiceContextMessages.RaceItemChanged:
          {
            // Only a RaceItem argument updates the race status; other payloads are ignored.
            if (args is RaceItem raceItem)
            {
              this.MainViewModel.RaceStatus = raceItem.ItemType;
            }

            break;
          }

        case ServiceTextMessageMessages.GpsConfigurationChanged:
        {
          // Both GPS messages carry a bool; a payload of any other type leaves the view model
          // unchanged.
          if (args is bool isEnabled)
          {
            this.MainViewModel.IsGpsEnabled = isEnabled;
          }
          break;
        }

        case ServiceTextMessageMessages.GpsStatusChanged:
        {
          if (args is bool isOptionActivate)
          {
            this.MainViewModel.IsGpsOptionActivate = isOptionActivate;
          }
          break;
        }

        case ServiceTextMessageMessages.TextMessageRequestRead:
        {
          // Playback happens only for a TextMessageViewModel payload and, inside PlayTextMessage,
          // only after VLC has been initialized.
          if (args is TextMessageViewModel viewModel)
          {
            this.PlayTextMessage(viewModel);
          }
          
          break;
        }

        case ServiceContextMessages.CarsUpdated:
        case ServiceContextMessages.CarSelectionUpdated:
        case ViewMvpMessages.OpenCarSelectionViewFromMainView:
        case ServiceContextMessages.DriversUpdated:
        {
          // Any change to cars, car selection or drivers, or opening the car selection from the
          // main view, rebuilds the ghost car list for the current event.
          this.UpdateGhostCars();
          break;
        }
      }
    }

    #endregion Method OnMvpMsgreceived

    #region Method CloseView

    public override void CloseView()
    {
      // Order matters. tryReconnect is cleared first, so a connection close during shutdown opens
      // no login dialog. The clock timer is then halted with infinite due time and period. The
      // ribbon state is saved before the other presenters are told OnClose and the base closes the
      // view.
      this.tryReconnect = false;
      this.dateTimer.Change(-1, -1);

      // Sets the wait cursor application-wide through Mouse.OverrideCursor for the rest of the
      // shutdown.
      Mouse.OverrideCursor = Cursors.Wait;

      this.serviceConfig.ConfigMng.IsRibbonToolbarMinimized = this.mainViewModel.IsRibbonToolbarMinimized;

      this.SendMvpMsg(MainViewMessages.OnClose, null);

      base.CloseView();
    }

    #endregion Method CloseView

    #region Method TryReconnect

    public void ViewOpenTryReconnect()
    {
      // Does nothing after CloseView, or when the view manager reports no presenters.
      if (this.tryReconnect == false)
      {
        return;
      }

      var lstPresenter = this.ViewManager.GetAllPresenter();
      if (lstPresenter.IsNullOrEmpty() == false)
      {
        // The login dialog is shown synchronously on the view dispatcher, but only when no
        // PresenterSecurity presenter is already among the open ones.
        var result = lstPresenter.Any(c => c is Atom.Mvp.Wpf.Views.PresenterSecurity);
        if (result == false)
        {
          ((IViewBaseWpf)this.View).ViewDispatcher.Invoke(this.ViewOpenTryReconnectAsync);
        }
      }
    }

    #endregion Method TryReconnect

    #region Method Dispose

    void IPresenter.Dispose()
    {
      // Explicit IPresenter implementation that forwards to the base Dispose, so callers holding
      // the presenter as IPresenter reach the base cleanup.
      base.Dispose();
    }

    #endregion Method Dispose

    #endregion IPresenterMain Members

    #region Event Handler

    #region Event Handler Command

    #region Event Handler CmdChangeLog

    /// <summary>
    /// Most command handlers below do not open views directly. They queue the opening method on the
    /// view's dispatcher with InvokeAsync, so the view opens on the UI thread and the handler
    /// returns at once; LoadLanguage calls this one from a pool thread.
    /// </summary>
    private void Exe_ChangeLog()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenChangeLog);
    }

    #endregion Event Handler CmdChangeLog

    #region Event Handler CmdAbout

    private void Exe_About()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenAbout);
    }

    #endregion Event Handler CmdAbout

    #region Event Handler CmdLicense

    private void Exe_License()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenLicense);
    }

    #endregion Event Handler CmdLicense

    #region Event Handler CmdOpenLogs

    private void Exe_OpenLogs()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenServerLogs);
    }

    #endregion Event Handler CmdOpenLogs

    #region Event Handler CmdOpenStrategyEngineLogs

    private void Exe_OpenStrategyEngineLogs()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenStrategyEngineLogs);
    }

    #endregion Event Handler CmdOpenStrategyEngineLogs

    #region Event Handler CmdOpenOptions

    private void Exe_OpenOptions()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenOptions);
    }

    #endregion Event Handler CmdOpenOptions

    #region Event Handler CmdOpenConnectedClients

    private void Exe_OpenConnectedClients()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenConnectedClients);
    }

    #endregion Event Handler CmdOpenConnectedClients

    #region Event Handler CmdOpenNewEvent

    private void Exe_NewEvent()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenNewEvent);
    }

    #endregion Event Handler CmdOpenNewEvent

    #region Event Handler Exe_EditSession

    /// <summary>
    /// The editor opens on the current session (a new session when none is selected).
    /// </summary>
    private void Exe_EditSession()
    {
      this.ViewManager.ShowDialog(LabelView.EditSession, this.serviceEventSession.SessionMng.GetValue(this.serviceCtxSelector.CurrentSessionId), this.View);
    }

    #endregion Event Handler Exe_EditSession

    #region Event Handler Exe_EditCar

    private void Exe_EditCar()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenCarSelection);
    }

    #endregion Event Handler Exe_EditCar

    #region Event Handler Exe_EditTrack

    private void Exe_EditTrack()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenTrackSelection);
    }

    #endregion Event Handler Exe_EditTrack

    #region Event Handler Exe_OpenLiveTrack

    private void Exe_OpenLiveTrack()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLiveTrack);
    }

    #endregion Event Handler Exe_OpenLiveTrack

    #region Event Handler Exe_OpenVideoContainer

    private void Exe_OpenVideoContainer()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowMediaPlayer);
    }

    #endregion Event Handler Exe_OpenVideoContainer

    #region Event Handler Exe_OpenAudioContainer

    private void Exe_OpenAudioContainer()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowAudio);
    }

    #endregion Event Handler Exe_OpenAudioContainer

    #region Event Handler Exe_CmdOpenGridLaps

    private void Exe_OpenGridLaps()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowGridLap);
    }

    #endregion Event Handler Exe_CmdOpenGridLaps

    #region Event Handler Exe_OpenGridStints

    private void Exe_OpenGridStints()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowGridStint);
    }

    #endregion Event Handler Exe_OpenGridStints

    #region Event Handler Exe_OpenDrivingTimes

    private void Exe_OpenDrivingTimes()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowDrivingTimes);
    }

    #endregion Event Handler Exe_OpenDrivingTimes

    #region Event Handler Exe_ImportTimingReport

    private void Exe_ImportTimingReport()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowImportDialog);
    }

    #endregion Event Handler Exe_ImportTimingReport

    #region Event Handler Exe_ImportEventFromFile

    private void Exe_ImportEventFromFile()
    {
      // This handler calls the view manager directly on the calling thread, as do the handlers for
      // session editing, data stream config, trajectory and GPS.
      this.ViewManager.ShowDialog(LabelView.ViewLoadEventsFromFile, this.View);
    }

    #endregion Event Handler Exe_ImportEventFromFile

    #region Event Handler Exe_EditDataStreamConfig

    /// <summary>
    /// The editor opens on the current session's configuration, the one the start of the data
    /// stream reads (a new configuration when the session has none).
    /// </summary>
    private void Exe_EditDataStreamConfig()
    {
      this.ViewManager.ShowDialog(LabelView.EditDataStreamConfig, this.serviceDataStream.GetDataStreamConfig(this.serviceCtxSelector.CurrentSessionId), this.View);
    }

    #endregion Event Handler Exe_EditDataStreamConfig

    #region Event Handler Exe_OpenNotifications

    private void Exe_OpenNotifications()
    {
      // A null notification opens the notifications view without a specific item;
      // Tmr_DisplayNotification queues the opening on the dispatcher.
      this.Tmr_DisplayNotification(null);
    }

    #endregion Event Handler Exe_OpenNotifications

    #region Event Handler Exe_OpenLeaderBoard

    private void Exe_OpenLeaderBoard()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLeaderBoard);
    }

    #endregion Event Handler Exe_OpenLeaderBoard

    #region Event Handler Exe_OpenReplayerServer

    private void Exe_OpenReplayerServer()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowReplayerServerLogs);
    }

    #endregion Event Handler Exe_OpenReplayerServer

    #region Event Handler Exe_OpenLiveGaps

    private void Exe_OpenLiveGaps()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLiveGaps);
    }

    #endregion Event Handler Exe_OpenLiveGaps

    #region Event Handler Exe_OpenStrategy

    private void Exe_OpenStrategy()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowStrategy);
    }

    #endregion Event Handler Exe_OpenStrategy

    #region Event Handler Exe_OpenLaptimeGraph

    private void Exe_OpenLaptimeGraph()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLapTimeGraph);
    }

    #endregion Event Handler Exe_OpenLaptimeGraph

    #region Event Handler Exe_OpenStintGraph

    private void Exe_OpenStintGraph()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowStintTimeGraph);
    }

    #endregion Event Handler Exe_OpenStintGraph

    #region Event Handler Exe_OpenGapGraph

    private void Exe_OpenGapGraph()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowGapGraph);
    }

    #endregion Event Handler Exe_OpenGapGraph

    #region Event Handler Exe_OpenLiveMessages

    private void Exe_OpenLiveMessages()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLiveMessages);
    }

    #endregion Event Handler Exe_OpenLiveMessages

    #region Event Handler Exe_OpenCustomViews

    private void Exe_OpenCustomViews()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowCustomView);
    }

    #endregion Event Handler Exe_OpenCustomViews

    #region Event Handler Exe_OpenServerConfig

    private void Exe_OpenServerConfig()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.OpenServerConfigDialog);
    }

    #endregion Event Handler Exe_OpenServerConfig

    #region Event Handler Exe_OpenInstantSpeedComparison

    private void Exe_OpenInstantSpeedComparison()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowInstantSpeedComparison);
    }

    #endregion Event Handler Exe_OpenInstantSpeedComparison

    #region Event Handler Exe_OpenTrajectory

    private void Exe_OpenTrajectory()
    {
      this.ViewManager.ShowDockContent(LabelView.ViewTrajectory);
    }

    #endregion Event Handler Exe_OpenTrajectory

    #region Event Handler Exe_OpenLapDetailView

    private void Exe_OpenLapDetail()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowLapDetail);
    }

    #endregion Event Handler Exe_OpenLapDetailView

    #region Event Handler Exe_SelectGhostCarDialog

    private void Exe_SelectGhostCarDialog()
    {
      // SelectGhostCars runs on a pool thread; it reads cars and ghosts through the services and
      // does not touch the view.
      Task.Run(this.SelectGhostCars);
    }

    #endregion Event Handler Exe_SelectGhostCarDialog

    #region Event Handler Exe_OpenRaceScheduler

    private void Exe_OpenRaceScheduler()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowRaceScheduler);
    }

    #endregion Event Handler Exe_OpenRaceScheduler

    #region Event Handler Exe_OpenGpsConfiguration

    private void Exe_OpenGpsConfiguration()
    {
      // The GPS dialog's parent is the view manager's main presenter view, read through
      // null-conditionals, rather than this.View.
      this.ViewManager.ShowDialog(ViewsNames.GPSVIEW, this.ViewManager?.MainPresenter?.ViewInterface);
    }

    #endregion Event Handler Exe_OpenGpsConfiguration

    #region Event Handler Exe_OpenTextMessages

    private void Exe_OpenTextMessages()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowTextMessages);
    }

    #endregion Event Handler Exe_OpenTextMessages

    #region Event Handler Exe_OpenEditClass

    private void Exe_OpenEditClass()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowEditClass);
    }

    #endregion Event Handler Exe_OpenEditClass

    #region Event Handler Exe_OpenRaceItems

    private void Exe_OpenRaceItems()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowRaceItems);
    }

    #endregion Event Handler Exe_OpenRaceItems

    #region Event Handler Exe_OpenMediaControl

    private void Exe_OpenMediaControl()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowMediaControl);
    }

    #endregion Event Handler Exe_OpenMediaControl

    #region Event Handler Exe_OpenPitBoard

    private void Exe_OpenPitBoard()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowPitBoard);
    }

    #endregion Event Handler Exe_OpenPitBoard

    #region Event Handler Exe_OpenRaceStatistics

    private void Exe_OpenRaceStatistics()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.ShowRaceStatistics);
    }

    #endregion Event Handler Exe_OpenRaceStatistics

    #region Event Handler Exe_GenerateReport

    private void Exe_GenerateReport()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.GenerateReport);
    }

    #endregion Event Handler Exe_GenerateReport

    #region Event Handler Exe_OpenReport

    private void Exe_OpenReport()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.EditReport);
    }

    #endregion Event Handler Exe_OpenReport

    #region Method CanExe

    private bool CanExe_StartDataStream(object o)
    {
      // Enables the data stream toggle for Admin users when the stream can be started or stopped.
      // By status the two cannot both hold: a start needs Stopped, a stop needs Started or
      // Starting. Example: status Starting with session id 12 allows a stop, so the command is
      // enabled and the handler asks to stop.
      if (this.serviceRpcClient.UserLevel != MvpUserLevel.Admin)
      {
        return false;
      }

      if (this.IsDataStreamCanBeStarted())
      {
        return true;
      }

      if (this.IsDataStreamCanBeStopped())
      {
        return true;
      }

      return false;
    }

    private bool CanExe_StopDataStream(object o)
    {
      // Gate of CmdCancelStartDataStream: an Admin user and a stream that can be stopped; a
      // stopped stream disables it.
      if (this.serviceRpcClient.UserLevel != MvpUserLevel.Admin)
      {
        return false;
      }

      if (this.IsDataStreamCanBeStopped())
      {
        return true;
      }

      return false;
    }

    private bool CanExe_VideoStream(object o)
    {
      // Same pattern for video: an Admin user plus either a possible start or a possible stop.
      // Both checks need the video service to be available, so while it is unavailable the command
      // is disabled.
      if (this.serviceRpcClient.UserLevel != MvpUserLevel.Admin)
      {
        return false;
      }

      if (this.IsVideoStreamCanBeStarted())
      {
        return true;
      }

      if (this.IsVideoStreamCanBeStopped())
      {
        return true;
      }

      return false;
    }

    #endregion Method CanExe

    #endregion Event Handler Command

    #region Event Handler Tmr

    #region Event Handler Tmr_Display_DataStream_Options

    private void Exe_ValidateDataStreamDialog()
    {
      // Shared by both data stream commands. The stop branch is checked first and asks for
      // confirmation; a Yes ends in AskStartStopDataStream(false). When neither a stop nor a start
      // is possible, nothing happens.
      if (this.IsDataStreamCanBeStopped())
      {
        this.View.ShowConfirmationMessage("Do you want to stop the data stream ?", this.Tmr_Display_DataStream_Options_StopDataStream, DialogButtonType.YesNo, "Asking...");
        return;
      }

      if (this.IsDataStreamCanBeStarted())
      {
        // This is the configuration CmdEditDataStreamConfig edits. A missing configuration or an
        // empty Config text ends the start here with an error.
        var dataStreamConfig = this.serviceDataStream.GetDataStreamConfig(this.serviceCtxSelector.CurrentSessionId);
        if (dataStreamConfig == null || string.IsNullOrEmpty(dataStreamConfig.Config))
        {
          this.View.DisplayMessage("Error", "Please select a data stream source.", ViewMessageType.Error);
          return;
        }

        // A SwissTiming stream needs the server time offset. Without it the stream is refused
        // before any data-deletion or latency prompt is shown.
        if (dataStreamConfig.EDataStreamType == (int)EDataStream.SwissTiming)
        {
          var serverTimeOffset = DateTimeHelper.LocalTimeOffset;
          if (serverTimeOffset == null)
          {
            this.View.DisplayMessage("Error", "LorroRix Service is not signed, I can not retrieve date time !", ViewMessageType.Error);
            return;
          }
        }

        // When the session already holds inter or lap times, the start waits for the delete
        // prompt. A Yes there starts the stream straight away through
        // Tmr_Display_DataStream_Options_CleanData, without the latency prompt below.
        if (this.IsSessionDataNeedToBeDelete())
        {
          this.View.ShowConfirmationMessage("All data will be deleted. Do you want to continue ?", this.Tmr_Display_DataStream_Options_CleanData, DialogButtonType.YesNo, "Asking...");
          return;
        }

        // The latency prompt appears only for a session dated more than five minutes after now in
        // UTC. Example: a session at 14:30 UTC checked at 14:00 gives 30 minutes and the text "30
        // minutes later". A session 4 minutes ahead, or already past, goes straight to the start.
        // The prompt's callback stores the answer in validateLatency, which gates the start.
        var validateLatency = true;
        var session = this.serviceEventSession.SessionMng.GetValue(this.serviceCtxSelector.CurrentSessionId);
        if (session != null && session.DateSession > DateTime.UtcNow)
        {
          var timeRange = session.DateSession - DateTime.UtcNow;
          if (timeRange.TotalMinutes > 5)
          {
            this.View.ShowConfirmationMessage($"Please consider a latency time of 2 minutes from the service. Valid time will be {(int)timeRange.TotalMinutes} minutes later.", result => validateLatency = result, DialogButtonType.YesNo, "Asking...");
          }
        }

        if (validateLatency)
        {
          this.AskStartStopDataStream(true);
        }
      }
    }

    private void AskStartStopDataStream(bool isStart)
    {
      // A start also offers to start video recording when that is possible; a stop offers to stop
      // a running recording. These prompts have their own callbacks, and the data stream request
      // below is sent whatever the video answer is.
      if (isStart && this.IsVideoStreamCanBeStarted())
      {
        this.View.ShowConfirmationMessage("Please consider a latency time of 12 seconds from the service to start the video stream.", this.Tmr_Display_DataStream_Options_StartVideoStream, DialogButtonType.YesNo, "Asking...");
      }
      else if (!isStart && this.IsVideoStreamCanBeStopped())
      {
        this.View.ShowConfirmationMessage("Do you want to stop the video stream too ?", this.Tmr_Display_DataStream_Options_StopVideoStream, DialogButtonType.YesNo, "Asking...");
      }

      this.serviceDataStream.AskStartStopDataStream(isStart);
    }

    private bool IsDataStreamCanBeStarted()
    {
      // A start needs status Stopped, no session bound to the data stream (id zero or less) and no
      // replayer session id above zero, so an active replay blocks a live start.
      return this.serviceCtxSelector.CurrentDataStreamStatus == DataStreamStatus.Stopped
             && this.serviceCtxSelector.CurrentDataStreamSessionId <= 0
             && !(this.serviceCtxSelector.CurrentReplayerSessionId > 0);
    }

    private bool IsDataStreamCanBeStopped()
    {
      // A stop needs status Started or Starting and a bound session id above zero; the Stopped
      // status never qualifies.
      return (this.serviceCtxSelector.CurrentDataStreamStatus == DataStreamStatus.Started || this.serviceCtxSelector.CurrentDataStreamStatus == DataStreamStatus.Starting)
             && this.serviceCtxSelector.CurrentDataStreamSessionId > 0;
    }

    private bool IsSessionDataNeedToBeDelete()
    {
      var needToBeDelete = false;

      // Asks the times service for the session's inter times, then reads them. Lap times are asked
      // for and read only when no inter times are found. Null or empty results count as no data.
      this.serviceTimes.AskAllInterTimes(this.serviceCtxSelector.CurrentSessionId, true);
      needToBeDelete = !this.serviceTimes.GetAllInterTimesBySession(this.serviceCtxSelector.CurrentSessionId, true).IsNullOrEmpty();
      if (needToBeDelete == false)
      {
        this.serviceTimes.AskAllLapTimes(this.serviceCtxSelector.CurrentSessionId, true);
        needToBeDelete = !this.serviceTimes.GetAllLapTimesBySession(this.serviceCtxSelector.CurrentSessionId, true).IsNullOrEmpty();
      }

      return needToBeDelete;
    }

    #endregion Event Handler Tmr_Display_DataStream_Options

    #region Event Handler Tmr_DisplayDate

    private void Tmr_DisplayDate(object state)
    {
      // Timer callback on a pool thread; raising PropertyChanged makes bound views read
      // FormatedLocalTimeNow again.
      this.OnPropertyChanged(nameof(this.FormatedLocalTimeNow));
    }
    
    #endregion Event Handler Tmr_DisplayDate

    #region Event Handler Tmr_DisplayNotification

    private void Tmr_DisplayNotification(NotificationItem notification)
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(() => this.ViewManager.ShowNewDockContent(ViewsNames.NOTIFICATIONSVIEW, notification));
    }

    #endregion Event Handler Tmr_DisplayNotification

    #endregion Event Handler Tmr

    #region Event Handler Evt

    #region Event Handler Evt_PropertyChange

    private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Attached by InitVlcLib only after the initial values are set, so those assignments do not
      // reach this handler. Events without a property name are ignored.
      if (!string.IsNullOrEmpty(e?.PropertyName))
      {
        switch (e.PropertyName)
        {
          case nameof(this.MainViewModel.CurrentEventId):
          {
            if (this.mainViewModel.IsApplicationMenuOpen)
            {
              this.SendMvpMsg(ViewMvpMessages.MainViewShowMessageFromView, null);
              break;
            }

            this.SendMvpMsg(MainViewMessages.ApplicationMenuRequest, "Pease select at least one driver to ghost...");
            break;
          }
          case nameof(this.MainViewModel.GhostCars):
          {
            // A changed ghost car list is pushed to the car selection service through
            // CmdUpdateGhostCars, which runs SelectGhostCars on a pool thread.
            this.CmdUpdateGhostCars.Execute(null);
            break;
          }
          case nameof(this.MainViewModel.CurrentSessionId):
          {
            // A session change redraws the flag border from the current RaceStatus; when the view
            // is null, nothing is drawn.
            this.View?.SetFlagBorder(this.MainViewModel.RaceStatus);
            break;
          }
        }
      }
    }

    #endregion Event Handler Evt_PropertyChange

    #endregion Event Handler Evt

    #endregion Event Handler

    #region Methode

    #region Methode Title

    /// <summary>
    /// Title pattern: "LorroRix Client - &lt;mode&gt; (&lt;Level&gt;)". The licence level is shown
    /// with its first letter in upper case. Example: "GOLD" becomes "(Gold)". A level of one
    /// character or less is left out.
    /// </summary>
    private void UpdateTitle()
    {
      var title          = "LorroRix Client";
      // GetConnectionModeText always returns one of three non-empty texts, so the mode part is
      // always present. Example: Remote mode with level "GOLD" gives "LorroRix Client - Remote
      // (Gold)".
      var connectionMode = this.GetConnectionModeText();
      if (!string.IsNullOrEmpty(connectionMode))
      {
        title = string.Concat(title, " - ", connectionMode);
      }

      var licenseLevel = AtomSecurity.LicenseLevel;
      // The Length > 1 test also keeps Substring in range; a two-letter level "ab" gives " (Ab)".
      if (!string.IsNullOrEmpty(licenseLevel) && licenseLevel.Length > 1)
      {
        var levelText = string.Format(" ({0}{1})", licenseLevel[0].ToString().ToUpperInvariant(), licenseLevel.Substring(1, licenseLevel.Length - 1).ToLowerInvariant());
        title += levelText;
      }

      this.View.SetTitle(title);
    }

    private string GetConnectionModeText()
    {
      string connectionMode = null;
      // Remote maps to "Remote", StandAlone to "Viewer", and ClientServer or any other value to
      // "Local".
      switch (this.serviceRpcClient.ConnectionMode)
      {
        case EConnectionMode.Remote:
          connectionMode = "Remote";
          break;
        case EConnectionMode.StandAlone:
          connectionMode = "Viewer";
          break;
        case EConnectionMode.ClientServer:
        default:
          connectionMode = "Local";
          break;
      }

      return connectionMode;
    }

    #endregion Methode Title

    #region Methode Display

    #region Methode Display ChangeLog

    private void OpenChangeLog()
    {
      this.ViewManager.ShowDialog(ViewsNames.CHANGELOGVIEW, this.View);
    }

    private bool CloseApplicationMenu()
    {
      // Returns the assigned value, which is always false; the menu flag is reset and the
      // dispatcher caller ignores the result.
      return this.mainViewModel.IsApplicationMenuOpen = false;
    }

    #endregion Methode Display ChangeLog

    #region Methode Display OpenAbout

    private void OpenAbout()
    {
      this.ViewManager.ShowDialog(ModuleMessages.ShowAboutViewFromMainView, this.View);
    }

    #endregion Methode Display OpenAbout

    #region Methode Display License

    private void OpenLicense()
    {
      this.ViewManager.ShowDialog(ModuleMessages.ShowLicenseViewFromMainView, this.View);
    }

    #endregion Methode Display License

    #region Methode Display Log

    private void OpenServerLogs()
    {
      this.ViewManager.ShowDockContent(ViewsNames.SERVERLOGSTATVIEW);
    }

    private void OpenStrategyEngineLogs()
    {
      this.ViewManager.ShowDockContent(ViewsNames.STRATEGYLOGSTATVIEW);
    }

    #endregion Methode Display Log

    #region Methode Display Connected Clients

    private void OpenConnectedClients()
    {
      this.ViewManager.ShowDockContent(ModuleMessages.ShowConnectedClientsViewFromMainView);
    }

    #endregion Methode Display Connected Clients

    #region Method Display OpenOptions

    private void OpenOptions()
    {
      this.ViewManager.ShowDialog(ViewsNames.SETTINGSMENUVIEW, this.View);
    }

    #endregion Method Display OpenOptions

    #region Method Display NewEvent

    private void OpenNewEvent()
    {
      this.ViewManager.ShowDialog(ViewMvpMessages.EditEventView, this.View);
    }

    #endregion Method Display NewEvent

    #region Method Display NewCarSelection

    private void OpenCarSelection()
    {
      this.ViewManager.ShowDialog(ViewsNames.CARSELECTIONVIEW, this.View);
    }

    #endregion Method Display NewCarSelection

    #region Method Display NewTrackSelection

    private void OpenTrackSelection()
    {
      this.ViewManager.ShowDialog(ViewsNames.TRACKSELECTIONVIEW, this.View);
    }

    #endregion Method Display NewTrackSelection

    #region Method Display OpenLiveTrack

    private void ShowLiveTrack()
    {
      this.ViewManager.ShowDockContent(ViewsNames.LIVETRACKVIEW);
    }

    #endregion Method Display OpenLiveTrack

    #region Method Display MediaPlayer

    private void ShowMediaPlayer()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.MEDIAPLAYERVIEW);
    }

    #endregion Method Display MediaPlayer

    #region Method Display OpenAudioContainer

    private void ShowAudio()
    {
      this.ViewManager.ShowDockContent(ViewsNames.AUDIOPLAYERVIEW);
    }

    #endregion Method Display OpenAudioContainer

    #region Method Display GridLap

    private void ShowGridLap()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.GRIDLAPSVIEW);
    }

    #endregion Method Display GridLap

    #region Method Display GridStint

    private void ShowGridStint()
    {
      this.ViewManager.ShowDockContent(ViewsNames.GRIDSTINTSVIEW);
    }

    #endregion Method Display GridStint

    #region Method Display DrivingTimes

    private void ShowDrivingTimes()
    {
      this.ViewManager.ShowDockContent(ViewsNames.DRIVINGTIMEVIEW);
    }

    #endregion Method Display DrivingTimes

    #region Method Display ImportDialog

    private void ShowImportDialog()
    {
      this.ViewManager.ShowDialog(ViewsNames.IMPORTTIMINGREPORTVIEW, this.View);
    }

    #endregion Method Display ImportDialog

    #region Method Display LeaderBoard

    private void ShowLeaderBoard()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.LEADERBOARDVIEW, null);
    }

    #endregion Method Display LeaderBoard

    #region Method Display ReplayerServerLogs

    private void ShowReplayerServerLogs()
    {
      // The replayer log dialog opens only when no view of that name exists yet, so running the
      // command again leaves an open one alone.
      if (!this.ViewManager.Exist(ViewsNames.REPLAYERSERVERLOGSVIEW))
      {
        this.ViewManager.ShowDialog(ViewsNames.REPLAYERSERVERLOGSVIEW, this.View);
      }
    }

    #endregion Method Display ReplayerServerLogs

    #region Method Display LiveTiming

    private void ShowLiveGaps()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.LIVEGAPSVIEW, null);
    }

    #endregion Method Display LiveTiming

    #region Method Display Strategy

    private void ShowStrategy()
    {
      this.ViewManager.ShowDockContent(ViewsNames.STRATEGYSIMULATORVIEW, null);
    }

    #endregion Method Display Strategy

    #region Method Display LaptimeGraph

    private void ShowLapTimeGraph()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.LAPTIMECOMPARISONVIEW, null);
    }

    #endregion Method Display LaptimeGraph

    #region Method Display StintGraph

    private void ShowStintTimeGraph()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.STINTTIMECOMPARISONVIEW, null);
    }

    #endregion Method Display StintGraph

    #region Method Display GapGraph

    private void ShowGapGraph()
    {
      this.ViewManager.ShowDockContent(ViewsNames.GAPCLASSIFICATIONGRAPHVIEW, null);
    }

    #endregion Method Display GapGraph

    #region Method Display RaceMessages

    private void ShowLiveMessages()
    {
      this.ViewManager.ShowDockContent(ViewsNames.MESSAGEGRIDVIEW, null);
    }

    #endregion Method Display RaceMessages

    #region Method Display CustomView

    private void ShowCustomView()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.GRIDCUSTOMVIEW, null);
    }

    #endregion Method Display CustomView

    #region Method Display ServerConfig

    private void OpenServerConfigDialog()
    {
      this.ViewManager.ShowDialog(ModuleMessages.ShowServerConfigViewFromMainView, this.View);
    }

    #endregion Method Display ServerConfig

    #region Method Display InstantSpeedComparison

    private void ShowInstantSpeedComparison()
    {
      this.ViewManager.ShowDockContent(ViewsNames.SPEEDCOMPARISONVIEW, null);
    }

    #endregion Method Display InstantSpeedComparison

    #region Method Display LapDetail

    private void ShowLapDetail()
    {
      this.ViewManager.ShowDockContent(ViewsNames.LAPDETAILVIEW);
    }

    #endregion Method Display LapDetail

    #region Method Display SelectGhostCar

    private void SelectGhostCars()
    {
      // Runs on a pool thread from CmdUpdateGhostCars. Nothing is sent when the view model or its
      // GhostCars list is null, or when the event has no cars.
      if (this.mainViewModel?.GhostCars == null)
      {
        return;
      }

      var allCars = this.LoadGhostCars(this.serviceCtxSelector.CurrentEventId);
      if (allCars.IsNullOrEmpty())
      {
        return;
      }

      var availableCars = this.LoadAvailableGhostCars(this.serviceCtxSelector.CurrentEventId).ToArray();

      // Only cars of the selection that also have ghosts count as selected. Example: cars 1, 2 and
      // 3, ghosts only for 1 and 2, and GhostCars holding 2 and 3 give [(2, true), (1, false), (3,
      // false)].
      var selectedCars = this.mainViewModel.GhostCars.Where(x => availableCars.Contains(x));

      var showGhostCars = new List<KeyValuePair<string, bool>>();
      foreach (var carNumber in selectedCars)
      {
        showGhostCars.Add(new KeyValuePair<string, bool>(carNumber, true));
      }

      // selectedCars is a lazy query, so it is evaluated both by the loop above and here. Except
      // also drops duplicates, so each remaining car number is sent once as false.
      foreach (var carNumber in allCars.Except(selectedCars).ToArray())
      {
        showGhostCars.Add(new KeyValuePair<string, bool>(carNumber, false));
      }

      this.serviceCarSelection.SetShowGhostCar(showGhostCars);
    }

    #endregion Method Display SelectGhostCar

    #region Method ShowRaceScheduler

    private void ShowRaceScheduler()
    {
      this.ViewManager.ShowDockContent(ViewsNames.EDITSCHEDULERVIEW);
    }

    #endregion Method ShowRaceScheduler

    #region Method Display TextMessages

    private void ShowTextMessages()
    {
      this.ViewManager.ShowNewDockContent(ViewsNames.TEXTMESSAGESVIEW);
    }

    #endregion Method Display TextMessages

    #region Method ShowEditClasses

    private void ShowEditClass()
    {
      this.ViewManager.ShowDialog(ViewsNames.EDITCLASSVIEW, null);
    }

    #endregion Method ShowEditClasses

    #region Method Display RaceItems

    private void ShowRaceItems()
    {
      this.ViewManager.ShowDialog(ViewsNames.RACEITEMVIEW, null);
    }

    #endregion Method Display RaceItems

    #region Method ShowMediaControl

    private void ShowMediaControl()
    {
      this.ViewManager.ShowDockContent(ViewsNames.MEDIACONTROLVIEW);
    }

    #endregion Method ShowMediaControl

    #region Method ShowPitBoard

    private void ShowPitBoard()
    {
      this.ViewManager.ShowDockContent(ViewsNames.PITBOARDVIEW);
    }

    #endregion Method ShowPitBoard

    #region Method ShowRaceStatistics

    private void ShowRaceStatistics()
    {
      this.ViewManager.ShowDockContent(ViewsNames.DRIVERSTATVIEW);
    }

    #endregion Method ShowRaceStatistics

    #region Method GenerateReport

    private void GenerateReport()
    {
      this.ViewManager.ShowDialog(ViewsNames.EDITREPORTVIEW, this.View);
    }

    #endregion Method GenerateReport

    #region Method EditReport

    private void EditReport()
    {
      this.ViewManager.ShowDialog(ViewsNames.REPORTINGLAPGRIDVIEW, this.View);
    }

    #endregion Method EditReport

    #endregion Methode Display

    #region Method DataStream

    private void Tmr_Display_DataStream_Options_StopDataStream(bool result)
    {
      // Confirmation callbacks: each acts only on Yes (true); a No does nothing.
      if (result)
      {
        this.AskStartStopDataStream(false);
      }
    }

    private void Tmr_Display_DataStream_Options_CleanData(bool result)
    {
      if (result)
      {
        // A Yes on the delete prompt sends the start request; this method itself removes no data.
        this.AskStartStopDataStream(true);
      }
    }

    private void Tmr_Display_DataStream_Options_StartVideoStream(bool result)
    {
      if (result)
      {
        // Video start and stop from the prompts pass false as the second argument; only the event
        // change in OnMvpMsgreceived passes true.
        this.serviceVideoStream.AskStartStopAllVideoStream(true, false);
      }
    }

    private void Tmr_Display_DataStream_Options_StopVideoStream(bool result)
    {
      if (result)
      {
        this.serviceVideoStream.AskStartStopAllVideoStream(false, false);
      }
    }

    private void Tmr_Display_DataStream_Options_ForceStopVideoStream(bool result)
    {
      if (result)
      {
        this.serviceVideoStream.AskStartStopAllVideoStream(false, false);
      }
    }

    #endregion Method DataStream

    #region Methode Update

    #region Method UpdateEventsAndSessionName

    private void UpdateEventsAndSessionName()
    {
      // Needs both ids to resolve; if either the event or the session is missing, the header shows
      // "No session selected".
      var currentEvent   = this.serviceEventSession.EventMng.GetValue(this.mainViewModel.CurrentEventId);
      var currentSession = this.serviceEventSession.SessionMng.GetValue(this.mainViewModel.CurrentSessionId);
      if (currentEvent != null && currentSession != null)
      {
        // Each underscore is doubled, e.g. "A_B" becomes "A__B", because WPF access-key text
        // treats a single underscore as a mnemonic marker and hides it.
        var eventName   = currentEvent.Name.Replace("_", "__");
        var sessionName = currentSession.Name.Replace("_", "__");
        this.mainViewModel.CurrentSessionFullName = eventName + " / " + sessionName;
        return;
      }

      this.mainViewModel.CurrentSessionFullName = "No session selected";
    }

    private void UpdateDataStreamSessionName()
    {
      // Names the session bound to the data stream, which may differ from the selected one, as
      // "Event - Session". The name is empty when the session or its event cannot be found.
      var session = this.serviceEventSession.SessionMng.GetValue(this.serviceCtxSelector.CurrentDataStreamSessionId);
      if (session == null)
      {
        this.mainViewModel.CurrentDataStreamSessionName = string.Empty;
        return;
      }

      var sessionEvent = this.serviceEventSession.EventMng.GetValue(session.EventId);
      if (sessionEvent != null)
      {
        this.mainViewModel.CurrentDataStreamSessionName = sessionEvent.Name + " - " + session.Name;
        return;
      }

      this.mainViewModel.CurrentDataStreamSessionName = string.Empty;
    }

    #endregion Method UpdateEventsAndSessionName

    #region Method UpdateFlagStatus

    private void UpdateFlagStatus()
    {
      // When a current flag item exists, its type becomes RaceStatus and the view border is
      // redrawn; otherwise the previous status stays.
      var raceItem = this.serviceRaceItem.GetCurrentFlagRaceItem(this.serviceCtxSelector.CurrentSessionId, -1);
      if (raceItem != null)
      {
        this.mainViewModel.RaceStatus = raceItem.ItemType;
        this.View?.SetFlagBorder(this.MainViewModel.RaceStatus);
      }
    }

    #endregion Method UpdateFlagStatus

    #region Method UpdateGhostCars

    private void UpdateGhostCars()
    {
      // Skipped entirely without the GhostCar licence permission. With no car selections for the
      // event, the current GhostCars list is left as it was.
      if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.GhostCar))
      {
        return;
      }

      this.mainViewModel?.SendPropertyChanged(nameof(MainViewModel.CurrentSessionFullName));
      // The choice of ghost cars is read from the event's cars on each read, so it is announced here.
      this.mainViewModel?.SendPropertyChanged(nameof(MainViewModel.CarWithGhostList));

      IEnumerable<CarSelection> schedules;

      var eventId = this.serviceCtxSelector.CurrentEventId;
      schedules = this.serviceCarSelection.GetAllCarSelectionByEvent(eventId);

      if (schedules.IsNullOrEmpty())
      {
        return;
      }

      var cars = this.LoadAvailableGhostCars(this.serviceCtxSelector.CurrentEventId).ToArray();

      var gStrings = new List<string>();

      // Keeps the car selections that are marked ShowGhostCar and whose car has ghosts defined, in
      // the order the service returned them.
      foreach (var x in schedules)
      {
        if (x.ShowGhostCar && cars.Contains(x.CarNumber))
        {
          gStrings.Add(x.CarNumber);
        }
      }
      // When the view model reports a GhostCars change, MainViewModel_PropertyChanged runs
      // CmdUpdateGhostCars, which writes the list back to the car selection service.
      this.mainViewModel.GhostCars = gStrings;
    }

    #endregion Method UpdateGhostCars

    #region Method RefreshCommands

    private void RefreshCommands()
    {
      ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(() => CommandManager.InvalidateRequerySuggested());
    }

    #endregion Method RefreshCommands

    #region Method UpdateWebApiUrl

    private void UpdateWebApiUrl()
    {
      var hostAddress = this.serviceConfig.ConfigMng.WebApiHostAddress.Replace("0.0.0.0", "localhost");
      this.MainViewModel.WebApiUrl = $"http://{hostAddress}:{this.serviceConfig.ConfigMng.WebApiHostPort}/swagger";
    }

    #endregion Method UpdateWebApiUrl

    #region Method UpdateStatusServer

    private bool UpdateDataStreamStatus()
    {
      // Copies six service values into the view model, each only when it differs, and returns true
      // if at least one changed. OnMvpMsgreceived uses the result to skip name and command updates
      // when a status message repeats identical values.
      var isSendMsg = false;

      // DataStream
      if (this.MainViewModel.CurrentDataStreamStatus != this.serviceCtxSelector.CurrentDataStreamStatus)
      {
        this.MainViewModel.CurrentDataStreamStatus = this.serviceCtxSelector.CurrentDataStreamStatus;
        isSendMsg = true;
      }
      
      // Video StreamApi
      if (this.MainViewModel.IsVideoStreamServiceAvailable != this.serviceCtxSelector.IsVideoStreamServiceAvailable)
      {
        this.MainViewModel.IsVideoStreamServiceAvailable = this.serviceCtxSelector.IsVideoStreamServiceAvailable;
        isSendMsg = true;
      }

      // Video Stream
      if (this.MainViewModel.CurrentVideoStreamStatus != this.serviceCtxSelector.CurrentVideoStreamStatus)
      {
        this.MainViewModel.CurrentVideoStreamStatus = this.serviceCtxSelector.CurrentVideoStreamStatus;
        isSendMsg = true;
      }

      // Video Stream Recording 
      if (this.MainViewModel.CurrentVideoStreamRecordingCount != this.serviceCtxSelector.CurrentVideoStreamRecordingCount)
      {
        this.MainViewModel.CurrentVideoStreamRecordingCount = this.serviceCtxSelector.CurrentVideoStreamRecordingCount;
        isSendMsg = true;
      }

      // Video Stream DriveInfo
      if (this.MainViewModel.CurrentVideoStreamDriveInfo != this.serviceCtxSelector.CurrentVideoStreamDriveInfo)
      {
        this.MainViewModel.CurrentVideoStreamDriveInfo = this.serviceCtxSelector.CurrentVideoStreamDriveInfo;
        isSendMsg = true;
      }

      // Media Player
      if (this.MainViewModel.CurrentMediaProgress != this.serviceCtxSelector.CurrentMediaProgress)
      {
        this.MainViewModel.CurrentMediaProgress = this.serviceCtxSelector.CurrentMediaProgress;
        isSendMsg = true;
      }
      
      return isSendMsg;
    }

    #endregion Method UpdateStatusServer

    #region Method LoadGhostCars

    private List<string> LoadGhostCars(long eventId)
    {
      // All car numbers of the event, ordered with AlphanumComparator; an event without cars gives
      // an empty list, never null.
      var cars = this.serviceCar.GetAllCars(eventId, false);
      if (cars.IsNullOrEmpty())
      {
        return new List<string>();
      }

      return cars.Select(x => x.CarNumber).OrderBy(x => x, new AlphanumComparator())?.ToList();
    }

    /// <summary>
    /// A car can be shown with ghosts when ghosts are defined for it.
    /// </summary>
    private bool IsAvailableGhostCar(Car car, long eventId) => !this.serviceCar.GetAllGhosts(car.Id).IsNullOrEmpty();

    private List<string> LoadAvailableGhostCars(long eventId)
    {
      // Same as LoadGhostCars, but it keeps only cars for which IsAvailableGhostCar finds ghosts;
      // each car costs one GetAllGhosts call.
      var cars = this.serviceCar.GetAllCars(eventId, false);
      if (cars.IsNullOrEmpty())
      {
        return new List<string>();
      }

      return cars.Where(x => this.IsAvailableGhostCar(x, eventId)).Select(x => x.CarNumber).OrderBy(x => x, new AlphanumComparator())?.ToList();
    }

    #endregion Method LoadGhostCars

    #endregion Methode Update

    #region Private method

    #region Private method TryReconnect

    private void ViewOpenTryReconnectAsync()
    {
      // Opens the login view as a dialog of this view; ViewOpenTryReconnect invokes it
      // synchronously on the dispatcher.
      this.ViewManager.ShowDialog(ViewsNames.LOGINVIEW, (IView)this.View);
    }

    #endregion Private method TryReconnect

    #region Method Video Stream

    private bool IsVideoStreamCanBeStarted()
    {
      // A start needs the video service available, no recording running, and recording offered by
      // the video stream service.
      return this.serviceCtxSelector.IsVideoStreamServiceAvailable
             && this.serviceCtxSelector.CurrentVideoStreamStatus != VideoStreamStatus.Recording
             && this.serviceVideoStream.IsVideoStreamRecordingAvailable;
    }

    private bool IsVideoStreamCanBeStopped()
    {
      // A stop needs the service available and the status Recording, so both this and the start
      // check are false while the service is unavailable.
      return this.serviceCtxSelector.IsVideoStreamServiceAvailable
             && this.serviceCtxSelector.CurrentVideoStreamStatus == VideoStreamStatus.Recording;
    }

    private void Exe_ValidateStartStopVideoStreamDialog()
    {
      // A running recording is stopped only after the force-stop prompt is answered Yes.
      if (this.IsVideoStreamCanBeStopped())
      {
        this.View.ShowConfirmationMessage("The current recording is not finish. Do you want to force stop the record ?", this.Tmr_Display_DataStream_Options_ForceStopVideoStream, DialogButtonType.YesNo, "Asking...");
        return;
      }

      if (this.IsVideoStreamCanBeStarted())
      {
        // A start is sent without a prompt, and the status is set to Recording at once, so the
        // gates and the view change before the service reports. The next UpdateDataStreamStatus
        // replaces it with the service value when they differ.
        this.serviceVideoStream.AskStartStopAllVideoStream(true, false);
        this.mainViewModel.CurrentVideoStreamStatus = VideoStreamStatus.Recording;
      }
    }

    #endregion Method Video Stream

    #region Method TextMessage

    private void PlayTextMessage(TextMessageViewModel viewModel)
    {
      if (this.isVlcInitialized)
      {
        // Looks up the stored text message for its record id, then asks the video service for the
        // record URL and start offset at the message's start time.
        var textMessage = this.serviceTextMessage.TextMsgMng.GetTextMessage(viewModel.Id);
        var media       = this.serviceVideoStream.GetMediaRecordUrlAndTime(textMessage.RecordId, viewModel.StartTime);
        if (media != null)
        {
          var url       = media.Item1;
          var startTime = media.Item2;
          // Plays the span between StartTime and EndTime. Example: StartTime 10:00:05 and EndTime
          // 10:00:20 play 15000 ms from the returned offset. When no media is found, nothing
          // plays.
          TimeSpan? duration = viewModel.EndTime - viewModel.StartTime;
          AudioHelper.PlayAudio(url, startTime, duration.Value.TotalMilliseconds);
        }
      }
    }

    #endregion Method TextMessage

    #region Method LoadConfig

    private void InitVlcLib()
    {
      // Order: title first. Next a new view model is filled from config and selector, followed by
      // the derived names, flag, ghost cars and stream state. The handler is attached only then,
      // so none of these initial writes reach MainViewModel_PropertyChanged.
      this.UpdateTitle();

      if (this.mainViewModel != null)
      {
        // Detaches the handler from the previous instance, if any, so the replaced view model no
        // longer reaches it.
        this.mainViewModel.PropertyChanged -= this.MainViewModel_PropertyChanged;
      }

      this.MainViewModel = new MainViewModel(this.LoadGhostCars, this.LoadAvailableGhostCars);
      this.mainViewModel.IsRibbonToolbarMinimized = this.serviceConfig.ConfigMng.IsRibbonToolbarMinimized;
      this.mainViewModel.CurrentEventId           = this.serviceCtxSelector.CurrentEventId;
      this.mainViewModel.CurrentSessionId         = this.serviceCtxSelector.CurrentSessionId;
      this.UpdateWebApiUrl();
      this.mainViewModel.IsGpsOptionActivate = this.serviceConfig.ConfigMng.IsGpsActive;

      this.UpdateEventsAndSessionName();
      this.UpdateDataStreamSessionName();
      this.UpdateFlagStatus();
      this.UpdateGhostCars();
      this.UpdateDataStreamStatus();

      this.mainViewModel.PropertyChanged += this.MainViewModel_PropertyChanged;

      // A null VlcLibDirectory is passed through as it is; the returned flag decides whether
      // PlayTextMessage plays anything. The race clock starts afterwards on another pool thread.
      this.isVlcInitialized = VideoTools.InitVlc(this.VlcLibDirectory);

      Task.Run(this.InitRaceTime);
    }

    private void InitRaceTime()
    {
      // Initializes the race clock, then announces OpenChangeLogFromNews to the other presenters.
      this.serviceRaceTime.InitializeRaceTime();
      this.SendMvpMsg(ViewMvpMessages.OpenChangeLogFromNews, null);
    }

    #endregion Method LoadConfig
    
    #region Startup

    private void LoadLanguage()
    {
      try
      {
        // Shows the change log once per new version. It is queued when no version is stored, or
        // when the stored one is not greater than or equal to the assembly version by
        // StringTools.IsVersionGreaterOrEqual with 3 as its last argument; the current version is
        // then saved. Any exception is logged as a warning and ends the check.
        var currentAssemblyVersion = AtomAssemblyInfo.AssemblyVersion;
        if (currentAssemblyVersion == null)
        {
          // With no assembly version the check is skipped and nothing is saved.
          return;
        }

        var config = this.serviceConfig.ConfigMng.GetValue();

        if (string.IsNullOrEmpty(config.LastDisplayedChangeLogVersion) || StringTools.IsVersionGreaterOrEqual(config.LastDisplayedChangeLogVersion, currentAssemblyVersion, 3) == false)
        {
          this.Exe_ChangeLog();
          config.LastDisplayedChangeLogVersion = currentAssemblyVersion;
          this.serviceConfig.ConfigMng.SetValue(config);
        }
      }
      catch (System.Exception ex)
      {
        this.Logger.Warn($"{this.GetType().Name} : OnLoadConfig = {ex.Message}");
      }
    }

    #endregion Startup

    #endregion Private method

    #endregion Methode
  }
}
