/*
 * Presents a live leaderboard in which each car is one LaptimeViewModel row held by a
 * LeaderBoardDataSource, alongside ideal-lap figures and power-mode labels. Data messages such as
 * cars, drivers, inter, loop and lap times, speeds, pit in/out, race items and calculation results
 * are queued in OnMvpMsgreceived and later handed, as a list of payloads, to the Process handler
 * registered for that message in ProcessActions. Each handler flattens its payloads, keeps only
 * the current session or event, and either creates a missing row or updates the existing one.
 * Control messages instead trigger Refresh, a header rebuild or a power-mode re-read directly. The
 * ideal-lap properties are pass-throughs to the data source, and its IdealPropertyChanged event is
 * turned back into this presenter's own property notifications.
 */
namespace LorroRix.Client.Presenter;

using Atom;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Network;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using ObjectData.ViewModel;
using ObjectData.Calculation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ModelMetier.Service.ObjectDataSource;
using static LorroRix.Client.Presenter.PresenterMsg;
using IView = LorroRix.Client.IView;
using IService = LorroRix.Client.IService;

public class PresenterLeaderBoard : PresenterAsyncWpf<IView.View.IViewLeaderBoard>,
    IView.Presenter.IPresenterLeaderBoard
{
    /// <summary>
    /// Services injected through the constructor; they are read by the handlers and never
    /// reassigned.
    /// </summary>
    private readonly IService.Service.IServiceContextSelector serviceContextSelector;
    private readonly IService.Service.IServiceTimes serviceTimes;
    private readonly IService.Service.IServiceCarDriver serviceCarDriver;
    private readonly IService.Service.IServiceRaceTime serviceRaceTime; 
    private readonly IService.Service.IServiceCalculation serviceCalculation;
    private readonly IService.Service.IServiceDataStream serviceDataStream;
    private readonly IService.Service.IServiceRaceItem serviceRaceItem;
    /// <summary>
    /// Power-mode labels and colours start with these defaults; IdealChanged overwrites them from
    /// the data stream config and writes the same defaults back if reading that config throws.
    /// </summary>
    private string powerModeAttackDisplayName = "Attack Mode";
    private string powerModeFanboostDisplayName = "Overtake Mode";
    private string powerModeAttackColor = "#FF0000";
    private string powerModeFanboostColor = "#15B1FF";
    private bool powerModeEnabled = false;

    /// <summary>
    /// Column headers for loops, extra sections and speeds; they stay null until UpdateHeader first
    /// runs, from Refresh or from RESTART_COUNTINUE_INITIALYZE_DATA.
    /// </summary>
    private string[] loopColumnHeader;
    private string[] xtraSectionColumnHeader;
    private string[] speedColumnHeader;
    
    /// <summary>
    /// The data source is built during field initialization, so it captures the
    /// SynchronizationContext of whichever thread constructs the presenter; the view's dispatcher
    /// is added later, in the constructor.
    /// </summary>
    private LeaderBoardDataSource dataSource = new LeaderBoardDataSource(true, System.Threading.SynchronizationContext.Current);
    
    /// <summary>
    /// Wires the data source to the services and the view dispatcher, maps each queued message to
    /// its handler, and subscribes to every message OnMvpMsgreceived reacts to.
    /// </summary>
    public PresenterLeaderBoard(IView.View.IViewLeaderBoard view,
        IService.Service.IServiceContextSelector srvCtxSelector,
        IService.Service.IServiceTimes srvTimes,
        IService.Service.IServiceCarDriver srvCarDriver,
        IService.Service.IServiceRaceTime srvRaceTime,
        IService.Service.IServiceCalculation srvCalcul,
        IService.Service.IServiceDataStream srvDataStream,
        IService.Service.IServiceRaceItem srvRaceItem
    ) : base(view, 500)
    {
        this.serviceContextSelector = srvCtxSelector;
        this.serviceTimes = srvTimes;
        this.serviceCarDriver = srvCarDriver;
        this.serviceRaceTime = srvRaceTime;
        this.serviceCalculation = srvCalcul;
        this.serviceDataStream = srvDataStream;
        this.serviceRaceItem = srvRaceItem;

        // The data source receives five of the seven services; the data stream and race time
        // services are used only by this presenter.
        this.dataSource.InitServices(serviceContextSelector, serviceTimes, serviceCarDriver, serviceCalculation, serviceRaceItem);
        this.dataSource.SetDispatcher(this.View.ViewDispatcher);
        // The event is bound to the two-argument IdealChanged overload, which forwards property
        // names, while the next line calls the parameterless overload to set the initial
        // power-mode state from the current data stream config.
        this.dataSource.IdealPropertyChanged += IdealChanged;
        IdealChanged();

        this.GroupMessageList.Add(MsgConsts.LAP_TIMES_CHANGED);

        // Each key is a message that OnMvpMsgreceived queues; its handler later receives all
        // queued payloads for that message as a List<object>. SET_LOOP_DEFINITIONS goes to
        // ProcessGetSpeedLoops and Mvp_PrivateInOutUpdated goes to ProcessUpdateInOut.
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgCars, ProcessReceiveCars);
        this.ProcessActions.Add(FOLLOW_CAR_DRIVER_CHANGED, ProcessUpdateCarDriver);
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgInterTimes, ProcessGetInterTimes);
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgLoopTimes, ProcessGetLoopTimes);
        this.ProcessActions.Add(SET_LOOP_DEFINITIONS, ProcessGetSpeedLoops);
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgLapTimes, ProcessGetLapTimes);
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgSpeedAcs, ProcessGetSpeedAcs);
        this.ProcessActions.Add(ModelMetier.Service.Consts.Mvp_PrivateInOutUpdated, ProcessUpdateInOut);
        this.ProcessActions.Add(LAP_TIMES_CHANGED, ProcessLapTimesChanged);
        this.ProcessActions.Add(ModelMetier.Service.ServiceMsg.MsgRaceItems, ProcessReceiveRaceItems);

        // The first group of subscriptions is handled immediately in OnMvpMsgreceived rather than
        // queued; UPDATE_PM_DEFINITION is the only one subscribed with Normal priority.
        this.SubscribeMvpMsg(SET_RACE_PROVIDER_PROGPRESSINFO, MsgPriority.Before);
        this.SubscribeMvpMsg(UPDATE_PM_DEFINITION, MsgPriority.Normal);
        this.SubscribeMvpMsg(LAP_TIMES_CHANGED, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgCars, MsgPriority.Before);
        this.SubscribeMvpMsg(FOLLOW_CAR_DRIVER_CHANGED, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.Consts.Mvp_PrivateInOutUpdated, MsgPriority.Before);

        // These subscriptions match the ProcessActions entries above, so their payloads are queued
        // rather than processed on arrival.
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgInterTimes, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgLoopTimes, MsgPriority.Before);
        this.SubscribeMvpMsg(SET_LOOP_DEFINITIONS, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgLapTimes, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgSpeedAcs, MsgPriority.Before);
        this.SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgRaceItems, MsgPriority.Major);

        // These three are also acted on immediately and are subscribed with Major priority, like
        // MsgRaceItems.
        this.SubscribeMvpMsg(RACE_CONNECTION_STATE_CHANGED, MsgPriority.Major);
        this.SubscribeMvpMsg(PUBLISH_DATASTREAM, MsgPriority.Major);
        this.SubscribeMvpMsg(RESTART_COUNTINUE_INITIALYZE_DATA, MsgPriority.Major);
    }

    /// <summary>
    /// Exposes the data source's row collection directly; rows are added to it through
    /// AddViewModelToDataCollection by the handlers below.
    /// </summary>
    public CrossThreadObservableCollection<ObjectData.ViewModel.LaptimeViewModel> Data => dataSource.Data;

    /// <summary>
    /// Unlike the other ideal setters, this one writes through and notifies only when the value
    /// actually changes.
    /// </summary>
    public TimeSpan? IdealLaptime 
    { 
        get => dataSource.IdealLaptime; 
        set 
        {
            if (dataSource.IdealLaptime != value)
            {
                dataSource.IdealLaptime = value;
                this.OnPropertyChanged(nameof(IdealLaptime));
            }
        }
    }

    /// <summary>
    /// This setter and the next two always write through and raise a notification, even when the
    /// value is the same.
    /// </summary>
    public TimeSpan?[] IdealSectorTime { get => dataSource.IdealSectorTime; 
        set 
        {
            dataSource.IdealSectorTime = value;
            this.OnPropertyChanged(nameof(IdealSectorTime));
        }
    }
    
    public string[] IdealSectorName { get => dataSource.IdealSectorName; set 
        {
            dataSource.IdealSectorName = value;
            this.OnPropertyChanged(nameof(IdealSectorName));
        }
    }
    
    public string[] IdealSectorCar { get => dataSource.IdealSectorCar; set 
        {
            dataSource.IdealSectorCar = value;
            this.OnPropertyChanged(nameof(IdealSectorCar));
        }
    }

    /// <summary>
    /// The power-mode properties are written by IdealChanged; every set raises a notification, even
    /// when the value is unchanged.
    /// </summary>
    public string PowerModeAttackDisplayName
    {
        get => powerModeAttackDisplayName;
        set
        {
            powerModeAttackDisplayName = value;
            this.OnPropertyChanged(nameof(PowerModeAttackDisplayName));
        }
    }

    public string PowerModeAttackColor
    {
        get => powerModeAttackColor;
        set
        {
            powerModeAttackColor = value;
            this.OnPropertyChanged(nameof(PowerModeAttackColor));
        }
    }
    
    public string PowerModeFanboostDisplayName
    {
        get => powerModeFanboostDisplayName;
        set
        {
            powerModeFanboostDisplayName = value;
            this.OnPropertyChanged(nameof(PowerModeFanboostDisplayName));
        }
    }

    public string PowerModeFanboostColor
    {
        get => powerModeFanboostColor;
        set
        {
            powerModeFanboostColor = value;
            this.OnPropertyChanged(nameof(PowerModeFanboostColor));
        }
    }

    public bool PowerModeEnabled
    {
        get => powerModeEnabled;
        set
        {
            powerModeEnabled = value;
            this.OnPropertyChanged(nameof(PowerModeEnabled));
        }
    }
    
    /// <summary>
    /// The header setters are private and raise nothing; ProcessSetJson* raise the notification and
    /// only do so for a non-empty header.
    /// </summary>
    public string[] LoopColumnHeader 
    { 
        get => loopColumnHeader;
        private set => loopColumnHeader = value; 
    }
    public string[] XtraSectionColumnHeader 
    { 
        get => xtraSectionColumnHeader; 
        private set => xtraSectionColumnHeader = value; 
    }
    public string[] SpeedColumnHeader 
    { 
        get => speedColumnHeader;
        private set => speedColumnHeader = value; 
    }

    public string GetViewTitle()
    {
        return this.GetMultiViewTitle(ObjectData.InfosConstants.WINDOWTITLE_LEADERBOARD);
    }
    
    /// <summary>
    /// Does nothing while initializing. Otherwise it rebuilds the headers and the queue, then
    /// starts Initialize on the thread pool, so Refresh returns before that initialization has
    /// finished.
    /// </summary>
    public override void Refresh()
    {
        if (IsInitializing) return;

        base.Refresh();
        UpdateHeader();

        ReInitBlockingCollection();
        Task.Run(ProcessDataFake);
    }

    /// <summary>
    /// Data messages are only queued here and applied later by their ProcessActions handler;
    /// control messages act at once on the calling thread. Any exception is logged as a warning and
    /// not rethrown.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            switch (message)
            {
                case ModelMetier.Service.ServiceMsg.MsgCars:
                case FOLLOW_CAR_DRIVER_CHANGED:
                case SET_LOOP_DEFINITIONS:
                case ModelMetier.Service.ServiceMsg.MsgInterTimes:
                case ModelMetier.Service.ServiceMsg.MsgLoopTimes:
                case ModelMetier.Service.ServiceMsg.MsgLapTimes:
                case ModelMetier.Service.ServiceMsg.MsgSpeedAcs:
                case ModelMetier.Service.Consts.Mvp_PrivateInOutUpdated:  
                case LAP_TIMES_CHANGED:
                case ModelMetier.Service.ServiceMsg.MsgRaceItems:
                    TryAddToMsQueue(new(message, args));
                    break;

                // After the refresh, the power-mode labels are re-read, because the data stream
                // config may have changed.
                case SET_RACE_PROVIDER_PROGPRESSINFO:
                    this.Refresh();
                    IdealChanged();
                    break;

                case RACE_CONNECTION_STATE_CHANGED:
                    // Only a RaceTimeState of Started refreshes; any other state or payload type
                    // is ignored.
                    if (args != null && args is RaceTimeState && (RaceTimeState)args == RaceTimeState.Started)
                        this.Refresh();
                    break;

                case UPDATE_PM_DEFINITION:
                    this.Refresh();
                    break;
                case PUBLISH_DATASTREAM:
                    IdealChanged();
                    break;
                // Only the headers are rebuilt here; rows and the queue are left untouched.
                case RESTART_COUNTINUE_INITIALYZE_DATA:
                    UpdateHeader();
                    break;
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(OnMvpMsgreceived)} : {exp.Message}");
        }
    }

    /// <summary>
    /// Detaches from the data source event before base disposal, so the data source no longer calls
    /// back into this presenter.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        dataSource.IdealPropertyChanged -= IdealChanged;

        base.Dispose(disposing);
    }

    /// <summary>
    /// After the data source clears, all four ideal properties are announced so that bindings
    /// re-read the cleared values.
    /// </summary>
    protected override void ClearData()
    {
        dataSource.ClearData();

        this.OnPropertyChanged(nameof(IdealLaptime));
        this.OnPropertyChanged(nameof(IdealSectorCar));
        this.OnPropertyChanged(nameof(IdealSectorName));
        this.OnPropertyChanged(nameof(IdealSectorTime));
    }

    protected override void LoadData()
    {
        dataSource.LoadData();
    }

    protected override void BeginInitializing()
    {
        dataSource.BeginInitializing();
    }

    protected override void EndInitializing()
    {
        dataSource.EndInitializing();
    }

    /// <summary>
    /// Collects cars from every WcfMsgSetCars result and skips those from another event or flagged
    /// as safety car. A car with no row gets a new one and nothing else from this message. For an
    /// existing row, the team, colour and flags are refreshed, and the driver names are updated
    /// only when the row's driver id is set and that driver appears among the car's drivers.
    /// </summary>
    private void ProcessReceiveCars(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<Car> cars = [];
        for (int i = 0; i < objects.Count; i++)
        {
            // Payloads of another type, or results with no cars, are skipped without error.
            var carResults = objects[i] as WcfMsgSetCars.Results;
            if (carResults is null || carResults.Cars.IsNullOrEmpty())
                continue;

            cars.AddRange(carResults.Cars);
        }

        try
        { 
            bool isCarIdealDriverFound;
            string? foundDriverName;
            string? foundDriverShortName;
            var evtId = serviceContextSelector.CurrentEventId;
            foreach (var car in cars)
            {
                // Cars are filtered by event id here, whereas the time handlers filter by the
                // current session id.
                if (car.EventId != evtId || car.IsSafetyCar) continue;

                vm = dataSource.GetViewModelFromData(car.Id);
                if (vm is null)
                {                    
                    // CreateLaptimeViewModel may return null, and then no row is added; the
                    // continue means the new row receives none of the updates below from this
                    // message.
                    vm = dataSource.CreateLaptimeViewModel(car);

                    if (vm is not null) dataSource.AddViewModelToDataCollection(vm);

                    continue;
                }

                foundDriverName = null;
                foundDriverShortName = null;
                isCarIdealDriverFound = false;
                // A row with no driver id (0 or less) never gets its names from the car message;
                // ProcessUpdateCarDriver covers that case.
                if (vm.DriverId > 0L)
                {
                    if (!car.Drivers.IsNullOrEmpty())
                    {
                        foreach (var drv in car.Drivers)
                        {
                            if ((drv is not null) && (drv.Id == vm.DriverId))
                            {
                                foundDriverName = drv.Name;
                                foundDriverShortName = drv.ShortName;
                                isCarIdealDriverFound = true;
                                break;
                            }
                        }
                    }
                }

                vm.Category = car.Category;
                vm.TeamName = car.TeamName;
                // A locally assigned colour for the car number wins over the car's own colour; for
                // example, an empty local colour falls back to car.Color, and either one goes
                // through GetDisplayCarColor together with the car id and category.
                var localColor = this.serviceCarDriver.GetCarLocalColor(car.CarNumber);
                vm.Color = this.serviceCarDriver.GetDisplayCarColor(car.Id, (!string.IsNullOrEmpty(localColor)) ? localColor : car.Color, car.Category);
                vm.IsInMyTeam = car.IsInMyTeam;
                vm.IsEnemy = car.IsEnemyToFollow;

                if (isCarIdealDriverFound)
                {
                    // This is set only when the row's driver was found, so the data source
                    // refreshes its ideal car/driver data; it is never set to false here.
                    dataSource.ForceIdealCarDriverRefresh = isCarIdealDriverFound;
                    if (foundDriverName != null)
                    {
                        vm.DriverName = foundDriverName;
                    }
                    if (foundDriverShortName != null)
                    {
                        vm.DriverShortName = foundDriverShortName;
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessReceiveCars)} : {exp.Message}");
        }
    }

    /// <summary>
    /// Scans every race item received and passes the race time of the first RaceFinished or
    /// CheckeredFlag item to the data source; if there is none, the rows are left unchanged.
    /// </summary>
    private void ProcessReceiveRaceItems(List<object> objects)
    {
        if (objects is null) return;

        List<RaceItem> raceItems = [];
        for (int i = 0; i < objects.Count; i++)
        {
            // The race items arrive in their set result.
            if (objects[i] is not WcfMsgSetRaceItems.Results { RaceItems: not null } results) continue;

            raceItems.AddRange(results.RaceItems);
        }

        try
        { 
            RaceItem item;
            RaceItem? finishedItem = null;
            for (int i = 0; i < raceItems.Count; i++)
            {
                item = raceItems[i];

                // The break below stops at the first match, so for items [Lap, CheckeredFlag,
                // RaceFinished] the CheckeredFlag race time is used.
                if ((item.ItemType == ItemType.RaceFinished) || (item.ItemType == ItemType.CheckeredFlag))
                {
                    finishedItem = item;
                }

                if (finishedItem is not null)
                {
                    break;
                }
            }

            if (finishedItem is not null)
            {
                dataSource.UpdateViewModelFinishedRacetime(finishedItem.RaceTime);
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessReceiveRaceItems)} : {exp.Message}");
        }
    }

    /// <summary>
    /// Applies driver messages to rows by car id. A missing row is created only for a known car of
    /// the current event that is not a safety car. An existing row takes the driver's names when
    /// the driver id matches, or adopts the driver when the row has no driver yet; a different
    /// driver on a row that already has one is ignored.
    /// </summary>
    private void ProcessUpdateCarDriver(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<Driver> drvs = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var drvResults = objects[i] as WcfMsgSetDrivers.Results;
            if (drvResults is null || drvResults.Drivers.IsNullOrEmpty())
                continue;

            drvs.AddRange(drvResults.Drivers);
        }

        try
        {
            var evtId = serviceContextSelector.CurrentEventId;
            foreach (var drv in drvs)
            {
                vm = dataSource.GetViewModelFromData(drv.CarId);
                if (vm is null)
                {
                    var car = serviceCarDriver.CarMng.GetValue(drv.CarId);
                    if (car is not null && !car.IsSafetyCar && car.EventId == evtId)
                    {
                        vm = dataSource.CreateLaptimeViewModel(car);

                        if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                    }

                    continue;
                }

                // Example: a row with DriverId 7 receiving driver 7 updates its names; receiving
                // driver 9 changes nothing unless the row's DriverId is 0 or less and its name is
                // empty.
                if (vm.DriverId == drv.Id)
                {
                    vm.DriverName = drv.Name;
                    vm.DriverShortName = drv.ShortName;
                    dataSource.ForceIdealCarDriverRefresh = true;
                }
                else if ((vm.DriverId <= 0L) && string.IsNullOrEmpty(vm.DriverName))
                {
                    vm.DriverId = drv.Id;
                    vm.DriverName = drv.Name;
                    vm.DriverShortName = drv.ShortName;
                    dataSource.ForceIdealCarDriverRefresh = true;
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessUpdateCarDriver)} : {exp.Message}");
        }
    }

    /// <summary>
    /// Applies intermediate times from the current session to rows, after FilterByRaceTime. Unlike
    /// ProcessUpdateCarDriver, row creation here does not check the event id. A newer lap, or an I1
    /// time on the current lap, starts the lap over: it resets inter and speed data, may switch the
    /// driver and, when not live, re-evaluates retirement.
    /// </summary>
    private void ProcessGetInterTimes(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<InterTime> IntTimes = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var iTimesResults = objects[i] as WcfMsgSetInterTimes.Results;
            if (iTimesResults is null || iTimesResults.InterTimes.IsNullOrEmpty())
                continue;

            IntTimes.AddRange(iTimesResults.InterTimes);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var iTime in this.serviceRaceTime.FilterByRaceTime<InterTime>(IntTimes, null, 1))
            {
                if (iTime.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(iTime.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(iTime.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        // Example with the row on lap 5: lap 6 or lap 5 with type I1 resets the
                        // lap; lap 5 with type I2 or lap 4 does not, but the time is still passed
                        // to SetInterTime below.
                        if (iTime.LapNumber > vm.LapNumber || ((iTime.LapNumber == vm.LapNumber) && (iTime.TimeType == TimeType.I1)))
                        {
                            vm.LapNumber = iTime.LapNumber;
                            vm.ResetInterAndSpeedByLapNumber();

                            // The driver changes only for a positive, different id; the names are
                            // copied only if DriverMng knows that driver, otherwise the old names
                            // stay.
                            if ((vm.DriverId != iTime.DriverId) && (iTime.DriverId > 0L))
                            {
                                vm.DriverId = iTime.DriverId;

                                var drv = serviceCarDriver.DriverMng.GetValue(vm.DriverId);
                                if (drv is not null)
                                {
                                    vm.DriverName = drv.Name;
                                    vm.DriverShortName = drv.ShortName;
                                }
                            }

                            // When not live, retirement is recomputed; for example, IsCarRetired
                            // returning 12 marks a row on lap 12 retired and a row on lap 13 not
                            // retired.
                            if (serviceRaceTime.RaceTimeViewModel.IsLive == false)
                            {

                                var lapNumberIfRetired = serviceTimes.IsCarRetired(iTime.CarId, iTime.SessionId, true);
                                vm.IsRetired = (lapNumberIfRetired == vm.LapNumber);
                            }
                        }

                        // Extra-section times go to their own sector set; every other inter time
                        // goes to the main sector set.
                        if (iTime.IsXtraSectionTime) vm.XtraSectionTime.SetInterTime(iTime);
                        else vm.InterTime.SetInterTime(iTime);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessGetInterTimes)}  : {exp.Message}");
        }
    }
    /// <summary>
    /// Works like ProcessGetInterTimes but fills the row's LoopTime, which keeps its own lap number
    /// separate from the row's. Rows without a LoopTime receive nothing.
    /// </summary>
    private void ProcessGetLoopTimes(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<InterTime> iLoopTimes = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var iTimesResults = objects[i] as WcfMsgSetInterTimes.Results;
            if (iTimesResults is null || iTimesResults.InterTimes.IsNullOrEmpty()) continue;

            iLoopTimes.AddRange(iTimesResults.InterTimes);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var iTime in this.serviceRaceTime.FilterByRaceTime<InterTime>(iLoopTimes, null, 1))
            {
                if (iTime.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(iTime.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(iTime.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        // An L1 time resets the loops even when its lap is not newer; for example,
                        // LoopTime on lap 8 with an L1 time of lap 8 clears the loops before that
                        // time is set.
                        if ((vm.LoopTime is not null) && ((iTime.LapNumber > vm.LoopTime.LapNumber) || (iTime.TimeType == TimeType.L1)))
                        {
                            vm.LoopTime.LapNumber = iTime.LapNumber;
                            vm.LoopTime.ResetLoops();

                            if ((vm.DriverId != iTime.DriverId) && (iTime.DriverId > 0L))
                            {
                                vm.DriverId = iTime.DriverId;

                                var drv = serviceCarDriver.DriverMng.GetValue(vm.DriverId);
                                if (drv is not null)
                                {
                                    vm.DriverName = drv.Name;
                                    vm.DriverShortName = drv.ShortName;
                                }
                            }
                        }

                        vm.LoopTime?.SetLoopTime(iTime);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessGetLoopTimes)}  : {exp.Message}");
        }
    }
    /// <summary>
    /// Applies speed measurements of the current session to row.Speeds; only a strictly newer lap
    /// resets inter and speed data, with no first-sector special case as there is for inter times.
    /// </summary>
    private void ProcessGetSpeedAcs(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<SpeedAc> speedAcs = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var sAcResults = objects[i] as WcfMsgSetSpeedAcs.Results;
            if (sAcResults is null || sAcResults.SpeedAcs.IsNullOrEmpty())
                continue;

            speedAcs.AddRange(sAcResults.SpeedAcs);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var sAc in this.serviceRaceTime.FilterByRaceTime<SpeedAc>(speedAcs, null, 1))
            {
                if (sAc.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(sAc.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(sAc.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        if (sAc.LapNumber > vm.LapNumber)
                        {
                            vm.LapNumber = sAc.LapNumber;
                            vm.ResetInterAndSpeedByLapNumber();
                        }

                        vm.Speeds.SetSpeedAc(sAc);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessGetSpeedAcs)}  : {exp.Message}");
        }
    }
    /// <summary>
    /// Receives SET_LOOP_DEFINITIONS payloads as inter times and writes them into the row's
    /// SpeedAccLoopTimes. The lap rollover mirrors ProcessGetLoopTimes, with type A18_2 forcing a
    /// reset, and FilterByRaceTime is given 10000 here rather than 1.
    /// </summary>
    private void ProcessGetSpeedLoops(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<InterTime> speedLoops = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var sAcResults = objects[i] as WcfMsgSetInterTimes.Results;
            if (sAcResults is null || sAcResults.InterTimes.IsNullOrEmpty())
                continue;

            speedLoops.AddRange(sAcResults.InterTimes);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var sAc in this.serviceRaceTime.FilterByRaceTime<InterTime>(speedLoops, null, 10000))
            {
                if (sAc.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(sAc.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(sAc.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        if ((vm.SpeedAccLoopTimes is not null) && ((sAc.LapNumber > vm.SpeedAccLoopTimes.LapNumber) || (sAc.TimeType == TimeType.A18_2)))
                        {
                            vm.SpeedAccLoopTimes.LapNumber = sAc.LapNumber;
                            vm.SpeedAccLoopTimes.ResetLoops();
                        }

                        vm.SpeedAccLoopTimes?.SetLoopTime(sAc);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessGetSpeedLoops)}  : {exp.Message}");
        }
    }
    /// <summary>
    /// Applies lap times of the current session. A newer lap first advances the row and resets
    /// inter and speed data. Retirement and the driver are then reconciled. Last lap time, race
    /// time and passing time are copied only when the lap time is for the row's current lap.
    /// </summary>
    private void ProcessGetLapTimes(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<LapTime> lTimes = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var lTimesResults = objects[i] as WcfMsgSetLapTimes.Results;
            if (lTimesResults is null || lTimesResults.LapTimes.IsNullOrEmpty())
                continue;

            lTimes.AddRange(lTimesResults.LapTimes);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var lTime in this.serviceRaceTime.FilterByRaceTime<LapTime>(lTimes, null, 1))
            {
                if (lTime.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(lTime.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(lTime.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        if (vm.LapNumber < lTime.LapNumber)
                        {
                            vm.LapNumber = lTime.LapNumber;
                            vm.ResetInterAndSpeedByLapNumber();
                        }

                        // When the lap time says retired, the row becomes retired once its lap has
                        // reached the retirement lap; for example, retired on lap 20 with the row
                        // on lap 20 gives retired, while with the row on lap 18 any retired flag
                        // is cleared.
                        if (lTime.IsRetired)
                        {
                            if (lTime.IsRetiredLapNumber <= vm.LapNumber)
                            {
                                vm.IsRetired = true;
                            }
                            else if (vm.IsRetired)
                            {
                                vm.IsRetired = false;
                                vm.OnPropertyChanged(nameof(vm.IsRetired));
                            }
                        }
                        else
                        {
                            // A row marked retired by an earlier message is cleared only when the
                            // times service reports no retirement lap (0 or less).
                            if (vm.IsRetired)
                            {
                                var lapNumberIfRetired = serviceTimes.IsCarRetired(vm.CarId, vm.SessionId, true);
                                if (lapNumberIfRetired <= 0)
                                {
                                    vm.IsRetired = false;
                                    vm.OnPropertyChanged(nameof(vm.IsRetired));
                                }
                            }
                        }

                        // Only a lap time that carries a driver id can change the row's driver;
                        // names come from DriverMng when it knows the driver.
                        if (lTime.DriverId != null)
                        {
                            if (vm.DriverId != lTime.DriverId.Value)
                            {
                                vm.DriverId = lTime.DriverId ?? 0L;

                                var drv = serviceCarDriver.DriverMng.GetValue(vm.DriverId);
                                if (drv is not null)
                                {
                                    vm.DriverName = drv.Name;
                                    vm.DriverShortName = drv.ShortName;
                                }
                            }
                        }
                        
                        // After the advance above, the row's lap is never below the lap time's
                        // lap, so this holds only for equal laps; for example, with the row on lap
                        // 10, a lap 9 time is skipped and a lap 11 time first moves the row to 11
                        // and then fills these fields.
                        if (vm.LapNumber <= lTime.LapNumber)
                        {
                            vm.LastLaptime = lTime.Laptime.DoubleMsToTimeSpan();
                            vm.Racetime = lTime.RaceTime;
                            vm.PassingTime = lTime.PassingTime;
                        }
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessGetLapTimes)}  : {exp.Message}");
        }
    }

    /// <summary>
    /// Applies pit in/out info of the current session. Here the payloads are plain InOutInfo lists
    /// rather than WCF results, and null entries are skipped. A newer lap is taken only with a
    /// pit-out time, and inter and speed data are reset only when the car is also Running.
    /// SetInOutTime then runs for every existing row, whatever the lap.
    /// </summary>
    private void ProcessUpdateInOut(List<object> objects)
    {
        if (objects is null) return;

        LaptimeViewModel? vm;
        List<ObjectData.Entities.InOutInfo> ioInfos = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var inOutResults = objects[i] as List<ObjectData.Entities.InOutInfo>;
            if (inOutResults.IsNullOrEmpty<ObjectData.Entities.InOutInfo>())
                continue;

            ioInfos.AddRange(inOutResults);
        }

        try
        {
            var sessionId = serviceContextSelector.CurrentSessionId;
            foreach (var ioInfo in ioInfos)
            {
                if (ioInfo is null) continue;

                if (ioInfo.SessionId == sessionId)
                {
                    vm = dataSource.GetViewModelFromData(ioInfo.CarId);
                    if (vm is null)
                    {
                        var car = serviceCarDriver.CarMng.GetValue(ioInfo.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        // Example with the row on lap 7: an info for lap 8 without PitOutRacetime
                        // leaves the row on lap 7 but still re-evaluates retirement when not live;
                        // with a pit-out time and status Running, the row moves to lap 8 and is
                        // reset.
                        if (ioInfo.LapNumber > vm.LapNumber)
                        {
                            if (ioInfo.PitOutRacetime != null)
                            {
                                vm.LapNumber = ioInfo.LapNumber;
                            }

                            if ((ioInfo.PitOutRacetime != null) && (ioInfo.CarStatus == CarStatus.Running)) vm.ResetInterAndSpeed();

                            if (serviceRaceTime.RaceTimeViewModel.IsLive == false)
                            {
                                var lapNumberIfRetired = serviceTimes.IsCarRetired(ioInfo.CarId, ioInfo.SessionId, true);
                                vm.IsRetired = (lapNumberIfRetired == vm.LapNumber);
                            }
                        }

                        vm.SetInOutTime(ioInfo);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{nameof(ProcessUpdateInOut)}  : {exp.Message}");
        }
    }

    /// <summary>
    /// Applies calculation results. Each payload is handled in its own try, so one failing result
    /// does not stop the rest. An overall result updates the data source and then replays every
    /// per-car result; a per-car result fills the row's best times, averages, sector and loop
    /// bests, speeds and overall and class rankings.
    /// </summary>
    private void ProcessLapTimesChanged(List<object> objects)
    {
        if (objects is null) return;

        List<CalculationResultArgs> backupList = [];
        for (int i = 0; i < objects.Count; i++)
        {
            var calResults = objects[i] as ObjectData.Calculation.CalculationResultArgs;
            if (calResults is null)
                continue;

            backupList.Add(calResults);
        }

        ObjectData.Calculation.CalculationResult result;
        LaptimeViewModel? vm;
        for (int i = 0; i < backupList.Count; i++)
        {
            var results = backupList[i];
            if (results is null || results.Result is null) continue;

            result = results.Result;

            try
            {
                var sessionId = this.serviceContextSelector.CurrentSessionId;

                if (results.IsOverallResult)
                {
                    dataSource.SetOverallData(result);

                    // The per-car results are copied with ToArray before the loop, and each is fed
                    // back through this method as a one-element list.
                    foreach (var carResult in this.serviceCalculation.CalculResultByCarManager.Values.ToArray())
                    {
                        ProcessLapTimesChanged([new ObjectData.Calculation.CalculationResultArgs(carResult)]);
                    }
                }
                else
                {
                    vm = dataSource.GetViewModelFromData(result.CarId);
                    // As in the other handlers, a row created here receives none of this result;
                    // its values arrive with a later calculation.
                    if (vm is null)
                    {
                        var car = this.serviceCarDriver.CarMng.GetValue(result.CarId);
                        if (car is not null && !car.IsSafetyCar)
                        {
                            vm = dataSource.CreateLaptimeViewModel(car);

                            if (vm is not null) dataSource.AddViewModelToDataCollection(vm);
                        }
                    }
                    else
                    {
                        if (result.LaptimeResult is not null)
                        {
                            vm.BestCarLaptime = result.LaptimeResult.BestLaptime.DoubleMsToTimeSpan();
                            vm.BestLaptimePowerMode = result.LaptimeResult.BestLaptimePowerMode;
                            vm.MovingAverageLaptime = result.LaptimeResult.MovingAverageLaptime.DoubleMsToTimeSpan();
                            vm.IdealLaptime = result.LaptimeResult.IdealLaptime.DoubleMsToTimeSpan();
                        }

                        if (result.BestSpeedsResult is not null)
                        {
                            vm.Speeds.BestCarSpeedArray = result.GetBestCarSpeedArray();
                        }

                        if (result.InterTimeResult is not null) vm.InterTime.BestCarSectorArray = result.InterTimeResult.GetBestSectorArrayAsTimeSpan(true);
                        if (result.LoopTimeResult is not null) vm.LoopTime.BestCarLoopArray = result.LoopTimeResult.GetBestLoopArrayAsTimeSpan(true);
                        if (result.XtraSectionTimeResult is not null) vm.XtraSectionTime.BestCarSectorArray = result.XtraSectionTimeResult.GetBestSectorArrayAsTimeSpan(true);
                        if (result.RankResult is not null)
                        {
                            vm.Position = result.RankResult.Rank;
                            // A gap of exactly 0 or NaN becomes null instead of a zero time span;
                            // the same rule applies to Gap and to both class gaps.
                            vm.Diff = double.IsNaN(result.RankResult.GapWithFrontCar) || (result.RankResult.GapWithFrontCar == 0d) ? null : result.RankResult.GapWithFrontCar.DoubleMsToTimeSpan();
                            vm.Gap = double.IsNaN(result.RankResult.GapWithFirstCar) || (result.RankResult.GapWithFirstCar == 0d) ? null : result.RankResult.GapWithFirstCar.DoubleMsToTimeSpan();
                        }
                        if (result.RankCategoryResult is not null)
                        {
                            vm.ClassPosition = result.RankCategoryResult.Rank;
                            vm.ClassDiff = double.IsNaN(result.RankCategoryResult.GapWithFrontCar) || (result.RankCategoryResult.GapWithFrontCar == 0d) ? null : result.RankCategoryResult.GapWithFrontCar.DoubleMsToTimeSpan();
                            vm.ClassGap = double.IsNaN(result.RankCategoryResult.GapWithFirstCar) || (result.RankCategoryResult.GapWithFirstCar == 0d) ? null : result.RankCategoryResult.GapWithFirstCar.DoubleMsToTimeSpan();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                this.Logger.Warn($"{nameof(ProcessLapTimesChanged)} : {exp.Message}");
            }
        }
    }

    /// <summary>
    /// Reads the power-mode labels and colours from the current data stream config. Only a config
    /// implementing IDataStreamFE enables power mode; any other config, or none, only disables it
    /// and keeps the previous labels. If reading throws, power mode is disabled and the
    /// field-initializer defaults are restored.
    /// </summary>
    private void IdealChanged()
    {
        try
        {
            var dss = this.serviceDataStream.CurrentDeserializedDataStreamConfig as LorroRix.ObjectData.DataStream.IDataStreamFE;
            if (dss is not null)
            {
                PowerModeEnabled = true;
                PowerModeAttackDisplayName = dss.PowerModeAttackDisplayName;
                PowerModeAttackColor = dss.PowerModeAttackColor;

                PowerModeFanboostDisplayName = dss.PowerModeFanboostDisplayName;
                PowerModeFanboostColor = dss.PowerModeFanboostColor;
            }
            else
            {
                PowerModeEnabled = false;
            }
        }
        catch (Exception)
        {
            PowerModeEnabled = false;
            PowerModeAttackDisplayName = "Attack Mode";
            PowerModeAttackColor = "#FF0000";
            PowerModeFanboostDisplayName = "Overtake Mode";
            PowerModeFanboostColor = "#15B1FF";
        }
    }

    /// <summary>
    /// The header is stored even when null or empty, but a change is raised only for a non-empty
    /// header, so in that case the view is not notified and keeps what it last read; the two
    /// methods below follow the same rule.
    /// </summary>
    private void ProcessSetJsonLoops()
    {
        LoopColumnHeader = this.serviceTimes.GetLoopColumnHeader();
        if(!LoopColumnHeader.IsNullOrEmpty())
            OnPropertyChanged(nameof(LoopColumnHeader));
    }

    private void ProcessSetJsonXtraSections()
    {
        XtraSectionColumnHeader = this.serviceTimes.GetXtraSectionColumnHeader();
        if (!XtraSectionColumnHeader.IsNullOrEmpty())
            OnPropertyChanged(nameof(XtraSectionColumnHeader));
    }

    private void ProcessSetJsonSpeeds()
    {
        SpeedColumnHeader = this.serviceTimes.GetSpeedColumnHeader();
        if (!SpeedColumnHeader.IsNullOrEmpty())
            OnPropertyChanged(nameof(SpeedColumnHeader));
    }

    /// <summary>
    /// Rebuilds the three header arrays from the times service, in the order loops, extra sections,
    /// then speeds.
    /// </summary>
    private void UpdateHeader()
    {
        ProcessSetJsonLoops();
        ProcessSetJsonXtraSections();
        ProcessSetJsonSpeeds();
    }

    /// <summary>
    /// Handles the data source's IdealPropertyChanged event. Names are compared against the data
    /// source's own member names and re-raised under the presenter's matching properties; null,
    /// empty or other names are ignored.
    /// </summary>
    private void IdealChanged(object sender, string? propName)
    {
        try
        {
            if (string.IsNullOrEmpty(propName)) 
                return;

            if (propName.Equals(nameof(dataSource.IdealLaptime)))
                OnPropertyChanged(nameof(IdealLaptime));
            else if (propName.Equals(nameof(dataSource.IdealSectorCar)))
                OnPropertyChanged(nameof(IdealSectorCar));
            else if (propName.Equals(nameof(dataSource.IdealSectorName)))
                OnPropertyChanged(nameof(IdealSectorName));
            else if (propName.Equals(nameof(dataSource.IdealSectorTime)))
                OnPropertyChanged(nameof(IdealSectorTime));
        }
        catch (Exception exp)
        {
            this.Logger.Warn($"{GetType().Name}/{nameof(IdealChanged)} : {exp.Message}");
        }
    }

    /// <summary>
    /// Runs the base Initialize; Refresh calls this through Task.Run, so it runs on a thread-pool
    /// thread and nothing waits for it.
    /// </summary>
    private void ProcessDataFake()
    {
        Initialize();
    }
}
