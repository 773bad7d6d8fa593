using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Sets tracks on the server and all clients; only a leader may send it.
/// </summary>
[DataContract]
public class WcfMsgSetTracks : WcfMessageLorroRix<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>
{
    public WcfMsgSetTracks(WcfMsgSetTracks.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set tracks
        /// </summary>
        [DataMember(Order = 1)] public readonly Track[] Tracks;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(Track[] tracks, Guid instanceId)
        {
            Tracks = tracks;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results return the tracks with the sender InstanceId and ErrorMsg.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get Track.
        /// </summary>
        [DataMember(Order = 1)] public readonly Track[] Tracks;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(Track[] tracks, Guid instanceId, string errorMsg)
        {
            Tracks = tracks;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
