/*
 * Defines a delete message at authorization level 2. Arguments carry a CustomFieldIds array and an
 * InstanceId, and Results send an array back with ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteCustomFields : WcfMessageLorroRix<WcfMsgDeleteCustomFields.Arguments, WcfMsgDeleteCustomFields.Results>
{
    public WcfMsgDeleteCustomFields( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )]
        public readonly long[] CustomFieldIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] customFieldIds, Guid instanceId )
        {
            // The array is stored by reference, not copied, and null is accepted.
            CustomFieldIds = customFieldIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )]
        public readonly long[] CustomFieldIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// The constructor takes instanceId before errorMsg, while DataMember Order puts ErrorMsg
        /// (2) before InstanceId (3). Serialized order follows Order, not parameter position.
        /// </summary>
        public Results( long[] customFieldIds, Guid instanceId, string errorMsg )
        {
            CustomFieldIds = customFieldIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
