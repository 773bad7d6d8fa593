/*
 * Sends a single bool and receives the data stream's state. The reply holds a session id, a
 * DataStreamStatus, replayer-log flags with a ReplayerLogsStatus, a timing-server replay flag and
 * an error text. Propagation is All with authorization level 0. The reply's seven members are
 * serialized in Order 1 to 7, which does not follow the constructor's parameter order.
 */
using Atom.Network;
using LorroRix.StaticData;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetDataStreamStatus
    : WcfMessageLorroRix<bool, WcfMsgGetDataStreamStatus.Results>
{
    #region constructor ==================================================
    public WcfMsgGetDataStreamStatus(bool arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly Int64 SessionId;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;

        [DataMember(Order = 3)]
        public readonly DataStreamStatus Status;

        [DataMember(Order = 4)]
        public readonly bool IsInitializationCall;

        /// <summary>
        /// The false initializer changes nothing, since false is the bool default and the public
        /// constructor assigns this field anyway.
        /// </summary>
        [DataMember(Order = 5)]
        public readonly bool IsReplayerLogsSession = false;

        [DataMember(Order = 6)]
        public readonly ReplayerLogsStatus ReplayerLogStatus;

        [DataMember(Order = 7)]
        public readonly bool IsReplayWithTimingServer;


        #region constructor ==================================================
        /// <summary>
        /// errorMsg is the last parameter but ErrorMsg has Order 2, and isInitializationCall comes
        /// first but is serialized fourth, so pass arguments by position with care.
        /// </summary>
        public Results(bool isInitializationCall, Int64 sessionId, DataStreamStatus status, bool isReplayerLogsSession, ReplayerLogsStatus replayerLogStatus, bool isReplayWithTimingServer, string errorMsg)
        {
            IsInitializationCall = isInitializationCall;
            SessionId = sessionId;
            ErrorMsg = errorMsg;
            Status = status;
            IsReplayerLogsSession = isReplayerLogsSession;
            ReplayerLogStatus = replayerLogStatus;
            IsReplayWithTimingServer = isReplayWithTimingServer;
        }

        private Results()
        {

        }
        #endregion
    }
}
