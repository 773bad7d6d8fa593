/*
 * Drives a race scheduler timeline in WPF: one row per selected car, holding scheduler items built
 * by the race-statistics service, a row of flag periods, and a race-time marker converted to a
 * horizontal position. Bus messages reach OnMvpMsgreceived and are queued; the base presenter
 * later hands them to the handlers registered in ProcessActions, which rebuild car rows, recolour
 * cars, extend flags or reload everything. The car selection is a list of ids kept in step with
 * the rows. It is resolved either from a per-view local car-number order or from the event-wide
 * car selection (global mode), and StoreCurrentCarOrder writes the row order back into the
 * matching car-number array, which BeforeLoadViewOptions restores from persisted data. The
 * _isSyncing flag is raised while the presenter itself changes cars or the shared selection, so
 * the echoes of those changes cannot rewrite the selection.
 */
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Members used here but not declared in this class, such as ProcessActions, ProcessTimer,
    /// IsInitializing, Initialize and View, are inherited from the base presenter.
    /// </summary>
    public class PresenterScheduler : PresenterAsyncWpf<IViewScheduler>, IPresenterScheduler
    {
        #region services
        private readonly IServiceCarDriver _srvCarDriver;
        private readonly IServiceContextSelector _srvContextSelector;
        private readonly IServiceTimes _srvTimes;
        private readonly IServiceEventSession _srvEventSession;
        private readonly IServiceCarSelection _srvCarSelection;
        private readonly IServiceCalculation _srvCalculation;
        private readonly IServiceRaceTime _srvRaceTime;
        private readonly IServiceClientConfig _srvClientConfig;
        private readonly IServiceRaceItem _srvRaceItem;
        private readonly IServiceRaceStatistics _srvRaceStatistics;
        #endregion

        #region Fields
        /// <summary>
        /// Taken from the thread that builds the presenter and passed to every binding list and to
        /// every row created through CreateCarItem.
        /// </summary>
        private SynchronizationContext _syncContext;

        private readonly AlphanumComparator _alphanumComparator = new AlphanumComparator();
        /// <summary>
        /// Paired with _timeScaleWidth: one span of this scale is drawn over that many display
        /// units, and ExecuteResetZoom restores both defaults.
        /// </summary>
        private TimeScale _timeScale = TimeScale.Minutes30;
        private double _timeScaleWidth = 200.0;
        private CrossThreadBindingList<CarViewModel> _cars = null!;
        private bool _useGlobalCarSelection;
        private bool _orderByRaceResult;
        private List<long> _selectedCarIds = null!;
        private List<object> _selectedCars = null!;
        /// <summary>
        /// Held in seconds and recomputed by UpdateRaceDuration from the end times of the last
        /// scheduler item of each row; this value only applies until the first recompute.
        /// </summary>
        private double _raceDuration = 7200.0;
        private CrossThreadBindingList<CarItem> _carItems = null!;
        private CrossThreadBindingList<FlagItem> _flagItems = null!;
        private SchedulerOptions _schedulerOptions = null!;
        private SchedulerItemBase? _selectedSchedulerItem;
        private double _racetimePosition;
        /// <summary>
        /// SelectedCars, SyncCarItemsWithSelection and the RUpdateCarSelection paths return early
        /// while this is set, so bindings that react to the presenter's own updates cannot replace
        /// the selection.
        /// </summary>
        private bool _isSyncing;
        /// <summary>
        /// Estimated from the visibility options in Refresh and RefreshVisibleOptions, then passed
        /// to CreateCarItem and applied to each row.
        /// </summary>
        private double _rowHeight;
        /// <summary>
        /// Both arrays hold car numbers, not ids; they are resolved to ids against the current
        /// event each time the selection is loaded.
        /// </summary>
        private string[]? _localCarSelection;   // ordre voitures locales
        private string[]? _globalCarSelection;   // ordre voitures globales
        #endregion

        #region Properties
        /// <summary>
        /// Get and Set the car rows
        /// </summary>
        public CrossThreadBindingList<CarItem> CarItems
        {
            get => _carItems;
            set
            {
                _carItems = value;
                OnPropertyChanged(nameof(CarItems));
            }
        }

        public CrossThreadBindingList<FlagItem> FlagItems
        {
            get => _flagItems;
            set
            {
                _flagItems = value;
                OnPropertyChanged(nameof(FlagItems));
            }
        }

        /// <summary>
        /// Filled by LoadData and refilled on RUpdateCurrentCarViewModel; there is no setter, so
        /// the same list instance stays bound.
        /// </summary>
        public CrossThreadBindingList<CarViewModel> Cars => _cars;


        public TimeScale TimeScale
        {
            get => _timeScale;
            set
            {
                _timeScale = value;
                OnPropertyChanged(nameof(TimeScale));
                // The marker position depends on both the scale and the width, so every change
                // recomputes it, together with the width of the last flag.
                RefreshRacetimePosition();
            }
        }

        public double TimeScaleWidth
        {
            get => _timeScaleWidth;
            set
            {
                _timeScaleWidth = value;
                OnPropertyChanged(nameof(TimeScaleWidth));
                RefreshRacetimePosition();
            }
        }

        public double RaceDuration
        {
            get => _raceDuration;
            set
            {
                _raceDuration = value;
                OnPropertyChanged(nameof(RaceDuration));
                // A new duration also moves the marker and the last flag through
                // RefreshRacetimePosition.
                RefreshRacetimePosition();
            }
        }

        /// <summary>
        /// Built anew from the TimeScale enum on every read.
        /// </summary>
        public IEnumerable<PairStringKey<TimeScale>> TimeScaleValues => EnumTools.EnumToList<TimeScale>();

        public bool UseGlobalCarSelection
        {
            get => _useGlobalCarSelection;
            set
            {
                // The guard keeps a redundant assignment from storing the order and reloading the
                // selection.
                if (_useGlobalCarSelection != value)
                {
                    // Capture while still in the old mode to preserve the current ordering
                    StoreCurrentCarOrder();
                    _useGlobalCarSelection = value;
                    // Ids are cleared so that LoadSelectedCars rebuilds the selection only from
                    // the source of the new mode.
                    _selectedCarIds.Clear();
                    LoadSelectedCars();
                    OnPropertyChanged(nameof(UseGlobalCarSelection));
                }
            }
        }
        public bool OrderByRaceResult
        {
            get => _orderByRaceResult;
            set
            {
                if (_orderByRaceResult != value)
                {
                    _orderByRaceResult = value;
                    OnPropertyChanged(nameof(OrderByRaceResult));
                    if (value)
                    {
                        // Apply immediately using already-loaded calculations
                        ApplyRaceResultOrder();
                    }
                    else
                    {
                        // Reload to restore the selection order
                        Refresh(true);
                    }
                }
            }
        }
        /// <summary>
        /// Ordre personnel sur la page locale.
        /// </summary>
        public string[]? LocalCarSelection => _localCarSelection;

        /// <summary>
        /// Ordre de référence global.
        /// </summary>
        public string[]? GlobalCarSelection => _globalCarSelection;

        public List<object> SelectedCars
        {
            get => _selectedCars;
            set
            {
                // A write coming back from a binding while the presenter is syncing is dropped
                // entirely, so neither the rows nor the stored order change.
                if (_isSyncing) return;
                // A null value clears the selection.
                if (value != null)
                {
                    // The caller's list becomes the backing list; its elements must be boxed long
                    // car ids, because Cast<long> throws InvalidCastException on anything else.
                    _selectedCars = value;
                    _selectedCarIds = value?.Cast<long>().ToList();
                }
                else
                {
                    _selectedCars.Clear();
                    _selectedCarIds.Clear();
                }
                // Order matters: rows are added or removed first, then the global ShowInGraph
                // flags are updated, and only then is the order read back from the resulting rows.
                SyncCarItemsWithSelection();
                SyncShowInGraph();
                StoreCurrentCarOrder();
                OnPropertyChanged(nameof(SelectedCars));
            }
        }

        public SchedulerOptions SchedulerOptions
        {
            get => _schedulerOptions;
            set
            {
                _schedulerOptions = value;
                OnPropertyChanged(nameof(SchedulerOptions));
            }
        }

        /// <summary>
        /// Reads false until options exist.
        /// </summary>
        public bool IsSummaryVisible => _schedulerOptions?.IsSummaryVisible ?? false;

        public SchedulerItemBase SelectedSchedulerItem
        {
            get => _selectedSchedulerItem;
            set
            {
                _selectedSchedulerItem = value;
                OnPropertyChanged(nameof(SelectedSchedulerItem));
            }
        }

        public double RacetimePosition
        {
            get => _racetimePosition;
            set
            {
                _racetimePosition = value;
                OnPropertyChanged(nameof(RacetimePosition));
            }
        }

        #region commands
        /// <summary>
        /// Each read of these properties creates a new RelayCommand.
        /// </summary>
        public ICommand CmdRefresh => new RelayCommand(ExecuteRefresh, CanExecuteRefresh);
        public ICommand CmdOpenOptions => new RelayCommand(ExecuteOpenOptions);
        public ICommand CmdResetZoom => new RelayCommand(ExecuteResetZoom, CanExecuteResetZoom);
        #endregion
        #endregion

        #region Constructor
        public PresenterScheduler(
            IViewScheduler view, 
            IServiceContextSelector srvCtx, 
            IServiceTimes srvTimes, 
            IServiceCarDriver srvCar, 
            IServiceEventSession srvEventSession, 
            IServiceCarSelection srvCarSelection,
            IServiceCalculation srvCalculation,
            IServiceRaceTime srvRacetime,
            IServiceClientConfig srvClientConfig,
            IServiceRaceItem srvRaceItem,
            IServiceRaceStatistics srvRaceStatistics) : base(view, 2000)
        {
            _srvContextSelector = srvCtx;
            _srvTimes= srvTimes;
            _srvCarDriver= srvCar;
            _srvEventSession = srvEventSession;
            _srvCarSelection = srvCarSelection;
            _srvCalculation = srvCalculation;
            _srvRaceTime = srvRacetime;
            _srvClientConfig=srvClientConfig;
            _srvRaceItem = srvRaceItem;
            _srvRaceStatistics=srvRaceStatistics;
            _syncContext = SynchronizationContext.Current;

            _selectedCarIds = new();
            _selectedCars = new();
            _carItems = new(false, _syncContext);
            _flagItems = new(false, _syncContext);
            _cars = new(false, _syncContext);
            // Defaults with every part visible; BeforeLoadViewOptions replaces them with a copy of
            // persisted options when there are any.
            _schedulerOptions =  new SchedulerOptions()
            {
                IsStintsVisible = true,
                IsTyresVisible = true,
                IsSummaryVisible = true,
                IsDriverVisible = true,
                IsStintDurationVisible = true,
                IsStintNumberVisible = true,
                IsAvgLaptimeVisible = true
            };
            // Each queued key is mapped to its handler, and each handler receives a list of queued
            // arguments. Four keys share OnGeneralMessages, which switches on string arguments, so
            // OnMvpMsgreceived queues the message name itself as the argument for those keys.
            ProcessActions.Add(ServicesMessages.CCCalculationAvailable, OnCalculationsAvailable);
            ProcessActions.Add(ServicesMessages.CRCarsAvailable, OnCarsAvailable);
            ProcessActions.Add(ServicesMessages.CRCurrentEventChanged, OnGeneralMessages);
            ProcessActions.Add(ServicesMessages.RRefresh, OnGeneralMessages);
            ProcessActions.Add(ServicesMessages.RUpdateCarSelection, OnGeneralMessages);
            ProcessActions.Add(ServicesMessages.RUpdateCurrentCarViewModel, OnGeneralMessages);
            ProcessActions.Add(ServicesMessages.CRRaceItemAvailable_DraggedCars, OnRaceItemsAvailable);

            SubscribeMvpMsg(ServicesMessages.CRCurrentEventChanged, MsgPriority.Before);
            SubscribeMvpMsg(ServicesMessages.CCCalculationAvailable, MsgPriority.Normal);
            SubscribeMvpMsg(ServicesMessages.RRefresh, MsgPriority.Before);
            SubscribeMvpMsg(ServicesMessages.RUpdateCarSelection, MsgPriority.After);
            SubscribeMvpMsg(ServicesMessages.RUpdateCurrentCarViewModel, MsgPriority.After);
            SubscribeMvpMsg(ServicesMessages.CRCarsAvailable, MsgPriority.After);
            SubscribeMvpMsg(ServicesMessages.CRRaceItemAvailable_DraggedCars, MsgPriority.After);

            ProcessTimer.Start();
        }

        #endregion

        #region Public Methods
        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                // Persistence data of any other type is ignored and the current settings remain.
                if (persistenceData is not ViewSchedulerPersistenceData data) return;

                CarItem.UseShortNameDisplayOption = this._srvClientConfig.ConfigMng.UseDriverShortName;
                // Backing fields are set directly, so the property setters' side effects (storing
                // the order, reloading the selection, refreshing) do not run on a half-restored
                // state; the change notifications are raised at the end instead.
                _useGlobalCarSelection = data.UseGlobalCarSelection;
                _timeScale = data.TimeScale;
                _timeScaleWidth = data.TimeScaleWidth;
                _orderByRaceResult = data.OrderByRaceResultEnabled;
                // A separate copy is kept, so later edits to _schedulerOptions, such as those made
                // in the options dialog, leave the persisted object alone. When the persisted
                // options are missing or are not SchedulerOptions, the defaults stay.
                SchedulerOptions cloneSchedulerOptions = data.SchedulerOptions?.Clone() as SchedulerOptions;
                if (cloneSchedulerOptions != null) _schedulerOptions = cloneSchedulerOptions;
                _localCarSelection = data.SelectedLocalCars;
                _globalCarSelection = data.SelectedGlobalCarsOrder;
                // Resolves the restored order against the current event and assigns SelectedCars,
                // which adds rows and stores the order.
                LoadSelectedCars();
                // The tool bar binds these, so it shows the restored values.
                OnPropertyChanged(nameof(UseGlobalCarSelection));
                OnPropertyChanged(nameof(TimeScale));
                OnPropertyChanged(nameof(TimeScaleWidth));
                OnPropertyChanged(nameof(OrderByRaceResult));
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - Error applying persisted params : " + ex.Message); }
        }

        public override void Refresh() => Refresh(true);
        public void Refresh(bool asynchrone)
        {
            // Nothing happens while the base is initializing or the times service is still loading
            // data.
            if (IsInitializing || _srvTimes.IsInitializingData) return;
            base.Refresh();

            _rowHeight = _schedulerOptions.GetExtimatedHeight();
            ReInitBlockingCollection(); // Faire avant Begin pour annuler le traitement des msg en cours

            // The asynchronous path runs Initialize on the thread pool. Both paths then post an
            // empty action and an action that recomputes the marker and applies the visibility
            // options to the rows that Initialize produced. Message handlers call Refresh(false),
            // so their reload runs inline.
            if (asynchrone)  Task.Run(() => { Initialize(); YieldToDispatcher(); View?.ViewDispatcher?.InvokeAsync(() => { RefreshRacetimePosition(); RefreshVisibleOptions(); }); });
            else { Initialize(); YieldToDispatcher();  View?.ViewDispatcher?.InvokeAsync(() => { RefreshRacetimePosition(); RefreshVisibleOptions(); });   }
        }

        public override void OnMvpMsgreceived(string message, object? args)
        {
            try
            {
                switch (message)
                {
                    // For messages handled by OnGeneralMessages, the queued argument is the
                    // message name, which that handler switches on; the other messages queue their
                    // payload.
                    case ServicesMessages.CRCurrentEventChanged: TryAddToMsQueue(new KeyValuePair<string, object?>(message, ServicesMessages.CRCurrentEventChanged)); break;
                    // Besides queueing, a marker refresh is posted straight to the view
                    // dispatcher, so the marker moves without waiting for the queue.
                    case ServicesMessages.CCCalculationAvailable: TryAddToMsQueue(new KeyValuePair<string, object?>(message, args)); ((IViewBaseWpf)View).ViewDispatcher.InvokeAsync(() => RefreshRacetimeFromDispatcher()); break;
                    case ServicesMessages.RRefresh: TryAddToMsQueue(new KeyValuePair<string, object?>(message, ServicesMessages.RRefresh)); break;
                    case ServicesMessages.CRCarsAvailable: TryAddToMsQueue(new KeyValuePair<string, object?>(message, args)); break;
                    case ServicesMessages.CRRaceItemAvailable_DraggedCars: TryAddToMsQueue(new KeyValuePair<string, object?>(message, args)); break;
                    case ServicesMessages.RUpdateCarSelection:
                        // In global mode only: re-sync the checkbox selection.
                        if (_useGlobalCarSelection && !_isSyncing)
                            TryAddToMsQueue(new KeyValuePair<string, object?>(message, ServicesMessages.RUpdateCarSelection));
                        break;
                    case ServicesMessages.RUpdateCurrentCarViewModel: TryAddToMsQueue(new KeyValuePair<string, object?>(message, ServicesMessages.RUpdateCurrentCarViewModel)); break;
                }
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - Error unfolding Event" + ex.Message); }
        }

        /// <summary>
        /// Reads the current CarItems order (after a drag-drop) and stores it as the selected car order.
        /// </summary>
        public void UpdateSelectedCarsAfterReorder()
        {
            try
            {
                if (_carItems is null) return;

                // The duplicate check keeps the first occurrence of each car. Rows for cars 7, 3,
                // 7 and 12 give the ids 7, 3 and 12.
                var seen = new List<long>();
                foreach (var id in _carItems.ToArray())
                {
                    if (!seen.Contains(id.CarId))
                        seen.Add(id.CarId);
                }

                // Persist the full current order
                _selectedCarIds.Clear();
                _selectedCarIds.AddRange(seen);
                // _selectedCars is emptied first, then refilled with the ids in the new order.
                _selectedCars.Clear();
                // Ids are boxed to match what the SelectedCars setter expects. The setter is
                // bypassed, so rows are not re-synced and the order is written straight from
                // CarItems.
                _selectedCars.AddRange(_selectedCarIds.Cast<object>());
                StoreCurrentCarOrder();
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - Error update of reorder : " + ex.Message); }
        }

        /// <summary>
        /// Refresh the visible option for all Schedulers items and for the CarItems list
        /// </summary>
        public void RefreshVisibleOptions()
        {
            try
            {
                var items = CarItems?.ToArray();
                // With no rows, SchedulerOptions is not re-notified either.
                if (items.IsNullOrEmpty()) return;

                // The height is recomputed because showing or hiding parts changes the estimated
                // row height.
                _rowHeight = _schedulerOptions.GetExtimatedHeight();
                foreach (var item in items)
                {
                    item.ApplyVisibleOptions(_schedulerOptions);
                    item.Height = _rowHeight;
                }
                OnPropertyChanged(nameof(SchedulerOptions));
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - Error Refresh all Schedulers items visible options : " + ex.Message); }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only the three bound lists are emptied; the selected ids and the saved orders are kept.
        /// </summary>
        protected override void ClearData()
        {
            _cars?.Clear();
            _carItems?.Clear();
            _flagItems?.Clear();
        }
        protected override void LoadData()
        {
            try
            {
                // Populate cars
                var cars = _srvCarDriver.GetCurrentCarViewModels(false);
                // Cars are appended; this method does not clear _cars itself.
                if (cars != null)
                    foreach (var model in cars)
                        _cars.Add(model);

                // Initialize car selection
                _selectedCarIds.Clear();
                // Clearing first makes LoadSelectedCars rebuild from the saved order for the
                // current event. Assigning SelectedCars there adds the rows through
                // SyncCarItemsWithSelection.
                LoadSelectedCars();

                // Load flags and update race duration
                LoadFlags();
                // Runs after the rows and flags exist, so the duration reflects the freshly built
                // rows.
                UpdateRaceDuration();
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - CAMResults failed to initialize : " + ex.Message); }
        }

        protected override void BeginInitializing()
        {
            _cars?.BeginUpdate();
            _carItems?.BeginUpdate();
            _flagItems?.BeginUpdate();
        }
        protected override void EndInitializing()
        {
            _cars?.EndUpdate();
            // Any SelectedCars write triggered by rebinding Cars is ignored, so a selection
            // control cannot push an empty or partial selection back during the reset.
            try { _isSyncing = true; _cars?.ResetBindings(); } finally { _isSyncing = false; }

            _carItems?.EndUpdate();
            _carItems?.ResetBindings();
            _flagItems?.EndUpdate();
            _flagItems?.ResetBindings();
        }
        private void OnGeneralMessages(List<object>? args)
        {
            var lstM = new List<string>();
            if (args == null) return;
            for (int i = 0; i < args.Count; i++)
            {
                // Arguments that are not non-empty strings are skipped. The remaining names are
                // handled in queue order, and a name queued twice is handled twice.
                string m = args[i] as string;
                if (!string.IsNullOrEmpty(m)) lstM.Add(m);
            }
            if (lstM.Count == 0) return;

            try
            {
                foreach (var message in lstM)
                {
                    switch (message)
                    {
                        case ServicesMessages.CRCurrentEventChanged:
                            // The selection is rebuilt for the new event before the synchronous
                            // reload, which loads rows for the new event's cars.
                            _selectedCarIds.Clear(); LoadSelectedCars(); Refresh(false); break;
                        case ServicesMessages.RRefresh:
                            // Without a session only the rows are cleared; cars and flags stay as
                            // they are.
                            if (_srvContextSelector.CurrentSessionId <= 0) { _carItems?.Clear(); } else Refresh(false);
                            break;
                        case ServicesMessages.RUpdateCarSelection:
                            // Global-mode checkbox sync only
                            if (!_useGlobalCarSelection || _isSyncing) continue;
                            _selectedCarIds.Clear(); LoadSelectedCars();
                            break;
                        case ServicesMessages.RUpdateCurrentCarViewModel:
                            _isSyncing = true;
                            try
                            {
                                // The car list is replaced only when it already holds cars. The
                                // rows are then told that their driver short name may have
                                // changed, so the bindings re-read it.
                                if (!_cars.IsNullOrEmpty())
                                {
                                    _cars.BeginUpdate();
                                    _cars.Clear();
                                    var cars = _srvCarDriver.GetCurrentCarViewModels(false);
                                    if (cars != null) foreach (var model in cars) _cars.Add(model);
                                    _cars.EndUpdate();
                                    _cars.ResetBindings();
                                }

                                // Notify the car rows that their drivers may have changed
                                if (!_carItems.IsNullOrEmpty())
                                {
                                    foreach (var carItem in _carItems)
                                        carItem.OnPropertyChanged(nameof(CarItem.DriverShortName));
                                }
                            }
                            finally { _isSyncing = false; }
                            break;
                    }
                }
            }
            catch (Exception ex) { Logger.Warn("Error" + ex.Message); }
         }
        private void OnRaceItemsAvailable(List<object>? args)
        {
            // Ignored while initializing, because the full reload fetches every flag anyway.
            if (args == null || IsInitializing) return;

            var results = new List<LorroRix.ObjectData.RaceItem>();
            // Ends as the greatest race time among the flag items received, and is used as the
            // upper bound when fetching flags.
            double drivenEnd = -1;

            for (int j = 0; j < args.Count; j++)
            {
                var opResult = args[j] as LorroRix.ObjectData.WcfMessages.WcfMsgSetRaceItems.Results;
                if (opResult == null || opResult.RaceItems.IsNullOrEmpty()) continue;

                foreach (var ri in opResult.RaceItems)
                {
                    // Only take the flag items
                    if (ri.ItemType is not (LorroRix.StaticData.ItemType.YellowFlag
                        or LorroRix.StaticData.ItemType.SafetyCar
                        or LorroRix.StaticData.ItemType.SlowZone
                        or LorroRix.StaticData.ItemType.Code60
                        or LorroRix.StaticData.ItemType.RedFlag
                        or LorroRix.StaticData.ItemType.GreenFlag
                        or LorroRix.StaticData.ItemType.VirtualSafetyCar
                        or LorroRix.StaticData.ItemType.FullCourseYellow)) continue;
                    results.Add(ri);
                    if (ri.RaceTime > drivenEnd) drivenEnd = ri.RaceTime;
                }
            }
            if (results.Count == 0) return;

            try
            {
                // The last existing flag is captured before fetching, so it can be compared with
                // the newest flag from the service.
                var previousLast = _flagItems?.LastOrDefault();
                // The most recent flag up to the latest race time
                var data = _srvRaceItem.GetAllFlags(_srvContextSelector.CurrentSessionId, drivenEnd, false);
                var last = data?.LastOrDefault();

                if (last != null)
                {
                    double timeScale = SchedulerHelpers.TimeScaleToMilliseconds(TimeScale);
                    double rowAvailableSize = TimeScaleWidth;

                    var newItem = CreateFlagItem(last);
                    if (newItem is null) return;

                    // Scale and width are applied before comparison, so a copied or appended flag
                    // already has its display width.
                    newItem.InvalidateDisplayWidth(timeScale, rowAvailableSize);

                    // The same Id means the flag is still running and its values are copied into
                    // the existing object, which keeps its binding. A different Id closes the
                    // previous flag at the new start: a flag starting at 3600000 followed by one
                    // starting at 3900000 gets EndTime 3900000.
                    if (previousLast != null)
                    {
                        // Same flag: update in place
                        if (previousLast.Id == last.Id)
                            previousLast.CopyValueFrom(newItem);
                        else
                        {
                            // New flag: end the previous flag block at the start of the new one
                            previousLast.EndTime = newItem.StartTime;
                            previousLast.InvalidateDisplayWidth(timeScale, rowAvailableSize);
                            _flagItems.Add(newItem);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.Warn("Scheduler flags - Error creating : " + ex.Message); }
        }

        private void OnCarsAvailable(List<object>? caropResults)
        {
            if (caropResults == null) return;

            var cars = new List<LorroRix.ObjectData.Car>();
            for (int i = 0; i < caropResults.Count; i++)
            {
                var rslt = caropResults[i] as LorroRix.ObjectData.WcfMessages.WcfMsgSetCars.Results;
                if (rslt is not null && !rslt.Cars.IsNullOrEmpty()) cars.AddRange(rslt.Cars);
            }

            if (cars.Count == 0) return;

            try
            {
                // Held for the whole batch and cleared in finally, so changes to the bound car
                // view models cannot echo into SelectedCars.
                _isSyncing = true;
                long eventId = _srvContextSelector.CurrentEventId;
                foreach (var car in cars)
                {
                    // Cars from another event and safety cars get no row updates.
                    if (car.EventId != eventId || car.IsSafetyCar) continue;

                    var cvm = _srvCarDriver.GetCurrentCarViewModel(car.Id);
                    if (cvm == null) continue;

                    var colors = _srvCarDriver.GetViewModelCarColors(cvm);

                    var vmCar = _cars.FirstOrDefault(vm => vm.Id == car.Id);
                    if (vmCar is not null)
                    {
                        // Drivers are copied only when the service reports a current driver, so an
                        // unknown driver does not wipe the existing list; colours are copied in
                        // every case.
                        if (cvm.CurrentCarDriverId > 0)
                        {
                            vmCar.Drivers = cvm.Drivers;
                            vmCar.CurrentCarDriverId = cvm.CurrentCarDriverId;
                        }
                        vmCar.Color = cvm.Color;
                        vmCar.LocalColor = cvm.LocalColor;
                        vmCar.ForeColor = cvm.ForeColor;
                    }

                    var item = _carItems?.FirstOrDefault(x => x.CarId == car.Id);
                    if (item is not null)
                    {
                        item.ApplyColors(colors);
                        // Update the row's driver short name from the car's current driver
                        if (cvm.CurrentCarDriverId > 0)
                        {
                            var newDriver = cvm.Drivers?.FirstOrDefault(d => d.Id == cvm.CurrentCarDriverId);
                            // The row's short name changes only when the current driver is found
                            // in the car's driver list.
                            if (newDriver != null) item.DriverShortName = newDriver.ShortName;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.Warn("Scheduler cars - Error Update : " + ex.Message); }
            finally { _isSyncing = false; }
        }

        private void OnCalculationsAvailable(List<object>? calcResults)
        {
            if (calcResults == null || IsInitializing) return;

            var ccs = new List<long>();
            for (int i = 0; i < calcResults.Count; i++)
            {
                // Each argument is expected to be a sequence of car ids; anything else is skipped.
                if (calcResults[i] is not IEnumerable<long> cc) continue;
                ccs.AddRange(cc);
            }

            long sessionId = _srvContextSelector.CurrentSessionId;
            // Rows are replaced below, so the scroll offset is saved here and restored in finally,
            // even when an id throws.
            View.MemorizeVerticalScroll();

            try
            {
                for (int i = 0; i < ccs.Count; i++)
                {
                    long carId = ccs[i];
                    // long.MinValue is handled as a request covering every car; other ids of zero
                    // or less are skipped.
                    if (carId <= 0 && carId != long.MinValue) continue;
                    if (!IsInitializing)
                    {
                        try
                        {
                            if (carId == long.MinValue)
                            {
                                var cIds = this._srvCalculation.CalculResultByCarManager.GetCarIds();
                                // When no car has a result and the clock reads below 10000, rows
                                // are emptied and the rest of this batch is abandoned by the
                                // return.
                                if (cIds.IsNullOrEmpty() && this._srvRaceTime.RaceTimeViewModel.ClockTimeMilliseconds < 10000)
                                {
                                    ClearSchedulerItems(); return;
                                }
                                // Recursing with the real ids rebuilds each car's row; the rank
                                // order is applied afterwards, and the loop then moves on to the
                                // next id.
                                if (!cIds.IsNullOrEmpty()) { OnCalculationsAvailable(new List<object>() { cIds }); ApplyRaceResultOrder(); } else ClearSchedulerItems();
                                continue;
                            }

                            var carItem = _carItems.FirstOrDefault(x => x.CarId == carId);
                            var calcRslt = this._srvCalculation.CalculResultByCarManager.GetValue(carId);
                            if (calcRslt != null || IsInitializing)
                            {
                                // Synchronize the driver to the one in the actual piloting stint
                                if (calcRslt != null && !calcRslt.StintResults.IsNullOrEmpty())
                                {
                                    // Get the driver who is actually driving right now
                                    foreach (var stintResult in calcRslt.StintResults)
                                    {
                                        // The first current stint with a driver sets the car's
                                        // current driver, under _isSyncing, so the change cannot
                                        // alter the selection.
                                        if (stintResult.IsCurrentStint && stintResult.DriverId is not null)
                                        {
                                            try
                                            {
                                                _isSyncing = true;
                                                foreach (var carVm in _cars.ToArray())
                                                {
                                                    if (carVm is not null && carVm.Id == calcRslt.CarId)
                                                    {
                                                        carVm.CurrentCarDriverId = (long)stintResult.DriverId;
                                                        break;
                                                    }
                                                }
                                            }
                                            finally { _isSyncing = false; }
                                            break; // Stop loop once driver is found
                                        }
                                    }
                                }
                            }

                            // Initialization may have started while this batch was being
                            // processed; the remaining ids are then abandoned.
                            if (IsInitializing) return;

                            // Driver syncing applies to every car, but only selected cars get a
                            // row built.
                            if (!_selectedCarIds.Contains(carId)) continue;

                            // Find existing CarItem or create it
                            var currentCarItem = carItem;
                            // A selected car without a row gets a freshly built row appended at
                            // the end; existing rows are rebuilt below.
                            if (currentCarItem is null)
                            {
                                if (!IsInitializing)
                                    AddCarItem(carId);
                                UpdateRaceDuration();
                                continue;
                            }
                            double timeScale = SchedulerHelpers.TimeScaleToMilliseconds(TimeScale);
                            double rowAvailableSize = TimeScaleWidth;
                            var graphData = _srvRaceStatistics.CreateCarItem(carId, _syncContext, _schedulerOptions, out double carRacetimeOffset, _rowHeight);
                            // An empty result empties the existing row in place instead of
                            // removing it, so the car stays visible in its position.
                            if (graphData is null || graphData.SchedulerItems.IsNullOrEmpty())
                            {
                                currentCarItem.SchedulerItems?.Clear();
                                currentCarItem.CarSummary?.ResetSummaryData();
                                continue;
                            }


                            if (View?.ViewDispatcher is not null) graphData.SetDispatcherCascade(View.ViewDispatcher);

                            graphData.Refresh(timeScale, rowAvailableSize);


                            // Invoke waits until the UI thread has swapped the row, so
                            // UpdateRaceDuration below sees the new row.
                            View.ViewDispatcher.Invoke(() =>
                            {
                                // Preserve current sort order: replace the item in-place
                                // (stays at same CarItems index) rather than remove+add-at-end
                                int idx = CarItems?.IndexOf(currentCarItem) ?? -1;
                                if (idx >= 0)
                                    CarItems![idx] = graphData;
                                else
                                    CarItems?.Add(graphData);
                            });
                            UpdateRaceDuration();
                        }
                        catch (Exception ex) { Logger.Warn("Scheduler Lap - Error while updating : " + ex.Message); }
                    }
                }
            }
            finally { View?.RestoreVerticalScroll(); }
        }
        private void ApplyRaceResultOrder()
        {
            if (_orderByRaceResult)
            {
                var ranked = new SortedList<int, long>();
                foreach (var id in _selectedCarIds)
                {
                    var result = _srvCalculation.CalculResultByCarManager.GetCalculationResult(id);
                    if (result?.RankResult != null)
                        ranked.Add(result.RankResult.Rank, id);
                }

                // Rows are reordered only when every selected car has a rank; otherwise the
                // current order stays.
                if (ranked.Count == _selectedCarIds.Count)
                {
                    bool needsReorder = false;
                    int index = 0;
                    foreach (var item in CarItems!.ToArray())
                    {
                        // IndexOfValue gives the car's position in rank order. With ranks 1→12,
                        // 2→7 and 3→3 and rows 7, 12, 3, the first row sits at index 0 but has
                        // rank position 1, so a reorder is needed.
                        if (ranked.IndexOfValue(item.CarId) != index) { needsReorder = true; break; }
                        index++;
                    }

                    if (needsReorder)
                    {
                        try
                        {
                            // The moves are bracketed by BeginUpdate and EndUpdate and followed by
                            // a single ResetBindings.
                            _carItems.BeginUpdate();
                            int pos = 0;
                            foreach (var kvp in ranked)
                            {
                                var carItem = CarItems.FirstOrDefault(ci => ci.CarId == kvp.Value);
                                if (carItem != null)
                                {
                                    // Removing a car and inserting it at pos puts it in rank
                                    // position; a ranked car without a row is skipped and uses no
                                    // position.
                                    CarItems.Remove(carItem);
                                    CarItems.Insert(pos, carItem);
                                    pos++;
                                }
                            }
                        }
                        finally
                        {
                            _carItems.EndUpdate();
                            _carItems.ResetBindings();
                        }
                    }
                }
            }
            
        }

        private void ClearSchedulerItems()
        {
            // Clear all scheduler items when no calculations are available yet.
            // Preserve CarItems so cars remain visible with current sort order.
            if (_carItems == null) return;
            foreach (var carItem in CarItems)
            {
                if (carItem is null) continue;
                carItem.SchedulerItems?.Clear();
                carItem.CarSummary?.ResetSummaryData();
            }
        }

        private List<long> GetOrderedSelectedCarIds()
        {
            if (_selectedCarIds == null) return new List<long>();
            List<long> lstCarIds = new List<long>();

            // Sélection des voitures utilisée pour la synchro (ordre inclus)
            string[] cars = _useGlobalCarSelection ? _globalCarSelection! : _localCarSelection!;

            // Without a saved order, the selection list itself is returned, not a copy.
            if (cars.IsNullOrEmpty())
                return _selectedCarIds;

            // Ajout de chaque voiture sélectionnée dans l'ordre
            foreach (var carRow in cars)
            {
                // Saved numbers are resolved for the current event; numbers that are unknown or
                // not selected are dropped.
                var car = _srvCarDriver.CarMng.GetCarByEventAndCarNumber(_srvContextSelector.CurrentEventId, carRow);
                if (car != null && _selectedCarIds.Contains(car.Id)) lstCarIds.Add(car.Id);
            }

            // Ajout des voitures restantes
            long[] remainingCar = _selectedCarIds.Except(lstCarIds).ToArray();
            if (!remainingCar.IsNullOrEmpty()) lstCarIds.AddRange(remainingCar);
            return lstCarIds;
        }
        private void SyncCarItemsWithSelection()
        {
            try
            {
                if (_isSyncing) return; // évite que la synchro écrase l'ordre perso local pendant un drag-drop

                var calcBySelectedCar = GetOrderedSelectedCarIds();
                // The snapshot is taken before adding. New rows are appended, so the indices of
                // the old rows stay valid for the removal loop.
                var carItems = CarItems?.ToArray();

                // Add missing items first, at the end
                for (var c = 0; c < calcBySelectedCar.Count; c++)
                {
                    var calcCarId = calcBySelectedCar[c];
                    // Missing cars are appended in the ordered selection sequence; rows that
                    // already exist keep their place, so this never reorders them.
                    if (carItems?.FirstOrDefault(x => x.CarId == calcCarId) == null) 
                        AddCarItem(calcCarId);
                }

                // Remove items not in selection AFTER adding
                if (carItems is not null)
                    for (int i = carItems.Length - 1; i >= 0; i--)
                        if (!calcBySelectedCar.Contains(carItems[i].CarId))
                            CarItems!.RemoveAt(i);

                UpdateRaceDuration();
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - bxe Error : " + ex.Message); }
        }
        private void UpdateRaceDuration()
        {
            // Scheduler item end times are in milliseconds, RaceDuration is in seconds.
            if (CarItems is null) return;
            // The duration has a floor of one second. A last item ending at 5400000 gives 5400
            // seconds.
            var newRd = 1.0;
            foreach (var ci in CarItems)
            {
                var lastSi = ci.SchedulerItems?.LastOrDefault();
                if (lastSi is not null && (lastSi.EndTime) / 1000.0 > newRd)
                    newRd = lastSi.EndTime / 1000.0;
            }
            // The property is assigned only on change, which notifies the view and moves the
            // marker.
            if (newRd != _raceDuration) RaceDuration = newRd;
        }

        /// <summary>
        /// Returns the race-time offset and the new row, or (0, null) when the service builds no
        /// row or the refresh throws.
        /// </summary>
        private (double offset, CarItem? item) AddCarItem(long carId)
        {
            double rowAvailableSize = TimeScaleWidth;
            var graph = _srvRaceStatistics.CreateCarItem(carId, _syncContext, _schedulerOptions, out double offset, _rowHeight);
            if (graph is null) return (0, null);

            try
            {
                // The dispatcher is set before Refresh, so the row and its children are bound to
                // the view dispatcher before they are laid out.
                if (View?.ViewDispatcher is not null) graph.SetDispatcherCascade(View.ViewDispatcher);
                double timeScale = SchedulerHelpers.TimeScaleToMilliseconds(TimeScale);
                graph.Refresh(timeScale, rowAvailableSize);
                CarItems.Add(graph);
                return (offset, graph);
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - lap time error " + ex.Message); }
            return (0, null);
        }
        private void LoadFlags()
        {
            // All flags from session start to current race time
            try
            {
                var data = _srvRaceItem.GetAllFlags(_srvContextSelector.CurrentSessionId, -1, false);
                if (data is null) return;

                // The rebuild raises no ListChanged events of its own, and they are switched back
                // on in finally, even if building a flag throws.
                _flagItems.RaiseListChangedEvents = false;
                try
                {
                    _flagItems.Clear();
                    foreach (var rslt in data)
                    {
                        var fi = CreateFlagItem(rslt);
                        if (fi is not null)
                        {
                            fi.InvalidateDisplayWidth(SchedulerHelpers.TimeScaleToMilliseconds(TimeScale), TimeScaleWidth);
                            _flagItems.Add(fi);
                        }
                    }
                }
                finally { _flagItems.RaiseListChangedEvents = true; }
            }
            catch (Exception ex) { Logger.Warn(GetType().Name + " - bxg error : " + ex.Message); }
        }

        private FlagItem? CreateFlagItem(LorroRix.Client.ObjectData.ViewModel.RaceItemViewModel vm)
        {
            if (vm is null) return null;
            Color color = Colors.Transparent;

            switch (vm.ItemType)
            {
                case LorroRix.StaticData.ItemType.YellowFlag:
                case LorroRix.StaticData.ItemType.SlowZone:
                case LorroRix.StaticData.ItemType.Code60:
                case LorroRix.StaticData.ItemType.FullCourseYellow: color = Colors.Yellow; break;
                case LorroRix.StaticData.ItemType.SafetyCar:
                case LorroRix.StaticData.ItemType.VirtualSafetyCar: color = Colors.Orange; break;
                case LorroRix.StaticData.ItemType.RedFlag: color = Colors.Red; break;
                case LorroRix.StaticData.ItemType.GreenFlag: color = Colors.Transparent; break;
                default: break;
            }

            var fi = new FlagItem();
            // BeginUpdate and EndUpdate bracket the property writes, so they are applied as one
            // group.
            fi.BeginUpdate();
            fi.Id = vm.Id;
            fi.StartTime = vm.RaceTime;
            fi.Caption = vm.Name;
            fi.IsVisible = true;
            // Without ValueDouble the flag has zero length at its start; RefreshRacetimePosition
            // later stretches the last flag to the current race time.
            fi.EndTime = vm.ValueDouble ?? vm.RaceTime;
            // The WPF Color.ToString gives the #AARRGGBB text form.
            fi.Color = color.ToString();
            fi.EndUpdate();
            return fi;
        }
        private void LoadSelectedCars()
        {
            var eventId = this._srvContextSelector.CurrentEventId;
            var calcBySelectedCar = new List<object>();

            // Global mode: saved global order, then cars shown in graph (checkbox state)
            // Local mode: saved local order
            if (_useGlobalCarSelection)
            {
                var lstCsel = this._srvCarSelection.GetAllCarSelectionByEvent(eventId);
                if (lstCsel != null)
                {
                    // Global mode: restore cars in the saved global order.
                    // Filter by current car selections so stale entries are ignored.
                    if (_globalCarSelection != null)
                    {
                        foreach (var carRow in _globalCarSelection)
                        {
                            var found = lstCsel.FirstOrDefault(x => x.CarNumber == carRow);
                            // Contains on a list of objects compares boxed longs by value, so a
                            // car listed twice in the saved order is added once.
                            if (found != null && !calcBySelectedCar.Contains(found.CarId))
                                calcBySelectedCar.Add(found.CarId);
                        }
                    }

                    // Fill in cars from ShowInGraph that did not appear in the saved order
                    foreach (var carItem in lstCsel)
                        if (carItem.ShowInGraph && !calcBySelectedCar.Contains(carItem.CarId))
                            calcBySelectedCar.Add(carItem.CarId);
                }
            }
            else if (_localCarSelection != null)
            {
                // Local mode: the local order is the only source
                foreach (var carRow in _localCarSelection)
                {
                    // Local mode takes every number that resolves for the event; ShowInGraph plays
                    // no part.
                    var car = _srvCarDriver.CarMng.GetCarByEventAndCarNumber(eventId, carRow);
                    if (car != null) calcBySelectedCar.Add(car.Id);
                }
            }

            // Assigning through the property syncs the rows and stores the order; while _isSyncing
            // is set the assignment is dropped. When neither source applies, the empty list
            // removes every row.
            SelectedCars = calcBySelectedCar;
        }

        /// <summary>
        /// Synchronise les ShowInGraph persistés en CarSelection depuis la sélection courante.
        /// Utilisé pour reporter la sélection courante dans le mode global.
        /// </summary>
        private void SyncShowInGraph()
        {
            if (_useGlobalCarSelection && _selectedCarIds != null)
            {
                // Sync ShowInGraph from the current selection
                var selectedCarNumbers = new System.Collections.Generic.List<string>();
                foreach (var carId in _selectedCarIds)
                {
                    var car = _srvCarDriver.CarMng.GetValue(carId);
                    if (car != null) selectedCarNumbers.Add(car.CarNumber);
                }
                bool changed = false;
                var allSelections = _srvCarSelection.GetAllCarSelectionByEvent(_srvContextSelector.CurrentEventId).ToList();
                foreach (var sel in allSelections)
                {
                    // Only entries whose flag differs are changed, and the set is written back
                    // once, only when something changed.
                    if (selectedCarNumbers.Contains(sel.CarNumber) != sel.ShowInGraph)
                    {
                        sel.ShowInGraph = selectedCarNumbers.Contains(sel.CarNumber);
                        changed = true;
                    }
                }
                if (changed)
                {
                    // Selection changes raised while this write runs are ignored through
                    // _isSyncing.
                    try { _isSyncing = true; _srvCarSelection.SetCarSelection(allSelections); } finally { _isSyncing = false; }
                }
            }
        }
        private void RefreshRacetimePosition()
        {
            RacetimePosition = MillisecondsToPosition(_srvRaceTime.RaceTimeViewModel.ClockTimeMilliseconds);
            var lastFi = _flagItems.LastOrDefault();
            // The last flag is stretched to the current race-time filter unless the user is moving
            // the time cursor.
            if (lastFi is not null && !_srvRaceTime.RaceTimeViewModel.UserIsMoving)
            {
                lastFi.EndTime = _srvRaceTime.CurrentRaceTimeFilter;
                lastFi.InvalidateDisplayWidth(SchedulerHelpers.TimeScaleToMilliseconds(TimeScale), TimeScaleWidth);
            }
        }
        /// <summary>
        /// Converts milliseconds to display units: seconds times width, divided by the seconds of
        /// one scale span. At Minutes30 with width 200, 2700000 ms is 2700 s, which gives 2700 ×
        /// 200 / 1800 = 300.
        /// </summary>
        private double MillisecondsToPosition(double milliSec)
        {
            if (milliSec <= 0) return 0;
            milliSec /= 1000.0;
            // A scale not listed below keeps one second per span.
            double durationSecond = 1.0;
            switch (_timeScale)
            {
                case TimeScale.Hour: durationSecond = 1 * 3600.0; break;
                case TimeScale.Minutes30: durationSecond = 30.0 * 60.0; break;
                case TimeScale.Minutes15: durationSecond = 15.0 * 60.0; break;
                case TimeScale.Minutes10: durationSecond = 10.0 * 60.0; break;
                case TimeScale.Minutes5: durationSecond = 5.0 * 60.0; break;
                case TimeScale.Minutes2: durationSecond = 2.0 * 60.0; break;
                case TimeScale.Minutes1: durationSecond = 1.0 * 60.0; break;
            }
            return milliSec* _timeScaleWidth / durationSecond;
        }
        private void StoreCurrentCarOrder()
        {
            if (_useGlobalCarSelection)
            {
                // In rank mode the saved order is merged rather than replaced, so the saved
                // sequence is kept for cars that still have rows.
                if (_orderByRaceResult)
                    _globalCarSelection = MergeOrderWithCarItems(_globalCarSelection);
                else if (_srvContextSelector.CurrentSessionId > 0)
                {
                    _globalCarSelection = new string[CarItems.Count];
                    int i = 0;
                    foreach (var id in CarItems.ToArray())
                    {
                        if (!_globalCarSelection.Contains(id.CarNumber))
                            _globalCarSelection[i++] = id.CarNumber;
                    }
                }
            }
            else
            {
                if (_orderByRaceResult)
                    _localCarSelection = MergeOrderWithCarItems(_localCarSelection);
                else if (_srvContextSelector.CurrentSessionId > 0)
                {
                    _localCarSelection = new string[CarItems.Count];
                    int i = 0;
                    foreach (var id in CarItems.ToArray())
                    {
                        if (!_localCarSelection.Contains(id.CarNumber))
                            _localCarSelection[i++] = id.CarNumber;
                    }
                }
            }
        }
        /// <summary>
        /// toRemove collects row numbers missing from the saved order, and toAdd collects saved
        /// numbers without rows. The result lists the saved numbers that have rows, in saved order,
        /// then the unsaved row numbers. Saved "7","3","99" with rows 3, 12, 7 gives "7","3","12".
        /// </summary>
        private string[] MergeOrderWithCarItems(string[] r)
        {
            // A null or empty saved order is returned unchanged.
            if (r.IsNullOrEmpty()) return r;

            var toRemove = new List<string>();
            foreach (var si in CarItems)
            {
                if (r.Any(x => x == si.CarNumber) == false)
                    toRemove.Add(si.CarNumber);
            }

            var toAdd = new List<string>();
            foreach (var rrv in r)
            {
                if (CarItems.Any(x => x.CarNumber == rrv) == false)
                    toAdd.Add(rrv);
            }

            // The result is sized to the row count.
            var wRes = new string[CarItems.Count];
            int i = 0;
            foreach (var rrv in r)
            {
                if (!toAdd.Contains(rrv) && !wRes.Any(x => x == rrv))
                    wRes[i++] = rrv;
            }

            foreach (var ta in toRemove)
            {
                if (!wRes.Any(x => x == ta))
                    wRes[i++] = ta;
            }
            return wRes;
        }

        private void YieldToDispatcher()
        {
            // Queues an empty action on the view dispatcher and returns without waiting.
            View?.ViewDispatcher.InvokeAsync(() =>
            {
            });
        }

        private void RefreshVisibleOptionsAfterDialog()
        {
            RefreshVisibleOptions();
        }
        private void ExecuteRefresh(object parameter) => Refresh();
        private bool CanExecuteRefresh(object parameter) => !IsInitializing;
        private void ExecuteOpenOptions(object parameter)
        {
            // The live options object is passed to the dialog, and the row visibility refresh is
            // then posted to the view dispatcher.
            ViewManager.ShowDialog("DialogScheduler_OptionsVisible", _schedulerOptions, ViewManager?.MainPresenter?.ViewInterface);
            View?.ViewDispatcher.InvokeAsync(RefreshVisibleOptionsAfterDialog);
        }
        private void RefreshRacetimeFromDispatcher()
        {
            RefreshRacetimePosition();
        }
        private void ExecuteResetZoom(object parameter)
        {
            // Each setter recomputes the marker, so a reset recomputes it twice.
            TimeScale = TimeScale.Minutes30;
            TimeScaleWidth = 200;
        }
        private bool CanExecuteResetZoom(object parameter) => !IsInitializing;
        #endregion
    }
}
