/*
 * Pairs a sector ID with a time value; both are nullable.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class SectorTime
    {
        public long? ID { get; set; }
        public long? Time { get; set; }
    }
}
