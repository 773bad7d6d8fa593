namespace LorroRix.ObjectData.Types
{
    /// <summary>
    /// Two lap times from a data stream are equal when they carry the same car, session, lap and
    /// timing values, i.e. when one is a repeat of the other. ReceivedTime and the user-edited
    /// fields are not compared.
    /// </summary>
    public sealed class LaptimeFromDataStreamEqualityComparer : IEqualityComparer<LapTime>
    {
        public bool Equals(LapTime x, LapTime y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.SessionId == y.SessionId && x.CarId == y.CarId && x.LapNumber == y.LapNumber
                && x.Laptime == y.Laptime && x.PassingTime == y.PassingTime && x.RaceTime == y.RaceTime
                && x.LapType == y.LapType && x.TimeType == y.TimeType && x.DriverId == y.DriverId
                && x.ExternalId == y.ExternalId;
        }

        public int GetHashCode(LapTime obj) => obj is null ? 0 : HashCode.Combine(obj.SessionId, obj.CarId, obj.LapNumber, obj.PassingTime);
    }
}
