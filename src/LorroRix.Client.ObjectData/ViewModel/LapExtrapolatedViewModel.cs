/*
 * Extends a lap-extrapolation object with display fields and a set of custom values keyed by
 * parent column id, so each column holds at most one value. AddCustomValue inserts or updates and
 * reports which happened, and the remove and clear methods drop entries. CarNumber and DriverName
 * notify on every assignment, even an unchanged one.
 */
using System.Collections.Generic;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
	public class LapExtrapolatedViewModel : LapExtrapolated, IViewModelWithCustomValues, IObjectWithContext
	{

		#region fields
		
		private string _carNumber;
		private string _driverName;
		/// <summary>
		/// SortedList keeps entries ordered by ParentColumnId.
		/// </summary>
		private SortedList<long, ICustomValue> _customValues;

		#endregion

		#region constructors

		public LapExtrapolatedViewModel()
		{
			_customValues = new SortedList<long, ICustomValue>();
		}

		#endregion

		#region public properties
		
		public string CarNumber
		{
			get => _carNumber;
			set
			{
				_carNumber = value;
				OnPropertyChanged(nameof(CarNumber));
			}
		}

		public string DriverName
		{
			get => _driverName;
			set
			{
				_driverName = value;
				OnPropertyChanged(nameof(DriverName));
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so edits made through it skip AddCustomValue's
		/// change reporting.
		/// </summary>
		public SortedList<long, ICustomValue> CustomValues => _customValues;

		#endregion
		
		#region public methods

		public CustomValuesChangeType AddCustomValue(ICustomValue value)
		{
			var result = CustomValuesChangeType.None;

			if (value is null)
			{
				return result;
			}

			// Guards against a null list even though the constructor creates one.
			_customValues ??= new SortedList<long, ICustomValue>();
			
			if (!_customValues.ContainsKey(value.ParentColumnId))
			{
				_customValues.Add(value.ParentColumnId, value);
				result = CustomValuesChangeType.Added;
			}
			else
			{
				// Updates the stored object in place rather than storing the incoming one: stored
				// {column 5, 1.2} plus incoming {column 5, 1.4} leaves the stored object holding
				// 1.4 and returns Modified; a null stored entry returns None.
				var customValue = _customValues[value.ParentColumnId];

				if (customValue != null)
				{
					customValue.Id    = value.Id;
					customValue.Value = value.Value;
					result            = CustomValuesChangeType.Modified;
				}
			}

			return result;
		}
		
		public void RemoveCustomValue(ICustomValue value)
		{
			if (value is null || _customValues is null)
			{
				return;
			}
			
			// Matches by column id alone, so any value with the same ParentColumnId removes the
			// stored entry; a missing key does nothing.
			_customValues.Remove(value.ParentColumnId);
		}
		
		public void ClearCustomValues()
		{	
			if (_customValues is null)
			{
				return;
			}
			
			_customValues.Clear();
		}

		#endregion

	}
}
