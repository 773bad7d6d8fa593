/*
 * Defines a delete message at authorization level 2. Arguments wrap a LapTimes long array and an
 * InstanceId, and Results wrap the array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteLapTimes : WcfMessageLorroRix<WcfMsgDeleteLapTimes.Arguments, WcfMsgDeleteLapTimes.Results>
{
    public WcfMsgDeleteLapTimes( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// readonly guards only the reference. The array itself is the caller's and is neither
        /// copied nor checked for null or duplicates.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] LapTimes;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] lapTimes, Guid instanceId )
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] LapTimes;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// ErrorMsg is passed last here but serialized second, before InstanceId, because of its
        /// DataMember Order.
        /// </summary>
        public Results( long[] lapTimes, Guid instanceId, string errorMsg )
        {
            LapTimes = lapTimes;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
