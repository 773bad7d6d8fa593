/*
 * Builds and runs a generic .NET host whose web server is Kestrel, with services resolved through
 * the supplied Windsor service provider factory and the RPC configuration registered as a
 * singleton. CreateHostBuilder takes the connection limits, the listening port and either HTTPS or
 * plain HTTP/2 from that configuration, and leaves the rest of setup to the TStartup class. Run
 * blocks the calling thread until the host shuts down, while RunAsync builds and runs on the
 * thread pool. Both store the built host in _host, which StopAsync reads.
 */
using Atom.Network.Communication.Rpc;
using Castle.Windsor;
using NLog;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace Atom.Network.Grpc.Server {

    public class AspNetHostBuilderBase
    {
        private readonly IRpcServerConfiguration _rpcConfig;

        private readonly string[] _args;

        private readonly IServiceProviderFactory<IWindsorContainer> _serviceProviderFactory;

        /// <summary>
        /// Null until Run or RunAsync builds the host. RunAsync assigns it from a thread pool task,
        /// so a StopAsync call made before that finds null and does nothing.
        /// </summary>
        private IHost _host;

        public AspNetHostBuilderBase(IRpcServerConfiguration rpcConfig, IServiceProviderFactory<IWindsorContainer> serviceProviderFactory, string [] args)
        {
            _rpcConfig = rpcConfig;
            _args = args;
            _serviceProviderFactory = serviceProviderFactory;
        }

        /// <summary>
        /// Host.CreateDefaultBuilder gets this args parameter, not the constructor's _args; Run and
        /// RunAsync pass _args in.
        /// </summary>
        public IHostBuilder CreateHostBuilder<TStartup>(string[] args) where TStartup: class
        {
	

            return Host.CreateDefaultBuilder(args)
                .UseServiceProviderFactory(_serviceProviderFactory)
                .ConfigureWebHost(webBuilder =>
                {
                    webBuilder.ConfigureServices(services =>
                    {
                        services.AddSingleton(_rpcConfig);

                    }).UseKestrel(options => {

                        options.Limits.MaxRequestBufferSize = _rpcConfig.MaxBufferPoolSize;
                        options.Limits.MaxResponseBufferSize = _rpcConfig.MaxBufferPoolSize;
                        options.Limits.MaxRequestBodySize = int.MaxValue;
                        options.Limits.MaxConcurrentConnections = 200;
                        options.Limits.KeepAliveTimeout = TimeSpan.FromSeconds(10);
                        // HTTP/2 keep-alive: after 20 seconds with no frames from the client a
                        // ping is sent, and the connection closes if nothing arrives within 10
                        // seconds of it.
                        options.Limits.Http2.KeepAlivePingTimeout = TimeSpan.FromSeconds(10);
                        options.Limits.Http2.KeepAlivePingDelay = TimeSpan.FromSeconds(20);
                        
                        options.ListenAnyIP(_rpcConfig.Port, listenOptions =>
                        {
                            if (_rpcConfig.EnableHttps)
                            {
                                try
                                {
                                    // The PFX file is used only when both its path and its
                                    // password are non-empty. Otherwise UseHttps() falls back to
                                    // Kestrel's default certificate.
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
                            else {
                                // Without TLS there is no protocol negotiation, so the endpoint is
                                // set to HTTP/2 only, which gRPC needs; clients must then speak
                                // HTTP/2 directly.
                                listenOptions.Protocols = HttpProtocols.Http2;
                            }

                        });

                    });

                    webBuilder.UseStartup<TStartup>();
                });
        }

        public void Run<TStartup>() where TStartup : class
        {
            _host = CreateHostBuilder<TStartup>(_args).Build();
            _host.Run();
        }

        /// <summary>
        /// Returns at once; build and run happen on a thread pool task, and a failure is only
        /// logged, never rethrown. The task returned ends once the host listens, or has failed.
        /// </summary>
        public Task RunAsync<TStartup>(ILogger logger) where TStartup : class
        {
            var started = new TaskCompletionSource();
            Task.Run(async () =>
            {
                _host = CreateHostBuilder<TStartup>(_args).Build();
                // Registered before RunAsync starts the host, so the returned task completes as
                // soon as the server is listening.
                _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted.Register(() => started.TrySetResult());
                await _host.RunAsync();
            }).ContinueWith((t) =>
            {
                // Also completes the returned task when the build or run fails before
                // ApplicationStarted fires. TrySetResult makes this call harmless after a normal
                // start.
                started.TrySetResult();
                if (t.IsFaulted)
                {
                    // Get inner exception messages
                    string messages = (t.Exception?.Message ?? "Error while running the server host.");
                    Exception? innerException = t.Exception?.InnerException;
                    // t.Exception is an AggregateException, and the loop keeps only the innermost
                    // message. For example, Aggregate → InvalidOperation → IOException logs the
                    // IOException text.
                    while (innerException != null)
                    {
                        messages = innerException.Message;
                        innerException = innerException.InnerException;
                    }
                    logger.Warn(messages);
                }
            }).ConfigureAwait(false);
            return started.Task;
        }

		/// <summary>
		/// Because this is async void, the caller gets control back before the host has stopped and
		/// cannot await it.
		/// </summary>
		public async void StopAsync()
        {
            if (_host != null)
                await _host.StopAsync();

        }
    }
}
