/*
 * Class entry whose value-type fields are nullable, so an absent field stays null instead of zero.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Class
    {
        //All optionals
        public long? ID { get; set; }
        public bool? Deleted { get; set; }
        public string PrimaryClass { get; set; }
        public string SubClass { get; set; }
        public string Description { get; set; }
        public string ShortCode { get; set; }
        public string Colour { get; set; }
        public long? MinLapTime { get; set; }
        public int? MinPitStops { get; set; }
        public long? MinPitTime { get; set; }
        /// <summary>
        /// MaxPitTime is a string while MinPitTime is a long, so comparing them needs a conversion.
        /// </summary>
        public string MaxPitTime { get; set; }
    }
}
