/*
 * Message that always sends the long -1L, since its constructor takes none, and expects a sequence
 * of Report objects. It uses OnlyMe propagation and authorization level 0.
 */
using Atom.Network;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllReport
    : WcfMessageLorroRix<long, IEnumerable<Report>>
{
    #region constructor ==================================================
    public WcfMsgGetAllReport()
        : base(-1L)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides


    #endregion
}
