using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Sets text messages on the server and all clients; only a leader may send it.
/// </summary>
[DataContract]
public class WcfMsgSetTextMessages : WcfMessageLorroRix<WcfMsgSetTextMessages.Arguments,
    WcfMsgSetTextMessages.Results>
{
    public WcfMsgSetTextMessages(WcfMsgSetTextMessages.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set TextMessages
        /// </summary>
        [DataMember(Order = 1)] public readonly TextMessage[] TextMessages;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(TextMessage[] textMessages, Guid instanceId)
        {
            TextMessages = textMessages;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results return the text messages, the sender InstanceId and ErrorMsg.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get TextMessages.
        /// </summary>
        [DataMember(Order = 1)] public readonly TextMessage[] TextMessages;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(TextMessage[] textMessages, Guid instanceId, string errorMsg)
        {
            TextMessages = textMessages;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
