/*
 * Holds, under one lock, the data of a chart: a list of car or driver view models, and for each
 * one a main table and a single-point table keyed by its id. RefreshAllData reads the current
 * session and its cars from the services set by InitServices, so that call comes first. It then
 * rebuilds both table sets through the derived CreateDataTable and calls SetData so the derived
 * class can fill them. The selection, either local or event-wide, is mapped to curve ids and then
 * to the tables handed to the chart as series.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using NLog;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource;

/// <summary>
/// Data of a chart that draws one curve per car (or per driver in drivers mode): one table per
/// curve, keyed by car or driver id, plus a table of the isolated points a line cannot show.
/// The derived charts say which columns a table has and what goes in it.
/// </summary>
public abstract class CarGraphDataSourceBase : ISeriesDataSource
{
	public const string ColumnNameArgument = "Argument";
	/// <summary>
	/// SetSinglePointData tests this column for DBNull, so every table built by CreateDataTable
	/// needs a Value column.
	/// </summary>
	private const string ColumnNameValue = "Value";

	protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	protected IServiceContextSelector _srvCtxSelector;
	protected IServiceTimes _srvTimes;
	protected IServiceCarDriver _srvCar;
	protected IServiceEventSession _srvEventSession;
	protected IServiceCarSelection _srvCarSelection;

	/// <summary>
	/// Guards the curve list, both table dictionaries and the car list; LockSyncDatatable exposes
	/// it so readers outside can take the same lock.
	/// </summary>
	protected readonly object _lockSyncDatatable = new object();
	protected readonly Dictionary<long, DataTable> _dataTables = new Dictionary<long, DataTable>();
	protected readonly Dictionary<long, DataTable> _dataTablesSinglePoint = new Dictionary<long, DataTable>();
	protected readonly ObservableCollection<GraphCarDriverViewModel> _carsOrDrivers = new ObservableCollection<GraphCarDriverViewModel>();
	protected readonly ObservableCollection<Tuple<AxisType, string>> _xaxisTypes = new ObservableCollection<Tuple<AxisType, string>>();
	/// <summary>Car number and class of each car the chart has a curve for.</summary>
	protected readonly List<Tuple<string, string>> lstCarsOrDriversGraph = new List<Tuple<string, string>>();
	protected readonly TablesRowFilter _dataTablesView;

	protected AxisType _selectedXAxisType;
	protected bool _showExtrapolated;
	protected long _currentSessionId;
	protected SessionType _sessionType;
	private List<string> _selectedCars;
	private List<string> _selectedDrivers;
	private double? _xAxisLastScale;

	protected CarGraphDataSourceBase()
	{
		// Wraps the dictionary instance itself and reads its tables only when a filter is set, so
		// a filter set later reaches tables added after construction.
		_dataTablesView = new TablesRowFilter(_dataTables);
	}

	public ObservableCollection<Tuple<AxisType, string>> XAxisTypes => _xaxisTypes;
	public AxisType SelectedXAxisType { get => _selectedXAxisType; set => _selectedXAxisType = value; }
	public bool ShowExtrapolated { get => _showExtrapolated; set => _showExtrapolated = value; }
	public bool ShowGlobalSelection { get; set; }
	public bool RangeManualEnabled { get; set; }
	public bool ShowWatchedOnly { get; set; }
	public bool DriversMode { get; set; }
	public virtual double? XAxisLastScale => _xAxisLastScale;
	public IList<GraphCarDriverViewModel> CarsOrDrivers => _carsOrDrivers;
	public Dictionary<long, DataTable> DataTables => _dataTables;
	public Dictionary<long, DataTable> DataTablesSinglePoint => _dataTablesSinglePoint;
	public object LockSyncDatatable => _lockSyncDatatable;
	public long CurrentSessionId => _currentSessionId;
	public SessionType SessionType => _sessionType;
	public bool IsInitializing { get; private set; }

	public void InitServices(IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection)
	{
		_srvCtxSelector = srvCtx;
		_srvTimes = srvTimes;
		_srvCar = srvCar;
		_srvEventSession = srvEventSession;
		_srvCarSelection = srvCarSelection;
	}

	/// <summary>
	/// Copies the settings only; no table is reloaded or refiltered here.
	/// </summary>
	public virtual void SetDataSourceArgs(CarGraphDataSourceBaseArgs args)
	{
		_selectedXAxisType = args.SelectedXAxisType;
		ShowGlobalSelection = args.ShowGlobalSelection;
		RangeManualEnabled = args.RangeManualEnabled;
		ShowWatchedOnly = args.ShowWatchedOnly;
		DriversMode = args.DriversMode;
		_selectedCars = args.SelectedCars;
		_selectedDrivers = args.SelectedDrivers;
		_xAxisLastScale = args.XAxisLastScale;
		_showExtrapolated = args.ShowExtrapolated;
	}

	public abstract string GetGraphName();
	public abstract DataTable CreateDataTable(string name);
	public virtual void SetData() { }
	public virtual void FilterData() { }
	public virtual void SortData() { }
	public virtual bool LoadSelectedData() => false;
	public virtual void SetScales() { }
	public virtual void LoadData() => RefreshAllData();
	public void BeginInitializing() => IsInitializing = true;
	public void EndInitializing() => IsInitializing = false;
	public void Refresh() => ClearData();
	public virtual void RefreshChart() => FilterData();

	/// <summary>The curves the chart's own selection names (car numbers, or driver key names).</summary>
	public virtual List<string> GetLocalSelection() => (DriversMode ? _selectedDrivers : _selectedCars) ?? new List<string>();

	/// <summary>The selected curves: the event-wide selection when the chart follows it, else its own.</summary>
	public List<string> GetSelectedCarsOrDrivers()
	{
		// Falls back to the chart's own list when the chart does not follow the event selection or
		// no selection service was given. Otherwise only entries of the current event flagged
		// ShowInGraph count.
		if (!ShowGlobalSelection || _srvCarSelection == null)
			return GetLocalSelection();
		long eventId = _srvCtxSelector.CurrentEventId;
		return DriversMode
			? _srvCarSelection.GetAllDriverSelectionByEvent(eventId).Where(d => d.ShowInGraph).Select(d => d.KeyName).ToList()
			: _srvCarSelection.GetAllCarSelectionByEvent(eventId).Where(c => c.ShowInGraph).Select(c => c.CarNumber).ToList();
	}

	public List<long> GetCurrentSelectionIds()
	{
		// The selection is read before the lock is taken; each curve whose KeyName appears in it
		// gives its id.
		var selection = GetSelectedCarsOrDrivers();
		lock (_lockSyncDatatable)
			return _carsOrDrivers.Where(c => selection.Contains(c.KeyName)).Select(c => c.Id).ToList();
	}

	/// <summary>The table of each selected curve, by curve name.</summary>
	public Dictionary<string, object> GetSeriesDatasource()
	{
		// A selected curve with no table yet is left out. The key is DisplayName, or KeyName when
		// that is null, so two curves with the same name make ToDictionary throw.
		var ids = GetCurrentSelectionIds();
		lock (_lockSyncDatatable)
			return _carsOrDrivers.Where(c => ids.Contains(c.Id) && _dataTables.ContainsKey(c.Id)).ToDictionary(c => c.DisplayName ?? c.KeyName, c => (object)_dataTables[c.Id]);
	}

	/// <summary>
	/// Reads the dictionary without the lock; an id stays new until RefreshAllData builds its
	/// table.
	/// </summary>
	public bool IsNewCarOrDriver(long id) => !_dataTables.ContainsKey(id);

	public string GetCurveName(long id) => _carsOrDrivers.FirstOrDefault(c => c.Id == id)?.DisplayName;

	public DataRow FindRow<T>(DataTable dataTable, string column, T value)
	{
		if (dataTable == null) return null;
		// Scans from the last row back, so with several matches the latest row is returned; a null
		// table or no match gives null. Equals compares boxed values, so T must match the stored
		// type: an int 5 does not equal a long 5.
		for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
			if (Equals(dataTable.Rows[i][column], value)) return dataTable.Rows[i];
		return null;
	}

	/// <summary>
	/// Empties the curves and tables but keeps the session id and type read by the last
	/// RefreshAllData.
	/// </summary>
	public virtual void ClearData()
	{
		lock (_lockSyncDatatable)
		{
			_carsOrDrivers.Clear();
			lstCarsOrDriversGraph.Clear();
			_dataTables.Clear();
			_dataTablesSinglePoint.Clear();
		}
	}

	/// <summary>Rebuilds the curves of the current session's cars (or drivers) and fills them.</summary>
	public virtual void RefreshAllData()
	{
		lock (_lockSyncDatatable)
		{
			_currentSessionId = _srvCtxSelector.CurrentSessionId;
			// An unknown session gives Not_Defined instead of failing.
			_sessionType = _srvEventSession.SessionMng.GetValue(_currentSessionId)?.SessionType ?? SessionType.Not_Defined;
			_carsOrDrivers.Clear();
			lstCarsOrDriversGraph.Clear();
			_dataTables.Clear();
			_dataTablesSinglePoint.Clear();
			// A null list from the service gives no curves. Each car kept by the watched filter
			// gets two tables of the same schema, both named by its KeyName.
			foreach (var c in _srvCar.GetCurrentGraphCarDriverViewModels(DriversMode) ?? Enumerable.Empty<GraphCarDriverViewModel>())
			{
				if (ShowWatchedOnly && !c.Watch) continue;
				_carsOrDrivers.Add(c);
				_dataTables[c.Id] = CreateDataTable(c.KeyName);
				_dataTablesSinglePoint[c.Id] = CreateDataTable(c.KeyName);
			}
			ApplyNewCarsOrDriversToFilteredCarsOrDriversGraph(_carsOrDrivers.Select(c => new Tuple<string, string>(c.CarNumber, c.Category)).ToList());
		}
		// Runs after the lock is released, with the curves and their empty tables already in
		// place.
		SetData();
	}

	protected void ApplyNewCarsOrDriversToFilteredCarsOrDriversGraph(List<Tuple<string, string>> newCarsOrDrivers)
	{
		// Deduplicates by car number: the first tuple for a number is kept, and a later category
		// for that number is ignored.
		foreach (var c in newCarsOrDrivers)
			if (!lstCarsOrDriversGraph.Any(g => g.Item1 == c.Item1)) lstCarsOrDriversGraph.Add(c);
	}

	protected void SetSinglePointData()
	{
		lock (_lockSyncDatatable)
			foreach (long id in _dataTables.Keys.ToList()) SetSinglePointData(id);
	}

	/// <summary>
	/// Copies into the single-point table the points a line cannot draw: a value whose neighbours
	/// (or the table ends) on both sides are empty.
	/// </summary>
	protected void SetSinglePointData(long id)
	{
		// Does nothing when either table is missing for the id; otherwise the single-point table
		// is rebuilt from scratch.
		if (!_dataTables.TryGetValue(id, out var table) || !_dataTablesSinglePoint.TryGetValue(id, out var single)) return;
		single.Clear();
		bool HasValue(int i) => i >= 0 && i < table.Rows.Count && table.Rows[i][ColumnNameValue] != DBNull.Value;
		// Example: values 10, null, 20, null, 30, 40 copy rows 0 and 2, while rows 4 and 5 are
		// neighbours and stay out. Rows are copied through ItemArray, so both tables must share
		// one column layout.
		for (int i = 0; i < table.Rows.Count; i++)
			if (HasValue(i) && !HasValue(i - 1) && !HasValue(i + 1))
				single.Rows.Add(table.Rows[i].ItemArray);
	}

	/// <summary>Sets one row filter on the views of all the tables.</summary>
	protected sealed class TablesRowFilter(Dictionary<long, DataTable> tables)
	{
		public string RowFilter
		{
			// There is no getter. Tables created after the last set, as RefreshAllData creates,
			// keep an empty filter until the filter is set again.
			set { foreach (var t in tables.Values) t.DefaultView.RowFilter = value; }
		}
	}
}
