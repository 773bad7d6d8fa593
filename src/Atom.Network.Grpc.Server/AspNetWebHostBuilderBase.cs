/*
 * Builds a minimal-hosting WebApplication on Kestrel with the same limits, port and HTTPS or
 * HTTP/2 choice as the generic host builder, resolving services through the Windsor service
 * provider factory. When a GrpcWebServerStartupBase is given, it registers its services inside
 * CreateHostBuilder and then configures the built application's pipeline in Run or RunAsync. Run
 * blocks until shutdown. RunAsync returns at once and runs the host on the thread pool, logging
 * only the innermost failure message. StopAsync stops whatever host is stored in _host.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Castle.Windsor;
using Atom.Network.Communication.Rpc;
using Atom.Mvp;
using NLog;

namespace Atom.Network.Grpc.Server
{
    public class AspNetWebHostBuilderBase 
    {

        private readonly IRpcServerConfiguration _rpcConfig;
        private readonly string[] _args;
        private readonly IServiceProviderFactory<IWindsorContainer> _serviceProviderFactory;
      
        private IHost _host;

        public AspNetWebHostBuilderBase(IRpcServerConfiguration rpcConfig, IServiceProviderFactory<IWindsorContainer> serviceProviderFactory, string[] args)
        {
            _rpcConfig = rpcConfig;
            _args = args;
            _serviceProviderFactory = serviceProviderFactory;
        }

        /// <summary>
        /// Looked up on every access as the child container named aspnetWindsorContainer in the
        /// MvpKernel singleton's container.
        /// </summary>
        public IWindsorContainer WindsorContainer => MvpKernel.GetInstance().Container.GetChildContainer("aspnetWindsorContainer");

        public WebApplicationBuilder CreateHostBuilder(GrpcWebServerStartupBase? startup, string[] args) 
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Host.UseServiceProviderFactory(_serviceProviderFactory);

            // Registers WindsorProvideIsService, built over that child container, as the
            // IServiceProviderIsService that ASP.NET Core asks whether a type can be resolved as a
            // service.
            builder.Services.AddSingleton<IServiceProviderIsService>(new WindsorProvideIsService(WindsorContainer));
            
            // Added before startup.ConfigureServices runs, so the configuration is already in the
            // collection when the startup registers its services.
            builder.Services.AddSingleton(_rpcConfig);

            builder.WebHost.ConfigureKestrel(options => {

                options.Limits.MaxRequestBufferSize = _rpcConfig.MaxBufferPoolSize;
                options.Limits.MaxResponseBufferSize = _rpcConfig.MaxBufferPoolSize;
                options.Limits.MaxRequestBodySize = int.MaxValue;
                options.Limits.MaxConcurrentConnections = 200;
                options.Limits.KeepAliveTimeout = TimeSpan.FromSeconds(10);
                options.Limits.Http2.KeepAlivePingTimeout = TimeSpan.FromSeconds(10);
                options.Limits.Http2.KeepAlivePingDelay = TimeSpan.FromSeconds(20);

                options.ListenAnyIP(_rpcConfig.Port, listenOptions =>
                {
                    if (_rpcConfig.EnableHttps)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(_rpcConfig.CertificatPwd) && !string.IsNullOrEmpty(_rpcConfig.CertificatPfxPath))
                                listenOptions.UseHttps(_rpcConfig.CertificatPfxPath, _rpcConfig.CertificatPwd);
                            else
                                listenOptions.UseHttps();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error with the HTTPS configuration: " + ex.Message);
                        }
                    }
                    else
                    {
                        listenOptions.Protocols = HttpProtocols.Http2;
                    }

                });

            });

            // Configure services
            if(startup != null)
                startup.ConfigureServices(builder.Services);

            // Returned unbuilt. Run and RunAsync build it and pass the WebApplication to
            // startup.Configure before running it.
            return builder;
        }
        
        public void Run(GrpcWebServerStartupBase? startup)
        {
            var host = CreateHostBuilder(startup, _args).Build();
            
            // Configure app
            startup.Configure(host, host.Environment);

            // Stored only after Configure returns, so StopAsync called before this point finds no
            // host.
            _host = host;
            
            // Run 
            host.Run();
        }

        /// <summary>
        /// Returns void at once: there is no task that signals the server has started, and failures
        /// show up only in the log.
        /// </summary>
        public void RunAsync(GrpcWebServerStartupBase? startup, ILogger logger)
        {
            Task.Run(async () =>
            {
                var host = CreateHostBuilder(startup, _args).Build();

                // Configure app
                startup.Configure(host, host.Environment);

                _host = host;

                await host.RunAsync();

            }).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    // Get inner exception messages
                    string messages = (t.Exception?.Message ?? "Error while running the server host.");
                    // Walks to the innermost exception and logs only its message.
                    Exception? innerException = t.Exception?.InnerException;
                    while (innerException != null)
                    {
                        messages = innerException.Message;
                        innerException = innerException.InnerException;
                    }
                    logger.Warn(messages);
                }
            }).ConfigureAwait(false);
        }

		/// <summary>
		/// Async void, so callers cannot await the stop. With no host stored, it does nothing.
		/// </summary>
		public async void StopAsync()
        {
            if (_host != null)
                await _host.StopAsync();

        }

    }
}
