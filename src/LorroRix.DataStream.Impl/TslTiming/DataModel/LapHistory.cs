/*
 * One lap of a Classification's history: lap number, lap time as text and per-sector times as
 * text.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class LapHistory
    {
        public int LapNo { get; set; }
        public string LapTime { get; set; }
        public string[] SectorTimes { get; set; }

        public LapHistory()
        {

        }
    }
}
