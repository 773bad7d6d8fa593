/*
 * Turns live per-car timing results into instant gaps and into the view models shown on the live
 * gap display. A one-second timer, started and stopped by race-time, data-stream and replayer
 * messages, repeatedly calls ComputeInstantGaps. That method reads every car's calculation result
 * and works out each car's gap to the reference car, plus its gaps to neighbours overall and
 * within its class. It then stores these in the shared instant gap manager. ComputeGapViewModels
 * later reads those stored gaps back per car, re-bases them on a leader or chosen reference car,
 * and links each car to the cars in front and behind.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using Atom.Core;
using Atom.Mvp;
using Timer = System.Timers.Timer;
using System.Threading;
using LorroRix.ObjectData;

#endregion

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// Classe <see cref="ServiceInstantGap"/>
    /// </summary>
    public class ServiceInstantGap : Service<LorroRixClientModel>, IServiceInstantGap, IDisposable
    {
        /// <summary>
        /// Set once Dispose has run, so that a second Dispose call does nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// True while the current race item is a safety car, virtual safety car or red flag;
        /// lap-time deltas are then treated as zero in ComputeInstantGaps.
        /// </summary>
        private bool _isSpecialSessionType;
        /// <summary>
        /// Raises Elapsed every 1000 ms on a thread-pool thread while enabled; Dispose sets it to
        /// null.
        /// </summary>
        private Timer _refreshTimer;
        /// <summary>
        /// Re-entrancy flag used with Interlocked: 1 while ComputeInstantGaps runs, 0 otherwise.
        /// </summary>
        private int _isComputing;

        /// <summary>
        /// Constructeur principal
        /// </summary>
        public ServiceInstantGap()
        {
            // Created disabled; only the race-time, restart, data-stream and replayer messages
            // below start it.
            _refreshTimer = new Timer(1000);
            _refreshTimer.Elapsed += OnRefreshTimerElapsed;
            _refreshTimer.Enabled = false;

            //Messages écoutés
            this.SubscribeMvpMsg(ClientMvpMessage.LorroRixCLT_RefreshRealTimeData, MsgPriority.Normal);
            // Only results flagged IsRestartAllResult are acted on; other calculation results are
            // ignored.
            this.SubscribeMvpMsg(WcfSrvMessage.LorroRixCLT_CalculationResultArgs, MsgPriority.Normal);
            this.SubscribeMvpMsg(WcfSrvMessage.LorroRixCLT_StartStopDataStreamResult, MsgPriority.After);
            this.SubscribeMvpMsg(WcfSrvMessage.LorroRixCLT_SetReplayerLogsResult, MsgPriority.After);
            this.SubscribeMvpMsg(ClientMvpMessage.LorroRixCLT_RaceTimeStateChanged, MsgPriority.After);
            this.SubscribeMvpMsg(WcfSrvMessage.LorroRixCLT_NewCurrentRaceItem, MsgPriority.After);
        }

        /// <summary>
        /// Shared store that ComputeInstantGaps writes to and ComputeGapViewModels reads from.
        /// </summary>
        public IInstantGapManager InstantGapMng => Mdl.InstantGapManager;

        /// <inheritdoc cref="IService.OnMvpMsgreceived"/>
        public override void OnMvpMsgreceived(string message, object args)
        {
            // Any exception from a handler is logged as a warning and not rethrown, so a bad
            // message cannot break message dispatch.
            try
            {
                switch (message)
                {
                    case ClientMvpMessage.LorroRixCLT_RefreshRealTimeData:
                        // Stops periodic recomputation without clearing the gaps already stored.
                        _refreshTimer.Stop();
                        break;

                    case WcfSrvMessage.LorroRixCLT_CalculationResultArgs:
                        var calculationResultArgs = args as CalculationResultArgs;
                        // A full restart discards every stored gap and recomputes at once, before
                        // the timer is allowed to run again.
                        if (calculationResultArgs != null && calculationResultArgs.IsRestartAllResult)
                        {
                            try
                            {
                                // Stopping first keeps an Elapsed tick from writing into the
                                // manager while it is being cleared.
                                _refreshTimer.Stop();
                                InstantGapMng.Clear();

                                var currentItem =
                                    Mdl.SrvRaceItem.GetCurrentFlagRaceItem(Mdl.SrvContextSelector.CurrentSessionId);
                                // Re-derives the special-session flag from the current flag item,
                                // because a restart may happen mid-period without a
                                // NewCurrentRaceItem message.
                                _isSpecialSessionType = currentItem is
                                                        {
                                                            ItemType: ItemType.SafetyCar
                                                            or ItemType.VirtualSafetyCar or ItemType.RedFlag
                                                        };
                                ComputeInstantGaps();
                            }
                            finally
                            {
                                // Runs even if the recompute throws, so the timer only resumes
                                // when the race clock is actually running.
                                if (Mdl.SrvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started) _refreshTimer.Start();
                            }
                        }
                        break;

                    case ClientMvpMessage.LorroRixCLT_RaceTimeStateChanged:
                        // A null argument cannot be cast to RaceTimeState, so it is ignored and
                        // the timer is left as it was.
                        if (args is null) return;

                        if ((RaceTimeState)args == RaceTimeState.Started)
                            _refreshTimer.Start();
                        else
                            _refreshTimer.Stop();
                        break;

                    case WcfSrvMessage.LorroRixCLT_NewCurrentRaceItem:
                        // Keeps the special-session flag in step with each new race item, so the
                        // next computation uses the right lap-time rule.
                        if (args is not RaceItem raceItem) return;

                        _isSpecialSessionType = raceItem.ItemType is ItemType.RedFlag or ItemType.SafetyCar
                                                or ItemType.VirtualSafetyCar;
                        break;

                    case WcfSrvMessage.LorroRixCLT_StartStopDataStreamResult:
                        if (args is not WcfMsgStartStopDataStream.Results dataStreamResult) return;

                        // The timer starts only for the currently selected session, only when the
                        // stream reports Started, and only if it is not already running.
                        if (dataStreamResult.SessionId != Mdl.SrvContextSelector.CurrentSessionId
                            || dataStreamResult.Status != DataStreamStatus.Started || _refreshTimer.Enabled)
                            return;

                        _refreshTimer.Start();
                        break;

                    case WcfSrvMessage.LorroRixCLT_SetReplayerLogsResult:
                        var replayerLogsResult = args as WcfMsgSetReplayerLogs.Results;
                        if (replayerLogsResult == null) break;

                        if (replayerLogsResult.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            // Both Play and Started count as replay running; other statuses leave
                            // the timer unchanged.
                            if (replayerLogsResult.Status == ReplayerLogsStatus.Play ||
                                replayerLogsResult.Status == ReplayerLogsStatus.Started)
                            {
                                if (!_refreshTimer.Enabled)
                                    _refreshTimer.Start();
                            }
                        }
                        break;
                }
            }

            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }




    /// <inheritdoc cref="IServiceInstantGap.ComputeGapViewModels(string, bool, bool, bool, bool, IEnumerable{CarViewModel})"/>
    public Result<IEnumerable<LiveGapViewModel>> ComputeGapViewModels(string refCarName, bool refCarEnabled, bool watchedCarOnly, bool enablePassAroundFilter, bool includeGhosts, IEnumerable<CarViewModel> cars)
        {
            // An empty or null car list fails at once, before any lookup.
            if ((cars).IsNullOrEmpty())
                return Result.Fail<IEnumerable<LiveGapViewModel>>("ERROR: can't create grid data because the list of cars is empty");

            var eventId = Mdl.SrvContextSelector.CurrentEventId;
            // Lookup used only by the watched-car filter; ToDictionary throws if two cars share an
            // Id.
            var carsDictionary = cars.ToDictionary(c => c.Id);

            var output = new List<LiveGapViewModel>();
            // CarRank starts at int.MaxValue so that, with no reference car, the first ranked car
            // always replaces it. Example: ranks 3, 1, 2 leave the leader at rank 1.
            var leader = new LapRecord { CarRank = int.MaxValue }; // Pour stocker les valeurs de la voiture leader
            // The reference car is only looked up when refCarEnabled; otherwise refCar is null and
            // the best-ranked car becomes the leader.
            var refCar = refCarEnabled ? Mdl.SrvCarDriver.CarMng.GetCarByEventAndCarNumber(eventId, refCarName) : null;
            if (refCar != null)
            {
                leader.CarId = refCar.Id;
                leader.CarNumber = refCar.CarNumber;
                // A locally chosen colour overrides the car's own colour before the display colour
                // is derived.
                var localColor = Mdl.SrvCarDriver.GetCarLocalColor(refCar.CarNumber) ?? refCar.Color;
                leader.CarColor = Mdl.SrvCarDriver.GetDisplayCarColor(refCar.Id, localColor, refCar.Category);
                leader.Deltalaptime = double.NaN;
            }

            var isRefCarNull = refCar == null;

            var res = GetAllLeaderByClass();
            var currentSessionCarClass = Mdl.CarManager.GetAllCarClassInMyTeamEvent(eventId);

            // The pass-around filter takes precedence over the watched-car filter; with neither
            // set, every item passes.
            Func<LiveGapViewModel, bool> filterCar;

            if (enablePassAroundFilter)
                filterCar = g => g.CummulatedGap > 0;
            else if (watchedCarOnly)
                filterCar = kvp => carsDictionary.Values.Any(c => c.Watch && c.CarNumber == kvp.CarNumber);
            else
                filterCar = _ => true;

            foreach (var car in cars)
            {
                // Cars without a rank result are skipped. If that car is the reference car, the
                // whole call fails, because every gap would be relative to it.
                var carCalculResult = Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);

                var isRefCar = (!isRefCarNull) && car.Id == refCar.Id;

                if ((carCalculResult is not { RankResult: not null }))
                {
                    if (isRefCar)
                        return (Result.Fail<IEnumerable<LiveGapViewModel>>($"No data to display because ref car number {refCar.CarNumber} have no data yet. Pleasy try later or select another ref number"));

                    continue;
                }

                // A missing stored gap, or a NaN gap, also skips the car, and again fails when it
                // is the reference car.
                var gapResult = InstantGapMng.GetInstantGap(car.Id);
                if ((gapResult is null || double.IsNaN(gapResult.GapWithRefCar)))
                {
                    if (isRefCar)
                        return (Result.Fail<IEnumerable<LiveGapViewModel>>($"No data to display because ref car number {refCar.CarNumber} have no data yet. Pleasy try later or select another ref number"));
                    continue;
                }
                
                // Picks the driver whose Id matches the current driver of the lap-time result.
                // When that fails and the car has exactly one driver, that driver is used.
                var drivers = Mdl.SrvCarDriver.GetAllDrivers(car.Id);
                var driver = drivers?.FirstOrDefault(drv => drv.Id == carCalculResult.LaptimeResult?.CurrentDriverId);
                if (driver == null && drivers != null && drivers.Count() == 1)
                    driver = drivers.First();

                var Mode = TrackCarHighlightMode.None;

                if (carCalculResult.LaptimeResult != null)
                {
                    //Any Pitstops ?
                    var sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                    // The lap in progress is one past the completed lap count. Retirement at or
                    // before it removes the car, e.g. retired on lap 12 with 11 laps done gives 12
                    // <= 12, so the car is skipped.
                    var currentLapCount = carCalculResult.LaptimeResult.LapCount + 1;
                    var retirement = Mdl.SrvTimes.IsCarRetired(car.Id, sessionId, true);
                    if (retirement > 0 && retirement <= currentLapCount)
                    {
                        if (isRefCar)
                            return Result.Fail<IEnumerable<LiveGapViewModel>>($"No data to display because ref car number {refCar.CarNumber} is retired. Pleasy try later or select another ref number");
                        continue;
                    }

                    // Only the first entry returned for the current lap is inspected.
                    var inOutInfo = Mdl.SrvTimes.GetInOutInfosLapByLap(car.Id, sessionId, currentLapCount, true)?.FirstOrDefault().Value;

                    if (inOutInfo != null)
                    {
                        //Any pitstops
                        if (inOutInfo.CarStatus == CarStatus.InPits || inOutInfo.CarStatus == CarStatus.InPits)
                        {
                            if (isRefCar)
                                return Result.Fail<IEnumerable<LiveGapViewModel>>($"No data to display because ref car number {refCar.CarNumber} is in pitstop. Pleasy try later or select another ref number");
                            continue;

                        }
                        //Any special modes ?
                        Mode = inOutInfo.PowerModeFanboostOn ? TrackCarHighlightMode.PowerModeFanBoost : inOutInfo.PowerModeAttackOn ? TrackCarHighlightMode.PowerModeAttack : TrackCarHighlightMode.None;
                    }
                }

                // Cars with no category fall back to the default category, the same key
                // GetAllLeaderByClass uses for class leaders.
                var category = string.IsNullOrEmpty(car.Category) ? InitializationConsts.Category_Default : car.Category;
                var shortClassName = Mdl.ClassManager.GetClassShortName(category, eventId);

                // Overall leader outranks class leader, and both come from GetAllLeaderByClass. If
                // that call failed, no car is marked leader.
                var isLeader = res.IsSuccess && res.Value.Item2 == car.Id;
                var isClassLeader = res.IsSuccess && res.Value.Item1 != null && res.Value.Item1.TryGetValue(category, out var classLeader) && classLeader == car.Id;
                var leaderType = isLeader ? LeaderType.RaceLeader : isClassLeader ? LeaderType.ClassLeader : LeaderType.None;

                var item = new LiveGapViewModel
                {
                    CarId = car.Id,
                    Driver = driver?.Name ?? string.Empty,
                    DriverShortName = string.IsNullOrEmpty(driver?.ShortName) ? car.CarNumber : driver.ShortName,
                    CarNumber = car.CarNumber,
                    CummulatedGap = gapResult.GapWithRefCar,
                    XAxis = gapResult.GapWithRefCar / 1000, //Here, convert ms in seconds
                    IsGapWithRefCarValid = gapResult.IsGapWithRefCarValid,
                    CarColor = car.CarColorDisplay.ToString(),
                    CarSize = 32,
                    GroupValue = 1,
                    TrackCarHighlightMode = Mode,
                    LeaderType = leaderType,
                    CarClass = category,
                    CarClassShortName = shortClassName
                };

                output.Add(item);



                // Without a reference car, the leader record tracks the lowest overall rank seen
                // so far among cars that made it into the output.
                if (isRefCarNull && (carCalculResult.RankResult.Rank < leader.CarRank))
                {
                    leader.CarId = item.CarId;
                    leader.CarNumber = item.CarNumber;
                    leader.CarColor = item.CarColor.ToString();
                    leader.CarRank = carCalculResult.RankResult.Rank;
                }

                // On stocke les valeurs de la voiture leader
                if (item.CarNumber == leader.CarNumber)
                {
                    // Negating the leader's gap lets the later loop shift every car by it.
                    // Example: leader gap 3000 ms and car gap 5000 ms give 5000 - 3000 = 2000 ms,
                    // and the leader itself lands on 0.
                    leader.DriverShortName = item.DriverShortName; 
                    leader.CummulatedGap = -item.CummulatedGap;
                    // Stored in seconds; NaN when the car has no lap-time result.
                    leader.Deltalaptime = (carCalculResult.LaptimeResult != null) ? carCalculResult.LaptimeResult.MovingAverageLaptime / 1000 : double.NaN;
                }

                // Ghosts are only added for cars passing the filter here, using the gap before the
                // leader shift, and only if the car's selection enables ghosts.
                if (includeGhosts && filterCar(item))
                {
                    var showGhost = Mdl.SrvCarSelection.GetCarSelection(car.CarNumber)?.ShowGhostCar ?? false;

                    if (showGhost)
                    {
                        var realCarRealTimeData = Mdl.SrvCarDriver.GetAllGhosts(car.Id);
                        foreach (var ghostData in realCarRealTimeData)
                        {
                            var ghostId = Mdl.SrvRaceParameters.GetGhostIdFromRealCarId(car.Id, ghostData.ShortName);
                            var ghostTimeOffset = Mdl.SrvRaceParameters.GetGhostTimeOffset(ghostId);

                            if (ghostTimeOffset > 0.0d)// Offset > 0 means that ghost is behind real car. Only "offset > 0" are valid
                            {
                                // The offset is in seconds and the gap in ms. Example: gap 1500 ms
                                // and offset 2.5 s give 1500 + 2500 = 4000 ms, so XAxis is 4.
                                var ghostGapWithRefCar = gapResult.GapWithRefCar + TimeSpan.FromSeconds(ghostTimeOffset).TotalMilliseconds;

                                var itemGhost = new LiveGapViewModel
                                {
                                    CarId = ghostId,
                                    Driver = driver?.Name ?? string.Empty,
                                    DriverShortName = string.IsNullOrEmpty(driver?.ShortName) ? car.CarNumber : driver.ShortName,
                                    CarNumber = car.CarNumber,
                                    CummulatedGap = ghostGapWithRefCar,
                                    XAxis = ghostGapWithRefCar / 1000, //Here, convert ms in seconds
                                    CarColor = CarColorHelper.ConvertToGhostColor(car.CarColorDisplay.ToString()),
                                    CarSize = 32,
                                    GroupValue = 1,
                                    TrackCarHighlightMode = Mode,
                                    LeaderType = LeaderType.None,
                                    CarClass = category,
                                    CarClassShortName = shortClassName,
                                    GhostName = ghostData.ShortName,
                                    GhostIcon = ghostData.Icon
                                };

                                output.Add(itemGhost);
                            }
                        }
                    }
                }
            }

            //The ref car is not the leader
            foreach (var liveClassGap in output)
            {
                liveClassGap.CummulatedGap = liveClassGap.CummulatedGap + leader.CummulatedGap;
                liveClassGap.XAxis = liveClassGap.XAxis + leader.CummulatedGap / 1000;

                // When leader.Circuit is a number, an item more than half of it away is folded
                // back by one circuit. Example: Circuit 90 and XAxis 60 give 60 - 90 = -30. The
                // leader itself is never moved.
                if (liveClassGap.CarId != leader.CarId && !double.IsNaN(leader.Circuit) && Math.Abs(liveClassGap.XAxis) > leader.Circuit / 2)
                    liveClassGap.XAxis = liveClassGap.XAxis < 0 ? liveClassGap.XAxis + leader.Circuit : liveClassGap.XAxis - leader.Circuit;
            }

            //Sort the models by timing
            var ordered = output.OrderBy(g => g.XAxis).ToArray();

            LiveGapViewModel previous = null;

            // Builds a ring: each item gets its predecessor as front car and its successor as
            // following car, and the last item's following car is the first item. Items sharing
            // the leader's car number, including its ghosts, get no reference-car fields.
            for (var i = 0; i < ordered.Length; i++)
            {
                var current = ordered[i];
                LiveGapViewModel next = null;
                if (i + 1 < ordered.Length)
                    next = ordered[i + 1];
                else
                    next = ordered[0];

                if (current.CarNumber != leader.CarNumber)
                {
                    current.RefCarNumber = leader.CarNumber;
                    current.RefCarDriverShortName = leader.DriverShortName;
                    current.RefCarColor = leader.CarColor;
                }

                if (previous != null)
                {
                    current.FrontCarNumber = previous.CarNumber;
                    current.FrontDriverShortName = previous.DriverShortName;
                    current.FrontCarColor = previous.CarColor;

                    current.GapWithFrontCar = current.CummulatedGap - previous.CummulatedGap;
                }
                if (next != null)
                {
                    current.FollowingCarNumber = next.CarNumber;
                    current.FollowingDriverShortName = next.DriverShortName;
                    current.FollowingCarColor = next.CarColor;

                    current.GapWithFollowingCar = next.CummulatedGap - current.CummulatedGap;
                }

                previous = current;
            }
            
            // Closes the ring on the other side, so the first item's front car is the last item.
            // With a single item it points to itself with a zero gap.
            if (previous != null)
            {
                var first = ordered[0];
                first.FrontCarNumber = previous.CarNumber;
                first.FrontDriverShortName = previous.DriverShortName;
                first.FrontCarColor = previous.CarColor;
                first.GapWithFrontCar = first.CummulatedGap - previous.CummulatedGap;
            }
            
            // Filtering happens after linking, so a shown car's front or following car may be one
            // that is filtered out.
            var result = ordered.Where(filterCar).ToArray();

            return Result.Ok<IEnumerable<LiveGapViewModel>>(result.ToArray());
        }

        /// <summary>
        /// Maps each class to its leader car Id, and also returns the overall leader Id. It fails
        /// when no class leader is known or the overall leader is -1.
        /// </summary>
        public Result<(IReadOnlyDictionary<string, long>, long)> GetAllLeaderByClass()
        {
            var classLeaders = new Dictionary<string, long>();
            var leaders = Mdl.CalculByCarResultManager.GetAllLeaderByClass();

            if (leaders.Item1 != null)
            {
                foreach (var leaderCarId in leaders.Item1)
                {
                    // Classless cars go under the default category. If two leaders resolve to the
                    // same category, the later one overwrites the earlier.
                    var category = Mdl.CarManager.GetCarClass(leaderCarId);
                    if (string.IsNullOrEmpty(category))
                        category = InitializationConsts.Category_Default;

                    classLeaders[category] = leaderCarId;
                }
            }

            if (classLeaders.Count == 0 || leaders.Item2 == -1L)
                return Result.Fail<(IReadOnlyDictionary<string, long>, long)>("Not leader available");

            return Result.Ok<(IReadOnlyDictionary<string, long>, long)>((classLeaders, leaders.Item2));
        }



        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Standard dispose pattern; suppressing finalization only matters if a subclass adds a
            // finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (_refreshTimer is not null)
                {
                    _refreshTimer.Stop();
                    // Unhooks the handler before disposing, so a tick already queued cannot reach
                    // a disposed service through the event.
                    _refreshTimer.Elapsed -= OnRefreshTimerElapsed;
                    _refreshTimer.Dispose();
                    _refreshTimer = null;
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs on a timer thread; exceptions are logged so they cannot escape into the timer's
        /// thread pool.
        /// </summary>
        private void OnRefreshTimerElapsed(object o, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                ComputeInstantGaps();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Overlapping calls from the timer and from a restart message return at once instead of
        /// waiting. That tick's update is simply dropped.
        /// </summary>
        private void ComputeInstantGaps()
        {
            if (Interlocked.CompareExchange(ref _isComputing, 1, 0) != 0)
            {
                return;
            }

            try
            {
                // With no calculation results at all, stored gaps are left untouched.
                var calculResultArray = Mdl.CalculByCarResultManager.GetAllCalculationResultNotNull();

                if (calculResultArray.IsNullOrEmpty())
                {
                    return;
                }

                // Current race time against which staleness and extrapolation are measured.
                var raceTimeFilter = Mdl.SrvRaceTime.CurrentRaceTimeFilter;

                // Keyed by overall rank, so iteration runs in rank order. Two cars with the same
                // rank keep only the later one.
                var instantGapDictionary = new SortedDictionary<int, InstantGapResult>();
                // Per class, maps class rank to the car Id and its extrapolated gap to the class
                // front car, kept sorted by rank.
                var driverSortedListPerClass = new Dictionary<string, SortedList<int, ValueTuple<long, double>>>();
                var carClassLookup = new Dictionary<long, string>();
                var gapLapsCoef = Mdl.ConfigMng.GapLapsCoef;

                foreach (var calculationResult in calculResultArray)
                {
                    try
                    {
                        var currentGapCalculationDetails = calculationResult?.RankResult?.GapCalculationDetails;
                        if (currentGapCalculationDetails is not { IsValid: true }) continue;
                        var movingAverageLapTime = calculationResult?.LaptimeResult?.MovingAverageLaptime;
                        // A car is dropped as stale when its last common loop time plus two
                        // average laps is still below the race time. Example: 100000 + 2 x 40000 =
                        // 180000 < 190000, so the car is skipped.
                        if (movingAverageLapTime is > 0 && currentGapCalculationDetails.CurrentCarCommonLastLoopRacetimeWithRefCar + 2 * movingAverageLapTime.Value < raceTimeFilter)
                        {
                            /* We consider that a car is retired when the current racetime is 2 times
                                * higher than the moving average of its laptimes */
                            continue;
                        }

                        var refCarCommonLastLoopRacetimeWithRef = currentGapCalculationDetails.RefCarCommonLastLoopRacetimeWithRef;
                        // Under safety car or red flag the lap-time delta is forced to 0.
                        var currentLaptime = _isSpecialSessionType ? 0 : currentGapCalculationDetails.DeltaLaptimeWithRefCar;

                        var gapCommonLastLoopWithRefCar = currentGapCalculationDetails.GapCommonLastLoopWithRefCar;

                        if (double.IsNaN(currentLaptime) || double.IsNaN(refCarCommonLastLoopRacetimeWithRef) || double.IsNaN(gapCommonLastLoopWithRefCar))
                            continue;

                        var computedRaceTimeWithRefCar = gapCommonLastLoopWithRefCar;
                        // CarLaptimeRef times 1000 gives ms, scaled by the configured coefficient.
                        // Example: 90 x 1000 x 0.5 = 45000 ms.
                        var circuitLength = Mdl.SrvRaceParameters.CarLaptimeRef(calculationResult.CarId) * 1000 * gapLapsCoef;
                        // The gap counts as initialized when the car is on the same normalized lap
                        // and within that length, or when it is a whole lap or more behind.
                        var gapInitialized = (currentGapCalculationDetails.DeltaNormalizedLapWithRefCar == 0
                                              && computedRaceTimeWithRefCar <= circuitLength) ||
                                             currentGapCalculationDetails.DeltaNormalizedLapWithRefCar > 0;

                        var instantGapFrontCar = double.NaN;
                        if (calculationResult.RankCategoryResult != null)
                        {
                            var category = Mdl.CarManager.GetCarClass(calculationResult.CarId);
                            if (!string.IsNullOrEmpty(category))
                            {
                                carClassLookup[calculationResult.CarId] = category;

                                if (!driverSortedListPerClass.ContainsKey(category))
                                {
                                    driverSortedListPerClass.Add(category, new SortedList<int, ValueTuple<long, double>>());
                                }

                                var frontCarTiming = calculationResult.RankCategoryResult.GapCalculationDetails;
                                // An invalid class timing drops the car from this pass entirely,
                                // including its overall gap.
                                if ((frontCarTiming is not { IsValid: true }))
                                    continue;

                                var frontCarRefCarCommonLastLoopRacetimeWithRef = frontCarTiming.RefCarCommonLastLoopRacetimeWithRef;
                                var frontCarLaptime = _isSpecialSessionType ? 0 : frontCarTiming.DeltaLaptimeWithRefCar;
                                var gapCommonLastLoopWithFrontCar = frontCarTiming.GapCommonLastLoopWithRefCar;

                                if (!double.IsNaN(frontCarRefCarCommonLastLoopRacetimeWithRef) && !double.IsNaN(frontCarLaptime) && !double.IsNaN(gapCommonLastLoopWithFrontCar))
                                {
                                    // Extrapolates from the last common loop. Example: (10000 -
                                    // 9000) x 0.002 + 500 = 502.
                                    instantGapFrontCar = (raceTimeFilter - frontCarRefCarCommonLastLoopRacetimeWithRef) * frontCarLaptime + gapCommonLastLoopWithFrontCar;
                                    // A repeated class rank overwrites the earlier car at that
                                    // rank.
                                    if (!driverSortedListPerClass[category].ContainsKey(calculationResult.RankCategoryResult.Rank))
                                    {
                                        driverSortedListPerClass[category].Add(calculationResult.RankCategoryResult.Rank, new ValueTuple<long, double>(calculationResult.CarId, instantGapFrontCar));
                                    }
                                    else
                                    {
                                        driverSortedListPerClass[category][calculationResult.RankCategoryResult.Rank] = new ValueTuple<long, double>(calculationResult.CarId, instantGapFrontCar);
                                    }
                                }
                            }
                            
                        }

                        var instantGapResult = new InstantGapResult(calculationResult.CarId, computedRaceTimeWithRefCar,
                            gapInitialized, double.NaN, double.NaN, instantGapFrontCar, double.NaN, double.NaN);
                        // The stored gap to the reference car is the last common-loop gap as is;
                        // only the class gap is extrapolated.
                        instantGapDictionary[calculationResult.RankResult.Rank] = instantGapResult;
                    }
                    catch (Exception)
                    {
                        // A failure on one car skips only that car; the others are still computed.
                        continue;
                    }
                }

                {
                    var instantGaps = instantGapDictionary.ToList();
                    for (var i = 0; i < instantGaps.Count; i++)
                    {
                        var instantGap = instantGaps[i];

                        var gapPreviousCarInCurrentClass = 0d;
                        var gapWithFrontCar = 0d;
                        var gapWithFrontCarInCurrentClass = 0d;
                        var gapWithFollowingCarInCurrentClass = 0d;

                        // Rank-ordered neighbours. For the first car the front value is the next
                        // car's full GapWithRefCar; for the others it is the next car's gap minus
                        // this car's. gapPreviousCarInCurrentClass is this car's gap minus the
                        // previous car's, and stays 0 for the first.
                        if (i == 0)
                        {
                            if (i + 1 < instantGaps.Count)
                            {
                                var nextGap = instantGaps[i + 1];
                                gapWithFrontCar = nextGap.Value.GapWithRefCar;
                            }
                        }
                        else
                        {
                            if (i - 1 >= 0)
                            {
                                var prevGap = instantGaps[i - 1];
                                gapPreviousCarInCurrentClass = instantGap.Value.GapWithRefCar - prevGap.Value.GapWithRefCar;
                            }

                            if (i + 1 < instantGaps.Count)
                            {
                                var nextGap = instantGaps[i + 1];
                                gapWithFrontCar = nextGap.Value.GapWithRefCar - instantGap.Value.GapWithRefCar;
                            }
                        }

                        if (carClassLookup.TryGetValue(instantGap.Value.CarId, out var carClass) &&
                            driverSortedListPerClass.TryGetValue(carClass, out var driverSortedListForClass))
                        {
                            // A default (0, 0) tuple means no neighbour; only a non-default tuple
                            // produces a class gap.
                            var carBefore = default((long, double));
                            var carAfter = default((long, double));
                            var currentCar = default((long, double));

                            var currentCarIndex = false;
                            // Scans the class in class-rank order. carBefore ends as the last car
                            // before this one, and carAfter is the first car after it.
                            foreach (var carInfo in driverSortedListForClass.Values)
                            {
                                if (carInfo.Item1 == instantGap.Value.CarId)
                                {
                                    currentCarIndex = true;
                                    currentCar = carInfo;
                                }
                                else if (!currentCarIndex)
                                {
                                    carBefore = carInfo;
                                }
                                else
                                {
                                    carAfter = carInfo;
                                    break;
                                }
                            }

                            if (currentCarIndex)
                            {
                                if (carBefore.Item1 != 0L || carBefore.Item2 != 0d)
                                    gapWithFrontCarInCurrentClass = currentCar.Item2 - carBefore.Item2;

                                if (carAfter.Item1 != 0L || carAfter.Item2 != 0d)
                                    gapWithFollowingCarInCurrentClass = carAfter.Item2 - currentCar.Item2;
                            }
                        }

                        // Fills the neighbour gaps left as NaN when the result was created.
                        instantGap.Value.SetFrontAndFollowingGaps(gapPreviousCarInCurrentClass, gapWithFrontCar, gapWithFrontCarInCurrentClass, gapWithFollowingCarInCurrentClass);
                    }

                    foreach (var instantGap in instantGapDictionary.Values)
                    {
                        // Results are written only after every gap is final, in overall rank
                        // order. Cars skipped in this pass keep whatever was stored before.
                        InstantGapMng.SetInstantGap(instantGap);
                    }
                }

            }
            catch (Exception exception)
            {
                Logger.Warn(GetType().Name + "Exception in " + nameof(ComputeInstantGaps) + " : " + exception.Message);
            }
            finally
            {
                // Plain reset of the guard; it is reached on every path after the guard was
                // acquired, including the early return.
                _isComputing = 0;
            }
        }
    }
}
