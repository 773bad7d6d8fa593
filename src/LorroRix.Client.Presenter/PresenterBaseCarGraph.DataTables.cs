/*
 * Builds and maintains one pair of data tables per car or driver for a chart, and keeps the
 * chart's selection in step with either a shared selection service or the view's own selection.
 * Refresh captures the current session, then runs Initialize on a worker task or inline. LoadData
 * reaches RefreshAllData, which fills _carsOrDrivers and both table dictionaries under
 * _lockSyncDatatable, has the derived class fill them through SetData, and hands everything to the
 * view. Incoming MVP messages either restart initialization or only reload the selection, and
 * AfterProcessLoopAction redraws the chart once each time _doAfterProcessLoopAction is set to 1.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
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

namespace LorroRix.Client.Presenter
{
    public abstract partial class PresenterBaseCarGraph<T> : PresenterAsyncWpf<T>, IPresenterBaseCarGraph where T : class, IViewBaseCarGraph
    {
        #region Protected fields

        /// <summary>
        /// Entries currently graphed. RefreshAllData appends to this list and ClearData empties it,
        /// both under _lockSyncDatatable, and it is the lookup used to map selection keys back to
        /// ids.
        /// </summary>
        protected readonly List<GraphCarDriverViewModel> _carsOrDrivers = new List<GraphCarDriverViewModel>();
        /// <summary>
        /// Curve table per car or driver id, built by CreateDataTable. It always holds the same
        /// keys as _dataTablesSinglePoint because RefreshAllData adds both together and ClearData
        /// clears both together.
        /// </summary>
        protected readonly Dictionary<long, DataTable> _dataTables = new Dictionary<long, DataTable>();
        /// <summary>
        /// Tables derived by SetSinglePointData from the curve tables, keeping only the boundary
        /// rows of each run of non-null values plus null rows that break the line between them.
        /// </summary>
        protected readonly Dictionary<long, DataTable> _dataTablesSinglePoint = new Dictionary<long, DataTable>();
        protected readonly IServiceCarDriver _srvCar;
        protected readonly IServiceContextSelector _srvCtxSelector;
        protected readonly IServiceTimes _srvTimes;
        protected readonly IServiceEventSession _srvEventSession;
        protected readonly IServiceCarSelection _srvCarSelection;
        protected readonly ObservableCollection<Tuple<AxisType, string>> _xaxisTypes = new ObservableCollection<Tuple<AxisType, string>>();
        protected AxisType _selectedXAxisType;
        protected long _currentSessionId;
        protected SessionType _sessionType;
        /// <summary>
        /// Read with Interlocked in AfterProcessLoopAction. A value of 1 requests one chart
        /// refresh, and that check resets it to 0.
        /// </summary>
        protected int _doAfterProcessLoopAction;
        /// <summary>
        /// Guards _carsOrDrivers and both dictionaries against worker tasks started by Refresh and
        /// by message handling. C# locks are reentrant, so IsNewCarOrDriver can call ClearData and
        /// LoadData while holding it.
        /// </summary>
        protected object _lockSyncDatatable = new object();
        protected bool _showExtrapolated;

        #endregion

        #region Protected consts

        /// <summary>
        /// Every table from CreateDataTable must have these two columns, because SetSinglePointData
        /// and AddNullPoint index rows by them.
        /// </summary>
        protected const string ColumnNameArgument = "Argument";
        protected const string ColumnNameValue = "Value";

        #endregion

        #region Private members

        private ICommand _cmdRefresh;
        /// <summary>
        /// Entries the service offers that were not loaded last time, captured in
        /// BeginInitializing. GetSelectedCarsOrDrivers adds their keys to the selection once and
        /// then sets this back to null.
        /// </summary>
        private IEnumerable<GraphCarDriverViewModel> _carsWithoutData;
        private bool _showGlobalSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;
        private bool _driversMode;

        #endregion

        #region Constructors
        /// <summary>
        /// Stores the services and subscribes to the seven messages that OnMvpMsgreceived handles.
        /// </summary>
        public PresenterBaseCarGraph(T aView, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection) : base(aView, 2000)
        {
            _srvCtxSelector = srvCtx;
            _srvTimes = srvTimes;
            _srvCar = srvCar;
            _srvEventSession = srvEventSession;
            _srvCarSelection = srvCarSelection;

            SubscribeMvpMsg(CarGraphMessages.MsgMVP_YEAR_CHANGED, MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_RACE_CHANGED, MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_EVENT_CHANGED, MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_SELECTED_SESSION_EVT_CHANGED,MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_CARS_CHANGED, MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_DRIVERS_CHANGED, MsgPriority.Normal);
            SubscribeMvpMsg(CarGraphMessages.MsgMVP_DATA_SESSION_INITIALIZED, MsgPriority.Normal);
        }
        #endregion

        #region properties

        public ObservableCollection<Tuple<AxisType, string>> XAxisTypes
        {
            get { return _xaxisTypes; }
        }

        public AxisType SelectedXAxisType
        {
            get { return _selectedXAxisType; }
            set
            {
                // Assigning the same axis type again does nothing: no refresh, no change
                // notification and no graph name update.
                if (_selectedXAxisType != value)
                {
                    _selectedXAxisType = value;

                    // While the view loads saved options, the refresh is skipped, but the change
                    // notification and the graph name still update.
                    if (!View.IsLoadingOptions)
                    {
                        //Refrsh chart with the underlying axis changed
                        CmdRefresh.Execute(null);
                    }
                    OnPropertyChanged();
                    SetGraphName();
                }
            }
        }

        public bool ShowGlobalSelection
        {
            get { return _showGlobalSelection; }
            set
            {
                if (_showGlobalSelection != value)
                {
                    _showGlobalSelection = value;
                    // Re-selects curves from the newly chosen source, either the service's
                    // ShowInGraph flags or the view's local selection, and then lets the derived
                    // class reload the selected data.
                    SelectCarsOrDrivers();
                    LoadSelectedData();
                    OnPropertyChanged();
                }
            }
        }

        public bool RangeManualEnabled
        {
            get { return _rangeManualEnabled; }
            set
            {
                // There is no equality check here, so every assignment raises a notification and,
                // outside option loading, a refresh, even if the value is unchanged.
                _rangeManualEnabled = value;

                if (!View.IsLoadingOptions)
                {
                    //Refresh chart with the underlying axis type changed
                    CmdRefresh.Execute(null);
                }

                OnPropertyChanged();
            }
        }

        public bool ShowWatchedOnly
        {
            get { return _showWatchedOnly; }
            set
            {
                if (_showWatchedOnly != value)
                {
                    _showWatchedOnly = value;

                    // RefreshAllData filters by this flag, so toggling it rebuilds all tables. The
                    // rebuild is skipped during initialization or option loading.
                    if (!IsInitializing && !View.IsLoadingOptions)
                    {
                        //Refrsh chart with the underlying axis changed
                        ClearData();
                        LoadData();
                    }
                    OnPropertyChanged();
                }
            }
        }

        public bool DriversMode
        {
            get { return _driversMode; }
            set
            {
                if (_driversMode != value)
                {
                    // Switching mode changes the keys used everywhere: drivers use KeyName and
                    // DriverId, cars use CarNumber and CarId. Because of that, the loaded entries
                    // and tables are rebuilt.
                    _driversMode = value;

                    if (!IsInitializing && !View.IsLoadingOptions)
                    {
                        //Refrsh chart with the underlying axis changed
                        ClearData();
                        LoadData();
                    }
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Created on first use. It runs the parameterless Refresh, which means asynchronous
        /// initialization plus a forced redraw.
        /// </summary>
        public ICommand CmdRefresh => _cmdRefresh ?? (_cmdRefresh = new RelayCommand((object o) => Refresh()));


        #endregion

        protected abstract void SetGraphName();

        /// <summary>
        /// Order matters here: the base refresh runs first, then zoom is reset, then the session id
        /// and type are captured before Initialize reads them. The session type becomes Not_Defined
        /// when the session manager has no entry for the id. The catch only covers work done on
        /// this thread, so with doAsyncInit it does not cover Initialize.
        /// </summary>
        public void Refresh(bool doAsyncInit)
        {
            try
            {
                base.Refresh();

                View.ResetZoom();

                _currentSessionId = _srvCtxSelector.CurrentSessionId;

                var session = _srvEventSession.SessionMng.GetValue(_currentSessionId);
                _sessionType = session?.SessionType ?? SessionType.Not_Defined;
                _showExtrapolated = false;

                if (doAsyncInit)
                {
                    Task.Run(() => Initialize());
                }
                else
                {
                    Initialize();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.Refresh - failed : ex={ex.Message}");
            }
        }

        /// <summary>
        /// Task.Run returns immediately, so the forced redraw can run before the asynchronous
        /// initialization has finished.
        /// </summary>
        public override void Refresh()
        {
            Refresh(true);
            View.ForceRedraw(true);
        }

        protected abstract DataTable CreateDataTable(string name);

        protected abstract void SetData();

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Context changes (year, race, event, session) and data-session initialization
                // restart the whole initialization on the thread pool. Car and driver changes only
                // matter when following the global selection in the matching mode.
                switch (message)
                {
                    case CarGraphMessages.MsgMVP_YEAR_CHANGED:
                    case CarGraphMessages.MsgMVP_RACE_CHANGED:
                    case CarGraphMessages.MsgMVP_EVENT_CHANGED:
                    case CarGraphMessages.MsgMVP_SELECTED_SESSION_EVT_CHANGED:
                        //Require to reload all data
                        Task.Run(() => Initialize());
                        break;
                    case CarGraphMessages.MsgMVP_CARS_CHANGED:
                        if (ShowGlobalSelection && !_driversMode)
                        {
                            SelectCarsOrDrivers();
                            LoadSelectedData();
                        }
                        break;
                    case CarGraphMessages.MsgMVP_DRIVERS_CHANGED:
                        if (ShowGlobalSelection && _driversMode)
                        {
                            SelectCarsOrDrivers();
                            LoadSelectedData();
                        }
                        break;
                    case CarGraphMessages.MsgMVP_DATA_SESSION_INITIALIZED:
                        Task.Run(() => Initialize());
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(GetType().Name + ".OnMvpMsgreceived - failed : " + ex.Message);
            }
        }

        /// <summary>
        /// With global selection on, the view's current selection is copied into the service's
        /// ShowInGraph flags for the current event. For example, with view selection {"7","12"} and
        /// cars 7, 12 and 33, cars 7 and 12 become true and 33 becomes false. LoadSelectedData runs
        /// in both modes.
        /// </summary>
        public void ViewSelectionChanged()
        {
            if (ShowGlobalSelection)
            {
                var currentSelection = View.GetCurrentSelection();
                if (_driversMode)
                {
                    var driversSelection = _srvCarSelection.GetAllDriverSelectionByEvent(_srvCtxSelector.CurrentEventId).ToList();
                    foreach (var driverSelection in driversSelection)
                    {
                        // In watched-only mode, drivers that are not watched among the loaded
                        // entries are skipped, so their stored flag keeps its previous value
                        // instead of becoming false.
                        if (ShowWatchedOnly &&
                            !_carsOrDrivers.Any(p => p.Id == driverSelection.DriverId && p.Watch))
                        {
                            continue;
                        }

                        driverSelection.ShowInGraph = currentSelection.Contains(driverSelection.KeyName);
                    }

                    _srvCarSelection.SetDriverSelection(driversSelection);
                }
                else
                {
                    var carsSelection = _srvCarSelection.GetAllCarSelectionByEvent(_srvCtxSelector.CurrentEventId).ToList();
                    foreach (var carSelection in carsSelection)
                    {
                        if (ShowWatchedOnly &&
                            !_carsOrDrivers.Any(p => p.Id == carSelection.CarId && p.Watch))
                        {
                            continue;
                        }

                        carSelection.ShowInGraph = currentSelection.Contains(carSelection.CarNumber);
                    }
                    _srvCarSelection.SetCarSelection(carsSelection);
                }
            }

            LoadSelectedData();
        }

        public void ViewXLastScaleChanged()
        {
            FilterData();
        }

        /// <summary>
        /// Returns the driver's short name in driver mode and the car number otherwise, or an empty
        /// string when the id is unknown.
        /// </summary>
        public string GetCurveName(long id)
        {
            if (_driversMode)
            {
                return _srvCar.DriverMng.GetValue(id)?.ShortName ?? string.Empty;
            }
            return _srvCar.CarMng.GetValue(id)?.CarNumber ?? string.Empty;
        }


        protected override void AfterProcessLoopAction()
        {
            // The swap from 1 to 0 is atomic, so one request yields exactly one RefreshChart. For
            // example, a flag of 1 triggers a refresh and becomes 0, and the next call with 0
            // skips it.
            if (Interlocked.CompareExchange(ref _doAfterProcessLoopAction, 0, 1) == 1)
            {
                RefreshChart();
            }
        }

        protected override void ClearData()
        {
            // All three collections are cleared under one lock so that no reader sees the list and
            // the tables out of step.
            lock (_lockSyncDatatable)
            {
                _carsOrDrivers.Clear();
                _dataTables.Clear();
                _dataTablesSinglePoint.Clear();
            }
        }

        protected override void LoadData()
        {
            try
            {
                // While the times service is still initializing, nothing is loaded, and the
                // collections keep whatever state they had, which is empty after ClearData.
                if (!_srvTimes.IsInitializingData)
                {
                    RefreshAllData();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.Initialize - failed : ex={ex.Message}");
            }
        }

        protected override void BeginInitializing()
        {
            try
            {
                // Compares the service's entries with the ones loaded last time. For example, with
                // 7 and 12 loaded and 7, 12 and 33 offered, _carsWithoutData becomes [33]. On a
                // first load (empty list) it stays null, so nothing is added to the selection.
                var carsWithData = _srvCar.GetCurrentGraphCarDriverViewModels(_driversMode);

                _carsWithoutData = null;

                if (_carsOrDrivers.Count > 0)
                {
                    var currCars = _carsOrDrivers.ToArray();

                    _carsWithoutData = carsWithData.Where(o => currCars.All(drv => drv.Id != o.Id)).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.BeginInitializing - failed: ex={ex.Message}");
            }
        }

        protected override void EndInitializing()
        {
            try
            {
                // Entries that GetSelectedCarsOrDrivers did not consume during this initialization
                // are dropped here.
                _carsWithoutData = null;

                SetGraphName();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.EndInitializing - failed: ex={ex.Message}");
            }
        }

        /// <summary>
        /// The first lock sets scales, adds each entry (skipping unwatched ones in watched-only
        /// mode) with two empty tables named by KeyName, then calls SetData to fill them. The list
        /// is appended to rather than cleared, so ClearData must run first, as the property setters
        /// and IsNewCarOrDriver do. The second lock passes the data to the view, and
        /// GetSelectedCarsOrDrivers there consumes _carsWithoutData. The view's chart refresh runs
        /// outside the lock.
        /// </summary>
        protected virtual void RefreshAllData()
        {
            lock (_lockSyncDatatable)
            {
                SetScales();

                //load data
                foreach (var carOrDriver in _srvCar.GetCurrentGraphCarDriverViewModels(_driversMode))
                {
                    if (ShowWatchedOnly && !carOrDriver.Watch)
                    {
                        continue;
                    }
                    _carsOrDrivers.Add(carOrDriver);
                    _dataTables[carOrDriver.Id] = CreateDataTable(carOrDriver.KeyName);
                    _dataTablesSinglePoint[carOrDriver.Id] = CreateDataTable(carOrDriver.KeyName);
                }
                SetData();
            }

            lock (_lockSyncDatatable)
            {
                //send data to view
                View.SetData(_carsOrDrivers, GetSelectedCarsOrDrivers(), _dataTables, _dataTablesSinglePoint);
            }
            View.RefreshChart();
        }

        /// <summary>
        /// Called under the lock at the start of RefreshAllData, before any table is created.
        /// </summary>
        protected virtual void SetScales()
        {
        }

        protected virtual void SortData()
        {
            //In inherited classes, re-order data depending on SelectedXAxisType
        }

        /// <summary>
        /// Runs on every x-scale change and on every RefreshChart.
        /// </summary>
        protected virtual void FilterData()
        {
        }
        protected virtual void LoadSelectedData()
        {
            //In inherited classes, use GetSelectedCarsOrDrivers() to get the selection and refresh the view accordingly
        }

        /// <summary>
        /// Rebuilds the single-point table for every loaded entry while holding the lock.
        /// </summary>
        protected virtual void SetSinglePointData()
        {
            lock (_lockSyncDatatable)
            {
                foreach (var carOrDriver in _carsOrDrivers)
                {
                    SetSinglePointData(carOrDriver.Id);
                }
            }
        }

        /// <summary>
        /// This overload takes no lock itself, and an id missing from either dictionary throws.
        /// Trace with curve (1,null),(2,5),(3,6),(4,null),(5,7): the output is
        /// (2,5),(3,null),(3,6),(4,null),(5,7). That is the start of each run, a null at the next
        /// argument, the end of each run, and a null at the argument that follows it.
        /// </summary>
        protected void SetSinglePointData(long carId)
        {
            var curveDataTable = _dataTables[carId];
            var singlePointDataTable = _dataTablesSinglePoint[carId];
            singlePointDataTable.Clear();
            // Starting with nulls makes the first row count as following a gap, so a first row
            // that has a value is kept as a run start.
            object prevArgument = null,
                prevValue = null;
            var prevRow = false;
                        
            foreach (DataRow curveDataRow in curveDataTable.Rows)
            {
                var curArgument = curveDataRow[ColumnNameArgument];
                var curValue = curveDataRow[ColumnNameValue];
                // After a run start has been added, a null point at the next row's argument keeps
                // the start as an isolated marker instead of a line segment.
                if (prevRow)
                {
                    AddNullPoint(singlePointDataTable, curArgument, curveDataRow);
                    prevRow = false;
                }

                var loadNext = false;
                var loadPrev = false;
                        
                // The current row has a value but the previous data row has none => Add it
                if (((prevValue == null) || (prevValue == DBNull.Value)) && (curValue != DBNull.Value)) loadNext = true;
                // The current row is null but the previous one had a value => Add the prev row and Null point transition
                if (((prevArgument != null) && (prevValue != null) && (prevValue != DBNull.Value)) && (curValue == DBNull.Value)) loadPrev = true;
                if (loadNext || loadPrev)
                {
                    DataRow srcRow = singlePointDataTable.NewRow();
                    foreach (DataColumn dataCol in singlePointDataTable.Columns)
                        srcRow[dataCol.ColumnName] = curveDataRow[dataCol.ColumnName];
                            
                    // A run end copies the current row's other columns but takes the previous
                    // row's argument and value.
                    if (loadPrev)
                    {
                        srcRow[ColumnNameArgument] = prevArgument;
                        srcRow[ColumnNameValue] = prevValue;
                    }
                    singlePointDataTable.Rows.Add(srcRow);
                    prevRow = loadNext;

                    // Add Null points transition
                    if (loadPrev) AddNullPoint(singlePointDataTable, curArgument, curveDataRow);
                }

                prevArgument = curArgument;
                prevValue = curValue;
            }
        }

        /// <summary>
        /// Appends a row whose value is DBNull, which breaks the curve; the other columns keep
        /// their defaults. It is virtual so derived tables can fill more columns.
        /// </summary>
        protected virtual DataRow AddNullPoint(DataTable dataTable, object argument, DataRow referenceRow)
        {
            var row = dataTable.NewRow();
            row[ColumnNameArgument] = argument;
            row[ColumnNameValue] = DBNull.Value;
            dataTable.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// When the id is in neither dictionary, everything is rebuilt synchronously inside the
        /// lock and the method returns true. If LoadData is skipped during data initialization, the
        /// tables stay empty.
        /// </summary>
        protected bool IsNewCarOrDriver(long id)
        {
            lock (_lockSyncDatatable)
            {
                if (!_dataTables.ContainsKey(id) && !_dataTablesSinglePoint.ContainsKey(id))
                {
                    ClearData();
                    LoadData();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan that returns the first row whose column, matched by name ignoring case,
        /// holds a boxed value of type TValue equal to value. A long column searched with an int
        /// never matches. It returns null for a null table, an empty name, no match, or any
        /// exception.
        /// </summary>
        protected DataRow FindRow<TValue>(DataTable dataTable, string colName, TValue value)
        {
            try
            {
                if ((dataTable != null) && (!string.IsNullOrEmpty(colName)))
                {
                    foreach (DataRow curRow in dataTable.Rows)
                    {
                        if (curRow != null)
                        {
                            foreach (DataColumn curCol in dataTable.Columns)
                            {
                                if ((curCol != null) && (colName.Equals(curCol.ColumnName, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    var curValue = curRow[curCol];
                                    if ((curValue != null) && (curValue is TValue tValue) && (tValue.Equals(value)))
                                    {
                                        return curRow;
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected void SelectCarsOrDrivers()
        {
            var carsOrDrivers = GetSelectedCarsOrDrivers();
            View.SelectCarsOrDrivers(carsOrDrivers);
        }

        /// <summary>
        /// In global mode the keys come from the service's ShowInGraph entries, using KeyName for
        /// drivers and CarNumber for cars. Otherwise they come from the view's local selection.
        /// </summary>
        protected List<string> GetSelectedCarsOrDrivers()
        {
            var currSelection = new List<string>();

            if (ShowGlobalSelection)
            {
                if (_driversMode)
                {
                    var currDriverSelectioni = _srvCarSelection.GetAllDriverSelectionByEvent(_srvCtxSelector.CurrentEventId);
                    currSelection.AddRange(currDriverSelectioni.Where(p => p.ShowInGraph).Select(p => p.KeyName));
                }
                else
                {
                    var currCarSelection = _srvCarSelection.GetAllCarSelectionByEvent(_srvCtxSelector.CurrentEventId);
                    currSelection.AddRange(currCarSelection.Where(p => p.ShowInGraph).Select(p => p.CarNumber));
                }
            }
            else
            {
                currSelection = View.GetLocalSelection();

                //if no result, get watched cars/drivers
                if (currSelection == null)
                {
                    currSelection = new List<string>(_carsOrDrivers.Where(p=>p.Watch).Select(p => p.KeyName));

                    // In car mode, an empty watched set falls back to all loaded cars. In driver
                    // mode it stays empty.
                    if (currSelection.IsNullOrEmpty() && !DriversMode)
                    {
                        currSelection = new List<string>(_carsOrDrivers.Select(p => p.KeyName));
                    }
                }
            }

            if (_carsWithoutData != null)
            {
                // Only keys not already selected are added, so there are no duplicates. Because
                // the field is then cleared, only the first call after BeginInitializing adds
                // them.
                var notLoaded = _carsWithoutData.Where(p => !currSelection.Contains(p.KeyName)).Select(p => p.KeyName);
                currSelection.AddRange(notLoaded);

                _carsWithoutData = null;
            }

            return currSelection;
        }

        /// <summary>
        /// Maps selection keys to ids through the KeyName of loaded entries, and keys with no
        /// loaded entry are dropped. It calls GetSelectedCarsOrDrivers, so it also consumes
        /// _carsWithoutData.
        /// </summary>
        protected List<long> GetCurrentSelectionIds()
        {
            var currSelection = new List<long>();
            var carsOrDriver = GetSelectedCarsOrDrivers();
            foreach (var carOrDriverNumber in carsOrDriver)
            {
                var carOrDriver = _carsOrDrivers.FirstOrDefault(c => c.KeyName == carOrDriverNumber);
                if(carOrDriver != null)
                {
                    currSelection.Add(carOrDriver.Id);
                }
            }

            return currSelection;
        }

        /// <summary>
        /// Runs a synchronous Refresh without the forced redraw that the parameterless Refresh
        /// adds.
        /// </summary>
        protected void DoRefresh(List<object> notUsed)
        {
            Refresh(false);
        }

        /// <summary>
        /// Nothing happens when there is no view. Sorting runs only for the LapNumber and Sorted
        /// axes, while filtering always runs before the view redraws.
        /// </summary>
        protected virtual void RefreshChart()
        {
            if (View != null)
            {
                if (_selectedXAxisType == AxisType.LapNumber || _selectedXAxisType == AxisType.Sorted)
                {
                    SortData();
                }
                FilterData();
                View.RefreshChart();
            }
        }
    }
}
