using Atom.Core.Proxy;
using System;
using System.Collections.Concurrent;
using System.Text;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Base class for gRpc client configuration
    /// </summary>
    public abstract class GrpcClientConfigurationBase
    {
        private readonly GrpcClientChannelManager _channelManager;
        /// <summary>
        /// Per-service overrides keyed by type; setting a type again overwrites its earlier entry.
        /// </summary>
        private ConcurrentDictionary<Type,GrpcClientConfig> _grpcClientConfigs = new ConcurrentDictionary<Type, GrpcClientConfig>();
        private bool _useCompression;

        /// <summary>
        /// Show certificate error msg
        /// </summary>
        public StringBuilder CertificateValidationErrorMsg { get; protected set; } = new StringBuilder();

        /// <summary>
        /// Constructor
        /// </summary> 
        /// <param name="channelManager"></param>
        public GrpcClientConfigurationBase(GrpcClientChannelManager channelManager)
        {
            _channelManager = channelManager;
        }

        /// <summary>
        /// Create / configure connection
        /// </summary> 
        public abstract void Configure();

        /// <summary>
        /// Give access to the channel grpc builder
        /// </summary> 
        public GrpcClientChannelManager ChannelManager { get { return _channelManager; } }

        /// <summary>
        /// Base address to use
        /// </summary> 
        public string BaseAddress { get; private set; }

        /// <summary>
        /// Tbase Port to use
        /// </summary> 
        public int BasePort { get; private set; }

        /// <summary>
        /// Base proxy settings
        /// </summary> 
        public ProxySetting BaseProxySettings { get; private set; }

        /// <summary>
        ///  Is https or http
        /// </summary> 
        public bool EnableHttps { get; protected set; }

        /// <summary>
        /// Is compress data
        /// </summary> 
        public bool UseCompression { get {  return _useCompression; } }

        /// <summary>
        /// Override grpc configuration for a specific service
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serverAddr"></param>
        /// <param name="serverPort"></param>
        /// <param name="proxySetting"></param>
        public void SetGrpcClientConfig<T>(string serverAddr, int serverPort, ProxySetting proxySetting = null)
        {
            // Replaces any existing override for T; the base settings stay unchanged.
            _grpcClientConfigs[typeof(T)] = new GrpcClientConfig(serverAddr, serverPort, proxySetting);
        }

        /// <summary>
        /// Base configuration to initialise the server connection
        /// </summary>
        /// <param name="serverAddr"></param>
        /// <param name="serverPort"></param>
        /// <param name="enableHttps"></param>
        /// <param name="proxySetting"></param>
        public void SetGrpcClientBaseConfig(string serverAddr, int serverPort, bool enableHttps, ProxySetting proxySetting = null)
        {
            BaseAddress = serverAddr;
            BasePort = serverPort;
            EnableHttps = enableHttps;
            BaseProxySettings = proxySetting;
        }

        /// <summary>
        /// Enable compression for server with compression available
        /// </summary> 
        public void EnableCompression()
        {
            // Compression can only be switched on here; nothing turns it off.
            _useCompression = true;
        }

        /// <summary>
        /// Clear all channels
        /// </summary>
        protected void ClearChannels()
        {
            // Does nothing when no channel manager was given.
            _channelManager?.Clear();
        }

    }
}
