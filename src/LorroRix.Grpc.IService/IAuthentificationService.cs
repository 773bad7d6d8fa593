/*
 * Declares a protobuf-net code-first gRPC contract for logging in with client credentials and
 * disconnecting them.
 */
using Atom.Network.Rpc;
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;

namespace LorroRix.Grpc.IService
{
    [ServiceContract]
    public interface IAuthentificationService
    {
        [OperationContract]
        Task<AuthenticationResult> LoginAsync(ClientCredentials user, CallContext context = default);

        [OperationContract]
        Task DisconnectAsync(ClientCredentials user, CallContext context = default);
    }
}
