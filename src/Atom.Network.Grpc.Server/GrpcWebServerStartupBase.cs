/*
 * Base class for the startup of a gRPC server run by the web host builder. It registers code-first
 * gRPC with size limits, gzip responses and the exception interceptor, plus a gRPC health check
 * and optional authentication and authorization. Configure lays out routing, authentication,
 * authorization and endpoints. Derived classes add their RPC services through MapRpcServices and
 * further endpoints through ConfigEndPoints. ConfigureServices must run, with RpcServerConfig set,
 * before the application is built, and Configure runs after.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Components;
using Grpc.AspNetCore.HealthChecks;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Hosting.StaticWebAssets;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.WebEncoders;
using Microsoft.AspNetCore.Authentication;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Rpc;
using Atom.Network.Communication.Rpc;
using ProtoBuf.Grpc.Server;


namespace Atom.Network.Grpc.Server
{
    public abstract class GrpcWebServerStartupBase
    {
        private readonly bool _useAuthentification = false;
        private readonly bool _useAuthorization = false;
        private readonly bool _useCompression = false;
        private readonly bool _useWebAPI = false;
        private readonly bool _useWebApp = false;


        public GrpcWebServerStartupBase(bool useAuthentification, bool useAuthorization)
        {
            _useAuthentification = useAuthentification;
            _useAuthorization = useAuthorization;
        }

        /// <summary>
        /// The constructors chain, so each sets its own flag after the shorter one has run; flags
        /// that aren't passed stay false.
        /// </summary>
        protected GrpcWebServerStartupBase(bool useAuthentification, bool useAuthorization, bool useCompression) : this(useAuthentification, useAuthorization)
        {
            _useCompression = useCompression;
        }

        protected GrpcWebServerStartupBase(bool useAuthentification, bool useAuthorization, bool useCompression, bool useWebAPI, bool useWebApp) : this(useAuthentification, useAuthorization, useCompression)
        {
            _useWebAPI = useWebAPI;
            _useWebApp = useWebApp;
        }

        /// <summary>
        /// Not filled in by this class. A derived class must set it before the gRPC options are
        /// built, because the size limits read it.
        /// </summary>
        public IRpcServerConfiguration RpcServerConfig { get; protected set; }

        public bool UseAuthentification => _useAuthentification;

        public bool UseAuthorization => _useAuthorization;

        public bool UseCompression => _useCompression;

        public bool UseWebAPI => _useWebAPI;
      
        public bool UseWebApp => _useWebApp;

        public virtual string WebRootPath => null;

        public virtual void ConfigureServices(IServiceCollection services)
        {
          
            // Add gRPC services
            services.AddCodeFirstGrpc(options =>
            {
                // Configure the gRPC service options here
                options.EnableDetailedErrors = true;
                // Converts megabytes to bytes: RpcMessageMaxSizeInMo = 4 gives 4 × 1024 × 1024 =
                // 4,194,304 bytes. The same cap applies to sending.
                options.MaxReceiveMessageSize = (RpcServerConfig.RpcMessageMaxSizeInMo * 1024 * 1024);
                options.MaxSendMessageSize = (RpcServerConfig.RpcMessageMaxSizeInMo * 1024 * 1024);
                options.ResponseCompressionAlgorithm = "gzip";
                options.ResponseCompressionLevel = System.IO.Compression.CompressionLevel.Optimal;
                // Every gRPC service gets GrpcServerExceptionInterceptor, which logs exceptions
                // from duplex streaming calls and does not rethrow them.
                options.Interceptors.Add<GrpcServerExceptionInterceptor>();
            });

            // Add a health check for the gRPC server
            services.AddGrpcHealthChecks()
                .AddCheck("CheckServerHealth", () =>
                {
                    // The check has no condition, so it reports healthy whenever the server
                    // answers the health request.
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

        }

        /// <summary>
        /// Order matters. Routing comes first so an endpoint is selected, then authentication sets
        /// the user, then authorization checks that endpoint's policy against the user. Swapping
        /// the two auth steps would check policies against an anonymous user.
        /// </summary>
        public virtual void Configure(WebApplication app, IWebHostEnvironment env)
        {
            // If we're in development mode, route errors to the error handler page
            if (env.IsDevelopment())
            {
                app.UseExceptionHandler("/Error");
            }

            // Add routing to the app
            app.UseRouting();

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

                //  Configure other endpoints
                ConfigEndPoints(endpoints);
            });

        }

        /// <summary>
        /// Called inside UseEndpoints after the RPC services and health check are mapped; by
        /// default it adds nothing.
        /// </summary>
        protected virtual void ConfigEndPoints(IEndpointRouteBuilder endpoints)
        {
            
        }

        /// <summary>
        /// The one required override: each derived startup maps its gRPC service types here.
        /// </summary>
        protected abstract void MapRpcServices(IEndpointRouteBuilder endpoints);

        /// <summary>
        /// Called only when authentication is enabled. An override can return a different
        /// AuthenticationBuilder.
        /// </summary>
        protected virtual AuthenticationBuilder RegisterAuthentification(IServiceCollection services)
        {
            return services.UseTokenAuthentication();
        }

    }
}
