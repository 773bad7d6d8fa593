/*
 * Declares static classes of string constants: message names for SendMvpMsg and SubscribeMvpMsg,
 * user texts, labels and a colour value. Many names alias one another, so one string travels under
 * several constant names. For example, CURRENT_SESSION_CHANGED, SESSION_SELECTED_CHANGED,
 * MvpMsgs.CurrentSessionChanged, Messages.LTS_SessionChanged and
 * Tags.MDL_IS_CURRENTSESSION_CHANGED all hold "mMsgGuiNewContextSession". Constants are fixed at
 * compile time through their chain of references, so changing one link changes every alias built
 * on it.
 */
using LorroRix.Client.ObjectData.Calculation;
using Atom.Mvp;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service;

// Names of the model messages (SendMvpMsg / SubscribeMvpMsg) that the services send and handle;
// a handled message takes the name its sender sends it under, the others are their own names.
public static class MvpMsg
{
	public const string ASK_BLOCK_GUI = nameof(ASK_BLOCK_GUI);
	public const string ASK_FORCE_APPLICATION_REFRESH = nameof(ASK_FORCE_APPLICATION_REFRESH);
	/// <summary>
	/// These ASK_ names take the values of LorroRixMvpMessages.Action members:
	/// "OnGetDataStreamStatus", "OnVideoStreamServiceInfo" and
	/// "SwmSetSrvResultsReplayerLogsReceived".
	/// </summary>
	public const string ASK_GET_DATA_STREAM_STATUS = LorroRixMvpMessages.Action.OnGetDataStreamStatus;
	public const string ASK_GET_VIDEO_STREAM_SERVICE_INFO = LorroRixMvpMessages.Action.OnVideoStreamServiceInfo;
	public const string ASK_SET_REPLAY_WITH_TIMING_SERVER = LorroRixMvpMessages.Action.SetReplayerLogsResults;
	/// <summary>
	/// Holds "DataStartStopDataStream", the same string as
	/// WcfSrvMessage.LorroRixCLT_StartStopDataStreamResult and
	/// Messages.General.DataStreamChangedMsg, so the request and its result share one message name.
	/// </summary>
	public const string ASK_START_STOP_DATASTREAM = LorroRixClientModel.DataStartStopDataStream;
	public const string ASK_START_STOP_REPLAYER_LOGS = nameof(ASK_START_STOP_REPLAYER_LOGS);
	public const string ASK_START_STOP_VIDEO_STREAM = LorroRixClientModel.DataStartStopVideoStream;
	public const string ASK_UNBLOCK_GUI = nameof(ASK_UNBLOCK_GUI);
	public const string BeginGlobalContextChange = nameof(BeginGlobalContextChange);
	/// <summary>
	/// CAR_DATA_DELETED resolves through LorroRixMsgType to the car selection CARS_DELETED, and
	/// CAR_DATA_UPDATED resolves through rPresenter to CARS_UPDATED.
	/// </summary>
	public const string CAR_DATA_DELETED = LorroRixMsgType.WcfMsgDeleteCarsResult;
	public const string CAR_DATA_UPDATED = rPresenter.Msg_M2V_UpdateCars;
	public const string CURRENT_EVENT_CHANGED = LorroRix.Client.IService.Constants.MessagesCarSelection.EVENT_SELECTION_CHANGED;
	/// <summary>
	/// A literal string rather than nameof; SESSION_SELECTED_CHANGED and several classes below
	/// alias it.
	/// </summary>
	public const string CURRENT_SESSION_CHANGED = "mMsgGuiNewContextSession";
	public const string CURRENT_TIMEZONE_CHANGED = nameof(CURRENT_TIMEZONE_CHANGED);
	public const string CurrentTextMessageChanged = nameof(CurrentTextMessageChanged);
	/// <summary>
	/// The three driver names hold different strings: "SD_ALL_DRIVERS_SET", the car selection
	/// DRIVERS_DELETED and the car selection DRIVERS_UPDATED.
	/// </summary>
	public const string DRIVER_DATA_ADDED = SdMessage.SD_ALL_DRIVERS_SET;
	public const string DRIVER_DATA_DELETED = MessageDefaultIDs.MVP_MSG_DRIVERSDELETED;
	public const string DRIVER_DATA_UPDATED = CstRC.MPV_SET_DRIVERS;
	/// <summary>
	/// This alias comes after the constant it refers to, which C# allows for constants as long as
	/// the references form no loop.
	/// </summary>
	public const string EVENT_SELECTED_CHANGED = CURRENT_EVENT_CHANGED;
	public const string EndGlobalContextChange = nameof(EndGlobalContextChange);
	/// <summary>
	/// Holds "SD_ALL_GPS_INFOS_SET", the name for a filled store, not a live position name.
	/// </summary>
	public const string GPS_POSITION_LIST = SdMessage.SD_ALL_GPS_INFOS_SET;
	/// <summary>
	/// These are LaptimeViewModelMessages LAPTIMES_ADDED and LAPTIMES_UPDATED, the same strings as
	/// Consts.Mvp_PrivateDataAdded and Mvp_PrivateDataUpdated.
	/// </summary>
	public const string LAP_TIME_DATA_ADDED = LaptimeViewModelMessages.LAPTIMES_ADDED;
	public const string LAP_TIME_DATA_UPDATED = LaptimeViewModelMessages.LAPTIMES_UPDATED;
	public const string ProcessTextMessagesWhenContextCleared = nameof(ProcessTextMessagesWhenContextCleared);
	public const string ProcessTextMessagesWhenContextSetted = nameof(ProcessTextMessagesWhenContextSetted);
	public const string SESSION_SELECTED_CHANGED = CURRENT_SESSION_CHANGED;
	/// <summary>
	/// Same string as ServiceMsg.MsgLapTimes, MvpMessage.M_SET_LAPTIMES, MsgId.MsgSetLapTimes and
	/// Messages.General.LapTimeChangedMsg.
	/// </summary>
	public const string SET_LAPTIMES_CMDLSHALLOW_RSP = CstRC.MPV_SET_LAP_TIMES;
	public const string StartupDone = nameof(StartupDone);
	/// <summary>
	/// TRACK_DATA_UPDATED, MvpMessage.M_SET_TRACKS and LorroRixMvpMessages.Action.SetTrackResults
	/// all hold "DataTrack".
	/// </summary>
	public const string TRACK_DATA_UPDATED = LorroRixClientModel.DataTrack;
	/// <summary>
	/// TextMessageDeleted holds "EndOfDeleteTextMessages" and TextMessageSent holds
	/// "DataTextMessage".
	/// </summary>
	public const string TextMessageDeleted = LorroRixClientModel.EndOfDeleteTextMessages;
	public const string TextMessageSelectionReset = nameof(TextMessageSelectionReset);
	public const string TextMessageSent = LorroRixClientModel.DataTextMessage;
	public const string UPDATE_MESSAGE_INFO = nameof(UPDATE_MESSAGE_INFO);
}
public static class MsgDefine
{
	public const string MSG_CarDriverChangements_Changed = nameof(MSG_CarDriverChangements_Changed);
	/// <summary>
	/// These reuse the driver and car update names, so their subscribers receive the same messages
	/// as those of DRIVER_DATA_UPDATED and CAR_DATA_UPDATED.
	/// </summary>
	public const string MSG_CarDriver_Changed = CstRC.MPV_SET_DRIVERS;
	public const string MSG_CarForm_Changed = rPresenter.Msg_M2V_UpdateCars;
	public const string MSG_CarLive_Changed = nameof(MSG_CarLive_Changed);
	/// <summary>
	/// Shares the client configuration change name with Messages.LTC_ConfigChanged.
	/// </summary>
	public const string MSG_ClientConfig_Changed = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration;
	public const string MSG_Event_Changed = MvpMsg.CURRENT_EVENT_CHANGED;
	public const string MSG_ModelMetier_Duration_Tick = nameof(MSG_ModelMetier_Duration_Tick);
	public const string MSG_ModelMetier_PitBoard_CurrentPresetId_Changed = nameof(MSG_ModelMetier_PitBoard_CurrentPresetId_Changed);
	public const string MSG_ModelMetier_PitBoard_Ping_Failed = nameof(MSG_ModelMetier_PitBoard_Ping_Failed);
	/// <summary>
	/// The preset names mix sources. The manager change is the name for the filled preset store,
	/// Preset_Changed is a literal server result name, and Preset_Deleted is the MessageDefaultIDs
	/// deletion name. The rest are their own names.
	/// </summary>
	public const string MSG_ModelMetier_PitPoardPresetManager_Changed = SdMessage.SD_ALL_PIT_BOARD_PRESETS_SET;
	public const string MSG_ModelMetier_PitPoardPresetManager_Preset_Added = nameof(MSG_ModelMetier_PitPoardPresetManager_Preset_Added);
	public const string MSG_ModelMetier_PitPoardPresetManager_Preset_Changed = "SwmSetSrvResultsPitBoardPresetsReceived";
	public const string MSG_ModelMetier_PitPoardPresetManager_Preset_DataChanged = nameof(MSG_ModelMetier_PitPoardPresetManager_Preset_DataChanged);
	public const string MSG_ModelMetier_PitPoardPresetManager_Preset_Deleted = MessageDefaultIDs.MVP_MSG_PITBOARDPRESETSDELETED;
	public const string MSG_ModelMetier_Position_Changed = nameof(MSG_ModelMetier_Position_Changed);
	public const string MSG_ModelMetier_StintCount_Changed = nameof(MSG_ModelMetier_StintCount_Changed);
	public const string MSG_RaceTimeFilter_Changed = nameof(MSG_RaceTimeFilter_Changed);
	/// <summary>
	/// MSG_RaceTime_Changed, Messages.General.ReloadClockMsg and Tags.MCR_RACETIME_JUMP_TO all hold
	/// RaceTimeValueChangedByUser.
	/// </summary>
	public const string MSG_RaceTime_Changed = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeValueChangedByUser;
}
public static class MvpMessage
{
	/// <summary>
	/// Like MSG_Event_Changed, EVENT_SELECTED_CHANGED, ServiceMsg.MsgOnServerChangedSelectedEvent
	/// and Tags.MCR_EVENT_SELECTED, this resolves to the car selection EVENT_SELECTION_CHANGED.
	/// </summary>
	public const string M_CURRENT_EVENT_UPDATED = MvpMsg.CURRENT_EVENT_CHANGED;
	public const string M_GETDBVALUES_PRACTICE = nameof(M_GETDBVALUES_PRACTICE);
	public const string M_PROPERTY_CHANGE_CANCEL = nameof(M_PROPERTY_CHANGE_CANCEL);
	public const string M_PROPERTY_CHANGE_CONFIRM = nameof(M_PROPERTY_CHANGE_CONFIRM);
	public const string M_PROPERTY_LAPTIME_MODE = nameof(M_PROPERTY_LAPTIME_MODE);
	public const string M_SEND_GPS = LorroRixClientModel.SetGpsReception;
	/// <summary>
	/// The three M_SET_ time names follow CstRC to the LabelMvpMsg values SetInOutTime,
	/// SetInterTime and SetLapTime.
	/// </summary>
	public const string M_SET_INOUTTIMES = CstRC.MPV_NEW_IN_OUT_TIMES;
	public const string M_SET_INTERTIMES = CstRC.MPV_SET_MVP_SECTOR_TIMES;
	public const string M_SET_LAPTIMES = CstRC.MPV_SET_LAP_TIMES;
	public const string M_SET_TRACKS = LorroRixClientModel.DataTrack;
}
public static class MvpMsgs
{
	/// <summary>
	/// A literal server result name. It is not linked to DeleteRaceMessages, which holds
	/// "EndOfDeleteRaceMessages".
	/// </summary>
	public const string SetRaceMessages = "SwmSetSrvResultsRaceMessagesReceived";
	public const string DeleteRaceMessages = LorroRixClientModel.EndOfDeleteRaceMessages;
	/// <summary>
	/// ApplicationReady is the framework's main form load message, and CarManagerReady is
	/// "SD_ALL_CARS_SET".
	/// </summary>
	public const string ApplicationReady = MvpLabelMsg.MainFormLoad;
	public const string CarManagerReady = SdMessage.SD_ALL_CARS_SET;
	public const string ConfigEpcObliation = nameof(ConfigEpcObliation);
	public const string CurrentSessionChanged = MvpMsg.CURRENT_SESSION_CHANGED;
	public const string LastRaceMessage = nameof(LastRaceMessage);
	public const string LoadServices = nameof(LoadServices);
	/// <summary>
	/// Holds "SwmSetSrvResultsReplayerLogsReceived", like MvpMsg.ASK_SET_REPLAY_WITH_TIMING_SERVER,
	/// so the replay request and the state change cannot be told apart by their string.
	/// </summary>
	public const string ReplayStateChanged = LorroRixMvpMessages.Action.SetReplayerLogsResults;
	public const string SessionResultChanged = nameof(SessionResultChanged);
	public const string TransponderChanged = nameof(TransponderChanged);
}
public static class Consts
{
	/// <summary>
	/// Mvp_PrivateDataAdded and Mvp_PrivateDataUpdated reuse the lap time view model names; the
	/// other constants here are their own names.
	/// </summary>
	public const string Mvp_CalculationResultsUpdated = nameof(Mvp_CalculationResultsUpdated);
	public const string Mvp_PrivateDataAdded = LaptimeViewModelMessages.LAPTIMES_ADDED;
	public const string Mvp_PrivateDataUpdated = LaptimeViewModelMessages.LAPTIMES_UPDATED;
	public const string Mvp_PrivateDriverUpdated = nameof(Mvp_PrivateDriverUpdated);
	public const string Mvp_PrivateInOutUpdated = nameof(Mvp_PrivateInOutUpdated);
}
public static class MvpMsgType
{
	public const string ConfigurationChanged = nameof(ConfigurationChanged);
	public const string GpsActive = nameof(GpsActive);
	public const string GpsLivePositionUpdated = nameof(GpsLivePositionUpdated);
}
public static class WcfSrvMessage
{
	/// <summary>
	/// Resolves through ServiceMsg.MsgCalculationResults to nameof(CalculationResultArgs), which is
	/// "CalculationResultArgs".
	/// </summary>
	public const string LorroRixCLT_CalculationResultArgs = ServiceMsg.MsgCalculationResults;
	public const string LorroRixCLT_NewCurrentRaceItem = MessageLorroRixString.MvpMsgCurrentFlagChanged;
	public const string LorroRixCLT_SetReplayerLogsResult = LorroRixMvpMessages.Action.SetReplayerLogsResults;
	public const string LorroRixCLT_StartStopDataStreamResult = LorroRixClientModel.DataStartStopDataStream;
}
public static class ClientMvpMessage
{
	/// <summary>
	/// Same string as Messages.General.PlayStopClockMsg and Tags.MCR_RACETIME_PLAY.
	/// </summary>
	public const string LorroRixCLT_RaceTimeStateChanged = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeStatusChanged;
	public const string LorroRixCLT_RefreshRealTimeData = nameof(LorroRixCLT_RefreshRealTimeData);
}
public static class MessageLorroRixString
{
	public const string MvpMsgCurrentFlagChanged = nameof(MvpMsgCurrentFlagChanged);
	/// <summary>
	/// The two DeleteAll names are their own names. WcfMsgDeleteRaceItems holds
	/// "EndOfDeleteRaceItems", like ServiceMsg.MsgRaceItemsDeleted, and WcfMsgSetRaceItems holds
	/// "SwmSetSrvResultsRaceInfosReceived".
	/// </summary>
	public const string WcfMsgDeleteAllRaceItems = nameof(WcfMsgDeleteAllRaceItems);
	public const string WcfMsgDeleteAllRaceItemsBefore = nameof(WcfMsgDeleteAllRaceItemsBefore);
	public const string WcfMsgDeleteRaceItems = LorroRixClientModel.EndOfDeleteRaceItems;
	public const string WcfMsgSetRaceItems = ServiceMsg.MsgRaceItems;
}
public static class InstantSpeedMsg
{
	/// <summary>
	/// Holds "SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET", the name sent once laps by car and session
	/// are stored.
	/// </summary>
	public const string LAP_GET_ALL_LAP_TIMES_BY_CAR_AND_SESSION_RESPONSE = SdMessage.SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET;
}
public static class LaptimeViewModelMessages
{
	/// <summary>
	/// Base names that MvpMsg, Consts and ServiceMsg borrow; renaming one changes those aliases
	/// too.
	/// </summary>
	public const string LAPTIMES_ADDED = nameof(LAPTIMES_ADDED);
	public const string LAPTIMES_REMOVED = nameof(LAPTIMES_REMOVED);
	public const string LAPTIMES_UPDATED = nameof(LAPTIMES_UPDATED);
}
public static class RctMsg
{
	/// <summary>
	/// Takes Msg.DisconnectServerAll, and Messages.LTC_ExitApplication aliases it in turn.
	/// </summary>
	public const string CLOSE_REQUEST = Msg.DisconnectServerAll;
}
public static class MessageSubtitle
{
	public static class InstantSpeed
	{
		/// <summary>
		/// Shown subtitle texts, not message names.
		/// </summary>
		public const string RAW_SPEED = "Raw speed";
		public const string RAW_SPEED_DIST = "Raw speed / distance";
		public const string SPEED_CANONICAL = "Canonical speed";
		public const string CANONICAL = "Canonical";
		public const string SPEED_DIFF = "Speed difference";
		public const string POWER_CURVE = "Power curve";
	}
}
public static class GlobalDictionaries
{
	public static class UITopic
	{
		public const string CALCULATION_RESULT = nameof(CALCULATION_RESULT);
	}
}
// User texts of the services' results and labels.
public static class Texts
{
	/// <summary>
	/// CurrentWeekendSession begins in lower case and ends with a full stop, so it reads only as
	/// the end of a sentence.
	/// </summary>
	public const string AccesDenied = "Access denied";
	public const string CantChangeDB = "The database cannot be changed";
	public const string CurrentWeekendSession = "while the current session is live.";
	public const string CantConnectServer = "Cannot connect to the server";
	public const string ErrorOccured = "An error occurred";
}
public static class LorroRixClientModelManager
{
	/// <summary>
	/// The deploy block names the last lap of the stint and the retract block the second to last.
	/// </summary>
	public const string BONUS_COMMAND_PITBOARD_DISABLED = "Pit board disabled";
	public const string BONUS_COMMAND_BLOCK_INOUT = "Pit board move blocked (pit in/out)";
	public const string BONUS_COMMAND_BLOCK_INOUT_DEPLOY = "Pit board deploy blocked (last lap of the stint)";
	public const string BONUS_COMMAND_BLOCK_INOUT_RETRACT = "Pit board retract blocked (second to last lap of the stint)";
}
public static class LabelProvider
{
	public const string TyreTypeHeader = "Tyre type";
	public const string DegradationInfosHeader = "Degradation";
	public const string TyreSummaryHeader = "Tyre summary";
}
public static class DataTools
{
	public const string NoDriverName = "No driver";
}
public static class InitializationConsts
{
	public const string Category_Default = "Default";
}
// Server model keys: the RPC server is started only in main mode, whose model is registered as ModelServer.
public static class Etat
{
	public static class FSolo
	{
		public const string Model = LabelComponant.ModelServer;
	}
}
public static class ColorValues
{
	/// <summary>
	/// A hex colour string in #RRGGBB form, not a colour object.
	/// </summary>
	public const string LightGray = "#D3D3D3";
}
// Messages the services handle under their own names (imported with using static): those that
// carry a server result take the name its result task sends it under.
public static class ServiceMsg
{
	/// <summary>
	/// The five time names follow CstRC to the LabelMvpMsg values, so they match the strings the
	/// result tasks send.
	/// </summary>
	public const string MsgLapTimes = CstRC.MPV_SET_LAP_TIMES;
	public const string MsgInterTimes = CstRC.MPV_SET_MVP_SECTOR_TIMES;
	public const string MsgLoopTimes = CstRC.MPV_SET_MVP_LAP_SPEED_TIMES;
	public const string MsgSpeedAcLoopTimes = CstRC.MPV_SET_MVP_ACCEL_TIMES;
	public const string MsgInOutTimes = CstRC.MPV_NEW_IN_OUT_TIMES;
	/// <summary>
	/// MsgSessionChanged repeats the literal of LorroRixMsgType.WcfMsgSetSessionResult instead of
	/// referring to it, so the two only match while both literals stay equal.
	/// </summary>
	public const string MsgSpeedAcs = "SwmSetSrvResultsSpeedAcsReceived";
	public const string MsgRaceItems = "SwmSetSrvResultsRaceInfosReceived";
	public const string MsgSessionChanged = "SwmSetSrvResultsSessionReceived";
	public const string MsgCars = rPresenter.Msg_M2V_UpdateCars;
	public const string MsgDeleteCars = LorroRixMsgType.WcfMsgDeleteCarsResult;
	public const string MsgDeleteDrivers = MessageDefaultIDs.MVP_MSG_DRIVERSDELETED;
	/// <summary>
	/// MsgExtrapolatedLaps aliases MsgSendExtrapolationToAll, which is
	/// LabelMvpMsg.SetExtrapolatedLaps by way of the model's SendExtrapolationToAllResult.
	/// </summary>
	public const string MsgSendExtrapolationToAll = LorroRixClientModel.SendExtrapolationToAllResult;
	public const string MsgExtrapolatedLaps = MsgSendExtrapolationToAll;
	/// <summary>
	/// nameof of a type gives its simple name, "CalculationResultArgs";
	/// MsgServiceCalculCalculationResultsOverAllChanged aliases it.
	/// </summary>
	public const string MsgCalculationResults = nameof(CalculationResultArgs);
	public const string MsgCalculationRefresh = nameof(MsgCalculationRefresh);
	public const string MsgTmSimulation = nameof(MsgTmSimulation);
	public const string MsgRaceItemsDeleted = LorroRixClientModel.EndOfDeleteRaceItems;
	public const string MsgStopWorkingMode = nameof(MsgStopWorkingMode);
	public const string MsgReStartWorkingMode = nameof(MsgReStartWorkingMode);
	public const string MsgMasterSelectionChanged = nameof(MsgMasterSelectionChanged);
	public const string MsgContextSelectCarChanged = LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED;
	public const string MsgContextSelectDriverChanged = LorroRix.Client.IService.Constants.MessagesDriversCars.DRIVER_SELECTION_CHANGED;
	/// <summary>
	/// These are the lap time view model's LAPTIMES_REMOVED and LAPTIMES_UPDATED.
	/// </summary>
	public const string MsgRemoveLaptime = LaptimeViewModelMessages.LAPTIMES_REMOVED;
	public const string MsgUpdateLaptime = LaptimeViewModelMessages.LAPTIMES_UPDATED;
	public const string MsgUpdateLaptimeIsUsedFlag = nameof(MsgUpdateLaptimeIsUsedFlag);

