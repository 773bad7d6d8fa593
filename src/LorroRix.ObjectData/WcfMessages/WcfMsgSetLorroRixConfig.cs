/*
 * Network message whose argument and result are both a LorroRixConfig, sent to all peers and
 * accepted from leader or client.
 */
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgSetLorroRixConfig : WcfMessageLorroRix<LorroRixConfig, LorroRixConfig>
{
    public WcfMsgSetLorroRixConfig(LorroRixConfig args)
        : base(args)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.LeaderOrClient;
    }
}
