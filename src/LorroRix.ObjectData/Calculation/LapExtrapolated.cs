/*
 * A lap whose constructor marks it Extrapolated and which also carries pit information as a
 * data-contract member. The PitInfos setter throws once the object is read-only and raises a
 * change notification otherwise. Clone fills a new instance through the same setters the base lap
 * exposes, between BeginUpdate and EndUpdate.
 */
using System.Runtime.Serialization;

using Atom.Mvp;

using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData.Calculation
{
	[DataContract]
	public class LapExtrapolated : Lap, IObjectWithContext
	{
		private PitInfoExtrapolated _pitInfos;

		public LapExtrapolated()
		{
			_lapType = ELapType.Extrapolated;
		}

		[DataMember(Order = 1)]
		public PitInfoExtrapolated PitInfos
		{
			get { return _pitInfos; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}
				_pitInfos = value;
				OnPropertyChanged("PitInfos");
			}
		}

		public override object Clone()
		{
			LapExtrapolated ret = new LapExtrapolated();
			ret.BeginUpdate();
			ret.LapId = LapId;
			ret.CarId = CarId;
			ret.DrvId = DrvId;
			ret.LapNumber = LapNumber;
			ret.Laptime = Laptime;
			ret.PassingTime = PassingTime;
			ret.RaceTime = RaceTime;
			ret.SessionId = SessionId;
			ret.NbPitstop = NbPitstop;
			ret.IsCurrentRunningLap = IsCurrentRunningLap;
			ret.IsSpecialLap = IsSpecialLap;
			ret.IsUsed = IsUsed;
			ret.IsRetired = IsRetired;
			ret.IsRetiredLapNumber = IsRetiredLapNumber;
			// A null PitInfos stays null; otherwise the copy gets its own PitInfoExtrapolated
			// instance rather than sharing this lap's.
			ret.PitInfos = _pitInfos?.Clone() as PitInfoExtrapolated;
			ret.ReceivedTime = ReceivedTime;
			ret.TyreLapCount = TyreLapCount;
			ret.Comment = Comment;
			ret.EndUpdate();

			return ret;
		}
	}
}