	/// <summary>
	/// MsgSrvContextSelectorContextChanged equals BeginGlobalContextChange, so the two are one
	/// message.
	/// </summary>
	public const string MsgSrvContextSelectorSessionContextChanged = MvpMsg.CURRENT_SESSION_CHANGED;
	public const string MsgSrvContextSelectorContextChanged = MvpMsg.BeginGlobalContextChange;
	public const string MsgSrvContextSelectorSessionResetToDefaultWithNoClientNotify = nameof(MsgSrvContextSelectorSessionResetToDefaultWithNoClientNotify);
	public const string MsgSrvContextSelectorSessionContextLapDeleted = MessageDefaultIDs.MVP_MSG_LAPTIMESDELETED;
	/// <summary>
	/// The grouped lap and inter names alias MsgLapTimes and MsgInterTimes. MsgInterTimesReceived
	/// holds the loop times name, and MsgSrvTimesSpeedAcChanged holds MsgSpeedAcs.
	/// </summary>
	public const string MsgSrvTimesGroupedTimesChanged = MsgLapTimes;
	public const string MsgSrvTimesGroupedInterTimesChanged = MsgInterTimes;
	public const string MsgInterTimesReceived = MsgLoopTimes;
	public const string MsgSrvTimesSpeedAcChanged = MsgSpeedAcs;
	public const string MsgCalculResultByCarManagerResultReceived = nameof(MsgCalculResultByCarManagerResultReceived);
	public const string MsgCalculValidLapTimeReceived = nameof(MsgCalculValidLapTimeReceived);
	public const string MsgAskCalculateFourTyreWearBlueAndRed = nameof(MsgAskCalculateFourTyreWearBlueAndRed);
	public const string MsgCalculTyrePressOverAllReceived = nameof(MsgCalculTyrePressOverAllReceived);
	public const string MsgCalculPerformAskWhenSessionIsReset = nameof(MsgCalculPerformAskWhenSessionIsReset);
	public const string MsgServiceCalculCalculationResultsOverAllChanged = MsgCalculationResults;

