/*
 * A measured lap, marked Real by its constructor. Clone copies the shared lap fields into a new
 * instance between BeginUpdate and EndUpdate; unlike the extrapolated lap, there is no pit
 * information to copy.
 */
using System.Runtime.Serialization;

using Atom.Mvp;

using LorroRix.StaticData;

namespace LorroRix.ObjectData.Calculation
{
	[DataContract]
	public class LapReal : Lap
	{
		public LapReal()
		{
			_lapType = ELapType.Real;
		}

		public override object Clone()
		{
			LapReal ret = new LapReal();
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
			ret.ReceivedTime = ReceivedTime;
			ret.TyreLapCount = TyreLapCount;
			ret.Comment = Comment;
			ret.EndUpdate();

			return ret;
		}
	}
}
