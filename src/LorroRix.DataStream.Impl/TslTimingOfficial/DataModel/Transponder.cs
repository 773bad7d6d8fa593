/*
 * One transponder number with an optional ValidFrom to ValidTill window and a Deleted flag.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Transponder
    {
        //All optionals
        public long? No { get; set; }
        public bool? Deleted { get; set; }
        public long? ValidFrom { get; set; }
        public long? ValidTill { get; set; }
    }
}
