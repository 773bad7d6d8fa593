/*
 * Message that sends one Int64 and expects a sequence of RaceMessage objects in reply. It uses
 * propagation OnlyMe and authorization level 0, and it adds nothing else.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllRaceMessages
    : WcfMessageLorroRix<Int64, IEnumerable<RaceMessage>>
{
    #region constructor ==================================================
    public WcfMsgGetAllRaceMessages(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
