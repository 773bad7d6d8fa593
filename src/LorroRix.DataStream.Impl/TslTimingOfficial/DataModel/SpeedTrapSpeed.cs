/*
 * Pairs a speed trap ID with a speed; both are nullable.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class SpeedTrapSpeed
    {
        public long? ID { get; set; }
        public double? Speed { get; set; }
    }
}
