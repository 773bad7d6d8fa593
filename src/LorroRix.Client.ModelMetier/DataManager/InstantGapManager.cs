using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.Calculation;
using System.Collections.Concurrent;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <inheritdoc />
public sealed class InstantGapManager : ConcurrentDictionary<long, InstantGapResult>, IInstantGapManager
{
    #region API

    /// <summary>
    /// Get the list of all InstantGaps
    /// </summary>
    /// <returns></returns>
    public IEnumerable<InstantGapResult> GetAllInstantGaps() => this.Values ?? [];

    /// <summary>
    /// Get a InstantGap
    /// </summary>
    /// <param name="carId">The id of the targeted InstantGap</param>
    /// <returns>The targeted InstantGap</returns>
    public InstantGapResult? GetInstantGap(long carId)
    {
        // When the car is absent, the lookup leaves gap at its default, so null is returned.
        this.TryGetValue(carId, out var gap);
        return gap;
    }

    /// <summary>
    /// Update or Add the InstantGap to the collection
    /// </summary>
    /// <param name="item">The item to work with</param>
    public void SetInstantGap(InstantGapResult item)
    {
        if (item == null)
        {
            return;
        }

        // The check and the write are separate steps, so a concurrent change between them can make
        // TryUpdate or TryAdd fail; the incoming item is then dropped without notice.
        if (this.TryGetValue(item.CarId, out var old))
        {
            this.TryUpdate(item.CarId, item, old);
        }
        else
        {
            this.TryAdd(item.CarId, item);
        }
    }

    /// <summary>
    /// Delete the InstantGap from the collection
    /// </summary>
    /// <param name="carId">Id of the item to delete</param>
    public void DeleteInstantGap(long carId)
    {
        // Car ids of 0 or below are ignored and nothing is removed.
        if (carId <= 0)
        {
            return;
        }

        this.TryRemove(carId, out _);
    }

    #endregion API
}
