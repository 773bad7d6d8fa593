/*
 * Connects to a timing server over TCP, answers its authentication challenge, subscribes to data
 * channels and turns the received lines into queued messages for the base class to handle. Connect
 * retries TryConnect once a second. TryConnect opens the socket, reads the server's first lines,
 * sends the HMAC response and reads until a session is known. After a successful connect, a
 * background task sends the subscription commands and runs ProcessLoop, which reads
 * carriage-return-terminated lines and queues them with a UTC timestamp. A 20 ms timer drains the
 * queue and passes each message to HandleMessage in order, and Disconnect, CancelConnect and a
 * lost connection stop this pipeline through shared flags and the cancellation source.
 */
using Atom.Core;
using Newtonsoft.Json;
using LorroRix.DataStream.Impl.TslTimingOfficial;
using LorroRix.DataStream.Impl.TslTimingOfficial.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.StaticData;
using LorroRix.ObjectData.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using LorroRix.DataStream.Impl.Loggers;
using Session = LorroRix.ObjectData.Session;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
	public class TslTimingOfficialDataStream : TslTimingOfficialBase, IDataStream
	{
		public event EventHandler<DataStreamStatusEventArgs> ConnectionStatusChanged;

		private bool               _disposed;
		/// <summary>
		/// Cancellation counter for the connect phase, kept as a long so it can be used with
		/// Interlocked; any value above zero means cancelled, and Connect resets it to 0.
		/// </summary>
		private long               _isCancelled;
		private IDataStreamLogger  _logger;
		private TcpClient          _tcpClient;
		private Stream             _tcpStream;

		private CancellationTokenSource       _processLoopTaskCancellationSource;
		private CancellationToken             _processLoopTaskCancellationToken;
		/// <summary>
		/// Hand-off between the readers and the timer that handles messages; each item pairs a UTC
		/// receive time with one message line. Connect replaces the queue, so items left from an
		/// earlier connection are dropped.
		/// </summary>
		private ConcurrentQueue<Tuple<DateTime, string>> _receivedMsgQueue;
		private Timer                         _receivedMsgDequeueTimer;

		/// <summary>
		/// Shared by ReadMessage and ReadMessageAsync, which both clear it before each read, so the
		/// two must not run at the same time.
		/// </summary>
		private byte[] _readBuffer = new byte[4096];
		/// <summary>
		/// Keeping one decoder across reads carries an incomplete multi-byte UTF-8 sequence at the
		/// end of one chunk over into the next chunk.
		/// </summary>
		private Decoder _readDecoder = Encoding.UTF8.GetDecoder(); // Reusable decoder
		/// <summary>
		/// Holds decoded text not yet ended by a carriage return; the readers cut complete lines
		/// off its front and leave the tail for the next read.
		/// </summary>
		private StringBuilder _readMessageData = new StringBuilder();
		private object _syncLock = new object();
		public TslTimingOfficialDataStream(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl) 
			: base(config, ev, session, raceStart, false, instanceId, mdl)
		{
			// Reads the auto-session settings, then builds the log folder. A configured path
			// starting with "." is resolved under the application's local app data, and an empty
			// path falls back to DataStreamLogs there. Any other path is used as given.
			var setting = _mdl.ConfigMng.GetValue();
			SessionAutoFilter = setting?.AutoSessionFilter;
			IsSessionAutoEnabled = setting?.AutoSessionEnabled ?? false;
			_receivedMsgQueue = new ConcurrentQueue<Tuple<DateTime, string>>();
			_srvDataStreamBase = _mdl.SrvDataStream;
			string logFilePath = this.Config.LogPath;
			if (!string.IsNullOrEmpty(logFilePath))
			{
				if (logFilePath.StartsWith("."))
				{
					logFilePath = PathTools.GetApplicationLocalAppDataPath(logFilePath);
				}
			}
			else
			{
				logFilePath = PathTools.GetApplicationLocalAppDataPath("DataStreamLogs");
			}
			// Logs go to one folder per event and one file per instance, named from the session
			// name and the local time as day, month, year, hour, minute and second.
			string streamLogDirPath = Path.Combine(logFilePath, this.LorroRixEvent.Name);
			_logger = new FileDataStreamLogger(
				Path.Combine(streamLogDirPath, LorroRixSession.Name + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".log"),
				typeof(TslTimingOfficialDataStream).Namespace + "." + typeof(TslTimingOfficialDataStream).Name);
		}

		public IDataStreamLogger Logger
		{
			get { return _logger; }
		}

		public DataStreamStatus Status
		{
			get { return _status; }
		}

		public void CancelConnect()
		{
			// Only raises the flag. TryConnect checks it between its steps, and Connect then
			// disconnects; incrementing keeps the value above zero even after repeated calls.
			Interlocked.Increment(ref _isCancelled);
		}

		public Task Connect(FifoDataStream fifos)
		{
			TslTimingOfficialConfig conf = Config as TslTimingOfficialConfig;
			// A config of another type, missing fifos, an empty host or a non-positive port all
			// return default, a null Task, without raising a status event.
			if(conf == null || fifos == null)
			{
				return default;
			}
			// Clears state left by a previous run so that a reconnect starts fresh.
			_stopping = false;
			Interlocked.Exchange(ref _isCancelled, 0);
			_hasError = false;
			_errorMsg = null;
			_fifos = fifos;
			_receivedMsgQueue = new ConcurrentQueue<Tuple<DateTime, string>>();
			if(string.IsNullOrWhiteSpace(conf.ServerHostName))
			{
				_internalLogger.Warn("The ServerHostName is empty.");
				return default;
			}
			if(conf.ServerPortNumber <= 0)
			{
				_internalLogger.Warn("The ServerPortNumber is invalid.");
				return default;
			}
			// A TimingRetryGetSession of zero or less means 1800 attempts, which with the
			// one-second pause is about half an hour of retries.
			var attemptsLimit = (conf?.TimingRetryGetSession ?? 0) > 0 ? conf.TimingRetryGetSession : 1800;
			var nbAttempts = 0;
			string connectionErrorMsg = null;
			while (!TryConnect(conf, out connectionErrorMsg))
			{
				if (++nbAttempts > attemptsLimit || _stopping)
				{
					break;
				}
				else
				{
					// Reports the latest error only on every tenth failure, e.g. after attempts
					// 10, 20 and 30; TryConnect itself raises Starting on each attempt.
					if (nbAttempts % 10 == 0)
					{
						ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, connectionErrorMsg));
						connectionErrorMsg = null;
					}
					Thread.Sleep(1000); // Wait 1s before retry
				}
			}
			// TryConnect returns true when cancelled so the retry loop exits; the loop also ends
			// unconnected when the attempts run out or Disconnect is called. The real outcome is
			// decided here.
			if(Interlocked.Read(ref _isCancelled) > 0 || nbAttempts > attemptsLimit || _stopping)
			{
				Disconnect();
				return default;
			}
			_status = DataStreamStatus.Started;
			ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));
			// The timer starts before the read task, so queued items, including the begin-section
			// line queued by TryConnect, are handled as soon as they exist.
			InitReceivedMsgDequeueTimer();
			_processLoopTaskCancellationSource = new CancellationTokenSource();
			_processLoopTaskCancellationToken = _processLoopTaskCancellationSource.Token;
			// The subscriptions are sent before the read loop starts; if the token is cancelled
			// before the task runs, the task ends cancelled without running.
			return Task.Run(async () =>
			{
				SubscribeToChannels();
				await ProcessLoop();
			}, _processLoopTaskCancellationToken);
		}
		/// <summary>
		/// One connection attempt: false means a failure worth retrying, true means success or
		/// cancellation. It drops any previous socket, connects, reads the server's opening lines,
		/// answers the challenge, then reads until a session is known.
		/// </summary>
		public bool TryConnect(TslTimingOfficialConfig conf, out string errMsg)
		{
			errMsg = null;
			_status = DataStreamStatus.Starting;
			ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, "Connection in progress"));
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			// Closing the previous socket first keeps a retry from holding two connections.
			DisconnectStream();
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			try
			{
				_tcpClient = new TcpClient(conf.ServerHostName, conf.ServerPortNumber);
				if (_tcpClient.Connected)
				{
					_internalLogger.Info($"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} done.");
				}
				else
				{
					errMsg = $"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} error.";
					_internalLogger.Error(errMsg);
					return false;
				}
			}
			catch (Exception e)
			{
				errMsg = $"Tcp connection to {conf.ServerHostName} : {conf.ServerPortNumber} error : {e.Message}";
				_internalLogger.Error(errMsg);
				return false;
			}
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			_tcpStream = _tcpClient.GetStream();
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			// The first lines should carry the challenge; null means no complete line arrived or
			// the read failed.
			string[] messages = ReadMessage();
			if (messages == null)
			{
				errMsg = $"Unable to read server response.";
				return false;
			}
			DateTime readTimeUtc = DateTime.UtcNow;
			PerformAuthentification(readTimeUtc, conf, messages);
			if (_hasError)
			{
				errMsg = _errorMsg;
				return false;
			}
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			// The next read should bring the authentication result, which CheckMandatoryMessages
			// checks and reports through _hasError.
			messages = ReadMessage();
			if (messages == null)
			{
				errMsg = $"Unable to read the server AuthResult message.";
				return false;
			}
			readTimeUtc = DateTime.UtcNow;
			CheckMandatoryMessages(readTimeUtc, messages);
			if (_hasError)
			{
				errMsg = _errorMsg;
				return false;
			}
			if (Interlocked.Read(ref _isCancelled) > 0)
			{
				return true;
			}
			// Reads at most 100 more batches while waiting for HasSession; if it is still false
			// afterwards, TryConnect still returns true.
			int nbTry = 0;
			while (HasSession == false && nbTry++ < 100)
			{
				if (Interlocked.Read(ref _isCancelled) > 0)
				{
					return true;
				}
				messages = ReadMessage();
				if (messages == null)
				{
					errMsg = $"Unable to get session information.";
					return false;
				}
				readTimeUtc = DateTime.UtcNow;
				CheckMandatoryMessages(readTimeUtc, messages);
				if (_hasError)
				{
					errMsg = _errorMsg;
					return false;
				}
			}
			if (HasSession)
			{
				DateTime sectionReceivedTimeUtc = DateTime.UtcNow;
				// A begin-section line is queued so the handler sees the start of a section before
				// any live data read later.
				string sessionBeginSectionMsg = "LIVEBEGINSECTION LiveBeginSection {}\r";
				EnqueueMessage(sessionBeginSectionMsg, sectionReceivedTimeUtc);
			}
			return true;
		}
		/// <summary>
		/// Scans the lines for one whose identifier is AuthChallenge, compared case-insensitively,
		/// and answers it; every line is logged with its carriage returns removed. Other lines are
		/// ignored, and if none is a challenge, nothing is sent and no error is set.
		/// </summary>
		public void PerformAuthentification(DateTime receivedTimeUtc, TslTimingOfficialConfig conf, string[] messages)
		{
			_errorMsg = null;
			_hasError = false;
			if(EnumerableTools.IsNullOrEmpty(messages) || string.IsNullOrEmpty(conf?.ApiKey) || string.IsNullOrEmpty(conf?.SharedSecretKey))
			{
				_errorMsg = "Tsl config or message are empty";
				_hasError = true;
				return;
			}
			try
			{
				foreach (string message in messages)
				{
					LogMessage(receivedTimeUtc, message.Replace("\r", string.Empty));
					var tslMsg = TslTimingOfficialHelper.ExtractMessageCodeAndJson(message);
					if (!string.IsNullOrEmpty(tslMsg.MsgType) && !string.IsNullOrEmpty(tslMsg.MsgIdentifier) && !string.IsNullOrEmpty(tslMsg.Json) && tslMsg.MsgIdentifier.Equals("AuthChallenge", StringComparison.InvariantCultureIgnoreCase))
					{
						string computedString = string.Empty;
						var authChallenge = JsonConvert.DeserializeObject<AuthChallenge>(tslMsg.Json);
						if(authChallenge == null || string.IsNullOrEmpty(authChallenge.ChallengeString))
						{
							_errorMsg = $"AuthChallenge error. Unable to perform the authentification.";
							_hasError = true;
							return;
						}
						// The response is the Base64 text of HMAC-SHA256 over the Base64-decoded
						// challenge bytes, keyed with the Base64-decoded shared secret. Bad Base64
						// in either value throws FormatException, which the catch below reports.
						using (HMACSHA256 sha256Hmac = new HMACSHA256(Convert.FromBase64String(conf.SharedSecretKey)))
						{
							byte[] computedHMACSHA256 = sha256Hmac.ComputeHash(Convert.FromBase64String(authChallenge.ChallengeString));
							if(computedHMACSHA256 == null)
							{
								_errorMsg = $"AuthChallenge error. Unable to compute the HMACSHA256 code.";
								_hasError = true;
								return;
							}
							computedString = Convert.ToBase64String(computedHMACSHA256);
							if(computedHMACSHA256 == null)
							{
								_errorMsg = $"AuthChallenge error. Unable to get the HMACSHA256 string.";
								_hasError = true;
								return;
							}
						}
						ChallengeResponse response = new ChallengeResponse() { ApiKey = conf.ApiKey, ResponseString = computedString };
						// SendMessage only logs a failed write, so a failed send shows up later,
						// when the authentication result is read.
						byte[] cmdMsg = CreateCmdMessage("DATA", "ChallengeResponse", JsonConvert.SerializeObject(response));
						SendMessage(cmdMsg);
					}
				}
			}
			catch(Exception e)
			{
				_errorMsg = "AuthChallenge error: " + e.Message + ".";
				_hasError = true;
			}
			return;
		}
		public void Disconnect()
		{
			lock(_syncLock)
			{
				// Setting _stopping also ends a Connect retry loop running on another thread at
				// its next check.
				_stopping = true;
			}
			// Stops the dequeue timer first so no new handling starts, then cancels the read loop,
			// then closes the socket, which makes a pending read fail and return.
			ResetReceivedMsgDequeueTimer();
			try
			{
				if (_processLoopTaskCancellationSource != null)
				{
					_processLoopTaskCancellationSource.Cancel();
					_processLoopTaskCancellationSource.Dispose();
					_processLoopTaskCancellationSource = null;
				}
			}
			catch (Exception e)
			{
				_internalLogger.Warn("Disconnect  error : " + e.Message);
			}
			DisconnectStream();
			if (_logger != null)
			{
				_logger.Flush();
			}
			_status = DataStreamStatus.Stopped;
			ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases the source, timer, client and stream only once. Unlike Disconnect, it raises no
		/// status event and does not flush the logger.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_processLoopTaskCancellationSource != null)
					{
						_processLoopTaskCancellationSource.Cancel();
						_processLoopTaskCancellationSource.Dispose();
						_processLoopTaskCancellationSource = null;
					}
					if (_receivedMsgDequeueTimer != null)
					{
						_receivedMsgDequeueTimer.Stop();
						_receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
						_receivedMsgDequeueTimer.Dispose();
						_receivedMsgDequeueTimer = null;
					}
					if (_tcpClient != null)
					{
						_tcpClient.Close();
						_tcpClient.Dispose();
						_tcpClient = null;
					}
					if (_tcpStream != null)
					{
						_tcpStream.Close();
						_tcpStream.Dispose();
						_tcpStream = null;
					}
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Lets the base class raise this class's ConnectionStatusChanged event.
		/// </summary>
		protected override void OnCxStatusChanged(DataStreamStatusEventArgs args)
		{
			ConnectionStatusChanged?.Invoke(this, args);
		}
		protected override void LogMessage(DateTime receiveDateTime, string msg)
		{
			Logger.LogDataStream(receiveDateTime, msg);
		}
		/// <summary>
		/// Queues a message the same way ProcessLoop does, so messages from the base class are
		/// handled by the timer in arrival order.
		/// </summary>
		protected override void EnqueueMessage(string message, DateTime timestamp)
		{
			_receivedMsgQueue.Enqueue(new Tuple<DateTime, string>(timestamp, message));
		}

		/// <summary>
		/// Disposes any earlier timer, then starts a 20 ms repeating timer whose handler pauses it
		/// while it drains the queue.
		/// </summary>
		private void InitReceivedMsgDequeueTimer()
		{
			ResetReceivedMsgDequeueTimer();
			_receivedMsgDequeueTimer = new Timer(20);
			_receivedMsgDequeueTimer.AutoReset = true;
			_receivedMsgDequeueTimer.Elapsed += ReceivedMsgDequeueTimerElapsed;
			_receivedMsgDequeueTimer.Start();
		}
		private void ResetReceivedMsgDequeueTimer()
		{
			if (_receivedMsgDequeueTimer != null)
			{
				try
				{
					_receivedMsgDequeueTimer.Stop();
					_receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
					_receivedMsgDequeueTimer.Dispose();
				}
				catch (Exception) { }
			}
		}
		/// <summary>
		/// Stops the timer while working, so handler runs never overlap even when handling takes
		/// longer than 20 ms. Everything queued at this moment is moved into a list and handled in
		/// order; items queued meanwhile wait for the next tick.
		/// </summary>
		private void ReceivedMsgDequeueTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				_receivedMsgDequeueTimer.Stop();
				List<Tuple<DateTime, string>> receivedData = new List<Tuple<DateTime, string>>();
				Tuple<DateTime, string> tuple = null;
				while (_receivedMsgQueue.TryDequeue(out tuple))
				{
					receivedData.Add(tuple);
				}
				if (receivedData.Count > 0)
				{
					foreach (Tuple<DateTime, string> message in receivedData)
					{
						HandleMessage(message.Item2, message.Item1);
					}
				}
			}
			catch (Exception ex)
			{
				_internalLogger.Error(GetType().Name + " ReceivedMsgDequeueTimerElapsed error : " + ex.Message);
			}
			finally
			{
				// The timer restarts only while the read loop's source exists and is not
				// cancelled, so after Disconnect or ConnectionLost the handler stops itself. An
				// exception in one message skips the rest of that batch.
				if (_processLoopTaskCancellationSource != null && !_processLoopTaskCancellationSource.IsCancellationRequested)
				{
					_receivedMsgDequeueTimer.Start();
				}
			}
		}

		/// <summary>
		/// Called by the async reader when the server closes the socket or a read throws
		/// IOException; it cancels the loop but leaves the source for Disconnect to dispose.
		/// </summary>
		private void ConnectionLost()
		{
			try
			{
				if (_processLoopTaskCancellationSource != null)
				{
					_processLoopTaskCancellationSource.Cancel();
				}
			}
			catch (Exception) { }

			_status = DataStreamStatus.Stopped;
			ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, "Connection to the datastream lost.", false, true));
		}


		/// <summary>
		/// ProcessLoop received messages from the tcp server
		/// </summary>
		private async Task<object> ProcessLoop()
		{
			try
			{
				// Each pass awaits one batch of complete lines, and all lines from the same read
				// share one UTC timestamp. A null or empty batch, such as a partial line still
				// waiting for its carriage return, just continues the loop.
				while (_tcpStream != null && !_processLoopTaskCancellationToken.IsCancellationRequested)
				{
					string[] messages = await ReadMessageAsync(_processLoopTaskCancellationToken);
					if(EnumerableTools.IsNullOrEmpty(messages) == false) 
					{
						DateTime currMsgsTimestamp = DateTime.UtcNow;
						foreach (string message in messages)
						{
							_receivedMsgQueue.Enqueue(new Tuple<DateTime, string>(currMsgsTimestamp, message));
						}
					}
					if (_tcpStream == null || _processLoopTaskCancellationToken.IsCancellationRequested)
					{
						return null;
					}
				}
				return null;
			}
			catch (Exception e)
			{
				_internalLogger.Warn("ProcessLoop error : " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Writes and flushes synchronously; returns false for a null message, no open stream or
		/// any exception, which is logged.
		/// </summary>
		private bool SendMessage(byte[] msg)
		{
			try
			{
				if (msg == null || _tcpStream == null)
				{
					return false;
				}
				_tcpStream.Write(msg, 0, msg.Length);
				_tcpStream.Flush();
				return true;
			}
			catch (Exception e)
			{
				_internalLogger.Error("Send tcp message error : " + e.Message);
				return false;
			}
		}
		/// <summary>
		/// Async form of SendMessage; it rechecks the stream and the token after each await because
		/// Disconnect may clear the stream meanwhile.
		/// </summary>
		private async Task<bool> SendMessageAsync(byte[] msg, CancellationToken cancellation)
		{
			try
			{
				if (msg == null || _tcpStream == null)
				{
					return false;
				}
				await _tcpStream.WriteAsync(msg, 0, msg.Length, cancellation);
				if (_tcpStream == null || cancellation.IsCancellationRequested)
				{
					return false;
				}
				await _tcpStream.FlushAsync(cancellation);
				if (_tcpStream == null || cancellation.IsCancellationRequested)
				{
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				_internalLogger.Error("Send tcp message async error : " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Blocks for at least one chunk, then keeps reading while the socket reports bytes
		/// available. Returns the complete lines split on carriage returns, with empty entries
		/// removed, or null if no carriage return was read or the stream failed.
		/// </summary>
		private string[] ReadMessage()
		{
			try
			{
				int nbBytesRead = -1;
				int lastEOFIndex = -1;
				int nbCharsRead = _readMessageData.Length;
				do
				{
					try
					{
						Array.Clear(_readBuffer, 0, _readBuffer.Length);
						nbBytesRead = _tcpStream.Read(_readBuffer, 0, _readBuffer.Length);
						// Zero bytes means the remote side closed the connection; complete lines
						// already found in earlier chunks are still returned.
						if (nbBytesRead <= 0)
						{
							break;
						}
					}
					catch (ObjectDisposedException)
					{
						return null;	// Filter about some exceptions that should be hidden
					}
					catch (IOException)
					{
						return null;	// Filter about some exceptions that should be hidden
					}

					char[] chars = new char[_readDecoder.GetCharCount(_readBuffer, 0, nbBytesRead)];
					_readDecoder.GetChars(_readBuffer, 0, nbBytesRead, chars, 0);
					_readMessageData.Append(chars);

					for (int i = chars.Length - 1; i >= 0; --i)
					{
						if (chars[i] == '\r')
						{
							// The index is relative to the whole builder: with 5 leftover
							// characters and a carriage return at position 7 of the new chunk, it
							// becomes 12, so characters 0 to 12 form complete lines. A later chunk
							// without a carriage return keeps the earlier index.
							lastEOFIndex = nbCharsRead + i;
							break;
						}
					}

					nbCharsRead += chars.Length;
				} while (_tcpStream != null && _processLoopTaskCancellationToken.IsCancellationRequested == false && _tcpClient != null && _tcpClient.Available > 0);

				string curSerializedMessage = null;
				if (lastEOFIndex >= 0)
				{
					curSerializedMessage = _readMessageData.ToString(0, lastEOFIndex + 1);
					_readMessageData.Remove(0, lastEOFIndex + 1);
				}

				if (curSerializedMessage != null)
				{
					return curSerializedMessage.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
				}
				return null;
			}
			catch (Exception e)
			{
				_internalLogger.Error("Read tcp message error : " + e.Message);
				return null;
			}
		}
		/// <summary>
		/// Async counterpart of ReadMessage used by ProcessLoop; it differs only in reporting a
		/// closed or failed connection through ConnectionLost.
		/// </summary>
		private async Task<string[]> ReadMessageAsync(CancellationToken cancellation)
		{
			try
			{
				int nbBytesRead = -1;
				int lastEOFIndex = -1;
				int nbCharsRead = _readMessageData.Length;
				do
				{
					try
					{
						Array.Clear(_readBuffer, 0, _readBuffer.Length);
						nbBytesRead = await _tcpStream.ReadAsync(_readBuffer, 0, _readBuffer.Length, cancellation);
						if (nbBytesRead <= 0)
						{
							// The server closed the connection.
							ConnectionLost();
							break;
						}
					}
					catch (ObjectDisposedException)
					{
						return null;	// Filter about some exceptions that should be hidden
					}
					catch (IOException)
					{
						// Only the async reader reports a lost connection. It cancels the process
						// loop and raises Stopped.
						ConnectionLost();
						return null;	// Filter about some exceptions that should be hidden
					}

					char[] chars = new char[_readDecoder.GetCharCount(_readBuffer, 0, nbBytesRead)];
					_readDecoder.GetChars(_readBuffer, 0, nbBytesRead, chars, 0);
					_readMessageData.Append(chars);

					for (int i = chars.Length - 1; i >= 0; --i)
					{
						if (chars[i] == '\r')
						{
							lastEOFIndex = nbCharsRead + i;
							break;
						}
					}

					nbCharsRead += chars.Length;
				} while (_tcpStream != null && _processLoopTaskCancellationToken.IsCancellationRequested == false && _tcpClient != null && _tcpClient.Available > 0);

				string curSerializedMessage = null;
				if (lastEOFIndex >= 0)
				{
					curSerializedMessage = _readMessageData.ToString(0, lastEOFIndex + 1);
					_readMessageData.Remove(0, lastEOFIndex + 1);
				}

				if (curSerializedMessage != null)
				{
					return curSerializedMessage.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
				}
				return null;
			}
			catch (Exception e)
			{
				_internalLogger.Error("Read tcp message async error : " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Sends the options command first, then the subscription object listing four channels with
		/// 0 or 1 values; the results of both sends are not checked.
		/// </summary>
		private void SubscribeToChannels()
		{
			byte[] cmdMsg = CreateCmdMessage("SET", "Options", "{\"SendPartialUpdates\":false}");
			SendMessage(cmdMsg);
			StringBuilder subscribe = new StringBuilder();
			subscribe.Append("{ ");
			subscribe.Append("\"GroupResult\":0,");
			subscribe.Append("\"Result\":0,");
			subscribe.Append("\"RCMsg\":1,");
			subscribe.Append("\"Flag\":1");
			subscribe.Append(" }");
			cmdMsg = CreateCmdMessage("SET", "Subscribe", subscribe.ToString());
			SendMessage(cmdMsg);
		}
		/// <summary>
		/// Closes the stream, then the client, and clears each field in finally, so even a failed
		/// close leaves it null and a later call does nothing.
		/// </summary>
		private void DisconnectStream()
		{
			if (_tcpStream != null)
			{
				try
				{
					_tcpStream.Close();
					_tcpStream.Dispose();
				}
				catch (Exception e)
				{
					_internalLogger.Error("Connect error : " + e.Message);
				}
				finally
				{
					_tcpStream = null;
				}
			}
			if (_tcpClient != null)
			{
				try
				{
					_tcpClient.Close();
					_tcpClient.Dispose();
				}
				catch (Exception e)
				{
					_internalLogger.Error("Connect error : " + e.Message);
				}
				finally
				{
					_tcpClient = null;
				}
			}
		}
	}
}
