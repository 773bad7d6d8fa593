/*
 * Network message that carries replayer log bytes with a requested ReplayerLogsStatus, a session
 * id and replay options, and answers with the resulting status, session id and timing-server flag.
 * Both sides carry the sender's InstanceId, but the results carry no log data back.
 */
using LorroRix.StaticData;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Set / Start / Stop Replayer logs.
/// </summary>
[DataContract]
public class WcfMsgSetReplayerLogs : WcfMessageLorroRix<WcfMsgSetReplayerLogs.Arguments,
    WcfMsgSetReplayerLogs.Results>
{
    public WcfMsgSetReplayerLogs(WcfMsgSetReplayerLogs.Arguments args)
        : base(args)
    {
        Propagation = Atom.Network.PropagationType.All;
        // LeaderOrClient lets clients as well as the leader send it.
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.LeaderOrClient;
    }

    /// <summary>
    /// Every field is readonly, so it is filled only by the public constructor or by the
    /// deserializer through the private one.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Raw data of Replayer logs
        /// </summary>
        [DataMember(Order = 1)] public readonly byte[] RawData;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Status of the Replayer logs stream to do.
        /// </summary>
        [DataMember(Order = 3)] public readonly ReplayerLogsStatus Status;

        /// <summary>
        /// Plain int passed through unchanged; nothing here checks its range.
        /// </summary>
        [DataMember(Order = 4)] public readonly int TypeDataStream;

        [DataMember(Order = 5)] public readonly long SessionId;

        [DataMember(Order = 6)] public readonly bool ConvertPassingToCurrentTimeOfTheDay;

        [DataMember(Order = 7)] public readonly bool IsReplayWithTimingServer;
        /// <summary>
        /// Travels alongside IsReplayWithTimingServer, but the two are independent fields and
        /// nothing here ties the race time to the flag being true.
        /// </summary>
        [DataMember(Order = 8)] public readonly double ReplayWithTimingServerRacetime;

        /// <summary>
        /// Takes all eight values by position, three of them bools in a row, so swapped arguments
        /// still compile; RawData keeps the caller's array reference.
        /// </summary>
        public Arguments(byte[] data, Guid instanceId, ReplayerLogsStatus status, int typeDataStream, long sessionId, bool convertPassingToCurrentTimeOfTheDay, bool isReplayWithTimingServer, double replayWithTimingServerRacetime)
        {
            RawData = data;
            InstanceId = instanceId;
            Status = status;
            TypeDataStream = typeDataStream;
            SessionId = sessionId;
            ConvertPassingToCurrentTimeOfTheDay = convertPassingToCurrentTimeOfTheDay;
            IsReplayWithTimingServer = isReplayWithTimingServer;
            ReplayWithTimingServerRacetime = replayWithTimingServerRacetime;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// InstanceId comes first here (Order 1) but second in Arguments, because the numbering is kept
    /// separately for each class.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 1)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 2)] public readonly string ErrorMsg;

        /// <summary>
        ///     Status of the Replayer logs stream.
        /// </summary>
        [DataMember(Order = 3)] public readonly ReplayerLogsStatus Status;

        [DataMember(Order = 4)] public readonly long SessionId;

        [DataMember(Order = 5)] public readonly bool IsReplayWithTimingServer;
        /// <summary>
        /// Has no optional parameters, so every value must be passed, including a null error
        /// message.
        /// </summary>
        public Results(Guid instanceId, string errorMsg, ReplayerLogsStatus status, long sessionId, bool isReplayWithTimingServer)
        {
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
            Status = status;
            SessionId = sessionId;
            IsReplayWithTimingServer = isReplayWithTimingServer;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
