/*
 * Pit-exit record read from a "competitorPitOut" message and passed to ConvertToInOutTime; the
 * temporary fifo buffers it under CompetitorID and skips IDs of zero or below.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class CompetitorPitOut
    {
        public int   CompetitorID { get; set; }
        public int   SessionID    { get; set; }
        public long? PitInTime    { get; set; }
        public string DriverInID  { get; set; }
        public string DriverOutID { get; set; }
        public long? PitStopTime  { get; set; }
        public long? PassingTime  { get; set; }

        public CompetitorPitOut()
        {

        }
    }
}
