/*
 * Defines an event-copy message and its two payload types. Arguments holds the event id, a
 * WithSessions flag and an InstanceId. Results holds an Event, a Track, an InstanceId and
 * ErrorMsg. Each payload is filled once by its public constructor, and only its readonly
 * DataMember fields are serialized, in the listed Order.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgCopyEvent : WcfMessageLorroRix<WcfMsgCopyEvent.Arguments, WcfMsgCopyEvent.Results>
{
    public WcfMsgCopyEvent( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long EventId;

        [DataMember( Order = 2 )] public readonly bool WithSessions;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        public Arguments( long eventId, bool withSessions, Guid instanceId )
        {
            EventId = eventId;
            WithSessions = withSessions;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Private, so outside code must supply all three values through the public constructor.
        /// </summary>
        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly Event Event;

        [DataMember( Order = 2 )] public readonly Track Track;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        [DataMember( Order = 4 )] public readonly string ErrorMsg;

        public Results( Event @event, Track track, Guid instanceId, string errorMsg )
        {
            Event = @event;
            Track = track;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
