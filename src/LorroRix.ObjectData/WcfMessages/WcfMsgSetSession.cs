/*
 * Network message that sends one Session with the sender's InstanceId and is answered with the
 * session, an optional Track, a deleted-track id and an error message; only the leader may send
 * it, and it goes to all peers.
 */
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgSetSession : WcfMessageLorroRix<WcfMsgSetSession.Arguments, WcfMsgSetSession.Results>
{
    public WcfMsgSetSession(WcfMsgSetSession.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set Session
        /// </summary>
        [DataMember(Order = 1)] public readonly Session Session;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(Session session, Guid instanceId)
        {
            Session = session;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// ErrorMsg sits at Order 5, after the track fields, not in the Order 3 slot it holds in
    /// sibling messages.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get Session.
        /// </summary>
        [DataMember(Order = 1)] public readonly Session Session;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        [DataMember(Order = 3)] public readonly Track TrackSession;

        [DataMember(Order = 4)] public readonly long DeletedTrackId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 5)] public readonly string ErrorMsg;

        /// <summary>
        /// The optional parameters default to null, 0 and null: new Results(session, id) gives
        /// TrackSession null, DeletedTrackId 0 and ErrorMsg null, so setting only an error needs a
        /// named errorMsg argument or explicit track values.
        /// </summary>
        public Results(Session session, Guid instanceId, Track trackSession = null, long deletedTrackId = 0, string errorMsg = null)
        {
            Session = session;
            InstanceId = instanceId;
            TrackSession = trackSession;
            DeletedTrackId = deletedTrackId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
