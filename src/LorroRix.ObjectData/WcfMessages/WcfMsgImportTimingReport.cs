/*
 * Defines the request and reply for one batch of imported timing data for a car and session, made
 * of lap, intermediate, speed and in/out time arrays. A caller builds an Arguments and passes it
 * to the constructor together with the batch counters, and the base class carries the Arguments.
 * Results hold the same arrays plus an error string. Both payload classes carry TotalNbMessage and
 * CurrentMessage on the wire. The constructor keeps its own copy of the counters only to build the
 * progress text returned by Name.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgImportTimingReport: WcfMessageLorroRix<WcfMsgImportTimingReport.Arguments,WcfMsgImportTimingReport.Results>
    {
        /// <summary>
        /// Not marked DataMember, so DataContract serialization leaves it out of the message; only
        /// the instance built by this constructor has it set for Name.
        /// </summary>
        private int _nbMessages;
        private int _currentMessage;
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// Order fixes each member's position in the serialized form, so sender and receiver
            /// need the same numbers, and inserting or renumbering a member changes the wire
            /// layout.
            /// </summary>
            [DataMember(Order=1)]
            public readonly System.Guid InstanceId;
            [DataMember(Order=2)]
            public readonly long CarId;
            [DataMember(Order=3)]
            public readonly long SessionId;
            [DataMember (Order=4)]
            public readonly LapTime[] LapTimes;
            [DataMember (Order=5)]
            public readonly InterTime[] InterTimes;
            [DataMember (Order=6)]
            public readonly SpeedAc[] SpeedAcs;
            [DataMember (Order=7)]
            public readonly InOutTime[] InOutTimes;
            /// <summary>
            /// These counters travel inside the payload; the message constructor receives its own
            /// nbMessage and currentMessage, and Name reads those rather than these.
            /// </summary>
            [DataMember(Order=8)]
            public readonly int TotalNbMessage;
            [DataMember(Order=9)]
            public readonly int CurrentMessage;
            /// <summary>
            /// Stores every array as given, with no copy or null check, so a null array is sent as
            /// null.
            /// </summary>
            public Arguments (System.Guid instanceId, long carId, long sessionId, LapTime[] lapTimes, InterTime[] interTimes, SpeedAc[] speedAcs, InOutTime[] inOutTimes,
                int nbMsg, int currentMsg)
            {
                InstanceId=instanceId;
                CarId=carId;
                SessionId=sessionId;
                LapTimes=lapTimes;
                InterTimes=interTimes;
                SpeedAcs=speedAcs;
                InOutTimes=inOutTimes;
                TotalNbMessage=nbMsg;
               CurrentMessage=currentMsg;
            }
            /// <summary>
            /// Private, so other code has to supply every field through the public constructor.
            /// </summary>
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly System.Guid InstanceId;
            [DataMember (Order=2)]
            public readonly long CarId;
            [DataMember(Order=3)]
            public readonly long SessionId;
            [DataMember(Order=4)]
            public readonly LapTime[] LapTimes;
            [DataMember(Order=5)]
            public readonly InterTime[] InterTimes;
            [DataMember(Order=6)]
            public readonly SpeedAc[] SpeedAcs;
            [DataMember(Order=7)]
            public readonly InOutTime[] InOutTimes;
            /// <summary>
            /// ErrorMsg takes Order 8 here, which moves the counters to 9 and 10, so Results and
            /// Arguments do not share one numbering.
            /// </summary>
            [DataMember(Order=8)]
            public readonly string ErrorMsg;
            [DataMember(Order=9)]
            public readonly int TotalNbMessage;
            [DataMember(Order=10)]
            public readonly int CurrentMessage;
            public Results (System.Guid instanceId, long carId, long sessionId, LapTime[] lapTimes, InterTime[] interTimes, SpeedAc[] speedAcs, InOutTime[] inOutTimes, string err,
                int nbMsg, int currentMsg)
            {
                InstanceId=instanceId;
                CarId=carId;
                SessionId=sessionId;
                LapTimes=lapTimes;
                InterTimes=interTimes;
                SpeedAcs=speedAcs;
                InOutTimes=inOutTimes;
                ErrorMsg=err;
                TotalNbMessage=nbMsg;
                CurrentMessage=currentMsg;
            }
            private Results()
            { }
        }
        public WcfMsgImportTimingReport (WcfMsgImportTimingReport.Arguments arg, int nbMessage, int currentMessage) : base(arg)
        {
            // Both settings are applied in the constructor, so every instance has them before it
            // is sent.
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=2;
            _nbMessages=nbMessage;
            _currentMessage=currentMessage;
        }
        public override string Name
        {
            // For example, currentMessage 3 and nbMessage 10 give "Importing data : 3/10".
            get
            { return string.Format ("Importing data : {0}/{1}", _currentMessage, _nbMessages); }
        }
    }
}
