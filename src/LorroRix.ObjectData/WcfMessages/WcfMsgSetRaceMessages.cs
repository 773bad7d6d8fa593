using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Set RaceMessages.
/// </summary>
[DataContract]
public class WcfMsgSetRaceMessages : WcfMessageLorroRix<WcfMsgSetRaceMessages.Arguments,
    WcfMsgSetRaceMessages.Results>
{
    public WcfMsgSetRaceMessages(WcfMsgSetRaceMessages.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    /// <summary>
    /// Arguments carry the race messages to set together with the sender InstanceId.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set RaceMessages
        /// </summary>
        [DataMember(Order = 1)] public readonly RaceMessage[] RaceMessages;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(RaceMessage[] raceMessages, Guid instanceId)
        {
            RaceMessages = raceMessages;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results return the race messages with ErrorMsg when the operation failed.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get RaceMessages.
        /// </summary>
        [DataMember(Order = 1)] public readonly RaceMessage[] RaceMessages;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(RaceMessage[] raceMessages, Guid instanceId, string errorMsg = null)
        {
            RaceMessages = raceMessages;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
