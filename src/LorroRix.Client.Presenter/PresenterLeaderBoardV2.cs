/*
 * Feeds a live leaderboard grid from race-data messages. Eight data message kinds (cars, drivers,
 * sector times, loop times, lap times, speeds, in/out and calculation results) are not handled
 * when they arrive. They are queued under their message id, and the constructor maps those same
 * ids to handlers that take a list of payloads. Each handler gathers the payloads of its type,
 * keeps only the current event or session and applies them to one LaptimeViewModel row per car,
 * kept by the shared LeaderBoardDataSource. Program messages (chrono mode, preferences, race
 * start, mode switches) trigger a full Refresh, which reloads on a background task, or only
 * re-read the power-mode settings and loop headers.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorroRix.Client.Presenter
{
    public class PresenterLeaderBoardV2 : PresenterAsyncWpf<IViewLeaderBoard>, IPresenterLeaderBoard
    {
        private readonly IServiceContextSelector srvCtxSelector;
        private readonly IServiceTimes srvTimes;
        private readonly IServiceCarDriver srvCarDriver;
        private readonly IServiceRaceTime srvRaceTime;
        private readonly IServiceCalculation srvCalcul;
        private readonly IServiceDataStream srvDataStream;

        /// <summary>
        /// Holds the row collection and the ideal-time values, so the properties below store
        /// nothing of their own. It captures the SynchronizationContext of the thread that
        /// constructs the presenter, because the field initializer runs at construction.
        /// </summary>
        private readonly LeaderBoardDataSource dataSource = new LeaderBoardDataSource(true, System.Threading.SynchronizationContext.Current);

        /// <summary>
        /// These four defaults are the same values that OnLeaderBoardGridModeUpdateReceived writes
        /// back when reading the data-stream configuration throws.
        /// </summary>
        private string? powerModeAttackDisplayName = "Attack";
        private string? powerModeFanboostDisplayName = "Fanboost";
        private string? powerModeAttackColor = "#dc143c";
        private string? powerModeFanboostColor = "#4876ff";
        private bool powerModeEnabled = false;
        /// <summary>
        /// Is null until OnLoopColumnHeaderUpdateReceived runs. That first happens on Refresh or on
        /// MODE_SWITCHED_TO_A, not in the constructor.
        /// </summary>
        private string[]? loopColumnHeader;

        /// <summary>
        /// The data source gets the services and the view dispatcher before any handler is
        /// registered. This way the first queued message can already create and update rows.
        /// </summary>
        public PresenterLeaderBoardV2(IViewLeaderBoard view, IServiceContextSelector srvCtxSelector, IServiceTimes srvTimes, IServiceCarDriver srvCarDriver, IServiceRaceTime srvRaceTime, IServiceCalculation srvCalcul, IServiceDataStream srvDataStream) : base(view, 500)
        {
            this.srvCtxSelector = srvCtxSelector;
            this.srvTimes = srvTimes;
            this.srvCarDriver = srvCarDriver;
            this.srvRaceTime = srvRaceTime;
            this.srvCalcul = srvCalcul;
            this.srvDataStream = srvDataStream;

            this.dataSource.InitServices(srvCtxSelector, srvTimes, srvCarDriver, srvCalcul);
            dataSource.SetDispatcher(View.ViewDispatcher);

            // Runs once here so the power-mode columns match the data stream that is active at
            // startup, before any mode-switch message arrives.
            OnLeaderBoardGridModeUpdateReceived();
            // The keys are the message-id strings, and they must match the strings queued by
            // OnMvpMsgreceived. The eight ids registered here are exactly the eight that method
            // queues.
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_CARS_RESULTS.ToString(), OnCarReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_DRIVERS_RESULTS.ToString(), OnDriverReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_INTERTIMES_RESULTS.ToString(), OnInterTimesReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_LOOPTIMES_RESULTS.ToString(), OnLoopTimesReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_LAPTIMES_RESULTS.ToString(), OnLapTimesReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_SPEEDACS_RESULTS.ToString(), OnSpeedAcsReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_SET_INOUT_RESULTS.ToString(), OnInOutReceived);
            this.ProcessActions.Add(MessageId.WCF_MSG_MODEL_CALCULATION_RESULT.ToString(), OnCalculationResultsReceived);

            // Subscribing is separate from the ProcessActions table. Without the subscriptions
            // below, OnMvpMsgreceived would never see these ids, and nothing would be queued.
            SubscribeMvpMsg(MessageId.PROGRAM_SWITCH_CHRONO_MODE, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.PROGRAM_SWITCH_PREFERENCES_SETTINGS, MsgPriority.Before);

            SubscribeMvpMsg(MessageId.WCF_MSG_MODEL_CALCULATION_RESULT, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_CARS_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_DRIVERS_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_INOUT_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_INTERTIMES_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_LOOPTIMES_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_LAPTIMES_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.WCF_MSG_SET_SPEEDACS_RESULTS, MsgPriority.Normal);
            SubscribeMvpMsg(MessageId.PROGRAM_RACETIME_STATE_CHANGED, MsgPriority.After);
            SubscribeMvpMsg(Mvp.MessageId.MODE_SWITCHED_TO_B, MsgPriority.After);
            SubscribeMvpMsg(Mvp.MessageId.MODE_SWITCHED_TO_A, MsgPriority.After);
        }

        #region implement IPresenterLeaderBoard

        /// <summary>
        /// Exposes the data source's collection itself. Rows added by the handlers through
        /// AddViewModelToDataCollection show up here.
        /// </summary>
        public Atom.Mvp.Wpf.CrossThreadObservableCollection<LaptimeViewModel> Data
        {
            get
            {
                return this.dataSource.Data;
            }
        }
        /// <summary>
        /// Raises a change only when the value really differs. The sector arrays below raise a
        /// change on every assignment, even the same reference.
        /// </summary>
        public TimeSpan? IdealLaptime
        {
            get
            {
                return this.dataSource.IdealLaptime;
            }
            set
            {
                if (this.dataSource.IdealLaptime != value)
                {
                    this.dataSource.IdealLaptime = value;
                    this.OnPropertyChanged(nameof(IdealLaptime));
                }
            }
        }
        /// <summary>
        /// The three ideal-sector arrays are stored as separate arrays in the data source.
        /// </summary>
        public TimeSpan?[]? IdealSectorTime
        {
            get
            {
                return this.dataSource.IdealSectorTime;
            }
            set
            {
                this.dataSource.IdealSectorTime = value;
                this.OnPropertyChanged(nameof(IdealSectorTime));
            }
        }
        public string?[]? IdealSectorName
        {
            get
            {
                return this.dataSource.IdealSectorName;
            }
            set
            {
                this.dataSource.IdealSectorName = value;
                this.OnPropertyChanged(nameof(IdealSectorName));
            }
        }
        public string?[]? IdealSectorCar
        {
            get
            {
                return this.dataSource.IdealSectorCar;
            }
            set
            {
                this.dataSource.IdealSectorCar = value;
                this.OnPropertyChanged(nameof(IdealSectorCar));
            }
        }
        /// <summary>
        /// The power-mode properties are set by OnLeaderBoardGridModeUpdateReceived. Each setter
        /// raises a change even when the value is unchanged.
        /// </summary>
        public string? PowerModeAttackDisplayName
        {
            get { return this.powerModeAttackDisplayName; }
            set
            {
                this.powerModeAttackDisplayName = value;
                OnPropertyChanged(nameof(PowerModeAttackDisplayName));
            }
        }
        public string? PowerModeAttackColor
        {
            get { return this.powerModeAttackColor; }
            set
            {
                this.powerModeAttackColor = value;
                OnPropertyChanged(nameof(PowerModeAttackColor));
            }
        }
        public string? PowerModeFanboostDisplayName
        {
            get { return this.powerModeFanboostDisplayName; }
            set
            {
                this.powerModeFanboostDisplayName = value;
                OnPropertyChanged(nameof(PowerModeFanboostDisplayName));
            }
        }
        public string? PowerModeFanboostColor
        {
            get { return this.powerModeFanboostColor; }
            set
            {
                this.powerModeFanboostColor = value;
                OnPropertyChanged(nameof(PowerModeFanboostColor));
            }
        }
        public bool PowerModeEnabled
        {
            get { return this.powerModeEnabled; }
            set
            {
                this.powerModeEnabled = value;
                OnPropertyChanged(nameof(PowerModeEnabled));
            }
        }
        /// <summary>
        /// The private setter raises no change notification. OnLoopColumnHeaderUpdateReceived
        /// raises it itself, and only when the header is not empty.
        /// </summary>
        public string[] LoopColumnHeader
        {
            get { return this.loopColumnHeader; }
            private set { this.loopColumnHeader = value;  }
        }

        #endregion implement IPresenterLeaderBoard

        #region implement IPresenterView

        public string GetViewTitle()
        {
            // The title is the leaderboard window title. A numeric suffix is added only when the tab
            // text splits into exactly two parts on an underscore and the second part parses as an
            // integer. The suffix is that number plus one, so a tab text of "x_1" gives "<title>_2".
            string result = LorroRix.Client.ObjectData.InfosConstants.WINDOWTITLE_LEADERBOARD;
            try
            {
                string[]? currentViewtag;
                // Presenters are looked up by the name PresenterLeaderBoard. This one is matched
                // by reference. If it is not in that list, or the list is null, the plain title is
                // returned.
                IList<IPresenter>? lstPresent = ViewManager.GetAllPresenter(nameof(PresenterLeaderBoard));
                if (lstPresent != null)
                {
                    foreach (var present in lstPresent)
                    {
                        if (present is PresenterLeaderBoardV2 && present == this)
                        {
                            currentViewtag = View.TabText?.Split('_');
                            // A null or empty tab text, or one that splits into any count of parts
                            // other than two, leaves the title without a suffix.
                            if (currentViewtag.IsNullOrEmpty()) return result;
                            if (currentViewtag.Length == 2 && int.TryParse(currentViewtag[1], out int tabNumber))
                            {
                                tabNumber++;
                                return $"{result}_{tabNumber}";
                            }
                            return result;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any failure in the lookup is only logged, and the plain title is still returned,
                // so callers always get a non-null string.
                Logger.Warn(GetType().Name + " Err :<" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// A refresh that arrives while the presenter is initializing is dropped, not deferred. A
        /// message received during a reload therefore does not start a second one.
        /// </summary>
        public override void Refresh()
        {
            if (IsInitializing) return;
            base.Refresh();

            // Loop headers are re-read first so the columns match the current configuration before
            // rows are reloaded.
            OnLoopColumnHeaderUpdateReceived();
            ReInitBlockingCollection();
            // Initialize runs on a thread-pool task that is not awaited. Refresh returns at once,
            // and exceptions from Initialize are not seen here.
            _ = Task.Run(DoInit);
        }

        /// <summary>
        /// Exceptions from any branch are logged and swallowed, so one bad message does not stop
        /// later ones from being received.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MessageId.WCF_MSG_MODEL_CALCULATION_RESULT:
                    case MessageId.WCF_MSG_SET_CARS_RESULTS:
                    case MessageId.WCF_MSG_SET_DRIVERS_RESULTS:
                    case MessageId.WCF_MSG_SET_INTERTIMES_RESULTS:
                    case MessageId.WCF_MSG_SET_LOOPTIMES_RESULTS:
                    case MessageId.WCF_MSG_SET_LAPTIMES_RESULTS:
                    case MessageId.WCF_MSG_SET_SPEEDACS_RESULTS:
                    case MessageId.WCF_MSG_SET_INOUT_RESULTS:
                        // Only the id and payload are queued here. The handler registered for the
                        // same id in the constructor later does the work on a list of payloads.
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                    case MessageId.PROGRAM_SWITCH_CHRONO_MODE:
                        // The refresh comes before the power-mode update. The power-mode update
                        // runs even when Refresh returned early because initialization was in
                        // progress.
                        Refresh();
                        OnLeaderBoardGridModeUpdateReceived();
                        break;
                    case MessageId.PROGRAM_RACETIME_STATE_CHANGED:
                        // Only the transition to Started reloads the board. Any other state, a
                        // null payload, or a payload of another type is ignored.
                        if (args != null && args is RaceTimeState && (RaceTimeState)args == RaceTimeState.Started)
                        {
                            Refresh();
                        }
                        break;
                    // Subscribed with MsgPriority.Before, unlike the data messages.
                    case MessageId.PROGRAM_SWITCH_PREFERENCES_SETTINGS:
                        Refresh();
                        break;
                    // Mode A re-reads only the loop headers and mode B only the power-mode
                    // settings. Neither reloads the rows.
                    case Mvp.MessageId.MODE_SWITCHED_TO_A:
                        OnLoopColumnHeaderUpdateReceived();
                        break;
                    case Mvp.MessageId.MODE_SWITCHED_TO_B:
                        OnLeaderBoardGridModeUpdateReceived();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnMvpMsgreceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// These four base-presenter hooks each forward to the data source without adding any
        /// logic.
        /// </summary>
        protected override void ClearData()
        {
            this.dataSource.ClearData();
        }
        protected override void LoadData()
        {
            this.dataSource.LoadData();
        }
        protected override void BeginInitializing()
        {
            this.dataSource.BeginInitializing();
        }
        protected override void EndInitializing()
        {
            this.dataSource.EndInitializing();
        }

        #endregion implement IPresenterView

        #region MvpMessageReceived

        /// <summary>
        /// Car payloads are matched by event id, not session id, and are not filtered by race time.
        /// Safety cars never get a row. For a car that already has a row, team, category, colour
        /// and flags are refreshed. A car with no row gets a new one, built by
        /// CreateLaptimeViewModel.
        /// </summary>
        private void OnCarReceived(List<object> lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? vmCar;
            List<Car> lstCar = new List<Car>();
            // Merges the Cars of every WcfMsgSetCars.Results in the batch. Entries of other types,
            // null results and empty car lists are skipped.
            for (i = 0; i < lstArgs.Count; i++)
            {
                WcfMsgSetCars.Results? results = lstArgs[i] as WcfMsgSetCars.Results;
                if (results is not null && !results.Cars.IsNullOrEmpty())
                {
                    lstCar.AddRange(results.Cars);
                }
            }
            try
            {
                long eventId = this.srvCtxSelector.CurrentEventId;
                foreach (var car in lstCar)
                {
                    // A car from another event is skipped even when it already has a row.
                    if (car.EventId != eventId || car.IsSafetyCar)
                    {
                        continue;
                    }
                    vmCar = this.dataSource.GetViewModelFromData(car.Id);
                    if (vmCar is not null)
                    {
                        string? driverName = null;
                        string? driverShortName = null;
                        bool isUpdateDriver = false;
                        // Only the driver currently assigned to the row (DriverId > 0) is looked
                        // up in the car's driver list. This method never changes which driver the
                        // row shows.
                        if (vmCar.DriverId > 0 && !car.Drivers.IsNullOrEmpty())
                        {
                            foreach (var driver in car.Drivers)
                            {
                                if (driver is not null && driver.Id == vmCar.DriverId)
                                {
                                    driverName = driver.Name;
                                    driverShortName = driver.ShortName;
                                    isUpdateDriver = true;
                                    break;
                                }
                            }
                        }
                        vmCar.Category = car.Category;
                        vmCar.TeamName = car.TeamName;
                        // A locally set colour for the car number takes precedence over the colour
                        // in the payload. For example, an empty local colour passes car.Color to
                        // GetDisplayCarColor.
                        var teamColor = this.srvCarDriver.GetCarLocalColor(car.CarNumber);
                        vmCar.Color = this.srvCarDriver.GetDisplayCarColor(car.Id, !string.IsNullOrEmpty(teamColor) ? teamColor : car.Color, car.Category);
                        vmCar.IsInMyTeam = car.IsInMyTeam;
                        vmCar.IsEnemy = car.IsEnemyToFollow;

                        // Finding the assigned driver in the list sets ForceIdealCarDriverRefresh,
                        // even if neither name changes. Null names leave the shown names as they
                        // were.
                        if (isUpdateDriver)
                        {
                            this.dataSource.ForceIdealCarDriverRefresh = true;
                            if (driverName != null)
                            {
                                vmCar.DriverName = driverName;
                            }
                            if (driverShortName != null)
                            {
                                vmCar.DriverShortName = driverShortName;
                            }
                        }
                        continue;
                    }
                    // Rows are created only for cars that passed the event and safety-car checks
                    // above. A null result from CreateLaptimeViewModel adds nothing.
                    vmCar = this.dataSource.CreateLaptimeViewModel(car);
                    if (vmCar is null) continue;
                    this.dataSource.AddViewModelToDataCollection(vmCar);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnCarReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// A driver is applied only to an existing row for its car. A missing row is created from
        /// CarMng if the car is in the current event and is not a safety car, but the driver itself
        /// is not applied in that pass.
        /// </summary>
        private void OnDriverReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? car;
            List<Driver> lstDriver = new List<Driver>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                WcfMsgSetDrivers.Results? results = lstArgs[i] as WcfMsgSetDrivers.Results;
                if (results is not null && !results.Drivers.IsNullOrEmpty())
                {
                    lstDriver.AddRange(results.Drivers);
                }
            }
            try
            {
                long eventId = this.srvCtxSelector.CurrentEventId;
                foreach (var driver in lstDriver)
                {
                    // Rows are found by the driver's CarId. A driver whose car is unknown to both
                    // the data source and CarMng is dropped.
                    car = this.dataSource.GetViewModelFromData(driver.CarId);
                    if (car is null)
                    {
                        var carData = this.srvCarDriver.CarMng.GetValue(driver.CarId);
                        if (carData is not null && !carData.IsSafetyCar && carData.EventId == eventId)
                        {
                            car = this.dataSource.CreateLaptimeViewModel(carData);
                            if (car is null) continue;
                            this.dataSource.AddViewModelToDataCollection(car);
                            continue;
                        }
                        continue;
                    }
                    // When this is the row's current driver, the names are refreshed and the ideal
                    // car/driver data is flagged for refresh.
                    if (car.DriverId == driver.Id)
                    {
                        car.DriverName = driver.Name;
                        car.DriverShortName = driver.ShortName;
                        this.dataSource.ForceIdealCarDriverRefresh = true;
                        continue;
                    }
                    // A row with no driver yet adopts the first driver received for its car. If
                    // the row already has a different driver (say DriverId 7 while driver.Id is
                    // 9), the driver is ignored; only lap-time messages can switch it.
                    if (car.DriverId <= 0 && string.IsNullOrEmpty(car.DriverName))
                    {
                        car.DriverId = driver.Id;
                        car.DriverName = driver.Name;
                        car.DriverShortName = driver.ShortName;
                        this.dataSource.ForceIdealCarDriverRefresh = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnDriverReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// Sector times are filtered by race time and by current session. A time for a car without
        /// a row only creates the row (CarMng, non-safety car); that time is not applied until a
        /// later message.
        /// </summary>
        private void OnInterTimesReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? car;
            WcfMsgSetInterTimes.Results? results;
            List<InterTime> lstInterTime = new List<InterTime>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                results = lstArgs[i] as WcfMsgSetInterTimes.Results;
                if (results is not null && !results.InterTimes.IsNullOrEmpty())
                {
                    lstInterTime.AddRange(results.InterTimes);
                }
            }
            try
            {
                long sessionId = this.srvCtxSelector.CurrentSessionId;
                // Filtering by race time happens before the session check. The session check reads
                // CurrentSessionId once per batch.
                foreach (var interTime in this.srvRaceTime.FilterByRaceTime<InterTime>(lstInterTime))
                {
                    if (interTime.SessionId != sessionId)
                    {
                        continue;
                    }

                    car = this.dataSource.GetViewModelFromData(interTime.CarId);
                    if (car is null)
                    {
                        var carData = this.srvCarDriver.CarMng.GetValue(interTime.CarId);
                        if (carData is not null && !carData.IsSafetyCar)
                        {
                            car = this.dataSource.CreateLaptimeViewModel(carData);
                            if (car is null) continue;
                            this.dataSource.AddViewModelToDataCollection(car);
                            continue;
                        }
                        continue;
                    }
                    // A row moves to a new lap on a higher lap number, or on an I1 time for the
                    // lap it already shows. Either way the sector and speed cells are cleared
                    // before this time is stored. For example, a row on lap 5 is reset by an I1
                    // time for lap 5, but not by an I2 time for lap 5.
                    if (interTime.LapNumber > car.LapNumber || (interTime.LapNumber == car.LapNumber && interTime.TimeType == TimeType.I1))
                    {
                        car.LapNumber = interTime.LapNumber;
                        car.ResetInterAndSpeed();

                        // Outside live mode, the row counts as retired only when the lap number
                        // returned by IsCarRetired equals the row's current lap. A row on lap 12
                        // with a returned 12 is retired; a returned 11 or 0 clears the flag.
                        if (!this.srvRaceTime.RaceTimeViewModel.IsLive)
                        {
                            int lN = srvTimes.IsCarRetired(interTime.CarId, interTime.SessionId, true);
                            car.IsRetired = lN == car.LapNumber;
                        }
                    }
                    // Runs for every accepted time, including older laps that did not move the
                    // row. Whether an old-lap time is kept is up to SetInterTime.
                    car.InterTime.SetInterTime(interTime);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnInterTimesReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// Loop times use the same payload type as sector times, WcfMsgSetInterTimes.Results. They
        /// follow the same race-time, session and row-creation rules as OnInterTimesReceived.
        /// </summary>
        private void OnLoopTimesReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? car;
            WcfMsgSetInterTimes.Results results;
            List<InterTime> lstLoopTime = new List<InterTime>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                // The cast yields null for any other payload type, and that entry is then skipped.
                results = lstArgs[i] as WcfMsgSetInterTimes.Results;
                if (results is not null && !results.InterTimes.IsNullOrEmpty())
                {
                    lstLoopTime.AddRange(results.InterTimes);
                }
            }
            try
            {
                long sessionId = this.srvCtxSelector.CurrentSessionId;
                foreach (var loopTime in this.srvRaceTime.FilterByRaceTime<InterTime>(lstLoopTime))
                {
                    if (loopTime.SessionId != sessionId)
                    {
                        continue;
                    }

                    car = this.dataSource.GetViewModelFromData(loopTime.CarId);
                    if (car is null)
                    {
                        var carData = this.srvCarDriver.CarMng.GetValue(loopTime.CarId);
                        if (carData is not null && !carData.IsSafetyCar)
                        {
                            car = this.dataSource.CreateLaptimeViewModel(carData);
                            if (car is null) continue;
                            this.dataSource.AddViewModelToDataCollection(car);
                            continue;
                        }
                        continue;
                    }
                    // Loop cells track their own lap number in LoopTime, separate from the row's
                    // LapNumber. Only a strictly higher lap clears them, and there is no I1-style
                    // reset on the same lap.
                    if (car.LoopTime is not null && loopTime.LapNumber > car.LoopTime.LapNumber)
                    {
                        car.LoopTime.LapNumber = loopTime.LapNumber;
                        car.LoopTime.ResetLoops();
                    }
                    // A row with no LoopTime object silently ignores loop times.
                    car.LoopTime?.SetLoopTime(loopTime);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnLoopTimesReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// Lap times drive the row's lap number, retirement flag, current driver and last lap time.
        /// They share the race-time, session and row-creation rules of the other time handlers.
        /// </summary>
        private void OnLapTimesReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? car;
            WcfMsgSetLapTimes.Results results;
            List<LapTime> lstLapTime = new List<LapTime>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                results = lstArgs[i] as WcfMsgSetLapTimes.Results;
                if (results is not null && !results.LapTimes.IsNullOrEmpty())
                {
                    lstLapTime.AddRange(results.LapTimes);
                }
            }
            try
            {
                long sessionId = this.srvCtxSelector.CurrentSessionId;
                foreach (var lapTime in this.srvRaceTime.FilterByRaceTime<LapTime>(lstLapTime))
                {
                    if (lapTime.SessionId != sessionId)
                    {
                        continue;
                    }
                    car = this.dataSource.GetViewModelFromData(lapTime.CarId);
                    if (car is null)
                    {
                        var carData = this.srvCarDriver.CarMng.GetValue(lapTime.CarId);
                        if (carData is not null && !carData.IsSafetyCar)
                        {
                            car = this.dataSource.CreateLaptimeViewModel(carData);
                            if (car is null) continue;
                            this.dataSource.AddViewModelToDataCollection(car);
                            continue;
                        }
                        continue;
                    }
                    // A higher lap moves the row forward and clears its sector and speed cells.
                    // After this step the row's lap is never below the record's lap.
                    if (car.LapNumber < lapTime.LapNumber)
                    {
                        car.LapNumber = lapTime.LapNumber;
                        car.ResetInterAndSpeed();
                    }

                    // A retired flag in the record applies only once the row has reached
                    // IsRetiredLapNumber. For example, a retirement on lap 15 seen while the row
                    // shows lap 14 leaves the row active, and clears an earlier retired flag. A
                    // record without the flag clears retirement only when IsCarRetired returns 0
                    // or less. Both clearing paths raise the IsRetired change explicitly.
                    if (lapTime.IsRetired)
                    {
                        if (lapTime.IsRetiredLapNumber <= car.LapNumber)
                        { 
                            car.IsRetired = true;
                        }
                        else if (car.IsRetired)
                        {
                            car.IsRetired = false;
                            car.OnPropertyChanged(nameof(LaptimeViewModel.IsRetired));
                        }
                    }
                    else if(car.IsRetired && srvTimes.IsCarRetired(car.CarId, car.SessionId, true) <= 0)
                    {
                        car.IsRetired = false;
                        car.OnPropertyChanged(nameof(LaptimeViewModel.IsRetired));
                    }

                    // A record with a driver id unlike the row's switches the row to that driver.
                    // If DriverMng has no such driver, the id changes but the names of the
                    // previous driver remain.
                    if (lapTime.DriverId.HasValue && car.DriverId != lapTime.DriverId)
                    {
                        car.DriverId = lapTime.DriverId.HasValue ? lapTime.DriverId.Value : 0;
                        var driver = this.srvCarDriver.DriverMng.GetValue(car.DriverId);
                        if (driver != null)
                        {
                            car.DriverName = driver.Name;
                            car.DriverShortName = driver.ShortName;
                        }
                    }
                    // Given the advance above, this holds only when the record is for the row's
                    // current lap. For example, with the row on lap 10, a lap-9 record is skipped,
                    // while a lap-11 record first moves the row to 11 and is then stored.
                    if (car.LapNumber <= lapTime.LapNumber)
                    {
                        car.LastLaptime = AtomConverter.DoubleMsToTimeSpan(lapTime.Laptime);
                        car.Racetime = lapTime.RaceTime;
                        car.PassingTime = lapTime.PassingTime;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnLapTimesReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// Speed-trap records follow the same race-time, session and row-creation rules. A strictly
        /// higher lap clears the row's sector and speed cells before the speed is stored.
        /// </summary>
        private void OnSpeedAcsReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? car;
            List<SpeedAc> lstSpeedAc = new List<SpeedAc>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                WcfMsgSetSpeedAcs.Results? results = lstArgs[i] as WcfMsgSetSpeedAcs.Results;
                if (results is not null && !results.SpeedAcs.IsNullOrEmpty())
                {
                    lstSpeedAc.AddRange(results.SpeedAcs);
                }
            }
            try
            {
                long sessionId = this.srvCtxSelector.CurrentSessionId;
                foreach (var speedAcs in this.srvRaceTime.FilterByRaceTime<SpeedAc>(lstSpeedAc))
                {
                    if (speedAcs.SessionId != sessionId)
                    {
                        continue;
                    }
                    car = this.dataSource.GetViewModelFromData(speedAcs.CarId);
                    if (car is null)
                    {
                        var carData = this.srvCarDriver.CarMng.GetValue(speedAcs.CarId);
                        if (carData is not null && !carData.IsSafetyCar)
                        {
                            car = this.dataSource.CreateLaptimeViewModel(carData);
                            if (car is null) continue;
                            this.dataSource.AddViewModelToDataCollection(car);
                            continue;
                        }
                        continue;
                    }
                    // No I1-style reset here, so a speed for the row's current lap is added
                    // without clearing earlier cells.
                    if (speedAcs.LapNumber > car.LapNumber)
                    {
                        car.LapNumber = speedAcs.LapNumber;
                        car.ResetInterAndSpeed();
                    }
                    car.Speeds.SetSpeedAc(speedAcs);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnSpeedAcsReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// In/out payloads arrive as plain List&lt;InOutInfo&gt;, not wrapped in a Results object.
        /// Unlike the time handlers, they are not filtered by race time.
        /// </summary>
        private void OnInOutReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int i;
            LaptimeViewModel? vmCar;
            List<InOutInfo?> lstInOut = new List<InOutInfo?>();
            for (i = 0; i < lstArgs.Count; i++)
            {
                // Any payload that is not a List<InOutInfo> casts to null and is skipped by
                // IsNullOrEmpty.
                var results = lstArgs[i] as List<InOutInfo>;
                if (!results.IsNullOrEmpty())
                {
                    lstInOut.AddRange(results);
                }
            }
            try
            {
                long sessionId = this.srvCtxSelector.CurrentSessionId;
                foreach (var inOut in lstInOut)
                {
                    // Null entries inside a list are kept by AddRange and so must be skipped here.
                    if (inOut is null)
                    {
                        continue;
                    }
                    if (inOut.SessionId != sessionId)
                    {
                        continue;
                    }

                    vmCar = this.dataSource.GetViewModelFromData(inOut.CarId);
                    if (vmCar is null)
                    {
                        var car = this.srvCarDriver.CarMng.GetValue(inOut.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vmCar = this.dataSource.CreateLaptimeViewModel(car);
                            if (vmCar is null) continue;
                            this.dataSource.AddViewModelToDataCollection(vmCar);
                            continue;
                        }
                        continue;
                    }
                    // A record for a later lap advances the row only once it has a pit-out time.
                    // Cells are cleared only when the car is also Running. A pit-in-only record
                    // for lap 20 on a lap-19 row leaves the lap at 19. Outside live mode, that
                    // record still recomputes retirement against lap 19.
                    if (inOut.LapNumber > vmCar.LapNumber)
                    {
                        if (inOut.PitOutRacetime != null)
                        {
                            vmCar.LapNumber = inOut.LapNumber;
                        }
                        if (inOut.PitOutRacetime != null && inOut.CarStatus == CarStatus.Running)
                        {
                            vmCar.ResetInterAndSpeed();
                        }

                        // Uses the same equality rule as in OnInterTimesReceived: retired only
                        // when the returned lap equals the row's lap.
                        if (!this.srvRaceTime.RaceTimeViewModel.IsLive)
                        {
                            int lN = srvTimes.IsCarRetired(inOut.CarId, inOut.SessionId, true);
                            vmCar.IsRetired = lN == vmCar.LapNumber;
                        }
                    }
                    vmCar.SetInOutTime(inOut);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("OnInOutReceived : <" + ex.Message);
            }
        }

        /// <summary>
        /// Calculation results come in two forms. An overall result updates the data source's
        /// global data and then re-applies every per-car result held by the calculation service. A
        /// per-car result updates one row's best times, rank and gaps. Each result has its own try
        /// block, so a failing result is logged and the rest of the batch still runs.
        /// </summary>
        private void OnCalculationResultsReceived(List<object>? lstArgs)
        {
            if (lstArgs is null) return;
            int index;
            CalculationResult? calculationResult;
            LaptimeViewModel? car;
            List<CalculationResultArgs?> lstResultArgs = new List<CalculationResultArgs?>();
            Car? carData;
            for (index = 0; index < lstArgs.Count; index++)
            {
                CalculationResultArgs? newResult = lstArgs[index] as CalculationResultArgs;
                if (newResult is not null)
                {
                    lstResultArgs.Add(newResult);
                }
            }
            // A continue inside the try block below moves on to the next result in this loop.
            for (int i = 0; i < lstResultArgs.Count; i++)
            {
                var result = lstResultArgs[i];
                if (result is not null && result.Result is not null)
                {
                    calculationResult = result.Result;
                    try
                    {
                        var eventId = this.srvCtxSelector.CurrentSessionId;
                        // Overall data is set before the per-car results are replayed, so rows are
                        // updated after the global values they may depend on.
                        if (result.IsOverallResult)
                        {
                            this.dataSource.SetOverallData(calculationResult);
                            // The collection is copied with ToArray before iterating, and each
                            // stored result is sent back through this method as a one-item list. A
                            // missing row for such a car is created but filled only by a later
                            // result.
                            foreach (var item in this.srvCalcul.CalculResultByCarManager.Values.ToArray())
                            {
                                OnCalculationResultsReceived(new List<object> { new CalculationResultArgs(item) });
                            }

                        }
                        else
                        {
                            // As in the other handlers, a result for a car with no row only
                            // creates the row. Its values are dropped for this pass.
                            car = this.dataSource.GetViewModelFromData(calculationResult.CarId);
                            if (car is null)
                            {
                                carData = this.srvCarDriver.CarMng.GetValue(calculationResult.CarId);
                                if (carData is not null && !carData.IsSafetyCar)
                                {
                                    car = this.dataSource.CreateLaptimeViewModel(carData);
                                    if (car is null) continue;
                                    this.dataSource.AddViewModelToDataCollection(car);
                                    continue;
                                }
                                continue;
                            }
                            // Each result section is optional, and only the sections present
                            // overwrite the row. A result with only RankResult, for example,
                            // leaves the best times untouched.
                            if (calculationResult.LaptimeResult is not null)
                            {
                                car.BestCarLaptime = AtomConverter.DoubleMsToTimeSpan(calculationResult.LaptimeResult.BestLaptime);
                                car.BestLaptimePowerMode = calculationResult.LaptimeResult.BestLaptimePowerMode;
                                car.MovingAverageLaptime = AtomConverter.DoubleMsToTimeSpan(calculationResult.LaptimeResult.MovingAverageLaptime);
                                car.IdealLaptime = AtomConverter.DoubleMsToTimeSpan(calculationResult.LaptimeResult.IdealLaptime);
                            }
                            if (calculationResult.BestSpeedsResult is not null)
                            {
                               car.Speeds.BestCarSpeedArray = calculationResult.GetBestCarSpeedArray();
                            }
                            if (calculationResult.InterTimeResult is not null)
                            {
                                car.InterTime.BestCarSectorArray = calculationResult.InterTimeResult.GetBestSectorArrayAsTimeSpan(true);
                            }
                            if (calculationResult.LoopTimeResult is not null)
                            {
                                car.LoopTime.BestCarLoopArray = calculationResult.LoopTimeResult.GetBestLoopArrayAsTimeSpan(true);
                            }
                            // Diff is the gap to the car in front, and Gap the gap to the first
                            // car. Class values do the same within the category rank.
                            if (calculationResult.RankResult is not null)
                            {
                                car.Position = calculationResult.RankResult.Rank;
                                // NaN or exactly zero becomes null, so the leader, with a zero
                                // gap, shows an empty cell rather than a zero time. Any other
                                // value goes through DoubleMsToTimeSpan.
                                car.Diff = double.IsNaN(calculationResult.RankResult.GapWithFrontCar) || calculationResult.RankResult.GapWithFrontCar == 0 ? null : AtomConverter.DoubleMsToTimeSpan(calculationResult.RankResult.GapWithFrontCar);
                                car.Gap = double.IsNaN(calculationResult.RankResult.GapWithFirstCar) || calculationResult.RankResult.GapWithFirstCar == 0 ? null : AtomConverter.DoubleMsToTimeSpan(calculationResult.RankResult.GapWithFirstCar);
                            }
                            if (calculationResult.RankCategoryResult is not null)
                            {
                                car.ClassPosition = calculationResult.RankCategoryResult.Rank;
                                car.ClassDiff = double.IsNaN(calculationResult.RankCategoryResult.GapWithFrontCar) || calculationResult.RankCategoryResult.GapWithFrontCar == 0 ? null : AtomConverter.DoubleMsToTimeSpan(calculationResult.RankCategoryResult.GapWithFrontCar);
                                car.ClassGap = double.IsNaN(calculationResult.RankCategoryResult.GapWithFirstCar) || calculationResult.RankCategoryResult.GapWithFirstCar == 0 ? null : AtomConverter.DoubleMsToTimeSpan(calculationResult.RankCategoryResult.GapWithFirstCar);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn("OnCalculationResultsReceived : <" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Power mode is turned on only when the active data-stream configuration implements
        /// IDataStreamFE. In that case all four names and colours are copied from it.
        /// </summary>
        private void OnLeaderBoardGridModeUpdateReceived()
        {
            try
            {
                // The type test also fails on a null configuration, which leads to the disabled
                // branch.
                if (this.srvDataStream.CurrentDeserializedDataStreamConfig is IDataStreamFE dataStreamFE)
                {
                    PowerModeEnabled = true;
                    PowerModeAttackDisplayName = dataStreamFE.PowerModeAttackDisplayName;
                    PowerModeAttackColor = dataStreamFE.PowerModeAttackColor;
                    PowerModeFanboostDisplayName = dataStreamFE.PowerModeFanboostDisplayName;
                    PowerModeFanboostColor = dataStreamFE.PowerModeFanboostColor;
                }
                else
                {
                    // Disabling keeps the names and colours from the last configuration instead of
                    // restoring the defaults.
                    PowerModeEnabled = false;
                }
            }
            catch (Exception)
            {
                // Only an exception restores the defaults, the same values as the field
                // initializers. Each setter raises its own change notification.
                PowerModeEnabled = false;
                PowerModeAttackDisplayName = "Attack";
                PowerModeAttackColor = "#dc143c";
                PowerModeFanboostDisplayName = "Fanboost";
                PowerModeFanboostColor = "#4876ff";
            }
        }

        /// <summary>
        /// Called from Refresh and on MODE_SWITCHED_TO_A.
        /// </summary>
        private void OnLoopColumnHeaderUpdateReceived()
        {
            // The header is always replaced, even by null or an empty array.
            LoopColumnHeader = this.srvTimes.GetLoopColumnHeader();
            // Because the setter raises nothing, a null or empty header replaces the old one
            // without notifying the view.
            if (!LoopColumnHeader.IsNullOrEmpty())
            {
                OnPropertyChanged(nameof(LoopColumnHeader));
            }
        }

        #endregion MvpMessageReceived

        #region DoInit

        /// <summary>
        /// Started by Refresh on a thread-pool task, so Initialize does not run on the thread that
        /// handled the message.
        /// </summary>
        private void DoInit()
        {
            Initialize();
        }

        #endregion DoInit
    }
}
