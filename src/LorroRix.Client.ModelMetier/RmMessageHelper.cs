/*
 * Turns an incoming server message into the client task that handles its result. The static
 * constructor fills one lookup table. Each entry is keyed by a message class and holds a factory
 * that casts the message and wraps it in the matching Srt task. GetTask reads the message's
 * runtime type, runs the factory found for it and returns the new task. The table is written only
 * during type initialization and only read afterwards, and a message with no entry, or one whose
 * task fails to build, comes back as null instead of an exception.
 */
using LorroRix.Client.ModelMetier.ServerResultTask;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;
using Atom.Mvp;
using Atom.Core;

namespace LorroRix.Client.ModelMetier
{
    /// <summary>
    /// Holds no instance state; its whole behaviour is the type-to-factory table built once and the
    /// single GetTask lookup over it.
    /// </summary>
    public static class RmMessageHelper
    {
        /// <summary>
        /// Maps an exact message Type to a delegate that builds the task for that message. Keys are
        /// compared by Type identity, so a class derived from a registered message class has no
        /// entry of its own and is not found. The static constructor is the only writer, so later
        /// GetTask calls only read the Dictionary, which supports concurrent readers as long as
        /// nothing writes to it.
        /// </summary>
        private static Dictionary<Type, Func<IMessage, IServerResultTask>> dic_MsgIMessage_ToServerResultDele;

