/*
 * Runs one live data stream source per service instance. Start loads the session's stream config,
 * session, event and race start, and builds a source through the injected factory. It then creates
 * fresh FIFOs bound to a new cancellation token, launches the listener loop and connects the
 * source to the FIFOs on a background task. Stop only cancels a pending connect, disconnects and
 * cancels the token; the tasks, FIFOs and cached data are torn down at the next Start. Source
 * status changes are broadcast to all gRPC clients, and a lost connection leads to Stop followed
 * by Start on the same session.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorroRix.ModelMetier.Service
{
    public class ServiceDataStream : ServiceDataStreamBase, IServiceDataStream
    {
        /// <summary>
        /// Only Start's body takes this lock; Stop, the status handler and the auto-session check
        /// run without it.
        /// </summary>
        private object _syncLock = new object();
        private readonly IDataStreamFactory _dataStreamFactory;
        /// <summary>
        /// Current source, replaced on every Start. Null means Status reports Stopped and
        /// DataSourceCurrentSessionId reports -1.
        /// </summary>
        private IDataStream _dataStreamSource;
        /// <summary>
        /// Wraps the call to Connect; the task returned by Connect itself is stored in
        /// _dataStreamProviderTask.
        /// </summary>
        private Task _dataStreamConnectTask;

        public ServiceDataStream(IDbManager db, IDataStreamFactory dataStreamFactory) : base(db)
        {
            _dataStreamFactory = dataStreamFactory;
        }

        #region Properties

        public DataStreamStatus Status => _dataStreamSource?.Status ?? DataStreamStatus.Stopped;

        /// <summary>
        /// Gives -1 when there is no source or it has no session, which makes the auto-session
        /// check's "&gt; 0" test fail.
        /// </summary>
        public long DataSourceCurrentSessionId => _dataStreamSource?.LorroRixSession == null ? -1 : _dataStreamSource.LorroRixSession.Id;

        public override Session CurrentSession
        {
            get
            {
                return _dataStreamSource?.LorroRixSession;
            }
        }

        public override Event CurrentEvent
        {
            get
            {
                return _dataStreamSource?.LorroRixEvent;
            }
        }

        #endregion

        #region Task dataSource

        /// <summary>
        /// Set the dataStreamConfig
        /// </summary>
        public DataStreamConfig SetDataStreamConfig(DataStreamConfig dataStreamConfig, out string err)
        {
            // err stays null on success and also when the input is null; in both cases only the
            // return value shows the outcome.
            err = null;
            try
            {
                // A null config returns null without touching the repository or setting err.
                if (dataStreamConfig == null) return null;
                return Db.DataStreamConfigRepo.SetDataStreamConfig(dataStreamConfig);
            }
            catch (Exception ex)
            {
                Logger.Error("SetDataStreamConfig error : " + ex.Message);
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Get the dataStreamConfig
        /// </summary>
        public DataStreamConfig GetDataStreamConfig(long sessionId)
        {
            try
            {
                // A repository exception also yields null, so Start cannot tell a failed lookup
                // from a session with no config.
                return Db.DataStreamConfigRepo.GetDataStreamConfig(sessionId);
            }
            catch (Exception ex)
            {
                Logger.Error("GetDataStreamConfig error : " + ex.Message);
                return null;
            }
        }

        public bool Start(long sessionId, Guid instanceId, out string err)
        {
            err = null;
            try
            {
                lock (_syncLock)
                {
                    // A start is refused only while the listener task has not completed and the source is
                    // Connected or Connecting; any other leftover state is torn down below and
                    // replaced.
                    if (_dataStreamListenerTask is not null &&
                        !_dataStreamListenerTask.IsCompleted &&
                        _dataStreamSource != null)
                    {
                        // Only Started or Starting blocks a restart. A finished listener task, or
                        // any other status, falls through to the teardown below.
                        if (_dataStreamSource.Status is DataStreamStatus.Started or DataStreamStatus.Starting)
                        {
                            err = "A datastream is already running. Stop it before to start a new instance.";
                            return false;
                        }
                    }

                    // Kill true streaming task if he exist
                    StopStreamingTask();

                    // Kill dataStreamlisetner task if he exist
                    StopListeningTask();

                    // Kill the FIFO
                    if (_fifos is not null)
                        _fifos.Dispose();

                    // Clear up the cache
                    ClearCurrentWorkingData();

                    // Get the data stream
                    DataStreamConfig dataStreamConfig = GetDataStreamConfig(sessionId);
                    // By this point the previous source, listener and FIFOs are already torn down,
                    // so every failure return leaves the service with no running stream.
                    if (dataStreamConfig == null)
                    {
                        err = "There is no datastream associated to the current session. Edit the session datastream and try to reconnect.";
                        return false;
                    }

                    // Set before the session and event checks, so it reflects the new config type
                    // even if Start fails further on.
                    _canUseRaceItemUpdateRaceTime = _canUpdateRaceTimeStream.Contains(dataStreamConfig.EDataStreamType);

                    // Get the session
                    Session session = Mdl.SrvEventSession.GetSession(sessionId);
                    if (session == null)
                    {
                        err = "Unable to find the current session.";
                        return false;
                    }

                    // Get the event
                    Event @event = Mdl.SrvEventSession.GetEvent(session.EventId);
                    if (@event == null)
                    {
                        err = "Unable to find the current event.";
                        return false;
                    }

                    // Create a session-dataStream context
                    if (DataStreamConfigFactory.DeserializeConfig(dataStreamConfig.Config, (EDataStream)dataStreamConfig.EDataStreamType) is not IDataStreamConfig dataStreamSettings)
                    {
                        err = "Unable to load the dataStream configuration.";
                        return false;
                    }

                    // Get the raceStart
                    RaceItem raceStart = Db.RaceItemRepo.GetRaceStartBySession(sessionId);

                    // Create datasource
                    _dataStreamSource = _dataStreamFactory.CreateDataStream(dataStreamSettings, @event, session, raceStart, instanceId, Mdl);
                    // The factory returning null leaves _dataStreamSource null, so Status reads
                    // Stopped.
                    if (_dataStreamSource == null)
                    {
                        err = "Unable to initialize the dataStream.";
                        return false;
                    }
                    // Removed again in StopStreamingTask, which the next Start calls before
                    // replacing the source.
                    _dataStreamSource.ConnectionStatusChanged += DataStreamSource_ConnectionStatusChanged;

                    // Start streaming task
                    _dataStreamListenerTaskCancellationSource = new CancellationTokenSource();
                    // The same token drives the FIFOs, the listener loop and the Task.Run that
                    // starts it, so one Cancel in Stop ends all three.
                    _dataStreamListenerTaskCancellationToken = _dataStreamListenerTaskCancellationSource.Token;

                    //Create the FIFOs
                    _fifos = new FifoDataStream(_dataStreamListenerTaskCancellationToken);
                    // Mapping tables are built for the event before the listener task is started
                    // below.
                    InitializeMappingTables(@event.Id);              

                    // Start the ListenerTask
                    _dataStreamListenerTask = Task.Run(async () => await ListenForDataStream(_dataStreamListenerTaskCancellationToken), _dataStreamListenerTaskCancellationToken);

                    // Connect to the source

                    _dataStreamConnectTask = Task.Run(() => _dataStreamProviderTask = _dataStreamSource.Connect(_fifos));


                    // True only means the tasks were launched. The connection outcome arrives
                    // later through ConnectionStatusChanged.
                    return true;
                }
            }
            catch (Exception ex)
            {
                err = "StartListening error " + ex.Message;
                Logger.Error(err);
                return false;
            }
        }

        /// <summary>
        /// Does not null the source or dispose the FIFOs, so Status keeps reporting whatever the
        /// source reports after Disconnect.
        /// </summary>
        public bool Stop(long sessionId, out string err)
        {
            err = null;
            try
            {
                // Cancel current streaming in progress
                if (_dataStreamSource is not null && _dataStreamSource.Status == DataStreamStatus.Starting)
                    _dataStreamSource.CancelConnect();

                // Disconect properly the dataStream and stop internal streaming
                if (_dataStreamSource is not null)
                    _dataStreamSource.Disconnect();

                // Ask to streaming task to end
                if (_dataStreamListenerTaskCancellationSource is not null)
                    _dataStreamListenerTaskCancellationSource.Cancel();


                // Returns true even when no source exists, since every step is skipped on null.
                return true;
            }
            catch (Exception ex)
            {
                err = "StopListening error : " + ex.Message;
                Logger.Error(err);
                return false;
            }
        }

        /// <summary>
        /// Forwards cars only when FIFOs exist and already hold a car map, and only those of the
        /// current event. For example, with cars of EventId 5 and 7 and current event 5, only the
        /// EventId 5 cars are passed on.
        /// </summary>
        public void UpdateMapCarsInfo(IEnumerable<Car> cars)
        {
            if (!cars.IsNullOrEmpty() && _fifos is not null && !_fifos.MapCars.IsNullOrEmpty())
            {
                if (_dataStreamSource?.LorroRixEvent != null)
                {
                    long eventId = _dataStreamSource.LorroRixEvent.Id;
                    Car[] carToAdd = [.. cars.Where(x => x.EventId == eventId)];
                    _fifos.UpdateMapCarsInfo(carToAdd);
                }
            }
        }

        public void SetAutoSessionEnabledOnCurrentDataStream(bool autoSessionEnabled)
        {
            // This is a no-op when there is no source or the source does not support auto
            // sessions.
            if (_dataStreamSource as IAutoSessionSupported is { } autoSessionSrc)
            {
                autoSessionSrc.IsSessionAutoEnabled = autoSessionEnabled;
            }
        }
        public void SetAutoSessionFilterOnCurrentDataStream(string autoSessionFilter)
        {
            if (_dataStreamSource as IAutoSessionSupported is { } autoSessionSrc)
            {
                autoSessionSrc.SessionAutoFilter = autoSessionFilter;
            }
        }

        /// <summary>
        /// Teardown order: drop the connect task, disconnect a source that is still Started or
        /// Starting, unsubscribe so the old source no longer reaches the handler, clear the field,
        /// then run the base cleanup.
        /// </summary>
        protected override void StopStreamingTask()
        {
            if (_dataStreamConnectTask != null)
            {
                try
                {
                    // Task.Dispose throws if the task has not completed, so a connect still in
                    // progress lands in the catch and is only logged.
                    _dataStreamConnectTask.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Warn($"{this.GetType().Name}.StopStreamingTask err: " + ex.Message);
                }
                finally
                {
                    _dataStreamConnectTask = null;
                }
            }
            if (_dataStreamSource is not null)
            {
                if (_dataStreamSource.Status is DataStreamStatus.Started or DataStreamStatus.Starting) _dataStreamSource.Disconnect();
                _dataStreamSource.ConnectionStatusChanged -= DataStreamSource_ConnectionStatusChanged;
                _dataStreamSource = null;
            }
            base.StopStreamingTask();
        }
        #endregion

        #region New session detection 

        /// <summary>
        /// Returns true only after a detected new session has been handled. Every other path
        /// returns false and changes nothing.
        /// </summary>
        protected override bool CheckNewSessionDetected()
        {
            if (_dataStreamSource is IAutoSessionSupported { IsSessionAutoEnabled: true, IsSessionAutoSupported: true } autoSessionSrc)
            {
                // The FIFO raises the detection flag. The positive-id test requires a source with
                // a loaded session.
                if (_fifos.AutoSessionObject.IsNewDataStreamSessionDetected && DataSourceCurrentSessionId > 0)
                {
                    //Is settings
                    Guid instanceId = autoSessionSrc.InstanceId;
                    long currentSessionId = DataSourceCurrentSessionId;
                    string newSessionName = _fifos.AutoSessionObject.SessionName;
                    SessionType newSessionType = _fifos.AutoSessionObject.SessionType;

                    //Stop streamer
                    Stop(currentSessionId, out _); 

                    //Calculate the session to be created
                    if (string.IsNullOrWhiteSpace(newSessionName))
                    {
                        // Fallback names use the local time down to milliseconds. At 14:03:22.123
                        // a defined type gives "Auto Session <type> 140322123", and Not_Defined
                        // gives "Auto Session 140322123".
                        if (newSessionType != SessionType.Not_Defined)
                        {
                            newSessionName = $"Auto Session {newSessionType} {DateTime.Now:HHmmssfff}";
                        }
                        else
                        {
                            newSessionName = "Auto Session " + DateTime.Now.ToString("HHmmssfff");
                        }
                    }
                    //Clone and Copy
                    var (sessionCloned, dataStreamClone, track) = Mdl.SrvEventSession.CopySession(currentSessionId, out string errMsg, newSessionName, newSessionType);    //Create the new session
                    // The prefix is added only when the copy reported an error. The broadcast
                    // below is sent either way, carrying the error text.
                    if (!string.IsNullOrEmpty(errMsg)) { errMsg = "Error detected while auto creating a new session. " + errMsg; }

                    //Apply settings on the cleared session (by sending a wcf message to all clients)
                    var msg = new WcfMsgSetAutoSession() { Result = new WcfMsgSetAutoSession.Results(sessionCloned, dataStreamClone, track, instanceId, false, errMsg) };
                    // Clients receive the copied session, the stream config copy, the track and
                    // the source's instanceId. The stream itself is not restarted here.
                    Mdl.GrpcServer.SendToAllClient(msg);
                    // Clearing the flag stops the next check from creating another session for the
                    // same detection.
                    _fifos.AutoSessionObject.IsNewDataStreamSessionDetected = false;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// This runs on the source's thread, not under _syncLock. It reads LorroRixSession
        /// without a null check, which assumes a source is set.
        /// </summary>
        private void DataStreamSource_ConnectionStatusChanged(object sender, DataStreamStatusEventArgs e)
        {
            // The steps run in order: every status change is broadcast, then the stop-streaming
            // case is handled, then the lost-connection case. If both flags are set, Stop runs
            // twice.
            Logger.Info("DataStream  " + e.ToString());

            //Send back the notification to client
            var msg = new WcfMsgStartStopDataStream() { Result = new WcfMsgStartStopDataStream.Results(_dataStreamSource.LorroRixSession.Id, e.ErrMsg, e.Status) };
            Mdl.GrpcServer.SendToAllClient(msg);

            //Get instanceId for the automaton
            Guid instanceId = _dataStreamSource as IAutoSessionSupported is { } autoSessionSrc ? autoSessionSrc.InstanceId : Guid.Empty;

            //Stop streaming immediatly (File is read)
            if (e.StopStreaming && _dataStreamSource is not null)
            {
                // Stop keeps the source, so its session is still readable for the stop message.
                string errorMessage = null;
                Stop(_dataStreamSource.LorroRixSession.Id, out errorMessage);

                // Status is read after Stop, so clients get the source's status following
                // Disconnect.
                var stopMsg = new WcfMsgStartStopDataStream(new WcfMsgStartStopDataStream.Arguments(_dataStreamSource.LorroRixSession.Id, instanceId, false)) { Result = new WcfMsgStartStopDataStream.Results(_dataStreamSource.LorroRixSession.Id, errorMessage, Status) };
                Mdl.GrpcServer.SendToAllClient(stopMsg);
            }

            // The connection is lost
            if (e.ConnectionLost && _dataStreamSource is not null)
            {
                // The session id is captured so the restart targets the session that just lost its
                // connection.
                long sessionId = DataSourceCurrentSessionId;

                string errorMessage = null;
                Stop(_dataStreamSource.LorroRixSession.Id, out errorMessage);

                var stopMsg = new WcfMsgStartStopDataStream(new WcfMsgStartStopDataStream.Arguments(_dataStreamSource.LorroRixSession.Id, instanceId, false)) { Result = new WcfMsgStartStopDataStream.Results(_dataStreamSource.LorroRixSession.Id, errorMessage, Status) };
                Mdl.GrpcServer.SendToAllClient(stopMsg);

                //try to auto reconnect
                errorMessage = string.Empty;
                
                // Start tears this source down, unsubscribes this handler and subscribes a new
                // source. Its return value and err are discarded, so a failed reconnect is not
                // broadcast here.
                Start(sessionId, instanceId, out errorMessage);
            }
        }

        #endregion
    }
}
