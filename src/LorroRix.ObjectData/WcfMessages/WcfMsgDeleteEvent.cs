/*
 * Defines a delete message at authorization level 2. Unlike the array-based delete messages, it
 * carries a single long EventId with an InstanceId and returns it with ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteEvent : WcfMessageLorroRix<WcfMsgDeleteEvent.Arguments, WcfMsgDeleteEvent.Results>
{
    public WcfMsgDeleteEvent( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long EventId;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        /// <summary>
        /// The parameter ev fills EventId. The private constructor leaves it at 0.
        /// </summary>
        public Arguments( long ev, Guid instanceId )
        {
            EventId = ev;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long EventId;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Serialization order is EventId, ErrorMsg, InstanceId, set by Order rather than by this
        /// parameter list.
        /// </summary>
        public Results( long ev, Guid instanceId, string errorMsg )
        {
            EventId = ev;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
