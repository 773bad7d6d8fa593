using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Set RaceItems.
/// </summary>
[DataContract]
public class WcfMsgSetRaceItems : WcfMessageLorroRix<WcfMsgSetRaceItems.Arguments, WcfMsgSetRaceItems.Results>
{
    public WcfMsgSetRaceItems(WcfMsgSetRaceItems.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    /// <summary>
    /// Arguments carry the race items to set together with the sender InstanceId.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set RaceItems
        /// </summary>
        [DataMember(Order = 1)] public readonly RaceItem[] RaceItems;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(RaceItem[] raceItems, Guid instanceId)
        {
            RaceItems = raceItems;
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
        ///     Get RaceItems.
        /// </summary>
        [DataMember(Order = 1)] public readonly RaceItem[] RaceItems;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        /// <summary>
        /// Only Results carry CanUpdateRaceTime; it is set by whoever builds the Results.
        /// </summary>
        [DataMember(Order = 4)] public readonly bool CanUpdateRaceTime;

        /// <summary>
        /// All four values are required, so a result always states CanUpdateRaceTime explicitly.
        /// </summary>
        public Results(RaceItem[] raceItems, Guid instanceId, string errorMsg, bool canUpdateRaceTime)
        {
            RaceItems = raceItems;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
            CanUpdateRaceTime = canUpdateRaceTime;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
