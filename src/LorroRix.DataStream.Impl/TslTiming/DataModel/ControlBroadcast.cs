/*
 * Race-control text from a "controlBroadcast" message; the replayer turns it into a RaceMessage
 * and queues it only when that is non-null.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class ControlBroadcast
    {
        public string    Message     { get; set; }
        public bool      Urgent      { get; set; }
        public int       Line        { get; set; }
        public string    PCName      { get; set; }

        public ControlBroadcast()
        {
        }
    }
}
