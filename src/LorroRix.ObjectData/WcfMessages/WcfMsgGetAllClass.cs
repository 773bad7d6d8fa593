/*
 * Message that sends one Int64 and expects a sequence of Class objects back. It is set to OnlyMe
 * propagation and authorization level 0, with no nested types of its own.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllClass
    : WcfMessageLorroRix<Int64, IEnumerable<Class>>
{
    #region constructor ==================================================
    public WcfMsgGetAllClass(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
