/*
 * Grid entry carrying CompetitorID, SessionID and GridPos. Every field is optional, so nulls must
 * be expected.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Grid
    {
        //All optionals
        public long? CompetitorID { get; set; }
        public bool? Deleted { get; set; }
        public long? SessionID { get; set; }
        public int? GridPos { get; set; }
        public long? QualTime { get; set; }
        public string Note { get; set; }
    }
}
