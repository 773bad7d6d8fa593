/*
 * Drives a live track map: cars are kept in a dictionary of map car models, with real cars under
 * their ids and ghost copies under negative ids, beside a separate sorted car list. MVP messages
 * rebuild or patch the dictionary and the list. A 200 ms timer advances a local race clock by 200
 * per tick and calls MoveCars, which sets each car's visibility, leader flags and highlight,
 * computes its position from GPS or from an estimated track distance, and hands the filtered set
 * to the view. Rebuilds run under _carListLock with _isUpdatingCarList set, so MoveCars skips
 * frames meanwhile. The main timer stops while race time is paused, and a one-shot 1 s timer
 * redraws once after GPS status updates while it is idle.
 */
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Timers;
using Timer = System.Timers.Timer;
using SetCarsResults = LorroRix.ObjectData.WcfMessages.WcfMsgSetCars.Results;
using SetInOutTimesResults = LorroRix.ObjectData.WcfMessages.WcfMsgSetInOutTimes.Results;
using SetSessionResults = LorroRix.ObjectData.WcfMessages.WcfMsgSetSession.Results;
using SetTracksResults = LorroRix.ObjectData.WcfMessages.WcfMsgSetTracks.Results;

namespace LorroRix.Client.Presenter
{
    public class PresenterLiveTrack : PresenterBaseWpf<IViewLiveTrack>, IPresenterLiveTrack
    {
        /// <summary>
        /// Two context selectors are held: MoveCars and the UI_SET_CARCONFIG check read the session
        /// id from _srvContext, and all other code reads event and session ids from
        /// _srvCtxSelector.
        /// </summary>
        private readonly IServiceContextSelector _srvContext;
        private readonly IServiceTrack _srvTrack;
        private readonly IServiceContextSelector _srvCtxSelector;
        private readonly IServiceCalculationPosition _srvCalculPosition;
        private readonly IServiceTimes _srvTimes;
        private readonly IServiceRaceItem _srvRaceItem;
        private readonly IServiceCarDriver _srvCar;
        private readonly IServiceRaceTime _srvRaceTime;
        private readonly IServiceRaceParameters _srvRaceParameters;
        private readonly IServiceCarSelection _srvCarSelection;
        private readonly IServiceRaceMessage _srvRaceMessage;
        private readonly IServiceClientConfig _srvConfigClient;
        private readonly IServiceDataStream _srvDataStream;
        private readonly IServiceEventSession _srvEventSession;
        private readonly IServiceInstantGap _srvInstantGap;
        private readonly IServiceClass _srvClass;

        /// <summary>
        /// Default view model used until options load; LoadOptions changes this instance in place
        /// rather than replacing it, so the PropertyChanged subscription made in the constructor
        /// stays attached.
        /// </summary>
        private TrackViewModel _trackViewModel = new(true) { ShowImageMap = false, TrackColor = "#9C0000FF" };
        public TrackViewModel TrackViewModel
        {
            get => _trackViewModel;
            // Raises the change for the property so bindings re-read the new instance; code inside
            // this class otherwise works on the field directly.
            set
            {
                _trackViewModel = value;
                OnPropertyChanged(nameof(TrackViewModel));
            }
        }

        private RaceMessageViewModel? _lastRaceMessage = null;
        public RaceMessageViewModel? LastRaceMessage
        {
            get => _lastRaceMessage;
            set
            {
                // HasLastRaceMessageToShow is also raised because it is computed from this message
                // and has no setter of its own.
                _lastRaceMessage = value;
                OnPropertyChanged(nameof(LastRaceMessage));
                OnPropertyChanged(nameof(HasLastRaceMessageToShow));
            }
        }
        public bool HasLastRaceMessageToShow
        {
            // True only when a message object exists and its text is not null, empty or
            // whitespace; a message of "   " yields false.
            get => !string.IsNullOrWhiteSpace(_lastRaceMessage?.Message);
        }

        /// <summary>
        /// Main animation timer at 200 ms. Timer_Elapsed stops it on entry and restarts it at the
        /// end, so ticks do not overlap even though a System.Timers.Timer would otherwise keep
        /// firing on schedule.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Local race clock in milliseconds, advanced by 200 per tick and resynchronised from
        /// CurrentRaceTimeFilter on track refresh, pause and resume; every read and write takes
        /// _raceTimeLock because ticks and property changes run on different threads.
        /// </summary>
        private double _currentRaceTime = 0d;
        private object _raceTimeLock = new();
        /// <summary>
        /// Guards the rebuild and patching of _mapCars and TrackViewModel.CarList, and the driver
        /// name writes made for UI_SET_TRACKTIME.
        /// </summary>
        private object _carListLock = new();
        /// <summary>
        /// Map models keyed by id; MoveCars treats any key below zero as a ghost id. The field is
        /// null until InitializeTrackCarlist first runs, and the message handlers and
        /// UpdateCarInfos dereference it with !, so they expect that rebuild to have happened.
        /// </summary>
        private ConcurrentDictionary<long, MapCarViewModel>? _mapCars;
        /// <summary>
        /// Set while the map is being rebuilt or patched. MoveCars reads it without taking
        /// _carListLock and returns at once while it is true, so frames are dropped rather than
        /// drawn from a half-built map.
        /// </summary>
        private bool _isUpdatingCarList = false;
        /// <summary>
        /// One-shot redraw timer at 1 s. Each UI_SET_CURRENT_STATUS restarts its countdown and its
        /// handler stops it, so a burst of status messages produces a single redraw one second
        /// after the last one.
        /// </summary>
        private Timer _gpsRefreshTimer;
        /// <summary>
        /// Used as a set of the current session's car ids, with every value true. When it is empty,
        /// MoveCars applies no session filter; when it is filled, cars outside it are hidden,
        /// except the safety car.
        /// </summary>
        private ConcurrentDictionary<long, bool> _sessionCars = new();
        /// <summary>
        /// Last known flag type, set from UI_SET_RACEITEM or looked up lazily in MoveCars while it
        /// is still Not_Defined; the safety car is drawn only while it equals SafetyCar.
        /// </summary>
        private LorroRix.StaticData.ItemType _currentFlagType;

