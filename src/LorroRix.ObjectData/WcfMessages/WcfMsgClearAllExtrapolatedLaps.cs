/*
 * Parameterless message typed WcfMessageLorroRix<int, bool>; its constructor always passes -1 to
 * the base and sets PropagationType.All with authorization level 0.
 */
using System.Runtime.Serialization;
using Atom.Network;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgClearAllExtrapolatedLaps : WcfMessageLorroRix<int, bool>
{
    public WcfMsgClearAllExtrapolatedLaps( )
        : base( -1 )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }
}
