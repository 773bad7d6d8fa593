/*
 * Bidirectional gRPC service in which an authenticated client sends a stream of messages and
 * receives a stream back. On subscribe it finds the client by the header token and registers an
 * unbounded channel writer with the broadcaster. It then starts a background loop that passes each
 * incoming message to the message handler and returns the channel's reader as the outgoing stream.
 * When the incoming stream ends or fails, or on a matching unsubscribe or on dispose, the token is
 * removed and the client is unsubscribed from the broadcaster.
 */
using Atom;
using Atom.Mvp;
using Atom.Network;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using ProtoBuf.Grpc;
using LorroRix.Grpc.IService;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServiceGrpcDuplex : Service<LorroRixModel>, IDuplexService
    {
        private readonly IBroadcasterService<IMessage> _broadcasterService;
        private readonly IAuthentService _authentService;
        private readonly ServerMessageHandlerBase _messageHandler;

        /// <summary>
        /// Token from the latest SubscribeAsync call; UnsubscribeSync, the error logs and
        /// DisconnectClient rely on it.
        /// </summary>
        private string _tokenId;
        private bool _disposedValue;
        /// <summary>
        /// Cancelled on dispose or when reading the client stream fails. Because it is linked with
        /// the call's token, this ends both the reading loop and the outgoing stream.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public ServiceGrpcDuplex(IBroadcasterService<IMessage> broadcasterService, IAuthentService authentService, ServerMessageHandlerBase messageHandler)
        {
            _broadcasterService = broadcasterService;
            _authentService = authentService;
            _messageHandler = messageHandler;
        }

        [Authorize]
        public IAsyncEnumerable<IMessage> SubscribeAsync(IAsyncEnumerable<IMessage> args, CallContext context = default)
        {
            _tokenId = AuthentificationHelper.GetHeaderTokenId(context);
            ClientInfo? clientInfo = _authentService.GetClientInfoByTokenId(_tokenId);
            // A token with no client info gets null and subscribes nothing.
            if (clientInfo is null) return null;

            // The linked token is cancelled when either this service's source or the gRPC call is
            // cancelled.
            CancellationToken cancellationToken = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, context.CancellationToken).Token;
            // The channel is unbounded, so writes from the broadcaster do not wait on a slow
            // reader; pending messages queue in memory.
            Channel<IMessage> channel = Channel.CreateUnbounded<IMessage>();
            _broadcasterService.SubscribeClient(new BroadcastClientInfo<IMessage>(clientInfo, channel.Writer));

            // The client's stream is read in the background so the outgoing stream can be returned
            // at once.
            _ = Task.Run(async () => { await ProcessRequests(args, cancellationToken); }, cancellationToken);

            return channel.AsAsyncEnumerable(cancellationToken);
        }

        [Authorize]
        public void UnsubscribeSync(CallContext context = default)
        {
            string tokenId = AuthentificationHelper.GetHeaderTokenId(context);
            // Only the token that subscribed through this instance can disconnect it; other tokens
            // are ignored.
            if (_tokenId == tokenId)
            {
                DisconnectClient();
            }
        }

        public void SendToAllClient(IMessage msg)
        {
            // Only messages with All propagation are accepted. They go to WorkCommandFinished with
            // no client info, which the handler's async path broadcasts to everyone.
            if (msg.Propagation == PropagationType.All)
            {
                _messageHandler.WorkCommandFinished(msg, null);
            }
            else
            {
                throw new ArgumentException("Unable to send to clients a message different of type WcfPropagationType.All");
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Cancelling first stops the reading loop and the outgoing stream before the
                    // client is removed.
                    _cts?.Cancel();
                    _cts?.Dispose();
                    DisconnectClient();
                }
                _disposedValue = true;
            }
        }
        private async Task ProcessRequests(IAsyncEnumerable<IMessage> requests, CancellationToken cancellationToken)
        {
            try
            {
                await foreach (IMessage req in requests.WithCancellation(cancellationToken))
                {
                    _messageHandler.ReceiveMessageAsync(req);
                }
            }
            catch (RpcException ex)
            {
                Mdl.Logger.Error($"tokenId {_tokenId}:RpcException ProcessRequests err: {ex.Message}");
                // Cancelling the shared source on an error also ends the outgoing stream returned
                // to the client.
                if (!cancellationToken.IsCancellationRequested)
                {
                    _cts?.Cancel();
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error($"tokenId {_tokenId}: ProcessRequests err: {ex.Message}");
                if (!cancellationToken.IsCancellationRequested)
                {
                    _cts?.Cancel();
                }
            }
            finally
            {
                // Runs whether the stream ends normally, fails or is cancelled, so the token is
                // released and the client is unsubscribed.
                DisconnectClient();
            }

        }
        private void DisconnectClient()
        {
            // Does nothing when no client matches the stored token.
            ClientInfo clientInfo = _authentService.GetClientInfoByTokenId(_tokenId);
            if (clientInfo != null)
            {
                _authentService.RemoveToken(_tokenId);
                _broadcasterService.UnsubscribeClient(clientInfo.IdClient);
            }
        }
    }
}
