/*
 * Carries server time, session time remaining and custom countdown state; every field may be null.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Ping
    {
        //All optionals
        public long? ServerTime { get; set; }
        public long? SessionTimeRemaining { get; set; }
        public long? CustomCountdownDuration { get; set; }
        public bool? CustomCountdownRunning { get; set; }
    }
}
