/*
 * Network message that sends an array of MediaRecordInfo values tagged with the sender's
 * InstanceId, and answers with the same kind of array plus an error message.
 */
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgSetMediaRecordInfos : WcfMessageLorroRix<WcfMsgSetMediaRecordInfos.Arguments,
    WcfMsgSetMediaRecordInfos.Results>
{
    public WcfMsgSetMediaRecordInfos(WcfMsgSetMediaRecordInfos.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        // LeaderOrClient lets clients send this too, unlike the leader-only set messages such as
        // the session or race item updates.
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.LeaderOrClient;
    }

    /// <summary>
    /// The Order values fix each member's place in the serialized form, so renumbering them breaks
    /// exchange with peers that use the current layout.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set MediaRecordInfos
        /// </summary>
        [DataMember(Order = 1)] public readonly MediaRecordInfo[] MediaRecordInfos;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        /// Stores the array reference as given, so later changes to the caller's array show through
        /// until it is serialized; a null array is kept as null.
        /// </summary>
        public Arguments(MediaRecordInfo[] mediaRecordInfos, Guid instanceId)
        {
            MediaRecordInfos = mediaRecordInfos;
            InstanceId = instanceId;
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
        ///     Get MediaRecordInfos.
        /// </summary>
        [DataMember(Order = 1)] public readonly MediaRecordInfo[] MediaRecordInfos;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        /// <summary>
        /// ErrorMsg has no default here, so callers must pass it, even as null.
        /// </summary>
        public Results(MediaRecordInfo[] mediaRecordInfos, Guid instanceId, string errorMsg)
        {
            MediaRecordInfos = mediaRecordInfos;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
