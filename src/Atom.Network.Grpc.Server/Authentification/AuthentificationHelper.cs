using ProtoBuf.Grpc;
using Grpc.Core;

namespace Atom.Network.Grpc.Server.Authentification
{
    public static class AuthentificationHelper
    {
        // helper accesseur au token depuis les en-têtes de la requête.
        public static string GetHeaderTokenId(this CallContext context)
        {
            // Clients send their session token in the AuthToken request header. If the header is
            // missing, the call fails with Unauthenticated.
            var token = context.RequestHeaders.Get("AuthToken");
            if (token != null)
                return token.Value;

            throw new RpcException(new Status(StatusCode.Unauthenticated, "Invalid token."));
        }
    }
}
