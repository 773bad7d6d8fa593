/*
 * Defines a delete message at authorization level 2. Its Arguments hold a DriverIds array and an
 * InstanceId, and its Results hold an array, ErrorMsg and InstanceId, each set once in a
 * constructor.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteDrivers : WcfMessageLorroRix<WcfMsgDeleteDrivers.Arguments, WcfMsgDeleteDrivers.Results>
{
    public WcfMsgDeleteDrivers( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The constructor stores the caller's array reference, so a null or empty array passes
        /// through unchanged and the elements remain mutable.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] DriverIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] driverIds, Guid instanceId )
        {
            DriverIds = driverIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] DriverIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// ErrorMsg is Order 2 although it is the last parameter.
        /// </summary>
        public Results( long[] driverIds, Guid instanceId, string errorMsg )
        {
            DriverIds = driverIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
