/*
 * Holds the fixed set of string labels that presenters and views use to tag MVP messages,
 * inherited into a subclass of MvpLabelMsg. Most entities get a GetAll, Set and Delete label,
 * other labels are named for a change or a state, and several come as Begin and End or Clear and
 * Ready pairs. Because these are const fields, the compiler copies their text into every assembly
 * that uses them, so a changed value only takes effect in callers once they are rebuilt. Two
 * constants with the same text could not be told apart by a string comparison, so each new label
 * needs its own text.
 */
using Atom.Mvp;

namespace LorroRix.Client.StaticData
{
	/// <summary>
	/// Message labels passed between presenters and views; each value matches its constant name
	/// exactly.
	/// </summary>
	public class LabelMvpMsg : MvpLabelMsg
	{
		/// <summary>
		/// Senders and handlers compare these strings, so renaming a value breaks every match that
		/// uses the old text.
		/// </summary>
		public const string RecupAllConnectedClient = @"RecupAllConnectedClient";
		public const string WaitForRmMsgAnswer = @"WaitForRmMsgAnswer";
		public const string CloseWaitingForm = @"CloseWaitingForm";
		/// <summary>
		/// Each of the ten entities fetched by the GetAll labels below also has a Set and a Delete
		/// label further on, named in the singular, such as GetAllCars with SetCar and DeleteCar.
		/// </summary>
		public const string GetAllEvents = @"GetAllEvents";
		public const string GetAllSessions = @"GetAllSessions";
		public const string GetAllCars = @"GetAllCars";
		public const string GetAllDrivers = @"GetAllDrivers";
		public const string GetAllInOutTimes = @"GetAllInOutTimes";
		public const string GetAllInterTimes = @"GetAllInterTimes";
		public const string GetAllLapTimes = @"GetAllLapTimes";
		/// <summary>
		/// This is the only label in the group with a filter in its name, and it has no Set or
		/// Delete label of its own.
		/// </summary>
		public const string GetAllLapTimesByCarAndSession = @"GetAllLapTimesByCarAndSession";
		public const string GetAllSpeedAcs = @"GetAllSpeedAcs";
		public const string GetAllRaceItems = @"GetAllRaceItems";
		public const string GetAllRaceMessages = @"GetAllRaceMessages";
		/// <summary>
		/// Set and Delete use the singular here, but SetTracks, SetCustomFields and
		/// SetPitBoardPresets are plural, so copy the exact text rather than build it from a
		/// pattern.
		/// </summary>
		public const string SetEvent = @"SetEvent";
		public const string SetSession = @"SetSession";
		public const string SetCar = @"SetCar";
		public const string SetDriver = @"SetDriver";
		public const string SetInOutTime = @"SetInOutTime";
		/// <summary>
		/// SetInOutInfosReady, SetLoopTime, SetSpeedAccLoopTime and SetCurrentLapTimeIsUsed have no
		/// matching GetAll or Delete label.
		/// </summary>
		public const string SetInOutInfosReady = @"SetInOutInfosReady";
		public const string SetInterTime = @"SetInterTime";
		public const string SetLoopTime = @"SetLoopTime";
		/// <summary>
		/// This label spells the word SpeedAcc with two c's, while SetSpeedAc, GetAllSpeedAcs and
		/// DeleteSpeedAc use one, and each text must be used exactly as written.
		/// </summary>
		public const string SetSpeedAccLoopTime = @"SetSpeedAccLoopTime";
		public const string SetLapTime = @"SetLapTime";
		public const string SetCurrentLapTimeIsUsed = @"SetCurrentLapTimeIsUsed";
		public const string SetSpeedAc = @"SetSpeedAc";
		public const string SetRaceItem = @"SetRaceItem";
        public const string SetRaceMessage = @"SetRaceMessage";
        public const string DeleteSession = @"DeleteSession";
        public const string DeleteEvent = @"DeleteEvent";
		public const string DeleteCar = @"DeleteCar";
		public const string DeleteDriver = @"DeleteDriver";
		public const string DeleteInOutTime = @"DeleteInOutTime";
		public const string DeleteInterTime = @"DeleteInterTime";
		public const string DeleteLapTime = @"DeleteLapTime";
		public const string DeleteSpeedAc = @"DeleteSpeedAc";
		public const string DeleteRaceItem = @"DeleteRaceItem";
		/// <summary>
		/// DeleteRaceItemTrackStatus has no Set or GetAll counterpart in this class.
		/// </summary>
		public const string DeleteRaceItemTrackStatus = @"DeleteRaceItemTrackStatus";
		public const string DeleteRaceMessage = @"DeleteRaceMessage";
		/// <summary>
		/// DeleteTracks and TrackDeleted are two separate texts, one named as a request and one in
		/// the past tense, so a handler for one never sees the other.
		/// </summary>
		public const string DeleteTracks = @"DeleteTracks";
		public const string GetAllTracks = @"GetAllTracks";
		public const string TrackDeleted = @"TrackDeleted";
		public const string SetTracks = @"SetTracks";
		public const string EventSelected = @"EventSelected";
		public const string SessionSelected = @"SessionSelected";
		/// <summary>
		/// The data stream config has both a Set and a Get label, unlike the client and server
		/// configs further down, which only have Set.
		/// </summary>
		public const string SetDataStreamConfig = @"SetDataStreamConfig";
		public const string GetDataStreamConfig = @"GetDataStreamConfig";
		public const string DataStreamStartStop = @"DataStreamStartStop";
		public const string DataStreamStatusChanged = @"DataStreamStatusChanged";
		public const string RaceTimeStatusChanged = @"RaceTimeStatusChanged";
		public const string RaceTimeValueChangedByUser = @"RaceTimeValueChangedByUser";
		public const string AskStopDataStream = @"AskStopDataStream";
        public const string ReplayerStatusChanged = @"ReplayerStatusChanged";
		/// <summary>
		/// The odd capital C is part of the value; senders and handlers must use this exact text.
		/// </summary>
		public const string CalCulationCompleted = @"CalCulationCompleted";
		/// <summary>
		/// RestartAllCalculation covers every car, while StartCalculationForCarList is named for a
		/// list of cars.
		/// </summary>
		public const string RestartAllCalculation = @"RestartAllCalculation";
		public const string StartCalculationForCarList = @"StartCalculationForCarList";
		public const string CloseApplicationMenu = @"CloseApplicationMenu";
		public const string OpenApplicationMenu = @"OpenApplicationMenu";
		public const string SetClientConfig = @"SetClientConfig";
		public const string SetServerConfig = @"SetServerConfig";
		public const string SetExtrapolatedLaps = @"SetExtrapolatedLaps";
		public const string ReceiveGps = @"ReceiveGps";
		/// <summary>
		/// Custom fields and custom values each have Get, Set and Delete labels, all plural, unlike
		/// the singular entity labels above.
		/// </summary>
		public const string GetCustomFields = @"GetCustomFields";
		public const string GetCustomValues = @"GetCustomValues";
		public const string SetCustomFields = @"SetCustomFields";
		public const string SetCustomValues = @"SetCustomValues";
		public const string DeleteCustomFields = @"DeleteCustomFields";
		public const string DeleteCustomValues = @"DeleteCustomValues";
		/// <summary>
		/// The Clear and Ready labels are named CustomColumns, not CustomFields, so a handler for
		/// one set of names won't match the other.
		/// </summary>
		public const string ClearCustomColumns = @"ClearCustomColumns";
		public const string CustomColumnsReady = @"CustomColumnsReady";
		public const string ClearCustomValues = @"ClearCustomValues";
		public const string CustomValuesReady = @"CustomValuesReady";
		/// <summary>
		/// The Begin and End pairs wrap a bulk initialisation of the lap view models; keep the two
		/// names in step.
		/// </summary>
		public const string BeginIntializeViewModelLaps = @"BeginIntializeViewModelLaps";
		/// <summary>
		/// Both labels spell Intialize without the second i, and the text message pair further down
		/// does the same.
		/// </summary>
		public const string EndIntializeViewModelLaps = @"EndIntializeViewModelLaps";
		/// <summary>
		/// The LapTimeViewModel labels share one prefix and differ only in the final word, so a
		/// typo in the suffix still yields a valid-looking but unmatched text.
		/// </summary>
		public const string LapTimeViewModelUpdated = @"LapTimeViewModelUpdated";
		public const string LapTimeViewModelAdded = @"LapTimeViewModelAdded";
		public const string LapTimeViewModelDeleted = @"LapTimeViewModelDeleted";
		public const string LapTimeViewModelCalcResultProcessed = @"LapTimeViewModelCalcResultProcessed";
		public const string LapTimeViewModelDriverChanged = @"LapTimeViewModelDriverChanged";
		public const string CustomValueDataSourceCleared = @"CustomValueDataSourceCleared";
		/// <summary>
		/// Begin and End update labels bracket the item added, removed and updated labels that
		/// follow.
		/// </summary>
		public const string CustomValueDataSourceBeginUpdate = @"CustomValueDataSourceBeginUpdate";
		public const string CustomValueDataSourceEndUpdate = @"CustomValueDataSourceEndUpdate";
		public const string CustomValueDataSourceItemsRemoved = @"CustomValueDataSourceItemsRemoved";
		public const string CustomValueDataSourceItemsAdded = @"CustomValueDataSourceItemsAdded";
		public const string CustomValueDataSourceItemsUpdated = @"CustomValueDataSourceItemsUpdated";
		public const string ObjectPropertyChanged = @"ObjectPropertyChanged";
		public const string RefreshTrackSector = @"RefreshTrackSector";
		/// <summary>
		/// Unlike most GetAll labels, GetAllCustomViews goes with a plural Set and Delete label.
		/// </summary>
		public const string GetAllCustomViews = @"GetAllCustomViews";
		public const string SetCustomViews = @"SetCustomViews";
		public const string DeleteCustomViews = @"DeleteCustomViews";
		/// <summary>
		/// GPS labels are spread out: GetAllGpsInfos here and the live position and activate labels
		/// further down share no common prefix.
		/// </summary>
		public const string GetAllGpsInfos = @"GetAllGpsInfos";
		/// <summary>
		/// The video stream labels here and the two status labels further down all begin with
		/// VideoStream or GetVideoStream.
		/// </summary>
		public const string VideoStreamStartStop = @"VideoStreamStartStop";
		public const string GetVideoStreamServiceInfo = @"GetVideoStreamServiceInfo";
		public const string GetVideoStreamSequences = @"GetVideoStreamSequences";
		public const string RaceStatusChanged = @"RaceStatusChanged";
		public const string SetCurrentFollowingSession = @"SetCurrentFollowingSession";
		/// <summary>
		/// The InstantSpeed labels are not grouped together, and this one puts the word Compare
		/// between the prefix and the suffix.
		/// </summary>
		public const string InstantSpeedCompareSelectionChanged = @"InstantSpeedCompareSelectionChanged";
		public const string LapsHistorySelectedRowChanged = @"LapsHistorySelectedRowChanged";
		/// <summary>
		/// The misspelled name and value must stay as they are to keep matching.
		/// </summary>
		public const string LapsHistoyGridConfigUpdated = @"LapsHistoyGridConfigUpdated";
		public const string RefreshAfterReconnection = @"RefreshAfterReconnection";
		public const string StartingReconnection = @"StartingReconnection";
		public const string DatabaseChanging = @"DatabaseChanging";
		/// <summary>
		/// SetCarsRetired and SetCarsNotRetired are two separate labels rather than one label
		/// carrying a flag.
		/// </summary>
		public const string SetCarsRetired = @"SetCarsRetired";
		public const string SetCarsNotRetired = @"SetCarsNotRetired";
		public const string InstantSpeedRefresh = @"InstantSpeedRefresh";
		public const string InstantSpeedSelected = @"InstantSpeedSelected";
		public const string InstantSpeedVisibleChanged = @"InstantSpeedVisibleChanged";
		public const string InstantSpeedPointSelected = @"InstantSpeedPointSelected";
		public const string ViewTrajectoryOpened = @"ViewTrajectoryOpened";
		public const string NewRaceMessageReceived = @"NewRaceMessageReceived";
		public const string RefreshAllRaceMessage = @"RefreshAllRaceMessage";
		public const string CarSelectionChanged = @"CarSelectionChanged";
		public const string SetAutoSession = @"SetAutoSession";
		/// <summary>
		/// Receive, UpdateToServer and Save are three distinct labels for the same GpsLivePosition
		/// subject.
		/// </summary>
		public const string ReceiveGpsLivePosition = @"ReceiveGpsLivePosition";
		public const string UpdateToServerGpsLivePosition = @"UpdateToServerGpsLivePosition";
		public const string SaveGpsLivePosition = @"SaveGpsLivePosition";
		public const string NotificationRunningState = @"NotificationRunningState";
		public const string NotificationGpsActivateState = @"NotificationGpsActivateState";
		/// <summary>
		/// Text messages use GetAll with a plural name and Set and Delete with singular names, like
		/// the entity labels near the top.
		/// </summary>
		public const string GetAllTextMessages = @"GetAllTextMessages";
        public const string SetTextMessage = @"SetTextMessage";
		public const string DeleteTextMessage = @"DeleteTextMessage";
		public const string GetAllMediaRecordInfos = @"GetAllMediaRecordInfos";
		public const string SetMediaRecordInfo = @"SetMediaRecordInfo";
		public const string DeleteMediaRecordInfo = @"DeleteMediaRecordInfo";
		public const string RestartMediaRecordServer = @"RestartMediaRecordServer";
		public const string PlayAudio = @"PlayAudio";
		/// <summary>
		/// GetAllClass uses the singular, unlike the other GetAll labels, so SetClass and
		/// DeleteClass match it in form.
		/// </summary>
		public const string GetAllClass = @"GetAllClass";
		public const string SetClass = @"SetClass";
		public const string DeleteClass = @"DeleteClass";
		public const string SessionEnded = @"SessionEnded";
		public const string CurrentTextMessageChanged = @"CurrentTextMessageChanged";
		/// <summary>
		/// The misspelled Intialize must match here too, or Begin and End pairs built from one
		/// pattern will not line up.
		/// </summary>
		public const string BeginIntializeViewModelTextMessages = @"BeginIntializeViewModelTextMessages";
		public const string EndIntializeViewModelTextMessages = @"EndIntializeViewModelTextMessages";
		public const string TextMessagesReady = @"TextMessagesReady";
		public const string UseDriverShortNameChanged = @"UseDriverShortNameChanged";
		public const string LocalTimeOffsetChanged = @"LocalTimeOffsetChanged";
		/// <summary>
		/// GetVideoStreamStatus and GetVideoStreamUpdatedStatus are distinct texts, so a handler
		/// for one does not match the other.
		/// </summary>
		public const string GetVideoStreamStatus = @"GetVideoStreamStatus";
		public const string GetVideoStreamUpdatedStatus = @"GetVideoStreamUpdatedStatus";
		/// <summary>
		/// The preset labels use the plural Presets, but SetPitBoardPresetClientConfig uses the
		/// singular Preset.
		/// </summary>
		public const string DeletePitBoardPresets = @"DeletePitBoardPresets";
		public const string GetAllPitBoardPresets = @"GetAllPitBoardPresets";
		public const string SetPitBoardPresets = @"SetPitBoardPresets";
		public const string PitBoardContentChanged = @"PitBoardContentChanged";
		public const string PitBoardStatusChanged = @"PitBoardStatusChanged";
		public const string SetPitBoardPresetClientConfig = @"SetPitBoardPresetClientConfig";
		public const string EnableMediaRecordingChanged = @"EnableMediaRecordingChanged";
		public const string DriverSelectionChanged = @"DriverSelectionChanged";
		/// <summary>
		/// Report labels are both in the past tense and have no GetAll, Set or Delete counterparts
		/// in this class.
		/// </summary>
		public const string ReportDeleted = @"ReportDeleted";
		public const string ReportUpdated = @"ReportUpdated";
	}
}
