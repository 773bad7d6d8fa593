/*
 * Names the messages sent when a store has been filled. Most are their own names, but three borrow
 * another string.
 */
namespace LorroRix.Client.ModelMetier;

// Names of the messages the server result tasks broadcast (SendMvpMsg) once a store is filled
// (see ResultMessageNames.cs for the names they share).
public static class SdMessage
{
	public const string SD_ALL_CARS_SET = nameof(SD_ALL_CARS_SET);
	public const string SD_ALL_CONNECTED_CLIENT_SET = nameof(SD_ALL_CONNECTED_CLIENT_SET);
	public const string SD_ALL_CUSTOM_FIELDS_SET = nameof(SD_ALL_CUSTOM_FIELDS_SET);
	/// <summary>
	/// The value is "WcfMsgGetAllCustomValues", not the constant's own name, so a subscriber must
	/// use that string or this constant.
	/// </summary>
	public const string SD_ALL_CUSTOM_VALUES_SET = nameof(LorroRix.ObjectData.WcfMessages.WcfMsgGetAllCustomValues);
	public const string SD_ALL_CUSTOM_VIEWS_SET = nameof(SD_ALL_CUSTOM_VIEWS_SET);
	public const string SD_ALL_DRIVERS_SET = nameof(SD_ALL_DRIVERS_SET);
	public const string SD_ALL_EVENT_SET = nameof(SD_ALL_EVENT_SET);
	public const string SD_ALL_GPS_INFOS_SET = nameof(SD_ALL_GPS_INFOS_SET);
	public const string SD_ALL_INOUTTIMES_SET = nameof(SD_ALL_INOUTTIMES_SET);
	public const string SD_ALL_INTERTIMES_SET = nameof(SD_ALL_INTERTIMES_SET);
	public const string SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET = nameof(SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET);
	public const string SD_ALL_LAPTIMES_SET = nameof(SD_ALL_LAPTIMES_SET);
	public const string SD_ALL_MEDIA_RECORD_INFO_SET = nameof(SD_ALL_MEDIA_RECORD_INFO_SET);
	public const string SD_ALL_PIT_BOARD_PRESETS_SET = nameof(SD_ALL_PIT_BOARD_PRESETS_SET);
	public const string SD_ALL_RACEITEMS_SET = nameof(SD_ALL_RACEITEMS_SET);
	public const string SD_ALL_RACEMESSAGES_SET = nameof(SD_ALL_RACEMESSAGES_SET);
	public const string SD_ALL_RACE_CLASS_SET = nameof(SD_ALL_RACE_CLASS_SET);
	/// <summary>
	/// Same string as every other notification constant, so it is not specific to filled stores.
	/// </summary>
	public const string SD_NOTIFICATION_ITEM = Atom.Mvp.MvpLabelMsg.NotificationMessage;
	/// <summary>
	/// Holds "DataTrack", the same string as MvpMsg.TRACK_DATA_UPDATED, MvpMessage.M_SET_TRACKS and
	/// CstRC.MPV_SET_TRACK.
	/// </summary>
	public const string SD_TRACK_SET = LorroRixClientModel.DataTrack;
}
