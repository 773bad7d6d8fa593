/*
 * Places an object at one session, car and lap number.
 */
namespace LorroRix.ObjectData.Types
{
    public interface IObjectWithContext
    {
        long SessionId { get; set; }
        long CarId { get; set; }

        int LapNumber { get; set; }
    }
}
