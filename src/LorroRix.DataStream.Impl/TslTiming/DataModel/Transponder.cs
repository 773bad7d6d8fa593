/*
 * One transponder number on a Competitor, with a deletion flag and validity bounds stored as
 * longs.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Transponder
    {
        public int  No        { get; set; }
        public bool Deleted   { get; set; }
        public long ValidFrom { get; set; }
        public long ValidTill { get; set; }
    }
}
