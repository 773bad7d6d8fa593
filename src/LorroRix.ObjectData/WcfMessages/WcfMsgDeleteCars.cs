/*
 * Defines a delete message at authorization level 2. Its Arguments carry a CarIds array and an
 * InstanceId, and its Results return the array with an ErrorMsg and an InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteCars : WcfMessageLorroRix<WcfMsgDeleteCars.Arguments, WcfMsgDeleteCars.Results>
{
    public WcfMsgDeleteCars( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// readonly fixes only the array reference. The constructor stores the caller's array as
        /// is, so later changes to its elements show through, and null is accepted.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] CarIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] carIds, Guid instanceId )
        {
            CarIds = carIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] CarIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        public Results( long[] carIds, Guid instanceId, string errorMsg )
        {
            CarIds = carIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
