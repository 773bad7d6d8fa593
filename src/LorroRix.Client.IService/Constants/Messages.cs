using LorroRix.Client.StaticData;

namespace LorroRix.Client.IService.Constants;

// Names of the model messages the car/driver selection and client configuration services handle
// and send. Each takes the name its message already goes out under: the server result tasks'
// (Msg_M2V_UpdateCars, MPV_SET_DRIVERS, mMsgDbEvtDeleteCars, MVP_MSG_DRIVERSDELETED), the context
// selector's event change (under the name the custom view awaits) or the view labels of LabelMvpMsg.
public static class MessagesCarSelection
{
	public const string CARS_UPDATED = "Msg_M2V_UpdateCars";
	public const string DRIVERS_UPDATED = "MPV_SET_DRIVERS";
	public const string CARS_DELETED = "mMsgDbEvtDeleteCars";
	public const string DRIVERS_DELETED = "MVP_MSG_DRIVERSDELETED";
	public const string EVENT_SELECTION_CHANGED = "mMsgGuiNewContextEvent";
	public const string CAR_SELECTION_CHANGED = LabelMvpMsg.CarSelectionChanged;
}

public static class MessagesDriversCars
{
	public const string DRIVER_SELECTION_CHANGED = LabelMvpMsg.DriverSelectionChanged;
}

public static class MessagesClientConfig
{
	public const string ChangeClientConfiguration = LabelMvpMsg.SetClientConfig;
	public const string ChangeShortNameDisplayOption = LabelMvpMsg.UseDriverShortNameChanged;
}

public static class MessagesLapTimes
{
	public const string GPS_HISTORY_CHANGED = nameof(GPS_HISTORY_CHANGED);
}
