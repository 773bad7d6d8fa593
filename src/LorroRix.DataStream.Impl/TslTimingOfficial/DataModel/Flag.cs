/*
 * Pairs a FlagType string with an optional numeric Timestamp.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Flag
    {
        public string FlagType { get; set; }
        public long? Timestamp { get; set; }
    }
}
