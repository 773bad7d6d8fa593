/*
 * Login endpoint open to anonymous callers. It passes the credentials to the authentication
 * service and, on success, returns the token id that service issues; on failure the result carries
 * the error message and no token. Disconnect removes the token by client id and returns the
 * service's result as a completed task.
 */
using Microsoft.AspNetCore.Authorization;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Rpc;
using ProtoBuf.Grpc;
using LorroRix.Grpc.IService;
using System.Threading.Tasks;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServiceLogin : IAuthentificationService
    {
        private readonly IAuthentService _authentService;

        public ServiceLogin(IAuthentService authentService)
        {
            _authentService = authentService;
        }

        [AllowAnonymous]
        public Task<AuthenticationResult> LoginAsync(ClientCredentials user, CallContext context = default)
        {
            var authentResult = _authentService.Authenticate(user, out string tokenId, true, "TokenAuthenticationHandler");
            return authentResult.IsSuccess
                ? Task.FromResult(new AuthenticationResult(null, user, tokenId))
                : Task.FromResult(new AuthenticationResult(authentResult.ErrorMsg, user));
        }

        public Task DisconnectAsync(ClientCredentials user, CallContext context = default)
        {
            return Task.FromResult(_authentService.RemoveTokenByClientId(user.IdClient));
        }
    }
}
