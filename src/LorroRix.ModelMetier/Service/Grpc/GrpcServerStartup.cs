/*
 * Startup for the gRPC host that maps the login, duplex-message and server-info services as
 * endpoints and adds nothing to the service collection.
 */
using Atom.Network.Grpc.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class GrpcServerStartup : GrpcServerStartupBase
    {
        public GrpcServerStartup() : base(true, true) { }

        protected override void MapRpcServices(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGrpcService<ServiceLogin>();
            endpoints.MapGrpcService<ServiceGrpcDuplex>();
            endpoints.MapGrpcService<ServiceServerInfo>();
        }

        /// <summary>
        /// Left empty, so no services are registered here.
        /// </summary>
        protected override void RegisterService(IServiceCollection services)
        {
        }
    }

}
