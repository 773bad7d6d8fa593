/*
 * Keeps a race clock for the selected session, moved either by incoming live data or, when not
 * live, by replaying the session's stored timing records at their original pace. OnMvpMsgreceived
 * routes data-stream, replayer, clock-control and new-record messages into resets or updates of
 * the shared RaceTimeViewModel, and starts or stops a one-second DispatcherTimer that adds elapsed
 * wall time to ClockTime. For local playback, InitReplayerLogsMsgList groups every stored record
 * by race time, StartReplayerMsgList waits out each group's offset and posts its messages into a
 * BufferBlock, and BeginReceiveMsg rebroadcasts them while the clock runs. FilterByRaceTime lets
 * callers hide objects that lie beyond the current clock. _atomicRaceTimeUpdate stops a timer tick
 * from advancing the clock while a message handler is setting it.
 */
using Atom.Mvp;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Atom.Core;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData.Types;
using System.Threading;
using System.Windows.Threading;
using LorroRix.StaticData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData;
using NLog;
using System.Threading.Tasks.Dataflow;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceRaceTime : Service<LorroRixClientModel>, IServiceRaceTime
    {
       
        /// <summary>
        /// Set once by Dispose(bool) so cleanup runs a single time.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Shared clock state read and written by every method; set to null after disposal.
        /// </summary>
        private RaceTimeViewModel raceTimeViewModel;
        /// <summary>
        /// Created in the constructor, so Tick is raised on the dispatcher of the thread that
        /// constructs the service.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Ends the whole replay: StartReplayerMsgList and BeginReceiveMsg both stop once this is
        /// null or cancelled.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForReplayer;
        /// <summary>
        /// Cancels only the current wait between two replay groups; after each cancellation the
        /// loop replaces it with a new source and keeps going.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForIterations;
        /// <summary>
        /// The replay loop; while it is non-null and not completed, InitReplayerLogsMsgList does
        /// not start a second one.
        /// </summary>
        private Task _taskForReplayer;
        /// <summary>
        /// Holds the grouped replay messages, the current index and the reference start time shared
        /// by the replay methods.
        /// </summary>
        private ReplayerContext _replayerContext;
        /// <summary>
        /// Queue between the replay loop (producer) and BeginReceiveMsg (consumer); a new one is
        /// made for each replay start.
        /// </summary>
        private BufferBlock<object> _messageBuffer;
        /// <summary>
        /// 1 while a handler is writing ClockTime from a received event, 0 otherwise; read with
        /// Interlocked because ticks and handlers may run on different threads.
        /// </summary>
        private long _atomicRaceTimeUpdate = 0;
        /// <summary>
        /// Gets the race time view model.
        /// </summary>
        public RaceTimeViewModel RaceTimeViewModel => raceTimeViewModel;
        /// <summary>
        /// Builds the clock state and timer, then subscribes to the messages handled in
        /// OnMvpMsgreceived: clock-control and stream/replayer messages with MsgPriority.Before,
        /// attendee changes with After, and the rest with Normal.
        /// </summary>
        public ServiceRaceTime() : base()
        {
            raceTimeViewModel = new RaceTimeViewModel();
            _replayerContext = new LorroRix.Client.ObjectData.ReplayerContext();
            dispatcherTimer = new DispatcherTimer();
            // Par défaut on choisi un pas de 1 sec pour l'horloge.
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            // Each tick moves ClockTime forward by the wall time measured in DispatcherTimer_Tick.
            dispatcherTimer.Tick += DispatcherTimer_Tick;

            this.SubscribeMvpMsg(Messages.General.ServiceStartedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.RaceItemChangedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.InOutTimeChangedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.InterTimeChangedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.ConsultationSavedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.LapTimeChangedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.SpeedAccChangedMsg, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.General.DataStreamChangedMsg, MsgPriority.Before);
            this.SubscribeMvpMsg(Messages.General.ReplayerChangedMsg, MsgPriority.Before);
            this.SubscribeMvpMsg(Messages.General.PlayStopClockMsg, MsgPriority.Before);
            this.SubscribeMvpMsg(Messages.General.ReloadClockMsg, MsgPriority.Before);
            this.SubscribeMvpMsg(Messages.General.ClientAttendeeTouchedMsg, MsgPriority.After);
         
        }

        /// <summary>
        /// Calcule le temps de course filtré pour déterminer les événements visibles.
        /// Le filtre permet d'afficher les événements passés (ex: tours) mais pas les futurs (ex: messages race engineer).
        /// Utilisé pour filtrer les événements dont RaceTime &lt;= CurrentRaceTimeFilter.
        /// </summary>
        public double CurrentRaceTimeFilter => raceTimeViewModel.ClockTimeMilliseconds + 1;
        
        /// <summary>
        /// Adds race time, in milliseconds and truncated to long, to the passing time of the
        /// earliest RaceStart item. Example: start passing time 1000000 and racetime 2500.7 give
        /// 1002500. Returns 0 when the session has no items or no RaceStart item.
        /// </summary>
        public long ConvertRaceTimeToPassingTime(long sessionId, double racetime)
        {
            var firstRaceItem = Mdl.SrvRaceItem.GetAllRaceItems(sessionId)?.OrderBy(x => x.PassingTime).FirstOrDefault(x => x.ItemType == ItemType.RaceStart);
            if (firstRaceItem is null)
            {
                return 0;
            }
            return firstRaceItem.PassingTime + (long) racetime;
        }
        #region [Mdl Event registration]
        /// <summary>
        /// Handles MVP messages received by the service.
        /// </summary>
        /// <param name="message">Message identifier.</param>
        /// <param name="args">Message payload / arguments.</param>
        public override void OnMvpMsgreceived(string message, object args)
        {
            // Every exception from a handler is logged as a warning and not rethrown.
            try
            {
                // Read once per message; most handlers drop payloads whose session differs from
                // it.
                var currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;
                switch (message)
                {
                    case Messages.General.PlayStopClockMsg:
                        // Play/stop runs on the receiving thread, while reload runs on the thread
                        // pool.
                        Task_PlayStopClockMsg();
                        break;
                    case Messages.General.ReloadClockMsg:
                        Task.Run(Task_ReloadClockMsg);
                        break;
                    case Messages.General.DataStreamChangedMsg:
                    {
                        // Only stream changes of the selected session matter here.
                        if (args is not WcfMsgStartStopDataStream.Results dataStreamResults) return;
                        if (dataStreamResults.SessionId != currentSessionId) return;
                        // Stopped pauses and resets the clock; Started first tears down any local
                        // replay, and InitializeRaceTime then decides from the context whether the
                        // clock runs.
                        if (dataStreamResults.Status == DataStreamStatus.Stopped)
                        {
                            StopClock();
                            InitializeRaceTime();
                        }
                        else if (dataStreamResults.Status == DataStreamStatus.Started)
                        {
                            InitializeTimeObjectProvider_DisposeAsync();
                            InitializeRaceTime();
                        }
                        break;
                    }
                    case Messages.General.ReplayerChangedMsg:
                    {
                        if (args is not WcfMsgSetReplayerLogs.Results replayerResult) return;
                        if (replayerResult.SessionId != currentSessionId) return;
                        // Replays that go through the timing server are not handled by this
                        // branch.
                        if (replayerResult.IsReplayWithTimingServer) return;
                        // Paused and Stopped are handled the same way: pause and reset.
                        if (replayerResult.Status == ReplayerLogsStatus.Paused || replayerResult.Status == ReplayerLogsStatus.Stopped)
                        {
                            StopClock();
                            InitializeRaceTime();
                        }
                        else if (replayerResult.Status == ReplayerLogsStatus.Started)
                        {
                            InitializeTimeObjectProvider_DisposeAsync();
                            InitializeRaceTime();
                        }
                        break;
                    }
                    case Messages.General.RaceItemChangedMsg:
                    {
                        if (args is not WcfMsgSetRaceItems.Results raceItemResult) return;
                        if (raceItemResult.RaceItems.IsNullOrEmpty()) return;
                        var currentDataStreamSessionId = Mdl.SrvContextSelector.CurrentDataStreamSessionId;
                        // Newest items are visited first, so the latest RaceStart or RaceFinished
                        // of the selected session decides the clock and ends the loop.
                        foreach (var raceItem in raceItemResult.RaceItems.OrderByDescending(x => x.RaceTime))
                        {
                            // When a RaceFinished item arrives for the streaming session, the
                            // stream is not stopped and the user is Admin, the data stream and all
                            // video streams are asked to stop.
                            if (currentDataStreamSessionId == raceItem.SessionId && raceItem.ItemType == ItemType.RaceFinished && Mdl.SrvContextSelector.CurrentDataStreamStatus != DataStreamStatus.Stopped && Mdl.SrvWcfClient.UserLevel == MvpUserLevel.Admin)
                            {
                                Mdl.SrvDataStream.AskStartStopDataStream(false);
                                Mdl.SrvVideoStream.AskStartStopAllVideoStream(false, false);
                            }
                            if (raceItem.SessionId == currentSessionId)
                            {
                                // Any start or finish item enables the clock control.
                                UpdateControlState(raceItem);
                                // A RaceStart item while live restarts RaceTime at zero and starts
                                // the clock; ClockTime itself is not reset here.
                                if (raceItem.ItemType == ItemType.RaceStart && raceTimeViewModel.IsLive)
                                {
                                    RefreshDuration(currentSessionId);
                                    raceTimeViewModel.RaceTime = 0;
                                    StartClock();
                                    break;
                                }
                                else if (raceItem.ItemType == ItemType.RaceFinished && raceTimeViewModel.RaceTimeState != RaceTimeState.Paused)
                                {
                                    StopClock();
                                    Task.Run(Task_RaceItemChanged_SessionClock);
                                    break;
                                }
                            }
                        }
                        var session = Mdl.SessionManager.GetValue(currentSessionId); // Data already refreshed
                        // The calculator is fed in ascending race-time order, with every item in
                        // the payload and not only those of the selected session.
                        foreach (var raceItem in raceItemResult.RaceItems.OrderBy(x => x.RaceTime))
                        {
                            raceTimeViewModel.SessionTimeCalculator.UpdateSessionTime(session, raceItem);
                        }
                        break;
                    }
                    case Messages.General.InOutTimeChangedMsg:
                    {
                        if (args is not WcfMsgSetInOutTimes.Results miscTimesResult) return;
                        if (miscTimesResult.InOutTimes.IsNullOrEmpty()) return;
                        LoadRaceTime(miscTimesResult.InOutTimes, currentSessionId);
                        break;
                    }
                    // ConsultationSavedMsg takes the inter-time path, so its payload is used only
                    // when it is a WcfMsgSetInterTimes.Results.
                    case Messages.General.ConsultationSavedMsg:
                    case Messages.General.InterTimeChangedMsg:
                    {
                        if (args is not WcfMsgSetInterTimes.Results miscTimesResult) return;
                        if (miscTimesResult.InterTimes.IsNullOrEmpty()) return;
                        LoadRaceTime(miscTimesResult.InterTimes, currentSessionId);
                        break;
                    }
                    case Messages.General.LapTimeChangedMsg:
                    {
                        if (args is not WcfMsgSetLapTimes.Results lapTimesResult) return;
                        if (lapTimesResult.LapTimes.IsNullOrEmpty() || lapTimesResult.IsRetiredUpdate) return; // Updates due to retirement shouldn't reset the clock
                        var lapTimes = lapTimesResult.LapTimes;
                        // Only when some lap is a formation lap, every lap of a safety car is
                        // dropped, whatever its lap type.
                        if (lapTimes.Any(x => x.LapType == LapType.FormationLap))
                        {
                             lapTimes = lapTimes.Where(FilterFormationLap).ToArray();
                        }
                        LoadRaceTime(lapTimes, currentSessionId);
                        break;
                    }
                    case Messages.General.SpeedAccChangedMsg:
                    {
                        if (args is not WcfMsgSetSpeedAcs.Results speedAccChanged) return;
                        if (speedAccChanged.SpeedAcs.IsNullOrEmpty()) return;
                        LoadRaceTime(speedAccChanged.SpeedAcs, currentSessionId);
                        break;
                    }
                    // Service start: stop any local replay, pause the clock and rebuild it from
                    // the current context.
                    case Messages.General.ServiceStartedMsg:
                        InitializeTimeObjectProvider_DisposeAsync();
                        StopClock();
                        InitializeRaceTime();
                        break;
                    case Messages.General.ClientAttendeeTouchedMsg:
                        // Attendee changes only refresh the displayed duration and start time.
                        RefreshDuration(currentSessionId);
                        RefreshSessionStartTime(currentSessionId);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Erreur lors de la méthode OnMvpMsgreceived : " + ex.Message);
            }
        }
       
        #region [Message handlers]
        /// <summary>
        /// Starts the race clock (DispatcherTimer).
        /// Démarre l'horloge de course et met à jour l'état du contrôle.
        /// </summary>
        public void StartClock()
        {
            // The state becomes Started even when there is no timer.
            raceTimeViewModel.RaceTimeState = RaceTimeState.Started;
            if (dispatcherTimer != null)
            {
                // Stamped before Start so the first tick measures elapsed time from this moment.
                raceTimeViewModel.LastUpdateClockTime = DateTime.UtcNow;
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Stops the race clock (DispatcherTimer).
        /// Arrête l'horloge de course et met à jour l'état du contrôle.
        /// </summary>
        public void StopClock()
        {
            // The timer stop is guarded so that the state is set to Paused in the finally block
            // even if Stop throws.
            try
            {
                if (dispatcherTimer != null)
                {
                    dispatcherTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Erreur lors de l'arrêt du ClockTimer : " + ex.Message);
            }
            finally
            {
                if (raceTimeViewModel != null)
                {
                    raceTimeViewModel.RaceTimeState = RaceTimeState.Paused;
                }
            }
        }
        /// <summary>
        /// Resets the calculator and both times to zero, recomputes IsReplayingLogs, IsLive and the
        /// run state from the context selector, disables the control until a start or finish item
        /// is seen, and then reloads from stored data. Example: selected session 5 is also the
        /// stream session and the stream is Started, so IsLive and canRun are true and the state is
        /// Started.
        /// </summary>
        public void InitializeRaceTime()
        {
            raceTimeViewModel.SessionTimeCalculator.Reset();
            raceTimeViewModel.RaceTime = 0;
            raceTimeViewModel.ClockTime = TimeSpan.FromMilliseconds(raceTimeViewModel.RaceTime);
            // A server replay counts whether it is Started or Paused.
            raceTimeViewModel.IsReplayingLogs = Mdl.SrvContextSelector.CurrentSessionId == Mdl.SrvContextSelector.CurrentReplayerSessionId && !Mdl.SrvContextSelector.IsReplayWithTimingServer && (Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Started || Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Paused);
            // && binds tighter than ||, so this reads: a session is selected and (it is streaming
            // and Started, or logs are being replayed).
            raceTimeViewModel.IsLive = Mdl.SrvContextSelector.CurrentSessionId > 0 && (Mdl.SrvContextSelector.CurrentSessionId == Mdl.SrvContextSelector.CurrentDataStreamSessionId && Mdl.SrvContextSelector.CurrentDataStreamStatus == DataStreamStatus.Started || raceTimeViewModel.IsReplayingLogs);
            // Unlike IsLive, a paused replay does not let the clock run.
            var canRun = Mdl.SrvContextSelector.CurrentSessionId > 0 &&
                ((Mdl.SrvContextSelector.CurrentSessionId == Mdl.SrvContextSelector.CurrentDataStreamSessionId && Mdl.SrvContextSelector.CurrentDataStreamStatus == DataStreamStatus.Started)
                || (Mdl.SrvContextSelector.CurrentSessionId == Mdl.SrvContextSelector.CurrentReplayerSessionId && !Mdl.SrvContextSelector.IsReplayWithTimingServer && Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Started));
            raceTimeViewModel.RaceTimeState = canRun ? RaceTimeState.Started : RaceTimeState.Paused;
            raceTimeViewModel.ControlEnabled = false;
            var sessionId = Mdl.SrvContextSelector.CurrentSessionId;
            // With no session, stop the clock and clear duration and start time, since both
            // lookups find no session for this id.
            if (sessionId <= 0)
            {
                StopClock();
                RefreshDuration(sessionId);
                RefreshSessionStartTime(sessionId);
                return;
            }

            LoadRaceTime(sessionId);
        }

        #endregion
        #endregion




        #region [ITimeObject]
        /// <summary>
        /// Keeps objects whose RaceTime is at most clock milliseconds plus adjustedValue and that
        /// pass the predicate; a null predicate keeps all. Example: clock 60000 and adjustedValue 1
        /// give a limit of 60001, so 60001 is kept and 60002 dropped. If an element is not a T,
        /// Cast throws; the error is logged and an empty array is returned.
        /// </summary>
        public IEnumerable<T> FilterByRaceTime<T>(IEnumerable<ITimeObject> objects, Func<ITimeObject, bool> filterPredicate = null, int adjustedValue = 1) where T : class, new()
        {
            if (objects.IsNullOrEmpty()) return Array.Empty<T>();
            try
            {
                // The result is materialised with ToArray, so it is a snapshot taken at this clock
                // value.
                var raceTime = raceTimeViewModel.ClockTimeMilliseconds + adjustedValue;
                return objects
                    .Where(x => x.RaceTime <= raceTime && (filterPredicate?.Invoke(x) ?? true))
                    .Cast<T>()
                    .ToArray();
            }
            catch (Exception ex)
            {
                Logger.Warn("Erreur lors de la méthode FilterByRaceTime : " + ex.Message);
            }
            return Array.Empty<T>();
        }

        /// <summary>
        /// Returns obj as T when it is not beyond the clock plus adjustedValue; returns null when
        /// it is beyond, or when obj is not a T.
        /// </summary>
        public T FilterByRaceTime<T>(ITimeObject obj, int adjustedValue = 1) where T : class, new()
        {
            if (obj is null) return default;
            try
            {
                var raceTime = raceTimeViewModel.ClockTimeMilliseconds + adjustedValue;
                return obj.RaceTime <= raceTime ? obj as T : default;
            }
            catch (Exception ex)
            {
                Logger.Warn("Erreur lors de la méthode FilterByRaceTime : " + ex.Message);
            }
            return default;
        }
        #endregion

        #region [ IDisposable ]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Cancels both token sources, releases the replay task, and then disposes the view model.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (cancellationTokenSourceForIterations != null)
                    {
                        cancellationTokenSourceForIterations.Cancel();
                        cancellationTokenSourceForIterations.Dispose();
                        cancellationTokenSourceForIterations = null;
                    }
                    if (cancellationTokenSourceForReplayer != null)
                    {
                        cancellationTokenSourceForReplayer.Cancel();
                        cancellationTokenSourceForReplayer.Dispose();
                        cancellationTokenSourceForReplayer = null;
                    }
                    if (_taskForReplayer != null)
                    {
                        // Task.Dispose throws on a task that has not completed, so only a finished
                        // task is disposed; the field is cleared in every case.
                        if (_taskForReplayer.Status == TaskStatus.RanToCompletion || _taskForReplayer.Status == TaskStatus.Faulted || _taskForReplayer.Status == TaskStatus.Canceled)
                        {
                            _taskForReplayer.Dispose();
                        }
                        _taskForReplayer = null;
                    }
                    raceTimeViewModel?.Dispose();
                    raceTimeViewModel = null;
                }
                disposed = true;
            }
        }
        #endregion [ IDisposable ]

        #region [Helper]

        /// <summary>
        /// Updates the race time (maximum found in lap, inter and speed acc times)
        /// </summary>
        private void LoadRaceTime(long sessionId)
        {
            // Get misctimes.
            var lapTimes = Mdl.SrvTimes.GetAllLapTimesBySession(sessionId);
            if (!lapTimes.IsNullOrEmpty())
            {
                // Formation laps are skipped. RaceTime is only ever raised here, so it ends as the
                // largest of its current value and the last lap, inter and speed-acc times.
                // Example: 0, lap 95000, inter 97000, speed-acc 96000 give 97000.
                var lastLapTime = lapTimes.OrderByDescending(x => x.RaceTime).Where(x => x.LapType != LapType.FormationLap).FirstOrDefault();
                if (lastLapTime != null && raceTimeViewModel.RaceTime < lastLapTime.RaceTime)
                {
                    raceTimeViewModel.RaceTime = lastLapTime.RaceTime;
                }
            }
            var interTimes = Mdl.SrvTimes.GetAllInterTimesBySession(sessionId);
            if (!interTimes.IsNullOrEmpty())
            {
                var lastInterTime = interTimes.OrderByDescending(x => x.RaceTime).FirstOrDefault();
                if (lastInterTime != null && raceTimeViewModel.RaceTime < lastInterTime.RaceTime)
                {
                    raceTimeViewModel.RaceTime = lastInterTime.RaceTime;
                }
            }
            var speedAcTimes = Mdl.SrvTimes.GetAllSpeedAcsBySession(sessionId);
            if (!speedAcTimes.IsNullOrEmpty())
            {
                var lastSpeedAcTime = speedAcTimes.OrderByDescending(x => x.RaceTime).FirstOrDefault();
                if (lastSpeedAcTime != null && raceTimeViewModel.RaceTime < lastSpeedAcTime.RaceTime)
                {
                    raceTimeViewModel.RaceTime = lastSpeedAcTime.RaceTime;
                }
            }

            RefreshDuration(sessionId);
            RefreshSessionStartTime(sessionId);
            // The displayed clock jumps to the computed RaceTime.
            raceTimeViewModel.ClockTime = TimeSpan.FromMilliseconds(raceTimeViewModel.RaceTime);

            // Get raceitems.
            var raceItems = Mdl.SrvRaceItem.GetAllRaceItems(sessionId);
            if (!raceItems.IsNullOrEmpty())
            {
                // Newest first; the first RaceStart seen while live, or the first RaceFinished
                // seen, decides the clock and ends the loop.
                foreach (var raceItem in raceItems.OrderByDescending(x => x.RaceTime))
                {
                    UpdateControlState(raceItem);
                    if (raceItem.ItemType == ItemType.RaceStart && raceTimeViewModel.IsLive)
                    {
                        // A RaceStart while live starts the clock only if the replayer or the data
                        // stream is actually Started.
                        if (Mdl.SrvContextSelector.CurrentReplayerStatus != ReplayerLogsStatus.Started && Mdl.SrvContextSelector.CurrentDataStreamStatus != DataStreamStatus.Started)
                        {
                            break;
                        }
                        StartClock();
                        break;
                    }
                    else if (raceItem.ItemType == ItemType.RaceFinished)
                    {
                        StopClock();
                        break;
                    }
                }
                // The calculator is not reset here; InitializeRaceTime resets it before it calls
                // this method.
                var session = Mdl.SessionManager.GetValue(sessionId); // Data already refreshed
                foreach (var raceItem in raceItems.OrderBy(x => x.RaceTime))
                {
                    raceTimeViewModel.SessionTimeCalculator.UpdateSessionTime(session, raceItem);
                }
            }
        }
        /// <summary>
        /// Rebuilds the session time calculator from scratch, using the race items in ascending
        /// race-time order.
        /// </summary>
        private void LoadSessionTimeCalculator(long sessionId)
        {
            raceTimeViewModel.SessionTimeCalculator.Reset();
            var raceItems = Mdl.SrvRaceItem.GetAllRaceItems(sessionId, true);
            if (!raceItems.IsNullOrEmpty())
            {
                var session = Mdl.SessionManager.GetValue(sessionId); // Data already Refreshed
                foreach (var raceItem in raceItems.OrderBy(x => x.RaceTime))
                {
                    raceTimeViewModel.SessionTimeCalculator.UpdateSessionTime(session, raceItem);
                }
            }
        }

        /// <summary>
        /// Shows an estimated duration only for Duration or DurationAndDistance sessions with a
        /// positive SessionDuration, read as minutes. Example: 45 gives 00:45:00. Any other case
        /// clears it to zero and sets HasEstimatedDuration to false.
        /// </summary>
        private void RefreshDuration(long sessionId)
        {
            var session = Mdl.SessionManager.GetValue(sessionId);
            if (session is not null)
            {
                if (session.DurationType == DurationType.Duration || session.DurationType == DurationType.DurationAndDistance)
                {
                    if (session.SessionDuration > 0)
                    {
                        raceTimeViewModel.HasEstimatedDuration = true;
                        raceTimeViewModel.EstimatedDuration = TimeSpan.FromMinutes(session.SessionDuration);
                        return;
                    }
                }
            }
            raceTimeViewModel.EstimatedDuration = new TimeSpan(0);
            raceTimeViewModel.HasEstimatedDuration = false;
        }

        /// <summary>
        /// Start time is the RaceStart passing time, read as milliseconds, plus the event's
        /// LocalTimeOffset, or zero if there is no event. Example: 36000000 ms (10:00) plus a 2 h
        /// offset gives 12:00. It is null when there is no session or no RaceStart item.
        /// </summary>
        private void RefreshSessionStartTime(long sessionId)
        {
            var session = Mdl.SessionManager.GetValue(sessionId);
            if (session is not null)
            {
                var evt = Mdl.EventManager.GetValue(session.EventId);
                var raceStartItem = Mdl.SrvRaceItem.GetRaceStartItem(sessionId);
                if (raceStartItem is not null)
                {
                    raceTimeViewModel.SessionStartTime = TimeSpan.FromMilliseconds(raceStartItem.PassingTime).Add(evt?.LocalTimeOffset ?? TimeSpan.Zero);
                    return;
                }
            }
            raceTimeViewModel.SessionStartTime = null;
        }

        /// <summary>
        /// Adds the wall time since LastUpdateClockTime to ClockTime. Example: clock at 10 s and
        /// last update 1 s ago give 11 s. The tick does nothing while a handler holds
        /// _atomicRaceTimeUpdate, and its errors are swallowed so they do not reach the dispatcher.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (Interlocked.Read(ref _atomicRaceTimeUpdate) == 0)
                {
                    var dt = DateTime.UtcNow - raceTimeViewModel.LastUpdateClockTime;
                    var lagMs = dt.TotalMilliseconds;
                    var targetMs = (raceTimeViewModel.ClockTime + TimeSpan.FromMilliseconds(lagMs)).TotalMilliseconds;
                    LocalSetClockTime(targetMs);
                }
            }
            catch (Exception)
            {
                // Silence.
            }
        }

        /// <summary>
        /// Takes the item of this session with the largest RaceTime; it must be above 0, and on
        /// ties the first item is kept.
        /// </summary>
        private void LoadRaceTime(IEnumerable<ITimeObject> timeObjects, long sessionId)
        {
            if (timeObjects.IsNullOrEmpty() || sessionId <= 0)
            {
                return;
            }
            var raceTime = 0d;
            ITimeObject lastEvent = null;
            foreach (var item in timeObjects)
            {
                if (item.SessionId == sessionId && item.RaceTime > raceTime)
                {
                    lastEvent = item;
                    raceTime = item.RaceTime;
                }
            }
            if (lastEvent == null)
            {
                return;
            }
            // Live: RaceTime is raised to the event's time. The clock moves to it when the clock
            // is behind, or when the clock is more than 10 s ahead. Example: clock 50 s, event 38
            // s, RaceTime 30 s, so the 12 s gap pulls the clock back to 38 s.
            if (raceTimeViewModel.IsLive)
            {
                if (lastEvent.RaceTime > raceTimeViewModel.RaceTime)
                {
                    raceTimeViewModel.RaceTime = lastEvent.RaceTime;
                    var lastEventRaceTime = TimeSpan.FromMilliseconds(lastEvent.RaceTime);
                    if (raceTimeViewModel.ClockTime < lastEventRaceTime || Math.Abs((raceTimeViewModel.ClockTime - lastEventRaceTime).TotalSeconds) > 10)
                    {
                        try
                        {
                            // Holding the flag keeps a tick from writing ClockTime at the same
                            // time; the finally block always releases it.
                            Interlocked.Exchange(ref _atomicRaceTimeUpdate, 1);
                            LocalSetClockTime(lastEvent.RaceTime);
                        }
                        finally
                        {
                            Interlocked.Exchange(ref _atomicRaceTimeUpdate, 0);
                        }
                    }
                }
                return;
            }
            // IsReplayerLog
            var racetimer = TimeSpan.FromMilliseconds(lastEvent.RaceTime);
            // Not live: RaceTime is left alone and the clock only ever moves forward to the event.
            if (raceTimeViewModel.ClockTime < racetimer)
            {
                try
                {
                    Interlocked.Exchange(ref _atomicRaceTimeUpdate, 1);
                    LocalSetClockTime(lastEvent.RaceTime);
                }
                finally
                {
                    Interlocked.Exchange(ref _atomicRaceTimeUpdate, 0);
                }
            }
        }

        /// <summary>
        /// Writes ClockTime only while the clock is Started and the user is not dragging it; in any
        /// other case the call does nothing.
        /// </summary>
        private void LocalSetClockTime(double milliseconds)
        {
            if (raceTimeViewModel.RaceTimeState == RaceTimeState.Started && !raceTimeViewModel.UserIsMoving)
            {
                RaceTimeViewModel.ClockTime = TimeSpan.FromMilliseconds(milliseconds);
            }
        }

        /// <summary>
        /// Latches ControlEnabled to true at the first start or finish item; in this class only
        /// InitializeRaceTime sets it back to false.
        /// </summary>
        private void UpdateControlState(RaceItem raceItem)
        {
            if (raceItem is null)
            {
                return;
            }
            if (!raceTimeViewModel.ControlEnabled)
            {
                if (raceItem.ItemType == ItemType.RaceStart || raceItem.ItemType == ItemType.RaceFinished)
                {
                    raceTimeViewModel.ControlEnabled = true;
                }
            }
        }
        /// <summary>
        /// PlayChecked on the view model decides between starting playback and pausing it.
        /// </summary>
        private void Task_PlayStopClockMsg()
        {
            if (raceTimeViewModel.PlayChecked)
            {
                InitializeReplayerCts_StartReplayerAsync();
            }
            else
            {
                InitializeReplayerCts_StopReplayerAsync();
            }
        }

        /// <summary>
        /// Does nothing while a replay start is in progress. When not live, it pauses the clock,
        /// cancels the current replay wait, moves the replay index to the present ClockTime (for
        /// example after the user moves the clock), rebuilds the calculator, and resumes if the
        /// clock was running and is still more than 1 ms before RaceTime. When live, it only
        /// rebuilds the calculator.
        /// </summary>
        private void Task_ReloadClockMsg()
        {
            if (!_replayerContext.ReplayerIsInitializing)
            {
                if (!raceTimeViewModel.IsLive)
                {
                    var wasStarted = raceTimeViewModel.RaceTimeState == RaceTimeState.Started;
                    if (wasStarted)
                    {
                        StopClock();
                        try
                        {
                            // Cancelling makes the replay loop's current Task.Delay throw; the
                            // loop then replaces the source and continues from the adjusted index.
                            cancellationTokenSourceForIterations?.Cancel();
                        }
                        catch (Exception)
                        {
                            // Silence.
                        }
                    }
                    _replayerContext.AdjustReplayerCurrentIndex(raceTimeViewModel.ClockTimeMilliseconds);
                    LoadSessionTimeCalculator(Mdl.SrvContextSelector.CurrentSessionId);
                    if (wasStarted
                        && raceTimeViewModel.ClockTimeMilliseconds < raceTimeViewModel.RaceTime
                        && Math.Abs(raceTimeViewModel.ClockTimeMilliseconds - raceTimeViewModel.RaceTime) > 1)
                    {
                        StartClock();
                        // Resetting the reference time makes later waits count from this moment.
                        _replayerContext.StartReplayerDatetime = DateTime.UtcNow;
                    }
                }
                else
                {
                    LoadSessionTimeCalculator(Mdl.SrvContextSelector.CurrentSessionId);
                }
            }
        }

        /// <summary>
        /// Stops any running replay: completes the buffer, cancels both sources, and waits up to 5
        /// s for the loop to end. It then disposes what remains, clears the fields and resets the
        /// replayer context. Errors are swallowed.
        /// </summary>
        private void InitializeTimeObjectProvider_DisposeAsync()
        {
            if (_taskForReplayer != null && !_taskForReplayer.IsCompleted)
            {
                StopReplayerMsgBufferBlock();

                try
                {
                    if (cancellationTokenSourceForReplayer != null)
                    {
                        cancellationTokenSourceForIterations?.Cancel();
                        cancellationTokenSourceForReplayer.Cancel();
                        _taskForReplayer.Wait(5000);
                    }
                    else
                    {
                        _taskForReplayer.Dispose();
                        return;
                    }

                }
                catch (Exception)
                {
                    // Silence.
                }
                finally
                {
                    // The fields are cleared here whether or not the wait succeeded, so the later
                    // dispose block finds them null.
                    cancellationTokenSourceForIterations = null;
                    cancellationTokenSourceForReplayer = null;
                    _taskForReplayer = null;
                }
            }

            try
            {
                cancellationTokenSourceForIterations?.Dispose();
                cancellationTokenSourceForReplayer?.Dispose();
                _taskForReplayer?.Dispose();
            }
            catch (Exception)
            {
                //On est déjà en disposing.
            }
            finally
            {
                cancellationTokenSourceForIterations = null;
                cancellationTokenSourceForReplayer = null;
                _taskForReplayer = null;
                _replayerContext.Reset();
            }
        }

        /// <summary>
        /// Live: reloads RaceTime from stored data and broadcasts ReloadClockMsg, with no local
        /// replay. Not live: builds or reuses the replay list and starts the clock; while
        /// ReplayerIsInitializing is set, Task_ReloadClockMsg ignores reloads.
        /// </summary>
        private void InitializeReplayerCts_StartReplayerAsync()
        {
            if (raceTimeViewModel.IsLive)
            {
                // The stream session is used when one is set, otherwise the replayer session.
                var sessionId = Mdl.SrvContextSelector.CurrentDataStreamSessionId > 0 ? Mdl.SrvContextSelector.CurrentDataStreamSessionId : Mdl.SrvContextSelector.CurrentReplayerSessionId;
                LoadRaceTime(sessionId);
                this.SendMvpMsg(Messages.General.ReloadClockMsg, raceTimeViewModel?.RaceTime);
                return;
            }
            try
            {
                _replayerContext.ReplayerIsInitializing = true;
                // A clock within 1 ms of RaceTime is at the end, so playback restarts from zero.
                // Example: RaceTime 3600000 and clock 3599999.5 differ by 0.5.
                if (Math.Abs(raceTimeViewModel.ClockTimeMilliseconds - raceTimeViewModel.RaceTime) <= 1)
                {
                    // We want to restart the clock from the beginning.
                    raceTimeViewModel.ClockTime = TimeSpan.Zero;
                    this.SendMvpMsg(Messages.General.ReloadClockMsg, raceTimeViewModel?.RaceTime);
                }
                InitReplayerLogsMsgList();
                StartClock();
            }
            finally
            {
                _replayerContext.ReplayerIsInitializing = false;
            }
        }

        /// <summary>
        /// Only pauses the clock; the replay loop stays alive and polls until the clock runs again.
        /// </summary>
        private void InitializeReplayerCts_StopReplayerAsync()
        {
            StopClock();
        }

        /// <summary>
        /// The buffer and its consumer must exist before the loop starts, because the loop posts
        /// into _messageBuffer.
        /// </summary>
        private void InitializeReplayerCts_CancelAsync()
        {
            cancellationTokenSourceForReplayer = new CancellationTokenSource();
            cancellationTokenSourceForIterations = new CancellationTokenSource();
            InitializeReplayerMsgBufferBlock();
            _taskForReplayer = Task.Run(StartReplayerMsgList, cancellationTokenSourceForReplayer.Token);
        }

        /// <summary>
        /// Builds the list only once per context. Each lap, inter, extra-section, loop, speed-acc
        /// loop, in/out, speed-acc, race item and race message is wrapped alone in its Results
        /// message. The list is then ordered and grouped by race time and keyed 0..n-1. Example:
        /// lap and inter at 1000 and an item at 2500 give key 0 = {lap, inter} and key 1 = {item}.
        /// </summary>
        private void InitReplayerLogsMsgList()
        {
            if (_replayerContext.ReplayerMsgList is null)
            {
                _replayerContext.ReplayerMsgList = [];
                var results = new List<(double RaceTime, object Arg)>();
                var currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;
                var lapTimes = Mdl.SrvTimes.GetAllLapTimesBySession(currentSessionId);
                var interTimes = Mdl.SrvTimes.GetAllInterTimesBySession(currentSessionId);
                var xtraInterTimes = Mdl.SrvTimes.GetAllXtraSectionTimesBySession(currentSessionId);
                var loopTimes = Mdl.SrvTimes.GetAllLoopTimesBySession(currentSessionId);
                var speedAccLoopTimes = Mdl.SrvTimes.GetAllSpeedAccLoopTimesBySession(currentSessionId);
                var miscTimes = Mdl.SrvTimes.GetAllInOutTimesBySession(currentSessionId);
                var speedAccTimes = Mdl.SrvTimes.GetAllSpeedAcsBySession(currentSessionId);
                var raceItems = Mdl.SrvRaceItem.GetAllRaceItems(currentSessionId, false);
                var raceMsgs = Mdl.SrvRaceMsg.GetAllRaceMessages(currentSessionId, false);
                if (!lapTimes.IsNullOrEmpty())
                {
                    foreach (var lapTime in lapTimes)
                    {
                        var arg = new WcfMsgSetLapTimes.Results([lapTime], Mdl.InstanceID, false);
                        results.Add(new(lapTime.RaceTime, arg));
                    }
                }
                if (!xtraInterTimes.IsNullOrEmpty())
                {
                    foreach (var intertime in xtraInterTimes.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetInterTimes.Results([intertime], Mdl.InstanceID);
                        results.Add(new(intertime.RaceTime, arg));
                    }
                }
                if (!interTimes.IsNullOrEmpty())
                {
                    foreach (var intertime in interTimes.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetInterTimes.Results([intertime], Mdl.InstanceID);
                        results.Add(new(intertime.RaceTime, arg));
                    }
                }
                if (!loopTimes.IsNullOrEmpty())
                {
                    foreach (var loopTime in loopTimes.OrderBy(x => x.RaceTime))
                    {
                        // Loop times and speed-acc loop times use the inter-time message type with
                        // different flag arguments.
                        var arg = new WcfMsgSetInterTimes.Results([loopTime], Mdl.InstanceID, null, true);
                        results.Add(new(loopTime.RaceTime, arg));
                    }
                }
                if (!speedAccLoopTimes.IsNullOrEmpty())
                {
                    foreach (var speedAccLoopTime in speedAccLoopTimes.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetInterTimes.Results([speedAccLoopTime], Mdl.InstanceID, null, false, true);
                        results.Add(new(speedAccLoopTime.RaceTime, arg));
                    }
                }
                if (!miscTimes.IsNullOrEmpty())
                {
                    foreach (var misctime in miscTimes.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetInOutTimes.Results([misctime], Mdl.InstanceID);
                        results.Add(new(misctime.RaceTime, arg));
                    }
                }
                if (!speedAccTimes.IsNullOrEmpty())
                {
                    foreach (var speedAcc in speedAccTimes.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetSpeedAcs.Results([speedAcc], Mdl.InstanceID);
                        results.Add(new(speedAcc.RaceTime, arg));
                    }
                }
                if (!raceItems.IsNullOrEmpty())
                {
                    foreach (var raceItem in raceItems.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetRaceItems.Results([raceItem], Mdl.InstanceID, null, false);
                        results.Add(new(raceItem.RaceTime, arg));
                    }
                }
                if (!raceMsgs.IsNullOrEmpty())
                {
                    foreach (var raceMsg in raceMsgs.OrderBy(x => x.RaceTime))
                    {
                        var arg = new WcfMsgSetRaceMessages.Results([raceMsg], Mdl.InstanceID);
                        results.Add(new(raceMsg.RaceTime, arg));
                    }
                }
                // OrderBy is stable and GroupBy keeps the order of first appearance, so groups
                // come out in ascending race time.
                var replayerMsgList = results.OrderBy(x => x.RaceTime).GroupBy(z => z.RaceTime, k => k.Arg);
                var id = 0;
                foreach (var item in replayerMsgList)
                {
                    _replayerContext.ReplayerMsgList.Add(id++, item);
                }
            }
            if (_replayerContext.ReplayerMsgList.Count > 0)
            {
                // RaceTime becomes the race time of the last group added, which is the end of
                // playback.
                raceTimeViewModel.RaceTime = _replayerContext.ReplayerMsgList.Last().Value.Key;
            }
            _replayerContext.AdjustReplayerCurrentIndex(raceTimeViewModel.ClockTimeMilliseconds);
            _replayerContext.StartReplayerDatetime = DateTime.UtcNow;
            // A loop that is already running picks up the new index and start time, so a second
            // loop is not started.
            if (_taskForReplayer is not null && !_taskForReplayer.IsCompleted)
            {
                return;
            }
            InitializeReplayerCts_CancelAsync();
        }

        /// <summary>
        /// For each group it first waits while paused, polling every 500 ms. It then waits group
        /// race time minus StartReplayItemRacetime minus the time elapsed since
        /// StartReplayerDatetime, with a floor of zero, and posts every message of the group to the
        /// buffer. Example: key 12000, start 10000 and 1500 elapsed give a 500 ms wait. When the
        /// list is exhausted or the replay is cancelled, it pauses the clock and rebuilds the
        /// calculator.
        /// </summary>
        private async Task StartReplayerMsgList()
        {
            _replayerContext.StartReplayerDatetime = DateTime.UtcNow;
            while (_replayerContext.ReplayerCurrentIndex < _replayerContext.ReplayerMsgList.Count)
            {
                // Pendant la pause, on attend que l'horloge redémarre.
                while (raceTimeViewModel != null && raceTimeViewModel.RaceTimeState == RaceTimeState.Paused)
                {
                    if (cancellationTokenSourceForReplayer is null || cancellationTokenSourceForReplayer.IsCancellationRequested)
                    {
                        break;
                    }
                    try
                    {
                        // Cancelling the replay source ends the pause wait at once.
                        await Task.Delay(500, cancellationTokenSourceForReplayer.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
                if (cancellationTokenSourceForReplayer is null || cancellationTokenSourceForReplayer.IsCancellationRequested
                    || _replayerContext.ReplayerCurrentIndex >= _replayerContext.ReplayerMsgList.Count)
                {
                    break;
                }
                var group = _replayerContext.ReplayerMsgList[_replayerContext.ReplayerCurrentIndex];
                if (cancellationTokenSourceForReplayer is null || cancellationTokenSourceForReplayer.IsCancellationRequested)
                {
                    break;
                }

                var timeElapsed = (DateTime.UtcNow - _replayerContext.StartReplayerDatetime).TotalMilliseconds;
                // On a pu prendre du retard pendant l'exécution, mais cependant on veut insérer un enregistrement par millisecondes au minimum.
                var waitingTime = group.Key - _replayerContext.StartReplayItemRacetime - timeElapsed;
                if (waitingTime < 0)
                {
                    waitingTime = 0;
                }
                try
                {
                    // The cast drops fractions of a millisecond.
                    await Task.Delay((int)waitingTime, cancellationTokenSourceForIterations.Token);
                    if (cancellationTokenSourceForReplayer is null || cancellationTokenSourceForReplayer.IsCancellationRequested)
                    {
                        break;
                    }
                    else if (_replayerContext.ReplayerCurrentIndex >= _replayerContext.ReplayerMsgList.Count)
                    {
                        break;
                    }
                    // Read again after the wait, because a reload may have moved the index during
                    // it.
                    group = _replayerContext.ReplayerMsgList[_replayerContext.ReplayerCurrentIndex];
                    foreach (var arg in group)
                    {
                        if (cancellationTokenSourceForReplayer is null || cancellationTokenSourceForReplayer.IsCancellationRequested)
                        {
                            break;
                        }
                        await _messageBuffer.SendAsync(arg);
                    }
                    _replayerContext.ReplayerPreviousRaceTime = group.Key;
                }
                catch (OperationCanceledException)
                {
                    // A new source keeps the next wait from being cancelled immediately.
                    cancellationTokenSourceForIterations?.Dispose();
                    cancellationTokenSourceForIterations = new CancellationTokenSource();
                }

                // The index advances after both normal and cancelled waits.
                _replayerContext.ReplayerCurrentIndex++;
            }
            StopClock();
            Task.Run(Task_RaceItemChanged_SessionClock);

        }

        private async Task Task_RaceItemChanged_SessionClock()
        {
            LoadSessionTimeCalculator(Mdl.SrvContextSelector.CurrentSessionId);
        }


        /// <summary>
        /// Keeps a lap unless its car is a safety car; the car lookup result is used without a null
        /// check.
        /// </summary>
        private bool FilterFormationLap(LapTime x)
        {
            return !Mdl.CarManager.GetValue(x.CarId).IsSafetyCar;
        }

        /// <summary>
        /// A new buffer is created and its consumer started on the pool.
        /// </summary>
        private void InitializeReplayerMsgBufferBlock()
        {
            _messageBuffer = new BufferBlock<object>();
            Task.Run(BeginReceiveMsg);
        }

        /// <summary>
        /// Consumes until the replay source is null or cancelled, or the buffer is completed and
        /// empty. A message received while paused or while the user is dragging is dropped, not
        /// queued again. The message name comes from ReplayerMappingMessage for the payload's
        /// runtime type; any exception ends the consumer and is logged.
        /// </summary>
        private async Task BeginReceiveMsg()
        {
            try
            {
                while (cancellationTokenSourceForReplayer != null && !cancellationTokenSourceForReplayer.IsCancellationRequested
                    && await _messageBuffer.OutputAvailableAsync())
                {
                    var data = await _messageBuffer.ReceiveAsync();
                    if (raceTimeViewModel.RaceTimeState != RaceTimeState.Paused && !raceTimeViewModel.UserIsMoving)
                    {
                        Mdl.SendMvpMsg(_replayerContext.ReplayerMappingMessage[data.GetType()](data), data);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{GetType()} - Error: {ex.Message}");
            }
        }
        /// <summary>
        /// Completes the replayer message buffer.
        /// </summary>
        private void StopReplayerMsgBufferBlock()
        {
            try
            {
                // Completing the buffer lets BeginReceiveMsg exit once it is drained.
                _messageBuffer?.Complete();
            }
            catch (Exception ex)
            {
                Logger.Error($"{GetType()}{Messages.ServerErrorOccured}{ex.Message}");
            }
        }
        #endregion
    }
}
