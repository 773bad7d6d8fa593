/*
 * Message whose constructor takes nothing and always sends the int -1, expecting a Track array
 * rather than a sequence. It uses OnlyMe propagation and level 0.
 */
using Atom.Network;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllTracks
    : WcfMessageLorroRix<int, Track[]>
{
    #region constructor ==================================================
    public WcfMsgGetAllTracks()
        : base(-1)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides


    #endregion
}
