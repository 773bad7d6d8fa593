using Atom.Core;
using Atom.Core.Proxy;
using Atom.Network.Rpc;
using Grpc.Core;
using NLog;
using ProtoBuf.Grpc;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Base class to manage duplex client
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class GrpcClientDuplexBase<T, MArg, MRes> where T : class where MArg : class where MRes : class
    {
        private bool _isConnected;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="grpcClient"></param>
        public GrpcClientDuplexBase(T grpcClient)
        {
            // One token source for the object's lifetime; once cancelled, SendToServer always
            // returns false until a new instance is made.
            CancellationTokenSource = new CancellationTokenSource();
            Client = grpcClient;
            // Unbounded, so WriteAsync never waits for space and messages queue while the server
            // is slow.
            DuplexRequestStream = Channel.CreateUnbounded<MArg>();
        }

        /// <summary>
        /// Event raise when client is connected
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Event raise when client is disconnected
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Event raise when connexion lost with server
        /// </summary>
        public event EventHandler<ClientEventArgs> ConnexionLosted;

        /// <summary>
        /// Current client
        /// </summary>
        public T Client { get; private set; }

        /// <summary>
        /// Current cancellation token
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }

        /// <summary>
        ///  The send channel used to send request messages to the server asynchronously
        /// </summary>
        public Channel<MArg> DuplexRequestStream { get; private set; }

        /// <summary>
        /// The response stream provided by the gRPC framework. Use AsyncEnumerabledto asynchronously iterate on it
        /// </summary>
        public IAsyncEnumerable<MRes> DuplexResponseStream { get; private set; }

        /// <summary>
        /// Task of the duplex connection created by gRpc
        /// </summary>
        public Task DuplexTask { get; private set; }

        /// <summary>
        /// Is client connected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            private set
            {
                // Events fire only on a real change, so setting the same value twice raises
                // nothing; the handler runs before the field is updated and still sees the old
                // value.
                if (value && !_isConnected)
                {
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                else if (!value && _isConnected)
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }

                _isConnected = value;
            }
        }

        /// <summary>
        /// Give proxy setting to use for connexion
        /// </summary>
        public ProxySetting ProxySetting { get; set; }

        /// <summary>
        /// subscribe to the Duplex Task. This method is asynchronous 
        /// </summary>
        /// <param name="callOptions"></param>
        public Result Connect(CallOptions callOptions)
        {
            try
            {
                // The call is tied to the shared token so DisposeAsync(true) also ends the stream.
                callOptions = callOptions.WithCancellationToken(CancellationTokenSource.Token);

                DuplexResponseStream = Subscribe(DuplexRequestStream.Reader.AsAsyncEnumerable(), callOptions);

                if (DuplexResponseStream != null)
                {
                    // Marked connected as soon as a response sequence exists, before any message
                    // has actually reached the server.
                    IsConnected = true;

                    ConnectionStatus.IsRemoteConnected = true;

                    // When reading ends while still marked connected, the stream is treated as
                    // lost and ConnexionLosted fires; after a deliberate Disconnect the flag is
                    // already false and nothing fires.
                    DuplexTask = Task.Run(async () =>
                    {
                        await HandleResponsesAsync(CancellationTokenSource.Token);
                    }).ContinueWith((t) =>
                    {
                        if (DuplexResponseStream != null && IsConnected)
                        {
                            RaiseCommunicationFailed();
                        }
                    });

                    return Result.Ok();
                }
                else
                {
                    return Result.Fail("Connection failed.");
                }
            }
            catch (RpcException rpcException)
            {
                ResetConnection();
                var msg = $"Connect [{rpcException.StatusCode}] failed: {rpcException.Message}";
                _logger.Warn(msg);
                return Result.Fail(msg);
            }
            catch (Exception ex)
            {
                ResetConnection();
                var msg = "Connect error: " + ex.Message;
                _logger.Warn(msg);
                return Result.Fail(msg);
            }
        }

        /// <summary>
        /// Disconnect client and reset connection
        /// </summary>
        public void Disconnect()
        {
            // Calling Disconnect when not connected does nothing.
            if (!IsConnected) { 
                return;
            }

            try
            {
                // Not awaited, so it returns once DisposeAsync first yields, possibly before the
                // response task finishes.
                DisposeAsync(false);
            }
            finally
            {
                ResetConnection();
            }
        }

        /// <summary>
        /// call grpc service
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public async Task<bool> SendToServer(MArg msg)
        {
            try
            {
                // A send while disconnected raises ConnexionLosted only if still marked connected,
                // which here is already false, so it just returns false.
                if (!_isConnected)
                {
                    RaiseCommunicationFailed(new Exception("Client is currently disconnected."));
                    return false;
                }

                // A null message or a cancelled token is dropped quietly without any event.
                if (msg == null || CancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }

                await DuplexRequestStream.Writer.WriteAsync(msg, CancellationTokenSource.Token);
                return true;
            }
            catch (RpcException rpcException)
            {
                _logger.Warn($"SendToServer [{rpcException.StatusCode}] failed: {rpcException.Message}");
                RaiseCommunicationFailed(rpcException);
                return false;
            }
            catch (Exception ex)
            {
                _logger.Warn("SendToServer error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Call this method to disconnect and cancellation token
        /// </summary>
        /// <returns></returns>
        public async ValueTask DisposeAsync(bool callCancellationToken = false)
        {
            try
            {
                if (callCancellationToken)
                {
                    ResetConnection();
                    CancellationTokenSource?.Cancel();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(this.GetType().Name + ".DisposeAsync err: " + ex.Message);
            }

            try
            {
                // Completing the writer ends the request sequence, letting the server close the
                // call and the response loop finish.
                DuplexRequestStream.Writer.Complete();
                DuplexRequestStream = Channel.CreateUnbounded<MArg>();

                if (DuplexTask != null)
                    await DuplexTask.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                string msg = "Connect error: " + ex.Message;
                _logger.Warn(msg);
            }
            finally
            {
                // Always clears the connected state, even when completing or awaiting failed.
                ResetConnection();
            }
        }

        private void ResetConnection()
        {
            IsConnected = false;
            ConnectionStatus.IsRemoteConnected = false;
        }

        private void RaiseCommunicationFailed(Exception ex = null)
        {
            // The guard makes repeated failures raise ConnexionLosted once per connection.
            if (IsConnected)
            {
                ResetConnection();
                _logger.Warn("Send to server failed, client disconnected");
                ConnexionLosted?.Invoke(this, new ClientEventArgs(ex ?? new Exception("Connection lost with the server.")));
            }
        }

        /// <summary>
        /// Subscriber method called on client
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="callOptions"></param>
        /// <returns></returns>
        protected abstract IAsyncEnumerable<MRes> Subscribe(IAsyncEnumerable<MArg> msg, CallOptions callOptions);


        /// <summary>
        /// Async method to handle message from server
        /// </summary>
        /// <param name="token"></param>
        private async Task HandleResponsesAsync(CancellationToken token)
        {
            try
            {
                await foreach (MRes response in DuplexResponseStream.WithCancellation(token))
                {                      
                    // Runs on the reading task, so a slow handler holds back the following
                    // responses.
                    HandleResponses(response, token);
                }               
            }
            catch (RpcException ex)
            {
                // Only RPC errors count as a lost connection here; other errors are logged, and
                // the continuation in Connect then reports the loss if still connected.
                RaiseCommunicationFailed(ex);
            }
            catch (Exception ex)
            {
                _logger.Warn("HandleResponsesAsync error: " + ex.Message);
            }
        }

        /// <summary>
        /// Handle responses data
        /// </summary>
        /// <param name="result"></param>
        /// <param name="token"></param>
        protected abstract void HandleResponses(MRes result, CancellationToken token);

    }
}
