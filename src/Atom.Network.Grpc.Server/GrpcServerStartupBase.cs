using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server.Authentification;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Grpc.Core;
using Grpc.AspNetCore.HealthChecks;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using ProtoBuf.Grpc.Server;

namespace Atom.Network.Grpc.Server
{
    /// <summary>
    /// Base startup for the generic host: registers code-first gRPC, health checks and optional
    /// authentication and authorization.
    /// </summary>
    public abstract class GrpcServerStartupBase
    {
        private readonly bool _useAuthentification = false;
        private readonly bool _useAuthorization = false;
        private readonly bool _useCompression = false;
        private readonly bool _useWebAPI = false;


        public GrpcServerStartupBase(bool useAuthentification, bool useAuthorization)
        {
            _useAuthentification = useAuthentification;
            _useAuthorization = useAuthorization;
        }

        protected GrpcServerStartupBase(bool useAuthentification, bool useAuthorization, bool useCompression) : this(useAuthentification, useAuthorization)
        {
            _useCompression = useCompression;
        }

        protected GrpcServerStartupBase(bool useAuthentification, bool useAuthorization, bool useCompression, bool useWebAPI) : this(useAuthentification, useAuthorization, useCompression)
        {
            _useWebAPI = useWebAPI;
        }

        /// <summary>
        /// Set by the derived class, or else taken from the configuration the host builder
        /// registered, when ConfigureServices runs, since the message size limits read it.
        /// </summary>
        public IRpcServerConfiguration RpcServerConfig { get; protected set; }

        public bool UseAuthentification => _useAuthentification;

        public bool UseAuthorization => _useAuthorization;

        public bool UseCompression => _useCompression;

        public bool UseWebAPI => _useWebAPI;

        public virtual void ConfigureServices(IServiceCollection services)
        {
            RpcServerConfig ??= services.FirstOrDefault(d => d.ServiceType == typeof(IRpcServerConfiguration))?.ImplementationInstance as IRpcServerConfiguration;

            // Add gRPC services
            services.AddCodeFirstGrpc(options =>
            {
                // Configure the gRPC service options here
                options.EnableDetailedErrors = true;
                // Size is given in megabytes: 4 gives 4 * 1024 * 1024 = 4194304 bytes. Values of
                // 2048 or more overflow int.
                options.MaxReceiveMessageSize = (RpcServerConfig.RpcMessageMaxSizeInMo * 1024 * 1024);
                options.MaxSendMessageSize = (RpcServerConfig.RpcMessageMaxSizeInMo * 1024 * 1024);
                // Responses are gzip compressed whatever UseCompression says.
                options.ResponseCompressionAlgorithm = "gzip";
                options.ResponseCompressionLevel = System.IO.Compression.CompressionLevel.Optimal;
                options.Interceptors.Add<GrpcServerExceptionInterceptor>();
            });

            // Add a health check for the gRPC server
            services.AddGrpcHealthChecks()
                .AddCheck("CheckServerHealth", () =>
                {
                    // Always healthy; it only shows that the process answers.
                    return HealthCheckResult.Healthy();
                });

            // Add authentication services if enabled
            if (_useAuthentification)
            {
                // Add authentication  services
                RegisterAuthentification(services);
            }

            // Add authorization services if enabled
            if (_useAuthorization)
            {
               services.AddAuthorization();
            }

            //  Register service
            RegisterService(services);
        }

        /// <summary>
        /// Middleware order matters: authentication and authorization must sit between UseRouting
        /// and UseEndpoints to see the matched endpoint.
        /// </summary>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // If we're in development mode, configure the app to show detailed error messages
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Add routing to the app
            app.UseRouting();

            // Add other middleware that comes after routing (ex. authentication)
            ConfigureMiddlewares(app, env);

            // Add authentication middlewares if enabled
            if (_useAuthentification)
            {
                // Add authentication to our pipe
                app.UseAuthentication();
            }

            // Add authorization middlewares if enabled
            if (_useAuthorization)
            {
                // Add authorization to our pipe
                app.UseAuthorization();
            }

            // Configure the endpoints that our server will respond to
            app.UseEndpoints(endpoints =>
            {
                // Map gRPC services
                MapRpcServices(endpoints);

                //  Map  health check service
                endpoints.MapGrpcHealthChecksService().AllowAnonymous();

                // Map default endpoint that serve as a message for non-gRPC requests
                endpoints.MapGet("/", () => "Communication with gRPC endpoints must be made through a gRPC client. To learn how to create a client, visit: https://go.microsoft.com/fwlink/?linkid=2086909");
             
            });
        }

        protected abstract void MapRpcServices(IEndpointRouteBuilder endpoints);

        protected virtual AuthenticationBuilder RegisterAuthentification(IServiceCollection services)
        {
            // Add authentication services
            return services.UseTokenAuthentication();
        }

        protected virtual void RegisterService(IServiceCollection services)
        {
        }

        protected virtual void ConfigureMiddlewares(IApplicationBuilder app, IWebHostEnvironment env)
        {
        }
    }

}
