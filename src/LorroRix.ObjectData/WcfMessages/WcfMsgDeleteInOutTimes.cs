/*
 * Defines a delete message sent at authorization level 0, like WcfMsgDeleteClass and
 * WcfMsgDeletePitBoardPresets. It carries an InOutTimes array of long values and an InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteInOutTimes : WcfMessageLorroRix<WcfMsgDeleteInOutTimes.Arguments, WcfMsgDeleteInOutTimes.Results>
{
    public WcfMsgDeleteInOutTimes( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The array is kept by reference: readonly stops reassignment but not changes to its
        /// elements, and null is stored as null.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] InOutTimes;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] inOutTimes, Guid instanceId )
        {
            InOutTimes = inOutTimes;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] InOutTimes;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// inOuts fills InOutTimes. DataMember Order places ErrorMsg before InstanceId, the
        /// opposite of the parameter order.
        /// </summary>
        public Results( long[] inOuts, Guid instanceId, string errorMsg )
        {
            InOutTimes = inOuts;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
