/*
 * Host builder that adds nothing to AspNetHostBuilderBase. It passes the RPC server configuration,
 * a Windsor service provider factory and the argument array straight to the base.
 */
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server;
using Castle.Windsor;
using Microsoft.Extensions.DependencyInjection;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class GrpcAspNetHostBuilder : AspNetHostBuilderBase
    {
        public GrpcAspNetHostBuilder(IRpcServerConfiguration rpcConfig, IServiceProviderFactory<IWindsorContainer> serviceProviderFactory, string[] args)
            : base(rpcConfig, serviceProviderFactory, args)
        {
        }
    }

}
