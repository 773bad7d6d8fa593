/*
 * An abstract presenter for car or driver graph views; it keeps every chart setting and dataset in
 * a builder of type D, and each settings property reads and writes through that builder. The
 * constructor links seven car and driver messages to handlers in ProcessActions and subscribes to
 * them, while OnMvpMsgreceived only queues them, so the work runs when the queue is processed
 * rather than on the sender's thread. Changing a setting does one of three things: it refreshes
 * through CmdRefresh, it clears and reloads data on a worker task, or it reselects items and loads
 * the selected data. Subclasses must provide SetGraphName, CreateDataTable and SetData, and can
 * override the empty scale, sort, filter and selected-data hooks.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroRix.Client.ObjectData.ViewModel;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
    public abstract partial class PresenterBaseCarGraph<T, D> : PresenterAsyncWpf<T>, IPresenterBaseCarGraph
        where T : class, IViewBaseCarGraph
        where D : CarGraphDataSourceBase, new()
    {
        #region VAR

        protected readonly IServiceCarDriver _srvCar;
        protected readonly IServiceContextSelector _srvCtxSelector;
        protected readonly IServiceTimes _srvTimes;
        protected readonly IServiceEventSession _srvEventSession;
        protected readonly IServiceCarSelection _srvCarSelection;

        /// <summary>
        /// Holds the graph state for this presenter; the view's bindings, the data handed to the
        /// view and the curve names all come from this one instance.
        /// </summary>
        protected D _dataSourceBuilder = new();

        /// <summary>
        /// A value of 1 requests one RefreshChart; AfterProcessLoopAction swaps 1 back to 0
        /// atomically, so several requests made between loop passes produce a single redraw.
        /// </summary>
        protected int _doAfterProcessLoopAction; // 0 = do nothing, 1 = do AfterProcessLoopAction();

        private ICommand _cmdRefresh;

        #endregion

        #region CTOR

        public PresenterBaseCarGraph(T aView, 
            IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, 
            IServiceCarSelection srvCarSelection)
            : base(aView, 2000)
        {
            _srvCtxSelector = srvCtx;
            _srvTimes = srvTimes;
            _srvCar = srvCar;
            _srvEventSession = srvEventSession;
            _srvCarSelection = srvCarSelection;

            // The five messages that change the car, driver or class context rebuild everything
            // through Initialize, while the two selection messages go to handlers that check which
            // mode is active.
            ProcessActions.Add(MSG_DRIVERCHANGED, DoInitialize);
            ProcessActions.Add(MSG_CARCHANGED, DoInitialize);
            ProcessActions.Add(MSG_CARNUMBERCHANGED, DoInitialize);
            ProcessActions.Add(MSG_CARCLASSCHANGED, DoInitialize);
            ProcessActions.Add(MSG_DRIVERCURRENTDRIVERCHANGED, DoInitialize);
            ProcessActions.Add(MSG_CARSELECTIONCHANGED, DoSelectCarOrDriver);
            ProcessActions.Add(MSG_DRIVERSELECTIONCHANGED, DoSelectCarDriver);

            // Subscribes to exactly the seven messages that OnMvpMsgreceived queues; a message
            // registered above but not subscribed here would never reach its handler.
            SubscribeMvpMsg(MSG_DRIVERCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_CARCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_CARNUMBERCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_CARCLASSCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_CARSELECTIONCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_DRIVERSELECTIONCHANGED, MsgPriority.Before);
            SubscribeMvpMsg(MSG_DRIVERCURRENTDRIVERCHANGED, MsgPriority.Before);
        }

        #endregion

        #region PROPERTIES

        public ObservableCollection<Tuple<AxisType, string>> XAxisTypes
        {
            get { return _dataSourceBuilder.XAxisTypes; }
        }

        public AxisType SelectedXAxisType
        {
            get { return _dataSourceBuilder.SelectedXAxisType; }
            set
            {
                if (_dataSourceBuilder.SelectedXAxisType != value)
                {
                    _dataSourceBuilder.SelectedXAxisType = value;
                    // While the view is restoring saved options, only the stored value changes, so
                    // loading several options does not start a refresh for each one.
                    if (!View!.IsLoadingOptions)
                    {
                        CmdRefresh!.Execute(null);
                    }
                    OnPropertyChanged(nameof(SelectedXAxisType));
                    // SetGraphName runs after the new axis is stored and after listeners are
                    // notified.
                    SetGraphName();
                }
            }
        }

        public bool ShowGlobalSelection
        {
            get { return _dataSourceBuilder.ShowGlobalSelection; }
            set
            {
                if (_dataSourceBuilder.ShowGlobalSelection != value)
                {
                    _dataSourceBuilder.ShowGlobalSelection = value;

                    // Unlike the other toggles, this one does not check IsInitializing or
                    // IsLoadingOptions: the view's selection is updated at once on the calling
                    // thread, and the selected data then loads on a worker task.
                    SelectCarsOrDrivers();
                    Task.Run(LoadSelectedData);
                    OnPropertyChanged(nameof(ShowGlobalSelection));
                }
            }
        }

        public bool RangeManualEnabled
        {
            get { return _dataSourceBuilder.RangeManualEnabled; }
            set
            {
                // There is no equality check, so assigning the same value again still triggers a
                // refresh unless options are loading.
                _dataSourceBuilder.RangeManualEnabled = value;
                if (!View!.IsLoadingOptions)
                {
                    CmdRefresh!.Execute(null);
                }
                OnPropertyChanged(nameof(RangeManualEnabled));
            }
        }

        public bool ShowWatchedOnly
        {
            get { return _dataSourceBuilder.ShowWatchedOnly; }
            set
            {
                if (_dataSourceBuilder.ShowWatchedOnly != value)
                {
                    _dataSourceBuilder.ShowWatchedOnly = value;
                    // The reload is skipped during initialization or option loading; ClearData
                    // runs first so the new rows are not mixed with rows built under the old
                    // filter, and the task is not awaited.
                    if (!IsInitializing && !View!.IsLoadingOptions)
                    {
                        Task.Run(() =>
                        {
                            ClearData();
                            LoadData();
                        });
                    }
                    OnPropertyChanged(nameof(ShowWatchedOnly));
                }
            }
        }

        public bool ShowExtrapolated
        {
            get { return _dataSourceBuilder.ShowExtrapolated; }
            set
            {
                if (_dataSourceBuilder.ShowExtrapolated != value)
                {
                    _dataSourceBuilder.ShowExtrapolated = value;
                    // Uses the same guarded clear-then-reload step as ShowWatchedOnly.
                    if (!IsInitializing && !View!.IsLoadingOptions)
                    {
                        Task.Run(() =>
                        {
                            ClearData();
                            LoadData();
                        });
                    }
                    OnPropertyChanged(nameof(ShowExtrapolated));
                }
            }
        }

        public bool DriversMode
        {
            get { return _dataSourceBuilder.DriversMode; }
            set
            {
                if (_dataSourceBuilder.DriversMode != value)
                {
                    _dataSourceBuilder.DriversMode = value;
                    // Switching between car and driver mode uses the same guarded
                    // clear-then-reload step, so curves are rebuilt for the other kind of item.
                    if (!IsInitializing && !View!.IsLoadingOptions)
                    {
                        Task.Run(() =>
                        {
                            ClearData();
                            LoadData();
                        });
                    }
                    OnPropertyChanged(nameof(DriversMode));
                }
            }
        }

        public ICommand CmdRefresh
        {
            // The command is created lazily on first access and then reused; executing it calls
            // Refresh(), which takes the asynchronous path and forces a redraw.
            get { return _cmdRefresh ??= new RelayCommand(CmdRefreshExecute); }
        }

        #endregion

        #region FCT PUBLIC

        public void Refresh(bool doAsyncInit)
        {
            // The order matters: the base refresh runs first, then the zoom and builder state are
            // reset, and only then does initialization start. Failures here are logged as warnings
            // and not rethrown.
            try
            {
                base.Refresh();

                View!.ResetZoom();
                _dataSourceBuilder.Refresh();

                if (doAsyncInit)
                {
                    // With doAsyncInit set, Refresh returns before initialization finishes, and an
                    // exception thrown inside Initialize is not caught by the handler below.
                    Task.Run(Initialize);
                }
                else
                {
                    Initialize();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - Problem on Refresh: " + ex.Message);
            }
        }

        public override void Refresh()
        {
            Refresh(true);
            // ForceRedraw runs right after initialization is queued, so it can run before the new
            // data is in place.
            View!.ForceRedraw(true);
        }

        public override void OnMvpMsgreceived(string message, object? args)
        {
            try
            {
                // Any other message is ignored; the accepted ones are queued together with their
                // argument so ProcessActions handles them later, in order.
                if (message is MSG_DRIVERCHANGED
                    or MSG_CARCLASSCHANGED
                    or MSG_CARCHANGED
                    or MSG_CARNUMBERCHANGED
                    or MSG_DRIVERCURRENTDRIVERCHANGED
                    or MSG_CARSELECTIONCHANGED
                    or MSG_DRIVERSELECTIONCHANGED)
                {
                    TryAddToMsQueue(new KeyValuePair<string, object?>(message, args));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(GetType().Name + " - Problem in OnMvpMsgreceived : " + ex.Message);
            }
        }

        public void ViewSelectionChanged()
        {
            // In global selection mode, the view's selection is written back to the shared
            // selection service for the current event, matched by KeyName for drivers and by
            // CarNumber for cars.
            if (ShowGlobalSelection)
            {
                var carNumberOrDrivers = View!.GetCurrentSelection();

                if (_dataSourceBuilder.DriversMode)
                {
                    var driversSelections = _srvCarSelection.GetAllDriverSelectionByEvent(_srvCtxSelector.CurrentEventId).ToList();

                    foreach (var driver in driversSelections)
                    {
                        // With ShowWatchedOnly set, only entries whose id belongs to a watched
                        // item in the builder are updated; for example, an unwatched driver whose
                        // ShowInGraph is true keeps it, even though the view cannot show or select
                        // that driver.
                        if (!ShowWatchedOnly || _dataSourceBuilder.CarsOrDrivers.Any(c => c.Id == driver.DriverId && c.Watch == true))
                        {
                            driver.ShowInGraph = carNumberOrDrivers.Contains(driver.KeyName);
                        }
                    }

                    _srvCarSelection.SetDriverSelection(driversSelections);
                }
                else
                {
                    var carSelection = _srvCarSelection.GetAllCarSelectionByEvent(_srvCtxSelector.CurrentEventId).ToList();

                    foreach (var car in carSelection)
                    {
                        if (!ShowWatchedOnly || _dataSourceBuilder.CarsOrDrivers.Any(c => c.Id == car.CarId && c.Watch == true))
                        {
                            car.ShowInGraph = carNumberOrDrivers.Contains(car.CarNumber);
                        }
                    }

                    _srvCarSelection.SetCarSelection(carSelection);
                }
            }
            // Selected data is reloaded even when global selection is off, so the graph always
            // follows the view's own selection.
            Task.Run(LoadSelectedData);
        }

        public virtual void ViewXLastScaleChanged()
        {
            // FilterData runs on a worker task; the base version is empty, so this does nothing
            // unless a subclass overrides it.
            Task.Run(FilterData);
        }

        public string GetCurveName(long id)
        {
            return _dataSourceBuilder.GetCurveName(id);
        }

        protected override void AfterProcessLoopAction()
        {
            // CompareExchange returns the old value: only when it was 1 is the flag reset to 0 and
            // the chart redrawn.
            if (Interlocked.CompareExchange(ref _doAfterProcessLoopAction, 0, 1) == 1)
            {
                RefreshChart();
            }
        }

        #endregion

        #region FCT PROTECTED

        protected override void ClearData()
        {
            _dataSourceBuilder.ClearData();
        }

        protected override void LoadData()
        {
            try
            {
                // No data is built while the times service is still initializing its data;
                // exceptions from RefreshAllData are logged as warnings here.
                if (!_srvTimes.IsInitializingData)
                {
                    RefreshAllData();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - Problem on LoadData : " + ex.Message);
            }
        }

        protected override void BeginInitializing()
        {
            _dataSourceBuilder.BeginInitializing();
        }

        protected override void EndInitializing()
        {
            _dataSourceBuilder.EndInitializing();
            // The graph name is set again once the builder has finished initializing.
            SetGraphName();
        }

        protected virtual void RefreshAllData()
        {
            // The builder recomputes its tables first; the lock is then held only while the tables
            // are handed to the view, and the chart redraw runs after the lock is released.
            _dataSourceBuilder.RefreshAllData();

            lock (_dataSourceBuilder.LockSyncDatatable!)
            {
                View!.SetData(_dataSourceBuilder.CarsOrDrivers, _dataSourceBuilder.GetSelectedCarsOrDrivers(), _dataSourceBuilder.DataTables, _dataSourceBuilder.DataTablesSinglePoint);
            }

            View.RefreshChart();
        }

        /// <summary>
        /// These four are empty hooks; subclasses fill them in, and FilterData and LoadSelectedData
        /// are started on worker tasks from this class.
        /// </summary>
        protected virtual void SetScales()
        {
        }

        protected virtual void SortData()
        {
        }

        protected virtual void FilterData()
        {
        }

        protected virtual void LoadSelectedData()
        {
        }

        protected void SelectCarsOrDrivers()
        {
            // Pushes the builder's current selection to the view; this is the reverse of
            // ViewSelectionChanged.
            var selCarsOrDrivers = _dataSourceBuilder.GetSelectedCarsOrDrivers();

            View!.SelectCarsOrDrivers(selCarsOrDrivers);
        }

        protected void DoRefresh(List<object?>? notUsed)
        {
            // Runs a synchronous refresh and ignores its argument; unlike Refresh(), it does not
            // force a redraw.
            Refresh(false);
        }

        protected virtual void RefreshChart()
        {
            // Does nothing when no view is attached, so no redraw is attempted once the view is
            // gone.
            if (View != null)
            {
                _dataSourceBuilder.RefreshChart();
                View.RefreshChart();
            }
        }

        protected abstract void SetGraphName();
        protected abstract DataTable CreateDataTable(string name);

        protected abstract void SetData();

        #endregion

        #region FCT PRIVATE

        private void DoInitialize(List<object?>? args)
        {
            // The message arguments are ignored, since Initialize rebuilds everything from the
            // services.
            Initialize();
        }

        private void DoSelectCarOrDriver(List<object?>? args)
        {
            try
            {
                // A car selection message matters only in global car mode, and driver selection is
                // handled in DoSelectCarDriver; both run synchronously while the queue is
                // processed.
                if (ShowGlobalSelection && !_dataSourceBuilder.DriversMode)
                {
                    SelectCarsOrDrivers();
                    LoadSelectedData();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - Problem in DoSelectCarOrDriver : " + ex.Message);
            }
        }

        private void DoSelectCarDriver(List<object?>? args)
        {
            try
            {
                // This is the driver-mode counterpart of DoSelectCarOrDriver and applies only when
                // global selection is on and DriversMode is set.
                if (ShowGlobalSelection && _dataSourceBuilder.DriversMode)
                {
                    SelectCarsOrDrivers();
                    LoadSelectedData();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - Problem in DoSelectCarDriver : " + ex.Message);
            }
        }

        #endregion

        #region COMMAND

        private void CmdRefreshExecute(object? obj)
        {
            // Takes the same path as an external Refresh() call: asynchronous initialization
            // followed by a forced redraw.
            Refresh();
        }

        #endregion
    }
}
