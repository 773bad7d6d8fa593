/*
 * Message that the leader or a client can send to all peers, asking to start or stop a list of
 * VideoStream values, and answered with the streams, an error message and a VideoStreamStatus.
 */
using LorroRix.StaticData;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Start / Stop Video Stream.
/// </summary>
[DataContract]
public class WcfMsgStartStopVideoStream : WcfMessageLorroRix<WcfMsgStartStopVideoStream.Arguments,
    WcfMsgStartStopVideoStream.Results>
{
    public WcfMsgStartStopVideoStream(WcfMsgStartStopVideoStream.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.LeaderOrClient;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     VideoStreams.
        /// </summary>
        [DataMember(Order = 1)] public readonly List<VideoStream> VideoStreams;

        [DataMember(Order = 2)] public readonly bool DoStart;

        /// <summary>
        /// DoStart and DoStopAll are independent bools; how a handler weighs them when both are set
        /// is decided outside these classes.
        /// </summary>
        [DataMember(Order = 3)] public readonly bool DoStopAll;

        /// <summary>
        /// Stores the list reference as given, so a null list stays null.
        /// </summary>
        public Arguments(List<VideoStream> videoStreams, bool doStart, bool doStopAll)
        {
            VideoStreams = videoStreams;
            DoStart = doStart;
            DoStopAll = doStopAll;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Neither side carries an InstanceId, unlike the set messages in this namespace.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     VideoStreams.
        /// </summary>
        [DataMember(Order = 1)] public readonly List<VideoStream> VideoStreams;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 2)] public readonly string ErrorMsg;

        [DataMember(Order = 3)] public readonly VideoStreamStatus Status;

        /// <summary>
        /// All three values are required, and the status is stored as passed with no check against
        /// ErrorMsg.
        /// </summary>
        public Results(List<VideoStream> videoStreams, string errorMsg, VideoStreamStatus status)
        {
            VideoStreams = videoStreams;
            ErrorMsg = errorMsg;
            Status = status;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
