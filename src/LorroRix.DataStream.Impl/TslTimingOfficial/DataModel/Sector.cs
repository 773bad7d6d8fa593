/*
 * Describes one sector, which may be a speed trap, by geometry and name. It also holds the current
 * best and group-best time and speed, each paired with the competitor ID that set it. Every field
 * is optional, so unset bests remain null.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Sector
    {
        //All optionals
        public long? ID { get; set; }
        public string Name { get; set; }
        public string SectorKey { get; set; }
        public double? StartPoint { get; set; }
        public double? Length { get; set; }
        public bool? IsSpeedTrap { get; set; }
        public long? BestTime { get; set; }
        public long? BestTimeCompetitorID { get; set; }
        public long? GroupBestTime { get; set; }
        public long? GroupBestTimeCompetitorID { get; set; }
        public double? BestSpeed { get; set; }
        public long? BestSpeedCompetitorID { get; set; }
        public double? GroupBestSpeed { get; set; }
        public long? GroupBestSpeedCompetitorID { get; set; }
    }
}
