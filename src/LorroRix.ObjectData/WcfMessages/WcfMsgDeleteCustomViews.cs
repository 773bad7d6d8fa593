/*
 * Defines a delete message at authorization level 2 for a CustomViewIds array plus an InstanceId.
 * Its Results return an array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteCustomViews : WcfMessageLorroRix<WcfMsgDeleteCustomViews.Arguments, WcfMsgDeleteCustomViews.Results>
{
    public WcfMsgDeleteCustomViews( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )]
        public readonly long[] CustomViewIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        /// <summary>
        /// The parameter is named viewIds but fills CustomViewIds. The field name is what gets
        /// serialized, since DataMember gives no Name.
        /// </summary>
        public Arguments( long[] viewIds, Guid instanceId )
        {
            CustomViewIds = viewIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )]
        public readonly long[] CustomViewIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// No checks are made here: null, empty or mismatched arrays and any ErrorMsg value are
        /// stored exactly as given.
        /// </summary>
        public Results( long[] viewIds, Guid instanceId, string errorMsg )
        {
            CustomViewIds = viewIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
