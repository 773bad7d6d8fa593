/*
 * One timing sector carried in Session.TrackSectors; the replayer hands each to ConvertToSector.
 * Holds key, name, speed-trap flag, start point, length, best time and best speed.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class TrackSector
    {
        public int    ID          { get; set; }
        public string Key         { get; set; }
        public string Name        { get; set; }
        public bool   IsSpeedTrap { get; set; }
        public double StartPoint  { get; set; }
        public double Length      { get; set; }
        public int    BestTime    { get; set; }
        public double BestSpeed   { get; set; }
    }
}
