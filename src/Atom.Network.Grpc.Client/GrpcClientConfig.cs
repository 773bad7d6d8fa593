/*
 * Holds a server address, port and proxy setting for a gRPC client; the constructor sets all
 * three, and each stays writable afterwards.
 */
using Atom.Mvp;
using System.Reflection.Metadata.Ecma335;
using Atom.Core.Proxy;

namespace Atom.Network.Grpc.Client
{
    public sealed class GrpcClientConfig
    {
        public GrpcClientConfig(string serverAddress, int serverPort, ProxySetting proxySetting)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            ProxySetting = proxySetting;
        }

        public string ServerAddress { get; set; }
        public int ServerPort { get; set; }
        public ProxySetting ProxySetting { get; set; }

    }
}
