/*
 * Requests the lap times of one car within one session. The request carries CarId and SessionId,
 * and the reply carries the same two ids followed by a LapTime sequence. Unlike
 * WcfMsgGetAllLapTimes, the reply is a Results type rather than the bare sequence, so each list
 * arrives labelled with the car and session it belongs to. The constructor sets OnlyMe propagation
 * and authorization level 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllLapTimesByCarAndSession
    : WcfMessageLorroRix<WcfMsgGetAllLapTimesByCarAndSession.Arguments, WcfMsgGetAllLapTimesByCarAndSession.Results>
{
    #region constructor ==================================================
    public WcfMsgGetAllLapTimesByCarAndSession(WcfMsgGetAllLapTimesByCarAndSession.Arguments args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides
    #endregion

    [DataContract]
    public class Arguments
    {

        [DataMember(Order = 1)]
        public readonly Int64 CarId;

        [DataMember(Order = 2)]
        public readonly Int64 SessionId;

        #region constructor ==================================================
        public Arguments(long carId, long sessionId)
        {
            CarId = carId;
            SessionId = sessionId;
        }

        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly Int64 CarId; 

        [DataMember(Order = 2)]
        public readonly Int64 SessionId;

        [DataMember(Order = 3)]
        public readonly IEnumerable<LapTime> LapTimes;

        #region constructor ==================================================
        /// <summary>
        /// CarId and SessionId are echoed back in the same order as in Arguments. LapTimes is
        /// stored by reference, with no copy.
        /// </summary>
        public Results(long carId, long sessionId, IEnumerable<LapTime> lapTimes)
        {
            CarId = carId;
            SessionId = sessionId;
            LapTimes = lapTimes;
        }

        private Results()
        { }
        #endregion
    }

}
