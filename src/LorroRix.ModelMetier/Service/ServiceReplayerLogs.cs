using Atom.Core;
using Atom.Network;
using NLog;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace LorroRix.ModelMetier.Service
{
    /// <summary>
    /// Provides a service for managing the replay of log data streams, including starting, stopping, pausing, and handling
    /// session events for replayed data.
    /// </summary>
    /// <remarks>ServiceReplayerLogs extends ServiceDataStreamBase to support real-time playback of
    /// previously recorded data streams. Only one replay session can be active at a time.
    /// All replayed events are processed as if they were occurring live, enabling accurate simulation and playback.</remarks>
    public class ServiceReplayerLogs : ServiceDataStreamBase, IServiceReplayerLogs
    {
        #region Variables

        /// <summary>
        /// Used to Lock shared ressources.
        /// </summary>
        private object _syncLock = new object();

        /// <summary>
        /// Indicate that the replayer is running
        /// </summary>
        private bool _isReplayRunning;

        /// <summary>
        /// Source Replayer providing the messages to replay
        /// </summary>
        private IReplayer _replayerSource;

        /// <summary>
        /// Used to create replayers
        /// </summary>
        private IReplayerFactory _replayerFactory;

        /// <summary>
        /// Indicate to pause Replayer streaming
        /// </summary>
        private volatile bool _pauseReplay;

        /// <summary>
        /// Indicates whether the object has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Timer used to dequeue received RawFifoMessages
        /// </summary>
        private System.Timers.Timer _receivedMsgDequeueTimer;

        /// <summary>
        /// Synchronization flag for dequeue timer
        /// 0 = Processing finished (free the sync point)
        /// 1 = processing is running (waiting..)
        /// </summary>
        private int _timerDequeueMessageSyncPoint;

        /// <summary>
        /// Fifo used to dequeue received RawFifoMessages
        /// </summary>
        private ConcurrentQueue<RawReplayerMessage> _receivedMsgQueue;

        /// <summary>
        /// Tells if the replayer completion process is running to avoid multiple StopReplayer call and unnecessary client message sending
        /// </summary>
        private long _isReplayCompleted;

        #endregion

        /// <summary>
        /// Initializes a new instance of the ServiceReplayerLogs class using the specified database manager and replayer
        /// factory.
        /// </summary>
        /// <param name="db">The database manager used to access and manipulate the underlying data store.</param>
        /// <param name="replayerFactory">The factory responsible for creating replayer instances used to replay log data.</param>
        public ServiceReplayerLogs(IDbManager db, IReplayerFactory replayerFactory) : base(db)
        {
            _replayerFactory = replayerFactory;
        }

        /// <summary>
        /// Gets the current active session object if a replay is running; otherwise, returns null.
        /// </summary>
        public override Session CurrentSession => _replayerSource?.LorroRixSession;

        /// <summary>
        /// Gets the event currently associated with the data stream, or null if no event available.
        /// </summary>
        public override Event CurrentEvent => _replayerSource?.LorroRixEvent;

        /// <summary>
        /// Gets the identifier of the current session being replayed, or -1 if no session is being replayed.
        /// </summary>
        public long ReplayerCurrentSessionId => _replayerSource?.LorroRixSession != null && (_isReplayRunning || _pauseReplay) ? _replayerSource.LorroRixSession.Id : -1;

        /// <summary>
        /// Gets the current status of the replayer logs.
        /// </summary>
        public ReplayerLogsStatus ReplayerCurrentStatus
        {
            get
            {
                if (_replayerSource != null)
                {
                    // Pause has priority
                    if (_pauseReplay)
                    {
                        return ReplayerLogsStatus.Paused;
                    }
                    // then if playing
                    if (_isReplayRunning)
                    {
                        return ReplayerLogsStatus.Started;
                    }
                }

                return ReplayerLogsStatus.Stopped;
            }
        }

        #region Methods

        /// <summary>
        /// Starts playback of logged telemetry data for the specified session and stream type, optionally converting passing
        /// times to the local time of day.
        /// </summary>
        /// <param name="rawData">The raw log data to be replayed. Cannot be null or empty.</param>
        /// <param name="streamType">The type of data stream to replay. Must correspond to a valid EDataStream value.</param>
        /// <param name="sessionId">The unique identifier of the session to replay. Must refer to an existing session.</param>
        /// <param name="convertPassingToCurrentTimeOfTheDay">true to convert passing times in the log data to the local time of day; otherwise, false to replay times as
        /// recorded.</param>
        /// <param name="instanceId">A unique identifier for the replayer instance. Used to distinguish between multiple replayers.</param>
        /// <param name="err">When this method returns, contains an error message if the replay could not be started; otherwise, null.</param>
        /// <returns>A value of type ReplayerLogsStatus indicating the result of the operation. Returns ReplayerLogsStatus.Started
        /// if replay starts or is already running; otherwise, returns ReplayerLogsStatus.Stopped and sets the out parameter
        /// err to an explanatory message.</returns>
        public ReplayerLogsStatus StartReplayer(byte[] rawData, int streamType, long sessionId, bool convertPassingToCurrentTimeOfTheDay, Guid instanceId, out string err)
        {
            err = null;
            try
            {
                lock (_syncLock)
                {
                    //
                    // Handling restart of same data/session
                    //
                    // NO nee to checkData length... restart of the same log even if nothing to replay at all
                    if (rawData.IsNullOrEmpty() &&
                        _isReplayRunning &&
                        _replayerSource!= null &&
                        _replayerSource.LorroRixSession!=null &&
                        _replayerSource.LorroRixSession.Id == sessionId)
                    {
                        // Turn off pause if necessary
                        _pauseReplay = false;

                        return ReplayerLogsStatus.Started;
                    }

                    // Check new data to replay if no valid session had been found (running or in pause)
                    if (rawData.IsNullOrEmpty())
                    {
                        err = "There is no data to replay.";
                        return ReplayerLogsStatus.Stopped;
                    }

                    // Normal process to restart
                    // Replay already running
                    if (_isReplayRunning)
                    {
                        err = "A replay is currently running. You have to stop the current one before to start a new replay.";
                        return ReplayerLogsStatus.Started;
                    }

                    //
                    // A new Replayer should be started
                    //

                    // Clear tasks
                    StopListeningTask();
                    StopStreamingTask();
                    // A fresh queue drops any messages left over from a previous replay, so they
                    // cannot reach the new replayer.
                    _receivedMsgQueue = new ConcurrentQueue<RawReplayerMessage>();
                    _fifos?.Dispose();

                    // Clear previous data
                    ClearCurrentWorkingData();

                    // Fill needed data...
                    Session session = Mdl.SrvEventSession.GetSession(sessionId);
                    if (session == null)
                    {
                        err = "Unable to find the current session.";
                        return ReplayerLogsStatus.Stopped;
                    }

                    Event evt = Mdl.SrvEventSession.GetEvent(session.EventId);
                    if (evt == null)
                    {
                        err = "Unable to find the current event.";
                        return ReplayerLogsStatus.Stopped;
                    }

                    RaceItem raceStart = Db.RaceItemRepo.GetRaceStartBySession(sessionId);
                    DataStreamConfig cfgDb = Mdl.SrvDataStream.GetDataStreamConfig(sessionId);
                    IDataStreamConfig cfg = null;
                    if (cfgDb != null)
                    {
                        // With no stored config for the session, cfg stays null and the factory
                        // gets null.
                        cfg = DataStreamConfigFactory.DeserializeConfig(cfgDb.Config, (EDataStream)cfgDb.EDataStreamType) as IDataStreamConfig;
                    }

                    // Only some stream types may update the race time of the day
                    _canUseRaceItemUpdateRaceTime = _canUpdateRaceTimeStream.Contains(streamType);

                    // Create Replayer
                    _replayerSource = _replayerFactory.CreateReplayer((EDataStream)streamType, cfg, evt, session, raceStart, instanceId, convertPassingToCurrentTimeOfTheDay, Mdl);
                    if (_replayerSource == null)
                    {
                        err = "Unable to initialize the replayer.";
                        return ReplayerLogsStatus.Stopped;
                    }

                    // Fill raw messages needed from file/datatable
                    if (!_replayerSource.PrepareDataToReplay(rawData, out err))
                    {
                        return ReplayerLogsStatus.Stopped;
                    }

                    // Initialize source (fifo, timer, events, etc...)
                    _dataStreamListenerTaskCancellationSource = new CancellationTokenSource();
                    _dataStreamListenerTaskCancellationToken = _dataStreamListenerTaskCancellationSource.Token;

                    // Create fifo object
                    _fifos = new FifoDataStream(_dataStreamListenerTaskCancellationToken);
                    InitializeMappingTables(evt.Id);

                    // Pass fifo to replayer
                    _replayerSource.InitializeReplay(_fifos);

                    // Timer to process messages in main thread
                    InitReceivedMsgDequeueTimer();


                    // Start Fifo Dequeuer Task
                    _isReplayCompleted = 0;
                    _dataStreamListenerTask = Task.Run(async () => await ListenForDataStream(_dataStreamListenerTaskCancellationToken), _dataStreamListenerTaskCancellationToken);

                    // Start Provider Task
                    _dataStreamProviderTask = Task.Run(async () => await ReplayDataStream(_dataStreamListenerTaskCancellationToken), _dataStreamListenerTaskCancellationToken);

                    // ContinueWith is executed when the provider task ends
                    _dataStreamProviderTask.ContinueWith(t =>
                    {

                        // CAS where REPLAY FILE FINISHED BUT RECEIVE_EVENT TAKE EXTRA TIME TO BE TREATED... THEN HANDLE THIS CASE
                        // if called multiple times STOP_REPLAYER 2 times may be seen
                        Interlocked.Increment(ref _isReplayCompleted);

                        // Wait to finish message processing as StopReplayer cancels timer
                        if (_dataStreamListenerTaskCancellationSource != null &&
                            !_dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                        {
                            int waitCount = 0;
                            // Drains what the provider already queued before StopReplayer stops
                            // the dequeue timer, so the tail of the log is still handed to the
                            // replayer. The loop gives up after 10000 polls of 50 ms, which is 500
                            // seconds.
                            while (_receivedMsgQueue.Count > 0 && waitCount < 10000) // max 500 seconds
                            {
                                waitCount++;
                                Thread.Sleep(50);
                            }
                        }

                        string msg = null;
                        // StopReplayer takes _syncLock. This continuation runs on a pool thread
                        // after the provider task ends, so it never blocks on the lock held inside
                        // StartReplayer.
                        StopReplayer(out msg);

                        // _replayerSource is read here after StopReplayer, which leaves it set, so
                        // the notification still carries the session id of the replay that just
                        // ended.
                        WcfMsgSetReplayerLogs wcfEvtModeNotif = new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(null, Guid.Empty, ReplayerLogsStatus.Stopped, -1, _replayerSource.LorroRixSession.Id, _replayerSource.ConvertPassingTimeToTimeOfTheDay, false, 0d));
                        wcfEvtModeNotif.Result = new WcfMsgSetReplayerLogs.Results(Guid.Empty, msg, ReplayerLogsStatus.Stopped, _replayerSource.LorroRixSession.Id, false);
                        Mdl.GrpcServer.SendToAllClient(wcfEvtModeNotif);
                    });

                    // The flag is set after the continuation is attached. If the provider ends at
                    // once, StopReplayer may run before this line, and the flag can stay true even
                    // though the tasks have already ended.
                    _isReplayRunning = (_dataStreamListenerTask != null && _dataStreamProviderTask != null) ? true : false;
                    return _isReplayRunning ? ReplayerLogsStatus.Started : ReplayerLogsStatus.Stopped;

                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("StartReplayer error " + ex.Message);
                _isReplayRunning = false;

                ResetReceivedMsgDequeueTimer();

                return ReplayerLogsStatus.Stopped;
            }
        }

        /// <summary>
        /// Stops the replayer and releases any resources associated with data streaming tasks.
        /// </summary>
        /// <remarks>This method waits up to five seconds for data streaming tasks to complete after
        /// requesting cancellation. If a task does not exit within the timeout, it is not forcibly terminated. After stopping, all
        /// replayer task resources are cleared and the replayer can be restarted.</remarks>
        /// <param name="err">Always set to null.</param>
        /// <returns>The status of the replayer after attempting to stop, ReplayerLogsStatus.Stopped.</returns>
        public ReplayerLogsStatus StopReplayer(out string err)
        {
            err = null;
            lock (_syncLock)
            {
                try
                {
                    // Stop receive dequeue
                    ResetReceivedMsgDequeueTimer();


                    if (_isReplayRunning)
                    {
                        // Cancellation and the waits happen only while a replay is flagged as
                        // running. The finally block clears the task fields in every case.
                        _dataStreamListenerTaskCancellationSource?.Cancel();

                        // Wait for the tasks to exit
                        try
                        {
                            // Each wait is limited to 5000 ms. A task still running after that is
                            // left to finish on its own, but its field is still nulled.
                            _dataStreamProviderTask?.Wait(5000);
                        }
                        catch (AggregateException)
                        {
                            //Task completed prematurely... good
                        }

                        // Wait for the tasks to exit
                        try
                        {
                            _dataStreamListenerTask?.Wait(5000);
                        }
                        catch (AggregateException)
                        {
                            //Task completed prematurely... good
                        }
                    }

                    return ReplayerLogsStatus.Stopped;
                }
                catch (Exception ex)
                {
                    Mdl.Logger.Error("StartReplayer error " + ex.Message);
                    return ReplayerLogsStatus.Stopped;
                }
                finally
                {
                    // _replayerSource is kept, so CurrentSession, the resume-by-session path in
                    // StartReplayer and the end notification can still read the session.
                    _dataStreamListenerTask = null;
                    _dataStreamProviderTask = null;
                    _dataStreamListenerTaskCancellationSource = null;
                    _isReplayRunning = false;
                    _pauseReplay = false;
                }
            }
        }

        /// <summary>
        /// Pauses the current replay operation and returns the updated replayer status.
        /// </summary>
        /// <param name="err">When this method returns, contains an error message if an error occurred; otherwise, null.</param>
        /// <returns>The status of the replayer after the pause operation is performed.</returns>
        public ReplayerLogsStatus PauseReplayer(out string err)
        {
            lock (_syncLock)
            {
                err = null;
                // This only sets the flag. The provider loop checks it once per group, so a group
                // already being enqueued is finished before the pause takes effect.
                _pauseReplay = true;
                return ReplayerLogsStatus.Paused;
            }
        }

        /// <summary>
        /// Enables or disables automatic session detection for the current data stream.
        /// </summary>
        /// <remarks>This method only applies to data streams that support automatic session detection.
        /// If the current data stream does not inherit or implement the required interface, the setting is
        /// ignored.</remarks>
        /// <param name="autoSessionEnabled">true to enable automatic session detection; false to disable it.</param>
        public void SetAutoSessionEnabledOnCurrentDataStream(bool autoSessionEnabled)
        {
            // Only replayers that implement IAutoSessionSupported take this setting. Any other
            // replayer ignores it.
            if (_replayerSource is IAutoSessionSupported hanldeAutoSessionDataStream)
            {
                hanldeAutoSessionDataStream.IsSessionAutoEnabled = autoSessionEnabled;
            }
        }

        /// <summary>
        /// Sets the session auto-filter for the current data stream if it supports auto-session functionality.
        /// </summary>
        /// <remarks>This method has no effect if the current data stream does not support automatic
        /// session filtering.</remarks>
        /// <param name="autoSessionFilter">The session filter value to apply. This should specify the criteria for automatically filtering sessions
        /// in the data stream.</param>
        public void SetAutoSessionFilterOnCurrentDataStream(string autoSessionFilter)
        {
            if (_replayerSource is IAutoSessionSupported hanldeAutoSessionDataStream)
            {
                hanldeAutoSessionDataStream.SessionAutoFilter = autoSessionFilter;
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// Releases all resources used by the current instance.
        /// </summary>
        /// <remarks>Call this method to perform application-defined tasks associated with freeing,
        /// releasing, or resetting managed and unmanaged resources. After calling Dispose, the object should not
        /// be used until it is reinitialized.</remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the instance.
        /// </summary>
        /// <remarks>Derived classes may override this method to perform custom cleanup of managed and
        /// unmanaged resources.</remarks>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The dispose flag prevents the timer from being released twice. Only the dequeue
            // timer is released here.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Arrêter et disposer le timer
                    if (_receivedMsgDequeueTimer != null)
                    {
                        _receivedMsgDequeueTimer.Stop();
                        _receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                        _receivedMsgDequeueTimer.Dispose();
                        _receivedMsgDequeueTimer = null;
                    }
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Checks whether a new session has been detected by the data stream and determines if a new session should be
        /// created automatically.
        /// </summary>
        /// <remarks>If a new session is detected and auto-session creation is enabled, this method will
        /// automatically stop the replayer and create a new session. The method sends a notification to all connected
        /// clients when a new session is created. The new session name and type are determined
        /// from the detection context if available.</remarks>
        /// <returns>true if a new session was detected and a new session should be created; otherwise, false.</returns>
        protected override bool CheckNewSessionDetected()
        {
            // If valid datastream with session support and enabled
            if (_replayerSource is IAutoSessionSupported hanldeAutoSessionDataStream
                && hanldeAutoSessionDataStream.IsSessionAutoEnabled
                && hanldeAutoSessionDataStream.IsSessionAutoSupported)
            {
                // A new session is considered only when a replay session id is known, meaning the
                // replayer is running or paused.
                if (_fifos.AutoSessionObject.IsNewDataStreamSessionDetected &&
                    ReplayerCurrentSessionId > 0)
                {
                    Guid instanceId = hanldeAutoSessionDataStream.InstanceId;
                    long currentSessionId = ReplayerCurrentSessionId;

                    string currentSessionName = _fifos.AutoSessionObject.SessionName;
                    SessionType newType = _fifos.AutoSessionObject.SessionType;


                    // Stop current session
                    string err;
                    // The replay is stopped before the copy, so no messages from the old session
                    // are processed while the new one is created.
                    StopReplayer(out err);

                    // Create new session
                    if (string.IsNullOrWhiteSpace(currentSessionName))
                    {
                        if (newType != SessionType.Not_Defined)
                        {
                            currentSessionName = $"Auto Session {newType} {DateTime.Now.ToString("HHmmssfff")}";
                        }
                        else
                        {
                            currentSessionName = $"Auto Session " + DateTime.Now.ToString("HHmmssfff");
                        }
                    }
                    (Session newSession, DataStreamConfig dsConfig, Track track) = Mdl.SrvEventSession.CopySession(currentSessionId, out err, currentSessionName, newType);

                    if (!string.IsNullOrEmpty(err))
                    {
                        // err becomes non-empty only when CopySession reports a failure. The error
                        // is prefixed, and the message is still sent to every client.
                        err = $"Error detected while auto creating a new session. " + err;
                    }


                    WcfMsgSetAutoSession wcfEvtModeNotif = new WcfMsgSetAutoSession(null);

                    // when err is not null, newSession/newDsConfig/track are null
                    wcfEvtModeNotif.Result = new WcfMsgSetAutoSession.Results(newSession, dsConfig, track, instanceId, true, err);
                    Mdl.GrpcServer.SendToAllClient(wcfEvtModeNotif);

                    // Session been created, reset NewSessionDetected flag
                    _fifos.AutoSessionObject.IsNewDataStreamSessionDetected = false;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replays raw data stream messages from the current replayer source, reproducing their original timing as closely as
        /// possible.
        /// </summary>
        /// <remarks>This method enqueues data for processing in main thread in dequeuemessage timer based on the message timestamps.
        /// Processing can be paused and resumed by setting the _pauseReplay flag. Cancellation is checked through the
        /// current cancellation source; if cancellation is requested, the method exits promptly. This method is intended to be run asynchronously
        /// and does not return until all messages are replayed or cancellation is requested. Exceptions during replay are
        /// logged and do not propagate to the caller.</remarks>
        /// <param name="dataStreamListenerTaskCancellationToken">A cancellation token associated with the replay operation.</param>
        /// <returns>A task that represents the asynchronous replay operation.</returns>
        private async Task ReplayDataStream(CancellationToken dataStreamListenerTaskCancellationToken)
        {
            try
            {
                if (_replayerSource?.RawMessagesToReplay == null)
                {
                    return;
                }

                Dictionary<int, IGrouping<DateTime, RawReplayerMessage>> replayerMsgList = new Dictionary<int, IGrouping<DateTime, RawReplayerMessage>>();
                int replayerCurrentIndex = 0;
                DateTime replayerPreviousRaceTime = DateTime.Now;
                int i = 0;
                // Messages with the same timestamp form one group and are enqueued together with
                // no delay between them. The groups are indexed 0..n-1 in ascending time.
                foreach (var grpByDate in _replayerSource.RawMessagesToReplay.OrderBy(x => x.MessageDateTime).GroupBy(x => x.MessageDateTime, x => x))
                {
                    replayerMsgList.Add(i++, grpByDate);
                }

                if (replayerMsgList.Count > 0)
                {
                    KeyValuePair<int, IGrouping<DateTime, RawReplayerMessage>> nextGrp = replayerMsgList.FirstOrDefault();
                    if (nextGrp.Value.IsNullOrEmpty())
                    {
                        return;
                    }
                    RawReplayerMessage first = nextGrp.Value.FirstOrDefault();
                    if (first == null) 
                    { 
                        return; 
                    }
                    // The first group's time is used as the reference, so the first group is
                    // enqueued at once.
                    replayerPreviousRaceTime = first.MessageDateTime;
                }

                while (replayerCurrentIndex < replayerMsgList.Count)
                {
                    // Pause management
                    while (_pauseReplay)
                    {
                        if (_dataStreamListenerTaskCancellationSource == null || _dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                        {
                            break;
                        }

                        // While paused, cancellation is checked once per second, so a stop during
                        // a pause takes effect within about a second.
                        await Task.Delay(1000);
                    }

                    if (_dataStreamListenerTaskCancellationSource == null || _dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                    {
                        break;
                    }

                    var grp = replayerMsgList[replayerCurrentIndex];

                    if (_dataStreamListenerTaskCancellationSource == null || _dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // Wait until the message time reached (should be 0)
                    double waitingMs = (grp.Key - replayerPreviousRaceTime).TotalMilliseconds;
                    // A negative gap is clamped to 0, although the sort should already rule that
                    // out.
                    if (waitingMs < 0)
                    {
                        waitingMs = 0;
                    }

                    if (waitingMs > 0)
                    {
                        // This delay observes the token, so a stop during a long gap ends the
                        // replay without waiting for the gap to end.
                        try
                        {
                            await Task.Delay(TimeSpan.FromMilliseconds(waitingMs), dataStreamListenerTaskCancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                    }

                    if (dataStreamListenerTaskCancellationToken.IsCancellationRequested || _dataStreamListenerTaskCancellationSource == null || _dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                    {
                        break;
                    }

                    grp = replayerMsgList[replayerCurrentIndex];
                    // Queue received fifo for handling in dequeue timer
                    foreach (var replayRawMsg in grp)
                    {
                        if (_dataStreamListenerTaskCancellationSource == null || _dataStreamListenerTaskCancellationSource.IsCancellationRequested)
                        {
                            break;
                        }

                        _receivedMsgQueue.Enqueue(replayRawMsg);
                    }

                    // Message replayed, prepare the next one
                    replayerPreviousRaceTime = grp.Key;
                    replayerCurrentIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReplayDataStream error : " + ex.Message);
            }
        }

        #endregion

        #region DequeuMessage

        /// <summary>
        /// Initializes the timer used to dequeue and process received messages at a fixed interval.
        /// </summary>
        /// <remarks>This method resets any existing timer and creates a new one configured to elapse every
        /// 10 milliseconds. The timer automatically processes queued messages each time it elapses.</remarks>
        private void InitReceivedMsgDequeueTimer()
        {
            ResetReceivedMsgDequeueTimer();

            // The timer fires every 10 ms with AutoReset. The elapsed handler stops and restarts
            // it around each batch.
            _receivedMsgDequeueTimer = new System.Timers.Timer(10);
            _receivedMsgDequeueTimer.AutoReset = true;
            _receivedMsgDequeueTimer.Elapsed += ReceivedMsgDequeueTimerElapsed;
            _receivedMsgDequeueTimer.Start();
        }

        /// <summary>
        /// Stops and releases the timer used to dequeue received messages, if it is currently active.
        /// </summary>
        /// <remarks>Call this method to clean up resources associated with received message processing.
        /// After this method is called, the timer will no longer process incoming messages until it is
        /// reinitialized. Errors while releasing the timer are logged.</remarks>
        private void ResetReceivedMsgDequeueTimer()
        {
            if (_receivedMsgDequeueTimer != null)
            {
                try
                {
                    // The handler is unhooked before Stop and Dispose, so a tick already queued on
                    // the pool does nothing further. The field is not nulled, so a tick that does
                    // run may still touch the disposed timer.
                    _receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                    _receivedMsgDequeueTimer.Stop();
                    _receivedMsgDequeueTimer.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Error($"{this.GetType()}.ResetReceivedMsgDequeueTimer error : {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Processes all currently queued received messages and forwards them to the replayer source for handling.
        /// </summary>
        /// <remarks>This method is intended to be called periodically, typically by a timer, to ensure
        /// that all messages in the received message queue are dequeued and processed in a thread-safe manner. The timer
        /// is temporarily stopped during processing to prevent re-entrancy and is restarted when processing is
        /// complete, unless the replay has completed. If an error occurs during message processing, it is logged.</remarks>
        /// <param name="sender">The source of the event, typically the timer that triggered the elapsed event.</param>
        /// <param name="e">The elapsed event data containing information about the timer event.</param>
        private void ReceivedMsgDequeueTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Only one tick processes the queue at a time. A tick that arrives while another
                // holds the sync point (value 1) does nothing and returns.
                if (Interlocked.CompareExchange(ref _timerDequeueMessageSyncPoint, 1, 0) == 0)
                {
                    try
                    {
                        // The timer is stopped while the batch is handed to the replayer, so a
                        // slow OnReceiveMessage does not pile up elapsed events.
                        _receivedMsgDequeueTimer.Stop();

                        List<RawReplayerMessage> list = new List<RawReplayerMessage>();
                        // Everything queued so far is taken in one pass. Messages enqueued during
                        // the handoff wait for the next tick.
                        while (_receivedMsgQueue.TryDequeue(out RawReplayerMessage rm))
                        {
                            list.Add(rm);
                        }

                        if (list.Count > 0)
                        {
                            foreach (var rm in list)
                            {
                                // Messages are handed over in queue order. That is timestamp
                                // order, because the provider enqueues the groups one by one in
                                // ascending MessageDateTime.
                                _replayerSource?.OnReceiveMessage(rm.MessageDateTime, rm.MessageCode, rm.Message);
                            }
                        }
                    }
                    finally
                    {
                        // The sync point is freed before the restart check, so the next tick can
                        // run. The timer is restarted while _isReplayCompleted is still 0 or
                        // messages are still queued.
                        _timerDequeueMessageSyncPoint = 0;
                        if (Interlocked.Read(ref _isReplayCompleted) == 0 || !_receivedMsgQueue.IsEmpty)
                        {
                            _receivedMsgDequeueTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{this.GetType()}.ReceivedMsgDequeueTimerElapsed error : {ex.Message}");
            }
        }

        #endregion
    }
}
