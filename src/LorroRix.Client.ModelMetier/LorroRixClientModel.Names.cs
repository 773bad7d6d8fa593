/*
 * Gathers the string constants of the partial LorroRixClientModel: folder names, file names, then
 * message names. Many message names take the value of a constant declared elsewhere, so a sender
 * using one name and a handler using another still meet on the same string.
 */
namespace LorroRix.Client.ModelMetier;

// Names the model uses: its folders and files under the local application data, and the messages
// the server result tasks send (see ResultMessageNames.cs for the names they share).
public partial class LorroRixClientModel
{
	public const string NameClientFolder = "ClientData";
	public const string NameDataClientFolder = "DataFolder";
	/// <summary>
	/// Each file name starts with a backslash, so it is meant to be appended to a folder path by
	/// concatenation. Path.Combine would treat it as rooted and drop the folder.
	/// </summary>
	public const string NameConfigClientFile = @"\ConfigClient.xml";
	public const string NameDataGridConfigFile = @"\DataGridConfig.xml";
	public const string NameCarSelectionConfigFile = @"\CarSelectionConfig.xml";
	public const string NameDriverSelectionConfigFile = @"\DriverSelectionConfig.xml";

	/// <summary>
	/// With nameof each value is the constant's own name; for example, DataTrack holds "DataTrack".
	/// Renaming a constant therefore changes the message string that every subscriber must match.
	/// </summary>
	public const string DataStartStopDataStream = nameof(DataStartStopDataStream);
	public const string DataStartStopVideoStream = nameof(DataStartStopVideoStream);
	public const string DataTextMessage = nameof(DataTextMessage);
	public const string DataTrack = nameof(DataTrack);
	/// <summary>
	/// DisplayNotification, MsgDataNotification and SetAlertNotification hold the same notification
	/// string, so they all reach the same subscribers.
	/// </summary>
	public const string DisplayNotification = Atom.Mvp.MvpLabelMsg.NotificationMessage;
	public const string EndOfCheckeredItemDeletion = nameof(EndOfCheckeredItemDeletion);
	public const string EndOfDeleteRaceItems = nameof(EndOfDeleteRaceItems);
	public const string EndOfDeleteRaceMessages = nameof(EndOfDeleteRaceMessages);
	public const string EndOfDeleteReport = nameof(EndOfDeleteReport);
	public const string EndOfDeleteSession = nameof(EndOfDeleteSession);
	public const string EndOfDeleteSpeedAcs = nameof(EndOfDeleteSpeedAcs);
	public const string EndOfDeleteTextMessages = nameof(EndOfDeleteTextMessages);
	public const string EndOfDeleteTracks = nameof(EndOfDeleteTracks);
	public const string EndOfDisconnectClients = nameof(EndOfDisconnectClients);
	public const string MsgDataNotification = Atom.Mvp.MvpLabelMsg.NotificationMessage;
	public const string RestartMediaRecordServerResult = nameof(RestartMediaRecordServerResult);
	public const string SendExtrapolationToAllResult = LorroRix.Client.StaticData.LabelMvpMsg.SetExtrapolatedLaps;
	public const string SetAlertNotification = Atom.Mvp.MvpLabelMsg.NotificationMessage;
	public const string SetAutoSessionResult = nameof(SetAutoSessionResult);
	public const string SetDataStreamConfig = rPresenter.Msg_M2VRefreshDataStreamConfig;
	public const string SetEventResult = nameof(SetEventResult);
	public const string SetGpsReception = nameof(SetGpsReception);
	public const string SetResultReport = nameof(SetResultReport);
	public const string SetSession = LorroRixMsgType.WcfMsgSetSessionResult;
	public const string SetSessionTrack = nameof(SetSessionTrack);
	public const string SrvContextSelectorRefreshed = nameof(SrvContextSelectorRefreshed);
}
