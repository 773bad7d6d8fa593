using LorroRix.StaticData;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Start / Stop Data Stream.
/// </summary>
[DataContract]
public class WcfMsgStartStopDataStream : WcfMessageLorroRix<WcfMsgStartStopDataStream.Arguments,
    WcfMsgStartStopDataStream.Results>
{
    /// <summary>
    /// One message both starts and stops a stream; DoStart picks which, for the given SessionId.
    /// </summary>
    public WcfMsgStartStopDataStream(WcfMsgStartStopDataStream.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.LeaderOrClient;
    }

    /// <summary>
    /// For the status the server sends back, which carries only a Result.
    /// </summary>
    public WcfMsgStartStopDataStream() : this(null) { }

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)] public readonly long SessionId;

        [DataMember(Order = 2)] public readonly bool DoStart;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 3)] public Guid InstanceId;

        public Arguments(long sessionId, Guid instanceId, bool doStart)
        {
            SessionId = sessionId;
            InstanceId = instanceId;
            DoStart = doStart;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Session id.
        /// </summary>
        [DataMember(Order = 1)] public readonly long SessionId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 2)] public readonly string ErrorMsg;

        [DataMember(Order = 3)] public readonly DataStreamStatus Status;

        /// <summary>
        /// The parameter named doStart fills Status, so it holds the resulting stream status rather
        /// than a start flag.
        /// </summary>
        public Results(long sessionId, string errorMsg, DataStreamStatus doStart)
        {
            SessionId = sessionId;
            ErrorMsg = errorMsg;
            Status = doStart;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
