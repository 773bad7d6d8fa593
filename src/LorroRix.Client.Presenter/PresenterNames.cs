/*
 * Gathers the string constants the presenters use as message names, view names and user texts,
 * together with a few small helpers for the licence edition, network state and confirmation box
 * icons. Most message constants copy a constant of the model, of Atom.Mvp or of StaticData, so
 * names in different classes that copy the same source hold the same string: sending or
 * subscribing under any of them reaches the same handlers. A name built with nameof holds its own
 * spelling, so it only meets a sender or subscriber that uses the same text. All members are
 * const, so C# inlines their values into the code that reads them; after a change here, that code
 * must be rebuilt.
 */
namespace LorroRix.Client.Presenter
{
// Names the presenters use. Message names: a message the model or another presenter sends takes
// the name its sender sends it under; the others are their own names. View names: the names the views are registered
// under (the ApplicationGuid names of the application's RegisterView calls). Texts: shown to the user.

public static class AppMessageList
{
	/// <summary>
	/// MsgClassDataModified holds the same string as PresenterMsg.MSG_CARCLASSCHANGED and
	/// WcfMessagesIdentifier.WcfMessageSetClassResult. MsgDriverDataModified holds the cars message
	/// that many classes below also copy. MsgSettingModified is its own spelling, so only code that
	/// sends that exact name reaches its subscribers.
	/// </summary>
	public const string MsgCalculationIsReady = ModelMetier.Service.Consts.Mvp_CalculationResultsUpdated,
		MsgClassDataModified = ModelMetier.rPresenter.Msg_M2V_UpdateClass, MsgDriverDataModified = ModelMetier.rPresenter.Msg_M2V_UpdateCars,
		MsgRefreshVisibleContent = ModelMetier.Service.ServiceMsg.MsgCalculationResults,
		MsgSettingModified = nameof(MsgSettingModified);
}
public static class AppMsg
{
	/// <summary>
	/// Holds the same value as MvpMessages.MvpMessage_DataUpdateRequest. It is not the same string
	/// as MainViewMessages.RefreshData, which copies the client configuration change message.
	/// </summary>
	public const string RefreshData = StaticData.LabelMvpMsg.RefreshAfterReconnection;
}
public static class CarGraphMessages
{
	/// <summary>
	/// The car, driver, event and session names copy shared selection and context messages.
	/// MsgMVP_RACE_CHANGED, MsgMVP_YEAR_CHANGED and MsgMVP_DATA_SESSION_INITIALIZED are their own
	/// spellings and are heard only where the same text is sent.
	/// </summary>
	public const string MsgMVP_CARS_CHANGED = LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED,
		MsgMVP_DATA_SESSION_INITIALIZED = nameof(MsgMVP_DATA_SESSION_INITIALIZED),
		MsgMVP_DRIVERS_CHANGED = LorroRix.Client.IService.Constants.MessagesDriversCars.DRIVER_SELECTION_CHANGED,
		MsgMVP_EVENT_CHANGED = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED, MsgMVP_RACE_CHANGED = nameof(MsgMVP_RACE_CHANGED),
		MsgMVP_SELECTED_SESSION_EVT_CHANGED = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED,
		MsgMVP_YEAR_CHANGED = nameof(MsgMVP_YEAR_CHANGED);
}
public static class CconstantMsg
{
	/// <summary>
	/// TimesChanged copies the lap times message, as do MSG.LapAdded,
	/// EMvpMessage.Calculation_LapReceived, PresenterMsg.MsgSetLapTimes and
	/// Messages.WcfMsgSetLapTimes_Results, so all of these reach the same handlers.
	/// </summary>
	public const string CalculationResults = ModelMetier.Service.ServiceMsg.MsgCalculationResults,
		CarDriverTimesUpdated = nameof(CarDriverTimesUpdated), RefLapChanged = nameof(RefLapChanged),
		RefreshLiveTimingData = nameof(RefreshLiveTimingData), RefreshRefCarList = nameof(RefreshRefCarList),
		ResultCalcBroadcastEvent = nameof(ResultCalcBroadcastEvent), TimesChanged = ModelMetier.CstRC.MPV_SET_LAP_TIMES;
}
public static class ClientConstantes
{
	public const string MsgCodeAddLogUi = nameof(MsgCodeAddLogUi);
}
public static class ConstantMessageIdsClients
{
	/// <summary>
	/// Holds the same value as EMvpMessage.DataStreamConfig_Changed,
	/// ConstantMessageMvp.UI_SET_DATASTREAMCONFIG and PresenterMsg.UPDATE_PM_DEFINITION.
	/// </summary>
	public const string DATASTREAM_CONFIG_CHANGED = ModelMetier.rPresenter.Msg_M2VRefreshDataStreamConfig;
}
public static class ConstantMessageMvp
{
	/// <summary>
	/// RAW_GPS_REFRESH holds the same string as MvpMsgType.TracksSet, and UI_SET_TIME the same as
	/// EMvpMessage.NewInOutTimes. UI_SET_DRIVER copies a client configuration message (the short
	/// name display option), not a driver message. UI_SET_SESSION, UI_SET_TRACKTIME and
	/// UI_TRACK_REFRESH are their own spellings.
	/// </summary>
	public const string RAW_GPS_REFRESH = ModelMetier.LorroRixClientModel.DataTrack,
		RAW_INOUTTIMES_AVAILABLE = ModelMetier.SdMessage.SD_ALL_INOUTTIMES_SET,
		UI_CURRENTEVENT_CHANGE = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		UI_CURRENTSESSION_CHANGE = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED, UI_SET_CARCONFIG = ModelMetier.LorroRixMsgType.WcfMsgSetSessionResult,
		UI_SET_CARLIST = ModelMetier.rPresenter.Msg_M2V_UpdateCars, UI_SET_CURRENT_STATUS = ModelMetier.CstRC.MPV_SET_GPS_LIVE_POSITION,
		UI_SET_DATASTREAMCONFIG = ModelMetier.rPresenter.Msg_M2VRefreshDataStreamConfig, UI_SET_DRIVER = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeShortNameDisplayOption,
		UI_SET_LAST_RACEMESSAGE = ModelMetier.Service.MvpMsgs.LastRaceMessage, UI_SET_RACEITEM = ModelMetier.Service.MessageLorroRixString.MvpMsgCurrentFlagChanged,
		UI_SET_RACETIME = ModelMetier.Service.Messages.General.ReloadClockMsg, UI_SET_SESSION = nameof(UI_SET_SESSION),
		UI_SET_TIME = ModelMetier.CstRC.MPV_NEW_IN_OUT_TIMES, UI_SET_TRACKTIME = nameof(UI_SET_TRACKTIME),
		UI_TRACK_REFRESH = nameof(UI_TRACK_REFRESH),
		UI_TRACK_REFRESH_DATASTREAM = ModelMetier.LorroRixClientModel.DataStartStopDataStream;
}
public static class EMvpMessage
{
	/// <summary>
	/// The LiveGap names are their own spellings and travel only between presenters that use them.
	/// The calculation, data stream, in/out time and session names copy shared model messages.
	/// </summary>
	public const string Calculation_LapReceived = ModelMetier.CstRC.MPV_SET_LAP_TIMES,
		Calculation_ResultReceived = ModelMetier.Service.ServiceMsg.MsgCalculationResults,
		LiveGap_RangeZoomRequested = nameof(LiveGap_RangeZoomRequested),
		LiveGap_RefCarChanged = nameof(LiveGap_RefCarChanged),
		LiveGap_RefCarPassAroundChanged = nameof(LiveGap_RefCarPassAroundChanged),
		LiveGap_ShowWatchedOnlyChanged = nameof(LiveGap_ShowWatchedOnlyChanged),
		DataStreamConfig_Changed = ModelMetier.rPresenter.Msg_M2VRefreshDataStreamConfig, NewInOutTimes = ModelMetier.CstRC.MPV_NEW_IN_OUT_TIMES,
		Session_Changed = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED;
}
public static class LorroRixMessageConstants
{
	/// <summary>
	/// VideoStreamChanged holds the event result message, the same string as
	/// MVPMessages.EventChanged, Message.EventChanged and ServiceContextMessages.EventsUpdated. A
	/// subscriber under this name therefore also hears event updates.
	/// </summary>
	public const string CarChanged = ModelMetier.rPresenter.Msg_M2V_UpdateCars, ScreenDeviceChanged = nameof(ScreenDeviceChanged),
		ScreenUpdated = nameof(ScreenUpdated), VideoStreamChanged = ModelMetier.LorroRixClientModel.SetEventResult;
}
public static class MSG
{
	/// <summary>
	/// LapAdded and InterAdded copy model messages, whereas PresenterMsg.MsgLapAdded and
	/// PresenterMsg.MsgInterAdded are their own spellings. Despite the similar names, the two pairs
	/// hold different strings and reach different subscribers.
	/// </summary>
	public const string InterAdded = ModelMetier.CstRC.MPV_SET_MVP_SECTOR_TIMES, InterPassAdded = ModelMetier.CstRC.MPV_SET_MVP_LAP_SPEED_TIMES,
		LapAdded = ModelMetier.CstRC.MPV_SET_LAP_TIMES, LapDel = nameof(LapDel), SpeedAcsAdd = ModelMetier.Service.ServiceMsg.MsgSpeedAcs;
}
public static class MVPMessage
{
	/// <summary>
	/// InstantSpeed holds the calculation results message, the same value as
	/// PresenterMsg.LAP_TIMES_CHANGED and EMvpMessage.Calculation_ResultReceived.
	/// </summary>
	public const string ComputeReady = nameof(ComputeReady), InstantSpeed = ModelMetier.Service.ServiceMsg.MsgCalculationResults;
}
public static class MVPMessages
{
	/// <summary>
	/// The names ending in UiRefresh are their own spellings, so they never equal the event and
	/// session change messages they sit beside. EventChanged and EventChangedUiRefresh differ: the
	/// first copies the event result, the second the current event change.
	/// </summary>
	public const string EventChanged = ModelMetier.LorroRixClientModel.SetEventResult,
		EventChangedUiRefresh = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED, EventGroupChanged = nameof(EventGroupChanged),
		EventGroupChangedUiRefresh = nameof(EventGroupChangedUiRefresh),
		EventRaceItemsChanged = ModelMetier.Service.ServiceMsg.MsgRaceItems, EventSessionChanged = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED,
		EventSessionChangedUiRefresh = nameof(EventSessionChangedUiRefresh),
		EventSessionsActivationChanged = nameof(EventSessionsActivationChanged),
		EventSettingsChanged = nameof(EventSettingsChanged),
		EventVideoStreamProcessEnded = ModelMetier.LorroRixClientModel.DataStartStopVideoStream,
		EventVideoStreamSequencesLoaded = ModelMetier.LorroRixMvpMessages.Action.OnGetVideoStreamSequences,
		EventVideoStreamServiceInfosChanged = ModelMetier.LorroRixMvpMessages.Action.OnVideoStreamServiceInfo,
		EventVideoStreamsChanged = nameof(EventVideoStreamsChanged);
}
public static class MainViewMessages
{
	/// <summary>
	/// ImportTimingReport copies MVCMessagesName.TiminsReportSave, whose value is its own nameof
	/// spelling. Both the sender of the import message and this name must keep that spelling.
	/// RefreshData holds the client configuration change message, also used by
	/// MessageId.PROGRAM_SWITCH_PREFERENCES_SETTINGS, MsgBroker.ClientConfigChanged and
	/// Message.WriteConfigFile.
	/// </summary>
	public const string ApplicationMenuRequest = nameof(ApplicationMenuRequest),
		ImportTimingReport = ModelMetier.Service.MVCMessagesName.TiminsReportSave, OnClose = Atom.Mvp.Msg.DisconnectServerAll,
		RefreshData = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration, SelectAndDisplayEvent = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		SelectAndDisplaySession = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED;
}
public static class MessageId
{
	/// <summary>
	/// This top-level class is distinct from the nested Mvp.MessageId, so code in this namespace
	/// names the nested one as Mvp.MessageId. PROGRAM_RACETIME_STATE_CHANGED holds the same value
	/// as PresenterMsg.RACE_CONNECTION_STATE_CHANGED.
	/// </summary>
	public const string PROGRAM_RACETIME_STATE_CHANGED = StaticData.LabelMvpMsg.RaceTimeStatusChanged,
		PROGRAM_SWITCH_CHRONO_MODE = nameof(PROGRAM_SWITCH_CHRONO_MODE),
		PROGRAM_SWITCH_PREFERENCES_SETTINGS = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration,
		WCF_MSG_MODEL_CALCULATION_RESULT = ModelMetier.Service.ServiceMsg.MsgCalculationResults,
		WCF_MSG_SET_CARS_RESULTS = ModelMetier.rPresenter.Msg_M2V_UpdateCars,
		WCF_MSG_SET_DRIVERS_RESULTS = ModelMetier.CstRC.MPV_SET_DRIVERS,
		WCF_MSG_SET_INOUT_RESULTS = ModelMetier.Service.Consts.Mvp_PrivateInOutUpdated,
		WCF_MSG_SET_INTERTIMES_RESULTS = ModelMetier.CstRC.MPV_SET_MVP_SECTOR_TIMES,
		WCF_MSG_SET_LAPTIMES_RESULTS = ModelMetier.CstRC.MPV_SET_LAP_TIMES,
		WCF_MSG_SET_LOOPTIMES_RESULTS = ModelMetier.CstRC.MPV_SET_MVP_LAP_SPEED_TIMES,
		WCF_MSG_SET_SPEEDACS_RESULTS = ModelMetier.Service.ServiceMsg.MsgSpeedAcs;
}
public static class MessageKeys
{
	/// <summary>
	/// Resolves in two steps to the literal in PresenterMsg.MsgLapHistorySelectionChanged, so
	/// changing that literal changes this name too.
	/// </summary>
	public const string LaptimesSelected = PresenterMsg.MsgLapHistorySelectionChanged;
}
public static class MessageType
{
	/// <summary>
	/// Every name here is its own spelling, so none meets a model message. Within this class,
	/// StaticData names the constant rather than the namespace.
	/// </summary>
	public const string CarNumber = nameof(CarNumber), EventSessionTimes = nameof(EventSessionTimes),
		GraphLineWidthChange = nameof(GraphLineWidthChange),
		HasGraphLineTypeChange = nameof(HasGraphLineTypeChange),
		HasTimeLineGraphChange = nameof(HasTimeLineGraphChange), StaticData = nameof(StaticData);
}
public static class ModuleMessages
{
	/// <summary>
	/// These messages hold registered view names from Atom.Mvp and StaticData, so each message name
	/// equals the name of a view.
	/// </summary>
	public const string ShowAboutViewFromMainView = Atom.Mvp.MvpLabelView.About,
		ShowConnectedClientsViewFromMainView = Atom.Mvp.MvpLabelView.ClientConnected,
		ShowLicenseViewFromMainView = Atom.Mvp.MvpLabelView.Security,
		ShowServerConfigViewFromMainView = StaticData.LabelView.ViewEditServerConfig;
}
public static class MsgBroker
{
	/// <summary>
	/// SetPitBoardPresetsResults is a literal rather than a copied constant, so it must match the
	/// sender's spelling exactly, including case.
	/// </summary>
	public const string ClientConfigChanged = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration,
		SetPitBoardPresetsResults = "SwmSetSrvResultsPitBoardPresetsReceived", DeletePitBoardPresetsResults = ModelMetier.MessageDefaultIDs.MVP_MSG_PITBOARDPRESETSDELETED, AllPitBoardPresetsSet = ModelMetier.SdMessage.SD_ALL_PIT_BOARD_PRESETS_SET,
		UpdateData = nameof(UpdateData);
}
public static class MsgConsts
{
	/// <summary>
	/// Resolves through PresenterMsg.LAP_TIMES_CHANGED to the calculation results message, not to
	/// the lap times message its name suggests.
	/// </summary>
	public const string LAP_TIMES_CHANGED = PresenterMsg.LAP_TIMES_CHANGED;
}
public static class MvpMessages
{
	/// <summary>
	/// SelectedContextChanged copies the current session change, and CurrentEventChanged the
	/// current event change. DataRefreshed and RaceDataRequested are their own spellings.
	/// </summary>
	public const string DataRefreshed = nameof(DataRefreshed),
		ModelMetier_RaceItemsChanged = ModelMetier.Service.ServiceMsg.MsgRaceItems,
		ModelMetier_RaceItemsDeleted = ModelMetier.LorroRixClientModel.EndOfDeleteRaceItems,
		ModelMetier_RaceMessageAdded = ModelMetier.Service.MvpMsgs.LastRaceMessage,
		MvpMessage_DataUpdateRequest = StaticData.LabelMvpMsg.RefreshAfterReconnection,
		RaceDataRequested = nameof(RaceDataRequested), SelectedContextChanged = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED,
		CurrentEventChanged = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED;
}
public static class MvpMsgType
{
	/// <summary>
	/// PerformReset copies WcfMessages.WcfMsgUpdateLapTimeInterval, which is declared further down.
	/// C# constants may refer forward, and the value is that name's own spelling. SessionDeleted
	/// and TrackDelete copy the model's end-of-delete messages.
	/// </summary>
	public const string InstantSpeedChartVisibilityChanged = nameof(InstantSpeedChartVisibilityChanged),
		InstantSpeedRefresh = nameof(InstantSpeedRefresh),
		CurrentEventChanged = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED, LaptimeSearch = nameof(LaptimeSearch),
		PerformReset = WcfMessages.WcfMsgUpdateLapTimeInterval, SelectedPointChanged = nameof(SelectedPointChanged),
		SessionDeleted = ModelMetier.LorroRixClientModel.EndOfDeleteSession, TrackDelete = ModelMetier.LorroRixClientModel.EndOfDeleteTracks,
		TracksSet = ModelMetier.LorroRixClientModel.DataTrack;
}
public static class ServiceContextMessages
{
	/// <summary>
	/// CarSelectionUpdated and CarsUpdated are different strings: the first is the selection
	/// change, the second the cars update.
	/// </summary>
	public const string CarSelectionUpdated = LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED, CarsUpdated = ModelMetier.rPresenter.Msg_M2V_UpdateCars,
		CurrentDataStreamStatusChanged = ModelMetier.LorroRixClientModel.DataStartStopDataStream,
		CurrentMediaProgressChanged = nameof(CurrentMediaProgressChanged),
		CurrentVideoStreamRecordingCountChanged = nameof(CurrentVideoStreamRecordingCountChanged),
		DriversUpdated = ModelMetier.CstRC.MPV_SET_DRIVERS, EventsUpdated = ModelMetier.LorroRixClientModel.SetEventResult,
		IsVideoStreamServiceAvailable = ModelMetier.LorroRixMvpMessages.Action.OnVideoStreamServiceInfo,
		RaceItemChanged = ModelMetier.Service.MessageLorroRixString.MvpMsgCurrentFlagChanged, VideoStreamStatusUpdated = ModelMetier.LorroRixClientModel.DataStartStopVideoStream;
}
public static class ServiceRpcClientMessages
{
	/// <summary>
	/// ConnectionModeChanged holds the same Atom.Mvp connection validated label as
	/// Message.LorroRixConnectionEstablished and as ConnectionEnded in the persistence Message
	/// class.
	/// </summary>
	public const string ConnectionModeChanged = Atom.Mvp.MvpLabelMsg.ConnectionRemotingValidated, OnClose = Atom.Mvp.MvpLabelMsg.ClientDisconnected;
}
public static class ServiceTextMessageMessages
{
	/// <summary>
	/// TextMessageRequestRead resolves to the Messages class of this namespace, whose value is its
	/// own spelling. PresenterMsg.MsgIdAskPlayTextMessage holds the same value.
	/// </summary>
	public const string GpsConfigurationChanged = ModelMetier.Service.MvpMsgType.GpsActive,
		GpsStatusChanged = nameof(GpsStatusChanged), TextMessageRequestRead = Messages.MsgIsrPlayTextMessage;
}
public static class ServicesMessages
{
	/// <summary>
	/// RRefresh holds the current session change message, so a refresh subscribed under this name
	/// runs on every session change.
	/// </summary>
	public const string CCCalculationAvailable = ModelMetier.Service.Consts.Mvp_CalculationResultsUpdated,
		CRCarsAvailable = ModelMetier.rPresenter.Msg_M2V_UpdateCars, CRCurrentEventChanged = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		CRRaceItemAvailable_DraggedCars = ModelMetier.Service.ServiceMsg.MsgRaceItems, RRefresh = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED,
		RUpdateCarSelection = LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED,
		RUpdateCurrentCarViewModel = ModelMetier.Service.Consts.Mvp_PrivateDriverUpdated;
}
public static class ViewMvpMessages
{
	/// <summary>
	/// EditEventView is a registered view name used as a message name. The other three are their
	/// own spellings.
	/// </summary>
	public const string EditEventView = StaticData.LabelView.EditEvent,
		MainViewShowMessageFromView = nameof(MainViewShowMessageFromView),
		OpenCarSelectionViewFromMainView = nameof(OpenCarSelectionViewFromMainView),
		OpenChangeLogFromNews = nameof(OpenChangeLogFromNews);
}
public static class WcfMessageConstants
{
	/// <summary>
	/// Both names copy video stream action names of the model.
	/// </summary>
	public const string GetVideoStreamStatus = ModelMetier.LorroRixMvpMessages.Action.OnGetVideoStreamStatus,
		GetVideoStreamUpdatedStatus = ModelMetier.LorroRixMvpMessages.Action.OnGetVideoStreamUpdatedStatus;
}
public static class WcfMessagesIdentifier
{
	/// <summary>
	/// WcfMessageSetClassResult and WcfMessageDeleteClassResult come from different model classes.
	/// Only the set result is shared with the class change names above.
	/// </summary>
	public const string WcfMessageDeleteClassResult = ModelMetier.LorroRixMsgType.WcfMsgDeleteClassResult,
		WcfMessageSetClassResult = ModelMetier.rPresenter.Msg_M2V_UpdateClass;
}
public static class WcfMessages
{
	/// <summary>
	/// WcfMsgUpdateLapTimeInterval holds its own spelling and is also the value of
	/// MvpMsgType.PerformReset.
	/// </summary>
	public const string WcfMsgGetAllLapTimesByCarAndSessionRsp = ModelMetier.SdMessage.SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET,
		WcfMsgNewEventSelected = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		WcfMsgUpdateLapTimeInterval = nameof(WcfMsgUpdateLapTimeInterval);
}
public static class PresenterMsg
{
	/// <summary>
	/// Several names share one value here. MSG_DRIVERCHANGED and FOLLOW_CAR_DRIVER_CHANGED both
	/// copy the drivers message. MsgSetExtrapolation and MsgObjDataRowChanged both copy the lap
	/// times added message. MsgObjClientStatusChanged copies the current event change. Handlers
	/// subscribed under any of these names run for each matching send.
	/// </summary>
	public const string FOLLOW_CAR_DRIVER_CHANGED = ModelMetier.CstRC.MPV_SET_DRIVERS,
		LAP_TIMES_CHANGED = ModelMetier.Service.ServiceMsg.MsgCalculationResults, MSG_CARCHANGED = ModelMetier.rPresenter.Msg_M2V_UpdateCars,
		MSG_CARCLASSCHANGED = ModelMetier.rPresenter.Msg_M2V_UpdateClass, MSG_CARNUMBERCHANGED = nameof(MSG_CARNUMBERCHANGED),
		MSG_CARSELECTIONCHANGED = LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED,
		MSG_CONNECTEDCLIENTS = ModelMetier.SdMessage.SD_ALL_CONNECTED_CLIENT_SET, MSG_DRIVERCHANGED = ModelMetier.CstRC.MPV_SET_DRIVERS,
		MSG_DRIVERCURRENTDRIVERCHANGED = ModelMetier.Service.Consts.Mvp_PrivateDriverUpdated,
		MSG_DRIVERSELECTIONCHANGED = LorroRix.Client.IService.Constants.MessagesDriversCars.DRIVER_SELECTION_CHANGED,
		MsgAddInterTimes = ModelMetier.CstRC.MPV_SET_MVP_LAP_SPEED_TIMES, MsgBeginSession = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED,
		MsgBeginSessionMemento = nameof(MsgBeginSessionMemento), MsgCloseView = nameof(MsgCloseView),
		MsgDataChanged = nameof(MsgDataChanged), MsgEditDateEventHasChanged = nameof(MsgEditDateEventHasChanged),
		MsgEditEventHasChanged = ModelMetier.LorroRixClientModel.SetEventResult, MsgGpsChanged = ModelMetier.Service.MvpMsgType.GpsLivePositionUpdated,
		MsgCarsUpdated = ModelMetier.rPresenter.Msg_M2V_UpdateCars,
		MsgIdAskPlayTextMessage = Messages.MsgIsrPlayTextMessage,
		MsgIdAskSaveSession = nameof(MsgIdAskSaveSession), MsgIdSaveSession = ModelMetier.LorroRixMsgType.WcfMsgSetSessionResult,
		MsgInterAdded = nameof(MsgInterAdded), MsgInterPassAdded = nameof(MsgInterPassAdded),
		MsgLapAdded = nameof(MsgLapAdded), MsgLapDel = nameof(MsgLapDel),
		MsgLapUsedOrUnused = ModelMetier.Service.ServiceMsg.MsgUpdateLaptimeIsUsedFlag, MsgLoadExtrapolation = ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_UPDATED,
		MsgLoadSession = nameof(MsgLoadSession), MsgObjAskRetirementCar = nameof(MsgObjAskRetirementCar),
		MsgObjAskSetCarActiveLap = nameof(MsgObjAskSetCarActiveLap),
		MsgObjClientStatusChanged = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		MsgObjCommandStatusChanged = nameof(MsgObjCommandStatusChanged),
		MsgObjDataGridLayoutUpdated = nameof(MsgObjDataGridLayoutUpdated),
		MsgObjDataRowChanged = ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_ADDED, MsgObjDataRowDeleted = ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_REMOVED,
		MsgObjDataRowNotCancelled = nameof(MsgObjDataRowNotCancelled), MsgObjGridLaps = nameof(MsgObjGridLaps),
		MsgObjLapEditorViewClosed = nameof(MsgObjLapEditorViewClosed),
		MsgObjRaceControlChanged = nameof(MsgObjRaceControlChanged),
		MsgLapHistorySelectionChanged = "mMsgGuiLapHistorySelectionChanged",
		MsgObjRaceItemDataChanged = nameof(MsgObjRaceItemDataChanged),
		MsgObjRaceItemDataUpdated = nameof(MsgObjRaceItemDataUpdated), MsgObjRefreshRow = nameof(MsgObjRefreshRow),
		MsgSetCarOnTrack = nameof(MsgSetCarOnTrack), MsgSetExtrapolation = ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_ADDED,
		MsgSetInterTimes = ModelMetier.CstRC.MPV_SET_MVP_SECTOR_TIMES, MsgSetLapTimes = ModelMetier.CstRC.MPV_SET_LAP_TIMES,
		MsgSetSpeedAcs = ModelMetier.Service.ServiceMsg.MsgSpeedAcs, MsgTaskFetched = ModelMetier.Service.Consts.Mvp_CalculationResultsUpdated,
		PUBLISH_DATASTREAM = ModelMetier.LorroRixClientModel.DataStartStopDataStream,
		RACE_CONNECTION_STATE_CHANGED = StaticData.LabelMvpMsg.RaceTimeStatusChanged,
		RESTART_COUNTINUE_INITIALYZE_DATA = nameof(RESTART_COUNTINUE_INITIALYZE_DATA),
		SET_LOOP_DEFINITIONS = ModelMetier.CstRC.MPV_SET_MVP_ACCEL_TIMES,
		SET_RACE_PROVIDER_PROGPRESSINFO = nameof(SET_RACE_PROVIDER_PROGPRESSINFO),
		UPDATE_PM_DEFINITION = ModelMetier.rPresenter.Msg_M2VRefreshDataStreamConfig, WcfMsgCacheResetRsp = nameof(WcfMsgCacheResetRsp),
		WcfMsgCalculationStintResultsRsp = ModelMetier.Service.ServiceMsg.MsgCalculationResults,
		WcfMsgLanguageSelectResult = nameof(WcfMsgLanguageSelectResult);
}
/// <summary>
/// Each notify class exposes a single Id. The cars, race item create and stint Ids copy model
/// messages. The context, race item update and track conditions Ids (the lines below) are their own
/// spellings.
/// </summary>
public static class WcfMsgNotifyCarsUpdate { public const string Id = ModelMetier.rPresenter.Msg_M2V_UpdateCars; }
public static class WcfMsgNotifyContextUpdate { public const string Id = nameof(WcfMsgNotifyContextUpdate); }
public static class WcfMsgNotifyRaceItemCreate { public const string Id = ModelMetier.Service.ServiceMsg.MsgRaceItems; }
public static class WcfMsgNotifyRaceItemUpdate { public const string Id = nameof(WcfMsgNotifyRaceItemUpdate); }
public static class WcfMsgNotifyStintUpdate { public const string Id = ModelMetier.Service.ServiceMsg.MsgCalculationResults; }
public static class WcfMsgNotifyTrackConditionsUpdate { public const string Id = nameof(WcfMsgNotifyTrackConditionsUpdate); }
public static class Messages
{
	/// <summary>
	/// MessageReloadedData and ReportChanged are literals that must match their senders exactly.
	/// The load start and end names copy the model's text message context cleared and set messages.
	/// </summary>
	public const string DisplayReplayDataContext = ModelMetier.LorroRixMvpMessages.Action.SetReplayerLogsResults, DisplayReportArea = nameof(DisplayReportArea),
		MessageReloadData = nameof(MessageReloadData), MessageReloadedData = "OnTextMsgsLoaded",
		MsgChangedTab = nameof(MsgChangedTab), MsgEndLoad = ModelMetier.Service.MvpMsg.ProcessTextMessagesWhenContextSetted, MsgIsrIntercomTalking = ModelMetier.Service.MvpMsg.CurrentTextMessageChanged,
		MsgIsrPlayTextMessage = nameof(MsgIsrPlayTextMessage), MsgStartLoad = ModelMetier.Service.MvpMsg.ProcessTextMessagesWhenContextCleared, ReportChanged = "SwmAsyncReportReceived",
		WcfMsgDeleteInOutTimes_Results = ModelMetier.MessageDefaultIDs.MVP_MSG_INOUTTIMESDELETED, WcfMsgSetInOutTimes_Results = ModelMetier.CstRC.MPV_NEW_IN_OUT_TIMES,
		WcfMsgSetLapTimes_Results = ModelMetier.CstRC.MPV_SET_LAP_TIMES;
}
public static class Mvp
{
	public static class MessageId
	{
		/// <summary>
		/// Both values are their own spellings. Callers reach them through Mvp.MessageId, which
		/// keeps them apart from the top-level MessageId class.
		/// </summary>
		public const string MODE_SWITCHED_TO_A = nameof(MODE_SWITCHED_TO_A), MODE_SWITCHED_TO_B = nameof(MODE_SWITCHED_TO_B);
	}
}
public static class Message
{
	/// <summary>
	/// The class mixes message names with texts shown to the user. PresenterViewVideoPlayer holds
	/// the media player view name. The literal texts are for display and do not need to match any
	/// sender.
	/// </summary>
	public const string EventChanged = ModelMetier.LorroRixClientModel.SetEventResult, EventSelected = ModelMetier.Service.MvpMsg.CURRENT_EVENT_CHANGED,
		LorroRixConnectionEstablished = Atom.Mvp.MvpLabelMsg.ConnectionRemotingValidated, ProjectSelected = nameof(ProjectSelected),
		RaceItemAdded = nameof(RaceItemAdded), RaceItemChanged = nameof(RaceItemChanged), RaceItemDeleted = ModelMetier.LorroRixClientModel.EndOfDeleteRaceItems,
		RaceItemRaceTimeChanged = nameof(RaceItemRaceTimeChanged), RaceItemViaNetworkSentFinish = nameof(RaceItemViaNetworkSentFinish),
		RaceItemsLoadEnded = ModelMetier.Service.ServiceMsg.MsgRaceItems, RaceItemsPreloaded = ModelMetier.SdMessage.SD_ALL_RACEITEMS_SET,
		SessionSelected = ModelMetier.Service.MvpMsg.CURRENT_SESSION_CHANGED, WriteConfigFile = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration,
		ListEnded = "List ended", CallBanner = "Call", PresenterViewVideoPlayer = ViewsNames.MEDIAPLAYERVIEW,
		AccessRefusedTitle = "Access refused", AudioMaxPlugged = "The maximum number of audio streams is already plugged.",
		MediaFileFormatWarning = "The media file format is not supported.", WaitingMessage = "Waiting for the stream...";
}

// View names: the names the application registers the views under (its ApplicationGuid names).
public static class ViewsNames
{
	/// <summary>
	/// Each view name copies a library or StaticData label, except STRATEGYSIMULATORVIEW, which is
	/// a literal and must equal the name that view is registered under.
	/// </summary>
	public const string AUDIOPLAYERVIEW = StaticData.LabelView.ViewAudioPlayer, CARSELECTIONVIEW = StaticData.LabelView.ViewEditCar,
		CHANGELOGVIEW = Atom.Mvp.MvpLabelView.ChangeLog, DRIVERSTATVIEW = StaticData.LabelView.ViewRaceStatistics,
		DRIVINGTIMEVIEW = StaticData.LabelView.ViewGridDrivingTimes, EDITCLASSVIEW = StaticData.LabelView.ViewEditClass,
		EDITREPORTVIEW = StaticData.LabelView.ViewReporting, EDITSCHEDULERVIEW = StaticData.LabelView.ViewScheduler,
		GAPCLASSIFICATIONGRAPHVIEW = StaticData.LabelView.ViewGapGraph, GPSVIEW = StaticData.LabelView.ViewEditGpsPosition,
		GRIDCUSTOMVIEW = StaticData.LabelView.ViewCustomView, GRIDLAPSVIEW = StaticData.LabelView.ViewGridLaps, GRIDSTINTSVIEW = StaticData.LabelView.ViewGridStints,
		IMPORTTIMINGREPORTVIEW = StaticData.LabelView.ViewImportTimingReport, LAPDETAILVIEW = StaticData.LabelView.ViewLapDetail,
		LAPTIMECOMPARISONVIEW = StaticData.LabelView.ViewLaptimeGraph, LEADERBOARDVIEW = StaticData.LabelView.ViewLeaderBoard,
		LIVEGAPSVIEW = StaticData.LabelView.ViewLiveGaps, LIVETRACKVIEW = StaticData.LabelView.ViewLiveTrack, LOGINVIEW = StaticData.LabelView.ViewTryReconnect,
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
	/// <summary>
	/// Both copy view names, so this message type equals the name of the instant speed compare view
	/// or of its car selection view.
	/// </summary>
	public const string InstantSpeedCompare = ViewsNames.SPEEDCOMPARISONVIEW, InstantSpeedCompareOption = ViewsNames.SELECTINSTANTSPEEDCARSVIEW;
}
/// <summary>
/// Holds the text message edit view name.
/// </summary>
public static class PresenterNames { public const string PresenterTextMessagesEdit = ViewsNames.EDITTEXTMESSAGEVIEW; }
/// <summary>
/// Holds the FTP browser view name.
/// </summary>
public static class Presenters { public const string ModalSwissTimingFtpBrowser = ViewsNames.FTPBROWSERVIEW; }
public static class ViewItems
{
	/// <summary>
	/// Holds the lap edit view name and the speed export view name.
	/// </summary>
	public const string ViewLapEditor = ViewsNames.EDITLAPVIEW, ViewFileStreamingCreationEditor = ViewsNames.SPEEDEXPORTVIEW;
}

// Icon of a confirmation box (the int argument of ShowConfirmationMessage is a MessageBoxImage;
// the box always offers yes and no).
public static class DialogButtonType { public const int YesNo = (int)System.Windows.MessageBoxImage.Question; }
/// <summary>
/// Passes the same Question icon value as DialogButtonType.YesNo.
/// </summary>
public static class ConfirmationMessageButtons { public const int YesNo = DialogButtonType.YesNo; }
/// <summary>
/// YesNoCancel holds the same Question icon value as YesNo, so a callee receives no distinct value
/// for the two.
/// </summary>
public static class ViewConfirmationMsgButton { public const int YesNoCancel = DialogButtonType.YesNo; }
public enum SelectionTypeMvp { Single, Multiple }

/// <summary>
/// The edition the licence grants: the full version is the one with timing analysis.
/// </summary>
public sealed class ApplicationInformation
{
	/// <summary>
	/// A single shared instance, created by the static initializer.
	/// </summary>
	public static ApplicationInformation Instance { get; } = new();
	/// <summary>
	/// Asks the licence information on every read, so a permission change shows up at the next read
	/// without resetting anything here.
	/// </summary>
	public bool IsFullVersion => LorroRix.Client.ObjectData.LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.CanAccessTimingAnalysis);
}
/// <summary>
/// Default project name.
/// </summary>
public static class CConst { public const string DefaultLorroRixProject = "LorroRix"; }
/// <summary>
/// Name of the data folder.
/// </summary>
public static class ClientVariableNames { public const string DATA_FOLDER = "Data"; }
public static class Network
{
	/// <summary>
	/// Reports whether any network interface is up; it does not test whether a particular server
	/// can be reached.
	/// </summary>
	public static bool IsNetworkAvailable() => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
}

