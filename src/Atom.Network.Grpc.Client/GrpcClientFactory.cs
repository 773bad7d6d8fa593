using Grpc.Core;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Client;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Factory class to create Grpc client
    /// </summary>
    public class GrpcClientFactory : IGrpcClientFactory
    {
        private readonly GrpcClientChannelManager _channelManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public GrpcClientFactory(GrpcClientChannelManager channelManager)
        {
            _channelManager = channelManager;
        }

        /// <summary>
        /// Create gRpc client from the channel. The client is not disposable, the channel manager give a channel that will be removed and disposed
        /// </summary>
        /// <typeparam name="TCh"></typeparam>
        /// <typeparam name="TServ"></typeparam>
        /// <returns></returns>
        public TServ GetGrpcClientForService<TCh, TServ>() where TCh : class where TServ : class
        {
            // The channel is looked up by TCh, so several services can share one channel
            // registered under another type.
            return ProtoBuf.Grpc.Client.GrpcClientFactory.CreateGrpcService<TServ>(_channelManager.GetChannel<TCh>());
        }

        /// <summary>
        /// Create gRpc client from the channel. The client is not disposable, the channel manager give a channel that will be removed and disposed
        /// </summary>
        /// <typeparam name="TServ"></typeparam>
        /// <returns></returns>
        public TServ GetGrpcClientForService<TServ>() where TServ : class
        {
            // Requires a channel created under the service type itself, or GetChannel throws
            // ArgumentException.
            return ProtoBuf.Grpc.Client.GrpcClientFactory.CreateGrpcService<TServ>(_channelManager.GetChannel<TServ>());
        }
    }
}
