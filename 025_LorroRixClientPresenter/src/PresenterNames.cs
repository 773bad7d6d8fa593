namespace LorroRix.Client.Presenter
{
// Names the presenters use. Message names: each value is its own name, so a sender and its
// subscribers meet by using the same constant. View names: the names the views are registered
// under (the ApplicationGuid names of the application's RegisterView calls). Texts: shown to the user.

public static class AppMessageList
{
	public const string MsgCalculationIsReady = nameof(MsgCalculationIsReady),
		MsgClassDataModified = nameof(MsgClassDataModified), MsgDriverDataModified = nameof(MsgDriverDataModified),
		MsgRefreshVisibleContent = nameof(MsgRefreshVisibleContent),
		MsgSettingModified = nameof(MsgSettingModified);
}
public static class AppMsg
{
	public const string RefreshData = nameof(RefreshData);
}
public static class C
{
	public const string MsgMVP_CARS_CHANGED = nameof(MsgMVP_CARS_CHANGED),
		MsgMVP_DATA_SESSION_INITIALIZED = nameof(MsgMVP_DATA_SESSION_INITIALIZED),
		MsgMVP_DRIVERS_CHANGED = nameof(MsgMVP_DRIVERS_CHANGED),
		MsgMVP_EVENT_CHANGED = nameof(MsgMVP_EVENT_CHANGED), MsgMVP_RACE_CHANGED = nameof(MsgMVP_RACE_CHANGED),
		MsgMVP_SELECTED_SESSION_EVT_CHANGED = nameof(MsgMVP_SELECTED_SESSION_EVT_CHANGED),
		MsgMVP_YEAR_CHANGED = nameof(MsgMVP_YEAR_CHANGED);
}
public static class CconstantMsg
{
	public const string CalculationResultA = nameof(CalculationResultA),
		CarDriverTimesUpdated = nameof(CarDriverTimesUpdated), RefLapChanged = nameof(RefLapChanged),
		RefreshLiveTimingData = nameof(RefreshLiveTimingData), RefreshRefCarList = nameof(RefreshRefCarList),
		ResultCalcBroadcastEvent = nameof(ResultCalcBroadcastEvent), TimesChanged = nameof(TimesChanged);
}
public static class ClientConstantes
{
	public const string MsgCodeAddLogUi = nameof(MsgCodeAddLogUi);
}
public static class ConstantMessageIdsClients
{
	public const string DATASTREAM_CONFIG_CHANGED = nameof(DATASTREAM_CONFIG_CHANGED);
}
public static class ConstantMessageMvp
{
	public const string RAW_GPS_REFRESH = nameof(RAW_GPS_REFRESH),
		RAW_INOUTTIMES_AVAILABLE = nameof(RAW_INOUTTIMES_AVAILABLE),
		UI_CURRENTEVENT_CHANGE = nameof(UI_CURRENTEVENT_CHANGE),
		UI_CURRENTSESSION_CHANGE = nameof(UI_CURRENTSESSION_CHANGE), UI_SET_CARCONFIG = nameof(UI_SET_CARCONFIG),
		UI_SET_CARLIST = nameof(UI_SET_CARLIST), UI_SET_CURRENT_STATUS = nameof(UI_SET_CURRENT_STATUS),
		UI_SET_DATASTREAMCONFIG = nameof(UI_SET_DATASTREAMCONFIG), UI_SET_DRIVER = nameof(UI_SET_DRIVER),
		UI_SET_LAST_RACEMESSAGE = nameof(UI_SET_LAST_RACEMESSAGE), UI_SET_RACEITEM = nameof(UI_SET_RACEITEM),
		UI_SET_RACETIME = nameof(UI_SET_RACETIME), UI_SET_SESSION = nameof(UI_SET_SESSION),
		UI_SET_TIME = nameof(UI_SET_TIME), UI_SET_TRACKTIME = nameof(UI_SET_TRACKTIME),
		UI_TRACK_REFRESH = nameof(UI_TRACK_REFRESH),
		UI_TRACK_REFRESH_DATASTREAM = nameof(UI_TRACK_REFRESH_DATASTREAM);
}
public static class EMvpMessage
{
	public const string Calculation_LapReceived = nameof(Calculation_LapReceived),
		Calculation_ResultReceived = nameof(Calculation_ResultReceived),
		LiveGap_RangeZoomRequested = nameof(LiveGap_RangeZoomRequested),
		LiveGap_RefCarChanged = nameof(LiveGap_RefCarChanged),
		LiveGap_RefCarPassAroundChanged = nameof(LiveGap_RefCarPassAroundChanged),
		LiveGap_ShowWatchedOnlyChanged = nameof(LiveGap_ShowWatchedOnlyChanged),
		Live_Times_Changed = nameof(Live_Times_Changed), PitBoardLinked = nameof(PitBoardLinked),
		Session_Changed = nameof(Session_Changed);
}
public static class LorroRixMessageConstants
{
	public const string CarChanged = nameof(CarChanged), ScreenDeviceChanged = nameof(ScreenDeviceChanged),
		ScreenUpdated = nameof(ScreenUpdated), VideoStreamChanged = nameof(VideoStreamChanged);
}
public static class MSG
{
	public const string InterAdded = nameof(InterAdded), InterPassAdded = nameof(InterPassAdded),
		LapAdded = nameof(LapAdded), LapDel = nameof(LapDel), SpeedAcsAdd = nameof(SpeedAcsAdd);
}
public static class MVPMessage
{
	public const string ComputeReady = nameof(ComputeReady), InstantSpeed = nameof(InstantSpeed);
}
public static class MVPMessages
{
	public const string EventChanged = nameof(EventChanged),
		EventChangedUiRefresh = nameof(EventChangedUiRefresh), EventGroupChanged = nameof(EventGroupChanged),
		EventGroupChangedUiRefresh = nameof(EventGroupChangedUiRefresh),
		EventRaceItemsChanged = nameof(EventRaceItemsChanged), EventSessionChanged = nameof(EventSessionChanged),
		EventSessionChangedUiRefresh = nameof(EventSessionChangedUiRefresh),
		EventSessionsActivationChanged = nameof(EventSessionsActivationChanged),
		EventSettingsChanged = nameof(EventSettingsChanged),
		EventVideoStreamProcessEnded = nameof(EventVideoStreamProcessEnded),
		EventVideoStreamSequencesLoaded = nameof(EventVideoStreamSequencesLoaded),
		EventVideoStreamServiceInfosChanged = nameof(EventVideoStreamServiceInfosChanged),
		EventVideoStreamsChanged = nameof(EventVideoStreamsChanged);
}
public static class MainViewMessages
{
	public const string ApplicationMenuRequest = nameof(ApplicationMenuRequest),
		ImportTimingReport = nameof(ImportTimingReport), OnClose = nameof(OnClose),
		RefreshData = nameof(RefreshData), SelectAndDisplayEvent = nameof(SelectAndDisplayEvent),
		SelectAndDisplaySession = nameof(SelectAndDisplaySession);
}
public static class MessageId
{
	public const string PROGRAM_RACETIME_STATE_CHANGED = nameof(PROGRAM_RACETIME_STATE_CHANGED),
		PROGRAM_SWITCH_CHRONO_MODE = nameof(PROGRAM_SWITCH_CHRONO_MODE),
		PROGRAM_SWITCH_PREFERENCES_SETTINGS = nameof(PROGRAM_SWITCH_PREFERENCES_SETTINGS),
		WCF_MSG_MODEL_CALCULATION_RESULT = nameof(WCF_MSG_MODEL_CALCULATION_RESULT),
		WCF_MSG_SET_CARS_RESULTS = nameof(WCF_MSG_SET_CARS_RESULTS),
		WCF_MSG_SET_DRIVERS_RESULTS = nameof(WCF_MSG_SET_DRIVERS_RESULTS),
		WCF_MSG_SET_INOUT_RESULTS = nameof(WCF_MSG_SET_INOUT_RESULTS),
		WCF_MSG_SET_INTERTIMES_RESULTS = nameof(WCF_MSG_SET_INTERTIMES_RESULTS),
		WCF_MSG_SET_LAPTIMES_RESULTS = nameof(WCF_MSG_SET_LAPTIMES_RESULTS),
		WCF_MSG_SET_LOOPTIMES_RESULTS = nameof(WCF_MSG_SET_LOOPTIMES_RESULTS),
		WCF_MSG_SET_SPEEDACS_RESULTS = nameof(WCF_MSG_SET_SPEEDACS_RESULTS);
}
public static class MessageKeys
{
	public const string LaptimesSelected = nameof(LaptimesSelected);
}
public static class MessageType
{
	public const string CarNumber = nameof(CarNumber), EventSessionTimes = nameof(EventSessionTimes),
		GraphLineWidthChange = nameof(GraphLineWidthChange),
		HasGraphLineTypeChange = nameof(HasGraphLineTypeChange),
		HasTimeLineGraphChange = nameof(HasTimeLineGraphChange), StaticData = nameof(StaticData);
}
public static class ModuleMessages
{
	public const string ShowAboutViewFromMainView = Atom.Mvp.MvpLabelView.About,
		ShowConnectedClientsViewFromMainView = Atom.Mvp.MvpLabelView.ClientConnected,
		ShowLicenseViewFromMainView = nameof(ShowLicenseViewFromMainView),
		ShowServerConfigViewFromMainView = StaticData.LabelView.ViewEditServerConfig;
}
public static class MsgBroker
{
	public const string ClientConfigChanged = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration,
		DisconnectClient = nameof(DisconnectClient), DlgCancel = nameof(DlgCancel), DlgSave = nameof(DlgSave),
		UpdateData = nameof(UpdateData);
}
public static class MsgConsts
{
	public const string LAP_TIMES_CHANGED = nameof(LAP_TIMES_CHANGED);
}
public static class MvpMessages
{
	public const string DataRefreshed = nameof(DataRefreshed),
		ModelMetier_RaceItemsChanged = nameof(ModelMetier_RaceItemsChanged),
		ModelMetier_RaceItemsDeleted = nameof(ModelMetier_RaceItemsDeleted),
		ModelMetier_RaceMessageAdded = nameof(ModelMetier_RaceMessageAdded),
		MvpMessage_DataUpdateRequest = nameof(MvpMessage_DataUpdateRequest),
		RaceDataRequested = nameof(RaceDataRequested), SelectedContextChanged = nameof(SelectedContextChanged),
		msgMvpReceived = nameof(msgMvpReceived);
}
public static class MvpMsgType
{
	public const string InstantSpeedChartVisibilityChanged = nameof(InstantSpeedChartVisibilityChanged),
		InstantSpeedRefresh = nameof(InstantSpeedRefresh),
		LaptimeCollectionChanged = nameof(LaptimeCollectionChanged), LaptimeSearch = nameof(LaptimeSearch),
		PerformReset = nameof(PerformReset), SelectedPointChanged = nameof(SelectedPointChanged),
		SessionDeleted = nameof(SessionDeleted), TrackDelete = nameof(TrackDelete),
		TrackSessionCarLaptimed = nameof(TrackSessionCarLaptimed);
}
public static class ServiceContextMessages
{
	public const string CarSelectionUpdated = nameof(CarSelectionUpdated), CarsUpdated = nameof(CarsUpdated),
		CurrentDataStreamStatusChanged = nameof(CurrentDataStreamStatusChanged),
		CurrentMediaProgressChanged = nameof(CurrentMediaProgressChanged),
		CurrentVideoStreamRecordingCountChanged = nameof(CurrentVideoStreamRecordingCountChanged),
		DriversUpdated = nameof(DriversUpdated), EventsUpdated = nameof(EventsUpdated),
		IsVideoStreamServiceAvailable = nameof(IsVideoStreamServiceAvailable),
		RaceItemChanged = nameof(RaceItemChanged), VideoStreamStatusUpdated = nameof(VideoStreamStatusUpdated);
}
public static class ServiceRpcClientMessages
{
	public const string ConnectionModeChanged = nameof(ConnectionModeChanged), OnClose = nameof(OnClose);
}
public static class ServiceTextMessageMessages
{
	public const string GpsConfigurationChanged = nameof(GpsConfigurationChanged),
		GpsStatusChanged = nameof(GpsStatusChanged), TextMessageRequestRead = nameof(TextMessageRequestRead);
}
public static class ServicesMessages
{
	public const string CCCalculationAvailable = nameof(CCCalculationAvailable),
		CRCarsAvailable = nameof(CRCarsAvailable), CRCurrentEventChanged = nameof(CRCurrentEventChanged),
		CRRaceItemAvailable_DraggedCars = nameof(CRRaceItemAvailable_DraggedCars), RRefresh = nameof(RRefresh),
		RUpdateCarSelection = nameof(RUpdateCarSelection),
		RUpdateCurrentCarViewModel = nameof(RUpdateCurrentCarViewModel);
}
public static class ViewMvpMessages
{
	public const string EditEventView = StaticData.LabelView.EditEvent,
		MainViewShowMessageFromView = nameof(MainViewShowMessageFromView),
		OpenCarSelectionViewFromMainView = nameof(OpenCarSelectionViewFromMainView),
		OpenChangeLogFromNews = nameof(OpenChangeLogFromNews);
}
public static class WcfMessageConstants
{
	public const string GetVideoStreamStatus = nameof(GetVideoStreamStatus),
		GetVideoStreamUpdatedStatus = nameof(GetVideoStreamUpdatedStatus);
}
public static class WcfMessagesIdentifier
{
	public const string WcfMessageDeleteClassResult = nameof(WcfMessageDeleteClassResult),
		WcfMessageSetClassResult = nameof(WcfMessageSetClassResult);
}
public static class WcfMessages
{
	public const string WcfMsgGetAllLapTimesByCarAndSessionRsp = nameof(WcfMsgGetAllLapTimesByCarAndSessionRsp),
		WcfMsgNewEventSelected = nameof(WcfMsgNewEventSelected),
		WcfMsgUpdateLapTimeInterval = nameof(WcfMsgUpdateLapTimeInterval);
}
public static class PresenterMsg
{
	public const string FOLLOW_CAR_DRIVER_CHANGED = nameof(FOLLOW_CAR_DRIVER_CHANGED),
		LAP_TIMES_CHANGED = nameof(LAP_TIMES_CHANGED), MSG_CARCHANGED = nameof(MSG_CARCHANGED),
		MSG_CARCLASSCHANGED = nameof(MSG_CARCLASSCHANGED), MSG_CARNUMBERCHANGED = nameof(MSG_CARNUMBERCHANGED),
		MSG_CARSELECTIONCHANGED = nameof(MSG_CARSELECTIONCHANGED),
		MSG_CONNECTEDCLIENTS = nameof(MSG_CONNECTEDCLIENTS), MSG_DRIVERCHANGED = nameof(MSG_DRIVERCHANGED),
		MSG_DRIVERCURRENTDRIVERCHANGED = nameof(MSG_DRIVERCURRENTDRIVERCHANGED),
		MSG_DRIVERSELECTIONCHANGED = nameof(MSG_DRIVERSELECTIONCHANGED),
		MsgAddInterTimes = nameof(MsgAddInterTimes), MsgBeginSession = nameof(MsgBeginSession),
		MsgBeginSessionMemento = nameof(MsgBeginSessionMemento), MsgCloseView = nameof(MsgCloseView),
		MsgDataChanged = nameof(MsgDataChanged), MsgEditDateEventHasChanged = nameof(MsgEditDateEventHasChanged),
		MsgEditEventHasChanged = nameof(MsgEditEventHasChanged), MsgGpsChanged = nameof(MsgGpsChanged),
		MsgGridLayoutUpdated = nameof(MsgGridLayoutUpdated),
		MsgIdAskPlayTextMessage = nameof(MsgIdAskPlayTextMessage),
		MsgIdAskSaveSession = nameof(MsgIdAskSaveSession), MsgIdSaveSession = nameof(MsgIdSaveSession),
		MsgInterAdded = nameof(MsgInterAdded), MsgInterPassAdded = nameof(MsgInterPassAdded),
		MsgLapAdded = nameof(MsgLapAdded), MsgLapDel = nameof(MsgLapDel),
		MsgLapUsedOrUnused = nameof(MsgLapUsedOrUnused), MsgLoadExtrapolation = nameof(MsgLoadExtrapolation),
		MsgLoadSession = nameof(MsgLoadSession), MsgObjAskRetirementCar = nameof(MsgObjAskRetirementCar),
		MsgObjAskSetCarActiveLap = nameof(MsgObjAskSetCarActiveLap),
		MsgObjClientStatusChanged = nameof(MsgObjClientStatusChanged),
		MsgObjCommandStatusChanged = nameof(MsgObjCommandStatusChanged),
		MsgObjDataGridLayoutUpdated = nameof(MsgObjDataGridLayoutUpdated),
		MsgObjDataRowChanged = nameof(MsgObjDataRowChanged), MsgObjDataRowDeleted = nameof(MsgObjDataRowDeleted),
		MsgObjDataRowNotCancelled = nameof(MsgObjDataRowNotCancelled), MsgObjGridLaps = nameof(MsgObjGridLaps),
		MsgObjLapEditorViewClosed = nameof(MsgObjLapEditorViewClosed),
		MsgObjRaceControlChanged = nameof(MsgObjRaceControlChanged),
		MsgObjRaceItemChanged = nameof(MsgObjRaceItemChanged),
		MsgObjRaceItemDataChanged = nameof(MsgObjRaceItemDataChanged),
		MsgObjRaceItemDataUpdated = nameof(MsgObjRaceItemDataUpdated), MsgObjRefreshRow = nameof(MsgObjRefreshRow),
		MsgSetCarOnTrack = nameof(MsgSetCarOnTrack), MsgSetExtrapolation = nameof(MsgSetExtrapolation),
		MsgSetInterTimes = nameof(MsgSetInterTimes), MsgSetLapTimes = nameof(MsgSetLapTimes),
		MsgSetSpeedAcs = nameof(MsgSetSpeedAcs), MsgTaskFetched = nameof(MsgTaskFetched),
		PUBLISH_DATASTREAM = nameof(PUBLISH_DATASTREAM),
		RACE_CONNECTION_STATE_CHANGED = nameof(RACE_CONNECTION_STATE_CHANGED),
		RESTART_COUNTINUE_INITIALYZE_DATA = nameof(RESTART_COUNTINUE_INITIALYZE_DATA),
		SET_LOOP_DEFINITIONS = nameof(SET_LOOP_DEFINITIONS),
		SET_RACE_PROVIDER_PROGPRESSINFO = nameof(SET_RACE_PROVIDER_PROGPRESSINFO),
		UPDATE_PM_DEFINITION = nameof(UPDATE_PM_DEFINITION), WcfMsgCacheResetRsp = nameof(WcfMsgCacheResetRsp),
		WcfMsgCalculationStintResultsRsp = nameof(WcfMsgCalculationStintResultsRsp),
		WcfMsgLanguageSelectResult = nameof(WcfMsgLanguageSelectResult);
}
public static class WcfMsgNotifyCarsUpdate { public const string Id = nameof(WcfMsgNotifyCarsUpdate); }
public static class WcfMsgNotifyContextUpdate { public const string Id = nameof(WcfMsgNotifyContextUpdate); }
public static class WcfMsgNotifyRaceItemCreate { public const string Id = nameof(WcfMsgNotifyRaceItemCreate); }
public static class WcfMsgNotifyRaceItemUpdate { public const string Id = nameof(WcfMsgNotifyRaceItemUpdate); }
public static class WcfMsgNotifyStintUpdate { public const string Id = nameof(WcfMsgNotifyStintUpdate); }
public static class WcfMsgNotifyTrackConditionsUpdate { public const string Id = nameof(WcfMsgNotifyTrackConditionsUpdate); }
public static class Messages
{
	public const string DisplayReplayDataContext = nameof(DisplayReplayDataContext), DisplayReportArea = nameof(DisplayReportArea),
		MessageReloadData = nameof(MessageReloadData), MessageReloadedData = nameof(MessageReloadedData),
		MsgChangedTab = nameof(MsgChangedTab), MsgEndLoad = nameof(MsgEndLoad), MsgIsrIntercomTalking = nameof(MsgIsrIntercomTalking),
		MsgIsrPlayTextMessage = nameof(MsgIsrPlayTextMessage), MsgStartLoad = nameof(MsgStartLoad), ReportChanged = nameof(ReportChanged),
		WcfMsgDeleteInOutTimes_Results = nameof(WcfMsgDeleteInOutTimes_Results), WcfMsgSetInOutTimes_Results = nameof(WcfMsgSetInOutTimes_Results),
		WcfMsgSetLapTimes_Results = nameof(WcfMsgSetLapTimes_Results);
}
public static class Mvp
{
	public static class MessageId
	{
		public const string MODE_SWITCHED_TO_A = nameof(MODE_SWITCHED_TO_A), MODE_SWITCHED_TO_B = nameof(MODE_SWITCHED_TO_B);
	}
}
public static class Message
{
	public const string EventChanged = nameof(EventChanged), EventSelected = nameof(EventSelected),
		LorroRixConnectionEstablished = nameof(LorroRixConnectionEstablished), ProjectSelected = nameof(ProjectSelected),
		RaceItemAdded = nameof(RaceItemAdded), RaceItemChanged = nameof(RaceItemChanged), RaceItemDeleted = nameof(RaceItemDeleted),
		RaceItemRaceTimeChanged = nameof(RaceItemRaceTimeChanged), RaceItemViaNetworkSentFinish = nameof(RaceItemViaNetworkSentFinish),
		RaceItemsLoadEnded = nameof(RaceItemsLoadEnded), RaceItemsPreloaded = nameof(RaceItemsPreloaded),
		SessionSelected = nameof(SessionSelected), WriteConfigFile = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration,
		ListEnded = "List ended", CallBanner = "Call", PresenterViewVideoPlayer = ViewsNames.MEDIAPLAYERVIEW,
		AccessRefusedTitle = "Access refused", AudioMaxPlugged = "The maximum number of audio streams is already plugged.",
		MediaFileFormatWarning = "The media file format is not supported.", WaitingMessage = "Waiting for the stream...";
}

// View names: the names the application registers the views under (its ApplicationGuid names).
public static class ViewsNames
{
	public const string AUDIOPLAYERVIEW = StaticData.LabelView.ViewAudioPlayer, CARSELECTIONVIEW = StaticData.LabelView.ViewEditCar,
		CHANGELOGVIEW = Atom.Mvp.MvpLabelView.ChangeLog, DRIVERSTATVIEW = StaticData.LabelView.ViewRaceStatistics,
		DRIVINGTIMEVIEW = StaticData.LabelView.ViewGridDrivingTimes, EDITCLASSVIEW = StaticData.LabelView.ViewEditClass,
		EDITREPORTVIEW = StaticData.LabelView.ViewReporting, EDITSCHEDULERVIEW = StaticData.LabelView.ViewScheduler,
		GAPCLASSIFICATIONGRAPHVIEW = StaticData.LabelView.ViewGapGraph, GPSVIEW = StaticData.LabelView.ViewEditGpsPosition,
		GRIDCUSTOMVIEW = StaticData.LabelView.ViewCustomView, GRIDLAPSVIEW = StaticData.LabelView.ViewGridLaps, GRIDSTINTSVIEW = StaticData.LabelView.ViewGridStints,
		IMPORTTIMINGREPORTVIEW = StaticData.LabelView.ViewImportTimingReport, LAPDETAILVIEW = StaticData.LabelView.ViewLapDetail,
		LAPTIMECOMPARISONVIEW = StaticData.LabelView.ViewLaptimeGraph, LEADERBOARDVIEW = StaticData.LabelView.ViewLeaderBoard,
		LIVEGAPSVIEW = StaticData.LabelView.ViewLiveGaps, LIVETRACKVIEW = StaticData.LabelView.ViewLiveTrack, LOGINVIEW = "Connect",
		MEDIACONTROLVIEW = StaticData.LabelView.ViewMediaControl, MEDIAPLAYERVIEW = StaticData.LabelView.ViewVideoPlayer,
		MESSAGEGRIDVIEW = StaticData.LabelView.ViewRaceMessages, NOTIFICATIONSVIEW = Atom.Mvp.MvpLabelView.Notifications,
		PITBOARDVIEW = StaticData.LabelView.ViewPitBoard, RACEITEMVIEW = StaticData.LabelView.ViewRaceItems,
		REPLAYERSERVERLOGSVIEW = StaticData.LabelView.ViewReplayerLogs, REPORTINGLAPGRIDVIEW = StaticData.LabelView.ViewGenerateReport,
		SERVERLOGSTATVIEW = Atom.Mvp.MvpLabelView.Log, SETTINGSMENUVIEW = Atom.Mvp.MvpLabelView.ConfigEditor,
		SPEEDCOMPARISONVIEW = StaticData.LabelView.ViewInstantSpeedCompare, STINTTIMECOMPARISONVIEW = StaticData.LabelView.ViewStintGraph,
		STRATEGYLOGSTATVIEW = StaticData.LabelView.ViewStrategyEngineLogs, STRATEGYSIMULATORVIEW = "AppStrategySimulatorViewName",
		TEXTMESSAGESVIEW = StaticData.LabelView.ViewTextMessages, TRACKSELECTIONVIEW = StaticData.LabelView.ViewEditTrack,
		EDITLAPVIEW = StaticData.LabelView.ViewEditLap, SPEEDEXPORTVIEW = StaticData.LabelView.ViewExportSpeed,
		SELECTINSTANTSPEEDCARSVIEW = StaticData.LabelView.ViewSelectInstantSpeedCars, EDITTEXTMESSAGEVIEW = StaticData.LabelView.ViewEditTextMessage,
		FTPBROWSERVIEW = StaticData.LabelView.FtpBrowser, EDITPITBOARDVIEW = StaticData.LabelView.ViewEditPitBoard;
}
public static class MvpViewType
{
	public const string InstantSpeedCompare = ViewsNames.SPEEDCOMPARISONVIEW, InstantSpeedCompareOption = ViewsNames.SELECTINSTANTSPEEDCARSVIEW;
}
public static class PresenterNames { public const string PresenterTextMessagesEdit = ViewsNames.EDITTEXTMESSAGEVIEW; }
public static class Presenters { public const string PPrsr_ModalSwissTimingFtpBrowser = ViewsNames.FTPBROWSERVIEW; }
public static class ViewItems
{
	public const string ViewLapEditor = ViewsNames.EDITLAPVIEW, ViewFileStreamingCreationEditor = ViewsNames.SPEEDEXPORTVIEW;
}

// Icon of a confirmation box (the int argument of ShowConfirmationMessage is a MessageBoxImage;
// the box always offers yes and no).
public static class DialogButtonType { public const int YesNo = 0x20; }
public static class ConfirmationMessageButtons { public const int YesNo = DialogButtonType.YesNo; }
public static class ViewConfirmationMsgButton { public const int YesNoCancel = DialogButtonType.YesNo; }
public enum SelectionTypeMvp { Single, Multiple }

/// <summary>
/// The edition the licence grants: the full version is the one with timing analysis.
/// </summary>
public sealed class ApplicationInformation
{
	public static ApplicationInformation Instance { get; } = new();
	public bool IsFullVersion => LorroRix.Client.ObjectData.LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.CanAccessTimingAnalysis);
}
public static class CConst { public const string DefaultLorroRixProject = "LorroRix"; }
public static class ClientVariableNames { public const string DATA_FOLDER = "Data"; }
public static class Network
{
	public static bool IsNetworkAvailable() => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
}

