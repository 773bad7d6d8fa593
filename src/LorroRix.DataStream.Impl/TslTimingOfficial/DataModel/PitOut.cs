/*
 * Pit stop timings for a competitor plus PitLoopSpeed entries. Every field is nullable, the array
 * included.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class PitOut
    {
        //All optional
        public long? CompetitorID { get; set; }
        public long? SessionID { get; set; }
        public long? PitInTime { get; set; }
        public long? PitStopTime { get; set; }
        public long? TotalPitTime { get; set; }
        public long? PassingTime { get; set; }
        public PitLoopSpeed[] PitSpeedTrapSpeeds { get; set; }
    }
}
