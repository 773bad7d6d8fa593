/*
 * Message that sends a single Int64 and expects one DataStreamConfig object back. It uses
 * propagation OnlyMe and authorization level 0, and it declares no nested types.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetDataStreamConfig
    : WcfMessageLorroRix<Int64, DataStreamConfig>
{
    #region constructor ==================================================
    public WcfMsgGetDataStreamConfig(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
