/*
 * Arguments carries one session id, and Results pairs that id with the LapExtrapolated entries
 * computed for it. Both nested types are data contracts whose Order numbers fix the wire layout.
 * The base constructor receives the Arguments instance first, and propagation and authorization
 * are set after it returns.
 */
using Atom.Network;
using LorroRix.ObjectData.Calculation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Fetches extrapolated laps for one session. The reply goes only to the requester.
/// </summary>
[DataContract]
public class WcfMsgGetExtrapolatedLaps
    : WcfMessageLorroRix<WcfMsgGetExtrapolatedLaps.Arguments, WcfMsgGetExtrapolatedLaps.Results>
{
    #region constructor ==================================================
    public WcfMsgGetExtrapolatedLaps(WcfMsgGetExtrapolatedLaps.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        // Level 0 matches the other read queries; deletes, client listing and import ask for 2.
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides



    #endregion

    [DataContract]
    public class Arguments
    {

        [DataMember(Order = 1)]
        public readonly Int64 SessionId;

        #region constructor ==================================================
        public Arguments(long sessionId)
        {
            SessionId = sessionId;
        }

        /// <summary>
        /// The parameterless constructor is for the serializer; callers outside the class must use
        /// the public one.
        /// </summary>
        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        /// <summary>
        /// The session id is echoed so the reply can be matched to its request.
        /// </summary>
        [DataMember(Order = 1)]
        public readonly Int64 SessionId;

        /// <summary>
        /// This is a lazy sequence, so any deferred query in it is enumerated only when the reply
        /// is serialized.
        /// </summary>
        [DataMember(Order = 2)]
        public readonly IEnumerable<LapExtrapolated> ExtrapolatedLaps;

        #region constructor ==================================================
        public Results(long sessionId, IEnumerable<LapExtrapolated> extrapolatedLaps)
        {
            SessionId = sessionId;
            ExtrapolatedLaps = extrapolatedLaps;
        }

        private Results()
        { }
        #endregion
    }

}
