/*
 * Message whose constructor takes nothing and always passes the int -1 to the base, expecting a
 * sequence of Event objects. It uses OnlyMe propagation and level 0.
 */
using Atom.Network;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllEvents
    : WcfMessageLorroRix<int, IEnumerable<Event>>
{
    #region constructor ==================================================
    public WcfMsgGetAllEvents()
        : base(-1)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
