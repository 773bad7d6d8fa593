/*
 * Keeps a TCP connection, plain or SSL, to a timing server. It logs in, waits for session
 * information, then joins a fixed list of channels and passes every CRLF-terminated line it
 * receives to HandleMessage. Connect calls TryConnect once a second until it succeeds, and
 * TryConnect runs the whole handshake with blocking reads. After that, a background task runs
 * SubscribeToChannels and then ProcessLoop, which reads asynchronously and queues each line with
 * its receive time. A 10 ms timer drains that queue, and a ping timer sends PING and reports a
 * lost connection when too long has passed since the last ping. All of these parts share the
 * stream, the client, the read buffers and one cancellation source, and Disconnect tears them down
 * in a set order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Atom.Core;
using Atom.Mvp;
using NLog;
using LorroRix.DataStream.Impl.AlKamelV2.DataModel;
using LorroRix.DataStream.Impl.Loggers;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl.AlKamelV2 {
    /// <summary>
    /// Adds the socket transport, the timers and the status events to AlKamelV2Base. The message
    /// decoding and session state come from AlKamelV2Base, which this class calls through
    /// HandleMessage, CreateCmdMessage, HasSession, _hasError and _lastPingReceived.
    /// </summary>
    public class AlKamelV2DataStream : AlKamelV2Base, IDataStream, IDataStreamContext, IDisposable {
        /// <summary>
        /// Sent as both App_ver and Protocol_ver in the LOGIN payload.
        /// </summary>
        private const string ProtocolVersion = "1.0.0";
        /// <summary>
        /// 40000 ms, or 40 s, is used as the read and write timeout of each new stream until
        /// SetPingInterval replaces it.
        /// </summary>
        private const int DefaultStreamTimeout = 40000;

        private bool _disposed;
        /// <summary>
        /// A long so that Interlocked can use it. Any value above zero means a cancel was
        /// requested, and Connect sets it back to 0.
        /// </summary>
        private long _isCancelled;
        private IDataStreamLogger _logger;

        private TcpClient _tcpClient;
        /// <summary>
        /// Either the raw NetworkStream or an SslStream wrapped around it. Every reader and sender
        /// checks it for null, because DisconnectStream clears it.
        /// </summary>
        private Stream _tcpStream;
        /// <summary>
        /// Ping interval in seconds, as stored by SetPingInterval. InitPingTimer falls back to 30 s
        /// when it is 0 or less.
        /// </summary>
        private int _pingInterval;

        /// <summary>
        /// Connect creates a new source each time. Disconnect, Dispose and ConnectionLost cancel
        /// it. The dequeue timer restarts only while the source exists and is not cancelled.
        /// </summary>
        private CancellationTokenSource _processLoopTaskCancellationSource;
        private CancellationToken _processLoopTaskCancellationToken;

        /// <summary>
        /// Used only around setting _stopping in Disconnect.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        /// ReadMessage and ReadMessageAsync share this buffer, the decoder and the StringBuilder,
        /// so the read state carries over from one call to the next.
        /// </summary>
        private byte[] _readBuffer = new byte[4096];
        /// <summary>
        /// A stateful decoder: if a multi-byte UTF-8 character is split across two reads, its first
        /// bytes are kept and completed on the next read.
        /// </summary>
        private Decoder _readDecoder = Encoding.UTF8.GetDecoder();
        /// <summary>
        /// Holds decoded text that is not yet complete; any text after the last CRLF stays here for
        /// the next read.
        /// </summary>
        private StringBuilder _readMessageData = new StringBuilder();

        /// <summary>
        /// ProcessLoop fills this queue with (UTC receive time, line) pairs, and
        /// ReceivedMsgDequeueTimerElapsed empties it.
        /// </summary>
        private ConcurrentQueue<Tuple<DateTime, string>> _receivedMsgQueue;

        private System.Timers.Timer _receivedMsgDequeueTimer;
        /// <summary>
        /// 0 while idle and 1 while a drain runs, so overlapping timer callbacks skip rather than
        /// handle messages twice.
        /// </summary>
        private int _timerDequeueMessageSyncPoint = 0;
        private System.Timers.Timer _pingTimer;

        public AlKamelV2DataStream(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl) : base(config, ev, session, raceStart, false, instanceId, mdl) {
            // Missing configuration leaves the session filter null and turns automatic session
            // handling off.
            var rcConfig = mdl.ConfigMng.GetValue();
            this.SessionAutoFilter = rcConfig?.AutoSessionFilter;
            this.IsSessionAutoEnabled = rcConfig?.AutoSessionEnabled ?? false;

            // Connect replaces this queue with a new one, so lines left from an earlier connection
            // are dropped.
            this._receivedMsgQueue = new ConcurrentQueue<Tuple<DateTime, string>>();

            var logsDir = this.Config.LogPath;
            if (!string.IsNullOrEmpty(logsDir)) {
                // Only a path starting with "." is resolved under the application's local data
                // folder; any other path is used as given.
                if (logsDir.StartsWith(".")) {
                    logsDir = PathTools.GetApplicationLocalAppDataPath(logsDir);
                }
            } else {
                // With no LogPath, logs go to a DataStreamLogs folder under the local application
                // data.
                logsDir = PathTools.GetApplicationLocalAppDataPath("DataStreamLogs");
            }
            // Each event gets its own subfolder named after the event.
            var logEventDir = Path.Combine(logsDir, this.LorroRixEvent.Name);

            // The file name is the session name, an underscore and a 14-digit local timestamp in
            // day-month-year-hour-minute-second order. The logger is named with the namespace and
            // the class name.
            this._logger = new FileDataStreamLogger(Path.Combine(logEventDir, this.LorroRixSession.Name + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".log"), typeof(AlKamelV2DataStream).Namespace + "." + typeof(AlKamelV2DataStream).Name);
        }

        public event EventHandler<DataStreamStatusEventArgs> ConnectionStatusChanged;

        public IDataStreamLogger Logger {
            get { return this._logger; }
        }

        public DataStreamStatus Status {
            get { return this._status; }
        }

        /// <summary>
        /// Cancels the Connect in progress; the next Connect clears it.
        /// </summary>
        public void CancelConnect() {
            // TryConnect checks this counter between its steps and returns true when it is set,
            // which ends the retry loop in Connect. Connect then sees the counter and disconnects.
            Interlocked.Increment(ref this._isCancelled);
        }

        /// <summary>
        /// Blocks until connected or given up, and returns null in that second case. On success it
        /// returns the task that runs SubscribeToChannels and ProcessLoop, so the caller can
        /// observe when processing ends.
        /// </summary>
        public Task Connect(FifoDataStream fifos) {
            var conf = this.Config as AlKamelV2Config;

            if (conf == null || fifos == null) {
                return null;
            }

            // Clears the flags left by a previous Disconnect or CancelConnect, so that they do not
            // stop this attempt at once.
            this._stopping = false;
            Interlocked.Exchange(ref this._isCancelled, 0);

            this._hasError = false;
            this._errorMsg = null;

            this._fifos = fifos;
            // The handler is attached before the host and port checks below.
            this._fifos.MapsChanged += this.MapsChanged;
            // Each connection starts with a new temporary fifo.
            this._tempFifo = new AlKamelV2TemporyFifo();

            this._receivedMsgQueue = new ConcurrentQueue<Tuple<DateTime, string>>();

            if (string.IsNullOrWhiteSpace(conf.ServerHostName)) {
                this._internalLogger.Warn("The ServerHostName is empty.");
                return null;
            }
            if (conf.ServerPortNumber <= 0) {
                this._internalLogger.Warn("The ServerPortNumber is invalid.");
                return null;
            }

            // A non-positive TimingRetryGetSession falls back to 1800. Together with the 1 s
            // sleep, that is roughly half an hour of attempts.
            var retryCount = conf != null && conf.TimingRetryGetSession > 0 ? conf.TimingRetryGetSession : 1800;
            var counter = 0;
            var errMsg = (string)null;

            // There are retryCount + 1 attempts in all. With retryCount 3, failures raise counter
            // to 1, 2, 3 and then 4, and 4 > 3 ends the loop.
            while (!this.TryConnect(conf, out errMsg)) {
                if (++counter > retryCount || _stopping) {
                    break;
                }
                // Every tenth failure raises the current status with the latest error text. The
                // text is then cleared, so the next report carries a newer one.
                if (counter % 10 == 0) {
                    this.ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(this._status, errMsg));
                    errMsg = null;
                }
                // Sleeps on the calling thread, so Connect itself stays synchronous during
                // retries.
                Thread.Sleep(1000);
            }

            // The loop also ends without a connection when the retries run out or Disconnect is
            // called.
            if (Interlocked.Read(ref this._isCancelled) > 0 || counter > retryCount || this._stopping) {
                // Disconnect raises Stopped, so a cancelled or exhausted Connect still reports a
                // final status.
                this.Disconnect();
                return null;
            }

            this._status = DataStreamStatus.Started;
            this.ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(this._status));

            // The drain timer starts before the read task, so lines are handled as soon as
            // ProcessLoop queues them.
            this.InitReceivedMsgDequeueTimer();

            this._processLoopTaskCancellationSource = new CancellationTokenSource();
            this._processLoopTaskCancellationToken = _processLoopTaskCancellationSource.Token;
            // The channel joins run on the background thread, before any asynchronous read, after
            // TryConnect has finished its own synchronous reads on the shared buffers.
            var processTask = Task.Run(async () => {
                this.SubscribeToChannels();
                await this.ProcessLoop();
            }, this._processLoopTaskCancellationToken);

            // Uses whatever interval SetPingInterval stored by this point, and 30 s if none.
            this.InitPingTimer();

            return processTask;
        }

        /// <summary>
        /// Returns false with errMsg on any failure. It returns true both on success and when a
        /// cancel is seen, so the caller must check _isCancelled to tell the two apart. Each call
        /// raises Starting first.
        /// </summary>
        public bool TryConnect(AlKamelV2Config conf, out string errMsg) {
            errMsg = null;

            this._status = DataStreamStatus.Starting;
            this.ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(this._status, "Connection in progress"));

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            // Closes the stream and client of any earlier attempt, so each retry starts with a new
            // socket.
            this.DisconnectStream();

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            try {
                // The TcpClient constructor resolves the host and connects synchronously. A
                // refused or unreachable host throws and is reported through the catch below.
                this._tcpClient = new TcpClient(conf.ServerHostName, conf.ServerPortNumber);

                if (this._tcpClient.Connected) {
                    this._internalLogger.Info($"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} done.");
                }
                else {
                    errMsg = $"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} error.";
                    this._internalLogger.Error(errMsg);
                    return false;
                }
            }
            catch (Exception ex) {
                errMsg = $"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} error : " + ex.Message;
                this._internalLogger.Error(errMsg);
                return false;
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            // With DisableSSL the NetworkStream is used directly and no certificate is checked.
            if (conf.DisableSSL) {
                this._tcpStream = this._tcpClient.GetStream();
            }
            else {
                // leaveInnerStreamOpen is true, so closing the SslStream does not close the socket
                // stream. DisconnectStream therefore also closes the client.
                this._tcpStream = new SslStream(this._tcpClient.GetStream(), true, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);

                // The host name is the expected certificate name. ValidateServerCertificate turns
                // any policy error into an AuthenticationException here.
                try {
                    ((SslStream)this._tcpStream).AuthenticateAsClient(conf.ServerHostName);
                }
                catch (System.Security.Authentication.AuthenticationException ex) {
                    this._internalLogger.Error("AuthenticateAsClient error: {0}", ex.Message);
                    if (ex.InnerException != null) {
                        this._internalLogger.Error("Inner exception: {0}", ex.InnerException.Message);
                    }
                    this._internalLogger.Error("Authentication failed - closing the connection.");
                    errMsg = "Authentication failed - closing the connection.";
                    return false;
                }
            }

            // Applies the 40 s default, so a blocking Read in the handshake gives up after that
            // long.
            if (this._tcpStream != null) {
                this._tcpStream.WriteTimeout = DefaultStreamTimeout;
                this._tcpStream.ReadTimeout = DefaultStreamTimeout;
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            var loginData = new Login() {
                App_ver = ProtocolVersion,
                App = "RC",
                Password = conf.UserPassword,
                User = conf.UserName,
                Protocol_ver = ProtocolVersion
            };

            // CreateCmdMessage returns null when it cannot build the message, and that is treated
            // as a failed attempt.
            var msg = CreateCmdMessage("LOGIN", null, null, loginData);
            if (msg == null) {
                errMsg = "Connect error : unable to create login message.";
                this._internalLogger.Error(errMsg);
                return false;
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            if (!this.SendMessage(msg)) {
                errMsg = "Unable to send login message.";
                return false;
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            // Null means either an I/O failure or no complete CRLF-terminated line in the data
            // read so far. Both cases fail the attempt.
            var messages = this.ReadMessage();
            if (messages == null) {
                errMsg = "Unable to read serveur response.";
                return false;
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            // Every line of one read batch gets the same timestamp.
            var currrentDate = DateTime.UtcNow;
            foreach (var message in messages) {
                this.HandleMessage(message, currrentDate);
                // HandleMessage may set _hasError and _errorMsg. The first error found stops the
                // attempt and becomes its error text.
                if (this._hasError) {
                    errMsg = this._errorMsg;
                    return false;
                }
            }

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            // The result of this send is not checked. A failure shows up as a failed read in the
            // loop below.
            var sessionMessage = CreateCmdMessage("JOIN", null, "timing.session.info");
            this.SendMessage(sessionMessage);

            if (Interlocked.Read(ref this._isCancelled) > 0) {
                return true;
            }

            int counter = 0;
            // Runs at most 100 read rounds, for counter values 0 to 99. Each round can block up to
            // the read timeout.
            while (!this.HasSession && counter++ < 100) {
                if (Interlocked.Read(ref this._isCancelled) > 0) {
                    return true;
                }

                messages = this.ReadMessage();
                if (messages == null) {
                    errMsg = "Unable to get session information.";
                    return false;
                }

                currrentDate = DateTime.UtcNow;
                foreach (var message in messages) {
                    this.HandleMessage(message, currrentDate);
                    if (this._hasError) {
                        errMsg = this._errorMsg;
                        return false;
                    }
                }
            }

            // Also reached when the 100 rounds pass without HasSession being set; the connection
            // is still treated as made.
            return true;
        }

        /// <summary>
        /// Timers stop first so that no ping or dequeue runs against a closing stream. The token is
        /// cancelled before the stream closes to end ProcessLoop. The log is flushed before
        /// Stopped is raised.
        /// </summary>
        public void Disconnect() {
            // Connect's retry loop and the ping timer read _stopping without this lock.
            lock (this._syncLock) {
                this._stopping = true;
            }

            // The timers stop first, so no ping or drain runs while the stream closes.
            this.ResetPingTimer();
            this.ResetReceivedMsgDequeueTimer();

            if (this._fifos != null) {
                this._fifos.MapsChanged -= this.MapsChanged;
            }

            try {
                // The source is set to null after Dispose. The dequeue timer's restart check and
                // ConnectionLost test for null, so they do nothing afterwards.
                if (this._processLoopTaskCancellationSource != null) {
                    this._processLoopTaskCancellationSource.Cancel();
                    this._processLoopTaskCancellationSource.Dispose();
                    this._processLoopTaskCancellationSource = null;
                }
            }
            catch (Exception ex) {
                this._internalLogger.Warn("Disconnect  error : " + ex.Message);
            }

            this.DisconnectStream();

            if (this._logger != null) {
                this._logger.Flush();
            }

            // Raised on every call, even when the stream was already stopped.
            this._status = DataStreamStatus.Stopped;
            this.ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(this._status));
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the timers, the cancellation source and the network objects, but neither
        /// flushes the log nor raises a status event. Those steps belong to Disconnect. Repeated
        /// calls do nothing because of _disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!this._disposed) {
                if (disposing) {
                    if (this._pingTimer != null) {
                        this._pingTimer.Stop();
                        this._pingTimer.Elapsed -= async (sender, e) => await this.PingTimerElapsed(sender, e);
                        this._pingTimer.Dispose();
                        this._pingTimer = null;
                    }

                    if (this._processLoopTaskCancellationSource != null) {
                        this._processLoopTaskCancellationSource.Cancel();
                        this._processLoopTaskCancellationSource.Dispose();
                        this._processLoopTaskCancellationSource = null;
                    }

                    if (this._receivedMsgDequeueTimer != null) {
                        this._receivedMsgDequeueTimer.Stop();
                        this._receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                        this._receivedMsgDequeueTimer.Dispose();
                        this._receivedMsgDequeueTimer = null;
                    }

                    // The client is disposed before the stream here, the reverse of the order in
                    // DisconnectStream.
                    this._tcpClient?.Dispose();
                    this._tcpClient = null;
                    this._tcpStream?.Dispose();
                    this._tcpStream = null;
                }

                this._disposed = true;
            }
        }

        /// <summary>
        /// Forwards status changes raised in the base class to this class's public event.
        /// </summary>
        protected override void OnCxStatusChanged(DataStreamStatusEventArgs args) {
            this.ConnectionStatusChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Writes each raw message and its receive time to the per-session log file.
        /// </summary>
        protected override void LogMessage(DateTime receiveDateTime, string msg) {
            this.Logger.LogDataStream(receiveDateTime, msg);
        }

        /// <summary>
        /// The value is in seconds. At 20 or more, with a stream open, both timeouts become twice
        /// the interval: 30 gives 60000 ms. Smaller values are only stored. The ping check compares
        /// against ReadTimeout, so this also sets how long the server may stay silent.
        /// </summary>
        override protected void SetPingInterval(int value) {
            this._pingInterval = value;
            if (this._tcpStream != null && value >= 20) {
                var timeout = (this._pingInterval * 2) * 1000;
                this._tcpStream.WriteTimeout = timeout;
                this._tcpStream.ReadTimeout = timeout;
            }
        }

        #region ReceivedMsgDequeue timer
        private void InitReceivedMsgDequeueTimer() {
            this.ResetReceivedMsgDequeueTimer();

            // Ticks every 10 ms. Any earlier timer was disposed just above and is replaced here.
            this._receivedMsgDequeueTimer = new System.Timers.Timer(10);
            this._receivedMsgDequeueTimer.AutoReset = true;
            this._receivedMsgDequeueTimer.Elapsed += this.ReceivedMsgDequeueTimerElapsed;
            this._receivedMsgDequeueTimer.Start();
        }

        /// <summary>
        /// The field is not cleared after disposal, so callers must replace the timer and not reuse
        /// it.
        /// </summary>
        private void ResetReceivedMsgDequeueTimer() {
            if (this._receivedMsgDequeueTimer != null) {
                try {
                    this._receivedMsgDequeueTimer.Stop();
                    this._receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                    this._receivedMsgDequeueTimer.Dispose();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Stops the timer while a drain runs, takes a snapshot of the whole queue and handles the
        /// lines in arrival order, each with its own receive time. Errors are logged and do not
        /// stop the drain cycle.
        /// </summary>
        private void ReceivedMsgDequeueTimerElapsed(object sender, ElapsedEventArgs e) {
            if (Interlocked.CompareExchange(ref this._timerDequeueMessageSyncPoint, 1, 0) == 0) {
                try {
                    this._receivedMsgDequeueTimer.Stop();
                    // Lines queued while this batch is handled wait for the next tick.
                    var queue = new List<Tuple<DateTime, string>>();
                    while (true) {
                        if (!this._receivedMsgQueue.TryDequeue(out Tuple<DateTime, string> received)) {
                            break;
                        }
                        queue.Add(received);
                    }
                    if (queue.Count > 0) {
                        foreach (var message in queue) {
                            this.HandleMessage(message.Item2, message.Item1);
                        }
                    }
                }
                catch (Exception ex) {
                    this._internalLogger.Error(this.GetType().Name + " ReceivedMsgDequeueTimerElapsed error : " + ex.Message);
                }
                finally {
                    // Restarts only while processing is active. After Disconnect, Dispose or
                    // ConnectionLost, the timer stays stopped.
                    this._timerDequeueMessageSyncPoint = 0;
                    if (this._processLoopTaskCancellationSource != null && !this._processLoopTaskCancellationSource.IsCancellationRequested) {
                        this._receivedMsgDequeueTimer.Start();
                    }
                }
            }
        }
        #endregion

        #region Tcp ping timer
        private void InitPingTimer() {
            // A stored interval of 0 or less means 30 s.
            var intervalSec = this._pingInterval <= 0 ? 30 : this._pingInterval;
            var interval = TimeSpan.FromSeconds(intervalSec);

            this.ResetPingTimer();

            this._pingTimer = new System.Timers.Timer(interval.TotalMilliseconds);
            this._pingTimer.AutoReset = true;
            this._pingTimer.Elapsed += async (sender, e) => await this.PingTimerElapsed(sender, e);
            this._pingTimer.Start();
        }

        private void ResetPingTimer() {
            if (this._pingTimer != null) {
                try {
                    this._pingTimer.Stop();
                    this._pingTimer.Elapsed -= async (sender, e) => await this.PingTimerElapsed(sender, e);
                    this._pingTimer.Dispose();
                    // Resets the last ping time, so a new timer does not measure against a time
                    // from an earlier connection.
                    this._lastPingReceived = DateTime.UtcNow;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// First checks the silence since _lastPingReceived against ReadTimeout. For example, a
        /// 40000 ms timeout and a last ping 45 s ago report a lost connection. It then sends PING.
        /// A failed send counts as a loss only when the silence also exceeds WriteTimeout. A
        /// missing stream is treated as a loss even while stopping.
        /// </summary>
        private async Task PingTimerElapsed(object sender, ElapsedEventArgs e) {
            try {
                if (this._tcpStream == null || (!this._stopping && (DateTime.UtcNow - this._lastPingReceived).TotalMilliseconds > this._tcpStream.ReadTimeout)) {
                    this._internalLogger.Error($"PingTimerElapsed timeout error : Last ping received at {this._lastPingReceived}. (timeout value: {this._tcpStream?.ReadTimeout} ms)");
                    this.ConnectionLost();
                    return;
                }

                var msg = CreateCmdMessage("PING");
                if (!await this.SendMessageAsync(msg, this._processLoopTaskCancellationToken)) {
                    this._internalLogger.Error($"PingTimerElapsed error : Unable to send ping at {DateTime.UtcNow}.");
                    if (this._tcpStream == null || (!this._stopping && (DateTime.UtcNow - this._lastPingReceived).TotalMilliseconds > this._tcpStream.WriteTimeout)) {
                        this._internalLogger.Error($"PingTimerElapsed error : Send ping timeout. (timeout value: {this._tcpStream?.WriteTimeout} ms)");
                        this.ConnectionLost();
                        return;
                    }
                }
            }
            catch (Exception ex) {
                this._internalLogger.Error("PingTimerElapsed error : " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Only cancels the token, which ends ProcessLoop and halts the drain timer, and raises
        /// Stopped. The stream, the client and the ping timer are left for Disconnect.
        /// </summary>
        private void ConnectionLost() {
            try {
                this._processLoopTaskCancellationSource?.Cancel();
            }
            catch (Exception) { }
            this._status = DataStreamStatus.Stopped;
            this.ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(this._status, "Connection to the datastream lost.", false, true));
        }

        /// <summary>
        /// Reads until the stream is cleared or the token is cancelled, and queues each complete
        /// line with the time of its batch. It always returns null. An exception ends the loop and
        /// is logged as a warning.
        /// </summary>
        private async Task<object> ProcessLoop() {
            try {
                while (this._tcpStream != null && !this._processLoopTaskCancellationToken.IsCancellationRequested) {
                    var messages = await this.ReadMessageAsync(this._processLoopTaskCancellationToken);

                    // ReadMessageAsync returns null when no complete line has arrived yet, and the
                    // loop simply reads again.
                    if (!messages.IsNullOrEmpty()) {
                        var currrentDate = DateTime.UtcNow;
                        foreach (var message in messages) {
                            this._receivedMsgQueue.Enqueue(new Tuple<DateTime, string>(currrentDate, message));
                        }
                    }

                    if (this._tcpStream == null || this._processLoopTaskCancellationToken.IsCancellationRequested) {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex) {
                this._internalLogger.Warn("ProcessLoop error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Blocking write and flush, limited by WriteTimeout. A null message, a missing stream or a
        /// thrown exception all give false.
        /// </summary>
        private bool SendMessage(byte[] msg) {
            try {
                if (msg == null || this._tcpStream == null) {
                    return false;
                }
                this._tcpStream.Write(msg, 0, msg.Length);
                this._tcpStream.Flush();
                return true;
            }
            catch (Exception ex) {
                this._internalLogger.Error("Send tcp message error : " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Rechecks the stream and the token after each await, because Disconnect may clear the
        /// stream while a write is pending.
        /// </summary>
        private async Task<bool> SendMessageAsync(byte[] msg, CancellationToken cancellation) {
            try {
                if (msg == null || this._tcpStream == null) {
                    return false;
                }

                await this._tcpStream.WriteAsync(msg, 0, msg.Length, cancellation);
                if (this._tcpStream == null || cancellation.IsCancellationRequested) {
                    return false;
                }
                await this._tcpStream.FlushAsync(cancellation);
                if (this._tcpStream == null || cancellation.IsCancellationRequested) {
                    return false;
                }
                return true;
            }
            catch (Exception ex) {
                this._internalLogger.Error("Send tcp message async error : " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Blocks for at least one read, then keeps reading while the socket reports more bytes. It
        /// decodes the new bytes and looks backward for the last CRLF. The text up to it is split
        /// into lines; the rest stays buffered. For example, buffered "ab" plus a read "c\r\nde"
        /// gives an end index of 2 + 2 = 4, returns ["abc"] and keeps "de".
        /// </summary>
        private string[] ReadMessage() {
            try {
                int bytesRead = -1;
                int lastEOFIndex = -1;
                // Starts the count at the text already buffered, so the end index is a position in
                // the whole StringBuilder and not just in this read.
                int nbCharsRead = this._readMessageData.Length;
                do {
                    try {
                        Array.Clear(this._readBuffer, 0, this._readBuffer.Length);
                        bytesRead = this._tcpStream.Read(this._readBuffer, 0, this._readBuffer.Length);

                        // A zero-byte read ends the loop, and any complete lines already collected
                        // are still returned.
                        if (bytesRead <= 0) {
                            break;
                        }
                    }
                    catch (ObjectDisposedException) {
                        return null;
                    }
                    catch (IOException) {
                        return null;
                    }

                    Char[] readedChars = new char[this._readDecoder.GetCharCount(this._readBuffer, 0, bytesRead)];
                    this._readDecoder.GetChars(this._readBuffer, 0, bytesRead, readedChars, 0);
                    this._readMessageData.Append(readedChars);

                    // Only a '\r' directly before a '\n' within the same decoded chunk counts as
                    // an end of line.
                    for (int i = readedChars.Length - 1; i >= 0; i--) {
                        if (readedChars[i] == '\n' && i - 1 >= 0 && readedChars[i - 1] == '\r') {
                            lastEOFIndex = nbCharsRead + i;
                            break;
                        }
                    }
                    // Available counts bytes already received by the socket, so the loop reads
                    // again only while another read will not block.
                    nbCharsRead += readedChars.Length;
                }
                while (this._tcpStream != null && !this._processLoopTaskCancellationToken.IsCancellationRequested && this._tcpClient != null && this._tcpClient.Available > 0);

                String message = null;
                if (lastEOFIndex >= 0) {
                    // Includes the final "\r\n". Removing the same length keeps only the
                    // incomplete tail.
                    message = this._readMessageData.ToString(0, lastEOFIndex + 1);
                    this._readMessageData.Remove(0, lastEOFIndex + 1);
                }

                if (message != null) {
                    // RemoveEmptyEntries drops the empty string after the final CRLF and any blank
                    // lines.
                    return message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                this._internalLogger.Error("Read tcp message error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same framing as ReadMessage, except an IOException or a zero-byte read (the server
        /// closed the connection) here also reports ConnectionLost.
        /// Both methods share _readBuffer, _readDecoder and _readMessageData, so they must never
        /// run at the same time. Connect starts ProcessLoop only after TryConnect has finished its
        /// synchronous reads.
        /// </summary>
        private async Task<string[]> ReadMessageAsync(CancellationToken cancellation) {
            // The cancellation token is passed to ReadAsync, while the loop below checks the
            // process token field. In ProcessLoop, these are the same token.
            try {
                int bytesRead = -1;
                int lastEOFIndex = -1;
                int nbCharsRead = this._readMessageData.Length;
                do {
                    try {
                        Array.Clear(this._readBuffer, 0, this._readBuffer.Length);
                        bytesRead = await this._tcpStream.ReadAsync(this._readBuffer, 0, this._readBuffer.Length, cancellation);

                        if (bytesRead <= 0) {
                            // The server closed the connection.
                            this.ConnectionLost();
                            break;
                        }
                    }
                    catch (ObjectDisposedException) {
                        // A disposed stream means a local close, so no loss is reported.
                        return null;
                    }
                    catch (IOException) {
                        this.ConnectionLost();
                        return null;
                    }

                    Char[] readedChars = new char[this._readDecoder.GetCharCount(this._readBuffer, 0, bytesRead)];
                    this._readDecoder.GetChars(this._readBuffer, 0, bytesRead, readedChars, 0);
                    this._readMessageData.Append(readedChars);

                    for (int i = readedChars.Length - 1; i >= 0; i--) {
                        if (readedChars[i] == '\n' && i - 1 >= 0 && readedChars[i - 1] == '\r') {
                            lastEOFIndex = nbCharsRead + i;
                            break;
                        }
                    }
                    nbCharsRead += readedChars.Length;
                }
                while (this._tcpStream != null && !this._processLoopTaskCancellationToken.IsCancellationRequested && this._tcpClient != null && this._tcpClient.Available > 0);

                String message = null;
                if (lastEOFIndex >= 0) {
                    message = this._readMessageData.ToString(0, lastEOFIndex + 1);
                    this._readMessageData.Remove(0, lastEOFIndex + 1);
                }

                if (message != null) {
                    return message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                this._internalLogger.Error("Read tcp message async error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sends one JOIN for each channel in a fixed order and ignores any failed send. The
        /// replies are read later by ProcessLoop, which starts right after this returns.
        /// </summary>
        private void SubscribeToChannels() {
            var msg = CreateCmdMessage("JOIN", null, "timing.session.status");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.session.entry");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.session.classes");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.session.track.info");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.session.flags");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.session.trackLimits");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.analysis");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.fl");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.flag");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.pitIn");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.pitOut");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.sector");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.section");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.topSpeed");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "raceControl.messages");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "rgps");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "telemEvent");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "weather");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "timing.liveEvents.loop");
            this.SendMessage(msg);

            msg = CreateCmdMessage("JOIN", null, "x2.passing");
            this.SendMessage(msg);
        }

        /// <summary>
        /// Closes the stream before the client, each in its own try, so a failure in one does not
        /// skip the other. The fields are cleared in finally blocks, which is the null state that
        /// readers and senders test for.
        /// </summary>
        private void DisconnectStream() {
            if (this._tcpStream != null) {
                try {
                    this._tcpStream.Close();
                    this._tcpStream.Dispose();
                }
                catch (Exception ex) {
                    this._internalLogger.Error("Connect error : " + ex.Message);
                }
                finally {
                    this._tcpStream = null;
                }
            }

            if (this._tcpClient != null) {
                try {
                    this._tcpClient.Close();
                    this._tcpClient.Dispose();
                }
                catch (Exception ex) {
                    this._internalLogger.Error("Connect error : " + ex.Message);
                }
                finally {
                    this._tcpClient = null;
                }
            }
        }

        /// <summary>
        /// Accepts the server certificate only when there are no SSL policy errors. A name
        /// mismatch, a chain error or a missing certificate all make AuthenticateAsClient fail.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
