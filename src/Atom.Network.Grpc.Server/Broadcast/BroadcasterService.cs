/*
 * Fans out messages to subscribed clients through one queue: BroadcastMessageAsync enqueues
 * messages that have a payload and a propagation other than None, and a background loop started in
 * the constructor takes them one at a time. For each one, the loop stamps the host name,
 * optionally serializes it once with protobuf, then writes it in parallel to every subscriber that
 * passes the BroadcastOptions filter, cutting large raw payloads into packets. Subscribers sit in
 * a concurrent dictionary keyed by client id, which SubscribeClient, UnsubscribeClient and failed
 * sends change while the loop reads it. Dispose closes the queue and cancels the loop.
 */
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Measure;
using Atom.Network.Rpc;
using NLog;
using ProtoBuf;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Channels;

namespace Atom.Network.Grpc.Server.Broadcast
{
    /// <summary>
    /// Targeting rules for one message. Guid.Empty in a field means that field is unused, and with
    /// both fields empty the message goes to every subscriber.
    /// </summary>
    public struct BroadcastOptions
    {
        public Guid OnlyThisClient { get; set; }
        public Guid AllExceptThisClient { get; set; }
    }

    public struct BroadcastMessage<M>
    {
        public BroadcastMessage(M message, BroadcastOptions options)
        {
            Message = message;
            Options = options;
        }
        public M Message { get; }
        public BroadcastOptions Options { get; }
        /// <summary>
        /// Only a null payload makes a message invalid, and invalid messages are neither queued nor
        /// sent.
        /// </summary>
        public bool IsValid => Message != null;
    }

    public class BroadcasterService : IBroadcasterService<Atom.Network.Rpc.IMessage>, IDisposable
    {
        /// <summary>
        /// The channel is unbounded, so enqueueing never waits for the loop to catch up. Because
        /// there is a single reader loop, messages leave in the order they were queued.
        /// </summary>
        private Channel<BroadcastMessage<IMessage>> _responseQueueChannel = Channel.CreateUnbounded<BroadcastMessage<IMessage>>();

        /// <summary>
        /// Subscribers are keyed by client id. The dictionary's enumerator tolerates concurrent
        /// changes, so subscribing and unsubscribing can happen while a broadcast walks it.
        /// </summary>
        private ConcurrentDictionary<Guid, BroadcastClientInfo<IMessage>> _clientChannels = new ConcurrentDictionary<Guid, BroadcastClientInfo<IMessage>>();
        private readonly Atom.Network.Grpc.Server.Authentification.IAuthentService _authentService;
        private readonly Atom.Network.Grpc.Server.Measure.IMsgMeasureService _measureService;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared stop signal for the reader loop, every per-client send and new enqueues; only
        /// Dispose cancels it.
        /// </summary>
        private CancellationTokenSource _readQueueCancellationToken = new ();
        
