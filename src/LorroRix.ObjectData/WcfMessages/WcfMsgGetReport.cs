/*
 * Message that sends a single Int64 and expects one Report back, whereas WcfMsgGetAllReport
 * returns a sequence. It uses OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetReport
    : WcfMessageLorroRix<Int64, Report>
{
    #region constructor ==================================================
    public WcfMsgGetReport(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
