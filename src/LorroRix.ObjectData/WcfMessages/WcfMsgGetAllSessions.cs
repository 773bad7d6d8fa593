/*
 * Message that sends a single Int64 and receives a sequence of Session objects. It uses
 * propagation OnlyMe and authorization level 0, and it declares no overrides or nested types.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllSessions
    : WcfMessageLorroRix<Int64, IEnumerable<Session>>
{
    #region constructor ==================================================
    public WcfMsgGetAllSessions(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides


    #endregion
}
