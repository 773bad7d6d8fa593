/*
 * Event data listing, as strings, the cars and drivers that were added.
 */
namespace LorroRix.ObjectData.Types;

public class MapAddedEventArgs : EventArgs
{
    public IEnumerable<string> AddedCars { get; set; }
    public IEnumerable<string> AddedDrivers { get; set; }
}
