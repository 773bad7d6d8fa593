/*
 * Speed reading for a competitor on a lap; the replayer picks this type for "addIntermediate" JSON
 * that contains the text "Speed".
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class IntermediatesSpeed
    {
        public int  CompetitorID { get; set; }
        public int  Id           { get; set; }
        public float Speed        { get; set; }
        public long PassingTime  { get; set; }
        public int  Lap          { get; set; }
        public float BestSpeed    { get; set; }

        public IntermediatesSpeed()
        {
        }
    }
}
