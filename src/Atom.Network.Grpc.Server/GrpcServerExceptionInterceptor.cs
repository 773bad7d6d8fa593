/*
 * Intercepts duplex streaming gRPC calls, the only call type it overrides, and turns any exception
 * from the handler into a warning log entry instead of letting it propagate. When the last request
 * read is an IMessage with a client attached, the log line includes that client's formatted
 * details.
 */
using NLog;
using Atom.Network.Rpc;
using Grpc.Core;
using Grpc.Core.Interceptors;
using System;
using System.Threading.Tasks;

namespace Atom.Network.Grpc.Server
{
    public class GrpcServerExceptionInterceptor : Interceptor
    {
        private readonly Logger _logger;

        public GrpcServerExceptionInterceptor()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(
            IAsyncStreamReader<TRequest> requestStream,
            IServerStreamWriter<TResponse> responseStream,
            ServerCallContext context,
            DuplexStreamingServerMethod<TRequest, TResponse> continuation)
        {
            try
            {
                await base.DuplexStreamingServerHandler(requestStream, responseStream, context, continuation);
            }
            catch (Exception ex)
            {
                // Current holds the last message read from the stream, so the client named is the
                // one whose message was in hand when the error happened.
                if (requestStream?.Current is IMessage msg && msg?.Client != null)
                {
                    _logger.Warn("Error " + msg.GetClientInfosFormattedLog() + ": " + ex.Message);
                }
                else
                {
                    _logger.Warn(ex.Message ?? "");
                }
            }
        }
    }
}
