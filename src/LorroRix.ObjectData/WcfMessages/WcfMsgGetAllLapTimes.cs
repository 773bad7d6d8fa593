/*
 * Message that requests a sequence of LapTime objects for an Int64 id, together with a flag saying
 * whether the id is a session id. It uses OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllLapTimes
    : WcfMessageLorroRix<WcfMsgGetAllLapTimes.Arguments, IEnumerable<LapTime>>
{
    #region constructor ==================================================
    public WcfMsgGetAllLapTimes(WcfMsgGetAllLapTimes.Arguments args)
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
        /// The flag decides how Id is to be read, so both values must be set together; the private
        /// constructor leaves them at 0 and false.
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
