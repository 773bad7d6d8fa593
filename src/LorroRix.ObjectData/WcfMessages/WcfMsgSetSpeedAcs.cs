using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Set Speed acquisition.
/// </summary>
[DataContract]
public class WcfMsgSetSpeedAcs : WcfMessageLorroRix<WcfMsgSetSpeedAcs.Arguments, WcfMsgSetSpeedAcs.Results>
{
    /// <summary>
    /// Sets speed acquisitions on the server and all clients; only a leader may send it.
    /// </summary>
    public WcfMsgSetSpeedAcs(WcfMsgSetSpeedAcs.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set SpeedAcs
        /// </summary>
        [DataMember(Order = 1)] public readonly SpeedAc[] SpeedAcs;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(SpeedAc[] speedAcs, Guid instanceId)
        {
            SpeedAcs = speedAcs;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results return the speed acquisitions with the sender InstanceId, plus ErrorMsg when the
    /// operation failed.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get SpeedAcs.
        /// </summary>
        [DataMember(Order = 1)] public readonly SpeedAc[] SpeedAcs;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(SpeedAc[] speedAcs, Guid instanceId, string errorMsg = null)
        {
            SpeedAcs = speedAcs;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
