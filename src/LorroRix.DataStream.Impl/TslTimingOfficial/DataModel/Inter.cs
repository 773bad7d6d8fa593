/*
 * Sector time and speed-trap data for a competitor on a lap; every field is nullable.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Inter
    {
        //All optionals
        public long? CompetitorID { get; set; }
        public long? SessionID { get; set; }
        public int? Lap { get; set; }
        public long? SectorID { get; set; }
        public long? SectorTime { get; set; }
        public long? BestTime { get; set; }
        public long? GroupBestTime { get; set; }
        public string SpeedTrapID { get; set; }
        public double? Speed { get; set; }
        public double? BestSpeed { get; set; }
        public double? GroupBestSpeed { get; set; }
        public long? CurrentSector { get; set; }
        public long? PassingTime { get; set; }
        public int? Position { get; set; }
        public long? Gap { get; set; }
        /// <summary>
        /// Diff is a string here, while Lap and Result hold Diff as a long. Values need converting
        /// before they are compared across these types.
        /// </summary>
        public string Diff { get; set; }
    }
}
