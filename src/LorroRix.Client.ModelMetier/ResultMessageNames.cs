using Atom.Mvp;

namespace LorroRix.Client.ModelMetier;

// Names of the messages the server result tasks send once a result is applied (SendMvpMsg). Each
// value is its own name, except where one result goes out under several names: these share the
// name of its main task (notifications: the notification view's message; a session, a track, an
// event, cars, a class or a stream config set: the name its Set task sends it under; the custom
// view and car deletions: the names the custom view presenter handles; custom fields and values:
// the Wcf message names the custom field service handles; lap, sector, loop, speed loop and in/out
// times: the names the race time replayer sends recorded results under).
public static class CstRC
{
	public const string TASK_EXEC_EXCEPTION = " - ";
	public const string MPV_NEW_NOTIF = MvpLabelMsg.NotificationMessage;
	public const string MPV_SET_LAP_TIMES = LorroRix.Client.StaticData.LabelMvpMsg.SetLapTime;
	public const string MPV_SET_MVP_SECTOR_TIMES = LorroRix.Client.StaticData.LabelMvpMsg.SetInterTime;
	public const string MPV_SET_MVP_LAP_SPEED_TIMES = LorroRix.Client.StaticData.LabelMvpMsg.SetLoopTime;
	public const string MPV_SET_MVP_ACCEL_TIMES = LorroRix.Client.StaticData.LabelMvpMsg.SetSpeedAccLoopTime;
	public const string MPV_NEW_IN_OUT_TIMES = LorroRix.Client.StaticData.LabelMvpMsg.SetInOutTime;
	public const string MPV_SET_MVP_CAR_RETIRED = nameof(MPV_SET_MVP_CAR_RETIRED);
	public const string MPV_SET_MVP_CAR_NOT_RETIRED = nameof(MPV_SET_MVP_CAR_NOT_RETIRED);
	public const string MPV_SET_GPS_LIVE_POSITION = nameof(MPV_SET_GPS_LIVE_POSITION);
	public const string MPV_SET_DRIVERS = LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_UPDATED;
	public const string MPV_DELETE_TRACK = LorroRixClientModel.EndOfDeleteTracks;
	public const string MPV_SET_TRACK = LorroRixClientModel.DataTrack;
	public const string MPV_SET_SESSION = LorroRixMsgType.WcfMsgSetSessionResult;
	public const string MPV_SET_EVENT = LorroRixClientModel.SetEventResult;
	public const string MPV_SET_CLASS = rPresenter.Msg_M2V_UpdateClass;
}

public static class LorroRixMsgType
{
	public const string NotificationItem = MvpLabelMsg.NotificationMessage;
	public const string WcfMsgSetSessionResult = "SwmSetSrvResultsSessionReceived";
	public const string WcfMsgSetDataStreamConfigResult = rPresenter.Msg_M2VRefreshDataStreamConfig;
	public const string WcfMsgSetCarsResult = rPresenter.Msg_M2V_UpdateCars;
	public const string WcfMsgDeleteCarsResult = LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_DELETED;
	public const string WcfMsgDeleteCustomViewsResult = "mMsgDbEvtDeleteCustomViews";
	public const string WcfMsgDeleteCustomValuesResult = nameof(LorroRix.ObjectData.WcfMessages.WcfMsgDeleteCustomValues);
	public const string WcfMsgDeleteCustomFieldsResult = nameof(LorroRix.ObjectData.WcfMessages.WcfMsgDeleteCustomFields);
	public const string WcfMsgDeleteClassResult = nameof(WcfMsgDeleteClassResult);
	public const string IllegalClassNameFound = nameof(IllegalClassNameFound);
	public const string DatabaseChanging = nameof(DatabaseChanging);
	public const string CurrentDisplayedEvent = nameof(CurrentDisplayedEvent);
}

public static class rPresenter
{
	public const string Msg_ShowNotification = MvpLabelMsg.NotificationMessage;
	public const string Msg_M2V_UpdateCars = LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_UPDATED;
	public const string Msg_M2V_UpdateClass = nameof(Msg_M2V_UpdateClass);
	public const string Msg_M2V_UpdateCustomFields = nameof(LorroRix.ObjectData.WcfMessages.WcfMsgSetCustomFields);
	public const string Msg_M2V_UpdateCustomValues = nameof(LorroRix.ObjectData.WcfMessages.WcfMsgSetCustomValues);
	public const string Msg_M2V_UpdateCustomViews = "mMsgDbEvtSetCustomViews";
	public const string Msg_M2V_CarsPropertyOverrideChanged = nameof(Msg_M2V_CarsPropertyOverrideChanged);
	public const string Msg_M2VRefreshDataStreamConfig = nameof(Msg_M2VRefreshDataStreamConfig);
}

public static class MessageDefaultIDs
{
	public const string MVP_MSG_SHOWNEWNOTIFICATIONINGUI = MvpLabelMsg.NotificationMessage;
	public const string MVP_MSG_DRIVERSDELETED = LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_DELETED;
	public const string MVP_MSG_EVENTDELETED = nameof(MVP_MSG_EVENTDELETED);
	public const string MVP_MSG_INOUTTIMESDELETED = nameof(MVP_MSG_INOUTTIMESDELETED);
	public const string MVP_MSG_INTERTIMESDELETED = nameof(MVP_MSG_INTERTIMESDELETED);
	public const string MVP_MSG_LAPTIMESDELETED = nameof(MVP_MSG_LAPTIMESDELETED);
	public const string MVP_MSG_MEDIARECORDINFOSDELETED = nameof(MVP_MSG_MEDIARECORDINFOSDELETED);
	public const string MVP_MSG_PITBOARDPRESETSDELETED = nameof(MVP_MSG_PITBOARDPRESETSDELETED);
}

public static class RmMessages
{
	public const string DisplayNotification = MvpLabelMsg.NotificationMessage;
	public const string TrackUpdated = nameof(TrackUpdated);
	public const string EventUpdated = LorroRixClientModel.SetEventResult;
}

public static class MvpMessages
{
	public static class Events
	{
		public const string OnUserNotificationEvent = MvpLabelMsg.NotificationMessage;
	}
}

public static class LorroRixMvpMessages
{
	public static class Action
	{
		public const string OnExtrapolatedLaps = LorroRixClientModel.SendExtrapolationToAllResult;
		public const string SetReplayerLogsResults = "SwmSetSrvResultsReplayerLogsReceived";
		public const string SetTrackResults = LorroRixClientModel.DataTrack;
		public const string OnGetDataStreamStatus = nameof(OnGetDataStreamStatus);
		public const string OnGetVideoStreamSequences = nameof(OnGetVideoStreamSequences);
		public const string OnGetVideoStreamStatus = nameof(OnGetVideoStreamStatus);
		public const string OnGetVideoStreamUpdatedStatus = nameof(OnGetVideoStreamUpdatedStatus);
		public const string OnVideoStreamServiceInfo = nameof(OnVideoStreamServiceInfo);
	}
}
