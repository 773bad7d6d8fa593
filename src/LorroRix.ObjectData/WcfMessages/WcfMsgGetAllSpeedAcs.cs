/*
 * Requests a sequence of SpeedAc objects for one Int64 id, with a flag saying whether that id is a
 * session id. The constructor sets OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllSpeedAcs
    : WcfMessageLorroRix<WcfMsgGetAllSpeedAcs.Arguments, IEnumerable<SpeedAc>>
{
    #region constructor ==================================================
    public WcfMsgGetAllSpeedAcs(WcfMsgGetAllSpeedAcs.Arguments args)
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
        /// Id is serialized before IsSessionId. The private constructor leaves Id at 0 and the flag
        /// false, and only code inside the class can reach it.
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
