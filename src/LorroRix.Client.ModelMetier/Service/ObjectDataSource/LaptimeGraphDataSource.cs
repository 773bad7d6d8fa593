/*
 * Builds one DataTable per selected car or driver with a lap-based measurement (lap time,
 * intermediate, loop or extra-feed section time, or a speed) to plot against race time, time of
 * day, lap number, percent or relative lap number. SetData and LoadSelectedData walk the laps from
 * _srvTimes.DataLaps. GetArgumentAndValue turns each lap into an X/Y pair, and AddData stores it
 * as a row keyed by lap number. AddData also keeps a companion single-point table of the points
 * that border gaps. For the Percent and LapNumberRelative axes, SortTable rewrites each table into
 * a running average. FilterData then applies a "last N" row filter on the UI dispatcher. The
 * column types depend on the current time type and axis, so tables must be created by
 * CreateDataTable under the same selection that later fills them.
 */
using Atom.Core;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
    /// <summary>
    /// Adds time-type selection, stint filtering and averaging on top of the per-id tables,
    /// selection and axis state inherited from CarGraphDataSourceBase.
    /// </summary>
    public class LaptimeGraphDataSource : CarGraphDataSourceBase
    {
        #region Fields

        /// <summary>
        /// Rows are matched, inserted and sorted by this column; pit-in marker rows store the
        /// negated lap number here.
        /// </summary>
        public const string ColumnNameLapNumber = "LapNumber";
        /// <summary>
        /// Holds the value as first written, so SortTable can recompute averages from it after it
        /// has overwritten the "Value" column.
        /// </summary>
        public const string ColumnNameValueRaw = "ValueRaw";
        /// <summary>
        /// GetGraphName looks up the display label of the selected time type in this list.
        /// </summary>
        ObservableCollection<Tuple<Enum, string>> _timeTypes = new ObservableCollection<Tuple<Enum, string>>();
        IServiceTrack _srvTrack;
        IServiceClass _srvClass;
        /// <summary>
        /// Holds either a TimeType or a speed selection whose numeric value is 1000 plus a
        /// SpeedType value; the Is...() helpers tell the two apart by numeric range.
        /// </summary>
        Enum _selectedTimeType;
        /// <summary>
        /// Lowest and highest SpeedType values, computed once; IsSelectedTimeTypeSpeed accepts a
        /// selection only if, after subtracting 1000, it falls between them.
        /// </summary>
        SpeedType _speedFirst;
        SpeedType _speedLast;
        /// <summary>
        /// Largest TimeType value; IsSelectedTimeTypeInter treats every selection at or below it as
        /// a time type.
        /// </summary>
        TimeType _interLast;
        /// <summary>
        /// Normalised text form of the stint filter, sorted and joined with ';'.
        /// </summary>
        string _stintNumbers;
        /// <summary>
        /// Parsed stint filter; when empty, every stint is accepted and no stint range checks run.
        /// </summary>
        List<int> _stintNumbersList;
        /// <summary>
        /// When true, SetData adds laps for all cars or drivers in DataLaps instead of only the
        /// current selection.
        /// </summary>
        bool _reportModeEnabled;

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults to the lap time (FL) on a race-time axis, and offers four X-axis choices to the
        /// UI.
        /// </summary>
        public LaptimeGraphDataSource()
            : base()
        {
            // The enum bounds are read once here, so later range checks are plain comparisons.
            IEnumerable<SpeedType> all = Enum.GetValues(typeof(SpeedType)).Cast<SpeedType>();
            _speedFirst = all.Min();
            _speedLast = all.Max();
            _interLast = Enum.GetValues(typeof(TimeType)).Cast<TimeType>().Max();
            _selectedTimeType = TimeType.FL;
            _selectedXAxisType = AxisType.RaceTime;
            _xaxisTypes.Add(new Tuple<AxisType, string>(AxisType.RaceTime, EnumTools.GetEnumDescription(AxisType.RaceTime)));
            _xaxisTypes.Add(new Tuple<AxisType, string>(AxisType.LapNumber, EnumTools.GetEnumDescription(AxisType.LapNumber)));
            _xaxisTypes.Add(new Tuple<AxisType, string>(AxisType.Percent, EnumTools.GetEnumDescription(AxisType.Percent)));
            _xaxisTypes.Add(new Tuple<AxisType, string>(AxisType.LapNumberRelative, EnumTools.GetEnumDescription(AxisType.LapNumberRelative)));
            _stintNumbersList = new List<int>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the time-type choices and their labels to binding.
        /// </summary>
        public ObservableCollection<Tuple<Enum, string>> TimeTypes { get { return _timeTypes; } }
        /// <summary>
        /// Assigning a value only stores it; existing tables keep the Value column type that
        /// CreateDataTable chose for the earlier selection.
        /// </summary>
        public Enum SelectedTimeType
        {
            get { return _selectedTimeType; }
            set
            {
                // Uses Equals because the field is a boxed Enum, so == would compare references.
                if (!Equals(_selectedTimeType, value))
                    _selectedTimeType = value;
            }
        }

        /// <summary>
        /// Plain flag with no change notification; it is read on each SetData call.
        /// </summary>
        public bool ReportModeEnabled
        {
            get
            {
                return _reportModeEnabled;
            }

            set
            {
                _reportModeEnabled = value;
            }
        }

        /// <summary>
        /// Coma seperated list of stint numbers to diplay
        /// </summary>
        public string StintNumbers
        {
            get { return _stintNumbers; }
            set
            {
                if (_stintNumbers != value)
                {
                    // Example: "3, 1;x 2" splits into "3", "", "1", "x", "2"; this keeps 3, 1 and
                    // 2 in the list, in that order, and stores "1;2;3" as the text.
                    _stintNumbers = value;
                    // Clearing first means that a null or numberless string leaves the list empty,
                    // which turns stint filtering off.
                    _stintNumbersList.Clear();
                    // Filtering
                    if (value != null)
                    {
                        // Accepts commas, semicolons or spaces as separators; non-numeric, zero and negative
                        // entries are dropped, and duplicates are kept.
                        String[] parts = value.Split(new[] { ',', ' ', ';' });
                        foreach (String part in parts)
                        {
                            int intPart;
                            // Only strictly positive integers count, so "0" and "-1" are ignored,
                            // just like non-numeric text.
                            if (int.TryParse(part, out intPart) && intPart > 0)
                                _stintNumbersList.Add(intPart);
                        }
                    }
                    // Reformat
                    _stintNumbers = String.Join(";", _stintNumbersList.OrderBy(x => x));
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initialize services
        /// </summary>
        public void InitServices(IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar,
            IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection,
            IServiceTrack srvTrack, IServiceClass srvClass)
        {
            // The base overload wires the time, car, session and selection services first; the
            // track and class services are only stored here.
            InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection);
            _srvTrack = srvTrack;
            _srvClass = srvClass;
        }

        /// <summary>
        /// A null argument leaves every setting unchanged.
        /// </summary>
        public override void SetDataSourceArgs(CarGraphDataSourceBaseArgs args)
        {
            if (args != null)
            {
                base.SetDataSourceArgs(args);
                // Plain base arguments set only the base state; the time type and stint filter
                // change only when the derived argument type is passed.
                LaptimeGraphDataSourceArgs el = args as LaptimeGraphDataSourceArgs;
                if (el != null)
                {
                    _selectedTimeType = el.SelectedTimeType;
                    // Assigns through the property, not the field, so the stint string is parsed
                    // and normalised.
                    StintNumbers = el.StintNumbers;
                }
            }
        }

        /// <summary>
        /// Returns "time label/axis label", for example "&lt;FL label&gt;/&lt;RaceTime label&gt;".
        /// It returns an empty string when either label is missing or the lookup throws.
        /// </summary>
        public override string GetGraphName()
        {
            string result = "";
            try
            {
                // FirstOrDefault yields null when no entry matches; the ?. checks below then leave
                // the result empty.
                var timeType = TimeTypes.FirstOrDefault(FindTimeType);
                var axisType = XAxisTypes.FirstOrDefault(FindAxisType);

                if (!string.IsNullOrEmpty(timeType?.Item2))
                    if (!string.IsNullOrEmpty(axisType?.Item2))
                        result = $"{timeType.Item2}/{axisType.Item2}";
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, so callers always get a string.
                Logger.Warn(GetType().Name + ".GetGraphName(): " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Argument is DateTime only for the time-of-day axis. Value and ValueRaw are double for
        /// speeds and DateTime for times, because GetArgumentAndValue wraps times as a clock time
        /// on today's date.
        /// </summary>
        public override DataTable CreateDataTable(string name)
        {
            var dataTable = new DataTable(name)
            {
                Columns =
                {
                    { "Argument", _selectedXAxisType == AxisType.TimeOfTheDay ? typeof(DateTime) : typeof(double) },
                    { "Value", IsSelectedTimeTypeSpeed() ? typeof(double) : typeof(DateTime) },
                    { ColumnNameLapNumber, typeof(int) },
                    { ColumnNameValueRaw, IsSelectedTimeTypeSpeed() ? typeof(double) : typeof(DateTime) }
                }
            };
            return dataTable;
        }

        /// <summary>
        /// Set data to existing 
        /// </summary>
        public override void SetData()
        {
            // Appends rows for every qualifying lap without first clearing the tables; any
            // exception is logged and the tables keep whatever was added before it.
            try
            {
                // Fill datatables
                var selectedCarsDrivers = GetCurrentSelectionIds();
                foreach (LaptimeViewModel vm in _srvTimes.DataLaps)
                {
                    // Extrapolated laps are kept only when _showExtrapolated is set.
                    if (!_showExtrapolated && vm.IsExtrapolatedLap) continue;
                    if (!ReportModeEnabled)
                    {
                        // The id is the driver id in DriversMode, otherwise the car id, which is
                        // the same choice the private AddData makes when picking the table.
                        if (!selectedCarsDrivers.Contains(DriversMode ? vm.DriverId : vm.CarId)) continue;   // only selected carDrivers
                    }
                    // forceNew = true appends a new row for each lap with no lookup by lap number,
                    // and skips the single-point bookkeeping; SetSinglePointData rebuilds that
                    // afterwards.
                    AddData(vm, true);
                }
                // Only the Percent and LapNumberRelative axes need their arguments and values
                // rewritten by sorting.
                if (_selectedXAxisType == AxisType.Percent || _selectedXAxisType == AxisType.LapNumberRelative)
                    SortData();

                // Reapplies the "last N" window now that the maxima may have moved.
                FilterData();

                // Create datatable for single values
                if (_selectedXAxisType != AxisType.Percent && _selectedXAxisType != AxisType.LapNumberRelative)
                    SetSinglePointData();

            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".SetData(): " + ex.Message);
            }
        }

        /// <summary>
        /// Sort values in table (for ylt)
        /// </summary>
        public override void SortData()
        {
            // Sorts each table under the shared lock, so rows cannot be added while arguments are
            // being rewritten.
            lock (_lockSyncDatatable)
            {
                foreach (long id in _dataTables.Keys)
                    SortTable(id);
            }
        }

        /// <summary>
        /// Filter source data - last X minutes for ylt
        /// </summary>
        public override void FilterData()
        {
            // Filter - last X minutes
            string filterExpression = null;
            // The filter stays null, which clears any earlier RowFilter, unless a manual range
            // with a last-scale value is set on an axis other than Percent or LapNumberRelative.
            if (RangeManualEnabled)
            {
                if (XAxisLastScale.HasValue)
                {
                    // Percent and relative-lap arguments are rewritten by SortTable, so a "last N"
                    // window on them is never applied.
                    if (_selectedXAxisType != AxisType.Percent && _selectedXAxisType != AxisType.LapNumberRelative)
                    {
                        // Last full X minutes or lapnumbers
                        DateTime maxTime = DateTime.MinValue;
                        // Starting at MinValue means an unchanged value below shows that every
                        // table was empty, and then no filter is built.
                        double maxOther = double.MinValue;
                        lock (_lockSyncDatatable)
                            foreach (DataTable dataTable in _dataTables.Values)
                                if (dataTable.Rows.Count > 0)
                                {
                                    // The lap number and race time axes share the double branch;
                                    // only the time-of-day axis stores DateTime arguments.
                                    if (_selectedXAxisType == AxisType.LapNumber || _selectedXAxisType == AxisType.RaceTime)
                                    {
                                        // Takes the largest argument across all tables, so every
                                        // car or driver is clipped to the same window.
                                        double double_value = dataTable.AsEnumerable().Max(o => o.Field<double>("Argument"));
                                        if (double_value > maxOther)
                                            maxOther = double_value;
                                    }
                                    else if (_selectedXAxisType == AxisType.TimeOfTheDay)
                                    {
                                        DateTime date_value = dataTable.AsEnumerable().Max(o => o.Field<DateTime>("Argument"));
                                        if (date_value > maxTime)
                                            maxTime = date_value;
                                    }
                                }
                        double axisTimeLastSelected = XAxisLastScale.Value;
                        // On the time-of-day axis the scale is taken as seconds.
                        if (_selectedXAxisType == AxisType.TimeOfTheDay)
                        {
                            if (maxTime > DateTime.MinValue)
                            {
                                // Last minute(s) - DateTime
                                maxTime = maxTime.AddSeconds(-axisTimeLastSelected);
                                // Formats the date with the invariant culture, so the filter text
                                // does not depend on the user's locale.
                                filterExpression = "Argument > '" + maxTime.ToString(CultureInfo.InvariantCulture) + "'";
                            }
                        }
                        else if (_selectedXAxisType == AxisType.LapNumber || _selectedXAxisType == AxisType.RaceTime)
                        {
                            // For race time the scale is multiplied by 1000, for lap numbers it is
                            // used as is. Example: max race time 3,600,000 and scale 600 give
                            // "Argument > 3000000". Max lap 42 and scale 10 give "> 32", which
                            // keeps laps 33 to 42.
                            int multipler = _selectedXAxisType == AxisType.RaceTime ? 1000 : 1;
                            if (maxOther > double.MinValue)
                            {
                                maxOther -= (axisTimeLastSelected * (int)multipler);
                                filterExpression = ColumnNameArgument + " > " + maxOther.ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            // Set filter on charts
            lock (_lockSyncDatatable)
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Both the main and the single-point tables get the same filter. The filter is
                    // set synchronously on the UI dispatcher while the table lock is held, because
                    // bound views read these DefaultViews.
                    foreach (DataTable dataTable in _dataTables.Values)
                        dataTable.DefaultView.RowFilter = filterExpression;
                    foreach (DataTable dataTable in _dataTablesSinglePoint.Values)
                        dataTable.DefaultView.RowFilter = filterExpression;
                }));
        }

        /// <summary>
        /// Load data to not loaded yet
        /// </summary>
        /// <returns>Were data added?</returns>
        public override bool LoadSelectedData()
        {
            // Incremental load: it fills only empty tables for selected ids, and it empties the
            // tables of ids no longer selected. It returns true when either happened.
            List<long> selectedCarsDrivers = GetCurrentSelectionIds();
            bool result = false;
            // Records which ids got rows, so only those tables are re-sorted at the end.
            HashSet<long> newIds = new HashSet<long>();
            // Load datatables
            if (!EnumerableTools.IsNullOrEmpty(selectedCarsDrivers))
            {
                IList<LaptimeViewModel> laptimes = _srvTimes.DataLaps;
                foreach (long id in selectedCarsDrivers)
                {
                    lock (_lockSyncDatatable)
                    {
                        // Only ids that already have a table are loaded here.
                        _dataTables.TryGetValue(id, out DataTable dataTable);
                        // A missing table, or one without columns, means the id is not set up for
                        // display, so it is skipped.
                        if (dataTable?.Columns == null) continue;  // do not load not selected    
                        // A table with rows is treated as already loaded and is not refreshed; new
                        // laps for it must come through another path.
                        if (dataTable.Rows.Count == 0)      // load, datatable row count > 0, datatable is loaded
                        {
                            foreach (LaptimeViewModel vm in laptimes)
                            {
                                if (!_showExtrapolated && vm.IsExtrapolatedLap) continue;    // do not propagate extrapolated
                                // Matches laps to the id the same way SetData does: by driver id
                                // in DriversMode, otherwise by car id.
                                if (id == (DriversMode ? vm.DriverId : vm.CarId))
                                {
                                    // Runs inside the lock, so each id's rows are added as one
                                    // block with respect to the other locked operations.
                                    AddData(vm, true);
                                    result = true;
                                    newIds.Add(id);
                                }
                            }
                        }
                    }
                }
            }
            // Clear not selected
            lock (_lockSyncDatatable)
                foreach (long id in _dataTables.Keys)
                    if (!selectedCarsDrivers.Contains(id))
                    {
                        // Clears the single-point table together with the main table, so stale gap
                        // markers do not remain for a removed id.
                        _dataTables[id].Clear();
                        _dataTablesSinglePoint[id].Clear();
                        // This is set for every unselected key, even one whose table was already
                        // empty, so the finalize step runs on each call while such keys exist.
                        result = true; // datatable was cleared
                    }
            // Finalize
            if (result)
            {
                // Sorts only the tables that just got rows; tables already loaded keep their
                // earlier order and averages.
                if (_selectedXAxisType == AxisType.Percent || _selectedXAxisType == AxisType.LapNumberRelative)
                    foreach (long newId in newIds)
                        SortTable(newId);
                FilterData();

                // Create datatable for single values
                if (_selectedXAxisType != AxisType.Percent && _selectedXAxisType != AxisType.LapNumberRelative)
                    SetSinglePointData();
            }
            return result;
        }

        /// <summary>
        /// Picks the selected measurement from the lap: speeds as their stored number, times as
        /// TotalMilliseconds. When the lap has no such value, both outputs stay null and AddData
        /// later ignores the pair.
        /// </summary>
        public void GetArgumentAndValue(LaptimeViewModel vm, out object argument, out object value)
        {
            argument = null;
            value = null;

            double? timeValue = default(double?);
            // Undoes the 1000 offset used for speed selections; the result has meaning only when
            // IsSelectedTimeTypeSpeed is true.
            SpeedType speedType = (SpeedType)((int)(SpeedType)_selectedTimeType - 1000);
            if (IsSelectedTimeTypeSpeed()) // Speeds
            {
                switch (speedType)
                {
                    case SpeedType.V1: timeValue = vm.Speeds.V1; break;
                    case SpeedType.V2: timeValue = vm.Speeds.V2; break;
                    case SpeedType.V3: timeValue = vm.Speeds.V3; break;
                    case SpeedType.V4: timeValue = vm.Speeds.V4; break;
                    case SpeedType.V5: timeValue = vm.Speeds.V5; break;
                    case SpeedType.V6: timeValue = vm.Speeds.V6; break;
                    case SpeedType.V7: timeValue = vm.Speeds.V7; break;
                    case SpeedType.V8: timeValue = vm.Speeds.V8; break;
                    case SpeedType.V9: timeValue = vm.Speeds.V9; break;
                    case SpeedType.V10: timeValue = vm.Speeds.V10; break;
                    case SpeedType.VMax: timeValue = vm.Speeds.Vmax; break;
                }
            }
            else // Other types
            {
                // Times come from three groups on the lap: intermediates (I1-I10), loops (L1-L49,
                // where LoopTime itself may be null) and extra-feed sections.
                switch (_selectedTimeType)
                {
                    case TimeType.FL: timeValue = vm.LastLaptime?.TotalMilliseconds; break;
                    case TimeType.I1: timeValue = vm.InterTime.I1?.TotalMilliseconds; break;
                    case TimeType.I2: timeValue = vm.InterTime.I2?.TotalMilliseconds; break;
                    case TimeType.I3: timeValue = vm.InterTime.I3?.TotalMilliseconds; break;
                    case TimeType.I4: timeValue = vm.InterTime.I4?.TotalMilliseconds; break;
                    case TimeType.I5: timeValue = vm.InterTime.I5?.TotalMilliseconds; break;
                    case TimeType.I6: timeValue = vm.InterTime.I6?.TotalMilliseconds; break;
                    case TimeType.I7: timeValue = vm.InterTime.I7?.TotalMilliseconds; break;
                    case TimeType.I8: timeValue = vm.InterTime.I8?.TotalMilliseconds; break;
                    case TimeType.I9: timeValue = vm.InterTime.I9?.TotalMilliseconds; break;
                    case TimeType.I10: timeValue = vm.InterTime.I10?.TotalMilliseconds; break;
                    case TimeType.L1: timeValue = vm.LoopTime?.L1?.TotalMilliseconds; break;
                    case TimeType.L2: timeValue = vm.LoopTime?.L2?.TotalMilliseconds; break;
                    case TimeType.L3: timeValue = vm.LoopTime?.L3?.TotalMilliseconds; break;
                    case TimeType.L4: timeValue = vm.LoopTime?.L4?.TotalMilliseconds; break;
                    case TimeType.L5: timeValue = vm.LoopTime?.L5?.TotalMilliseconds; break;
                    case TimeType.L6: timeValue = vm.LoopTime?.L6?.TotalMilliseconds; break;
                    case TimeType.L7: timeValue = vm.LoopTime?.L7?.TotalMilliseconds; break;
                    case TimeType.L8: timeValue = vm.LoopTime?.L8?.TotalMilliseconds; break;
                    case TimeType.L9: timeValue = vm.LoopTime?.L9?.TotalMilliseconds; break;
                    case TimeType.L10: timeValue = vm.LoopTime?.L10?.TotalMilliseconds; break;
                    case TimeType.L11: timeValue = vm.LoopTime?.L11?.TotalMilliseconds; break;
                    case TimeType.L12: timeValue = vm.LoopTime?.L12?.TotalMilliseconds; break;
                    case TimeType.L13: timeValue = vm.LoopTime?.L13?.TotalMilliseconds; break;
                    case TimeType.L14: timeValue = vm.LoopTime?.L14?.TotalMilliseconds; break;
                    case TimeType.L15: timeValue = vm.LoopTime?.L15?.TotalMilliseconds; break;
                    case TimeType.L16: timeValue = vm.LoopTime?.L16?.TotalMilliseconds; break;
                    case TimeType.L17: timeValue = vm.LoopTime?.L17?.TotalMilliseconds; break;
                    case TimeType.L18: timeValue = vm.LoopTime?.L18?.TotalMilliseconds; break;
                    case TimeType.L19: timeValue = vm.LoopTime?.L19?.TotalMilliseconds; break;
                    case TimeType.L20: timeValue = vm.LoopTime?.L20?.TotalMilliseconds; break;
                    case TimeType.L21: timeValue = vm.LoopTime?.L21?.TotalMilliseconds; break;
                    case TimeType.L22: timeValue = vm.LoopTime?.L22?.TotalMilliseconds; break;
                    case TimeType.L23: timeValue = vm.LoopTime?.L23?.TotalMilliseconds; break;
                    case TimeType.L24: timeValue = vm.LoopTime?.L24?.TotalMilliseconds; break;
                    case TimeType.L25: timeValue = vm.LoopTime?.L25?.TotalMilliseconds; break;
                    case TimeType.L26: timeValue = vm.LoopTime?.L26?.TotalMilliseconds; break;
                    case TimeType.L27: timeValue = vm.LoopTime?.L27?.TotalMilliseconds; break;
                    case TimeType.L28: timeValue = vm.LoopTime?.L28?.TotalMilliseconds; break;
                    case TimeType.L29: timeValue = vm.LoopTime?.L29?.TotalMilliseconds; break;
                    case TimeType.L30: timeValue = vm.LoopTime?.L30?.TotalMilliseconds; break;
                    case TimeType.L31: timeValue = vm.LoopTime?.L31?.TotalMilliseconds; break;
                    case TimeType.L32: timeValue = vm.LoopTime?.L32?.TotalMilliseconds; break;
                    case TimeType.L33: timeValue = vm.LoopTime?.L33?.TotalMilliseconds; break;
                    case TimeType.L34: timeValue = vm.LoopTime?.L34?.TotalMilliseconds; break;
                    case TimeType.L35: timeValue = vm.LoopTime?.L35?.TotalMilliseconds; break;
                    case TimeType.L36: timeValue = vm.LoopTime?.L36?.TotalMilliseconds; break;
                    case TimeType.L37: timeValue = vm.LoopTime?.L37?.TotalMilliseconds; break;
                    case TimeType.L38: timeValue = vm.LoopTime?.L38?.TotalMilliseconds; break;
                    case TimeType.L39: timeValue = vm.LoopTime?.L39?.TotalMilliseconds; break;
                    case TimeType.L40: timeValue = vm.LoopTime?.L40?.TotalMilliseconds; break;
                    case TimeType.L41: timeValue = vm.LoopTime?.L41?.TotalMilliseconds; break;
                    case TimeType.L42: timeValue = vm.LoopTime?.L42?.TotalMilliseconds; break;
                    case TimeType.L43: timeValue = vm.LoopTime?.L43?.TotalMilliseconds; break;
                    case TimeType.L44: timeValue = vm.LoopTime?.L44?.TotalMilliseconds; break;
                    case TimeType.L45: timeValue = vm.LoopTime?.L45?.TotalMilliseconds; break;
                    case TimeType.L46: timeValue = vm.LoopTime?.L46?.TotalMilliseconds; break;
                    case TimeType.L47: timeValue = vm.LoopTime?.L47?.TotalMilliseconds; break;
                    case TimeType.L48: timeValue = vm.LoopTime?.L48?.TotalMilliseconds; break;
                    case TimeType.L49: timeValue = vm.LoopTime?.L49?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I1: timeValue = vm.XtraSectionTime.I1?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I2: timeValue = vm.XtraSectionTime.I2?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I3: timeValue = vm.XtraSectionTime.I3?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I4: timeValue = vm.XtraSectionTime.I4?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I5: timeValue = vm.XtraSectionTime.I5?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I6: timeValue = vm.XtraSectionTime.I6?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I7: timeValue = vm.XtraSectionTime.I7?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I8: timeValue = vm.XtraSectionTime.I8?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I9: timeValue = vm.XtraSectionTime.I9?.TotalMilliseconds; break;
                    case TimeType.XTRAFEED_I10: timeValue = vm.XtraSectionTime.I10?.TotalMilliseconds; break;
                }
            }
            // A missing measurement skips all argument work, and the outputs stay null.
            if (timeValue != null) // If value has been found, set to graph
            {
                // Get race and passing TIme
                double? timeValueRace = -1;
                long? timeValueTime = -1;
                // Race and passing times are fetched only for the two time-based axes; lap-based
                // axes use the lap number and ignore these values.
                if (_selectedXAxisType == AxisType.RaceTime || _selectedXAxisType == AxisType.TimeOfTheDay)
                {
                    // Times on the view model are preferred; the service lookups below by car,
                    // current session and lap number are fallbacks.
                    if (vm.Racetime.HasValue && vm.PassingTime != null)
                    {
                        timeValueRace = vm.Racetime.Value;
                        timeValueTime = vm.PassingTime.Value;
                    }
                    else if (Equals(_selectedTimeType, TimeType.FL)) // lap time
                    {
                        // By lapnumber
                        LapTime lap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(vm.CarId, _currentSessionId, vm.LapNumber);
                        if (lap != null)
                        {
                            timeValueRace = lap.RaceTime;
                            timeValueTime = lap.PassingTime;
                        }
                    }
                    else if (IsSelectedTimeTypeInter())       // intermediate time
                    {
                        // By lapnumber
                        InterTime time = _srvTimes.GetInterTimeByCarSessionLapNumberAndType(vm.CarId, _currentSessionId, vm.LapNumber, (TimeType)_selectedTimeType);
                        // FL is tested before this branch, so IsSelectedTimeTypeInter, which is
                        // true for every value up to _interLast, does not catch lap times here.
                        if (time != null)
                        {
                            timeValueRace = time.RaceTime;
                            timeValueTime = time.PassingTime;
                        }
                    }
                    else    // speed
                    {
                        // Fetches the whole speed list for the car and session on each call, then
                        // takes the first entry matching this speed type and lap.
                        SpeedAc speed = _srvTimes.GetAllSpeedAcsByCarAndSession(vm.CarId, _currentSessionId, true).
                            FirstOrDefault(x => x.SpeedAcType == speedType && x.LapNumber == vm.LapNumber);
                        if (speed != null)
                        {
                            timeValueRace = speed.RaceTime;
                            timeValueTime = speed.PassingTime;
                        }
                    }
                }
                // The double and long casts pass the found values, or the -1 defaults, to the
                // overload that picks the axis argument.
                GetArgumentAndValue(vm.LapNumber, (double)timeValueRace, (long)timeValueTime, (double)timeValue, out argument, out value);
            }
        }

        /// <summary>
        /// A time becomes today's UTC midnight plus the milliseconds, so that Value can be a
        /// DateTime (92,345 ms gives 00:01:32.345 today). A speed stays a double.
        /// </summary>
        public void GetArgumentAndValue(int lapNumber, double raceTime, long passingTime, double inputValue, out object argument, out object value)
        {
            argument = null;
            value = !IsSelectedTimeTypeSpeed() ? DateTime.UtcNow.Date.AddMilliseconds(inputValue) : (object)inputValue;
            // All three lap-based axes start with the lap number; SortTable later replaces it with
            // a position or a percentage on the Percent and LapNumberRelative axes.
            if (_selectedXAxisType == AxisType.LapNumber || _selectedXAxisType == AxisType.LapNumberRelative || _selectedXAxisType == AxisType.Percent)
            {
                argument = lapNumber;
            }
            else if (_selectedXAxisType == AxisType.RaceTime && raceTime > 0)
            {
                // Non-positive race times, including the -1 default, leave the argument null.
                argument = raceTime;
            }
            else if (_selectedXAxisType == AxisType.TimeOfTheDay && passingTime > 0)
            {
                // Integer division by 1000 drops the remainder before conversion (12,345,678
                // becomes 12,345), so time-of-day arguments have whole-second precision.
                argument = AtomConverter.UnixTimeStampToDateTime(passingTime / 1000, false);
            }
        }

        public bool IsSelectedTimeTypeInter()
        {
            // Unboxes the selection as TimeType and compares its number, so FL and every time type
            // up to the largest one return true.
            return (int)(TimeType)_selectedTimeType <= (int)_interLast;
        }

        public bool IsSelectedTimeTypeSpeed()
        {
            // Example: a selection worth 1000 plus SpeedType.V1's number maps back to V1 and falls
            // inside the enum's range.
            SpeedType speedType = (SpeedType)((int)(SpeedType)_selectedTimeType - 1000);
            return speedType >= _speedFirst && speedType <= _speedLast;
        }

        public bool IsSelectedTimeTypeLapTime()
        {
            return (TimeType)_selectedTimeType == TimeType.FL;
        }

        /// <summary>
        /// Adds data row to result datatable for given argument, value and laptime column
        /// </summary>
        /// <param name="id">Car/driver ID</param>
        /// <param name="lapNumber">LapNumber</param>
        /// <param name="argument">X axis</param>
        /// <param name="value">Y axis</param>
        /// <param name="forceNew">Force new data row</param>
        public void AddData(long id, int lapNumber, object argument, object value, bool forceNew = false)
        {
            // Rows need an X value; a null or NaN argument adds nothing.
            if (argument == null) return;   // do not continue with null argument
            if (argument is double && double.IsNaN((double)argument)) return;    // do not continue with NaN
            // NaN and exact zero values become null, so they are stored as DBNull gaps instead of
            // points at zero.
            if (value is double)
            {
                double doubleValue = (double)value;
                if (double.IsNaN(doubleValue) || doubleValue == 0d)
                    value = null;
            }
            if (value is DateTime)
            {
                // A DateTime made from 0 ms, or from any whole number of days, has a zero time of
                // day and is likewise treated as missing.
                if (((DateTime)value).TimeOfDay.TotalMilliseconds == 0d)
                    value = null;
            }
            // The averaged axes cannot hold gaps, so null values are dropped there; on other axes
            // they are kept as DBNull rows that break the line.
            if (value == null)
                if (_selectedXAxisType == AxisType.Percent || _selectedXAxisType == AxisType.LapNumberRelative)
                    return; // do not import zeros

            // Ids without a prepared table are ignored.
            if (!_dataTables.TryGetValue(id, out DataTable dataTable) || dataTable?.Columns == null)
                return;

            // With forceNew the lookup is skipped, so repeated calls for the same lap add
            // duplicate rows.
            DataRow row = null;
            // Find for the last row
            if (!forceNew)
                row = this.FindRow(dataTable, ColumnNameLapNumber, lapNumber);

            if (row == null)
            {
                // Add new row
                row = AddDataNewRow(dataTable, argument, value, lapNumber, forceNew);
                // Forced appends skip the single-point table; callers that use forceNew rebuild it
                // with SetSinglePointData.
                if (forceNew)
                    return;

                // Create datatable point for single values
                if (!_dataTablesSinglePoint.TryGetValue(id, out DataTable singleDataTable) || singleDataTable?.Columns == null)
                    return;
                // The single-point table gets a point at each edge of a gap. Example: values 90 s,
                // 91 s, null give single points 90 and 91. Values null, 91 s, 92 s give only 91.
                if (dataTable.Rows.Count == 1)
                {
                    // First value (not 0)
                    if (value != null)
                        AddDataNewRow(singleDataTable, argument, value, lapNumber, forceNew);
                }
                else
                {
                    // Takes the row before the last one as the neighbour of the row just added.
                    DataRow previousRow = dataTable.Rows[dataTable.Rows.Count - 2];
                    if (value == null)
                    {
                        // Current row is null
                        if (previousRow["Value"] != DBNull.Value)
                            // Previous row is not null - add new point
                            AddDataNewRow(singleDataTable, previousRow[ColumnNameArgument], previousRow["Value"],
                                (int)previousRow[ColumnNameLapNumber], forceNew);            // if current point is empty - add last point to invoke not-single row
                    }
                    else
                    {
                        // Current row has value
                        if (previousRow["Value"] == DBNull.Value)
                            // Previous row is null - add new point
                            AddDataNewRow(singleDataTable, row[ColumnNameArgument], row["Value"],
                                (int)row[ColumnNameLapNumber], forceNew);
                    }
                }
            }
            else
            {
                // Replace existing row
                var oldArgument = row[ColumnNameArgument];
                // Replacing a row updates Argument and Value but leaves ValueRaw unchanged.
                object oldVal = row["Value"];
                object newVal = value == null ? DBNull.Value : value;
                // Skips the write when nothing changed, which avoids needless change events on
                // bound tables.
                if (Equals(oldArgument, argument) && Equals(oldVal, newVal))
                    return;     // Values are same - do not update

                row[ColumnNameArgument] = argument;
                row["Value"] = newVal;
                // If the value changed between present and missing, the gap edges move, so the
                // single-point table for the id is rebuilt via SetSinglePointData(id) instead of
                // being patched.
                if ((value == null && oldVal != DBNull.Value) || (value != null && oldVal == DBNull.Value))
                {
                    SetSinglePointData(id);
                    return;
                }
                // Update single datatable
                if (!_dataTablesSinglePoint.TryGetValue(id, out DataTable singleDataTable) || singleDataTable?.Columns == null)
                    return;
                // Otherwise only the matching single point, if any, follows the new argument and
                // value.
                var singlerow = this.FindRow<object>(singleDataTable, ColumnNameLapNumber, lapNumber);
                if (singlerow != null)
                {
                    singlerow[ColumnNameArgument] = argument;
                    // A single-point row that holds no value is left without one.
                    if (singlerow["Value"] != DBNull.Value)
                        singlerow["Value"] = newVal;
                }
            }
        }

        /// <summary>
        /// Writes the same value to Value and ValueRaw, so SortTable can later overwrite Value and
        /// still read the original.
        /// </summary>
        public DataRow AddDataNewRow(DataTable dataTable, object argument, object value, int lapNumber, bool addAtTheEnd)
        {
            DataRow row = dataTable.NewRow();
            row[ColumnNameArgument] = argument;
            row["Value"] = value ?? DBNull.Value;
            row[ColumnNameLapNumber] = lapNumber;
            // Rows go to the end when forced, when the table is empty, or on the averaged axes,
            // which SortTable reorders anyway.
            row[ColumnNameValueRaw] = value ?? DBNull.Value;
            // Proper point sort - insert
            if (addAtTheEnd || dataTable.Rows.Count == 0 || _selectedXAxisType == AxisType.Percent || _selectedXAxisType == AxisType.LapNumberRelative)
                dataTable.Rows.Add(row);
            else
            {
                // Otherwise it scans from the end for the last row whose absolute lap number is
                // not above the new one, and inserts after it. Example: laps 1, 2, -2, 4 plus lap
                // 3 give 1, 2, -2, 3, 4.
                for (int i = dataTable.Rows.Count; i > 0; i--)
                    if (dataTable.Rows[i - 1][ColumnNameLapNumber] is int)
                    {
                        int destLap = (int)dataTable.Rows[i - 1][ColumnNameLapNumber];
                        // Absolute values let a pit row at -N sort next to lap N.
                        if (Math.Abs(destLap) <= Math.Abs(lapNumber))
                        {
                            dataTable.Rows.InsertAt(row, i);
                            break;
                        }
                    }
            }
            return row;
        }

        public bool IsStintNumberSelectionEnabled()
        {
            // True only when at least one valid stint number was parsed.
            return !EnumerableTools.IsNullOrEmpty(_stintNumbersList);
        }

        public bool IsSelectedStintNumber(int stintNumber)
        {
            // With no filter, every stint counts as selected.
            return EnumerableTools.IsNullOrEmpty(_stintNumbersList) || _stintNumbersList.Contains(stintNumber);
        }

        #endregion

        #region Private

        /// <summary>
        /// Routes one lap to the right table and applies the stint filter. It also adds a null
        /// marker row after a pit-in lap.
        /// </summary>
        private void AddData(LaptimeViewModel vm, bool forceNew)
        {
            GetArgumentAndValue(vm, out object argument, out object valueData);
            long id = DriversMode ? vm.DriverId : vm.CarId;
            // IsSelectedStintNumber returns true when the list is empty, so Min and Max below
            // never run on an empty list.
            if (!IsSelectedStintNumber(vm.StintNumber))
            {
                // Not selected stint number - check for boundaries
                if (vm.StintNumber < _stintNumbersList.Min() || vm.StintNumber > _stintNumbersList.Max())
                    return;     // Out of range - skip
                // Example: with filter "2;4", stints 1 and 5 are skipped, while stint 3 keeps its
                // row with a null value, so lines show a gap instead of joining stints 2 and 4.
                valueData = null;   // In range - render NULL value
            }
            // Laps not marked as used get no data row, but a pit-in lap still gets its marker
            // below.
            if (vm.IsUsed)
            {
                AddData(id, vm.LapNumber, argument, valueData, forceNew);
            }
            // Adds a null row at the negated lap number with the same argument, which ends the
            // line after a pit stop. On the averaged axes AddData drops it, since the value is
            // null.
            if (vm.PitInRaceTime != null && vm.PitInRaceTime.Value > 0)
            {
                // add zero at the end
                AddData(id, -vm.LapNumber, argument, null, forceNew);
            }
        }

        /// <summary>
        /// Sort values in datatable (for ylt)
        /// </summary>
        private void SortTable(long id)
        {
            // Missing ids are ignored.
            if (_dataTables.TryGetValue(id, out DataTable dataTable))
            {
                DataView dataView = dataTable.DefaultView;
                // Orders rows by lap number, ascending for times and descending for speeds; the
                // loops below write in this view order.
                dataView.Sort = ColumnNameLapNumber + (IsSelectedTimeTypeSpeed() ? " desc" : " asc");
                // Percent: arguments are spread evenly from 0 to 100, so 5 rows give 0, 25, 50, 75
                // and 100, and a single row gets 0.
                if (_selectedXAxisType == AxisType.Percent)
                {
                    // arguments 0-100%
                    for (int j = 0; j < dataView.Count; j++)
                    {
                        // The one-row check avoids dividing by zero in the formula below.
                        if (dataTable.Rows.Count <= 1)
                            dataView[j].Row[ColumnNameArgument] = 0d;
                        else
                            dataView[j].Row[ColumnNameArgument] = (double)j / ((double)dataTable.Rows.Count - 1) * 100;
                    }
                }
                else
                {
                    // output times from 0 (it always start with some non 0 number)
                    if (dataTable.Rows.Count > 0)
                    {
                        // Other axes: each row's Value becomes the running average of ValueRaw up
                        // to that row, and its Argument becomes its 1-based position.
                        double sum = 0;
                        DateTime? sumFromZero = null;
                        for (int j = 0; j < dataView.Count; j++)
                        {
                            object value = dataView[j].Row[ColumnNameValueRaw];
                            if (value is DateTime)
                            {
                                DateTime dtval = (DateTime)value;
                                // Averages DateTime values as milliseconds past the first row's
                                // date. Raw lap times of 90,000 and 92,000 ms give values of
                                // 90,000 and 91,000 ms after midnight.
                                if (sumFromZero == null)
                                    sumFromZero = dtval.Date;
                                sum += ((DateTime)dtval - (DateTime)sumFromZero).TotalMilliseconds;
                                double avg = sum / (j + 1);
                                dataView[j].Row["Value"] = ((DateTime)sumFromZero).AddMilliseconds(avg);
                                dataView[j].Row[ColumnNameArgument] = j + 1;
                            }
                            else if (value is double)
                            {
                                double doubleVal = (double)value;
                                // Speeds are averaged directly: 200, 210 and 220 become 200, 205
                                // and 210.
                                sum += doubleVal;
                                double avg = sum / (j + 1);
                                dataView[j].Row["Value"] = avg;
                                dataView[j].Row[ColumnNameArgument] = j + 1;
                            }
                        }
                    }
                }
            }
        }

        private bool FindTimeType(Tuple<Enum, string> tuple)
        {
            // Predicate GetGraphName uses to find the selected time type's label; it uses Equals
            // because both sides are boxed enums.
            return Equals(_selectedTimeType, tuple.Item1);
        }

        /// <summary>
        /// Predicate GetGraphName uses to find the label of the selected X axis.
        /// </summary>
        private bool FindAxisType(Tuple<AxisType, string> tuple)
        {
            return tuple.Item1 == _selectedXAxisType;
        }

        #endregion
    }
}
