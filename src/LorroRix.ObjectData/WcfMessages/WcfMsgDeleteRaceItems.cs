/*
 * Defines a level-2 delete message with a RaceitemIds array and an InstanceId, plus a public Title
 * string constant. Results carry the array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteRaceItems : WcfMessageLorroRix<WcfMsgDeleteRaceItems.Arguments, WcfMsgDeleteRaceItems.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting race items on the server";

    public WcfMsgDeleteRaceItems( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The spelling RaceitemIds is the serialized member name, since DataMember sets no Name,
        /// so changing its case changes the contract.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] RaceitemIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] raceitemIds, Guid instanceId )
        {
            // The caller's array is kept as is: no copy, no null check, and elements stay mutable
            // through either reference.
            RaceitemIds = raceitemIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] RaceitemIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// ErrorMsg is serialized before InstanceId despite following it here.
        /// </summary>
        public Results( long[] raceitemIds, Guid instanceId, string errorMsg )
        {
            RaceitemIds = raceitemIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
