/*
 * Timed record tied to a session and car: passing and received times as long, race time as double.
 */
namespace LorroRix.ObjectData.Types
{
    public interface ITimeObject
    {
        long SessionId { get; set; }

        long CarId { get; set; }

        long PassingTime { get; set; }

        double RaceTime { get; set; }

        long ReceivedTime { get; set; }
    }
}
