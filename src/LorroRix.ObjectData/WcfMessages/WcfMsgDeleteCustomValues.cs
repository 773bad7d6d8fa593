/*
 * Defines a level-2 delete message. Its Arguments hold a CustomValueIds array with an InstanceId,
 * and its Results return an array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteCustomValues : WcfMessageLorroRix<WcfMsgDeleteCustomValues.Arguments, WcfMsgDeleteCustomValues.Results>
{
    public WcfMsgDeleteCustomValues( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// Only the array reference is readonly. Its elements stay writable, and the constructor
        /// keeps the caller's array rather than a copy.
        /// </summary>
        [DataMember( Order = 1 )]
        public readonly long[] CustomValueIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] customValueIds, Guid instanceId )
        {
            CustomValueIds = customValueIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )]
        public readonly long[] CustomValueIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Values come in as ids, instanceId, errorMsg, but ErrorMsg is serialized second and
        /// InstanceId third.
        /// </summary>
        public Results( long[] customValueIds, Guid instanceId, string errorMsg )
        {
            CustomValueIds = customValueIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
