/*
 * Message that sends a single Int64 and receives a sequence of CustomField objects. It uses
 * propagation OnlyMe and authorization level 0, and it declares nothing beyond its constructor.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllCustomFields
    : WcfMessageLorroRix<Int64, IEnumerable<CustomField>>
{
    #region constructor ==================================================
    public WcfMsgGetAllCustomFields(Int64 args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
