/*
 * Message that sends a single Int64 and receives a sequence of Driver objects. It uses propagation
 * OnlyMe and authorization level 0, and it declares no overrides.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllDrivers
    : WcfMessageLorroRix<Int64, IEnumerable<Driver>>
{
    #region constructor ==================================================
    public WcfMsgGetAllDrivers(Int64 args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
