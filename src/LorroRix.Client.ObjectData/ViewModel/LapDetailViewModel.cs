/*
 * A bindable record for one lap of one car in one session. Each setter stores its value and raises
 * a change notification through the base class only when the value actually differs, so assigning
 * the same value again triggers no refresh. Display attributes supply labels for generated fields,
 * while CarId and SessionId are marked to be left out of them. NotifyPropertyChanged lets outside
 * code raise a notification for a named property.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Atom.Mvp.Wpf;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel;

public class LapDetailViewModel : ViewModelBase, IObjectWithContext
{

	private long _carId;
	private long _sessionId;
	private TimeType _timeType;
	private int    _lapNumber;
	private string _carNameDisplay;
	private double _value;
	private long   _passingTime;
	private double _raceTime;

	public LapDetailViewModel()
	{
	}
	
	/// <summary>
	/// Assigns the backing fields directly, so no change notifications fire during construction.
	/// </summary>
	public LapDetailViewModel(long sessionId, long carId, int lapNumber)
	{
		_carId     = carId;
		_lapNumber = lapNumber;
		_sessionId = sessionId;
	}

	[Display(ShortName = "Lap Number", Description = "Lap number")]
	public int LapNumber
	{
		get => _lapNumber;
		set
		{
			if (_lapNumber != value)
			{
				_lapNumber = value;
				OnPropertyChanged(nameof(LapNumber));
			}
		}
	}
	
	[Display(AutoGenerateField = false)]
	public long CarId
	{
		get => _carId;
		set
		{
			if (_carId != value)
			{
				_carId = value;
				OnPropertyChanged(nameof(CarId));
			}
		}
	}

	[Display(AutoGenerateField = false)]
	public long SessionId
	{
		get => _sessionId;
		set
		{
			if (_sessionId != value)
			{
				_sessionId = value;
				OnPropertyChanged(nameof(SessionId));
			}
		}
	}
	
	[Display(ShortName = "Car", Description = "Car")]
	public string CarNameDisplay
	{
		get => _carNameDisplay;
		set
		{
			if (_carNameDisplay != value)
			{
				_carNameDisplay = value;
				OnPropertyChanged(nameof(CarNameDisplay));
			}
		}
	}

	/// <summary>
	/// Stored as a raw long; the attribute labels it UTC, but no conversion or validation happens
	/// here.
	/// </summary>
	[Display(ShortName = "PassingTime", Description = "Passing time (UTC)")]
	public long PassingTime
	{
		get => _passingTime;
		set 
		{
			if (_passingTime != value)
			{
				_passingTime = value;
				OnPropertyChanged(nameof(PassingTime));
			}
		}
	}

	[Display(ShortName = "Racetime", Description = "Race time")]
	public double RaceTime
	{
		get => _raceTime;
		set
		{
			if (_raceTime != value)
			{
				_raceTime = value;
				OnPropertyChanged(nameof(RaceTime));
			}
		}
	}
	
	[Display(ShortName = "Time type", Description = "Time type")]
	public TimeType TimeType
	{
		get => _timeType;
		set
		{
			if (_timeType != value)
			{
				_timeType = value;
				OnPropertyChanged(nameof(TimeType));
			}
		}
	}

	[Display(ShortName = "Value", Description = "Value")]
	public double Value
	{
		get => _value;
		set
		{
			// Exact double comparison, so any difference notifies; since NaN never equals itself,
			// assigning NaN notifies every time.
			if (_value != value)
			{
				_value = value;
				OnPropertyChanged(nameof(Value));
			}
		}
	}

	/// <summary>
	/// Null or empty names are dropped here and never reach OnPropertyChanged; any other string is
	/// passed through unchecked.
	/// </summary>
	public void NotifyPropertyChanged(string propName)
	{
		if (!string.IsNullOrEmpty(propName))
		{
			OnPropertyChanged(propName);
		}
	}
}
