/*
 * Builds per-driver gap curves for a race graph. Each driver gets a DataTable of Tick and Time
 * rows, where Time is the driver's gap minus a reference value, divided by 1000 and read as
 * seconds. The reference is the leader, a synthetic car running at a fixed lap time, or a selected
 * car number. LoadCalcResult takes each new calculation result, rebuilds the reference gaps, then
 * compares every car's results with the cache from the previous refresh and either appends rows
 * for new ticks or clears and rebuilds the table. FilterData then applies an x-range row filter on
 * the dispatcher thread, and ClearData resets tables, cache and start zone together under
 * _lockSyncDatatable.
 */
namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Windows;

    using Atom.Core;
    using LorroRix.Client.IService.Service;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.Client.ObjectData.ViewModel;

    public class GapGraphDataSource : CarGraphDataSourceBase
    {
        /// <summary>
        /// Sentinel value of SelectedRefCar: gaps are taken as they are, with a reference value of
        /// 0.
        /// </summary>
        public readonly static string LeaderRefCar = "LEADER";

        /// <summary>
        /// Sentinel value of SelectedRefCar: the reference is a synthetic car running every lap at
        /// SelectedRefLaptime, given the driver id -9999 by LoadCalcResult.
        /// </summary>
        public readonly static string RefTimeRefCar = "REF_TIME";

        /// <summary>
        /// Marks that no extrapolated start zone is known; FilterData ignores ExtrapolatedZoneStart
        /// while it holds this value, and ClearData restores it.
        /// </summary>
        public readonly static int DefaultExtrapolatedStartZone = 9999;



        /// <summary>
        /// Used to look up extrapolated lap race times when the reference is a fixed lap time.
        /// </summary>
        IServiceCalculation _srvCalcul;

        IServiceClientConfig _srvClientConfig;

        IServiceRaceParameters _srvRaceParameters;



        #region Members

        private bool _showGhosts;

        /// <summary>
        /// Choices for the reference car; SetDataSourceArgs fills it with one tuple per selected
        /// car, both items being the car number.
        /// </summary>
        private ObservableCollection<System.Tuple<string, string>> _refCars = new ObservableCollection<System.Tuple<string, string>>();

        private TimeSpan? _selectedRefLaptime = null;

        /// <summary>
        /// Rank results each driver's table was last built from, keyed by driver id and then tick
        /// key. RefreshPreviousValues compares against it to choose between appending rows and a
        /// full rebuild, and every row value is computed from it.
        /// </summary>
        private Dictionary<long, Dictionary<int, RankLapResultViewModel>> _rankResultsPreviousRefresh = new Dictionary<long, Dictionary<int, RankLapResultViewModel>>();

        /// <summary>
        /// Reference id for the current LoadCalcResult pass: -1 when none (leader mode), -9999 for
        /// the reference lap time, otherwise the selected car's Id. Rows for this id are written as
        /// a zero gap.
        /// </summary>
        private long _refCarDriverId = -1;

        /// <summary>
        /// Reference gaps per tick, rebuilt on every LoadCalcResult; null in leader mode or when no
        /// reference is found.
        /// </summary>
        private Dictionary<int, RankLapResultViewModel> _refCarDriverRankResults = null;

        private string _selectedRefCar = LeaderRefCar;

        private int _extrapolatedStartZone = DefaultExtrapolatedStartZone;

        /// <summary>
        /// Tick that FilterData appends for each known driver when the range is automatic and
        /// extrapolated laps are shown; nothing is appended while it is null.
        /// </summary>
        private int? _selectedRankResults;

        #endregion

        #region Constructor


        #endregion

        #region Properties

        public ObservableCollection<System.Tuple<string, string>> RefCars
        {
            get { return _refCars; }
        }
        public string SelectedRefCar
        {
            get
            {
                return _selectedRefCar;
            }
            set
            {
                if (this._selectedRefCar != value)
                {
                    this._selectedRefCar = value;
                }
            }
        }

        public TimeSpan? SelectedRefLaptime
        {
            get { return _selectedRefLaptime; }
            set
            {
                if (_selectedRefLaptime != value)
                {
                    _selectedRefLaptime = value;
                }
            }
        }

        public int ExtrapolatedZoneStart
        {
            get { return _extrapolatedStartZone; }
            set
            {
                if (_extrapolatedStartZone != value)
                {
                    _extrapolatedStartZone = value;
                }
            }
        }

        public bool ShowGhosts
        {
            get { return _showGhosts; }
            set 
            { 
                _showGhosts = value;
            }
        }

        /// <summary>
        /// Ghost tables keyed by id. This class only rewrites the Tick of row index 1 in each,
        /// pinning it to the reference table's last Tick, so each ghost table needs at least two
        /// rows.
        /// </summary>
        private Dictionary<long, DataTable> _dataTablesGhosts = new Dictionary<long, DataTable>();
        public Dictionary<long, DataTable> DataTablesGhosts
        {
            get { return _dataTablesGhosts; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes the five shared services to the base overload and keeps three more. It must run
        /// before LoadCalcResult handles a reference lap time with extrapolated laps, since
        /// _srvCalcul is dereferenced there.
        /// </summary>
        public void InitServices(IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, 
            IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection, IServiceCalculation srvCalcul, IServiceClientConfig srvClientConfig, IServiceRaceParameters srvRaceParameters)
        {
            InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection);
            _srvCalcul = srvCalcul;
            _srvClientConfig = srvClientConfig;
            _srvRaceParameters = srvRaceParameters;
        }

        /// <summary>
        /// Does nothing in this class; LoadCalcResult calls it with false when a car without a
        /// table appears, then stops its pass.
        /// </summary>
        public virtual void InvokeRefresh(bool fullRefresh = true)
        {

        }

        #region Override CarGraphDataSourceBase

        public override string GetGraphName()
        {
            return "Gaps with first";
        }

        /// <summary>
        /// A null args is ignored entirely, base included. Args of another type update only the
        /// base state, leaving the reference choices untouched.
        /// </summary>
        public override void SetDataSourceArgs(CarGraphDataSourceBaseArgs args)
        {
            if (args != null)
            {
                base.SetDataSourceArgs(args);
                var gapGraphArgs = args as GapGraphDataSourceArgs;
                if (gapGraphArgs != null)
                {
                    // Cleared first so car numbers from earlier args do not linger.
                    _refCars.Clear();
                    if (gapGraphArgs.SelectedCars != null)
                    {
                        foreach (var selectCar in gapGraphArgs.SelectedCars)
                        {
                            _refCars.Add(new Tuple<string, string>(selectCar, selectCar));
                        }
                    }
                    _selectedRefCar = gapGraphArgs.SelectedRefCar;
                    SelectedRefLaptime = gapGraphArgs.SelectedRefLaptime;
                }
            }
        }

        /// <summary>
        /// Ghost tables, _refCars and the reference selection are kept; only driver data, cache and
        /// start zone are reset.
        /// </summary>
        public override void ClearData()
        {
            lock (_lockSyncDatatable)
            {
                _carsOrDrivers.Clear();
                _rankResultsPreviousRefresh.Clear();
                _dataTables.Clear();
                _extrapolatedStartZone = DefaultExtrapolatedStartZone;
            }
        }

        public override void LoadData()
        {
            // load data method

            try
            {
                // Any exception is logged as a warning and swallowed, so a failed load leaves
                // whatever data was already present.
                RefreshAllData();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " : Problème lors du chargement des gaps : " + ex.Message);
            }

        }

        /// <summary>
        /// Tick is the x value and Time the gap; FilterData's "Tick" filter and the row writer rely
        /// on these exact column names and types.
        /// </summary>
        public override DataTable CreateDataTable(string name)
        {
            return new DataTable(name)
            {
                Columns =
                {
                    { "Tick", typeof(double) },
                    { "Time", typeof(TimeSpan) }
                }
            };
        }

        public override void SetData()
        {
        }

        /// <summary>
        /// Builds an optional Tick range filter, then on the dispatcher thread registers new cars,
        /// appends rows and applies the filter to each known driver's table.
        /// </summary>
        public override void FilterData()
        {
            string rangeFilter = null;
            if (this.RangeManualEnabled)
            {
                if (this.XAxisLastScale.HasValue)
                {
                    // Save extrapolated start zone
                    double xMax = double.MinValue;
                    // A known extrapolated start zone becomes the right edge; otherwise the
                    // largest Tick over all non-empty tables is used.
                    if (ShowExtrapolated && this.ExtrapolatedZoneStart != DefaultExtrapolatedStartZone)
                    {
                        xMax = this.ExtrapolatedZoneStart;
                    }
                    else
                    {
                        lock (_lockSyncDatatable)
                        {
                            // On calcul le max de toutes les x valeurs pour la zone extrapolée
                            foreach(var loopDt in _dataTables.Values)
                            {
                                if (loopDt.Rows.Count > 0)
                                {
                                    var loopMax = loopDt.AsEnumerable().Max(dataRow => dataRow.Field<double>("Tick"));
                                    if (loopMax > xMax)
                                    {
                                        xMax = loopMax;
                                    }
                                }
                            }
                        }
                    }

                    // Example: largest Tick 42 and XAxisLastScale 10 give "Tick>=32", showing the
                    // last 10 ticks. If every table is empty, no filter is set.
                    if (xMax > Double.MinValue)
                    {
                        double diff = this.XAxisLastScale.Value;
                        xMax -= diff;
                        // Invariant culture keeps a '.' decimal separator, which the DataView
                        // filter expression syntax requires.
                        rangeFilter = "Tick>=" + xMax.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            lock (_lockSyncDatatable)
            {
                // Runs synchronously on the application's dispatcher thread while the calling
                // thread keeps holding _lockSyncDatatable.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Refresh datatables with new data
                    List<Tuple<string, string>> lstNewCarsOrDrivers = new List<Tuple<string, string>>();
                    foreach(var rankDriverviewmodel in _carsOrDrivers)
                    {
                        // Car is not already created
                        if (!lstCarsOrDriversGraph.Any(g => g.Item1 == rankDriverviewmodel.CarNumber))
                        {
                            lstNewCarsOrDrivers.Add(new Tuple<string, string>(rankDriverviewmodel.CarNumber, rankDriverviewmodel.Category));
                        }

                        DataTable dataTable;
                        // Only drivers that are not new and already have a table get rows or a
                        // filter.
                        if (!IsNewCarOrDriver(rankDriverviewmodel.Id) && _dataTables.TryGetValue(rankDriverviewmodel.Id, out dataTable))
                        {
                            if (!this.RangeManualEnabled && _selectedRankResults != null && _showExtrapolated && _rankResultsPreviousRefresh.ContainsKey(rankDriverviewmodel.Id))
                            {
                                UpdateExtrapolatedRowsValues(rankDriverviewmodel.Id, _selectedRankResults.Value);
                            }

                            // A null rangeFilter clears any filter set by an earlier call.
                            dataTable.DefaultView.RowFilter = rangeFilter;
                            
                        }
                    }

                    // Manage driver change
                    ApplyNewCarsOrDriversToFilteredCarsOrDriversGraph(lstNewCarsOrDrivers);
                });

                // Add ghosts data
                if (ShowGhostsHasValue() && !EnumerableTools.IsNullOrEmpty(_dataTablesGhosts))
                {
                    DataTable dataTableRefCar;
                    // Ghosts are pinned only when the reference table has at least one row to take
                    // the last Tick from.
                    if (_dataTables.TryGetValue(_refCarDriverId, out dataTableRefCar) && dataTableRefCar.Rows.Count > 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DataRow lastRow = dataTableRefCar.Rows[dataTableRefCar.Rows.Count - 1];
                            foreach (var ghostkvp in _dataTablesGhosts)
                            {
                                ghostkvp.Value.Rows[1]["Tick"] = lastRow["Tick"];
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any table was changed. It returns false early outside races, when
        /// REF_TIME has no positive lap time, or as soon as a car without a table is met.
        /// </summary>
        public bool LoadCalcResult(CalculationResult result)
        {
            if (_sessionType != LorroRix.StaticData.SessionType.Race)
            {
                return false;
            }

            // REF_TIME with no usable lap time leaves all tables and the cache untouched.
            if (_selectedRefCar == RefTimeRefCar && (!_selectedRefLaptime.HasValue || _selectedRefLaptime.Value.TotalSeconds <= 0))
            {
                return false;
            }

            bool hasChanged = false;

            _refCarDriverId = -1;
            _refCarDriverRankResults = null;
            if (_selectedRefCar == RefTimeRefCar && _selectedRefLaptime.HasValue && _selectedRefLaptime.Value.TotalSeconds > 0)
            {
                _refCarDriverId = -9999;
                // TotalSeconds * 1000 gives the reference lap time in milliseconds, e.g. 1:30
                // gives 90000. No RefreshPreviousValues call is made for it, so hasChanged stays
                // false in this mode.
                var newDr = GetRankLapResult(result, _refCarDriverId, _selectedRefLaptime.Value.TotalSeconds * 1000);
                if (newDr != null)
                {
                    _refCarDriverRankResults = newDr;
                }
            }
            else if (_selectedRefCar != LeaderRefCar && _selectedRefCar != RefTimeRefCar)
            {
                // The reference car is matched by car number among the watched cars; if it is
                // absent, _refCarDriverId stays -1 and no reference results exist.
                var refDriver = _carsOrDrivers.FirstOrDefault(d => d.CarNumber == this.SelectedRefCar);
                if (refDriver != null)
                {
                    _refCarDriverId = refDriver.Id;
                    var refDr = GetRankLapResult(result, _refCarDriverId);
                    if (refDr != null)
                    {
                        _refCarDriverRankResults = refDr;
                        // Called with false so the reference's own cache is compared normally; a
                        // true result means the reference changed.
                        hasChanged = RefreshPreviousValues(refDr, _refCarDriverId, hasChanged);

                        // Case ghosts, check if driver has changed
                        if (hasChanged && this.ShowGhosts && _dataTables.TryGetValue(_refCarDriverId, out DataTable dtRef) && dtRef.Rows.Count > 0)
                        {
                            var tickLastRow = dtRef.Rows[dtRef.Rows.Count - 1];
                            foreach (var dtGh in _dataTablesGhosts.Values)
                            {
                                dtGh.Rows[1]["Tick"] = tickLastRow["Tick"];
                            }
                        }
                    }
                }
            }

            bool carChanged = false;
            if (result != null && result.RankResults != null)
            {
                long currentSessionId = _srvCtxSelector.CurrentSessionId;

                // Each car is handled once even though it appears in several tick entries.
                var lstCarIds = result.RankResults.Values.SelectMany(l => l).Select(d => d.CarId).Distinct();

                foreach (var carId in lstCarIds)
                {
                    // With ShowWatchedOnly, cars not in _carsOrDrivers are skipped.
                    if (this.ShowWatchedOnly
                        && !_carsOrDrivers.Any(d => d.CarId == carId))
                    {
                        // Skip drivers not in the list
                        continue;
                    }

                    // Current refCarDriver already treated
                    if (_selectedRefCar != LeaderRefCar && _selectedRefCar != RefTimeRefCar && _refCarDriverId == carId)
                    {
                        // empty
                    }
                    else if (IsNewCarOrDriver(carId))
                    {
                        // A new car ends the pass without refreshing the remaining cars or the
                        // start zone.
                        InvokeRefresh(false);
                        return false;
                    }
                    else
                    {
                        var rankResultOfDriver = GetRankLapResult(result, carId);
                        // Passing hasChanged makes every cached car rebuild fully when the
                        // reference changed, because stored Time values are relative to the
                        // reference.
                        if (RefreshPreviousValues(rankResultOfDriver, carId, hasChanged))
                        {
                            carChanged = true;
                        }
                    }
                }

                if (hasChanged || carChanged)
                {
                    int startZone = DefaultExtrapolatedStartZone;
                    // Search for first extrapolated driver and get his number tour
                    // To get approximate start zone when table is loaded
                    // Before the graph has been loaded, the default value is 9999, to not get all rows of the table
                    // It avoids calculating all the table for nothing and always have the same behavior
                    if (_showExtrapolated)
                    {
                        // Evaluates to true for any reference other than the leader, since the
                        // second part implies the first.
                        if (_selectedRefCar != LeaderRefCar
                            || (_selectedRefCar == RefTimeRefCar && _selectedRefLaptime.HasValue && _selectedRefLaptime.Value.TotalSeconds > 0))
                        {
                            if (_refCarDriverRankResults != null) 
                            {
                                // orderby by Key 
                                var refCarDriverStartGap = _refCarDriverRankResults.Where(rk => rk.Value != null).OrderBy(r => r.Key).FirstOrDefault();
                                if (refCarDriverStartGap.Value != null)
                                {
                                    startZone = refCarDriverStartGap.Key;
                                }
                            }
                        }
                        else
                        {
                            // Leader mode: smallest tick key over all cached drivers whose gap
                            // with the first car is positive.
                            var firstExtrapolatedDriver = _rankResultsPreviousRefresh
                                // SelectMany to treat all drivers in 1 list
                                .SelectMany(drResult => drResult.Value)
                                .Where(kvExt => kvExt.Value.GapWithFirstCar > 0)
                                .OrderBy(r => r.Key)
                                .FirstOrDefault();

                            if (firstExtrapolatedDriver.Value != null)
                            {
                                startZone = firstExtrapolatedDriver.Key;
                            }
                        }
                    }
                    // Stays 9999 when extrapolated laps are hidden or no candidate tick was found.
                    this.ExtrapolatedZoneStart = startZone;
                }
            }

            return hasChanged || carChanged;
        }

        /// <summary>
        /// Retourne les rankResults du calcul pour un driverId.
        /// </summary>
        private Dictionary<int, RankLapResultViewModel> GetRankLapResult(CalculationResult e, long driverId)
        {
            if (e == null || e.RankResults == null)
            {
                return null;
            }

            Dictionary<int, RankLapResultViewModel> result = new Dictionary<int, RankLapResultViewModel>();

            // Each key takes at most one entry for the car, the first with a matching CarId; a car
            // absent everywhere yields an empty dictionary, not null.
            foreach (var kv in e.RankResults)
            {
                RankLapResult rankLapResult = kv.Value.FirstOrDefault(r => r.CarId == driverId);
                if (rankLapResult != null)
                {
                    // Extrapolated entries are dropped unless ShowExtrapolated is on.
                    if (ShowExtrapolated || !rankLapResult.IsExtrapolated)
                    {
                        result.Add(kv.Key, new RankLapResultViewModel(rankLapResult));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a synthetic reference carrying id driverId: for each tick key, the gap between a
        /// constant pace of refLaptimeMs per lap and the race time of that key's leader.
        /// </summary>
        private Dictionary<int, RankLapResultViewModel> GetRankLapResult(CalculationResult e, long driverId, double refLaptimeMs)
        {
            if (e == null || e.RankResults == null)
            {
                return null;
            }

            if (refLaptimeMs <= 0)
            {
                return null;
            }

            Dictionary<int, RankLapResultViewModel> result = new Dictionary<int, RankLapResultViewModel>();

            long sessionId = _srvCtxSelector.CurrentSessionId;

            foreach (var kv in e.RankResults)
            {
                // The leader of the lap (smallest gap with first car) provides the real race time.
                RankLapResult rankLapResult = kv.Value.OrderBy(r => r.GapWithFirstCar).FirstOrDefault();
                if (rankLapResult != null)
                {
                    double gap = 0;
                    double realRaceTime = 0;
                    if (ShowExtrapolated || !rankLapResult.IsExtrapolated)
                    {
                        if (rankLapResult.IsExtrapolated)
                        {
                            // The race time comes from the extrapolated lap for extrapolated
                            // entries and from the recorded lap otherwise, both looked up in the
                            // current session.
                            var extrapolated = _srvCalcul.LapExtrapolatedManager.GetExtrapolatedLapsByLapNumber(rankLapResult.CarId, sessionId, kv.Key);
                            if (extrapolated != null)
                            {
                                realRaceTime = extrapolated.RaceTime;
                            }
                        }
                        else
                        {
                            var lap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(rankLapResult.CarId, sessionId, kv.Key);
                            if (lap != null)
                            {
                                realRaceTime = lap.RaceTime;
                            }
                        }

                        // Keys where no race time was found produce no entry.
                        if (realRaceTime > 0)
                        {
                            // Example: refLaptimeMs 90000 at key 10 gives 900000; a leader race
                            // time of 905000 makes the gap -5000.
                            gap = (refLaptimeMs * kv.Key) - realRaceTime;
                            var newRR = new RankLapResult() {
                                CarId = driverId,
                                IsExtrapolated = rankLapResult.IsExtrapolated,
                                GapWithFirstCar = gap,
                            };
                            result.Add(kv.Key, new RankLapResultViewModel(newRR));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns whether the driver's table was changed. hasChanged true skips the comparison and
        /// forces a full rebuild whenever a cache entry exists.
        /// </summary>
        private bool RefreshPreviousValues(Dictionary<int, RankLapResultViewModel> newRankResults, long driverId, bool hasChanged)
        {
            if (newRankResults == null)
            {
                return false;
            }

            bool changed = false;

            bool requiresFullRefresh = true;

            if (_rankResultsPreviousRefresh.ContainsKey(driverId))
            {
                if (!hasChanged)
                {
                    var oldrankResult = _rankResultsPreviousRefresh[driverId];
                    // Empty new and old results need no rebuild and change nothing.
                    if (newRankResults.Count == 0 && (oldrankResult == null || oldrankResult.Count == 0))
                    {
                        requiresFullRefresh = false;
                    }
                    else if (oldrankResult != null && newRankResults.Count >= oldrankResult.Count)
                    {
                        requiresFullRefresh = false;

                        var newRanksOrdered = newRankResults.OrderBy(k => k.Key).ToArray();
                        var oldRanksOrdered = oldrankResult.OrderBy(k => k.Key).ToArray();

                        // Entries are compared by position after sorting keys, using object.Equals
                        // on the view models. Example: old {1,2,3} and new {1,2,3,4,5} with
                        // matching first three append rows for keys 4 and 5 only.
                        for (int i = 0; i < oldRanksOrdered.Length; i++)
                        {
                            if (!object.Equals(oldRanksOrdered[i].Value, newRanksOrdered[i].Value))
                            {
                                requiresFullRefresh = true;
                                break;
                            }
                        }

                        if (!requiresFullRefresh && newRanksOrdered.Length > oldRanksOrdered.Length)
                        {
                            changed = true;
                            // New laps, need to request new missing data
                            lock (_lockSyncDatatable)
                            {
                                for (int i = oldRanksOrdered.Length; i < newRanksOrdered.Length; i++)
                                {
                                    // Writes into the cached dictionary in place, so the cache
                                    // grows with the table.
                                    _rankResultsPreviousRefresh[driverId][newRanksOrdered[i].Key] = newRanksOrdered[i].Value;
                                    UpdateExtrapolatedRowsValues(driverId, newRanksOrdered[i].Key);
                                }
                            }
                        }
                    }
                }

                if (requiresFullRefresh)
                {
                    _rankResultsPreviousRefresh.Remove(driverId);
                }
            }

            if (requiresFullRefresh)
            {
                // The new dictionary itself becomes the cache entry.
                var tmpNewRR = newRankResults;
                _rankResultsPreviousRefresh[driverId] = tmpNewRR;

                changed = true;

                // Full refresh
                lock (_lockSyncDatatable)
                {
                    if (_dataTables.TryGetValue(driverId, out DataTable dt))
                    {
                        // Without a table, the cache is still replaced, but no rows are written.
                        dt.Clear();

                        // Refresh values from file
                        foreach (var kvp in tmpNewRR)
                        {
                            UpdateExtrapolatedRowsValues(driverId, kvp.Key);
                        }
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Update the datatable of a driver for a tick using cached rank results values
        /// </summary>
        private void UpdateExtrapolatedRowsValues(long driverId, int tick)
        {
            // Rows are appended, not updated in place; nothing is written when the computed Tick
            // is null.
            UpdateExtrapolatedRowsValues(driverId, tick, out var dataTableData, out var tickData);

            if (dataTableData == null) {
                return;
            }

            UpdateExtrapolatedRowsValues(driverId, dataTableData, tickData);
        }

        /// <summary>
        /// Compute the values of a tick using cached rank results values
        /// </summary>
        private void UpdateExtrapolatedRowsValues(long driverId, int tick, out object dataTableData, out object tickData)
        {
            // Tick defaults to the key itself and Time to null, so a driver or tick missing from
            // the cache produces no row.
            dataTableData = tick;
            tickData = null;

            if (_rankResultsPreviousRefresh.ContainsKey(driverId) && _rankResultsPreviousRefresh[driverId] != null && _rankResultsPreviousRefresh[driverId].ContainsKey(tick))
            {
                // The reference's own curve is flat at zero.
                if (driverId == _refCarDriverId)
                {
                    // Notre reference : pas de gap, on zappe
                    tickData = 0.0;
                }
                else
                {
                    double refValue = Double.NaN;
                    if (_selectedRefCar == LeaderRefCar)
                    {
                        refValue = 0;
                    }
                    else if (_refCarDriverRankResults != null && _refCarDriverRankResults.Count > 0)
                    {
                        // Lap + Tick
                        var respectiveCarLastLap = _refCarDriverRankResults
                            .LastOrDefault(kv => kv.Value.GapWithFirstCar < _rankResultsPreviousRefresh[driverId][tick].GapWithFirstCar);
                        if (respectiveCarLastLap.Value != null)
                        {
                            refValue = respectiveCarLastLap.Value.GapWithFirstCar;
                        }
                    }

                    if (!Double.IsNaN(refValue))
                    {
                        // Example: driver gap 12500 and reference gap 4000 give (12500 - 4000) /
                        // 1000 = 8.5 seconds.
                        tickData = (_rankResultsPreviousRefresh[driverId][tick].GapWithFirstCar - refValue) / 1000;
                    }
                    else
                    {
                        dataTableData = null;
                    }
                }
            }
        }
        /// <summary>
        /// Appends one row to the driver's table and does not lock; callers in this class hold
        /// _lockSyncDatatable. Null or NaN inputs and a driver without a table write nothing.
        /// </summary>
        private void UpdateExtrapolatedRowsValues(long driverId, object dataTableData, object tickData)
        {
            if (dataTableData == null || tickData == null)
            {
                return;
            }

            if (dataTableData is double && Double.IsNaN((double)dataTableData))
            {
                return;
            }

            if (tickData is double && Double.IsNaN((double)tickData))
            {
                return;
            }

            if (_dataTables.TryGetValue(driverId, out DataTable dt))
            {
                var dr = dt.NewRow();
                dr["Tick"] = dataTableData;
                dr["Time"] = TimeSpan.FromSeconds((double)tickData);
                dt.Rows.Add(dr);
            }
        }

        private bool ShowGhostsHasValue()
        {
            // Ghosts are handled only when enabled and the reference is a specific car, not the
            // leader or a lap time.
            return this.ShowGhosts && SelectedRefCar != null && SelectedRefCar != RefTimeRefCar && SelectedRefCar != LeaderRefCar;
        }
#endregion

        #endregion
    }
}
