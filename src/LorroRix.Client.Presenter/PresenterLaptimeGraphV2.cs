/*
 * Presenter for a lap-time chart that plots one series per selected car or driver and keeps it up
 * to date from live timing messages. The constructor maps each message name to a handler in
 * ProcessActions and subscribes to it. OnMvpMsgreceived puts those messages on the base class
 * queue, and each handler later receives a list of payload objects. Each handler keeps only the
 * items for the current session, the selected time type, the current selection and the selected
 * stints, then writes rows into the builder's per-series DataTables while holding
 * LockSyncDatatable, and raises _doAfterProcessLoopAction when something changed. Table building,
 * filtering, sorting and scaling are all delegated to _dataSourceBuilder, and BeginInitializing
 * prepares the sector, loop and segment guide lines on the view's dispatcher.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Newtonsoft.Json;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.Presenter.DataSource;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.ObjectData.ViewModel;
using static LorroRix.Client.Presenter.PresenterMsg;
using static System.FormattableString;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Adds time-type and stint selection, a default Y scale and incremental point updates to the
    /// shared car-graph presenter.
    /// </summary>
    public class PresenterLaptimeGraphV2 : PresenterBaseCarGraph<IViewLaptimeGraph, PresenterLaptimeGraphDataSource>
        , IPresenterLaptimeGraph
    {
        /// <summary>
        /// Supplies the event track used for the fallback Y scale and for counting sectors,
        /// segments and timing loops.
        /// </summary>
        private readonly IServiceTrack _srvTrack;
        /// <summary>
        /// Supplies the classes of the current event, whose LapTimeRef values set the default Y
        /// scale.
        /// </summary>
        private readonly IServiceClass _srvClass;

        public PresenterLaptimeGraphV2(IViewLaptimeGraph aView, IServiceTrack srvTrack,
            IServiceContextSelector srvCtx, IServiceTimes srvTimes,
            IServiceCarDriver srvCar, IServiceEventSession srvEventSession,
            IServiceCarSelection srvCarSelection, IServiceClass srvClass) : base(
                aView, srvCtx, srvTimes, srvCar,
                srvEventSession, srvCarSelection)
        {
            _srvTrack = srvTrack;
            _srvClass = srvClass;

            // The builder gets the same services as the base class, plus the track and class
            // services, so it can build the tables and answer the filter questions the handlers
            // ask it.
            _dataSourceBuilder.InitServices(aView, srvCtx, srvTimes, srvCar, 
                srvEventSession, srvCarSelection, srvTrack, srvClass);

            // Keys come in two forms, the nameof of a typed message and an MSG constant. Typed lap
            // added or deleted messages trigger a full refresh, and typed intermediate messages go
            // to the extrapolated-points check, while the MSG forms carry raw timing results.
            ProcessActions.Add(nameof(MsgLapAdded), DoRefresh);
            ProcessActions.Add(nameof(MsgLapDel), DoRefresh);
            ProcessActions.Add(nameof(MsgInterAdded), CheckAddExtraPointsToGraph);
            ProcessActions.Add(nameof(MsgInterPassAdded), CheckAddExtraPointsToGraph);
            ProcessActions.Add(MSG.InterAdded, AddInterTime);
            ProcessActions.Add(MSG.InterPassAdded, AddInterPassTime);
            ProcessActions.Add(MSG.LapAdded, AddLapTime);
            ProcessActions.Add(MSG.SpeedAcsAdd, AddSpeedAcTime);
            // MsgLapUsedOrUnused comes from the static import of PresenterMsg and is used directly
            // as the key.
            ProcessActions.Add(MsgLapUsedOrUnused, LapUsedOrUnused);

            // Each key registered above is subscribed here at normal priority. OnMvpMsgreceived
            // must also list a name for its message to be queued rather than passed to the base
            // class.
            SubscribeMvpMsg(nameof(MsgLapAdded), MsgPriority.Normal);
            SubscribeMvpMsg(nameof(MsgLapDel), MsgPriority.Normal);
            SubscribeMvpMsg(nameof(MsgInterAdded), MsgPriority.Normal);
            SubscribeMvpMsg(nameof(MsgInterPassAdded), MsgPriority.Normal);
            SubscribeMvpMsg(MSG.InterAdded, MsgPriority.Normal);
            SubscribeMvpMsg(MSG.InterPassAdded, MsgPriority.Normal);
            SubscribeMvpMsg(MSG.LapAdded, MsgPriority.Normal);
            SubscribeMvpMsg(MSG.SpeedAcsAdd, MsgPriority.Normal);
            SubscribeMvpMsg(MsgLapUsedOrUnused, MsgPriority.Normal);
        }

        /// <summary>
        /// Pairs of time-type enum value and display text, taken directly from the builder.
        /// </summary>
        public ObservableCollection<Tuple<Enum, string>> TimeTypes => _dataSourceBuilder.TimeTypes;

        /// <summary>
        /// Enum is boxed, so Equals compares both the enum type and the value. A TimeType and a
        /// SpeedType with the same number therefore count as different.
        /// </summary>
        public Enum SelectedTimeType
        {
            get => _dataSourceBuilder.SelectedTimeType;
            set
            {
                if (!Equals(_dataSourceBuilder.SelectedTimeType, value))
                {
                    _dataSourceBuilder.SelectedTimeType = value;
                    // While the view is restoring saved options, the value is stored without a
                    // refresh, so loading several options does not rebuild the chart once for each
                    // option.
                    if (!View.IsLoadingOptions)
                    {
                        CmdRefresh.Execute(null);
                    }
                    OnPropertyChanged();
                    // The title is rebuilt because GetGraphName depends on the selected time type.
                    SetGraphName();
                }
            }
        }

        /// <summary>
        /// Free-text stint selection, stored as given by the builder. Changing it refreshes like
        /// the time type does but leaves the title as it is.
        /// </summary>
        public string StintNumbers
        {
            get => _dataSourceBuilder.StintNumbers;
            set
            {
                if (_dataSourceBuilder.StintNumbers != value)
                {
                    _dataSourceBuilder.StintNumbers = value;
                    if (!View.IsLoadingOptions)
                    {
                        CmdRefresh.Execute(null);
                    }
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Timing and lap messages are not handled on the sender's call. They go on the queue and
        /// reach the handlers registered in the constructor. Any other message goes to the base
        /// class. Exceptions are logged and not rethrown, so a bad message never propagates back
        /// into the messaging layer.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MSG.InterAdded:
                    case MSG.InterPassAdded:
                    case MSG.LapAdded:
                    case MSG.LapDel:
                    case MSG.SpeedAcsAdd:
                    case nameof(MsgLapAdded):
                    case nameof(MsgLapDel):
                    case nameof(MsgInterAdded):
                    case nameof(MsgInterPassAdded):
                    case MsgLapUsedOrUnused:
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                    default:
                        base.OnMvpMsgreceived(message, args);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(GetType().Name + ".OnMvpMsgreceived : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Y range from the fastest and slowest class reference lap time, with a 2%
        /// margin on each side. If there are no classes, the track lap time is used for both
        /// bounds. For example, references of 90000 and 100000 give 88200 and 102000. When neither
        /// source has a value, both bounds end up null.
        /// </summary>
        public void SetDefaultScale()
        {
            var lstClasses = _srvClass.GetAllclass(_srvCtxSelector.CurrentEventId);
            var limitsBest = lstClasses?.Min(x => x.LapTimeRef);
            var limitsWorst = lstClasses?.Max(x => x.LapTimeRef);

            var eventTrack = _srvTrack.GetEventTrack(_srvCtxSelector.CurrentEventId);

            // ??= only fills a bound that the class list left null, so class references take
            // priority over the track time.
            limitsBest ??= eventTrack?.TrackLaptime;
            limitsWorst ??= eventTrack?.TrackLaptime;

            double? bestWithMargin = limitsBest * 0.98;
            double? worstWithMargin = limitsWorst * 1.02;

            // Both bounds are cleared before either new value is assigned, so neither new bound is
            // ever set while the other still holds its old value.
            View.YAxisMinScale = null;
            View.YAxisMaxScale = null;

            View.YAxisMinScale = bestWithMargin;
            View.YAxisMaxScale = worstWithMargin;
        }

        /// <summary>
        /// Runs the base initialization first and then rebuilds the extra guide lines. Each view
        /// call goes through ViewDispatcher.Invoke, so it runs synchronously on the view's thread
        /// before the next step starts.
        /// </summary>
        protected override void BeginInitializing()
        {
            base.BeginInitializing();
            int counterSectors = 0;
            int counterSegments = 0;

            // Old sector, loop and segment lines are removed first, so a re-initialization does
            // not stack new lines on top of old ones.
            View.ViewDispatcher.Invoke(() => View.DestroyingExtraLines());
            var eventTrack = _srvTrack.GetEventTrack(_srvCtxSelector.CurrentEventId);
            counterSectors = eventTrack?.TrackSections.Count(x => x.IsUsed == true) ?? 0;
            // The number of used sections gets a floor of 4 and then one is added. For example, 3
            // used sections give 5 sector lines, 6 give 7, and no track at all gives 5.
            counterSectors = Math.Max(counterSectors, 4) + 1;
            View.ViewDispatcher.Invoke(() => View.AddSectors(counterSectors));

            if (eventTrack?.LoopsMapping != null)
            {
                // LoopsMapping holds a JSON array of LoopTimeInfo. Loop lines are added only when
                // the array has entries.
                LoopTimeInfo[] loops = JsonConvert.DeserializeObject<LoopTimeInfo[]>(eventTrack.LoopsMapping);
                if (!loops.IsNullOrEmpty())
                {
                    View.ViewDispatcher.Invoke(() => View.AddLoops(loops));
                }
            }

            counterSegments = eventTrack?.TrackSections.Count(x => x.Segmented == true) ?? 0;
            // The number of segmented sections has a floor of 5 with nothing added, so 2 segmented
            // sections still give 5 segment lines.
            counterSegments = Math.Max(counterSegments, 5);
            View.ViewDispatcher.Invoke(() => View.AddSegments(counterSegments));
        }

        /// <summary>
        /// If the builder throws while building the name, the failure is logged as a warning and a
        /// fixed generic title is shown instead.
        /// </summary>
        protected override void SetGraphName()
        {
            try
            {
                View?.SetTitle(_dataSourceBuilder.GetGraphName());
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".SetGraphName : " + ex.Message);
                View?.SetTitle("LapTimes Graph :");
            }
        }

        /// <summary>
        /// These template steps of the base class each forward to the builder, which owns the
        /// tables, the filters and the scales.
        /// </summary>
        protected override DataTable CreateDataTable(string name)
        {
            return _dataSourceBuilder.CreateDataTable(name);
        }

        protected override void SetData()
        {
            _dataSourceBuilder.SetData();
        }

        protected override void SetScales()
        {
            _dataSourceBuilder.SetScales();
        }

        protected override void SortData()
        {
            _dataSourceBuilder.SortData();
        }

        protected override void FilterData()
        {
            _dataSourceBuilder.FilterData();
        }

        /// <summary>
        /// The chart is redrawn only when the builder reports that loading the selection changed
        /// something.
        /// </summary>
        protected override void LoadSelectedData()
        {
            bool mustRefresh = _dataSourceBuilder.LoadSelectedData();
            if (mustRefresh)
            {
                View.RefreshChart();
            }
        }

        /// <summary>
        /// Adds intermediate-time points for the batch. It does nothing unless the selected time
        /// type is an intermediate type and the batch holds at least one payload.
        /// </summary>
        private void AddInterTime(List<object> dataInterTime)
        {
            if (!_dataSourceBuilder.IsSelectedTimeTypeInter() || dataInterTime.IsNullOrEmpty())
            {
                return;
            }

            List<InterTime> interTimes = new List<InterTime>();
            // Only WcfMsgSetInterTimes.Results payloads contribute, and their InterTimes are
            // merged into a single list. Other payload types are ignored.
            foreach (var item in dataInterTime)
            {
                if (item is WcfMsgSetInterTimes.Results results)
                {
                    if (!results.InterTimes.IsNullOrEmpty())
                    {
                        interTimes.AddRange(results.InterTimes);
                    }
                }
            }

            bool addInter = false;
            // The lock keeps these row additions from interleaving with any other code that locks
            // LockSyncDatatable while working on the tables.
            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                var mystint = _dataSourceBuilder.IsStintNumberSelectionEnabled();
                // The lap list is fetched only when it is needed, either to map a car lap to its
                // driver in drivers mode or to find the lap's stint.
                var driverLaps = DriversMode || mystint ? _srvTimes.DataLaps : null;

                List<long> currentSelectionIds = _dataSourceBuilder.GetCurrentSelectionIds();
                foreach (var item in interTimes)
                {
                    // Results from another session or of a different time type than the one
                    // plotted are skipped.
                    if (item.SessionId != _dataSourceBuilder.CurrentSessionId || !Equals(
                        _dataSourceBuilder.SelectedTimeType, item.TimeType))
                    {
                        continue;
                    }

                    // The lap is matched on lap number and car id.
                    LaptimeViewModel vm = driverLaps?.FirstOrDefault(x => x.LapNumber == item.LapNumber && x.CarId == item.CarId);
                    long carIdOrDriver = 0;
                    // In drivers mode the series id comes from the matched lap. If no lap matches,
                    // the id stays 0 and the item is skipped by the check below.
                    if (DriversMode)
                    {
                        if (vm != null) carIdOrDriver = vm.DriverId;
                    }
                    else
                    {
                        carIdOrDriver = item.CarId;
                    }

                    if (carIdOrDriver <= 0 || !currentSelectionIds.Contains(carIdOrDriver))
                    {
                        continue;
                    }

                    // A selected id the builder still treats as new makes the method return. The
                    // rest of the batch is dropped, and the flag is not raised even if earlier
                    // items were added.
                    if (_dataSourceBuilder.IsNewCarOrDriver(carIdOrDriver))
                    {
                        return;
                    }

                    // The stint filter applies only when the lap was found. An intermediate whose
                    // lap is not yet known passes through.
                    if (mystint)
                    {
                        if (vm != null)
                        {
                            if (!_dataSourceBuilder.IsSelectedStintNumber(vm.StintNumber))
                            {
                                continue;
                            }
                        }
                    }

                    // The builder turns lap number, race time, passing time and the intermediate
                    // value into the X argument and Y value for the current axis setup.
                    _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.IntermediaryTime, out object arg, out object val);
                    _dataSourceBuilder.AddData(carIdOrDriver, item.LapNumber, arg, val);
                    addInter = true;
                }

                if(addInter)
                {
                    // Raised with Interlocked.Exchange only when at least one point was added, so
                    // a batch with nothing to plot leaves the flag untouched.
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
        }

        /// <summary>
        /// Same flow as AddInterTime, for intermediate passing times. It runs only when the
        /// selected TimeType lies between L1 and L49 inclusive.
        /// </summary>
        private void AddInterPassTime(List<object> dataInterPassTime)
        {
            var curtime = (TimeType)_dataSourceBuilder.SelectedTimeType;
            // A selected type outside L1 to L49, or an empty batch, makes the method return before
            // any parsing or locking.
            if (curtime < TimeType.L1 || curtime > TimeType.L49 || dataInterPassTime.IsNullOrEmpty())
            {
                return;
            }

            List<InterTime> interPassTimes = new List<InterTime>();
            foreach (object obj in dataInterPassTime)
            {
                if (obj is WcfMsgSetInterTimes.Results results)
                {
                    if (!results.InterTimes.IsNullOrEmpty())
                    {
                        interPassTimes.AddRange(results.InterTimes);
                    }
                }
            }

            bool addInter = false;
            // From here on the steps match AddInterTime: filter by session and type, resolve the
            // id, check the selection and the new-id rule, apply the stint filter, then add the
            // point.
            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                var mystint = _dataSourceBuilder.IsStintNumberSelectionEnabled();
                var driverLaps = DriversMode || mystint ? _srvTimes.DataLaps : null;

                List<long> currentSelectionIds = _dataSourceBuilder.GetCurrentSelectionIds();
                foreach (var item in interPassTimes)
                {
                    if (item.SessionId != _dataSourceBuilder.CurrentSessionId || !Equals(
                        _dataSourceBuilder.SelectedTimeType, item.TimeType))
                    {
                        continue;
                    }

                    LaptimeViewModel vm = driverLaps?.FirstOrDefault(x => x.LapNumber == item.LapNumber && x.CarId == item.CarId);
                    long carIdOrDriver = 0;
                    if (DriversMode)
                    {
                        if (vm != null) carIdOrDriver = vm.DriverId;
                    }
                    else
                    {
                        carIdOrDriver = item.CarId;
                    }

                    if (carIdOrDriver <= 0 || !currentSelectionIds.Contains(carIdOrDriver))
                    {
                        continue;
                    }

                    // As in AddInterTime, a new id ends the whole batch, not just this item.
                    if (_dataSourceBuilder.IsNewCarOrDriver(carIdOrDriver))
                    {
                        return;
                    }

                    if (mystint)
                    {
                        if (vm != null)
                        {
                            if (!_dataSourceBuilder.IsSelectedStintNumber(vm.StintNumber))
                            {
                                continue;
                            }
                        }
                    }

                    _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.IntermediaryTime, out object arg, out object val);
                    _dataSourceBuilder.AddData(carIdOrDriver, item.LapNumber, arg, val);
                    addInter = true;
                }

                if(addInter)
                {
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
        }

        /// <summary>
        /// Each payload is a (car id, used) pair. For each pair whose car id has a table, the
        /// method scans the lap list for the first lap of that car in the selection with no
        /// LastLaptime. It then adds that lap's point when used is true, or deletes its row when
        /// used is false.
        /// </summary>
        private void LapUsedOrUnused(List<object> lapTimes)
        {
            List<(long, bool)> lstLaps = new List<(long, bool)>();
            // Each payload is cast to the tuple type by the foreach. The items are copied first so
            // the loop under the lock works on a plain list.
            foreach ((long, bool) lap in lapTimes)
            {
                lstLaps.Add(lap);
            }

            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                bool addLap = false;
                var driverLaps = _srvTimes.DataLaps;
                var carIds = _dataSourceBuilder.GetCurrentSelectionIds();

                foreach ((long, bool) value in lstLaps)
                {
                    // Pairs whose car id has no table are skipped.
                    if (!_dataSourceBuilder.DataTables.TryGetValue(value.Item1, out DataTable? dataTable))
                    {
                        continue;
                    }

                    if (dataTable?.Columns != null && driverLaps != null)
                    {
                        for (int i = 0; i < driverLaps.Count; i++)
                        {
                            LaptimeViewModel model = driverLaps[i];
                            long carIdOrDriver = DriversMode ? model.DriverId : model.CarId;
                            // Laps of other cars, or laps outside the current selection, are
                            // passed over.
                            if (!carIds.Contains(carIdOrDriver) || model.CarId != value.Item1)
                            {
                                continue;
                            }

                            // Only a lap without LastLaptime is acted on. After it, the final
                            // break ends the scan for this pair, so at most one lap is changed per
                            // pair.
                            if (!model.LastLaptime.HasValue)
                            {
                                _dataSourceBuilder.GetArgumentAndValue(model, out object arg, out object val);
                                if (value.Item2)
                                {
                                    if (!_dataSourceBuilder.IsSelectedStintNumber(model.StintNumber))
                                    {
                                        // If the lap is in an unselected stint, the scan ends for
                                        // this pair with nothing added.
                                        break;
                                    }

                                    _dataSourceBuilder.AddData(carIdOrDriver, model.LapNumber, arg, val);
                                    addLap = true;
                                }
                                else
                                {
                                    // To mark a lap unused, its row is found by lap number and
                                    // deleted. If there is no row, the scan ends with nothing
                                    // changed.
                                    DataRow row = _dataSourceBuilder.FindRow(dataTable, LaptimeGraphDataSource.ColumnNameLapNumber, model.LapNumber);
                                    if (row == null) break;

                                    // Suppression du point
                                    row.Delete();
                                    addLap = true;
                                }

                                break;
                            }
                        }
                    }
                }
                // The flag is raised only if a point was added or a row deleted.
                if(addLap)
                {
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
        }

        /// <summary>
        /// Applies full lap times, only while the selected type is TimeType.FL. Used laps are
        /// added, unused laps have their row removed, and laps in progress or entering the pits get
        /// an extra marker. Driver short names in the legend are also refreshed.
        /// </summary>
        private void AddLapTime(List<object> dataLapTime)
        {
            if (dataLapTime.IsNullOrEmpty())
            {
                return;
            }
            if (!Equals(_dataSourceBuilder.SelectedTimeType, TimeType.FL))
            {
                return;
            }
            // Only WcfMsgSetLapTimes.Results payloads contribute their LapTimes.
            List<LapTime> lapTimes = new List<LapTime>();
            foreach (object item in dataLapTime)
            {
                if (item is WcfMsgSetLapTimes.Results results)
                {
                    if (!results.LapTimes.IsNullOrEmpty())
                    {
                        lapTimes.AddRange(results.LapTimes);
                    }
                }
            }
            // Ids whose short name changed are collected under the lock, and the legend is updated
            // only after the lock is released.
            List<long> fixCarId = new List<long>();
            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                var mystint = _dataSourceBuilder.IsStintNumberSelectionEnabled();
                // Here the lap list is needed only for the stint lookup, because the driver id
                // comes with each lap time.
                var driverLaps = mystint ? _srvTimes.DataLaps : null;

                List<long> currentSelectionIds = _dataSourceBuilder.GetCurrentSelectionIds();

                bool changed = false;

                foreach (var item in lapTimes)
                {
                    if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                    {
                        continue;
                    }

                    // Contournement à la récente décision d'envoyer un message LaptimeUpdated
                    // pour les tours sans laptime
                    long carIdOrDriver = DriversMode ? item.DriverId ?? -1 : item.CarId;
                    // In drivers mode a lap time without DriverId maps to -1, so it fails this
                    // check and is skipped.
                    if (carIdOrDriver <= 0 || !currentSelectionIds.Contains(carIdOrDriver))
                    {
                        continue;
                    }

                    // As in the other handlers, a new id stops the whole batch, and changes made
                    // so far are not flagged.
                    if (_dataSourceBuilder.IsNewCarOrDriver(carIdOrDriver))
                    {
                        // Ne devrai jamais se produire lors d'un message externe
                        return;
                    }

                    if (mystint)
                    {
                        LaptimeViewModel vm = driverLaps?.FirstOrDefault(x => x.LapNumber == item.LapNumber && x.CarId == item.CarId);
                        if (vm != null)
                        {
                            if (!_dataSourceBuilder.IsSelectedStintNumber(vm.StintNumber))
                            {
                                continue;
                            }
                        }
                    }

                    _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.Laptime, out object arg, out object val);

                    // The row is looked up before the used/unused decision, and it is used only to
                    // delete the point of an unused lap.
                    _dataSourceBuilder.DataTables.TryGetValue(carIdOrDriver, out DataTable dataTable);
                    DataRow row = _dataSourceBuilder.FindRow(dataTable, LaptimeGraphDataSource.ColumnNameLapNumber, item.LapNumber);

                    if (item.IsUsed)
                    {
                        _dataSourceBuilder.AddData(carIdOrDriver, item.LapNumber, arg, val);
                        changed = true;
                    }
                    else
                    {
                        // An unused lap with no existing row changes nothing.
                        if (row != null && !item.IsUsed)
                        {
                            // Suppression du point
                            row.Delete();
                            changed = true;
                        }
                    }

                    // In-progress, in and out-in laps get an extra row keyed by the negated lap
                    // number with a null value. Lap 12, for example, gets a row at -12, so it
                    // never clashes with the lap's own point. The marker is skipped when the X
                    // axis is race time or sector.
                    if (item.LapType == LapType.InProgress || item.LapType == LapType.In || item.LapType == LapType.Out_In)
                    {
                        if (!(_dataSourceBuilder.SelectedXAxisType == AxisType.RaceTime || _dataSourceBuilder.SelectedXAxisType == AxisType.Sector))
                        {
                            _dataSourceBuilder.AddData(carIdOrDriver, -item.LapNumber, arg, null);
                            changed = true;
                        }
                    }

                    // Set ShortName to screen
                    if (CarViewModel.UseShortNameDisplayOption)
                    {
                        // The short name is copied to the series model only when it is non-blank
                        // and differs from the current one. Only then is the id queued for a
                        // legend update.
                        if (item.DriverId != null)
                        {
                            Driver driver = _srvCar.DriverMng.GetDriver((long)item.DriverId);
                            GraphCarDriverViewModel model = _dataSourceBuilder.CarsOrDrivers.FirstOrDefault(x => x.Id == carIdOrDriver);
                            if (!string.IsNullOrWhiteSpace(driver?.ShortName) && model != null)
                            {
                                if (model.DriverShortName != driver.ShortName)
                                {
                                    model.DriverShortName = driver.ShortName;
                                    fixCarId.Add(carIdOrDriver);
                                }
                            }
                        }
                    }
                }
                if (changed)
                {
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
            
            // The legend is updated for changed ids only, and only once per batch.
            if(fixCarId.Count > 0)
            {
                View.UpdateLegend(fixCarId);
            }
        }

        /// <summary>
        /// Adds speed points. It does nothing unless the selected time type is a speed type.
        /// </summary>
        private void AddSpeedAcTime(List<object> dataSpeedAc)
        {
            if (!_dataSourceBuilder.IsSelectedTimeTypeSpeed())
            {
                return;
            }

            List<SpeedAc> speedAcTimes = new List<SpeedAc>();
            foreach (var item in dataSpeedAc)
            {
                // Only WcfMsgSetSpeedAcs.Results payloads contribute their SpeedAcs.
                if (item is WcfMsgSetSpeedAcs.Results results)
                {
                    if (!results.SpeedAcs.IsNullOrEmpty())
                    {
                        speedAcTimes.AddRange(results.SpeedAcs);
                    }
                }
            }

            bool addSpeed = false;
            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                var mystint = _dataSourceBuilder.IsStintNumberSelectionEnabled();
                var driverLaps = DriversMode || mystint ? _srvTimes.DataLaps : null;

                List<long> currentSelectionIds = _dataSourceBuilder.GetCurrentSelectionIds();
                foreach (var item in speedAcTimes)
                {
                    // A speed item matches the selection when its SpeedAcType number plus 1000,
                    // read as a SpeedType, equals the selected type. For example, SpeedAcType 2
                    // matches SpeedType 1002.
                    if (item.SessionId != _dataSourceBuilder.CurrentSessionId || !Equals(
                        _dataSourceBuilder.SelectedTimeType, (SpeedType)((int)item.SpeedAcType + 1000)))
                    {
                        continue;
                    }

                    LaptimeViewModel vm = driverLaps?.FirstOrDefault(x => x.LapNumber == item.LapNumber && x.CarId == item.CarId);
                    long carIdOrDriver = 0;
                    if (DriversMode)
                    {
                        if (vm != null) carIdOrDriver = vm.DriverId;
                    }
                    else
                    {
                        carIdOrDriver = item.CarId;
                    }

                    if (carIdOrDriver <= 0 || !currentSelectionIds.Contains(carIdOrDriver))
                    {
                        continue;
                    }

                    // A new id ends the batch here too.
                    if (_dataSourceBuilder.IsNewCarOrDriver(carIdOrDriver))
                    {
                        return;
                    }

                    if (mystint)
                    {
                        if (vm != null)
                        {
                            if (!_dataSourceBuilder.IsSelectedStintNumber(vm.StintNumber))
                            {
                                continue;
                            }
                        }
                    }

                    // SpeedAcInfo, converted to double, is the plotted value in place of a time.
                    _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, (double)item.SpeedAcInfo, out object arg, out object val);
                    _dataSourceBuilder.AddData(carIdOrDriver, item.LapNumber, arg, val);
                    addSpeed = true;
                }

                if(addSpeed)
                {
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
        }

        /// <summary>
        /// Adds points built from lap view models carried by typed intermediate messages. It runs
        /// only when extrapolated points are shown, the selected type is FL and the batch is not
        /// empty.
        /// </summary>
        private void CheckAddExtraPointsToGraph(List<object> dataAdd)
        {
            if (!_dataSourceBuilder.ShowExtrapolated || !Equals(_dataSourceBuilder.SelectedTimeType, TimeType.FL) || dataAdd.IsNullOrEmpty())
            {
                return;
            }

            List<LaptimeViewModel> data = new List<LaptimeViewModel>();
            foreach (object item in dataAdd)
            {
                // Only List<LaptimeViewModel> payloads are read, and only their normal,
                // in-progress, in and out-in laps are kept.
                if (item is List<LaptimeViewModel> lstLap)
                {
                    data.AddRange(lstLap.Where(x => x.LapType == LapType.Normal || x.LapType == LapType.InProgress || x.LapType == LapType.In || x.LapType == LapType.Out_In));
                }
            }

            lock (_dataSourceBuilder.LockSyncDatatable)
            {
                List<long> currentSelectionIds = _dataSourceBuilder.GetCurrentSelectionIds();

                bool changed = false;
                foreach (LaptimeViewModel m in data)
                {
                    if (m.SessionId != _dataSourceBuilder.CurrentSessionId)
                    {
                        continue;
                    }

                    long carIdOrDriver = DriversMode ? m.DriverId : m.CarId;
                    // There is no positive-id check here, so an id is skipped only when it is not
                    // in the current selection.
                    if (!currentSelectionIds.Contains(carIdOrDriver))
                    {
                        continue;
                    }

                    // As with the other handlers, a new id ends the whole batch.
                    if (_dataSourceBuilder.IsNewCarOrDriver(carIdOrDriver))
                    {
                        // Possible à la suite d'un msg de RaceData, les DataLaps contiennent des éléments qui ne sont pas à ajouter ici
                        return;
                    }

                    // A lap needs a race time, a passing time and a last lap time, and it must be
                    // in a selected stint. Otherwise no point can be built for it.
                    if (m.Racetime == null || m.PassingTime == null || m.LastLaptime == null || !_dataSourceBuilder.IsSelectedStintNumber(m.StintNumber))
                    {
                        continue;
                    }

                    // LastLaptime is converted to milliseconds to form the Y value.
                    _dataSourceBuilder.GetArgumentAndValue(m.LapNumber, (double)m.Racetime, (long)m.PassingTime, m.LastLaptime.Value.TotalMilliseconds, out object arg, out object val);
                    if (m.IsUsed)
                    {
                        _dataSourceBuilder.AddData(carIdOrDriver, m.LapNumber, arg, val);
                        changed = true;
                    }
                    // A lap with a positive pit-in race time also gets the null marker row at its
                    // negated lap number, even when the lap itself is not used.
                    if (m.PitInRaceTime != null && m.PitInRaceTime > 0)
                    {
                        _dataSourceBuilder.AddData(carIdOrDriver, -m.LapNumber, arg, null);
                        changed = true;
                    }
                }
                if(changed)
                {
                    Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
                }
            }
        }
    }
}
