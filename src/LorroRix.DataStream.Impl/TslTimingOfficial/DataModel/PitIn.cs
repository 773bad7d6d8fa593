/*
 * Holds CompetitorID, SessionID, PitStops and PassingTime, each nullable and null when absent.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class PitIn
    {
        //All optionals
        public long? CompetitorID { get; set; }
        public long? SessionID { get; set; }
        public int? PitStops { get; set; }
        public long? PassingTime { get; set; }
    }
}
