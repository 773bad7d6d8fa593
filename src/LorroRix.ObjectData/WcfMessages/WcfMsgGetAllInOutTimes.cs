/*
 * Requests a sequence of InOutTime objects for one id, with a flag telling whether that id is a
 * session id. The constructor sets OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllInOutTimes
    : WcfMessageLorroRix<WcfMsgGetAllInOutTimes.Arguments, IEnumerable<InOutTime>>
{
    #region constructor ==================================================
    public WcfMsgGetAllInOutTimes(WcfMsgGetAllInOutTimes.Arguments args)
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
        public readonly Int64 Id;

        [DataMember(Order = 2)]
        public readonly bool IsSessionId;

        #region constructor ==================================================
        /// <summary>
        /// One Int64 plus the IsSessionId flag lets a single field stand for two kinds of id. With
        /// the private constructor, Id stays 0 and the flag stays false.
        /// </summary>
        public Arguments(Int64 id, bool isSessionId)
        {
            Id = id;
            IsSessionId = isSessionId;
        }

        private Arguments()
        {
        }
        #endregion
    }
}
