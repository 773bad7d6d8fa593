/*
 * Sealed snapshot of one car's latest state: pit-stop count, on-track and in-pit flags, last lap
 * number, and the lap and optional times of its pit entry.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public sealed class LastInfoByCar
    {
        public string CarId { get; set; }
        public int NbPitStop { get; set; }
        public bool IsCarOnTrack { get; set; }
        public int LastLapNumber { get; set; }
        public bool IsInPits { get; set; }
        public int InPitsLapNum { get; set; }
        public long? InPitsPassingTime { get; set; }
        public long? InPitsTimeStamp { get; set; }
    }
}
