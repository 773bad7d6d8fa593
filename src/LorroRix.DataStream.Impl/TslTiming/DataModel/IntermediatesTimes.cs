/*
 * Intermediate time for a competitor on a lap; the temporary fifo buffers these per competitor,
 * and per Id while their sector is missing.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class IntermediatesTimes
    {
        public int  CompetitorID { get; set; }
        public int  Id           { get; set; }
        public int  Time         { get; set; }
        public long PassingTime  { get; set; }
        public int  Lap          { get; set; }
        public int  BestTime     { get; set; }

        public IntermediatesTimes()
        {
        }
    }
}
