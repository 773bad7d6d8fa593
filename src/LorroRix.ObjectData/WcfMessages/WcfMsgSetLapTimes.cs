using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Sets lap times for the server and all clients; only a leader may send it.
/// </summary>
[DataContract]
public class WcfMsgSetLapTimes : WcfMessageLorroRix<WcfMsgSetLapTimes.Arguments, WcfMsgSetLapTimes.Results>
{
    public WcfMsgSetLapTimes(WcfMsgSetLapTimes.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set LapTimes
        /// </summary>
        [DataMember(Order = 1)] public readonly LapTime[] LapTimes;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     True if this is for a retire update new rudimental lt on the =/= commpos
        /// </summary>
        [DataMember(Order = 3)] public readonly bool IsRetiredUpdate;

        /// <summary>
        /// IsAddedByApi has no matching field in Results, so a receiver of Results cannot see it.
        /// </summary>
        [DataMember(Order = 4)] public readonly bool IsAddedByApi;

        /// <summary>
        /// The shorter overloads leave IsRetiredUpdate and IsAddedByApi false.
        /// </summary>
        public Arguments(LapTime[] lapTimes, Guid instanceId)
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
        }

        public Arguments(LapTime[] lapTimes, Guid instanceId, bool isRetiredUpdate)
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
            IsRetiredUpdate = isRetiredUpdate;
        }

        public Arguments(LapTime[] lapTimes, Guid instanceId, bool isRetiredUpdate, bool isAddedByApi)
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
            IsRetiredUpdate = isRetiredUpdate;
            IsAddedByApi = isAddedByApi;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results echo IsRetiredUpdate so receivers can tell a retire update from a normal one.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get LapTimes.
        /// </summary>
        [DataMember(Order = 1)] public readonly LapTime[] LapTimes;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        /// <summary>
        ///     True if this is for a retire update new rudimental lt on the =/= commpos
        /// </summary>
        [DataMember(Order = 4)] public readonly bool IsRetiredUpdate;

        public Results(LapTime[] lapTimes, Guid instanceId, bool isRetiredUpdate = false, string errorMsg = null)
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
            IsRetiredUpdate = isRetiredUpdate;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
