/*
 * Message that sends an array of client Guids and expects a ClientInfoList back. It uses
 * propagation OnlyMe and authorization level 2, and it adds no nested types or overrides.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDisconnectClients
    : WcfMessageLorroRix<Guid[], ClientInfoList>
{
    #region constructor ==================================================
    public WcfMsgDisconnectClients(Guid[] args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides



    #endregion
}
