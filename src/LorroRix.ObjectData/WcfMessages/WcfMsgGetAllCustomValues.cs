/*
 * Requests a sequence of CustomValue objects, keyed by both an event id and a session id packed
 * into the nested Arguments contract. The constructor sets OnlyMe propagation and authorization
 * level 0. Unlike the single-Int64 GetAll messages, this one needs two ids, which is why it has an
 * Arguments type of its own.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllCustomValues
    : WcfMessageLorroRix<WcfMsgGetAllCustomValues.Arguments, IEnumerable<CustomValue>>
{
    #region constructor ==================================================
    public WcfMsgGetAllCustomValues(WcfMsgGetAllCustomValues.Arguments args)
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
        public readonly Int64 EventId;

        [DataMember(Order = 2)]
        public readonly Int64 SessionId;

        #region constructor ==================================================
        /// <summary>
        /// EventId is serialized first and SessionId second. With the private constructor, both
        /// stay at 0.
        /// </summary>
        public Arguments(long eventId, long sessionId)
        {
            EventId = eventId;
            SessionId = sessionId;
        }

        private Arguments()
        {
        }
        #endregion
    }
}