        public BroadcasterService(Atom.Network.Grpc.Server.Authentification.IAuthentService authentService, Atom.Network.Grpc.Server.Measure.IMsgMeasureService measureService = null)
        {
            _authentService = authentService;
            _measureService = measureService;

            // These are defaults. The loop reads these properties for each message, so changing
            // them later affects the next message sent.
            MaxDegreeOfParallelism = Environment.ProcessorCount;
            UseRawMessages = true;
            EnableMsgMeasure = false;

            // Start sending messages
            Task.Run(async () =>
            {
                try
                {
                    // The loop runs on the thread pool for the service's lifetime. It ends when
                    // the queue is completed or the token is cancelled, and both cases are handled
                    // by the catches below.
                    await foreach (var brdCastMsg in _responseQueueChannel.Reader.ReadAllAsync(_readQueueCancellationToken.Token))
                    {
                        // Checked again after each read so that a message dequeued after Dispose
                        // is dropped instead of sent.
                        if (_readQueueCancellationToken.IsCancellationRequested)
                            return;

                        if (brdCastMsg.IsValid)
                        {
                            var msg = brdCastMsg.Message;
                            // Set on the shared message before serialization so that the host name
                            // is inside the bytes every client receives.
                            msg.Server = Dns.GetHostName();

                            var msgSize = 0.0;
                            byte[]? bytes = null;
                            // The message is serialized once and the result is reused for all
                            // clients. With raw mode off, msgSize stays 0 and the object itself is
                            // sent.
                            if (UseRawMessages)
                            {
                                try
                                {
                                    Stopwatch? watchSerialization = Stopwatch.StartNew();
                                    using (MemoryStream bytesStream = new MemoryStream())
                                    {
                                        ProtoBuf.Serializer.Serialize(bytesStream, msg);
                                        bytes = bytesStream.ToArray();
                                    }
                                    watchSerialization.Stop();

                                    if (msg.IsLogged)
                                    {
                                        var durationSerialization = watchSerialization.Elapsed;
                                        msg.MeasurePoints.AddMsgMeasurePointSerializationTime(durationSerialization.TotalMilliseconds);
                                        _logger.Info(String.Format(CultureInfo.InvariantCulture, "{0} Serialized in {1}s", msg.GetFormattedMsgLogHeader(), durationSerialization.TotalSeconds.ToString("0.000")));
                                    }

                                    // Size in kilobytes; for example, 3072 bytes gives 3.0.
                                    msgSize = bytes != null ? bytes.Length / 1024.0 : 0.0; // kB
                                }
                                catch (Exception ex)
                                {
                                    _logger.Warn("BroadcasterService RawMsg serialization error: " + ex.Message);
                                    // A message that fails to serialize is skipped for all
                                    // clients, and the loop moves on to the next one.
                                    continue;
                                }
                            }

                            Stopwatch? watch = Stopwatch.StartNew();
                            int nbSent = 0;
                            // Parallel.ForEachAsync is awaited, so every send for this message
                            // completes before the next queued message starts. The timing and
                            // nbSent therefore cover the whole delivery.
                            await Parallel.ForEachAsync(_clientChannels, new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, async (c, ct) =>
                            {
                                try
                                {
                                    // Entries whose client info is already disposed can remain in
                                    // the dictionary until they are removed, and they are skipped
                                    // here. A null ClientInfo is not skipped here and fails later
                                    // in SendResponse.
                                    if(c.Value.ClientInfo?.IsDisposed ?? false)
                                        return;

                                    if (_readQueueCancellationToken.IsCancellationRequested)
                                        return;

                                    // Example: OnlyThisClient = A passes only key A;
                                    // AllExceptThisClient = B passes every key but B; both empty
                                    // passes every key.
                                    if ((brdCastMsg.Options.OnlyThisClient != Guid.Empty && c.Key == brdCastMsg.Options.OnlyThisClient) ||
                                        (brdCastMsg.Options.AllExceptThisClient != Guid.Empty && c.Key != brdCastMsg.Options.AllExceptThisClient) ||
                                        (brdCastMsg.Options.OnlyThisClient == Guid.Empty && brdCastMsg.Options.AllExceptThisClient == Guid.Empty))
                                    {
                                        // Counted before the send, so nbSent is the number of
                                        // clients matched, not the number of sends that succeeded.
                                        // Interlocked is used because the lambdas run
                                        // concurrently.
                                        Interlocked.Increment(ref nbSent);
                                        if (UseRawMessages)
                                        {
                                            // Broadcast to all client the same serialized message
                                            if (msg.IsStreamingMessage && (msg.StreamingSizeTrigger / 1024.0) <= msgSize)
                                            {
                                                // Both sides of the trigger test are in kilobytes,
                                                // so it amounts to StreamingSizeTrigger <=
                                                // bytes.Length. Example: 2500 bytes with
                                                // StreamingPacketSize 1000 gives nbPacket
                                                // 2500/1000+1 = 3, sent as 1000 bytes at offset 0,
                                                // 1000 at 1000 and 500 at 2000.
                                                var msgPacket = new ArraySegment<byte>(bytes);
                                                var nbPacket = (bytes.Length / msg.StreamingPacketSize) + 1;
                                                var msgOffset = 0;
                                                var remainingBytes = bytes.Length;
                                                for (int i = 0; i < nbPacket; i++)
                                                {
                                                    // Separated in streaming packets
                                                    var msgLength = remainingBytes < msg.StreamingPacketSize
                                                        ? remainingBytes
                                                        : msg.StreamingPacketSize;

                                                    // Each packet gets its own copy of its slice,
                                                    // because the segment still points into the
                                                    // serialized array shared by all clients.
                                                    var data = new byte[msgLength];
                                                    var packet = msgPacket.Slice(msgOffset, msgLength);

                                                    for (int j = 0; j < packet.Count; j++)
                                                    {
                                                        data[j] = packet[j];
                                                    }

                                                    // Carries the chunk, the full serialized length and
                                                    // the chunk's offset within it.
                                                    var streamRes = new StreamingMessageResult( data, bytes.Length, msgOffset);
                                                    var rawMsg = new MessageRaw(msg, streamRes);
                                                    // Packets to one client are awaited in turn, so they
                                                    // enter its channel in offset order.
                                                    await SendResponse(c.Value, rawMsg,_readQueueCancellationToken.Token);
                                                    msgOffset += msgLength;
                                                    remainingBytes -= msgLength;
                                                }
                                                return;
                                            }

                                            // Below the trigger, the whole serialized array goes
                                            // out as one raw message at offset 0, and every client
                                            // gets the same array.
                                            var mr = new StreamingMessageResult( bytes, bytes.Length, 0);
                                            var raw = new MessageRaw(msg, mr);
                                            await SendResponse(c.Value, raw, _readQueueCancellationToken.Token);
                                            return;
                                        }

                                        // With raw mode off, the message object is written to the
                                        // client's channel as is.
                                        await SendResponse(c.Value, msg, _readQueueCancellationToken.Token);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An error for one client is logged and does not stop delivery
                                    // to the others.
                                    _logger.Warn("BroadcasterService Parallel.ForEach send response error: " + ex.Message);
                                }
                            });
                            watch.Stop();

                            // Measure points are added to the message only when it is logged.
                            // Pushing them to the measure service also needs EnableMsgMeasure, and
                            // that service may be absent because it is an optional constructor
                            // argument.
                            if (msg.IsLogged)
                            {
                                var transferDuration = watch.Elapsed;
                                msg.MeasurePoints.AddMsgMeasurePointSendTime(transferDuration.TotalMilliseconds);
                                msg.MeasurePoints.AddMsgMeasurePointSize(msgSize);
                                if (EnableMsgMeasure)
                                {
                                    _measureService?.AddMeasures(msg.GetType().Name, msg.MeasurePoints.GetMsgPoints());
                                }
                                _logger.Info(String.Format(CultureInfo.InvariantCulture, "{0} Sent in {1}s with size {2:#0.00}KB to {3} client(s). Total clients {4}", msg.GetFormattedMsgLogHeader(), transferDuration.TotalSeconds.ToString("0.000"), msgSize,  nbSent, _clientChannels.Count));
                                _logger.Info($"ThreadPool.ThreadCount: {ThreadPool.ThreadCount} PendingWorkItemCount: {ThreadPool.PendingWorkItemCount}");
                            }
                        }
                    }
                }
                catch (ChannelClosedException)
                {
                    _logger.Info("BroadcasterService.ResponseQueueChannel Channel closed.");
                }
                catch (OperationCanceledException)
                {
                    _logger.Info("BroadcasterService.ResponseQueueChannel task cancelled.");
                }
               
            });
        }

        #region Properties

        public int MaxDegreeOfParallelism { get; set; }
        public bool UseRawMessages { get; set; }
        public bool EnableMsgMeasure { get; set; }
        #endregion

        /// <summary>
        /// Replaces any existing subscription with the same id: the old entry is removed and
        /// disposed first, which completes its channel. If another subscribe for that id lands
        /// between the two steps, TryAdd fails and the token is not linked.
        /// </summary>
        public void SubscribeClient(BroadcastClientInfo<IMessage> clientInfo)
        {
            if (clientInfo == null || clientInfo.Clientchannel == null)
                return;

            var clientId = clientInfo.ClientInfo.IdClient;
            UnsubscribeClient(clientId);
            var result = _clientChannels.TryAdd(clientId, clientInfo);
            if (result)
                _authentService.TokenIsLinkToSubscribedClient(clientId);
        }

        public void UnsubscribeClient(Guid clientId)
        {
            // Guid.Empty never names a subscriber, so it is ignored.
            if (clientId == Guid.Empty)
                return;

            try
            {
                BroadcastClientInfo<IMessage> channel;
                if (_clientChannels.TryRemove(clientId, out channel))
                {
                    channel.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("UnsubscribeClient error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Each client is disposed in its own try so that one failure does not stop the rest. The
        /// dictionary is cleared only afterwards.
        /// </summary>
        public void UnsubscribeAllClient()
        {
            try
            {
                foreach (var client in _clientChannels)
                {
                    try
                    {
                        client.Value?.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn($"UnsubscribeClient {client.Value.ClientInfo?.UserName ?? client.Key.ToString()} error: " + ex.Message);
                    }
                }
                _clientChannels.Clear();
            }
            catch (Exception ex)
            {
                _logger.Warn("UnsubscribeClient error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Returns null when no subscriber has that id.
        /// </summary>
        public BroadcastClientInfo<IMessage>? GetInfoClient(Guid clientId)
        {
            if(_clientChannels.TryGetValue(clientId, out BroadcastClientInfo<IMessage>? channel))
            {
                return channel;
            }
            return null;
        }

        /// <summary>
        /// Failures are logged and swallowed, so callers never see an exception from enqueueing.
        /// </summary>
        public async Task BroadcastMessageAsync(BroadcastMessage<IMessage> msg)
        {
            try
            {
                // Messages with PropagationType.None are never queued, and neither are
                // messages with no payload. After Dispose, writes are refused.
                if (msg.IsValid && msg.Message.Propagation != PropagationType.None)
                {
                    if (_readQueueCancellationToken.IsCancellationRequested)
                        return;

                    await _responseQueueChannel.Writer.WriteAsync(msg, _readQueueCancellationToken.Token);
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger?.Error("BroadcastMessageAsync error: " + ex.Message);
            }
        }

        /// <summary>
        /// The writer is completed first so that no new messages are accepted, then the token stops
        /// the reader loop and any sends in progress. Subscribers are not unsubscribed here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _responseQueueChannel?.Writer?.TryComplete();
                _readQueueCancellationToken?.Cancel();
            }
            catch (Exception ex)
            {
                _logger?.Error("Dispose error: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes one message into a client's channel and records the count and the duration of
        /// that write on its client info. An RpcException removes the client's token and
        /// unsubscribes it; this includes the one thrown here when disposal has cleared the
        /// channel. Other errors are only logged, and the client stays subscribed.
        /// </summary>
        private async Task SendResponse(BroadcastClientInfo<IMessage>? client, IMessage msg, CancellationToken token)
        {
            try
            {
                if (client?.ClientInfo == null)
                    throw new Exception("The client infos are null");

                if (msg == null)
                    throw new Exception("The message is null");

                if (client?.Clientchannel == null)
                    throw  new global::Grpc.Core.RpcException(new global::Grpc.Core.Status(global::Grpc.Core.StatusCode.InvalidArgument, $"The channel is null for client {client.ClientInfo}"));

                var startTime = DateTime.Now;
                await client.Clientchannel.WriteAsync(msg, token);

                var duration = DateTime.Now.Subtract(startTime);

                var clientInfos = client.ClientInfo;
                if (clientInfos != null)
                {
                    clientInfos.ServerToClientMsgCount++;
                    // Holds the seconds the last write took and is overwritten on each send.
                    clientInfos.ServerToClientRate = duration.TotalSeconds;
                }
            }
            catch (global::Grpc.Core.RpcException rpcex)
            {
                _logger?.Error((msg?.GetClientInfosFormattedLog() ?? String.Empty) + ": RpcException Failed to write message: " + rpcex.Message);

                _authentService.RemoveTokenByClientId(client.ClientInfo.IdClient);
                UnsubscribeClient(client.ClientInfo.IdClient);
            }
            catch (Exception ex)
            {
                _logger?.Error((msg?.GetClientInfosFormattedLog() ?? String.Empty) + ": Failed to write message: " + ex.Message);
            }
        }
    }
}
