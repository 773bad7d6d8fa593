/*
 * Defines a session-copy message, sent with PropagationType.All at authorization level 0, and its
 * two payload types. Arguments carries only a session id and an InstanceId. Results returns the
 * Session with its DataStreamConfig and Track, plus an InstanceId and ErrorMsg, each set once in
 * the constructor.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgCopySession : WcfMessageLorroRix<WcfMsgCopySession.Arguments, WcfMsgCopySession.Results>
{
    public WcfMsgCopySession( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long SessionId;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long sessionId, Guid instanceId )
        {
            SessionId = sessionId;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly Session Session;

        [DataMember( Order = 2 )] public readonly DataStreamConfig SessionConfig;

        [DataMember( Order = 3 )] public readonly Track SessionTrack;

        [DataMember( Order = 4 )] public readonly Guid InstanceId;

        [DataMember( Order = 5 )] public readonly string ErrorMsg;

        /// <summary>
        /// Parameter names differ from the fields: sessionConf fills SessionConfig and trackSession
        /// fills SessionTrack. The parameter order still matches DataMember Order 1 to 5.
        /// </summary>
        public Results(
            Session session,
            DataStreamConfig sessionConf,
            Track trackSession,
            Guid instanceId,
            string errorMsg )
        {
            Session = session;
            SessionConfig = sessionConf;
            SessionTrack = trackSession;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
