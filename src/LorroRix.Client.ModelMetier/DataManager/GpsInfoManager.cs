using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <inheritdoc />
public class GpsInfoManager : DataManagerConcurrentDictionnaryReadOnly<long, GpsInfo>, IGpsInfoManager
{
    /// <summary>
    /// Update or Add the GpsInfo to the collection
    /// </summary>
    /// <param name="item">The item to work with</param>
    public void SetGpsInfo(GpsInfo item)
    {
        if (item == null)
        {
            return;
        }
        // Traces are keyed by lap, so a second GpsInfo for the same LapId replaces the first.
        this.AddValue(item.LapId, item);
    }

    /// <inheritdoc />
    public bool HasValue(long key)
    {
        // An entry with no positions counts as absent, so callers treat an empty trace like a
        // missing one.
        return _innerCollection.TryGetValue(key, out var value) && !value.Positions.IsNullOrEmpty();
    }

    /// <inheritdoc/>
    public int PositionCount(long key)
    {
        // A missing entry and a null position list both give 0.
        return _innerCollection.TryGetValue(key, out var value) ? value.Positions?.Count ?? 0 : 0;
    }
}
