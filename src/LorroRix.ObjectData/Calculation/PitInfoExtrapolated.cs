/*
 * Pit stop data for one car, session and lap: the racetimes of pit entry and exit plus the pit
 * time, each nullable so an unknown value stays null. Each setter throws once the object is
 * read-only and otherwise raises a change notification under its property name. The data-contract
 * attributes sit on the private fields, so serialization reads and writes them without going
 * through the setters' read-only check.
 */
using System;
using System.Runtime.Serialization;

using Atom.Mvp;

namespace LorroRix.ObjectData.Calculation
{
	[DataContract]
	public sealed class PitInfoExtrapolated : ReadOnlyViewModelBase, ICloneable
	{
		[DataMember(Order = 1)] private long _carId;

		[DataMember(Order = 2)] private long _sessionId;

		[DataMember(Order = 3)] private int _lapNumber;

		[DataMember(Order = 4)] private double? _pitInRacetime;

		[DataMember(Order = 5)] private double? _pitOutRacetime;

		[DataMember(Order = 6)] private double? _pitTime;

		public PitInfoExtrapolated()
		{ }

		public long CarId
		{
			get { return _carId; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_carId = value;
				OnPropertyChanged("CarId");
			}
		}

		public long SessionId
		{
			get { return _sessionId; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_sessionId = value;
				OnPropertyChanged("SessionId");
			}
		}

		public int LapNumber
		{
			get { return _lapNumber; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_lapNumber = value;
				OnPropertyChanged("LapNumber");
			}
		}

		public double? PitInRacetime
		{
			get { return _pitInRacetime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_pitInRacetime = value;
				OnPropertyChanged("PitInRacetime");
			}
		}

		public double? PitOutRacetime
		{
			get { return _pitOutRacetime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_pitOutRacetime = value;
				OnPropertyChanged("PitOutRacetime");
			}
		}

		public double? PitTime
		{
			get { return _pitTime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_pitTime = value;
				OnPropertyChanged("PitTime");
			}
		}

		/// <summary>
		/// Sets the private fields directly in the initializer, so building the copy skips the
		/// setters' read-only checks and raises no change notifications.
		/// </summary>
		public override object Clone()
		{
			return new PitInfoExtrapolated
			{
				_carId = this.CarId,
				_lapNumber = this.LapNumber,
				_sessionId = this.SessionId,
				_pitInRacetime = this.PitInRacetime,
				_pitOutRacetime = this.PitOutRacetime,
				_pitTime = this._pitTime
			};
		}
	}
}