// Texts.
public static class ConstantMessagesLabelResources
{
	public const string CHANGES_NOT_SAVED_CONF_CLOSE = "Changes are not saved. Close anyway?",
		DATASTREAM_CONFIG_DEBUGLOGPATH = "Log path", DATASTREAM_CONFIG_FTP_FOLDER = "FTP folder",
		DATASTREAM_CONFIG_FTP_READ_DATA_INTERVAL = "FTP read interval", DATASTREAM_CONFIG_FTP_SERVER_HOSTNAME = "FTP server host name",
		DATASTREAM_CONFIG_FTP_SERVER_PORT_NUMBER = "FTP server port", DATASTREAM_CONFIG_LOCAL_READ_FILE_DIRECTORY = "Local read directory",
		DATASTREAM_CONFIG_POWER_MODE_ATTACK = "Attack power mode",
		DATASTREAM_CONFIG_POWER_MODE_ATTACK_CONFLICT = "Attack power mode must differ from the other modes",
		DATASTREAM_CONFIG_POWER_MODE_FANBOOST = "Fanboost power mode",
		DATASTREAM_CONFIG_POWER_MODE_FANBOOST_CONFLICT = "Fanboost power mode must differ from the other modes",
		DATASTREAM_CONFIG_POWER_MODE_STANDARD = "Standard power mode",
		DATASTREAM_CONFIG_POWER_MODE_STANDARD_CONFLICT = "Standard power mode must differ from the other modes",
		DATASTREAM_CONFIG_SWT_INVALID_HOST = "Server host name", DATASTREAM_CONFIG_SWT_INVALID_PORT = "Server port",
		DATASTREAM_CONFIG_TIMING_RACE_CODE = "Timing race code", DATASTREAM_CONFIG_TIMING_RETRY_GET_SESSION = "Retry count to get the session",
		DATASTREAM_CONFIG_URL = "Timing URL";
}
public static class ConstantMessagesNoticeResources
{
	public const string DATETIME_HELPER_NO_SERVER_TIMING = "The server time is not known yet.",
		DATETIME_HELPER_TOP_MESSAGE = "Time", PARAMETER_VALIDATION_FAILURE = "Invalid parameter";
}
public static class MsgBoxTitle { public const string EMPTY_SELECTION_ERROR_TITLE = "Nothing selected"; }
public static class Languages { public const string PageStrategyEngineLogsName = "Strategy engine logs"; }
public static class Resources
{
	public static class Lang
	{
		public const string W_InstantSpeed = "Instant speed",
			M_InstantSpeed_CanNotCalculateInstantSpeedMessage = "The instant speed can not be calculated for:",
			I_InstantSpeed__CanNotCalculateInstantSpeedLack = "Not enough data";
	}
}
public static class MainConfiguration
{
	public static class ConfigurationAssets
	{
		public const string CONFIG_ALL_COLUMNS = "All columns", MSG_PLZ_INPUT_NAME = "Please enter a name",
			MSG_QUESTIONMARK = "?", MSG_REALY_OVERWRITE = "Do you really want to overwrite ", TITLE_PLZ_INPUT_NAME = "Name";
	}
	public static class ConfigurationData { public const string CONFIG_DATA_GRID = "DrivingTimesGrid"; }
}
public static class Strings
{
	public const string EditCarPopup_CarWarningCarNumberAlreadyUsed = "This car number is already used.",
		EditCarPopup_CarWarningCarNumberEmpty = "The car number is empty.",
		EditCarPopup_CarWarningDefaultLaptimeMustBePositive = "The default lap time must be positive.",
		EditCarPopup_CarWarningDriverNameEmpty = "A driver name is empty.",
		EditCarPopup_CarWarningDriverShortNameSize = "A driver short name is too long.",
		EditCarPopup_CarWarningDriversOrder = "The drivers order is invalid.",
		EditCarPopup_CarWarningDriversOrderAlreadyUsed = "A drivers order is used twice.",
		EditCarPopup_CarWarningDrivingTimeInWindowMustBePositive = "The driving time in window must be positive.",
		EditCarPopup_CarWarningGhostOffsetMustBePositive = "The ghost offset must be positive.",
		EditCarPopup_CarWarningMaxDrivingTimeInRaceMustBePositive = "The max driving time in race must be positive.",
		EditCarPopup_CarWarningMaxDrivingTimeInWindowMustBePositive = "The max driving time in window must be positive.",
		EditCarPopup_CarWarningMinDrivingTimeInRaceMustBePositive = "The min driving time in race must be positive.",
		EditCarPopup_CarWarningMinMaxDrivingMustBePositive = "The min driving time must not exceed the max.",
		EditCarPopup_DeleteCarWarning = "Delete this car?", EditCarPopup_IsInfoTeamInfoAlreadyCrossingError = "The team info already crosses another one.",
		EditCarPopup_LapStintInvalidValue = "Invalid laps per stint.", EditCarPopup_LastPSRemainingTimeInvalidValue = "Invalid remaining time of the last pit stop.",
		EditCarPopup_PitStopInvalidValue = "Invalid pit stop value.", EditCarPopup_UnsavedChangesClose = "Changes are not saved. Close anyway?";
}
}

namespace LorroRix.Client.Presenter.Properties
{
public static class Resources
{
	public const string DataGrid_ConfigRemoveMsg = "Remove the layout '{0}'?", DataGrid_ConfigSave = "Save the layout",
		DataGrid_Default = "Default", Generic_Name = "Name", Generic_Warning = "Warning",
		Import_ConfirmationMsg = "Import the timing report?", Import_ErrorWarningMsg = "The import failed.";
}
}
