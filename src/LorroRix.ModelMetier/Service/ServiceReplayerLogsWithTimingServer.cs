/*
 * Replays recorded data-stream logs to timing clients, keeping the original spacing between
 * message groups, through a timing server built for the stream type. StartServer prepares the
 * replayer and starts two background tasks: the replay loop (ReplayDataStream) and the timing
 * server's Start. It then blocks until both signal. The loop waits out each group's delay and
 * enqueues its messages, and a 10 ms timer drains that queue to the clients the replayer selects.
 * PlayReplayer and PauseReplayer steer the loop through the volatile _pauseReplay flag and the
 * replayer cursor, and _syncLock serializes these control methods.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Atom.Network.Rpc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.ModelMetier.Service;

/// <summary>
/// As ITimingClient it is handed to the timing server when that server is created, and it answers
/// new clients and client requests from the replayer's current state.
/// </summary>
public class ServiceReplayerLogsWithTimingServer : global::Atom.Mvp.Service<LorroRixModel>, global::LorroRix.IService.IServiceReplayerLogsWithTimingServer, global::Atom.Mvp.IService, global::LorroRix.IService.DataStream.ITimingClient, IDisposable
{
	private int _streamType = -1;

	private readonly IDbManager _db;

	private bool _disposed;

	private bool _isReplayRunning;

	private IReplayerWithTimingServer _replayerSource;

	private IReplayerFactory _replayerFactory;

	private ITimingServer _timingServer;

	/// <summary>
	/// Volatile because the replay loop polls it from a pool thread while the control methods set
	/// it; while true, the loop sits in its 100 ms wait.
	/// </summary>
	private volatile bool _pauseReplay;

	private Task _timingServerTask;

	private Task _replayLogsTask;

	private CancellationTokenSource? _replayLogsTaskCancellationSource;

	/// <summary>
	/// Copied out of the source so the send timer can still test cancellation after StopReplayer
	/// sets the source to null.
	/// </summary>
	private CancellationToken _replayLogsTaskCancellationToken;

	/// <summary>
	/// Cancels only the wait before the next message group; CancelWaitForNextLog replaces it with a
	/// fresh source so later waits are not cut short.
	/// </summary>
	private CancellationTokenSource? _taskDelayCancellationSource;

	private AutoResetEvent? _timingServerReady;

	/// <summary>
	/// Signalled when the replay loop starts running, and again when it exits, so StartServer is
	/// released even if the loop fails before starting.
	/// </summary>
	private AutoResetEvent? _logReplayerReady;

	private System.Timers.Timer _sendMsgTimer;

	/// <summary>
	/// Taken by StartServer, StopServer, PauseReplayer and PlayReplayer; StartServer calling
	/// StopServer re-enters it on the same thread, which lock permits.
	/// </summary>
	private readonly object _syncLock = new object();

	/// <summary>
	/// The replay loop and PlayReplayer fill it and SendMsgTimerElapsed drains it on another
	/// thread, hence a concurrent queue.
	/// </summary>
	private ConcurrentQueue<RawReplayerMessage> _sendMsgQueue;

	public long ReplayerCurrentSessionId
	{
		get
		{
			// Returns -1 when there is no session or the replay is neither running nor paused; a
			// paused replay still reports its session id.
			if (_replayerSource?.LorroRixSession == null || (!_isReplayRunning && !_pauseReplay))
			{
				return -1L;
			}
			return _replayerSource.LorroRixSession.Id;
		}
	}

	public ReplayerLogsStatus ReplayerCurrentStatus
	{
		get
		{
			// Paused counts as Started, and StartServer leaves the replay paused, so the status
			// reads Started as soon as the loop exists.
			if (_replayerSource != null && (_pauseReplay || _isReplayRunning))
			{
				return ReplayerLogsStatus.Started;
			}
			return ReplayerLogsStatus.Stopped;
		}
	}

	public AutoResetEvent TimingServerReady => _timingServerReady;

	public ServiceReplayerLogsWithTimingServer(IDbManager db, IReplayerFactory replayerFactory)
	{
		_db = db;
		_replayerFactory = replayerFactory;
	}

	public ReplayerLogsStatus StartServer(byte[] rawData, int streamType, long sessionId, Guid instanceId, out string? err)
	{
		err = null;
		try
		{
			lock (_syncLock)
			{
				// A running server for a different stream type is stopped before anything else is
				// checked.
				if (_streamType != streamType && _timingServer != null && _timingServer.IsStarted)
				{
					StopServer(out err);
				}
				// Data, session and event are checked in that order; each failure returns Stopped
				// with a message before any replay state is created.
				if (rawData.IsNullOrEmpty())
				{
					err = "There is no data to replay.";
					return ReplayerLogsStatus.Stopped;
				}
				Session session = base.Mdl.SrvEventSession.GetSession(sessionId);
				if (session == null)
				{
					err = "Unable to find the current session.";
					return ReplayerLogsStatus.Stopped;
				}
				Event @event = base.Mdl.SrvEventSession.GetEvent(session.EventId);
				if (@event == null)
				{
					err = "Unable to find the current event.";
					return ReplayerLogsStatus.Stopped;
				}
				RaceItem raceStartBySession = _db.RaceItemRepo.GetRaceStartBySession(sessionId);
				// The stored config is deserialized with the stream type saved with it, while the
				// replayer and timing server are built for the requested streamType; a missing
				// config is passed on as null.
				DataStreamConfig dataStreamConfig = base.Mdl.SrvDataStream.GetDataStreamConfig(sessionId);
				IDataStreamConfig sessionIDataStreamConfig = null;
				if (dataStreamConfig != null)
				{
					sessionIDataStreamConfig = DataStreamConfigFactory.DeserializeConfig(dataStreamConfig.Config, (EDataStream)dataStreamConfig.EDataStreamType) as IDataStreamConfig;
				}
				_replayerSource = _replayerFactory.CreateReplayerWithServer((EDataStream)streamType, sessionIDataStreamConfig, @event, session, raceStartBySession, instanceId, base.Mdl);
				if (_replayerSource == null)
				{
					err = "Unable to initialize the replayer.";
					return ReplayerLogsStatus.Stopped;
				}
				// PrepareDataToReplay fills err itself on failure.
				if (!_replayerSource.PrepareDataToReplay(rawData, out err))
				{
					return ReplayerLogsStatus.Stopped;
				}
				_replayLogsTaskCancellationSource = new CancellationTokenSource();
				_replayLogsTaskCancellationToken = _replayLogsTaskCancellationSource.Token;
				// The replay begins paused: the loop polls every 100 ms until PlayReplayer clears
				// the flag.
				_pauseReplay = true;
				_timingServerReady = new AutoResetEvent(initialState: false);
				_logReplayerReady = new AutoResetEvent(initialState: false);
				_sendMsgQueue = new ConcurrentQueue<RawReplayerMessage>();
				// The send timer runs before the timing server exists; sends use _timingServer?.,
				// and the queue stays empty while paused.
				InitSendMsgTimer();
				_timingServer = _replayerFactory.CreateTimingServer((EDataStream)streamType, this, sessionIDataStreamConfig, base.Logger);
				if (_timingServer == null)
				{
					err = "Unable to create the timing server corresponding to the data stream type";
					return ReplayerLogsStatus.Stopped;
				}
				// Any error text returned by the replay loop stops the server.
				_replayLogsTask = Task.Run(async delegate
				{
					if (!string.IsNullOrEmpty(await ReplayDataStream(_replayLogsTaskCancellationToken)))
					{
						StopServer(out string _);
					}
				}, _replayLogsTaskCancellationToken);
				string serverStartErr = null;
				// The continuation runs however Start ends (success, fault or cancellation). It
				// releases StartServer, stops the send timer and the replay loop, and broadcasts a
				// Stopped message carrying serverStartErr to all gRPC clients.
				_timingServerTask = Task.Run(async delegate
				{
					serverStartErr = await _timingServer.Start(sessionIDataStreamConfig);
				}).ContinueWith(delegate
				{
					_timingServerReady.Set();
					ResetSendMsgTimer();
					StopReplayer(out string _);
					if (_replayerSource != null)
					{
						WcfMsgSetReplayerLogs wcfMsgSetReplayerLogs = new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(null, Guid.Empty, ReplayerLogsStatus.Stopped, -1, _replayerSource.LorroRixSession.Id, false, false, 0.0));
						wcfMsgSetReplayerLogs.Result = new WcfMsgSetReplayerLogs.Results(Guid.Empty, serverStartErr, ReplayerLogsStatus.Stopped, _replayerSource.LorroRixSession.Id, true);
						_replayerSource = null;
						base.Mdl.GrpcServer.SendToAllClient(wcfMsgSetReplayerLogs);
					}
				});
				// Waits first for the loop to start or exit, then for the Start task to complete,
				// all while holding _syncLock, so other control calls wait meanwhile.
				_logReplayerReady.WaitOne();
				_timingServerReady.WaitOne();
				err = serverStartErr;
				// Started is returned only if the loop still reports running at the moment both
				// events have been signalled.
				if (!_isReplayRunning)
				{
					return ReplayerLogsStatus.Stopped;
				}
				return ReplayerLogsStatus.Started;
			}
		}
		catch (Exception ex)
		{
			// Any exception yields Stopped and clears the running flag; err keeps whatever it held
			// when the exception was thrown.
			base.Mdl.Logger.Error("StartReplayer error " + ex.Message);
			_isReplayRunning = false;
			return ReplayerLogsStatus.Stopped;
		}
	}

	public ReplayerLogsStatus StopServer(out string? err)
	{
		err = null;
		lock (_syncLock)
		{
			// The send timer is stopped before the server; the replay task is not cancelled by
			// this method.
			ResetSendMsgTimer();
			try
			{
				if (_timingServer != null)
				{
					_timingServer.Stop();
				}
				return ReplayerLogsStatus.Stopped;
			}
			catch (Exception ex)
			{
				base.Mdl.Logger.Error("StartReplayer error " + ex.Message);
				return ReplayerLogsStatus.Stopped;
			}
			finally
			{
				// Cleared even when Stop throws, so the next StartServer builds a new server.
				_timingServerTask = null;
				_timingServer = null;
			}
		}
	}

	/// <summary>
	/// racetime is ignored. Only the flag is raised, and the loop reads it at its next pause check,
	/// so a group whose wait has already ended is still sent.
	/// </summary>
	public ReplayerLogsStatus PauseReplayer(double racetime, out string? err)
	{
		err = null;
		lock (_syncLock)
		{
			_pauseReplay = true;
		}
		return ReplayerLogsStatus.Started;
	}

	/// <summary>
	/// Pauses, asks the replayer to move its cursor to racetime, queues the messages it returns,
	/// restarts the replay clock and unpauses. The callback cancels the loop's pending wait so it
	/// re-reads the cursor instead of sleeping toward the old group. _replayerSource is used
	/// unchecked, so a successful StartServer must come first.
	/// </summary>
	public ReplayerLogsStatus PlayReplayer(double racetime, out string? err)
	{
		IEnumerable<RawReplayerMessage> messages = null;
		err = null;
		lock (_syncLock)
		{
			_pauseReplay = true;
			messages = _replayerSource.SetCursorAtRacetime(racetime, delegate
			{
				CancelWaitForNextLog();
			});
			if (!messages.IsNullOrEmpty())
			{
				foreach (RawReplayerMessage item in messages)
				{
					SendLogToClient(item);
				}
			}
			_replayerSource.StartReplayLogDatetime = DateTime.UtcNow;
			_pauseReplay = false;
		}
		return ReplayerLogsStatus.Started;
	}

	/// <summary>
	/// Replies go straight to the requesting client through the timing server, bypassing the queue.
	/// An empty id or message is ignored, and errors are only logged.
	/// </summary>
	public void ReceiveClientRequest(Guid clientId, string message)
	{
		try
		{
			if (clientId != Guid.Empty && !string.IsNullOrEmpty(message))
			{
				IEnumerable<RawReplayerMessage> messages = _replayerSource?.HandleClientRequest(clientId, message);
				if (!messages.IsNullOrEmpty())
				{
					foreach (RawReplayerMessage item in messages)
					{
						_timingServer?.SendMessage(clientId, item);
					}
				}
			}
		}
		catch (Exception ex)
		{
			base.Logger.Error(GetType().Name + ".ReceiveClientRequest error : " + ex.Message);
		}
	}

	/// <summary>
	/// Messages the replayer returns for a new client go only to that client, sent directly rather
	/// than queued.
	/// </summary>
	public void WelcomeClient(Guid clientId)
	{
		try
		{
			if (clientId != Guid.Empty)
			{
				IEnumerable<RawReplayerMessage> messages = _replayerSource?.WelcomeClient(clientId);
				if (!messages.IsNullOrEmpty())
				{
					foreach (RawReplayerMessage item in messages)
					{
						_timingServer?.SendMessage(clientId, item);
					}
				}
			}
		}
		catch (Exception ex)
		{
			base.Logger.Error(GetType().Name + ".WelcomeClient error : " + ex.Message);
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only the first call does any work; the disposing: false path just sets the flag.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (!_disposed)
		{
			if (disposing)
			{
				_logReplayerReady?.Dispose();
				_logReplayerReady = null;
				// Disposing a Task that has not completed throws, so a replay task still running
				// is not disposed: it ends on the cancellation below.
				if (_replayLogsTask != null && _replayLogsTask.IsCompleted)
				{
					_replayLogsTask.Dispose();
				}
				_replayLogsTask = null;
				// Cancelling before disposing ends the replay loop at its next check and keeps the
				// send timer from restarting itself.
				if (_replayLogsTaskCancellationSource != null)
				{
					_replayLogsTaskCancellationSource!.Cancel();
					_replayLogsTaskCancellationSource!.Dispose();
					_replayLogsTaskCancellationSource = null;
				}
				if (_sendMsgTimer != null)
				{
					_sendMsgTimer.Stop();
					_sendMsgTimer.Elapsed -= SendMsgTimerElapsed;
					_sendMsgTimer.Dispose();
					_sendMsgTimer = null;
				}
				if (_taskDelayCancellationSource != null)
				{
					_taskDelayCancellationSource!.Cancel();
					_taskDelayCancellationSource!.Dispose();
					_taskDelayCancellationSource = null;
				}
				_timingServerReady?.Dispose();
				_timingServerReady = null;
				if (_timingServerTask != null && _timingServerTask.IsCompleted)
				{
					_timingServerTask.Dispose();
				}
				_timingServerTask = null;
			}
			_disposed = true;
		}
	}

	/// <summary>
	/// Returns null when cancellation ends the loop, and an error text when there is no data or an
	/// exception occurs. Groups are taken by position Cursor in the dictionary's enumeration, and
	/// their keys are used as race times in milliseconds.
	/// </summary>
	private async Task<string?> ReplayDataStream(CancellationToken dataStreamListenerTaskCancellationToken)
	{
		try
		{
			if (_replayerSource?.RawMessagesToReplay == null)
			{
				return "No Data to replay";
			}
			Dictionary<long, List<RawReplayerMessage>> replayerMsgList = _replayerSource.RawMessagesToReplay;
			// Seeds the previous race time from the starting group, so the first fallback delay is
			// zero.
			if (_replayerSource.RawMessagesToReplay.Count > _replayerSource.Cursor)
			{
				var startGroup = _replayerSource.RawMessagesToReplay.ElementAt(_replayerSource.Cursor);
				_replayerSource.ReplayerPreviousRaceTime = startGroup.Key;
			}
			_isReplayRunning = true;
			// Releases StartServer's first wait only after _isReplayRunning is true.
			_logReplayerReady!.Set();
			_taskDelayCancellationSource = new CancellationTokenSource();
			_replayerSource.StartReplayLogDatetime = DateTime.UtcNow;
			while (_replayLogsTaskCancellationSource != null && !_replayLogsTaskCancellationSource.IsCancellationRequested)
			{
				// This Task.Delay takes no token, so cancellation is noticed within one 100 ms
				// poll.
				while (_pauseReplay || _replayerSource.IsMovingCursor)
				{
					if (_replayLogsTaskCancellationSource == null || _replayLogsTaskCancellationSource.IsCancellationRequested)
					{
						break;
					}
					await Task.Delay(100);
				}
				if (_replayLogsTaskCancellationSource == null || _replayLogsTaskCancellationSource.IsCancellationRequested)
				{
					break;
				}
				var group = new KeyValuePair<long, List<RawReplayerMessage>?>(-1L, null);
				if (replayerMsgList.Count > _replayerSource.Cursor)
				{
					group = replayerMsgList.ElementAt(_replayerSource.Cursor);
				}
				if (_replayLogsTaskCancellationSource == null || _replayLogsTaskCancellationSource.IsCancellationRequested)
				{
					break;
				}
				// A group with key -1 or no list, as when the cursor is past the end, gets no
				// wait.
				if (group.Key > -1 && group.Value != null)
				{
					long millisecondsDelay = 0L;
					RawReplayerMessage rawReplayerMessage = group.Value?.FirstOrDefault();
					if (rawReplayerMessage != null)
					{
						TimeSpan timeSpan = DateTime.UtcNow - _replayerSource.StartReplayLogDatetime;
						// The delay is the message's offset into the log minus the time already
						// spent replaying. A message 12.5 s after StartLogDatetime, with 10 s
						// elapsed since StartReplayLogDatetime, waits 2500 ms, and a result of
						// -300 ms is clamped to 0 below.
						millisecondsDelay = (int)(rawReplayerMessage.MessageDateTime - _replayerSource.StartLogDatetime - timeSpan).TotalMilliseconds;
					}
					else
					{
						// Without a first message, the wait is the race-time gap from the previous
						// group: keys 60000 and 61500 give 1500 ms.
						millisecondsDelay = group.Key - _replayerSource.ReplayerPreviousRaceTime;
					}
					if (millisecondsDelay < 0)
					{
						millisecondsDelay = 0L;
					}
					try
					{
						// A cancellation from CancelWaitForNextLog is swallowed, so the loop
						// carries on and re-reads the cursor.
						await Task.Delay(TimeSpan.FromMilliseconds(millisecondsDelay), _taskDelayCancellationSource!.Token).ConfigureAwait(continueOnCapturedContext: false);
					}
					catch (Exception)
					{
					}
				}
				if (_replayLogsTaskCancellationSource == null || _replayLogsTaskCancellationSource.IsCancellationRequested)
				{
					break;
				}
				// Nothing is sent while the cursor is moving, and the group is re-read because the
				// cursor may have changed during the wait.
				if (!_replayerSource.IsMovingCursor)
				{
					if (replayerMsgList.Count > _replayerSource.Cursor)
					{
						group = replayerMsgList.ElementAt(_replayerSource.Cursor);
					}
					if (group.Value != null)
					{
						foreach (RawReplayerMessage message in group.Value)
						{
							if (_replayLogsTaskCancellationSource == null || _replayLogsTaskCancellationSource.IsCancellationRequested)
							{
								break;
							}
							SendLogToClient(message);
						}
					}
					// After the last group the replay pauses with the cursor clamped to the last
					// index: with 5 groups, Cursor 4 becomes 5, then goes back to 4 and the replay
					// pauses.
					_replayerSource.ReplayerPreviousRaceTime = group.Key;
					_replayerSource.Cursor++;
					if (replayerMsgList.Count <= _replayerSource.Cursor)
					{
						_pauseReplay = true;
						_replayerSource.Cursor = replayerMsgList.Count - 1;
					}
				}
			}
			return null;
		}
		catch (Exception ex)
		{
			// The error text is returned so the launching task stops the server.
			_isReplayRunning = false;
			base.Logger.Error("ReplayDataStream error : " + ex.Message);
			return ex.Message;
		}
		finally
		{
			// Always signals, so StartServer is never left waiting on this event after the loop
			// exits.
			_logReplayerReady?.Set();
		}
	}

	/// <summary>
	/// Cuts the current inter-group wait short and installs a new source, so the loop's next
	/// Task.Delay gets a token that is not cancelled; exceptions from Cancel are ignored.
	/// </summary>
	private void CancelWaitForNextLog()
	{
		try
		{
			_taskDelayCancellationSource?.Cancel();
		}
		catch (Exception)
		{
		}
		if (_taskDelayCancellationSource != null)
		{
			_taskDelayCancellationSource!.Dispose();
			_taskDelayCancellationSource = null;
		}
		_taskDelayCancellationSource = new CancellationTokenSource();
	}

	/// <summary>
	/// Cancels the loop and waits up to 5 s for it. The task, the source and the running flag are
	/// cleared in every case, even if the task is still running.
	/// </summary>
	private void StopReplayer(out string? err)
	{
		err = null;
		try
		{
			if (_isReplayRunning)
			{
				_replayLogsTaskCancellationSource?.Cancel();
				try
				{
					if (_replayLogsTask != null)
					{
						_replayLogsTask!.Wait(5000);
					}
				}
				catch (AggregateException)
				{
				}
			}
		}
		catch (Exception ex)
		{
			base.Mdl.Logger.Error("StartReplayer error " + ex.Message);
			err = ex.Message;
		}
		finally
		{
			_replayLogsTask = null;
			_replayLogsTaskCancellationSource = null;
			_isReplayRunning = false;
		}
	}

	/// <summary>
	/// Messages are queued rather than sent here, so the replay loop does not wait on network
	/// sends.
	/// </summary>
	private void SendLogToClient(RawReplayerMessage result)
	{
		_sendMsgQueue!.Enqueue(result);
	}

	/// <summary>
	/// Disposes any earlier timer, then starts a repeating 10 ms timer.
	/// </summary>
	private void InitSendMsgTimer()
	{
		ResetSendMsgTimer();
		_sendMsgTimer = new System.Timers.Timer(10);
		_sendMsgTimer.AutoReset = true;
		_sendMsgTimer.Elapsed += SendMsgTimerElapsed;
		_sendMsgTimer.Start();
	}

	/// <summary>
	/// Stops, unhooks and disposes the timer, ignoring failures; the field keeps its reference.
	/// </summary>
	private void ResetSendMsgTimer()
	{
		if (_sendMsgTimer == null)
		{
			return;
		}
		try
		{
			_sendMsgTimer.Stop();
			_sendMsgTimer.Elapsed -= SendMsgTimerElapsed;
			_sendMsgTimer.Dispose();
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Stops its own timer while working and restarts it in finally, so runs do not overlap despite
	/// AutoReset, and it stays stopped once the replay token is cancelled. The queue is drained
	/// into a list first, so messages enqueued during sending wait for the next tick.
	/// </summary>
	private void SendMsgTimerElapsed(object? sender, ElapsedEventArgs e)
	{
		try
		{
			_sendMsgTimer!.Stop();
			List<RawReplayerMessage> list = new List<RawReplayerMessage>();
			while (_sendMsgQueue!.TryDequeue(out var queuedMessage))
			{
				list.Add(queuedMessage);
			}
			foreach (RawReplayerMessage item in list)
			{
				IEnumerable<Guid> clientListToSendMessage = _replayerSource.GetClientListToSendMessage(item);
				if (!clientListToSendMessage.IsNullOrEmpty())
				{
					foreach (Guid clientId in clientListToSendMessage)
					{
						_timingServer?.SendMessage(clientId, item);
					}
				}
			}
		}
		catch (Exception ex)
		{
			base.Logger.Error("SendMsgTimerElapsed error : " + ex.Message);
		}
		finally
		{
			if (!_replayLogsTaskCancellationToken.IsCancellationRequested)
			{
				_sendMsgTimer!.Start();
			}
		}
	}
}
