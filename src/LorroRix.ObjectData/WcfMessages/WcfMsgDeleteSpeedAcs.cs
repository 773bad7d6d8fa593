/*
 * Defines a delete message at authorization level 2 with a public Title constant. Its Arguments
 * carry a SpeedAcs long array and an InstanceId, and its Results carry the array, ErrorMsg and
 * InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteSpeedAcs : WcfMessageLorroRix<WcfMsgDeleteSpeedAcs.Arguments, WcfMsgDeleteSpeedAcs.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting speed acquisitions on the server";

    public WcfMsgDeleteSpeedAcs( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The constructor keeps the caller's array reference. It neither copies it nor rejects
        /// null, empty or duplicate values.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] SpeedAcs;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] speedAcs, Guid instanceId )
        {
            SpeedAcs = speedAcs;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] SpeedAcs;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Serialized order is SpeedAcs, ErrorMsg, InstanceId, which differs from the parameter
        /// order.
        /// </summary>
        public Results( long[] speedAcs, Guid instanceId, string errorMsg )
        {
            SpeedAcs = speedAcs;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
