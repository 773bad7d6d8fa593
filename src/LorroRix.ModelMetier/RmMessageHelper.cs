/*
 * Turns an incoming IMessage into the matching IClientRequestTask by looking up the message's
 * exact runtime type in a static table of factory delegates. The static constructor fills the
 * table once, before any call to GetTask can run, and nothing in the class writes to it
 * afterwards. GetTask is the only entry point. It picks the factory for the message's type and
 * invokes it. It returns null instead of throwing when the message is null, when its type has no
 * entry, or when the task constructor fails. Supporting another message type means adding one more
 * entry next to the others.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;
using LorroRix.ModelMetier.ClientRequestTask;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier
{
	/// <summary>
	/// Being static, the class gives every caller in the process the same table, and there is no
	/// instance to create or hold on to.
	/// </summary>
	public static class RmMessageHelper
	{
		/// <summary>
		/// The runtime runs this once, before the first access to GetTask. Dictionary.Add throws
		/// ArgumentException on a repeated key. Registering the same message type twice would
		/// therefore make this constructor fail, and every later use of the class would throw
		/// TypeInitializationException rather than return null.
		/// </summary>
		static RmMessageHelper()
		{
			// The dictionary is keyed by System.Type with default equality, so a lookup matches
			// only the exact class registered here, not a base class or an interface of that
			// class.
			RmMessageHelper._messageDictionary = new Dictionary<Type, Func<IMessage, IClientRequestTask>>();
			// Each entry pairs a message class with a lambda that casts the message back to that
			// class and wraps it in its task. When reached through GetTask the cast cannot fail,
			// because the key used there is the message's own runtime type. For example, a
			// WcfMsgCopyEvent is only ever handed to the lambda registered under
			// typeof(WcfMsgCopyEvent).
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgClearAllExtrapolatedLaps), (IMessage msg) => new CrtClearAllExtrapolatedLaps((WcfMsgClearAllExtrapolatedLaps)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgCopyEvent), (IMessage msg) => new CrtCopyEvent((WcfMsgCopyEvent)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgCopySession), (IMessage msg) => new CrtCopySession((WcfMsgCopySession)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDatabaseChanging), (IMessage msg) => new CrtDatabaseChanging((WcfMsgDatabaseChanging)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteCars), (IMessage msg) => new CrtDeleteCars((WcfMsgDeleteCars)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteClass), (IMessage msg) => new CrtDeleteClass((WcfMsgDeleteClass)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteCustomFields), (IMessage msg) => new CrtDeleteCustomFields((WcfMsgDeleteCustomFields)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteCustomValues), (IMessage msg) => new CrtDeleteCustomValues((WcfMsgDeleteCustomValues)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteCustomViews), (IMessage msg) => new CrtDeleteCustomViews((WcfMsgDeleteCustomViews)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteDrivers), (IMessage msg) => new CrtDeleteDrivers((WcfMsgDeleteDrivers)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteEvent), (IMessage msg) => new CrtDeleteEvent((WcfMsgDeleteEvent)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteInOutTimes), (IMessage msg) => new CrtDeleteInOutTimes((WcfMsgDeleteInOutTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteInterTimes), (IMessage msg) => new CrtDeleteInterTimes((WcfMsgDeleteInterTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteLapTimes), (IMessage msg) => new CrtDeleteLapTimes((WcfMsgDeleteLapTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteMediaRecordInfos), (IMessage msg) => new CrtDeleteMediaRecordInfos((WcfMsgDeleteMediaRecordInfos)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeletePitBoardPresets), (IMessage msg) => new CrtDeletePitBoardPresets((WcfMsgDeletePitBoardPresets)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteRaceItems), (IMessage msg) => new CrtDeleteRaceItems((WcfMsgDeleteRaceItems)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteRaceMessages), (IMessage msg) => new CrtDeleteRaceMessages((WcfMsgDeleteRaceMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteReport), (IMessage msg) => new CrtDeleteReport((WcfMsgDeleteReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteSession), (IMessage msg) => new CrtDeleteSession((WcfMsgDeleteSession)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteSpeedAcs), (IMessage msg) => new CrtDeleteSpeedAcs((WcfMsgDeleteSpeedAcs)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteTextMessages), (IMessage msg) => new CrtDeleteTextMessages((WcfMsgDeleteTextMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDeleteTracks), (IMessage msg) => new CrtDeleteTracks((WcfMsgDeleteTracks)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDisconnectClients), (IMessage msg) => new CrtDisconnectClients((WcfMsgDisconnectClients)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgDuplicateTrack), (IMessage msg) => new CrtDuplicateTrack((WcfMsgDuplicateTrack)msg));
			// The query messages follow the same one-line pattern as the delete entries above. The
			// order in which entries are added has no effect on lookup.
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllCars), (IMessage msg) => new CrtGetAllCars((WcfMsgGetAllCars)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllClass), (IMessage msg) => new CrtGetAllClass((WcfMsgGetAllClass)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllConnectedClient), (IMessage msg) => new CrtGetAllConnectedClient((WcfMsgGetAllConnectedClient)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllCustomFields), (IMessage msg) => new CrtGetAllCustomFields((WcfMsgGetAllCustomFields)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllCustomValues), (IMessage msg) => new CrtGetAllCustomValues((WcfMsgGetAllCustomValues)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllCustomViews), (IMessage msg) => new CrtGetAllCustomViews((WcfMsgGetAllCustomViews)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllDrivers), (IMessage msg) => new CrtGetAllDrivers((WcfMsgGetAllDrivers)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllEvents), (IMessage msg) => new CrtGetAllEvents((WcfMsgGetAllEvents)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllGpsInfos), (IMessage msg) => new CrtGetAllGpsInfos((WcfMsgGetAllGpsInfos)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllInOutTimes), (IMessage msg) => new CrtGetAllInOutTimes((WcfMsgGetAllInOutTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllInterTimes), (IMessage msg) => new CrtGetAllInterTimes((WcfMsgGetAllInterTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllLapTimes), (IMessage msg) => new CrtGetAllLapTimes((WcfMsgGetAllLapTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllLapTimesByCarAndSession), (IMessage msg) => new CrtGetAllLapTimesByCarAndSession((WcfMsgGetAllLapTimesByCarAndSession)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllMediaRecordInfos), (IMessage msg) => new CrtGetAllMediaRecordInfos((WcfMsgGetAllMediaRecordInfos)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllPitBoardPresets), (IMessage msg) => new CrtGetAllPitBoardPresets((WcfMsgGetAllPitBoardPresets)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllRaceItems), (IMessage msg) => new CrtGetAllRaceItems((WcfMsgGetAllRaceItems)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllRaceMessages), (IMessage msg) => new CrtGetAllRaceMessages((WcfMsgGetAllRaceMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllReport), (IMessage msg) => new CrtGetAllReport((WcfMsgGetAllReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllSessions), (IMessage msg) => new CrtGetAllSessions((WcfMsgGetAllSessions)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllSpeedAcs), (IMessage msg) => new CrtGetAllSpeedAcs((WcfMsgGetAllSpeedAcs)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllTextMessages), (IMessage msg) => new CrtGetAllTextMessages((WcfMsgGetAllTextMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetAllTracks), (IMessage msg) => new CrtGetAllTracks((WcfMsgGetAllTracks)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetDataStreamConfig), (IMessage msg) => new CrtGetDataStreamConfig((WcfMsgGetDataStreamConfig)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetDataStreamStatus), (IMessage msg) => new CrtGetDataStreamStatus((WcfMsgGetDataStreamStatus)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetEventTrack), (IMessage msg) => new CrtGetEventTrack((WcfMsgGetEventTrack)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetExtrapolatedLaps), (IMessage msg) => new CrtGetExtrapolatedLaps((WcfMsgGetExtrapolatedLaps)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetLorroRixConfig), (IMessage msg) => new CrtGetLorroRixConfig((WcfMsgGetLorroRixConfig)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetReport), (IMessage msg) => new CrtGetReport((WcfMsgGetReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetVideoStreamSequences), (IMessage msg) => new CrtGetVideoStreamSequences((WcfMsgGetVideoStreamSequences)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetVideoStreamServiceInfo), (IMessage msg) => new CrtGetVideoStreamServiceInfo((WcfMsgGetVideoStreamServiceInfo)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetVideoStreamStatus), (IMessage msg) => new CrtGetVideoStreamStatus((WcfMsgGetVideoStreamStatus)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgGetVideoStreamUpdatedStatus), (IMessage msg) => new CrtGetVideoStreamUpdatedStatus((WcfMsgGetVideoStreamUpdatedStatus)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgImportEvent), (IMessage msg) => new CrtImportEvent((WcfMsgImportEvent)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgImportTimingReport), (IMessage msg) => new CrtImportTimingReport((WcfMsgImportTimingReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgLoadEventsFromDbFile), (IMessage msg) => new CrtLoadEventsFromDbFile((WcfMsgLoadEventsFromDbFile)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgRenameReport), (IMessage msg) => new CrtRenameReport((WcfMsgRenameReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgRestartMediaRecordServer), (IMessage msg) => new CrtRestartMediaRecordServer((WcfMsgRestartMediaRecordServer)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSendExtrapolationToAll), (IMessage msg) => new CrtSendExtrapolationToAll((WcfMsgSendExtrapolationToAll)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetCars), (IMessage msg) => new CrtSetCars((WcfMsgSetCars)msg));
			// The lookup is by exact type, so this entry and the WcfMsgSetCars entry never stand
			// in for each other, whatever the relationship between the two classes.
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetCarsPitPositionSubTask), (IMessage msg) => new CrtSetCarsPitPositionSubTask((WcfMsgSetCarsPitPositionSubTask)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetClass), (IMessage msg) => new CrtSetClass((WcfMsgSetClass)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetCustomFields), (IMessage msg) => new CrtSetCustomFields((WcfMsgSetCustomFields)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetCustomValues), (IMessage msg) => new CrtSetCustomValues((WcfMsgSetCustomValues)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetCustomViews), (IMessage msg) => new CrtSetCustomViews((WcfMsgSetCustomViews)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetDataStreamConfig), (IMessage msg) => new CrtSetDataStreamConfig((WcfMsgSetDataStreamConfig)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetDrivers), (IMessage msg) => new CrtSetDrivers((WcfMsgSetDrivers)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetEvent), (IMessage msg) => new CrtSetEvent((WcfMsgSetEvent)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetGpsLivePosition), (IMessage msg) => new CrtSetGpsLivePosition((WcfMsgSetGpsLivePosition)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetInOutTimes), (IMessage msg) => new CrtSetInOutTimes((WcfMsgSetInOutTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetInterTimes), (IMessage msg) => new CrtSetInterTimes((WcfMsgSetInterTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetLapTimes), (IMessage msg) => new CrtSetLapTimes((WcfMsgSetLapTimes)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetMediaRecordInfos), (IMessage msg) => new CrtSetMediaRecordInfos((WcfMsgSetMediaRecordInfos)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetPitBoardPresets), (IMessage msg) => new CrtSetPitBoardPresets((WcfMsgSetPitBoardPresets)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetLorroRixConfig), (IMessage msg) => new CrtSetLorroRixConfig((WcfMsgSetLorroRixConfig)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetRaceItems), (IMessage msg) => new CrtSetRaceItems((WcfMsgSetRaceItems)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetRaceMessages), (IMessage msg) => new CrtSetRaceMessages((WcfMsgSetRaceMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetReplayerLogs), (IMessage msg) => new CrtSetReplayerLogs((WcfMsgSetReplayerLogs)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetReport), (IMessage msg) => new CrtSetReport((WcfMsgSetReport)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetSession), (IMessage msg) => new CrtSetSession((WcfMsgSetSession)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetSpeedAcs), (IMessage msg) => new CrtSetSpeedAcs((WcfMsgSetSpeedAcs)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetTextMessages), (IMessage msg) => new CrtSetTextMessages((WcfMsgSetTextMessages)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgSetTracks), (IMessage msg) => new CrtSetTracks((WcfMsgSetTracks)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgStartAudioStreamAnalysis), (IMessage msg) => new CrtStartAudioStreamAnalysis((WcfMsgStartAudioStreamAnalysis)msg));
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgStartStopDataStream), (IMessage msg) => new CrtStartStopDataStream((WcfMsgStartStopDataStream)msg));
			// Any IMessage type not added by the end of this constructor has no factory, and
			// GetTask returns null for it.
			RmMessageHelper._messageDictionary.Add(typeof(WcfMsgStartStopVideoStream), (IMessage msg) => new CrtStartStopVideoStream((WcfMsgStartStopVideoStream)msg));
		}

		/// <summary>
		/// Each successful call returns a new task object, because every factory invokes a
		/// constructor; tasks are not cached or shared between messages. For example, a
		/// WcfMsgDeleteCars yields typeof(WcfMsgDeleteCars) from GetType. That selects its lambda,
		/// which returns a new CrtDeleteCars built from that message. A null result covers three
		/// cases the caller cannot tell apart: msg is null, its type is not registered, or the task
		/// constructor threw.
		/// </summary>
		public static IClientRequestTask GetTask(IMessage msg)
		{
			Func<IMessage, IClientRequestTask> func;
			IClientRequestTask result;
			try
			{
				// A null msg throws NullReferenceException at GetType, and an unregistered type
				// throws KeyNotFoundException from the indexer. Both land in the catch below.
				func = RmMessageHelper._messageDictionary[msg.GetType()];
				// Exceptions thrown inside the task constructor are caught below as well. To the
				// caller, a task that fails to build looks the same as an unknown message.
				result = func(msg);
			}
			catch (Exception)
			{
				// The exception is discarded without being logged or rethrown, so callers have to
				// check for null before using the task.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Only the static constructor fills this dictionary and only GetTask reads it. Nothing in
		/// this class adds or removes entries later, so concurrent GetTask calls only ever read it.
		/// </summary>
		private static Dictionary<Type, Func<IMessage, IClientRequestTask>> _messageDictionary;
	}
}
