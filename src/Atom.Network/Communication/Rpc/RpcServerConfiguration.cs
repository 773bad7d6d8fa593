/*
 * Holds plain settable settings for the RPC server; only FullServerUrl is computed, from the
 * scheme, host and port.
 */
namespace Atom.Network.Communication.Rpc
{
    /// <summary>
    /// Settings of the RPC server, filled by the model that starts it.
    /// </summary>
    public class RpcServerConfiguration : IRpcServerConfiguration
    {
        public RpcConnectMode ConnectMode { get; set; }
        public string UriServer { get; set; }
        public int Port { get; set; }
        public string FullServerUrl => $"{(EnableHttps ? "https" : "http")}://{UriServer}:{Port}";
        public long? MaxBufferPoolSize { get; set; }
        public bool UseRawMessages { get; set; }
        public int MaxDegreeOfParallelism { get; set; }
        public bool EnableNetworkCache { get; set; }
        public bool EnableHttps { get; set; }
        public bool EnableMsgMeasure { get; set; }
        public string CertificatPfxPath { get; set; }
        public string CertificatPwd { get; set; }
        public bool EnableWebAPI { get; set; }
        public bool EnableWebAPP { get; set; }
        public string WebAPIUrlPrefix { get; set; }
        /// <summary>
        /// Starts at 100 unless the model sets another value.
        /// </summary>
        public int RpcMessageMaxSizeInMo { get; set; } = 100;
    }
}
