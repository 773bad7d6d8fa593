/*
 * Defines a level-2 delete message. Arguments hold an InterTimes array and an InstanceId, and
 * Results hold the array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteInterTimes : WcfMessageLorroRix<WcfMsgDeleteInterTimes.Arguments, WcfMsgDeleteInterTimes.Results>
{
    public WcfMsgDeleteInterTimes( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// Stored without copying, so the caller and the message share one array. An empty or null
        /// array is accepted without checks.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] InterTimes;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] interTimes, Guid instanceId )
        {
            InterTimes = interTimes;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] InterTimes;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Order, not parameter position, fixes serialization: InterTimes first, then ErrorMsg,
        /// then InstanceId, even though errorMsg is passed last here.
        /// </summary>
        public Results( long[] interTimes, Guid instanceId, string errorMsg )
        {
            InterTimes = interTimes;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