        /// <summary>
        /// Runs once, before the first use of any static member, so the table is complete before
        /// GetTask reads it. A new message type needs one Add line here; without it GetTask returns
        /// null for that message.
        /// </summary>
        static RmMessageHelper()
        {
            // Each key may be added only once. Dictionary.Add throws ArgumentException on a
            // duplicate, and an exception escaping a static constructor fails type initialization,
            // after which every use of this class throws TypeInitializationException.
            dic_MsgIMessage_ToServerResultDele = new Dictionary<Type, Func<IMessage, IServerResultTask>>();
            
            // Example: for a WcfMsgClearAllExtrapolatedLaps instance, GetTask finds this key, and
            // the lambda casts the IMessage back to WcfMsgClearAllExtrapolatedLaps and returns a
            // new SrtClearAllExtrapolatedLaps. The cast succeeds because the key is that message's
            // own runtime type. The lambdas capture nothing, so every call builds a fresh task and
            // no task is reused.
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgClearAllExtrapolatedLaps), msg => new SrtClearAllExtrapolatedLaps((WcfMsgClearAllExtrapolatedLaps)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgCopyEvent), msg => new SrtCopyEvent((WcfMsgCopyEvent)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgCopySession), msg => new SrtCopySession((WcfMsgCopySession)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDatabaseChanging), msg => new SrtDatabaseChanging((WcfMsgDatabaseChanging)msg));
            // The key and the cast on each line must name the same message class. If they differ,
            // the line still compiles, but the cast throws InvalidCastException at runtime and
            // GetTask returns null for that message.
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteCars), msg => new SrtDeleteCars((WcfMsgDeleteCars)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteClass), msg => new SrtDeleteClass((WcfMsgDeleteClass)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteCustomFields), msg => new SrtDeleteCustomFields((WcfMsgDeleteCustomFields)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteCustomValues), msg => new SrtDeleteCustomValues((WcfMsgDeleteCustomValues)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteCustomViews), msg => new SrtDeleteCustomViews((WcfMsgDeleteCustomViews)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteDrivers), msg => new SrtDeleteDrivers((WcfMsgDeleteDrivers)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteEvent), msg => new SrtDeleteEvent((WcfMsgDeleteEvent)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteInOutTimes), msg => new SrtDeleteInOutTimes((WcfMsgDeleteInOutTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteInterTimes), msg => new SrtDeleteInterTimes((WcfMsgDeleteInterTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteLapTimes), msg => new SrtDeleteLapTimes((WcfMsgDeleteLapTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteMediaRecordInfos), msg => new SrtDeleteMediaRecordInfos((WcfMsgDeleteMediaRecordInfos)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeletePitBoardPresets), msg => new SrtDeletePitBoardPresets((WcfMsgDeletePitBoardPresets)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteRaceItems), msg => new SrtDeleteRaceItems((WcfMsgDeleteRaceItems)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteRaceMessages), msg => new SrtDeleteRaceMessages((WcfMsgDeleteRaceMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteReport), msg => new SrtDeleteReport((WcfMsgDeleteReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteSession), msg => new SrtDeleteSession((WcfMsgDeleteSession)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteSpeedAcs), msg => new SrtDeleteSpeedAcs((WcfMsgDeleteSpeedAcs)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteTextMessages), msg => new SrtDeleteTextMessages((WcfMsgDeleteTextMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDeleteTracks), msg => new SrtDeleteTracks((WcfMsgDeleteTracks)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDisconnectClients), msg => new SrtDisconnectClients((WcfMsgDisconnectClients)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgDuplicateTrack), msg => new SrtDuplicateTrack((WcfMsgDuplicateTrack)msg));
            // Delete, get, set and start/stop requests are not treated differently here; each
            // entry only chooses which task class wraps the reply.
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllCars), msg => new SrtGetAllCars((WcfMsgGetAllCars)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllClass), msg => new SrtGetAllClass((WcfMsgGetAllClass)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllConnectedClient), msg => new SrtGetAllConnectedClient((WcfMsgGetAllConnectedClient)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllCustomFields), msg => new SrtGetAllCustomFields((WcfMsgGetAllCustomFields)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllCustomValues), msg => new SrtGetAllCustomValues((WcfMsgGetAllCustomValues)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllCustomViews), msg => new SrtGetAllCustomViews((WcfMsgGetAllCustomViews)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllDrivers), msg => new SrtGetAllDrivers((WcfMsgGetAllDrivers)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllEvents), msg => new SrtGetAllEvents((WcfMsgGetAllEvents)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllGpsInfos), msg => new SrtGetAllGpsInfos((WcfMsgGetAllGpsInfos)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllInOutTimes), msg => new SrtGetAllInOutTimes((WcfMsgGetAllInOutTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllInterTimes), msg => new SrtGetAllInterTimes((WcfMsgGetAllInterTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllLapTimes), msg => new SrtGetAllLapTimes((WcfMsgGetAllLapTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllLapTimesByCarAndSession), msg => new SrtGetAllLapTimesByCarAndSession((WcfMsgGetAllLapTimesByCarAndSession)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllMediaRecordInfos), msg => new SrtGetAllMediaRecordInfos((WcfMsgGetAllMediaRecordInfos)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllPitBoardPresets), msg => new SrtGetAllPitBoardPresets((WcfMsgGetAllPitBoardPresets)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllRaceItems), msg => new SrtGetAllRaceItems((WcfMsgGetAllRaceItems)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllRaceMessages), msg => new SrtGetAllRaceMessages((WcfMsgGetAllRaceMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllReport), msg => new SrtGetAllReport((WcfMsgGetAllReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllSessions), msg => new SrtGetAllSessions((WcfMsgGetAllSessions)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllSpeedAcs), msg => new SrtGetAllSpeedAcs((WcfMsgGetAllSpeedAcs)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllTextMessages), msg => new SrtGetAllTextMessages((WcfMsgGetAllTextMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetAllTracks), msg => new SrtGetAllTracks((WcfMsgGetAllTracks)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetDataStreamConfig), msg => new SrtGetDataStreamConfig((WcfMsgGetDataStreamConfig)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetDataStreamStatus), msg => new SrtGetDataStreamStatus((WcfMsgGetDataStreamStatus)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetEventTrack), msg => new SrtGetEventTrack((WcfMsgGetEventTrack)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetExtrapolatedLaps), msg => new SrtGetExtrapolatedLaps((WcfMsgGetExtrapolatedLaps)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetLorroRixConfig), msg => new SrtGetLorroRixConfig((WcfMsgGetLorroRixConfig)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetReport), msg => new SrtGetReport((WcfMsgGetReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetVideoStreamSequences), msg => new SrtGetVideoStreamSequences((WcfMsgGetVideoStreamSequences)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetVideoStreamServiceInfo), msg => new SrtGetVideoStreamServiceInfo((WcfMsgGetVideoStreamServiceInfo)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetVideoStreamStatus), msg => new SrtGetVideoStreamStatus((WcfMsgGetVideoStreamStatus)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgGetVideoStreamUpdatedStatus), msg => new SrtGetVideoStreamUpdatedStatus((WcfMsgGetVideoStreamUpdatedStatus)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgImportEvent), msg => new SrtImportEvent((WcfMsgImportEvent)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgImportTimingReport), msg => new SrtImportTimingReport((WcfMsgImportTimingReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgLoadEventsFromDbFile), msg => new SrtLoadEventsFromDbFile((WcfMsgLoadEventsFromDbFile)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgRenameReport), msg => new SrtRenameReport((WcfMsgRenameReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgRestartMediaRecordServer), msg => new SrtRestartMediaRecordServer((WcfMsgRestartMediaRecordServer)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSendExtrapolationToAll), msg => new SrtSendExtrapolationToAll((WcfMsgSendExtrapolationToAll)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSendGps), msg => new SrtSendGps((WcfMsgSendGps)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetAutoSession), msg => new SrtSetAutoSession((WcfMsgSetAutoSession)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetCars), msg => new SrtSetCars((WcfMsgSetCars)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetCarsPitPositionSubTask), msg => new SrtSetCarsPitPositionSubTask((WcfMsgSetCarsPitPositionSubTask)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetClass), msg => new SrtSetClass((WcfMsgSetClass)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetCustomFields), msg => new SrtSetCustomFields((WcfMsgSetCustomFields)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetCustomValues), msg => new SrtSetCustomValues((WcfMsgSetCustomValues)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetCustomViews), msg => new SrtSetCustomViews((WcfMsgSetCustomViews)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetDataStreamConfig), msg => new SrtSetDataStreamConfig((WcfMsgSetDataStreamConfig)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetDrivers), msg => new SrtSetDrivers((WcfMsgSetDrivers)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetEvent), msg => new SrtSetEvent((WcfMsgSetEvent)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetGpsLivePosition), msg => new SrtSetGpsLivePosition((WcfMsgSetGpsLivePosition)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetInOutTimes), msg => new SrtSetInOutTimes((WcfMsgSetInOutTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetInterTimes), msg => new SrtSetInterTimes((WcfMsgSetInterTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetLapTimes), msg => new SrtSetLapTimes((WcfMsgSetLapTimes)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetMediaRecordInfos), msg => new SrtSetMediaRecordInfos((WcfMsgSetMediaRecordInfos)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetPitBoardPresets), msg => new SrtSetPitBoardPresets((WcfMsgSetPitBoardPresets)msg));
            // Entries need no particular order because lookup is by key, so this entry sitting out
            // of alphabetical order changes nothing.
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetLorroRixConfig), msg => new SrtSetLorroRixConfig((WcfMsgSetLorroRixConfig)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetRaceItems), msg => new SrtSetRaceItems((WcfMsgSetRaceItems)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetRaceMessages), msg => new SrtSetRaceMessages((WcfMsgSetRaceMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetReplayerLogs), msg => new SrtSetReplayerLogs((WcfMsgSetReplayerLogs)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetReport), msg => new SrtSetReport((WcfMsgSetReport)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetSession), msg => new SrtSetSession((WcfMsgSetSession)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetSpeedAcs), msg => new SrtSetSpeedAcs((WcfMsgSetSpeedAcs)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetTextMessages), msg => new SrtSetTextMessages((WcfMsgSetTextMessages)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgSetTracks), msg => new SrtSetTracks((WcfMsgSetTracks)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgStartAudioStreamAnalysis), msg => new SrtStartAudioStreamAnalysis((WcfMsgStartAudioStreamAnalysis)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgStartStopDataStream), msg => new SrtStartStopDataStream((WcfMsgStartStopDataStream)msg));
            dic_MsgIMessage_ToServerResultDele.Add(typeof(WcfMsgStartStopVideoStream), msg => new SrtStartStopVideoStream((WcfMsgStartStopVideoStream)msg));
        }

        /// <summary>
        /// Returns a new task for msg, or null when msg is null, its type has no entry, or the task
        /// constructor throws, so callers must check for null before running the task. Type
        /// initialization happens before this body runs, so a failure there reaches the caller
        /// rather than this catch.
        /// </summary>
        public static IServerResultTask GetTask(IMessage msg)
        {
            // The catch swallows every exception and drops its details, so a missing registration
            // and a failing task constructor look the same to the caller.
            try
            {
                // GetType gives the concrete runtime class, not the declared IMessage, and the
                // table's keys hold concrete classes. A null msg throws NullReferenceException
                // here and ends in the catch.
                Type type = msg.GetType();
                // The indexer throws KeyNotFoundException for an unregistered type instead of
                // returning a default, and the catch turns that into null. The factory result
                // itself is never null, since each factory returns a newly constructed object.
                IServerResultTask srt = dic_MsgIMessage_ToServerResultDele[type](msg);
                return srt;
            }
            catch (Exception)
            {
                // Null is the only failure signal, and nothing is logged on this path.
                return null;
            }
        }
    }
}
