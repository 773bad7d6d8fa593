/*
 * Runs a TCP server, optionally over TLS with a self-signed certificate, that accepts timing
 * clients, reads text requests ended by CR or CR LF from each, forwards them to the timing client
 * and writes replies back. Start opens the listener and awaits an accept loop that hands each
 * connection to its own background task. Stop sets a shared volatile flag, closes every connection
 * and stops the listener, which ends that loop. Each connection is keyed by a new Guid in a
 * concurrent map, with a lock-guarded last-activity time for the optional ping timeout. A client
 * whose address matches an existing connection replaces it.
 */
using NLog;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData.DataStream;
using System.Collections.Concurrent;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LorroRix.DataStream.Impl.TimingServer
{
    public class TcpTimingServer : ITimingServer
    {
        /// <summary>
        /// Read and write timeout in milliseconds applied to every client stream.
        /// </summary>
        private const int DefaultStreamTimeout = 40000;

        private Logger _logger;
        private TcpListener _server;
        private int _port;
        private string _eof;
        private bool _useSSL;

        /// <summary>
        /// Volatile because Stop writes it while the accept loop and the per-client tasks read it
        /// on other threads.
        /// </summary>
        private volatile bool _stopListeningLoop = false;

        private bool _usePing;
        /// <summary>
        /// Milliseconds a client may stay silent before its loop ends, checked only when usePing is
        /// on.
        /// </summary>
        private int _clientTimeOut = 60000;

        /// <summary>
        /// UTC time of each client's last non-empty batch of messages; several client tasks touch
        /// it, so every access takes a lock on the dictionary.
        /// </summary>
        private Dictionary<Guid, DateTime> _clientsPing;

        /// <summary>
        /// Chooses the terminator ReadMessage looks for: NR needs a '\n' right after a '\r' in the
        /// same chunk, R needs only a '\r'.
        /// </summary>
        public enum EndOfFileSearch : int
        {
            NR = 0,
            R = 1
        }

        private EndOfFileSearch _endOfFileSearch;

        private ConcurrentDictionary<Guid, TcpClientItem> _connectedClient = new ConcurrentDictionary<Guid, TcpClientItem>();

        private X509Certificate2? _certificate;

        public TcpTimingServer(ITimingClient timingClient, int serverPort, bool useSSL, string eofChar, int clientTimeout, bool usePing, EndOfFileSearch endOfFileSearch, Logger logger)
        {
            _logger = logger;

            TimingClient = timingClient;
            _port = serverPort;
            _eof = eofChar;
            _useSSL = useSSL;
            // A zero or negative timeout falls back to 60000, e.g. clientTimeout = 0 gives 60000
            // ms.
            _clientTimeOut = clientTimeout <= 0 ? 60000 : clientTimeout;

            _clientsPing = new Dictionary<Guid, DateTime>();
            _usePing = usePing;
            _endOfFileSearch = endOfFileSearch;

            if (_useSSL)
                _certificate = CreateSelfSigned();
        }

        public ITimingClient TimingClient { get; private set; }

        public bool IsStarted
        {
            get
            {
                return _server != null;
            }
        }

        /// <summary>
        /// The returned task completes only when the accept loop ends, with null on a clean end and
        /// the exception message if setup fails.
        /// </summary>
        public async Task<string?> Start(IDataStreamConfig config)
        {
            try
            {
                // Restarting tears down the previous listener and its clients before a new
                // listener is bound.
                if (IsStarted)
                    Stop();

                _stopListeningLoop = false;

                int port = _port;

                _server = TcpListener.Create(port);
                _logger.Info($"Starting Tcp Timing server on port {port}");
                _server.Start();
                _logger.Info($"Tcp Timing server started on port {port}");

                // Signalled after a successful start and again in finally, so it is also set when
                // startup throws.
                TimingClient?.TimingServerReady.Set();

                await StartListeningLoop();
                return null;
            }
            catch (Exception ex)
            {
                _logger.Error("Starting Tcp Timing server error: " + ex.Message);
                return ex.Message;
            }
            finally
            {
                TimingClient?.TimingServerReady.Set();
            }
        }

        public bool Stop()
        {
            try
            {
                // Set before the listener stops so the accept loop and client loops treat the
                // resulting exceptions or wake-ups as shutdown.
                _stopListeningLoop = true;

                foreach (var c in _connectedClient.Values)
                {
                    try
                    {
                        if (c.Client.Connected)
                            c.Client.Close();

                        c.Client.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Tcp Timing Server stop error : " + ex.Message);
                    }
                }

                _connectedClient.Clear();
                lock (_clientsPing) _clientsPing.Clear();
                _server?.Stop();

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Stop Tcp Timing server error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Unknown client ids and messages without raw data are ignored; errors are logged, not
        /// thrown.
        /// </summary>
        public void SendMessage(Guid clientId, RawReplayerMessage message)
        {
            try
            {
                if (message?.RawData == null)
                    return;

                if (_connectedClient.TryGetValue(clientId, out var client))
                {
                    string mess = message.RawData;
                    // Appends the configured terminator only when missing, so text already ending
                    // with it is not doubled.
                    if (!mess.EndsWith(_eof))
                        mess += _eof;

                    // A synchronous write, so the caller may block up to the stream's write
                    // timeout.
                    SendMessageSync(client.ClientStream, mess);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Tcp Timing server SendMessage error: " + ex.Message);
            }
        }

        /// <summary>
        /// Accepted clients run on fire-and-forget tasks so one slow client never holds up the next
        /// accept.
        /// </summary>
        private async Task StartListeningLoop()
        {
            try
            {
                while (!_stopListeningLoop)
                {
                    TcpClient client = await _server.AcceptTcpClientAsync();

                    // Stopping the listener can wake a pending accept; the flag check drops that
                    // client instead of serving it.
                    if (_stopListeningLoop)
                        return;

                    _ = Task.Run(async () => await ProcessClient(client));
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised because Stop closed the listener are expected, so only
                // failures outside shutdown are logged.
                if (!_stopListeningLoop)
                    _logger.Error("Tcp Timing Server StartingListeningLoop error : " + ex.Message);
            }
        }

        private async Task ProcessClient(TcpClient client)
        {
            Guid id = Guid.Empty;

            try
            {
                // Cuts the endpoint text at the first ']': "[::1]:5000" becomes "[::1" without its
                // port, while text with no ']' is kept whole.
                string ip = client.Client?.RemoteEndPoint?.ToString()?.Split(']')?.FirstOrDefault() ?? "";
                if (!string.IsNullOrEmpty(ip))
                {
                    _logger.Info($"Tcp Timing Server received connection request from {ip}");

                    foreach (var item in _connectedClient)
                    {
                        string? previousConnectionIp = item.Value?.Client?.Client?.RemoteEndPoint?.ToString()?.Split(']')?.FirstOrDefault();

                        if (ip == previousConnectionIp)
                        {
                            id = item.Key;
                            break;
                        }
                    }

                    // Only one connection per matching address is kept; the older one is closed
                    // before the new one is registered.
                    if (id != Guid.Empty)
                        DisconnectClient(id);

                    Stream? stream = null;
                    if (_useSSL)
                    {
                        // Leaves the inner network stream open when the SslStream is disposed and
                        // uses ValidateServerCertificate for the remote certificate check.
                        SslStream sslStream = new SslStream(client.GetStream(), true, ValidateServerCertificate);
                        // Client certificates are not requested and revocation is not checked.
                        sslStream.AuthenticateAsServer(_certificate, false, false);
                        stream = sslStream;
                    }
                    else
                        stream = client.GetStream();

                    if (stream != null)
                    {
                        stream.ReadTimeout = DefaultStreamTimeout;
                        stream.WriteTimeout = DefaultStreamTimeout;
                    }

                    id = Guid.NewGuid();
                    TcpClientItem c = new TcpClientItem()
                    {
                        Client = client,
                        ClientStream = stream
                    };

                    // Registered before WelcomeClient so SendMessage can already reach this client
                    // from inside that call.
                    _connectedClient.TryAdd(id, c);

                    TimingClient?.WelcomeClient(id);

                    while (true)
                    {
                        var msgs = await ReadMessage(c);

                        if (_stopListeningLoop)
                            break;

                        // Only a batch with at least one message refreshes the activity time, so
                        // empty reads do not keep a silent client alive.
                        if (msgs != null && msgs.Length > 0)
                            lock (_clientsPing) _clientsPing[id] = DateTime.UtcNow;

                        if (_usePing)
                        {
                            bool hasTimeDefined;
                            DateTime dt;
                            lock (_clientsPing) hasTimeDefined = _clientsPing.TryGetValue(id, out dt);
                            // Ends the session once the last activity is at least _clientTimeOut
                            // old or the socket is gone; a client that has never sent anything has
                            // no time entry and passes the age test.
                            if ((hasTimeDefined && (DateTime.UtcNow - dt).TotalMilliseconds >= _clientTimeOut) ||
                                client?.Client == null || !client.Connected)
                                break;
                        }

                        if (msgs != null)
                        {
                            foreach (var msg in msgs)
                            {
                                _logger.Info($"Tcp Timing Server received request: {msg}");
                                TimingClient?.ReceiveClientRequest(id, msg);
                            }
                        }
                        else
                            await Task.Delay(10);

                        // Set by ReadMessage when a read returns zero bytes, meaning the peer
                        // closed the connection.
                        if (c.EndOfStream)
                            break;
                    }

                    c = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Tcp Timing Server processClient error: " + ex.Message);
            }
            finally
            {
                // Runs on normal exit and on errors alike, removing the client from both maps and
                // closing its socket.
                if (id != Guid.Empty)
                    DisconnectClient(id);
            }
        }

        /// <summary>
        /// Safe to call for an id already removed; any exception during close is swallowed.
        /// </summary>
        private void DisconnectClient(Guid clientId)
        {
            try
            {
                _connectedClient.TryRemove(clientId, out var tcpClient);
                lock (_clientsPing) _clientsPing.Remove(clientId);

                if (tcpClient?.Client != null)
                {
                    tcpClient.Client.Close();
                    tcpClient.Client.Dispose();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Returns the complete messages received so far, or null when no terminator has arrived
        /// yet; text after the last terminator stays in the client's builder for the next call.
        /// </summary>
        private async Task<string[]?> ReadMessage(TcpClientItem client)
        {
            if (client?.Client == null)
                return null;

            var stream = client.ClientStream;
            if (stream == null)
                return null;

            var _readBuffer = client.ReadBuffer;
            var _readDecoder = client.ReadDecoder;
            var _readMessageData = client.ReadMessageData;

            int nbRead = -1;
            int lastEOFIndex = -1;
            // Offsets start after leftover text from earlier calls, so lastEOFIndex indexes the
            // whole builder, not just this chunk.
            int nbCharsRead = _readMessageData.Length;

            do
            {
                Array.Clear(_readBuffer, 0, _readBuffer.Length);
                nbRead = await stream.ReadAsync(_readBuffer, 0, _readBuffer.Length);

                if (nbRead <= 0)
                {
                    client.EndOfStream = true;
                    break;
                }

                // The per-client decoder keeps partial UTF-8 sequences split across reads and
                // finishes them on the next read.
                char[] charsRead = new char[_readDecoder.GetCharCount(_readBuffer, 0, nbRead)];
                _readDecoder.GetChars(_readBuffer, 0, nbRead, charsRead, 0);

                _readMessageData.Append(charsRead);

                // Scans the chunk backwards so the last terminator in it is found; a later chunk
                // without one keeps the earlier index.
                for (int i = charsRead.Length - 1; i >= 0; i--)
                {
                    if (_endOfFileSearch == EndOfFileSearch.R)
                    {
                        if (charsRead[i] == '\r')
                        {
                            lastEOFIndex = nbCharsRead + i;
                            break;
                        }
                    }
                    else
                    {
                        if (charsRead[i] == '\n' && i - 1 >= 0 && charsRead[i - 1] == '\r')
                        {
                            lastEOFIndex = nbCharsRead + i;
                            break;
                        }
                    }
                }

                nbCharsRead += charsRead.Length;

            } while (stream != null && client.Client.Available > 0);

            string? lastMsg = null;
            if (lastEOFIndex >= 0)
            {
                // With mode NR, an empty builder and chunk "A\r\nB\r\nC", the last '\n' is at
                // index 5, so "A\r\nB\r\n" is taken and "C" stays buffered.
                lastMsg = _readMessageData.ToString(0, lastEOFIndex + 1);
                _readMessageData.Remove(0, lastEOFIndex + 1);
            }

            if (lastMsg != null)
                return lastMsg.Split(new string[] { _eof }, StringSplitOptions.RemoveEmptyEntries);

            return null;
        }

        /// <summary>
        /// Returns false after logging on a write or flush failure, or when either argument is
        /// null.
        /// </summary>
        private bool SendMessageSync(Stream? stream, string message)
        {
            try
            {
                if (message == null || stream == null)
                    return false;

                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);

                stream.Flush();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Tcp Timing serveur send message async error : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds an RSA certificate for "cn=trackside" signed with SHA-256, valid from now for one
        /// year; on failure it logs and returns null.
        /// </summary>
        private X509Certificate2? CreateSelfSigned()
        {
            try
            {
                var rsa = new RSACryptoServiceProvider();
                var req = new CertificateRequest("cn=trackside", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var start = DateTimeOffset.Now;
                var end = DateTimeOffset.Now;
                var cert = req.CreateSelfSigned(start, end.AddYears(1));
                // The certificate is exported as PFX and loaded back so the returned object is a
                // loaded copy carrying its private key.
                return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
            }
            catch (Exception ex)
            {
                _logger.Error(GetType().Name + ".CreateSelfSigned error: " + ex.Message);
                return null;
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            // Used as the remote-certificate callback; since client certificates are not
            // requested, a client presenting none is accepted.
            return sslPolicyErrors == SslPolicyErrors.None || sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable;
        }
    }

    /// <summary>
    /// Per-connection state that persists across ReadMessage calls: the socket, its plain or TLS
    /// stream, a 4096-byte read buffer, a stateful UTF-8 decoder and undelivered text.
    /// </summary>
    public class TcpClientItem
    {
        public TcpClient Client { get; set; }
        public Stream ClientStream { get; set; }
        public byte[] ReadBuffer { get; } = new byte[4096];
        public Decoder ReadDecoder { get; } = Encoding.UTF8.GetDecoder();
        public StringBuilder ReadMessageData { get; } = new StringBuilder();
        public bool EndOfStream { get; set; }
    }
}
