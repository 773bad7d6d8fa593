/*
 * Holds fixed English texts for the server result tasks: titles for failed deletions and failed
 * sets, a separator and a notification type label.
 */
namespace LorroRix.Client.ModelMetier.ServerResultTask;

// Texts of the notifications and log lines the server result tasks write.
public static class LorroRixResources
{
	public const string UserCommunication_Ttl_DelDriversOnServError = "Error deleting drivers on the server";
	public const string UserCommunication_Ttl_DelEventOnServError = "Error deleting the event on the server";
	public const string UserCommunication_Ttl_DelInOutOnServError = "Error deleting pit in/out times on the server";
	public const string UserCommunication_Ttl_DelInterOnServError = "Error deleting intermediate times on the server";
	public const string UserCommunication_Ttl_DelLapOnServError = "Error deleting laps on the server";
	public const string UserCommunication_Ttl_DelMediaOnServError = "Error deleting media records on the server";
	public const string UserCommunication_Ttl_DelPitBoardPresetsOnServError = "Error deleting pit board presets on the server";
}

public static class Resources
{
	/// <summary>
	/// The value " : " is the same as Messages.ExceptionError in the calculation texts.
	/// CstRC.TASK_EXEC_EXCEPTION uses " - " instead.
	/// </summary>
	public const string ServerResultTask_Warn_ResultWarning = " : ";
}

public static class StaticNotifType
{
	public const string Server = "Server";
}

public static class StaticServerResultTask
{
	/// <summary>
	/// ResultTitle is the title for drivers, while each of the other titles names its own data.
	/// </summary>
	public const string ResultTitle = "Set drivers error";
	public const string ResultTitleEvent = "Set event error";
	public const string ResultTitleInOutTimes = "Set pit in/out times error";
	public const string ResultTitleInterTimes = "Set intermediate times error";
	public const string ResultTitleLapTimes = "Set laps error";
}
