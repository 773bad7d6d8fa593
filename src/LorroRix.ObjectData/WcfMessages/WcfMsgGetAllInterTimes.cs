/*
 * Requests a sequence of InterTime objects. The request passes an Int64 id and a flag marking
 * whether that id is a session id. Propagation is OnlyMe and authorization level is 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllInterTimes
    : WcfMessageLorroRix<WcfMsgGetAllInterTimes.Arguments, IEnumerable<InterTime>>
{
    #region constructor ==================================================
    public WcfMsgGetAllInterTimes(WcfMsgGetAllInterTimes.Arguments args)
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
        /// Id is serialized first and IsSessionId second. The private constructor leaves them at 0
        /// and false, and it is callable only from inside the class.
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
