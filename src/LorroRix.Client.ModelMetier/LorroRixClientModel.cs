/*
 * Client-side model that owns a fixed set of local data managers and a set of services resolved
 * from the container, and drives startup against the server. The constructor builds every manager
 * and the local config paths. Init must run before LoadData: it prepares the local app-data
 * folders, reads four config files, and assigns every service field, all of which stay null until
 * then. LoadData then optionally starts a background web API host, synchronously loads events,
 * tracks, server config and context, and starts the strategy engine and GPS receiver. Power events
 * disconnect the client on suspend and ask for a reconnect on resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using NLog;

using Castle.Windsor;

using Atom.Mvp;
using Atom.Core;
using Atom.IO;
using Atom.Mvp.Lib.ServerConnectionView;
using Atom.Mvp.WebApi;

using LorroRix.Initialization;
using LorroRix.StaticData;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.Zenvetor.Model;

using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.Serializer;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ModelMetier.DataManager;
using LorroRix.Client.StaticData;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.PersistenceData;

namespace LorroRix.Client.ModelMetier
{
	public partial class LorroRixClientModel : Model, ILorroRixClientModel
	{
		#region privates

			/// <summary>
			/// Per-user app-data folder for client config files; InitDataFolder creates it and
			/// seeds it from the application's own folder when it is empty.
			/// </summary>
			private readonly string _pathClientDir;
			private readonly string _pathDataFolderClientDir;
			private readonly string _pathFolderConfig;
			private readonly string _pathFolderDataGridConfig;
			/// <summary>
			/// Each config file path is built by plain string concatenation in the constructor and
			/// passed through GetApplicationLocalAppDataPath again in Init before being handed to
			/// its manager.
			/// </summary>
			private readonly string _pathFolderCarSelectionConfig;
			private readonly string _pathFolderDriverSelectionConfig;

			/// <summary>
			/// Managers are created once in the constructor and are readonly, so the instances
			/// exposed by the properties below stay the same for the model's lifetime.
			/// </summary>
			private readonly IConfigClientManager _configMgr;
			private readonly IClientConnectedManager _connectedClientMgr;
			private readonly IEventManager _eventManager;
			private readonly ISessionManager _sessionManager;
			private readonly ITrackManager _trackManager;
			private readonly IDataStreamConfigManager _dataStreamConfigMgr;
			private readonly ICarManager _carManager;
			private readonly IDriverManager _drvManager;
			private readonly IInOutManager _inOutMgr;
			private readonly IInterTimeManager _interMgr;
			private readonly ILapTimeManager _lapTimeMgr;
			private readonly IRaceItemManager _raceItemMgr;
			private readonly IRaceMessageManager _raceMsgMgr;
			private readonly ISpeedAcManager _speedAcMgr;
			private readonly ICalculationResultManager _calculByCarMgr;
			/// <summary>
			/// Held as the concrete type but exposed through the generic
			/// ICalculationOverallResultManager&lt;CalculationResult&gt; property.
			/// </summary>
			private readonly CalculationOverallResultManager _calculOverallMgr;
			private readonly ILastITimeObjectManager _lastITimeMgr;
			private readonly ILapExtrapolatedManager _lapExtrapolatedMgr;
			private readonly ICustomFieldManager _customFieldMgr;
			private readonly ICustomValueManager _customValueMgr;
			private readonly ICustomViewManager _customViewMgr;
			private readonly ILastGpsManager _lastGpsMgr;
			private readonly IGpsInfoManager _gpsInfoMgr;
			private readonly IVideoStreamSequenceManager _videoStreamSeqMgr;
			private readonly IConfigServerManager _configServerMgr;
			private readonly DataGridConfigManager _dataGridConfigMgr;
			private readonly ICarSelectionManager _carSelectionMgr;
			private readonly IDriverSelectionManager _driverSelectionMgr;
			private readonly ITextMessageManager _textMessageMgr;
			private readonly IMediaRecordInfoManager _mediaRecordInfoMgr;
			private readonly IClassManager _classMgr;
			private readonly IInstantGapManager _instantGapMgr;
			private readonly IPitBoardPresetManager _pitBoardPresetMgr;

			/// <summary>
			/// Service references are null until Init resolves them, so every Srv property returns
			/// null if read before Init.
			/// </summary>
			private IServiceClientConfig _srvConfig;
			private IServiceRpcClient _srvWcfClient;
			private IServiceContextSelector _srvContextSelector;
			private IServiceEventSession _srvEventSession;
			private IServiceCarDriver _srvCarDriver;
			private IServiceRaceStatistics _srvRaceStats;
			private IServiceTimes _srvTimes;
			private IServiceRaceItem _srvRaceItem;
			private IServiceRaceMessage _srvRaceMsg;
			private IServiceRaceTime _srvRaceTime;
			private IServiceDataStream _srvDataStream;
			private IServiceReplayerLogs _srvReplayerLogs;
			private IServiceCalculation _srvCalcul;
			private IServiceTrack _srvTrack;
			private IServiceRaceParameters _srvRaceParameters;
			private IServiceCalculationPosition _srvCalculPosition;
			private IServiceInstantSpeed _srvInstantSpeed;
			private IServiceTimingReport _srvTimingReport;
			private IServiceWebApi _srvWebApi;
			private IServiceCustomFieldValue _srvCustomFieldValue;
			private IServiceCustomView _srvCustomView;
			private IServiceExportTiming _srvExportTiming;
			private IServiceGps _srvGps;
			private IServiceGpsLivePosition _srvGpsLivePosition;
			private IServiceVideoStream _srvVideoStream;
			private IServiceServerConfig _srvServerConfig;
			private IServiceCarSelection _srvCarSelection;
			private IServiceTextMessage _srvTextMessage;
			private IServiceMediaRecord _srvMediaRecord;
			private IServiceClass _srvClass;
			private IServiceStrategyEngine _srvStrategyEngine;
			private IServiceInstantGap _srvInstantGap;
			private IServiceStint _srvStint;
			private IServiceReport _srvReport;

			/// <summary>
			/// Null while no host exists. It is assigned on a background task by
			/// StartWebApiServerImpl and cleared by StopWebApiServer.
			/// </summary>
			private WebApiHost _hostWebApi;

		#endregion

		#region properties

			/// <summary>
			/// Admin when connected as ClientServer or StandAlone, User for any other mode such as
			/// Remote. It dereferences _srvWcfClient, so it is only usable after Init.
			/// </summary>
			public MvpUserLevel CurrentUserLevelPriority 
			{ 
				get 
				{
					return (_srvWcfClient.ConnectionMode == EConnectionMode.ClientServer ||
							_srvWcfClient.ConnectionMode == EConnectionMode.StandAlone) ? MvpUserLevel.Admin : MvpUserLevel.User;
				}
			}

			public IConfigClientManager ConfigMng
			{
				get
				{
					return _configMgr;
				}
			}
			public IClientConnectedManager ConnectedClientMgr
			{
				get
				{
					return _connectedClientMgr;
				}
			}
			public IEventManager EventManager
			{
				get
				{
					return _eventManager;
				}
			}
			public ISessionManager SessionManager
			{
				get
				{
					return _sessionManager;
				}
			}
			public ITrackManager TrackManager
			{
				get
				{
					return _trackManager;
				}
			}
			public IDataStreamConfigManager DataStreamConfigManager
			{
				get
				{
					return _dataStreamConfigMgr;
				}
			}
			public ICarManager CarManager
			{
				get
				{
					return _carManager;
				}
			}
			public IDriverManager DrvManager
			{
				get
				{
					return _drvManager;
				}
			}
			public IInOutManager InOutManager
			{
				get
				{
					return _inOutMgr;
				}
			}
			public IInterTimeManager InterManager
			{
				get
				{
					return _interMgr;
				}
			}
			public ILapTimeManager LapTimeManager
			{
				get
				{
					return _lapTimeMgr;
				}
			}
			public IRaceItemManager RaceItemManager
			{
				get
				{
					return _raceItemMgr;
				}
			}
			public IRaceMessageManager RaceMsgManager
			{
				get
				{
					return _raceMsgMgr;
				}
			}
			public ISpeedAcManager SpeedAcManager
			{
				get
				{
					return _speedAcMgr;
				}
			}
			public ICalculationResultManager CalculByCarResultManager
			{
				get
				{
					return _calculByCarMgr;
				}
			}
			/// <summary>
			/// Returns the concrete overall-result manager typed as its generic interface.
			/// </summary>
			public ICalculationOverallResultManager<CalculationResult> CalculationOverallResultManager
			{
				get
				{
					return _calculOverallMgr;
				}
			}
			public ILastITimeObjectManager LastITimeObjectManager
			{
				get
				{
					return _lastITimeMgr;
				}
			}
			public ILapExtrapolatedManager LapExtrapolatedManager
			{
				get
				{
					return _lapExtrapolatedMgr;
				}
			}
			public ICustomFieldManager CustomFieldManager
			{
				get
				{
					return _customFieldMgr;
				}
			}
			public ICustomValueManager CustomValueManager
			{
				get
				{
					return _customValueMgr;
				}
			}
			public ICustomViewManager CustomViewManager
			{
				get
				{
					return _customViewMgr;
				}
			}
			public ILastGpsManager LastGpsManager
			{
				get
				{
					return _lastGpsMgr;
				}
			}
			public IGpsInfoManager GpsInfoManager
			{
				get
				{
					return _gpsInfoMgr;
				}
			}
			public IVideoStreamSequenceManager VideoStreamSequenceManager
			{
				get
				{
					return _videoStreamSeqMgr;
				}
			}
			public IConfigServerManager ConfigServerManager
			{
				get
				{
					return _configServerMgr;
				}
			}
			public DataGridConfigManager DataGridConfigMng
			{
				get
				{
					return _dataGridConfigMgr;
				}
			}
			public ICarSelectionManager CarSelectionManager
			{
				get
				{
					return _carSelectionMgr;
				}
			}
			public IDriverSelectionManager DriverSelectionManager
			{
				get
				{
					return _driverSelectionMgr;
				}
			}
			public ITextMessageManager TextMsgManager
			{
				get
				{
					return _textMessageMgr;
				}
			}
			public IMediaRecordInfoManager MediaRecordInfoManager
			{
				get
				{
					return _mediaRecordInfoMgr;
				}
			}
			public IClassManager ClassManager
			{
				get
				{
					return _classMgr;
				}
			}
			public IInstantGapManager InstantGapManager
			{
				get
				{
					return _instantGapMgr;
				}
			}
			public IPitBoardPresetManager PitBoardPresetManager
			{
				get
				{
					return _pitBoardPresetMgr;
				}
			}

			public IServiceClientConfig SrvClientConfig
			{
				get
				{
					return _srvConfig;
				}
			}
			public IServiceRpcClient SrvWcfClient
			{
				get
				{
					return _srvWcfClient;
				}
			}
			public IServiceContextSelector SrvContextSelector
			{
				get
				{
					return _srvContextSelector;
				}
			}
			public IServiceEventSession SrvEventSession
			{
				get
				{
					return _srvEventSession;
				}
			}
			public IServiceRaceStatistics SrvRaceStatistics
			{
				get
				{
					return _srvRaceStats;
				}
			}
			public IServiceCarDriver SrvCarDriver
			{
				get
				{
					return _srvCarDriver;
				}
			}
			public IServiceTimes SrvTimes
			{
				get
				{
					return _srvTimes;
				}
			}
			public IServiceRaceItem SrvRaceItem
			{
				get
				{
					return _srvRaceItem;
				}
			}
			public IServiceRaceMessage SrvRaceMsg
			{
				get
				{
					return _srvRaceMsg;
				}
			}
			public IServiceRaceTime SrvRaceTime
			{
				get
				{
					return _srvRaceTime;
				}
			}
			public IServiceDataStream SrvDataStream
			{
				get
				{
					return _srvDataStream;
				}
			}
			public IServiceReplayerLogs SrvReplayerLogs
			{
				get
				{
					return _srvReplayerLogs;
				}
			}
			public IServiceCalculation SrvCalcul
			{
				get
				{
					return _srvCalcul;
				}
			}
			public IServiceTrack SrvTrack
			{
				get
				{
					return _srvTrack;
				}
			}
			public IServiceRaceParameters SrvRaceParameters
			{
				get
				{
					return _srvRaceParameters;
				}
			}
			public IServiceCalculationPosition SrvCalculPosition
			{
				get
				{
					return _srvCalculPosition;
				}
			}
			public IServiceInstantSpeed SrvInstantSpeed
			{
				get
				{
					return _srvInstantSpeed;
				}
			}
			public IServiceTimingReport SrvTimingReport
			{
				get
				{
					return _srvTimingReport;
				}
			}
			public IServiceWebApi SrvWebApi
			{
				get
				{
					return _srvWebApi;
				}
			}
			public IServiceCustomFieldValue SrvCustomFieldValue
			{
			    get
			    {
					return _srvCustomFieldValue;
				}
			}
			public IServiceCustomView SrvCustomView
			{
				get
				{
					return _srvCustomView;
				}
			}
			public IServiceExportTiming SrvExportTiming
			{
				get 
				{
					return _srvExportTiming;
				}
			}
			public IServiceGps SrvGps
			{
				get
				{
					return _srvGps;
				}
			}
			public IServiceGpsLivePosition SrvGpsLivePosition
			{
				get
				{
					return _srvGpsLivePosition;
				}
			}
			public IServiceVideoStream SrvVideoStream
			{
				get
				{
					return _srvVideoStream;
				}
			}
			public IServiceServerConfig SrvServerConfig
			{
				get
				{
					return _srvServerConfig;
				}
			}
			public IServiceCarSelection SrvCarSelection
			{
				get
				{
					return _srvCarSelection;
				}
			}
			public IServiceTextMessage SrvTextMessage
			{
				get
				{
					return _srvTextMessage;
				}
			}
			public IServiceMediaRecord SrvMediaRecord
			{
				get
				{
					return _srvMediaRecord;
				}
			}
			public IServiceClass SrvClass
			{
				get
				{
					return _srvClass;
				}
			}
			public IServiceStrategyEngine SrvStrategyEngine
			{
				get
				{
					return _srvStrategyEngine;
				}
			}
			public IServiceInstantGap SrvInstantGap
			{
				get
				{
					return _srvInstantGap;
				}
			}
			public IServiceStint SrvStint
			{
				get
				{
					return _srvStint;
				}
			}
			public IServiceReport SrvReport
			{
				get
				{
					return _srvReport;
				}
			}

			/// <summary>
			/// Explicit interface member that forwards to the base model's InstanceID, so callers
			/// using ILorroRixClientModel get the same identifier.
			/// </summary>
			Guid ILorroRixClientModel.InstanceID => base.InstanceID;

		#endregion

		#region abstract override

			/// <summary>
			/// Creates all managers and config paths without touching the container. Services come
			/// later, in Init.
			/// </summary>
			public LorroRixClientModel() : base()
			{
				_configMgr = new ConfigClientManager();
				_connectedClientMgr = new ConnectedClientManager();
				_sessionManager = new SessionManager();
				_eventManager = new EventManager();
				_trackManager = new TrackManager();
				_dataStreamConfigMgr = new DataStreamConfigManager();
				_carManager = new CarManager();
				_drvManager = new DriverDataManager();
				_inOutMgr = new InOutDataManager();
				_interMgr = new InterTimeManager();
				_lapTimeMgr = new LapTimeManager();
				_raceItemMgr = new RaceItemManager();
				_raceMsgMgr = new RaceMessageManager();
				_speedAcMgr = new SpeedAcManager();
				_calculByCarMgr = new CalculationResultManager();
				_calculOverallMgr = new CalculationOverallResultManager();
				_lastITimeMgr = new LastITimeObjectManager();
				_lapExtrapolatedMgr = new LapExtrapolatedManager();
				_customFieldMgr = new CustomFieldManager();
				_customValueMgr = new CustomValueManagerV2();
				_customViewMgr = new CustomViewManager();
				_lastGpsMgr = new LastGpsManager();
				_gpsInfoMgr = new GpsInfoManager();
				_videoStreamSeqMgr = new VideoStreamSequenceManager();
				_configServerMgr = new ConfigServerManager();
				_dataGridConfigMgr = new DataGridConfigManager();
				_carSelectionMgr = new CarSelectionManager();
				_driverSelectionMgr = new DriverSelectionManager();
				_textMessageMgr = new TextMessageManager();
				_mediaRecordInfoMgr = new MediaRecordInfoManager();
				_classMgr = new ClassManager();
				_instantGapMgr = new InstantGapManager();
				_pitBoardPresetMgr = new PitBoardPresetManager();

				// Two separate app-data folders: one for the config files below, one for client
				// data. Both are only resolved here, and InitDataFolder creates and seeds them.
				_pathClientDir = PathTools.GetApplicationLocalAppDataPath(NameClientFolder, false);
				_pathDataFolderClientDir = PathTools.GetApplicationLocalAppDataPath(NameDataClientFolder, false);

				_pathFolderConfig = _pathClientDir + NameConfigClientFile;
				_pathFolderDataGridConfig = _pathClientDir + NameDataGridConfigFile;
				_pathFolderCarSelectionConfig = _pathClientDir + NameCarSelectionConfigFile;
				_pathFolderDriverSelectionConfig = _pathClientDir + NameDriverSelectionConfigFile;

				// Subscribes to the static power-mode event only outside local mode. The handler
				// disconnects on suspend and reconnects on resume.
				if (!IsLocalMode)
				{
					Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
				}
			}

			/// <summary>
			/// Order matters: the serializer is enabled and the config service is resolved first,
			/// then the folders are seeded, so the config files can be copied in before Read runs;
			/// all other services are resolved last.
			/// </summary>
			public override void Init()
			{
				Logger.Info("LorroRix {0}", AtomAssemblyInfo.AssemblyVersion);
				RcSerializer.Instance.EnableProtobufSerializer(Logger);

				// Resolved ahead of the folder and config setup, separately from the other
				// services below.
				_srvConfig = Kernel.Resolve<IServiceClientConfig>();
				InitDataFolder();
				// Read leaves the defaults when a file is missing, instead of failing
				// startup.
				ConfigMng.FilePath = PathTools.GetApplicationLocalAppDataPath(_pathFolderConfig, false);
				ConfigMng.Read();
				DataGridConfigMng.FilePath = PathTools.GetApplicationLocalAppDataPath(_pathFolderDataGridConfig, false);
				DataGridConfigMng.Read();
				CarSelectionManager.FilePath = PathTools.GetApplicationLocalAppDataPath(_pathFolderCarSelectionConfig, false);
				CarSelectionManager.Read();
				DriverSelectionManager.FilePath = PathTools.GetApplicationLocalAppDataPath(_pathFolderDriverSelectionConfig, false);
				DriverSelectionManager.Read();

				// The remaining services are resolved only after all four config files have been
				// read.
				_srvWcfClient = Kernel.Resolve<IServiceRpcClient>();
				_srvContextSelector = Kernel.Resolve<IServiceContextSelector>();
				_srvEventSession = Kernel.Resolve<IServiceEventSession>();
				_srvRaceTime = Kernel.Resolve<IServiceRaceTime>();
				_srvCalcul = Kernel.Resolve<IServiceCalculation>();
				_srvCalculPosition = Kernel.Resolve<IServiceCalculationPosition>();
				_srvInstantSpeed = Kernel.Resolve<IServiceInstantSpeed>();
				_srvDataStream = Kernel.Resolve<IServiceDataStream>();
				_srvReplayerLogs = Kernel.Resolve<IServiceReplayerLogs>();
				_srvTrack = Kernel.Resolve<IServiceTrack>();
				_srvRaceParameters = Kernel.Resolve<IServiceRaceParameters>();
				_srvCarDriver = Kernel.Resolve<IServiceCarDriver>();
				_srvTimes = Kernel.Resolve<IServiceTimes>();
				_srvRaceItem = Kernel.Resolve<IServiceRaceItem>();
				_srvRaceMsg = Kernel.Resolve<IServiceRaceMessage>();
				_srvTimingReport = Kernel.Resolve<IServiceTimingReport>();
				_srvWebApi = Kernel.Resolve<IServiceWebApi>();
				_srvCustomFieldValue = Kernel.Resolve<IServiceCustomFieldValue>();
				_srvCustomView = Kernel.Resolve<IServiceCustomView>();
				_srvExportTiming = Kernel.Resolve<IServiceExportTiming>();
				_srvGps = Kernel.Resolve<IServiceGps>();
				_srvVideoStream = Kernel.Resolve<IServiceVideoStream>();
				_srvServerConfig = Kernel.Resolve<IServiceServerConfig>();
				_srvCarSelection = Kernel.Resolve<IServiceCarSelection>();
				_srvGpsLivePosition = Kernel.Resolve<IServiceGpsLivePosition>();
				_srvTextMessage = Kernel.Resolve<IServiceTextMessage>();
				_srvMediaRecord = Kernel.Resolve<IServiceMediaRecord>();
				_srvClass = Kernel.Resolve<IServiceClass>();
				_srvStrategyEngine = Kernel.Resolve<IServiceStrategyEngine>();
				_srvInstantGap = Kernel.Resolve<IServiceInstantGap>();
				_srvStint = Kernel.Resolve<IServiceStint>();
				_srvReport = Kernel.Resolve<IServiceReport>();
				_srvRaceStats = Kernel.Resolve<IServiceRaceStatistics>();
			}

			public override void LoadData()
			{
				// Applies the stored driver short-name option before any data is loaded.
				_srvConfig.SetUseShortNameDisplayOption(this.ConfigMng.GetValue().UseDriverShortName);

				// A fresh Guid is sent as progress status at the start. LoadDataFromServer later
				// sends text updates and finally Guid.Empty.
				SendMvpMsg("UpdateProgressStatus", Guid.NewGuid());

				// The web API host starts on a background task, so this call does not wait for it
				// before loading server data.
				StartWebApiServer();
				LoadDataFromServer();

				// Started only after LoadDataFromServer returns, using the engine instance type
				// stored in the client config.
				_srvStrategyEngine.StartStrategyEngine(ConfigMng.StrategyEngineInstanceType);

				_srvGpsLivePosition.EnableReceiver();
			}

			/// <summary>
			/// Clears the record of custom values already requested, so they are asked for again on
			/// this load. Then each step runs synchronously in order: events, tracks, server/local
			/// session reconciliation, context from config, video stream info, and finally current
			/// event and session data.
			/// </summary>
			public void LoadDataFromServer()
			{
				_srvCustomFieldValue.ClearAlreadyAskCustomValuesList();

				SendMvpMsg("UpdateProgressStatus", "Loading events...");
				_srvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllEvents());

				SendMvpMsg("UpdateProgressStatus", "Loading tracks...");
				_srvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllTracks());

				// The parameterless overload reconciles the current event and session IDs between
				// local and server config. It runs before LoadContextFromConfig.
				SystemEvents_PowerModeChanged();

				_srvContextSelector.LoadContextFromConfig();

				SendMvpMsg("UpdateProgressStatus", "Loading stream config...");
				_srvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetVideoStreamServiceInfo(null));

				_srvContextSelector.LoadCurrentEventData();
				_srvContextSelector.LoadCurrentSessionData();

				// Guid.Empty is the final progress status, sent once all loading steps have
				// returned.
				SendMvpMsg("UpdateProgressStatus", Guid.Empty);
			}

			/// <summary>
			/// Returns at once without the web API licence permission. Otherwise it starts a host
			/// only when enabled in config and none exists yet.
			/// </summary>
			public void StartWebApiServer()
			{
				if (!LorroRix.ObjectData.Helpers.LicenseInformation.Instance.GetPermission(LorroRixPermissions.LorroRix_WebApi))
				{
					return;
				}

				try
				{
					if (ConfigMng.WebApiEnabled)
					{
						if (_hostWebApi == null)
						{
							// The host is resolved and started on the thread pool. Start failures
							// are logged inside StartWebApiServerImpl, so this try only covers the
							// checks and the scheduling.
							Task.Run(StartWebApiServerImpl);
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Warn("LorroRixClientModel - StartWebApiServer : " + ex.Message);
				}
			}

			/// <summary>
			/// Stops the current host if any. The finally block clears the reference even when Stop
			/// throws, so the next StartWebApiServer resolves a fresh host.
			/// </summary>
			public void StopWebApiServer()
			{
				try
				{
					if (_hostWebApi != null)
					{
						_hostWebApi.Stop();
					}
				}
				catch (Exception ex)
				{
					Logger.Warn("LorroRixClientModel - StopWebApiServer : " + ex.Message);
				}
				finally
				{
					_hostWebApi = null;
				}
			}

			/// <summary>
			/// Suspend disconnects from the server right away. Resume schedules the reconnect
			/// request on a background task. Any other power mode is ignored.
			/// </summary>
			private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
			{
				if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
				{
					Logger.Info("Laptop is entering sleep mode");
					this._srvWcfClient.DisconnectToServer();
				}
				else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
				{
					Task.Run(SystemEvents_PowerModeChangedHD);
				}
			}

			/// <summary>
			/// First requests the server config, then reconciles session IDs based on connection
			/// mode. In Remote mode with FollowCurrentSession, the client adopts the server's
			/// session: server session 12 and local 7 sets local event and session to the server's
			/// values, while a server session of 0 or one equal to the local ID changes nothing. In
			/// every other mode, the server adopts the client's session when it has none: server 0
			/// and local 7 copies the local event and session into the config and sends it back
			/// with AskSetServerConfig.
			/// </summary>
			private void SystemEvents_PowerModeChanged()
			{
				this._srvServerConfig.AskGetServerConfig(true);

				LorroRixConfig config = this.ConfigServerManager.GetConfig();
				// A null server config skips both branches, so no IDs are changed on either side.
				if (this.SrvWcfClient.ConnectionMode == EConnectionMode.Remote)
				{
					if (this.ConfigMng.FollowCurrentSession && config != null)
					{
						if(config.CurrentSessionId > 0 && config.CurrentSessionId != this.ConfigMng.CurrentSessionId)
						{
							this.ConfigMng.CurrentEventId = config.CurrentEventId;
							this.ConfigMng.CurrentSessionId = config.CurrentSessionId;
						}
					}
				}
				else
				{
					if (config != null)
					{
						if (config.CurrentSessionId <= 0 && this.ConfigMng.CurrentSessionId > 0)
						{
							config.CurrentEventId = this.ConfigMng.CurrentEventId;
							config.CurrentSessionId = this.ConfigMng.CurrentSessionId;
							this._srvServerConfig.AskSetServerConfig(config, true);
						}
					}
				}
			}

			/// <summary>
			/// Runs on a background task after resume. It logs and sends the StartConnecting MVP
			/// message.
			/// </summary>
			private void SystemEvents_PowerModeChangedHD()
			{
				Logger.Info("Laptop is waking up");
				SendMvpMsg("StartConnecting");
			}

		#endregion

		#region private

			/// <summary>
			/// Each of the two folders is created if missing and, only when it holds no files at
			/// all, filled with the top-level files from the matching folder under the application
			/// path. A folder that already contains even one file is left untouched. Any exception
			/// is logged as a warning and ends the method, so a failure while seeding the first
			/// folder also skips the second.
			/// </summary>
			private void InitDataFolder()
			{
				try
				{
					//Init ClientData folder
					if (!Directory.Exists(_pathClientDir)) Directory.CreateDirectory(_pathClientDir);
					IEnumerable<string> enumerateFilesDataFolderClient = Directory.EnumerateFiles(_pathClientDir);
					if (enumerateFilesDataFolderClient != null && enumerateFilesDataFolderClient.Count() == 0)
					{
						String fullPath = PathTools.GetFullPathFromApplication(NameClientFolder);
						if (Directory.Exists(fullPath))
						{
							FileInfo[] files = new DirectoryInfo(fullPath).GetFiles();
							if (files != null)
							{
								for (int i = 0; i < files.Length; i++)
								{
									string fileName = files[i].Name;
									string path = PathTools.ConcatPath(_pathClientDir, fileName);
									// File.Copy without overwrite. It cannot collide here, because
									// the target folder was found empty just before.
									File.Copy(files[i].FullName, path);
								}
							}
						}
					}

					//Init DataFolder folder
					if (!Directory.Exists(_pathDataFolderClientDir)) Directory.CreateDirectory(_pathDataFolderClientDir);
					IEnumerable<string> enumerateDataFolderClientFolder = Directory.EnumerateFiles(_pathDataFolderClientDir);
					if (enumerateDataFolderClientFolder != null && enumerateDataFolderClientFolder.Count() == 0)
					{
						String fullPath = PathTools.GetFullPathFromApplication(NameDataClientFolder);
						if (Directory.Exists(fullPath))
						{
							FileInfo[] files = new DirectoryInfo(fullPath).GetFiles();
							if (files != null)
							{
								for (int i = 0; i < files.Length; i++)
								{
									string fileName = files[i].Name;
									string path = PathTools.ConcatPath(_pathDataFolderClientDir, fileName);
									File.Copy(files[i].FullName, path);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Warn("InitDataFolder : " + ex.Message);
				}
			}

			/// <summary>
			/// Resolves the named "WebApiHost" component and stores it before starting it. If Start
			/// throws, the failure is only logged and the reference stays set, so StartWebApiServer
			/// will not try again until StopWebApiServer clears it.
			/// </summary>
			private void StartWebApiServerImpl()
			{
				_hostWebApi = Kernel.Resolve <WebApiHost>("WebApiHost");
				if (_hostWebApi != null)
				{
					try
					{
						// Port and address both come from the client config read in Init.
						_hostWebApi.Start(ConfigMng.WebApiHostPort, ConfigMng.WebApiHostAddress);
					}
					catch (Exception ex)
					{
						Logger.Warn("LorroRixClientModel - StartWebApiServer : " + ex.Message);
					}
				}
			}

		#endregion
	}
}
