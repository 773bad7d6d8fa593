/*
 * Holds a Message text with its Line string and an optional Urgent flag.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class RCMsg
    {
        public string Line { get; set; }
        public bool? Urgent { get; set; }
        public string Message { get; set; }
    }
}
