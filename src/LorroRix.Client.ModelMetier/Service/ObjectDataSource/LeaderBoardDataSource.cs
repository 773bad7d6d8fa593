using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource;

/// <summary>
/// The leaderboard: one row per car of the current event, built by the times service, and the
/// session's ideal lap, made of the best time of each sector in the field and the car that set it.
/// </summary>
public class LeaderBoardDataSource(bool withGlobalState, SynchronizationContext context)
{
	private const int SectorCount = 10;

	private IServiceContextSelector _srvCtx;
	private IServiceTimes _srvTimes;
	private IServiceCarDriver _srvCar;
	private IServiceCalculation _srvCalcul;
	private IServiceRaceItem _srvRaceItem;
	private Dispatcher _dispatcher;
	private double? _checkeredFlagRaceTime;
	private TimeSpan? _idealLaptime;
	private TimeSpan?[] _idealSectorTime = new TimeSpan?[SectorCount];
	private string[] _idealSectorName = new string[SectorCount];
	private string[] _idealSectorCar = new string[SectorCount];

	/// <summary>Raised with the name of the ideal-lap property that changed.</summary>
	public event EventHandler<string> IdealPropertyChanged;

	public CrossThreadObservableCollection<LaptimeViewModel> Data { get; } = new CrossThreadObservableCollection<LaptimeViewModel>();

	/// <summary>Set when a driver name changed, so the next overall result rewrites the sector labels.</summary>
	public bool ForceIdealCarDriverRefresh { get; set; }

	public TimeSpan? IdealLaptime { get => _idealLaptime; set => Set(ref _idealLaptime, value, nameof(IdealLaptime)); }
	public TimeSpan?[] IdealSectorTime { get => _idealSectorTime; set => Set(ref _idealSectorTime, value, nameof(IdealSectorTime)); }
	public string[] IdealSectorName { get => _idealSectorName; set => Set(ref _idealSectorName, value, nameof(IdealSectorName)); }
	public string[] IdealSectorCar { get => _idealSectorCar; set => Set(ref _idealSectorCar, value, nameof(IdealSectorCar)); }

	public void InitServices(IServiceContextSelector serviceContextSelector, IServiceTimes serviceTimes, IServiceCarDriver serviceCarDriver, IServiceCalculation serviceCalcul, IServiceRaceItem serviceRaceItem = null)
	{
		_srvCtx = serviceContextSelector;
		_srvTimes = serviceTimes;
		_srvCar = serviceCarDriver;
		_srvCalcul = serviceCalcul;
		_srvRaceItem = serviceRaceItem;
	}

	public void SetDispatcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

	public void BeginInitializing() => Data.BeginUpdate();

	public void EndInitializing() => Data.EndUpdate();

	public void ClearData()
	{
		Data.Clear();
		_checkeredFlagRaceTime = null;
		IdealLaptime = null;
		IdealSectorTime = new TimeSpan?[SectorCount];
		IdealSectorName = new string[SectorCount];
		IdealSectorCar = new string[SectorCount];
	}

	/// <summary>Builds a row for each car of the event, then the ideal lap and the checkered flag.</summary>
	public void LoadData()
	{
		foreach (var car in _srvCar.GetAllCars(_srvCtx.CurrentEventId) ?? [])
			AddViewModelToDataCollection(CreateLaptimeViewModel(car));
		SetOverallData(_srvCalcul.CalculResultOverallManager.GetOverallCalculationResult());
		var finished = _srvRaceItem?.GetAllRaceItems(_srvCtx.CurrentSessionId)?.FirstOrDefault(i => i.ItemType == ItemType.RaceFinished || i.ItemType == ItemType.CheckeredFlag);
		if (finished != null)
			UpdateViewModelFinishedRacetime(finished.RaceTime);
	}

	public LaptimeViewModel GetViewModelFromData(long carId) => Data.FirstOrDefault(v => v.CarId == carId);

	public LaptimeViewModel CreateLaptimeViewModel(Car car) => car == null ? null : _srvTimes.CreateLaptimeViewModel(car, _dispatcher);

	/// <summary>Adds the row, or replaces the row of the same car.</summary>
	public void AddViewModelToDataCollection(LaptimeViewModel vm)
	{
		if (vm == null) return;
		vm.CheckeredFlagRaceTime = _checkeredFlagRaceTime;
		var old = GetViewModelFromData(vm.CarId);
		if (old == null) Data.Add(vm);
		else Data[Data.IndexOf(old)] = vm;
	}

	public void UpdateViewModelFinishedRacetime(double raceTime)
	{
		_checkeredFlagRaceTime = raceTime;
		foreach (var vm in Data.ToList())
			vm.CheckeredFlagRaceTime = raceTime;
	}

	/// <summary>The ideal lap: the field's best time in each sector, summed, with the car (and driver) that set it.</summary>
	public void SetOverallData(CalculationResult result)
	{
		var bestSectors = result?.InterTimeResult?.BestSectors;
		if (bestSectors == null) return;
		var times = new TimeSpan?[SectorCount];
		var names = new string[SectorCount];
		var cars = new string[SectorCount];
		for (int i = 0; i < SectorCount; i++)
		{
			if (!bestSectors.TryGetValue(TimeType.I1 + i, out var inter) || inter == null || inter.IntermediaryTime <= 0) continue;
			times[i] = TimeSpan.FromMilliseconds(inter.IntermediaryTime);
			names[i] = $"S{i + 1}";
			var car = _srvCar.CarMng.GetValue(inter.CarId);
			var driver = inter.DriverId > 0 ? _srvCar.DriverMng.GetDriver(inter.DriverId) : null;
			cars[i] = driver == null ? car?.CarNumber : $"{car?.CarNumber} {driver.ShortName}";
		}
		double ideal = result.LaptimeResult?.IdealLaptime ?? 0;
		IdealLaptime = ideal > 0 ? TimeSpan.FromMilliseconds(ideal) : times.Any(t => t.HasValue) ? TimeSpan.FromMilliseconds(times.Sum(t => t?.TotalMilliseconds ?? 0)) : null;
		IdealSectorTime = times;
		IdealSectorName = names;
		if (ForceIdealCarDriverRefresh || !cars.SequenceEqual(_idealSectorCar))
			IdealSectorCar = cars;
		ForceIdealCarDriverRefresh = false;
	}

	private void Set<T>(ref T field, T value, string name)
	{
		field = value;
		IdealPropertyChanged?.Invoke(this, name);
	}
}
