/*
 * Builds the client's gRPC channels from the base address, port and proxy settings. Configure
 * clears existing channels, then registers two channels on the same URI with the channel manager.
 * One is a general channel under ICommonGrpcChannel. The other, under IDuplexService, is tuned for
 * long-lived streaming with unlimited message sizes and HTTP/2 keep-alive pings. Address, port,
 * proxy and EnableHttps must be set before Configure, because it reads them while building the
 * channels.
 */
using Atom.Network.Grpc.Client;
using Grpc.Net.Client;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LorroRix.Client.ModelMetier.Service.Grpc
{
    /// <summary>
    /// Permet la gestion de la configuration gRPC.
    /// </summary>
    public class LorroRixGrpcClientConfiguration : GrpcClientConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LorroRixGrpcClientConfiguration"/> class.
        /// </summary>
        public LorroRixGrpcClientConfiguration(GrpcClientChannelManager channelManager)
            : base(channelManager)
        {
            // HTTPS is off by default, so ProtocolScheme yields http until EnableHttps is set to
            // true before Configure.
            this.EnableHttps = false;
        }

        /// <summary>
        /// Gets the protocol scheme.
        /// </summary>
        public string ProtocolScheme
        {
            get
            {
                if (this.EnableHttps)
                {
                    return "https";
                }
                else
                {
                    return "http";
                }
            }
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        public override void Configure()
        {
            this.ClearChannels();

            var clientAdress = new Uri($"{this.ProtocolScheme}://{this.BaseAddress}:{this.BasePort}");
            // The certificate callback accepts a server certificate only when TLS validation
            // reports no policy errors, which matters only under https. The proxy is used only
            // when proxy settings exist and ProxyEnable is true. ProxyString must then be an
            // absolute URI, or the Uri constructor throws. Local addresses bypass the proxy.
            this.ChannelManager.CreateNewChannelForAddress<ICommonGrpcChannel>(clientAdress, new GrpcChannelOptions()
            {
                DisposeHttpClient = true,
                HttpHandler = new SocketsHttpHandler
                {
                    SslOptions = new SslClientAuthenticationOptions
                    {
                        RemoteCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                    },
                    UseProxy = (this.BaseProxySettings != null) && (this.BaseProxySettings.ProxyEnable),

                    Proxy = (this.BaseProxySettings != null) && (this.BaseProxySettings.ProxyEnable) ? new WebProxy
                    {
                        Address = new Uri(this.BaseProxySettings.ProxyString),
                        BypassProxyOnLocal = true
                    } : null
                }
            });

            // Uses the same TLS and proxy rules as above. Message sizes of int.MaxValue keep large
            // streamed messages from being rejected. A ping is sent after 10 seconds without
            // activity, with a 10-second timeout, even when no call is active because of the
            // Always policy. Idle pooled connections are kept 15 minutes, and extra HTTP/2
            // connections may open when one reaches its concurrent stream limit.
            this.ChannelManager.CreateNewChannelForAddress<LorroRix.Grpc.IService.IDuplexService>(clientAdress, new GrpcChannelOptions()
            {
                DisposeHttpClient = true,
                MaxReceiveMessageSize = int.MaxValue,
                MaxSendMessageSize = int.MaxValue,
                HttpHandler = new SocketsHttpHandler
                {
                    SslOptions = new SslClientAuthenticationOptions
                    {
                        RemoteCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                    },
                    UseProxy = (this.BaseProxySettings != null) && (this.BaseProxySettings.ProxyEnable),

                    Proxy = (this.BaseProxySettings != null) && (this.BaseProxySettings.ProxyEnable) ? new WebProxy
                    {
                        Address = new Uri(this.BaseProxySettings.ProxyString),
                        BypassProxyOnLocal = true
                    } : null,

                    // HTTP/2 CONNECTION KEEP-ALIVE (PING)
                    PooledConnectionIdleTimeout = TimeSpan.FromMinutes(15),
                    KeepAlivePingDelay = TimeSpan.FromSeconds(10),
                    KeepAlivePingTimeout = TimeSpan.FromSeconds(10),
                    KeepAlivePingPolicy = HttpKeepAlivePingPolicy.Always,

                    // HTTP/2 MULTI-CONNECTION
                    EnableMultipleHttp2Connections = true,
                }
            });
        }
    }
}
