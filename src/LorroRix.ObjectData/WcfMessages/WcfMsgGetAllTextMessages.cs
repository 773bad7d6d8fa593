/*
 * Message that sends one Int64 argument and expects a sequence of TextMessage objects. It uses
 * OnlyMe propagation and authorization level 0, and it declares nothing beyond its constructor.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllTextMessages
    : WcfMessageLorroRix<Int64, IEnumerable<TextMessage>>
{
    #region constructor ==================================================
    public WcfMsgGetAllTextMessages(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
