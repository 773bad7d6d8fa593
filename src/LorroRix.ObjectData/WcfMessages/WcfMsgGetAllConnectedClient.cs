/*
 * Message with no constructor parameter: it always passes the fixed int -1 to the base and expects
 * a ClientInfoList back. It uses OnlyMe propagation with authorization level 2.
 */
using Atom.Network;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllConnectedClient
    : WcfMessageLorroRix<int, ClientInfoList>
{
    #region constructor ==================================================
    public WcfMsgGetAllConnectedClient()
        : base(-1)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides
    #endregion
}
