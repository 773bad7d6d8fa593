/*
 * Defines a message that selects a session by id, optionally with a race type, and replies with
 * the session, its stream config, its track, a replayer flag and an error string. The two
 * Arguments constructors differ only in whether RaceType is set. A parameterless message
 * constructor chains to the Arguments constructor with null. An instance built that way still gets
 * None|All propagation and level 0, but it carries no Arguments.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetAutoSession: WcfMessageLorroRix<WcfMsgSetAutoSession.Arguments,WcfMsgSetAutoSession.Results>
    {
        [DataContract]
        public class Arguments
        {
            [DataMember(Order=1)]
            public readonly long SessionId;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            /// <summary>
            /// Stays null when the two-argument constructor is used, so readers must accept a
            /// missing race type.
            /// </summary>
            [DataMember(Order=3)]
            public readonly string RaceType;
            public Arguments (long sessionId, Guid instanceId)
            {
                SessionId=sessionId;
                InstanceId=instanceId;
            }
            /// <summary>
            /// Same as the two-argument form but also sets RaceType; both leave every other field
            /// as passed.
            /// </summary>
            public Arguments (long sessionId, Guid instanceId, string raceType)
            {
                SessionId=sessionId;
                InstanceId=instanceId;
                RaceType=raceType;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly Session Session;
            /// <summary>
            /// Session, its config and its track come back in one reply, so the receiver gets all
            /// three objects together.
            /// </summary>
            [DataMember(Order=2)]
            public readonly DataStreamConfig SessionConfig;
            [DataMember(Order=3)]
            public readonly Track SessionTrack;
            [DataMember(Order=4)]
            public readonly Guid InstanceId;
            [DataMember(Order=5)]
            public readonly bool IsReplayerLogsCall;
            [DataMember(Order=6)]
            public readonly string ErrorMsg;
            /// <summary>
            /// Parameter names differ from the field names (sessionConf, trackSession), but each
            /// maps one to one, in DataMember order.
            /// </summary>
            public Results (Session session, DataStreamConfig sessionConf, Track trackSession, Guid instanceId, bool isReplayerLogsCall, string errorMsg)
            {
                Session=session;
                SessionConfig=sessionConf;
                SessionTrack=trackSession;
                InstanceId=instanceId;
                IsReplayerLogsCall=isReplayerLogsCall;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetAutoSession (WcfMsgSetAutoSession.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
        /// <summary>
        /// For the switch the server makes by itself, which carries only a Result.
        /// </summary>
        public WcfMsgSetAutoSession () : this(null) { }
    }
}