        /// <summary>
        /// Stores the services, creates both timers without starting them and subscribes to
        /// messages. The main timer is started later by StartOrStopTimer, by a race time state
        /// change or at the end of a tick.
        /// </summary>
        public PresenterLiveTrack(IViewLiveTrack aView, IServiceContextSelector srvContext, IServiceTrack srvTrack, IServiceCalculationPosition srvCalculPosition, IServiceContextSelector srvCtxSelector, IServiceRaceItem srvRaceItem, IServiceCarDriver srvCar, IServiceRaceTime srvRaceTime, IServiceTimes srvTime, IServiceRaceParameters srvRaceParameters, IServiceCarSelection srvCarSelection, IServiceRaceMessage srvRaceMessage, IServiceClientConfig srvConfigClient, IServiceDataStream srvDataStream, IServiceEventSession srvEventSession, IServiceInstantGap srvInstantGap, IServiceClass srvClass) : base(aView)
        {
            _srvContext = srvContext;
            _srvTrack = srvTrack;
            _srvCalculPosition = srvCalculPosition;
            _srvCtxSelector = srvCtxSelector;
            _srvRaceItem = srvRaceItem;
            _srvCar = srvCar;
            _srvRaceTime = srvRaceTime;
            _srvTimes = srvTime;
            _srvRaceParameters = srvRaceParameters;
            _srvCarSelection = srvCarSelection;
            _srvRaceMessage = srvRaceMessage;
            _srvConfigClient = srvConfigClient;
            _srvDataStream = srvDataStream;
            _srvEventSession = srvEventSession;
            _srvInstantGap = srvInstantGap;
            _srvClass = srvClass;

            // The 200 ms interval matches the 200 added to _currentRaceTime on each tick, so the
            // local clock advances at wall-clock speed while the timer runs.
            _timer = new Timer(200);
            _timer.Elapsed += Timer_Elapsed;

            _gpsRefreshTimer = new Timer(1000);
            _gpsRefreshTimer.Elapsed += GpsRefreshTimer_Elapsed;

            // Colours are loaded before any message arrives so the first draw can use them; the
            // load repeats on session, event and data stream config changes.
            LoadPowerModeColors();

            // Race time state and filter changes drive the timer and the local clock, and track
            // option changes trigger a rebuild; CloseView detaches both handlers.
            _srvRaceTime.RaceTimeViewModel.PropertyChanged += RaceTimeViewModel_PropertyChanged;
            TrackViewModel.PropertyChanged += TrackViewModel_PropertyChanged;

            // Each message subscribed here has a matching case in OnMvpMsgreceived; the switch
            // silently ignores any message without one.
            SubscribeMvpMsg(ConstantMessageMvp.UI_CURRENTEVENT_CHANGE, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_CURRENTSESSION_CHANGE, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.RAW_GPS_REFRESH, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_TRACK_REFRESH_DATASTREAM, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_CARLIST, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_RACETIME, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_CARCONFIG, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_TRACK_REFRESH, MsgPriority.Before);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_TIME, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_SESSION, MsgPriority.After);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_LAST_RACEMESSAGE, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.RAW_INOUTTIMES_AVAILABLE, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_CURRENT_STATUS, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_DRIVER, MsgPriority.Before);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_TRACKTIME, MsgPriority.Before);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_RACEITEM, MsgPriority.Normal);
            SubscribeMvpMsg(ConstantMessageMvp.UI_SET_DATASTREAMCONFIG, MsgPriority.Before);
        }

        /// <summary>
        /// Applies persisted track options onto the existing view model. Only a
        /// TrackPersistenceData is read; any other type, or null, leaves the options as they are
        /// apart from switching estimated positions on.
        /// </summary>
        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            if (persistenceData is TrackPersistenceData trackPersistenceData)
            {
                _trackViewModel.ShowImageMap = trackPersistenceData.ShowImageMap;
                _trackViewModel.ShowTrack = trackPersistenceData.ShowTrack;
                _trackViewModel.UseEstimatedPos = trackPersistenceData.UseEstimatedPos;
                _trackViewModel.UseGps = trackPersistenceData.UseGps;
                _trackViewModel.RotationAngle = trackPersistenceData.RotationAngle;
                _trackViewModel.CarSizeFactor = trackPersistenceData.CarSizeFactor;
                // Copies the followed car numbers into a new list, so later edits do not reach the
                // persisted object; a null list becomes an empty one.
                _trackViewModel.CarsToFollow = trackPersistenceData.CarsToFollow?.ToList() ?? [];
                _trackViewModel.ShowWatchedOnly = trackPersistenceData.ShowWatchedOnly;
                _trackViewModel.EnablePassAroundFilter = trackPersistenceData.EnablePassAroundFilter;
                _trackViewModel.TrafficModeEnabled = trackPersistenceData.TrafficModeEnabled;
                _trackViewModel.ShowGhosts = trackPersistenceData.ShowGhosts;
                _trackViewModel.CenterOnCar = trackPersistenceData.CenterOnCar;

                // At least one position source must stay on. With both GPS and estimated positions
                // off, MoveCars would compute no position for any car, so estimated positions are
                // switched on.
                if (!_trackViewModel.UseEstimatedPos && !_trackViewModel.UseGps)
                    _trackViewModel.UseEstimatedPos = true;
            }
            else
            {
                _trackViewModel.UseEstimatedPos = true;
            }
        }

        /// <summary>
        /// Full reload for the current context: session car set, last race message, font size, then
        /// track and car map, then an asynchronous redraw. UpdateCarPosActual runs on the calling
        /// thread before the Task.Run redraw is queued.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            InitializeSessionCarList();

            var lastMessage = _srvRaceMessage.GetLastRaceMessage(_srvCtxSelector.CurrentSessionId, true);

            // A missing message leaves the previous one shown; the session and event change cases
            // clear it first, so an old message does not survive a context switch.
            if (lastMessage != null)
            {
                LastRaceMessage = lastMessage;
            }

            // Short driver names get the smaller font: 12 with short names, 14 otherwise.
            _trackViewModel.CarItemFontSize = _srvConfigClient.ConfigMng.UseDriverShortName ? 12 : 14;

            UpdateCarPosActual();

            if (!_trackViewModel.UseEstimatedPos && !_trackViewModel.UseGps)
            {
                _trackViewModel.UseEstimatedPos = true;
            }

            // Redraws positions on a thread-pool thread at the current filter time; MoveCars
            // returns early if a car list rebuild is still running.
            Task.Run(RefreshCarPositions);
        }

        /// <summary>
        /// Dispatches MVP messages. Any exception from a case is caught and logged here, so a
        /// failing handler does not affect later messages; cases that return instead of break just
        /// leave the method early.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object? args)
        {
            try
            {
                switch (message)
                {
                    // The race message is cleared before Refresh, so only a message found for the
                    // new context is shown afterwards.
                    case ConstantMessageMvp.UI_CURRENTSESSION_CHANGE:
                    case ConstantMessageMvp.UI_CURRENTEVENT_CHANGE:
                    case ConstantMessageMvp.UI_SET_SESSION:
                        LastRaceMessage = null;
                        LoadPowerModeColors();
                        Refresh();
                        break;

                    case ConstantMessageMvp.UI_SET_CARCONFIG:
                        {
                            // Only results for the session currently shown rebuild the session car
                            // set; results with no session, or for another session, are ignored.
                            if (args is not SetSessionResults result || result.Session is null || result.Session.Id != _srvContext.CurrentSessionId)
                            {
                                break;
                            }

                            InitializeSessionCarList();

                            break;
                        }

                    case ConstantMessageMvp.UI_TRACK_REFRESH:
                    case ConstantMessageMvp.RAW_INOUTTIMES_AVAILABLE:
                        // The local clock is resynchronised before the rebuild, so the frame drawn
                        // next starts from the chosen filter time rather than from where the old
                        // clock had run to.
                        lock (_raceTimeLock)
                        {
                            _currentRaceTime = _srvRaceTime.CurrentRaceTimeFilter;
                        }

                        // The timer is stopped so no tick runs MoveCars while the map is rebuilt.
                        // The direct Timer_Elapsed call then draws one frame and restarts the
                        // timer if race time is Started. Because the tick adds 200 first, a filter
                        // of 30,000 is drawn at 30,200.
                        if (_timer.Enabled)
                            _timer.Stop();

                        InitializeTrackCarlist();
                        Timer_Elapsed(this, null);
                        break;

                    case ConstantMessageMvp.RAW_GPS_REFRESH:
                        {
                            // A GPS batch triggers a redraw only when one of its tracks belongs to
                            // the current event, and the return stops at the first match. False is
                            // passed for isRawGpsFrame, so MoveCars refreshes visibility and
                            // filters without recomputing positions.
                            if (args is not SetTracksResults result || result.Tracks.IsNullOrEmpty())
                                break;

                            var eventId = _srvCtxSelector.CurrentEventId;
                            foreach (Track eventTrack in result.Tracks)
                            {
                                if (eventTrack.ParentId == eventId)
                                {
                                    AddEventTrackAndSector(eventId, false);
                                    return;
                                }
                            }
                            break;
                        }

                    case ConstantMessageMvp.UI_TRACK_REFRESH_DATASTREAM:
                        {
                            // Data stream refreshes redraw with position computation on, and
                            // reload the event track and sectors when a track exists.
                            var eventId = _srvCtxSelector.CurrentEventId;
                            AddEventTrackAndSector(eventId, true);
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_CARLIST:
                        {
                            // The payload is only checked for holding cars; the cars applied come
                            // from the car service, not from the message.
                            if (args is not SetCarsResults results || results.Cars.IsNullOrEmpty())
                                break;

                            UpdateCarInfos(_srvCar.GetCurrentCarViewModels());
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_RACETIME:
                        {
                            // Race time changes rebuild the map models through the same path as a
                            // car list update.
                            UpdateCarInfos(_srvCar.GetCurrentCarViewModels());
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_DRIVER:
                        {
                            // This case has its own catch, so a failure here logs a warning
                            // instead of the error logged by the outer handler.
                            try
                            {
                                if (_trackViewModel is not null)
                                {
                                    _trackViewModel.CarItemFontSize = _srvConfigClient.ConfigMng.UseDriverShortName ? 12 : 14;
                                }
                                UpdateCarInfos(_srvCar.GetCurrentCarViewModels(false));
                            }
                            catch (Exception ex)
                            {
                                Logger.Warn(GetType().Name + ": exception --> " + ex.Message);
                            }

                            break;
                        }

                    case ConstantMessageMvp.UI_SET_TRACKTIME:
                        {
                            // Driver short names from track times are applied only while the short
                            // name display option is on. They are written to the CarList entries
                            // under _carListLock, not to the map models.
                            if (!CarViewModel.UseShortNameDisplayOption)
                                return;

                            // The payload must be a list of (car id, driver) pairs; pairs with a
                            // null driver, or whose car is not in CarList, are skipped.
                            if (args is not List<(long, Driver?)> trackTimeResults)
                                return;

                            foreach (var (carId, driver) in trackTimeResults)
                            {
                                if (driver is not null)
                                {
                                    lock (_carListLock)
                                    {
                                        var item = _trackViewModel.CarList?.FirstOrDefault(x => x.Id == carId);
                                        if (item is not null)
                                        {
                                            item.DriverShortName = driver.ShortName;
                                        }
                                    }
                                }
                            }
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_TIME:
                        {
                            if (args is not SetInOutTimesResults timeResults || timeResults.InOutTimes.IsNullOrEmpty())
                                break;

                            // Each in/out time goes through the race time filter first, and
                            // entries for which the filter returns null are skipped.
                            foreach (var g in timeResults.InOutTimes)
                            {
                                var time = _srvRaceTime.FilterByRaceTime<InOutTime>(g, 1);
                                if (time is null)
                                    continue;

                                switch (time.TimeType)
                                {
                                    // A car entering (IN) is hidden with its highlight cleared,
                                    // and each of its ghosts found in the map is hidden too.
                                    case TimeType.IN:
                                        {
                                            if (_mapCars!.TryGetValue(time.CarId, out MapCarViewModel? item1))
                                            {
                                                item1.Hide = true;
                                                item1.TrackCarHighlightMode = TrackCarHighlightMode.None;
                                            }

                                            IEnumerable<long> ghostIds = _srvRaceParameters.GetAllGhostIdsByCar(time.CarId);
                                            foreach (var item in ghostIds)
                                            {
                                                MapCarViewModel? map = null;
                                                if (_mapCars!.TryGetValue(item, out map))
                                                {
                                                    map.Hide = true;
                                                }
                                            }

                                            break;
                                        }

                                    // These time types mean the car is on track: a hidden car is
                                    // shown again unless IsCarRetired reports a lap above zero.
                                    // Its ghosts are then shown when the car is visible or absent
                                    // from the map; a car kept hidden by retirement leaves its
                                    // ghosts as they were. Other time types change nothing.
                                    case TimeType.FL:
                                    case TimeType.CarOnTrack:
                                    case TimeType.OUT:
                                    case TimeType.LastLap:
                                        if (_mapCars!.TryGetValue(time.CarId, out MapCarViewModel? item2) && Equals(item2.Hide, true))
                                        {
                                            if (_srvTimes.IsCarRetired(time.CarId, time.SessionId) <= 0)
                                            {
                                                item2.Hide = false;
                                            }
                                        }

                                        if (item2 is null || !item2.Hide)
                                        {
                                            IEnumerable<long> ghostIds = _srvRaceParameters.GetAllGhostIdsByCar(time.CarId);
                                            foreach (var item in ghostIds)
                                            {
                                                MapCarViewModel? map = null;
                                                if (_mapCars!.TryGetValue(item, out map))
                                                {
                                                    map.Hide = false;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }

                            break;
                        }

                    case ConstantMessageMvp.UI_SET_LAST_RACEMESSAGE:
                        {
                            // A payload that is not a RaceMessageViewModel, including null, clears
                            // the shown message.
                            LastRaceMessage = args as RaceMessageViewModel;
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_CURRENT_STATUS:
                        {
                            // A status update triggers a redraw only when GPS is in use, the main
                            // timer is stopped and the race time view model does not report
                            // UserIsMoving; while the main timer runs, its own ticks already
                            // redraw.
                            if (!TrackViewModel.UseGps || _timer.Enabled || _srvRaceTime.RaceTimeViewModel.UserIsMoving)
                            {
                                break;
                            }

                            // Stop then Start restarts the one-second countdown, so repeated
                            // statuses push the redraw back instead of queuing several.
                            _gpsRefreshTimer.Stop();
                            _gpsRefreshTimer.Start();

                            break;
                        }

                    case ConstantMessageMvp.UI_SET_RACEITEM:
                        {
                            if (args is not RaceItem raceItem)
                            {
                                break;
                            }

                            // Only the flag type is kept, for MoveCars to decide whether the
                            // safety car is visible.
                            _currentFlagType = raceItem.ItemType;
                            break;
                        }

                    case ConstantMessageMvp.UI_SET_DATASTREAMCONFIG:
                        LoadPowerModeColors();
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error("OnMvpMsgreceived : " + e.Message);
            }
        }

        /// <summary>
        /// Detaches both handlers and disposes the main timer before base.CloseView. A tick already
        /// running may still try to restart the disposed timer, and Timer_Elapsed catches that. A
        /// failure here is logged as a warning, so base.CloseView still runs.
        /// </summary>
        public override void CloseView()
        {
            try
            {
                _srvRaceTime.RaceTimeViewModel.PropertyChanged -= RaceTimeViewModel_PropertyChanged;
                TrackViewModel.PropertyChanged -= TrackViewModel_PropertyChanged;
                _timer.Stop();
                _timer.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " in dispose : " + ex.Message);
            }

            base.CloseView();
        }

        /// <summary>
        /// Sets the event track and draws a frame, then rebuilds the car map, then starts or stops
        /// the timer by race time state. That first frame is drawn from the map as it stood before
        /// the rebuild. It also runs on a thread-pool thread when track options change; errors are
        /// logged, not rethrown.
        /// </summary>
        private void UpdateCarPosActual()
        {
            try
            {
                AddEventTrackAndSector(_srvCtxSelector.CurrentEventId, true);
                InitializeTrackCarlist();
                StartOrStopTimer();
            }
            catch (Exception e)
            {
                Logger.Error("UpdateCarPosActual : " + e.Message);
            }
        }

        /// <summary>
        /// Stops the timer while race time is paused and starts it in any other state; each tick
        /// then re-arms it only while the state is Started.
        /// </summary>
        private void StartOrStopTimer()
        {
            if (_srvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Paused)
            {
                if (_timer.Enabled)
                {
                    _timer.Stop();
                }
                return;
            }

            if (!_timer.Enabled)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// Rebuilds the session car set from the current session's car list. A missing session or
        /// car list leaves the set empty, which MoveCars treats as no session filter, and duplicate
        /// ids collapse because TryAdd keeps the first.
        /// </summary>
        private void InitializeSessionCarList()
        {
            try
            {
                _sessionCars.Clear();
                var session = _srvEventSession.SessionMng.GetValue(_srvCtxSelector.CurrentSessionId);
                if (session?.SessionCarList is not null)
                {
                    foreach (var item in session.SessionCarList)
                    {
                        _sessionCars.TryAdd(item, true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("InitializeTrackCarlist : " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds _mapCars and TrackViewModel.CarList from scratch for the current event and
        /// session. Each car gets two separate models, one for the map and one for the list, with
        /// the driver name and starting visibility taken from lap and in/out data, plus ghost
        /// models when allowed. All of it runs under _carListLock with _isUpdatingCarList set, and
        /// finally clears the flag even when an exception is logged.
        /// </summary>
        private void InitializeTrackCarlist()
        {
            _isUpdatingCarList = true;

            try
            {
                lock (_carListLock)
                {
                    var eventId = _srvCtxSelector.CurrentEventId;
                    var currentSessionId = _srvCtxSelector.CurrentSessionId;
                    // A new dictionary replaces the old one instead of clearing it, so cars and
                    // ghosts that no longer apply drop out of the map.
                    _mapCars = new();

                    // When CarList is null, nothing is added to it in the loop and the final sort
                    // leaves it null.
                    _trackViewModel.CarList?.Clear();

                    // Ghosts are created only when the licence grants the Multigps permission.
                    bool showGhost = LorroRix.ObjectData.Helpers.LicenseInformation.Instance.GetPermission(LorroRixPermissions.Multigps);

                    foreach (CarViewModel car in _srvCar.GetCurrentCarViewModels())
                    {
                        var mapCar = new MapCarViewModel(car, false)
                        {
                            CategoryShortName = _srvClass.ClassMng.GetClassShortName(car.Category, eventId)
                        };

                        // Followed cars are flagged on the map model only; the list model built
                        // below gets no following flag.
                        if (_trackViewModel.CarsToFollow != null && _trackViewModel.CarsToFollow.Contains(mapCar.CarNumber))
                        {
                            mapCar.FollowingMode |= FollowingCarMode.FollowedCar;
                        }

                        _mapCars[car.Id] = mapCar;

                        var carList = new MapCarViewModel(car, false)
                        {
                            CategoryShortName = _srvClass.ClassMng.GetClassShortName(mapCar.Category, eventId)
                        };

                        // The safety car stays in the map but is left out of the car list.
                        if (!car.IsSafetyCar)
                            _trackViewModel.CarList?.Add(carList);

                        // The lap the car is on is one more than its highest recorded lap number:
                        // with laps 1 to 5 recorded this gives 6, and with no lap times it stays
                        // 1. The driver id is the DriverId of the last lap time in enumeration
                        // order, or 0 when it is null or there are no lap times.
                        int lapnumber = 1;

                        var lapTimes = _srvTimes.GetAllLapTimesByCarAndSession(car.Id, currentSessionId);
                        long driverId = 0;

                        if (!lapTimes.IsNullOrEmpty())
                        {
                            foreach (var item in lapTimes)
                            {
                                driverId = item.DriverId ?? 0;
                                if (item.LapNumber > lapnumber)
                                    lapnumber = item.LapNumber;
                            }
                            lapnumber++;
                        }

                        var driver = _srvCar.DriverMng.GetDriver(driverId);
                        if (driver is not null)
                        {
                            mapCar.DriverShortName = driver.ShortName;
                        }
                        else
                        {
                            // With no driver known from lap times, the car's driver with the
                            // lowest Order is used.
                            mapCar.DriverShortName = _srvCar.GetAllDrivers(car.Id)?.OrderBy(d => d.Order).FirstOrDefault()?.ShortName;
                        }

                        // The list model shows the same driver name as the map model.
                        carList.DriverShortName = mapCar.DriverShortName;

                        // An empty result gives a default pair whose Value is null, which hides
                        // the car below.
                        var inoutInfoLapByLap = _srvTimes.GetInOutInfosLapByLap(car.Id, currentSessionId, lapnumber, true, false, false)?.FirstOrDefault().Value;

                        // A car starts hidden unless it has in/out info for that lap with status
                        // Running and IsCarRetired reports no retirement lap above zero.
                        mapCar.Hide = inoutInfoLapByLap == null || inoutInfoLapByLap.CarStatus != CarStatus.Running || _srvTimes.IsCarRetired(car.Id, currentSessionId) > 0;

                        if (inoutInfoLapByLap is not null)
                        {
                            // Fanboost takes precedence over attack mode when both are on.
                            mapCar.TrackCarHighlightMode = inoutInfoLapByLap.PowerModeFanboostOn ? TrackCarHighlightMode.PowerModeFanBoost : inoutInfoLapByLap.PowerModeAttackOn ? TrackCarHighlightMode.PowerModeAttack : TrackCarHighlightMode.None;
                        }

                        // A ghost is added only when the car's selection asks for its ghost and
                        // the ghost's time offset is above zero; it starts with the real car's
                        // visibility and driver name.
                        if (showGhost)
                        {
                            bool ghostVisible = _srvCarSelection.GetCarSelection(car.CarNumber)?.ShowGhostCar ?? false;
                            if (ghostVisible)
                            {
                                IEnumerable<Ghost> ghosts = _srvCar.GetAllGhosts(car.Id);
                                foreach (Ghost ghost in ghosts)
                                {
                                    long ghostId = _srvRaceParameters.GetGhostIdFromRealCarId(car.Id, ghost.ShortName);
                                    if (_srvRaceParameters.GetGhostTimeOffset(ghostId) > 0)
                                    {
                                        MapCarViewModel ghostMapCarModel = new MapCarViewModel(car, true, ghostId, ghost.ShortName, ghost.Icon, false)
                                        {
                                            Hide = mapCar.Hide
                                        };
                                        _mapCars[ghostId] = ghostMapCarModel;
                                        ghostMapCarModel.DriverShortName = mapCar.DriverShortName;
                                    }
                                }
                            }
                        }
                    }

                    // CarList is replaced by a copy sorted by driver short name with
                    // AlphanumComparator.
                    _trackViewModel.CarList = _trackViewModel.CarList?.OrderBy(x => x.DriverShortName, new AlphanumComparator()).ToList();
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Error("InitializeTrackCarlist : " + e.Message);
                return;
            }
            finally { _isUpdatingCarList = false; }
        }

        /// <summary>
        /// Loads the event's track. When one exists, a single dispatcher call sets it on the view
        /// model, sets the background image and sectors, then moves the cars; with no track, only
        /// the cars are moved. Dispatcher.Invoke blocks the caller until the UI thread is done.
        /// isRawGpsFrame becomes MoveCars' isLiveFrame, so false skips position computation.
        /// </summary>
        private void AddEventTrackAndSector(long eventId, bool isRawGpsFrame)
        {
            try
            {
                var bgTrack = _srvTrack.GetEventTrack(eventId);
                if (bgTrack is not null)
                {
                    View.ViewDispatcher.Invoke(() =>
                    {
                        // The sectors drawn are those of the fetched track.
                        TrackViewModel.Track = bgTrack;
                        View.SetImageFond(bgTrack.Image);
                        AddSectors();
                        MoveCars(_srvRaceTime.CurrentRaceTimeFilter, isRawGpsFrame);
                    });
                    return;
                }

                View.ViewDispatcher.Invoke(() => MoveCars(_srvRaceTime.CurrentRaceTimeFilter, isRawGpsFrame));
            }
            catch (Exception e)
            {
                Logger.Error("AddEventTrackAndSector : " + e.Message);
            }
        }

        /// <summary>
        /// Refreshes the map models from new car view models without a full rebuild. Each car of
        /// the current event gets a fresh map model that inherits position, last GPS time,
        /// visibility and highlight from the one it replaces, while its CarList entry is patched in
        /// place or added. Ghosts are rebuilt or removed according to the car's ghost selection.
        /// The timer stays stopped throughout and is restarted in finally by race time state.
        /// </summary>
        private void UpdateCarInfos(IEnumerable<CarViewModel> mapCarModels)
        {
            // An empty input returns before the timer is touched, so nothing changes.
            if (mapCarModels.IsNullOrEmpty())
            {
                return;
            }

            if (_timer.Enabled)
            {
                _timer.Stop();
            }

            try
            {
                _isUpdatingCarList = true;

                var eventId = _srvCtxSelector.CurrentEventId;

                var raceLeaderInfo = _srvInstantGap.GetAllLeaderByClass();
                var mapCarModelsToUpdate = new List<MapCarViewModel>();

                lock (_carListLock)
                {
                    foreach (CarViewModel carModel in mapCarModels)
                    {
                        // Cars of other events are skipped and keep their current map model.
                        if (carModel.EventId != eventId)
                            continue;

                        var mapCarModel = new MapCarViewModel(carModel, false)
                        {
                            CategoryShortName = _srvClass.ClassMng.GetClassShortName(carModel.Category, eventId)
                        };

                        if (_trackViewModel.CarsToFollow != null && _trackViewModel.CarsToFollow.Contains(mapCarModel.CarNumber))
                        {
                            mapCarModel.FollowingMode |= FollowingCarMode.FollowedCar;
                        }

                        MapCarViewModel? existingCarModel = null;

                        // Expects _mapCars to exist from an earlier InitializeTrackCarlist; if it
                        // does not, the exception reaches OnMvpMsgreceived's catch, while the
                        // finally below still runs.
                        _mapCars!.TryGetValue(carModel.Id, out existingCarModel);

                        if (existingCarModel != null)
                        {
                            // Carrying these over keeps the car where it was drawn until MoveCars
                            // computes a new position; visibility and highlight stay as the last
                            // frame or in/out time message set them.
                            mapCarModel.GeoPosition = existingCarModel.GeoPosition;
                            mapCarModel.LastGeoPosUpdateTime = existingCarModel.LastGeoPosUpdateTime;
                            mapCarModel.Hide = existingCarModel.Hide;
                            mapCarModel.TrackCarHighlightMode = existingCarModel.TrackCarHighlightMode;
                        }

                        // A car is race leader when its id matches the overall leader id, and
                        // class leader when the per-class map maps its category to its id; if the
                        // lookup fails, both flags keep the new model's initial values.
                        if (raceLeaderInfo.IsSuccess)
                        {
                            mapCarModel.IsRaceLeader = raceLeaderInfo.Value.Item2 == carModel.Id;
                            mapCarModel.IsClassLeader = raceLeaderInfo.Value.Item1 is not null && raceLeaderInfo.Value.Item1.TryGetValue(mapCarModel.Category, out long leaderId) && leaderId == carModel.Id;
                        }

                        // Voiture principale
                        if (existingCarModel is null)
                        {
                            _mapCars.TryAdd(carModel.Id, mapCarModel);
                            var carList = new MapCarViewModel(carModel, false)
                            {
                                CategoryShortName = _srvClass.ClassMng.GetClassShortName(carModel.Category, eventId)
                            };
                            _trackViewModel.CarList?.Add(carList);
                        }
                        else
                        {
                            // TryUpdate swaps the entry only if it still holds existingCarModel.
                            // The CarList entry itself is kept, and only its colour, driver name
                            // and category fields are copied onto it.
                            _mapCars.TryUpdate(carModel.Id, mapCarModel, existingCarModel);
                            var cargroup = _trackViewModel.CarList?.FirstOrDefault(x => x.Id == carModel.Id);
                            if (cargroup is not null)
                            {
                                cargroup.Color = mapCarModel.Color;
                                cargroup.DriverShortName = mapCarModel.DriverShortName;
                                cargroup.Category = mapCarModel.Category;
                                cargroup.CategoryShortName = mapCarModel.CategoryShortName;
                            }
                        }

                        mapCarModelsToUpdate.Add(mapCarModel);

                        IEnumerable<Ghost> ghosts = _srvCar.GetAllGhosts(carModel.Id);
                        // Ghosts follow the car's current selection: selected ghosts are rebuilt
                        // with the old ghost's position and visibility, and unselected ones are
                        // removed from the map.
                        bool ghostVisible = _srvCarSelection.GetCarSelection(mapCarModel.CarNumber)?.ShowGhostCar ?? false;

                        foreach (Ghost ghost in ghosts)
                        {
                            long ghostId = _srvRaceParameters.GetGhostIdFromRealCarId(carModel.Id, ghost.ShortName);
                            if (ghostVisible)
                            {
                                MapCarViewModel ghostMapCar = new MapCarViewModel(carModel, true, ghostId, ghost.ShortName, ghost.Icon, false);
                                MapCarViewModel? existingGhost;

                                if (_mapCars!.TryGetValue(ghostId, out existingGhost))
                                {
                                    ghostMapCar.GeoPosition = existingGhost.GeoPosition;
                                    ghostMapCar.LastGeoPosUpdateTime = existingGhost.LastGeoPosUpdateTime;
                                    ghostMapCar.Hide = existingGhost.Hide;
                                }
                                // existingGhost is null only when TryGetValue found nothing, so a
                                // new ghost is added; otherwise the old one is swapped out.
                                if (existingGhost is null)
                                {
                                    _mapCars.TryAdd(ghostId, ghostMapCar);
                                }
                                else
                                {
                                    _mapCars.TryUpdate(ghostId, ghostMapCar, existingGhost);
                                }
                                mapCarModelsToUpdate.Add(ghostMapCar);
                            }
                            else
                            {
                                MapCarViewModel? existingGhost;
                                if (_mapCars!.TryGetValue(ghostId, out existingGhost))
                                {
                                    _mapCars.TryRemove(ghostId, out existingGhost);
                                }
                            }
                        }
                    }

                    // The view gets only the models built in this call, real cars and ghosts, and
                    // CarList is then re-sorted by driver name.
                    if (!mapCarModelsToUpdate.IsNullOrEmpty())
                    {
                        View.UpdateCarInfos(mapCarModelsToUpdate);
                        _trackViewModel.CarList = _trackViewModel.CarList?.OrderBy(x => x.DriverShortName, new AlphanumComparator()).ToList();
                    }
                }
            }
            finally
            {
                // The flag is cleared and the timer restarted, unless paused, even when the update
                // throws, so drawing resumes.
                _isUpdatingCarList = false;
                StartOrStopTimer();
            }
        }

        /// <summary>
        /// Keeps the timer and local clock in step with race time. A state change to Paused stops
        /// the timer and sets the clock to the filter, and any other state change sets the clock
        /// and starts the timer. A filter change only moves the clock forward: with the clock at
        /// 10,200, a filter of 10,000 leaves it there, while 12,000 moves it to 12,000.
        /// </summary>
        private void RaceTimeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RaceTimeViewModel.RaceTimeState))
            {
                if (_srvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Paused)
                {
                    _timer.Stop();
                    lock (_raceTimeLock)
                    {
                        _currentRaceTime = _srvRaceTime.CurrentRaceTimeFilter;
                    }
                }
                else
                {
                    lock (_raceTimeLock)
                    {
                        _currentRaceTime = _srvRaceTime.CurrentRaceTimeFilter;
                    }
                    _timer.Start();
                    return;
                }
            }

            if (e.PropertyName == nameof(IServiceRaceTime.CurrentRaceTimeFilter))
            {
                lock (_raceTimeLock)
                {
                    var value = _srvRaceTime.CurrentRaceTimeFilter;
                    if (_currentRaceTime < value)
                    {
                        _currentRaceTime = value;
                    }
                }
            }
        }
        /// <summary>
        /// Changes to any property of the view model other than the six listed below are ignored by
        /// this handler.
        /// </summary>
        private void TrackViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TrackViewModel.UseEstimatedPos)
            || e.PropertyName == nameof(TrackViewModel.UseGps)
            || e.PropertyName == nameof(TrackViewModel.EnablePassAroundFilter)
            || e.PropertyName == nameof(TrackViewModel.ShowWatchedOnly)
            || e.PropertyName == nameof(TrackViewModel.ShowGhosts)
            || e.PropertyName == nameof(TrackViewModel.CarsToFollow))
            {
                // A change in position source, filter or followed cars rebuilds the list and redraws
                // off the UI thread.
                Task.Run(UpdateCarPosActual);
            }
        }

        /// <summary>
        /// Draws the sectors of the current track; a missing track or an empty section list draws
        /// nothing. Its only caller runs it inside the dispatcher call of AddEventTrackAndSector.
        /// </summary>
        private void AddSectors()
        {
            var trackSections = TrackViewModel?.Track?.TrackSections;

            if (trackSections.IsNullOrEmpty()) return;
            var mapSector = TrackViewModel!.CreateSectorMapItems(trackSections!);
            View.AddSectors(mapSector);
        }

        /// <summary>
        /// One animation step: stop the timer, advance the local clock by 200 under the lock, draw
        /// at that time, then restart only if race time is Started. UI_TRACK_REFRESH also calls it
        /// directly with a null event argument. Exceptions are logged as warnings, and the
        /// ObjectDisposedException thrown by Start once CloseView has disposed the timer is
        /// ignored.
        /// </summary>
        private void Timer_Elapsed(object? sender, ElapsedEventArgs? e)
        {
            try
            {
                if (_timer.Enabled)
                    _timer.Stop();

                double dataStartTime = 0d;
                lock (_raceTimeLock)
                {
                    // The time is copied inside the lock, so MoveCars works on one consistent
                    // value even if a property change moves the clock concurrently; a clock at
                    // 45,000 gives a frame at 45,200.
                    _currentRaceTime += 200;
                    dataStartTime = _currentRaceTime;
                }
                MoveCars(dataStartTime);
            }
            catch (Exception exception)
            {
                Logger.Warn("Timer_Elapsed : exception rencontré : " + exception.Message);
            }
            finally
            {
                if (_srvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started)
                {
                    try
                    {
                        _timer.Start();
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// For every map entry, sets visibility, leader flags and highlight and, on live frames,
        /// the position at raceTime, then passes the entries accepted by FilterCarList to the view
        /// in one call. Entries still marked hidden can be sent when the filter accepts them, while
        /// entries skipped with continue are not sent in this frame.
        /// </summary>
        private void MoveCars(double raceTime, bool isLiveFrame = true, bool refreshCarList = false)
        {
            try
            {
                // Nothing is drawn before the first rebuild or while a rebuild is running.
                if (_mapCars.IsNullOrEmpty() || _isUpdatingCarList)
                    return;

                var ListUpdate = new List<MapCarViewModel>();
                // Live mode needs both IsLive and a Started race time; it selects live GPS fixes
                // and enables the in/out position check for hidden cars.
                var isLive = _srvRaceTime.RaceTimeViewModel.IsLive && _srvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started;

                var raceLeaderInfo = _srvInstantGap.GetAllLeaderByClass();
                // Fetched at most once per call, the first time a safety car is met while the flag
                // type is still Not_Defined.
                RaceItem? flag = null;

                // The filter is built once per frame and captures ShowGhosts and the team classes
                // at that moment.
                var filterCarList = FilterCarList();

                foreach (var item in _mapCars!)
                {
                    // Ghost entries use negative keys, and their laps, retirement, timing data and
                    // leader status are all read through the real car id.
                    var isGhost = item.Key < 0;
                    var realCarId = isGhost
                        ? _srvRaceParameters.GetRealCarIdFromGhostId(item.Key)
                        : item.Key;

                    // With a session set of {12, 15}, car 20 is hidden and skipped, and the safety
                    // car passes either way; with an empty set, every car passes this check.
                    if (!_sessionCars.IsNullOrEmpty() && !_sessionCars.ContainsKey(realCarId) && !item.Value.IsSafetyCar)
                    {
                        item.Value.Hide = true;
                        continue;
                    }

                    // Cars without a category are looked up as class "General" in the per-class
                    // leader map.
                    var category = string.IsNullOrEmpty(item.Value.Category) ? "General" : item.Value.Category;

                    if (raceLeaderInfo.IsSuccess)
                    {
                        item.Value.IsRaceLeader = raceLeaderInfo.Value.Item2 == realCarId;
                        item.Value.IsClassLeader = raceLeaderInfo.Value.Item1 is not null
                            && raceLeaderInfo.Value.Item1.TryGetValue(category, out long leaderId)
                            && leaderId == realCarId;
                    }

                    var sessionId = _srvContext.CurrentSessionId;
                    var currentLap = _srvTimes.GetCurrentLaptimeViewModelForCar(realCarId);

                    // A car with a retirement lap above zero is hidden once its current lap
                    // reaches it: retired on lap 8, it is still drawn on lap 7 and hidden from lap
                    // 8.
                    var retiredLap = _srvTimes.IsCarRetired(realCarId, sessionId);
                    if (retiredLap > 0 && currentLap.lapNumber >= retiredLap)
                    {
                        item.Value.Hide = true;
                        continue;
                    }

                    if (currentLap.laptime is not null)
                    {
                        if (currentLap.laptime.IsRetired)
                        {
                            item.Value.Hide = true;
                            continue;
                        }

                        // Any status other than Running hides the car, and a non-empty driver
                        // short name from the current lap replaces the stored one.
                        item.Value.Hide = currentLap.laptime.CarStatus != CarStatus.Running;
                        if (!string.IsNullOrEmpty(currentLap.laptime.DriverShortName))
                        {
                            item.Value.DriverShortName = currentLap.laptime.DriverShortName;
                        }
                    }

                    // The safety car is shown only under a SafetyCar flag, whatever the earlier
                    // checks set.
                    if (item.Value.IsSafetyCar)
                    {
                        if (_currentFlagType == LorroRix.StaticData.ItemType.Not_Defined && flag is null)
                        {
                            flag = _srvRaceItem.GetCurrentFlagRaceItem(sessionId);
                            if (flag is not null)
                            {
                                _currentFlagType = flag.ItemType;
                            }
                        }

                        item.Value.Hide = !(_currentFlagType == LorroRix.StaticData.ItemType.SafetyCar);

                        if (item.Value.Hide)
                        {
                            continue;
                        }
                    }

                    // Lap numbers of zero or below fall back to lap 1 for the in/out lookup.
                    var lapnum = currentLap.lapNumber > 0 ? currentLap.lapNumber : 1;

                    var inOutInfoLapByLap = _srvTimes.GetInOutInfosLapByLap(realCarId, sessionId, lapnum, true, true, false)?.FirstOrDefault().Value;

                    // When in/out info exists, it overrides the earlier visibility and sets the
                    // power mode highlight, with fanboost taking precedence.
                    if (inOutInfoLapByLap is not null)
                    {
                        item.Value.Hide = inOutInfoLapByLap.CarStatus != CarStatus.Running;
                        item.Value.TrackCarHighlightMode = inOutInfoLapByLap.PowerModeFanboostOn ? TrackCarHighlightMode.PowerModeFanBoost : inOutInfoLapByLap.PowerModeAttackOn ? TrackCarHighlightMode.PowerModeAttack : TrackCarHighlightMode.None;
                    }

                    // A hidden car is skipped when it has a current lap time or GPS is off, and
                    // also when it has any timing data: in/out positions (checked only live) or
                    // inter times. Only a hidden car with no timing data at all goes on to
                    // positioning, so GPS can still place it while Hide stays true.
                    if (item.Value.Hide)
                    {
                        if (currentLap.laptime is not null || !_trackViewModel.UseGps)
                            continue;

                        bool isDrive = false;
                        if (isLive)
                        {
                            var positions = _srvTimes.GetInOutInfosLapByLap(realCarId, sessionId, -1, true, true, false);
                            isDrive = !positions.IsNullOrEmpty();
                        }

                        if (!isDrive)
                        {
                            var interTimes = _srvTimes.GetAllInterTimesByCarAndSession(realCarId, sessionId);
                            isDrive = !interTimes.IsNullOrEmpty();
                        }

                        if (isDrive)
                            continue;
                    }

                    // Positions are computed only for live frames; other frames keep the last
                    // GeoPosition and refresh only the flags.
                    if (isLiveFrame)
                    {
                        CoordonneeGps? position = null;

                        if (_trackViewModel.UseGps)
                        {
                            // Live mode uses the latest GPS fix, otherwise the GPS position at
                            // raceTime; a ghost's position is derived from the real car's through
                            // GetGhostGpsPosition.
                            position = isLive
                                ? _srvCalculPosition.GetCarGpsLivePositionAt(realCarId)
                                : _srvCalculPosition.GetCarGpsPositionAt(realCarId, raceTime);

                            if (isGhost)
                                position = _srvRaceParameters.GetGhostGpsPosition(item.Key, position);
                        }

                        // The estimate is used when GPS gave nothing or is off. A ghost runs
                        // behind its car by its offset in seconds, so raceTime 600,000 with offset
                        // 30 gives 570,000. The last argument is true for real cars and false for
                        // ghosts.
                        if (position is null && _trackViewModel.UseEstimatedPos)
                        {
                            var time = raceTime;

                            if (isGhost)
                            {
                                var offset = _srvRaceParameters.GetGhostTimeOffset(item.Key);
                                time = raceTime - TimeSpan.FromSeconds(offset).TotalMilliseconds;
                            }

                            var distance = _srvCalculPosition.GetCarPositionAt(realCarId, time, !isGhost);

                            // A NaN distance means no estimate, so the car keeps its old position
                            // and is not sent this frame.
                            if(double.IsNaN(distance))
                            {
                                continue;
                            }

                            position = _srvCalculPosition.DataManagerKml.GetCoordonneeGpsFromDistance(distance);
                        }

                        if (position.HasValue)
                        {
                            item.Value.GeoPosition = position.Value;
                        }

                        // With GPS on, any position found, estimated ones included, counts as an
                        // update. A car with no position for more than 60,000 ms of race time is
                        // hidden and not sent: a last update at 100,000 hides it at raceTime
                        // 161,000 but not at 159,000.
                        if (_trackViewModel.UseGps)
                        {
                            if (position.HasValue)
                            {
                                item.Value.LastGeoPosUpdateTime = raceTime;
                            }
                            else if (item.Value.LastGeoPosUpdateTime < raceTime - 60 * 1000)
                            {
                                item.Value.Hide = true;
                                continue;
                            }
                        }
                    }

                    // Update follow mode
                    if (refreshCarList)
                    {
                        if (_trackViewModel.CarsToFollow != null && _trackViewModel.CarsToFollow.Contains(item.Value.CarNumber))
                        {
                            item.Value.FollowingMode |= FollowingCarMode.FollowedCar;
                        }
                        else
                        {
                            item.Value.FollowingMode &= ~FollowingCarMode.FollowedCar;
                        }
                    }

                    bool passFilter = filterCarList(item.Value);

                    if (passFilter)
                    {
                        ListUpdate.Add(item.Value);
                    }
                }

                // C'est le map qui s'occupe de virer les voitures et les fantomes qui doivent plus être là via "Hide" = true
                View.MoveCarAt(ListUpdate);
            }
            catch (Exception ex)
            {
                Logger.Warn("Timer_Elapsed : exception rencontré : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the per-frame predicate. Ghosts are rejected whenever ShowGhosts is off. Then one
        /// mode applies, with pass-around taking precedence over watched-only: pass-around keeps
        /// visible non-ghost cars whose class is visible or among my team's classes, watched-only
        /// keeps cars with any following mode set, and otherwise every car passes.
        /// </summary>
        private Func<MapCarViewModel, bool> FilterCarList()
        {
            // Computed once per call and captured by the pass-around lambda.
            var myTeamClasses = _srvCar.GetAllCarClassInMyTeamEvent(_srvCtxSelector.CurrentEventId);
            var showGhost = _trackViewModel.ShowGhosts;

            Func<MapCarViewModel, bool> pass = (mapCarModel) =>
            {
                if (!showGhost && mapCarModel.IsGhost)
                    return false;

                return true;
            };

            Func<MapCarViewModel, bool> filter = null;

            if (_trackViewModel.EnablePassAroundFilter)
            {
                filter = (carModel) =>
                {
                    return 
                    carModel.Hide == false
                    && (carModel.CarClassIsVisible || myTeamClasses.Contains(carModel.Category))
                    && !carModel.IsGhost;
                };
            }
            else if (_trackViewModel.ShowWatchedOnly)
            {
                filter = (carModel) =>
                {
                    return carModel.FollowingMode != FollowingCarMode.None;
                };
            }
            else
            {
                filter = (carModel) => { return true; };
            }

            // Both parts must accept the car: with ShowGhosts off and watched-only on, a followed
            // ghost is still rejected.
            return (carModel) => pass(carModel) && filter(carModel);
        }

        /// <summary>
        /// The timer stops itself, so it fires once per restart. It draws at the current filter
        /// time only when the main timer is not running, since a running timer already draws every
        /// 200 ms.
        /// </summary>
        private void GpsRefreshTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            _gpsRefreshTimer.Stop();
            if (!_timer.Enabled)
            {
                double raceTime = _srvRaceTime.CurrentRaceTimeFilter;
                MoveCars(raceTime);
            }
        }

        /// <summary>
        /// Reads the attack and fanboost colours from the current session's data stream
        /// configuration. When there is no configuration, or it does not deserialize to an
        /// IDataStreamFE, the current colours are kept; any exception sets fixed default colours
        /// instead.
        /// </summary>
        private void LoadPowerModeColors()
        {
            try
            {
                var ctx = _srvCtxSelector;
                DataStreamConfig config = _srvDataStream.GetDataStreamConfig(ctx.CurrentSessionId);
                IDataStreamFE? stream = config is not null ? DataStreamConfigFactory.DeserializeConfig(config.Config, (EDataStream)config.EDataStreamType) as IDataStreamFE : null;
                if (stream is not null)
                {
                    PowerModeAttackColor = stream.PowerModeAttackColor;
                    PowerModeFanboostColor = stream.PowerModeFanboostColor;
                }
            }
            catch (Exception)
            {
                PowerModeAttackColor = "#FF023020";
                PowerModeFanboostColor = "#FFFF4E00";
            }
        }

        /// <summary>
        /// Thread-pool entry used by Refresh to draw a live frame at the current filter time.
        /// </summary>
        private void RefreshCarPositions()
        {
            MoveCars(_srvRaceTime.CurrentRaceTimeFilter, true, false);
        }

        /// <summary>
        /// Stored on the track view model rather than in a field here; the presenter raises its own
        /// change notification for bindings made on the presenter.
        /// </summary>
        public string? PowerModeAttackColor
        {
            get { return _trackViewModel.PowerModeAttackColor; }
            set
            {
                _trackViewModel.PowerModeAttackColor = value;
                OnPropertyChanged(nameof(PowerModeAttackColor));
            }
        }
        public string? PowerModeFanboostColor
        {
            get { return _trackViewModel.PowerModeFanboostColor; }
            set
            {
                _trackViewModel.PowerModeFanboostColor = value;
                OnPropertyChanged(nameof(PowerModeFanboostColor));
            }
        }
    }
}
