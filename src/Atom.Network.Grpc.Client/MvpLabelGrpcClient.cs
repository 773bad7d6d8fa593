/*
 * Holds string constants naming the gRPC client factory, configuration and authentication, used as
 * lookup labels.
 */
namespace Atom.Network.Grpc.Client
{
    public static class MvpLabelGrpcClient
    {
        public const string AtomGrpcClientFactory = "AtomGrpcClientFactory";
        public const string AtomGrpcClientConfiguration = "AtomGrpcClientConfiguration";
        public const string AtomGrpcClientAuthentification = "AtomGrpcClientAuthentification";
    }
}
