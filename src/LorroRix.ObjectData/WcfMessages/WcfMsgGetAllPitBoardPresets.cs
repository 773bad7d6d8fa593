/*
 * Message whose constructor takes no value and always sends the int -1, expecting a sequence of
 * PitBoardPreset objects. It uses OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllPitBoardPresets
    : WcfMessageLorroRix<int, IEnumerable<PitBoardPreset>>
{
    #region constructor ==================================================
    public WcfMsgGetAllPitBoardPresets()
        : base(-1)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides
    #endregion
}
