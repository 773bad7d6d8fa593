/*
 * Message that sends one Int64 and receives a single Track. It uses propagation OnlyMe and
 * authorization level 0, and it declares no overrides or nested types.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetEventTrack
    : WcfMessageLorroRix<Int64, Track>
{
    #region constructor ==================================================
    public WcfMsgGetEventTrack(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
