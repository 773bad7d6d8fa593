using ProtoBuf;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Sets inter times for the whole network: a leader sends them, and the server and all clients
/// receive them.
/// </summary>
[DataContract]
public class WcfMsgSetInterTimes : WcfMessageLorroRix<WcfMsgSetInterTimes.Arguments, WcfMsgSetInterTimes.Results>
{
    public WcfMsgSetInterTimes(WcfMsgSetInterTimes.Arguments arg)
        : base(arg)
    {
        // ToServerAndAll also brings the message back to the sender, so receivers compare
        // InstanceId with their own to skip their own update.
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set InterTimes
        /// </summary>
        [DataMember(Order = 1)] public readonly InterTime[] InterTimes;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(InterTime[] interTimes, Guid instanceId)
        {
            InterTimes = interTimes;
            InstanceId = instanceId;
        }

        /// <summary>
        /// The serializer calls this parameterless constructor, so the readonly fields are filled
        /// by deserialization and not here.
        /// </summary>
        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results carry the stored inter times back, along with an ErrorMsg that is set when the
    /// operation failed.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get InterTimes.
        /// </summary>
        [DataMember(Order = 1)] public readonly InterTime[] InterTimes;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        /// <summary>
        ///     True if these data came from the data loop.
        /// </summary>
        [IgnoreDataMember] [ProtoIgnore] public readonly bool IsLoopData;

        /// <summary>
        ///     True if these data came from the speed acquisition loop to write in the report.
        /// </summary>
        [IgnoreDataMember] [ProtoIgnore] public readonly bool IsSpeedAccLoopData;

        public Results(InterTime[] inoutTimes, Guid instanceId, string errorMsg = null)
        {
            InterTimes = inoutTimes;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        public Results(InterTime[] inoutTimes, Guid instanceId, string errorMsg, bool isLoopData)
            : this(inoutTimes, instanceId, errorMsg)
        {
            IsLoopData = isLoopData;
        }

        /// <summary>
        /// This overload chains to the three-argument constructor and then sets both local-only
        /// flags.
        /// </summary>
        public Results(InterTime[] inoutTimes, Guid instanceId, string errorMsg, bool isLoopData,
            bool isSpeedAccLoopData)
            : this(inoutTimes, instanceId, errorMsg)
        {
            IsLoopData = isLoopData;
            IsSpeedAccLoopData = isSpeedAccLoopData;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
