/*
 * Message whose constructor takes no value and always sends the int -1, expecting one
 * LorroRixConfig in reply. It uses OnlyMe propagation and level 0.
 */
using Atom.Network;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetLorroRixConfig
    : WcfMessageLorroRix<int, LorroRixConfig>
{
    #region constructor ==================================================
    public WcfMsgGetLorroRixConfig()
        : base(-1)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
