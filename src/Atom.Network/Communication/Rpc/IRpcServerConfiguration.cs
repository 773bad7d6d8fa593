/*
 * Defines the transport choices and the read-only settings an RPC server reads: endpoint and
 * transport, certificate, parallelism, caching, measuring, web hosting and message size limit. The
 * Description attributes on RpcConnectMode give display names. Binary carries Browsable(false), so
 * property grids and similar designers hide it.
 */
using System.ComponentModel;

namespace Atom.Network.Communication.Rpc
{
    public enum RpcConnectMode
    {
        [Browsable(false)]
        Binary,
        [Description("HTTP")]
        http,
        [Description("HTTPS")]
        Https,
        [Description("gRPC")]
        Grpc
    }
    
    public interface IRpcServerConfiguration
    {
        RpcConnectMode ConnectMode { get; }
        string UriServer { get; }
        int Port { get; }

        string FullServerUrl { get; }
        long? MaxBufferPoolSize { get; }
        bool UseRawMessages { get; }
        int MaxDegreeOfParallelism { get; }
        bool EnableNetworkCache { get; }
        bool EnableHttps { get; }
        bool EnableMsgMeasure { get; }
        string CertificatPfxPath { get; }
        string CertificatPwd { get; }
        bool EnableWebAPI { get; }
        bool EnableWebAPP { get; }
        string WebAPIUrlPrefix { get; }
        /// <summary>
        /// Largest message the server sends or receives, in megabytes.
        /// </summary>
        int RpcMessageMaxSizeInMo { get; }
    }
}
