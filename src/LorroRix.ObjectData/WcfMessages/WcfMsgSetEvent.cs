/*
 * Defines a message that sends an Event with an optional track id and an AdjustSessionsDates flag.
 * The reply returns the event, a track, a default class, a deleted track id, the sessions updated
 * and an error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetEvent: WcfMessageLorroRix<WcfMsgSetEvent.Arguments,WcfMsgSetEvent.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            [DataMember(Order=1)]
            public readonly Event Event;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            /// <summary>
            /// Nullable, so a request may leave the track id unset; null is a valid value here and
            /// is serialized as such.
            /// </summary>
            [DataMember(Order=3)]
            public readonly Nullable<long> TrackId;
            [DataMember(Order=4)]
            public readonly bool AdjustSessionsDates;
            /// <summary>
            /// The constructor takes trackId and adjustSessionsDates before instanceId, yet
            /// InstanceId is Order 2 on the wire.
            /// </summary>
            public Arguments (Event ev, Nullable<long> trackId, bool adjustSessionsDates, Guid instanceId)
            {
                Event=ev;
                TrackId=trackId;
                InstanceId=instanceId;
                AdjustSessionsDates=adjustSessionsDates;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly Event Event;
            [DataMember(Order=2)]
            public readonly Track Track;
            [DataMember(Order=3)]
            public readonly Class DefaultClass;
            /// <summary>
            /// A plain long, not nullable like the request's TrackId; the field name differs from
            /// the constructor parameter deletedTrackId.
            /// </summary>
            [DataMember(Order=4)]
            public readonly long DeleteTrackId;
            [DataMember(Order=5)]
            public readonly Guid InstanceId;
            [DataMember(Order=6)]
            public readonly string ErrorMsg;
            [DataMember(Order=7)]
            public readonly IEnumerable<Session> SessionsUpdated; //utile pour adjustsesssionsDate=true
            /// <summary>
            /// Parameter order differs from Order: sessionsUpdated is fifth here but Order 7, while
            /// instanceId and errorMsg are Orders 5 and 6.
            /// </summary>
            public Results (Event ev, Track track, Class defaultClass, long deletedTrackId, IEnumerable<Session> sessionsUpdated, Guid instanceId, string errorMsg)
            {
                Event=ev;
                Track=track;
                DefaultClass=defaultClass;
                DeleteTrackId=deletedTrackId;
                SessionsUpdated=sessionsUpdated;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetEvent (WcfMsgSetEvent.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