// Texts.
public static class ConstantMessagesLabelResources
{
	/// <summary>
	/// CHANGES_NOT_SAVED_CONF_CLOSE holds the same text as
	/// Strings.EditCarPopup_UnsavedChangesClose. The DATASTREAM_CONFIG entries label data stream
	/// settings or name them in validation messages.
	/// </summary>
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
	/// <summary>
	/// Texts for the server time helper and for parameter validation failures.
	/// </summary>
	public const string DATETIME_HELPER_NO_SERVER_TIMING = "The server time is not known yet.",
		DATETIME_HELPER_TOP_MESSAGE = "Time", PARAMETER_VALIDATION_FAILURE = "Invalid parameter";
}
public static class MsgBoxTitle { public const string EMPTY_SELECTION_ERROR_TITLE = "Nothing selected"; }
public static class Languages { public const string PageStrategyEngineLogsName = "Strategy engine logs"; }
public static class Resources
{
	public static class Lang
	{
		/// <summary>
		/// M_InstantSpeed_CanNotCalculateInstantSpeedMessage ends with a colon, so callers append
		/// the cars that could not be calculated.
		/// </summary>
		public const string W_InstantSpeed = "Instant speed",
			M_InstantSpeed_CanNotCalculateInstantSpeedMessage = "The instant speed can not be calculated for:",
			I_InstantSpeed__CanNotCalculateInstantSpeedLack = "Not enough data";
	}
}
public static class MainConfiguration
{
	public static class ConfigurationAssets
	{
		/// <summary>
		/// MSG_REALY_OVERWRITE ends with a space, so callers append the name being overwritten,
		/// followed by MSG_QUESTIONMARK.
		/// </summary>
		public const string CONFIG_ALL_COLUMNS = "All columns", MSG_PLZ_INPUT_NAME = "Please enter a name",
			MSG_QUESTIONMARK = "?", MSG_REALY_OVERWRITE = "Do you really want to overwrite ", TITLE_PLZ_INPUT_NAME = "Name";
	}
	/// <summary>
	/// Key under which the driving times grid layout is stored.
	/// </summary>
	public static class ConfigurationData { public const string CONFIG_DATA_GRID = "DrivingTimesGrid"; }
}
public static class Strings
{
	/// <summary>
	/// Warnings of the car edit popup, one per validation rule.
	/// </summary>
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
/// <summary>
/// This Resources class lives in Properties, apart from the Resources class above, so the two do
/// not clash.
/// </summary>
public static class Resources
{
	/// <summary>
	/// DataGrid_ConfigRemoveMsg takes the layout name through string.Format at {0}; for "Race", the
	/// text reads "Remove the layout 'Race'?".
	/// </summary>
	public const string DataGrid_ConfigRemoveMsg = "Remove the layout '{0}'?", DataGrid_ConfigSave = "Save the layout",
		DataGrid_Default = "Default", Generic_Name = "Name", Generic_Warning = "Warning",
		Import_ConfirmationMsg = "Import the timing report?", Import_ErrorWarningMsg = "The import failed.";
}
}
