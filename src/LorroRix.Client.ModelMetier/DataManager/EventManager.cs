using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <inheritdoc />
public sealed class EventManager : DataManagerConcurrentDictionnaryReadOnly<long, Event>, IEventManager
{
    #region API

    /// <summary>
    /// Get the list of all Events
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Event> GetAllEvents() => this.Values ?? [];

    /// <summary>
    /// Update or Add the Event to the collection
    /// </summary>
    /// <param name="item">The item to work with</param>
    public void SetEvent(Event item)
    {
        // Events are keyed by Id, so setting an event with an existing Id replaces the stored one.
        if (item == null)
        {
            return;
        }
        this.AddValue(item.Id, item);
    }

    /// <summary>
    /// Delete the event from the collection
    /// </summary>
    /// <param name="id">Id of the item to delete</param>
    public void DeleteEvent(long id)
    {
        // Ids of 0 or below are ignored and nothing is deleted.
        if(id <= 0)
        {
            return;
        }
        this.DeleteValue(id);
    }

    #endregion API
}
