/*
 * Message that sends one Int64 argument and expects a sequence of CustomView objects in reply. It
 * uses OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllCustomViews
    : WcfMessageLorroRix<Int64, IEnumerable<CustomView>>
{
    #region constructor ==================================================
    public WcfMsgGetAllCustomViews(Int64 args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
