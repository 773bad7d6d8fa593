using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Queued service that keeps its rows per car (one row per lap, in lap order) and fills their
/// custom column values, for the grids that share its data.
/// </summary>
public abstract class ServiceWithCustomColumnBase<T> : ServiceAsync<LorroRixClientModel> where T : class, IViewModelWithCustomValues, IObjectWithContext
{
	protected readonly ChunkBindingList<long, T> _dataByCar = new ChunkBindingList<long, T>(100);

	protected ServiceWithCustomColumnBase() : base(500) { }

	/// <summary>Set while all the rows are being rebuilt.</summary>
	public bool IsInitializing { get; protected set; }

	protected void BeginUpdate() => _dataByCar.BeginUpdate();

	protected void EndUpdate()
	{
		_dataByCar.EndUpdate();
		_dataByCar.RefreshData();
	}

	protected void ClearData() => _dataByCar.ClearData();

	/// <summary>A row of the same car, lap and session replaces the one held.</summary>
	protected void SetDataToCollection(IEnumerable<T> datas)
	{
		if (datas.IsNullOrEmpty()) return;
		var cars = new HashSet<long>();
		foreach (var data in datas.OrderBy(x => x.CarId).ThenBy(x => x.LapNumber))
		{
			cars.Add(data.CarId);
			_dataByCar.Update(data.CarId, data, (x, y) => x.LapNumber == y.LapNumber && x.SessionId == y.SessionId);
		}
		foreach (var c in cars) _dataByCar.SortData(c, (x, y) => x.LapNumber.CompareTo(y.LapNumber));
	}

	protected void SetDataToCollection(T data) => SetDataToCollection(new[] { data });

	protected void RemoveDataToCollection(IEnumerable<T> datas)
	{
		if (datas.IsNullOrEmpty()) return;
		foreach (var data in datas.ToList())
			_dataByCar.Remove(data.CarId, data, (x, y) => x.LapNumber == y.LapNumber && x.SessionId == y.SessionId);
	}

	/// <summary>Removes the car's rows that match and returns them.</summary>
	protected IList<T> ClearDataByCriteria(long carId, Func<T, bool> criteria) => _dataByCar.Remove(carId, criteria);

	protected T FindLap(long carId, int lapNumber)
		=> _dataByCar.TryGetValue(carId, out var laps) ? laps.LastOrDefault(l => l.LapNumber == lapNumber) : null;

	/// <summary>The row of the same car and lap as the probe, and the row of the lap before.</summary>
	protected (T lap, T previousLap) FindLapAndPreviousLap(T probe)
		=> (FindLap(probe.CarId, probe.LapNumber), FindLap(probe.CarId, probe.LapNumber - 1));

	/// <summary>The custom values of the event, session, car, car in session and of the given laps.</summary>
	protected CustomValuesBag PrepareCustomValues(long eventId, long sessionId, long carId, IList<int> lapNumbers, IList<CustomField> fields)
	{
		var srv = Mdl.SrvCustomFieldValue;
		if (fields.IsNullOrEmpty()) return new CustomValuesBag();
		return new CustomValuesBag
		{
			ValuesByEvent = srv.GetCustomValuesByEvent(eventId, fields),
			ValuesBySession = srv.GetCustomValuesBySession(sessionId, fields),
			ValuesByCar = srv.GetCustomValuesByCar(carId, fields),
			ValuesByCarSession = srv.GetCustomValuesByCarSession(sessionId, carId, fields),
			ValuesByLap = srv.GetCustomValuesByLap(sessionId, carId, lapNumbers, fields),
		};
	}

	/// <summary>Adds to the row the values that apply to it; values of its own lap come last.</summary>
	protected void AddCustomValuesToViewModel(CustomValuesBag bag, T vm)
	{
		if (bag == null || vm == null) return;
		var lapValues = bag.ValuesByLap != null && bag.ValuesByLap.TryGetValue(vm.LapNumber, out var l) ? l : null;
		foreach (var values in new[] { bag.ValuesByEvent, bag.ValuesBySession, bag.ValuesByCar, bag.ValuesByCarSession, lapValues })
			if (values != null)
				foreach (var v in values) vm.AddCustomValue(new CustomValueViewModel(v));
	}
}
