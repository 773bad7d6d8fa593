/*
 * Relays broadcast messages to one notifiable RPC component. Subscribe registers an unbounded
 * channel's writer with the broadcaster and starts a background reader that turns each successful
 * streaming result into a message and queues it. A timer started in the constructor drains that
 * queue on each tick, awaiting the component's OnReceiveMessageAsync for each message in order.
 * The queue is shared by the reader task and the timer handler under a lock. Cancellation ends the
 * reader, and Dispose unsubscribes and releases the timer and token source.
 */
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using ProtoBuf;
using ProtoBuf.Grpc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Timers;

namespace Atom.Network.Grpc.Server
{
    public class NotifiableComponentListener : IDisposable
    {
        private readonly IBroadcasterService<IMessage> _broadcasterService;
        private readonly INotifiableRpcComponent _notifiableComponent;
        private readonly System.Timers.Timer _timerDequeueMessage;
        /// <summary>
        /// 32 is only the starting capacity; the queue grows without a limit.
        /// </summary>
        private readonly Queue<IMessage> _listMsg = new(32);
        /// <summary>
        /// Set to 1 while a tick is draining the queue and 0 otherwise; CompareExchange makes an
        /// overlapping tick skip its work.
        /// </summary>
        private int _timerDequeueMessageSyncPoint = 0;

        public NotifiableComponentListener(IBroadcasterService<IMessage> broadcasterService, INotifiableRpcComponent component, ClientInfo clientInfo, int notificationInterval)
        {
            _broadcasterService = broadcasterService;
            _notifiableComponent = component;
            // The listener gets its own ClientInfo, derived from the caller's and the component's
            // id. Its IdClient is what UnSubscribe removes from the broadcaster.
            ClientInfo = clientInfo.CreateNotifiableComponentFrom(component.NotifiableComponentId);
            CancellationSource = new CancellationTokenSource();
            // The interval is in milliseconds. The timer ticks from here on, even before
            // Subscribe, and finds an empty queue until then.
            _timerDequeueMessage = new System.Timers.Timer(notificationInterval);
            _timerDequeueMessage.Elapsed += TimerDequeueMessageElapsed;
            _timerDequeueMessage.Start();
        }

        public ClientInfo ClientInfo { get; init; }

        public CancellationTokenSource CancellationSource { get; init; }

        public Channel<IMessage> MsgChannel { get; private set; } = null;

        public IAsyncEnumerable<IMessage> ServerStream { get; private set; } = null;

        public void Dispose() 
        {
            try
            {
                UnSubscribe();
                ServerStream = null;
                MsgChannel = null;
                _timerDequeueMessage?.Dispose();
                CancellationSource?.Dispose();
            }
            catch (Exception) { }

        }

        public void Subscribe()
        {
            MsgChannel = Channel.CreateUnbounded<IMessage>();

            _broadcasterService.SubscribeClient(new BroadcastClientInfo<IMessage>(ClientInfo, MsgChannel.Writer));

            ServerStream = MsgChannel.AsAsyncEnumerable(CancellationSource.Token);

            if (ServerStream != null)
            {
                // Start reading the messages from the server stream.
                Task.Run(async () => await HandleResponsesAsync(CancellationSource.Token), CancellationSource.Token);
            }

        }

        public void UnSubscribe()
        {
            try
            {
                // Cancel throws once the source is disposed; that exception is swallowed, and
                // finally still removes the client from the broadcaster.
                CancellationSource.Cancel();

            }
            catch (Exception)
            {

            }
            finally
            {
                _broadcasterService?.UnsubscribeClient(ClientInfo.IdClient);
            }
        }

        private async Task HandleResponsesAsync(CancellationToken token)
        {
            try
            {
                await foreach (var responseMessage in ServerStream.WithCancellation(token))
                {
                    try
                    {
                        // Messages that arrive after ClientInfo is disposed are read and dropped,
                        // so the channel keeps draining. A failure on one message is swallowed and
                        // the loop goes on.
                        if (ClientInfo.IsDisposed)
                            continue;

                        var streamingResult = responseMessage.GetStreamingMessageResult();

                        if (streamingResult.IsSuccess)
                        {
                            IMessage msg = streamingResult.Value.ToMessage();

                            if (msg != null)
                            {
                                lock (_listMsg)
                                {
                                    _listMsg.Enqueue(msg);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

            }
            catch (OperationCanceledException)
            {
                
            }
            catch (Exception)
            {

            }
        }

        private async void TimerDequeueMessageElapsed(object? sender, ElapsedEventArgs e)
        {
            if (Interlocked.CompareExchange(ref _timerDequeueMessageSyncPoint, 1, 0) == 0)
            {
                try
                {
                    // Stopped while draining so slow OnReceiveMessageAsync calls don't pile up
                    // more ticks; finally restarts it unless the client is disposed.
                    _timerDequeueMessage.Stop();
                    IMessage msgToUse = null;

                    // Count is read outside the lock only as a hint and is checked again under the
                    // lock before Dequeue.
                    while (_listMsg.Count > 0)
                    {
                        lock (_listMsg)
                        {
                            if (_listMsg.Count > 0)
                            {
                                msgToUse = _listMsg.Dequeue();
                            }

                        }

                        // Each message is awaited before the next is taken. With a 100 ms interval
                        // and three messages queued, one tick delivers all three in order and then
                        // restarts the timer.
                        if (msgToUse != null && !ClientInfo.IsDisposed)
                            await _notifiableComponent.OnReceiveMessageAsync(msgToUse);
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    _timerDequeueMessageSyncPoint = 0;

                    if (!ClientInfo.IsDisposed)
                        _timerDequeueMessage.Start();
                }
            }
        }
    }
}
