using Atom.Core;
using Atom.Mvp;
using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using LorroRix.Grpc.IService;
using LorroRix.ObjectData;
using System;
using System.Threading.Tasks;

namespace LorroRix.Client.ModelMetier.Service.Grpc
{
    /// <summary>
    /// Représente la logique metier d'authentification coté client.
    /// </summary>
    /// <seealso cref="Atom.Network.Grpc.Client.ClientAuthentificationBase" />
    public class LorroRixClientAuthentication : ClientAuthentificationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LorroRixClientAuthentication"/> class.
        /// </summary>
        public LorroRixClientAuthentication()
        {
        }

        /// <summary>
        /// Authenticates the client.
        /// </summary>
        /// <param name="isLocalMode">if set to <c>true</c> defines if the athentification is for a local service.</param>
        /// <returns>AuthenticationResult.</returns>
        protected override async Task<AuthenticationResult> AuthenticateClient(bool isLocalMode)
        {
            // Local mode resolves the local authentication service; otherwise the unsecured one is
            // used, each looked up by name in the container.
            string securedServive = isLocalMode ? LorroRix.StaticData.LabelComponant.IGrpcClientFactoryLocal : LorroRix.StaticData.LabelComponant.IGrpcClientFactoryRemote;

            // Resolving by name makes the factory choice follow the mode; an unregistered name
            // makes Resolve throw.
            var grpcClient = MvpKernel.GetInstance().Kernel.Resolve<IGrpcClientFactory>(securedServive).GetGrpcClientForService<ICommonGrpcChannel, IAuthentificationService>();
            // ConfigureAwait(false) keeps the continuation off the caller's synchronisation
            // context, so awaiting from the UI thread does not need that thread to resume.
            var result = await grpcClient.LoginAsync(this.ClientCredentials, new ProtoBuf.Grpc.CallContext()).ConfigureAwait(false);
            return result;
        }
    }
}
