/*
 * Pairs a subscribed client's info with the writer that broadcast messages for it are pushed into,
 * and tears both down together.
 */
using System.Threading.Channels;

namespace Atom.Network.Grpc.Server.Broadcast
{
    public class BroadcastClientInfo<M> : IDisposable
    {
        public BroadcastClientInfo(Atom.Network.Rpc.ClientInfo clientInfo, ChannelWriter<M> ch)
        {
            ClientInfo = clientInfo;
            Clientchannel = ch;
        }

        public Atom.Network.Rpc.ClientInfo ClientInfo { get; private set; }
        public ChannelWriter<M> Clientchannel { get; private set; }

        public void Dispose()
        {
            Clientchannel?.TryComplete();
            // Clearing it lets senders see a null channel for a disposed client.
            Clientchannel = null;
            ClientInfo?.Dispose();
        }
    }

}
