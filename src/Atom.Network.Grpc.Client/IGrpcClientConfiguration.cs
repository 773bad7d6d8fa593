/*
 * Sets and exposes a gRPC client's base server address and port, either generally or per type T,
 * each optionally with a proxy.
 */
using Grpc.Core.Interceptors;
using Atom.Core.Proxy;

namespace Atom.Network.Grpc.Client
{
    public interface IGrpcClientConfiguration
    {
        string BaseAddress { get; }
        int BasePort { get; }

        void SetGrpcClientBaseConfig(string serverAddr, int serverPort, ProxySetting? proxySetting = null);

        void SetGrpcClientConfig<T>(string serverAddr, int serverPort, ProxySetting? proxySetting = null);
    }
}
