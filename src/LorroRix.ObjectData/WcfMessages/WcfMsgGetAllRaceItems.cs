/*
 * Message that sends a single Int64 argument and receives a sequence of RaceItem objects. It is
 * set to OnlyMe propagation and authorization level 0, with no overrides.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllRaceItems
    : WcfMessageLorroRix<Int64, IEnumerable<RaceItem>>
{
    #region constructor ==================================================
    public WcfMsgGetAllRaceItems(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides


    #endregion
}
