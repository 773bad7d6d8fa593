/*
 * Pairs a pit loop ID with a speed; both are nullable.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class PitLoopSpeed
    {
        public long? PitLoopID { get; set; }
        public double? Speed { get; set; }
    }
}
