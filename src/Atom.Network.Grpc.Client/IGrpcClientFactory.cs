/*
 * Supplies gRPC client objects for a service type TServ, optionally paired with a second type TCh.
 */
using Grpc.Net.Client;
using Atom.Core.Proxy;

namespace Atom.Network.Grpc.Client
{
    public interface IGrpcClientFactory
    {
        TServ GetGrpcClientForService<TCh, TServ>()
            where TCh : class
            where TServ : class;

        TServ GetGrpcClientForService<TServ>()
            where TServ : class;
    }
}