	// Custom columns and values, under the names the grids' presenters handle.
	public const string MsgClearCustomColumns = "ClearCustomColumns";
	public const string MsgAddCustomColums = "CustomColumnsReady";
	public const string MsgClearCustomValues = "ClearCustomValues";
	public const string MsgAddCustomValues = "CustomValuesReady";
	public const string MsgOnServerChangedSelectedEvent = MvpMsg.CURRENT_EVENT_CHANGED;
	public const string MsgOnReplayDataReady = nameof(MsgOnReplayDataReady);
	/// <summary>
	/// The framework's ClientDisconnected message under a service name.
	/// </summary>
	public const string MsgOnServerDisconnection = MvpLabelMsg.ClientDisconnected;
}
public static class MsgId
{
	public const string MsgSetLapTimes = ServiceMsg.MsgLapTimes;
}
public static class Messages
{
	/// <summary>
	/// LTS_SessionChanged holds "mMsgGuiNewContextSession" and STC_LoadSessionCompleted holds
	/// "SwmSetSrvResultsSessionReceived".
	/// </summary>
	public const string LTS_SessionChanged = MvpMsg.CURRENT_SESSION_CHANGED;
	public const string STC_LoadSessionCompleted = LorroRixMsgType.WcfMsgSetSessionResult;
	public const string LTC_ConfigChanged = LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration;
	public const string LTC_ExitApplication = RctMsg.CLOSE_REQUEST;
	public const string ServerErrorOccured = "ErrorNotificationReceived";
	public static class General
	{
		/// <summary>
		/// The general change names reuse the service names. ReplayerChangedMsg repeats the
		/// replayer results literal rather than referring to it.
		/// </summary>
		public const string ServiceStartedMsg = MvpMsg.StartupDone;
		public const string RaceItemChangedMsg = ServiceMsg.MsgRaceItems;
		public const string InOutTimeChangedMsg = ServiceMsg.MsgInOutTimes;
		public const string InterTimeChangedMsg = ServiceMsg.MsgInterTimes;
		public const string LapTimeChangedMsg = ServiceMsg.MsgLapTimes;
		public const string SpeedAccChangedMsg = ServiceMsg.MsgSpeedAcs;
		public const string DataStreamChangedMsg = LorroRixClientModel.DataStartStopDataStream;
		public const string ReplayerChangedMsg = "SwmSetSrvResultsReplayerLogsReceived";
		public const string ConsultationSavedMsg = nameof(ConsultationSavedMsg);
		public const string PlayStopClockMsg = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeStatusChanged;
		public const string ReloadClockMsg = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeValueChangedByUser;
		public const string ClientAttendeeTouchedMsg = nameof(ClientAttendeeTouchedMsg);
	}
}
public static class Tags
{
	/// <summary>
	/// MDL_IS_SWITCHINGDB and MDL_IS_CONNECTED are their own names; the others alias the session,
	/// event and race time names.
	/// </summary>
	public const string MDL_IS_CURRENTSESSION_CHANGED = MvpMsg.CURRENT_SESSION_CHANGED;
	public const string MCR_EVENT_SELECTED = MvpMsg.CURRENT_EVENT_CHANGED;
	public const string MCR_RACETIME_PLAY = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeStatusChanged;
	public const string MCR_RACETIME_JUMP_TO = LorroRix.Client.StaticData.LabelMvpMsg.RaceTimeValueChangedByUser;
	public const string MDL_IS_SWITCHINGDB = nameof(MDL_IS_SWITCHINGDB);
	public const string MDL_IS_CONNECTED = nameof(MDL_IS_CONNECTED);
}
// Where a lap row's times come from: "[EBT] " when it carries intermediate times, "[PBT] " when
// it is only extrapolated.
public static class LapDataSource
{
	/// <summary>
	/// Both prefixes end with a space, so they can precede the text directly.
	/// </summary>
	public const string EXTRAPOLATIONADVNC = "[EBT] ";
	public const string EXTRAPOLATION = "[PBT] ";
	/// <summary>
	/// The long names alias the short ones, so either gives the same prefix.
	/// </summary>
	public const string ByIntermediateTimeAndExtrapolatedLapTime = EXTRAPOLATIONADVNC;
	public const string ByExtrapolatedLapTime = EXTRAPOLATION;
}
