using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <summary>
/// Custom views stored by id; the event queries filter on their event id.
/// </summary>
public sealed class CustomViewManager : DataManagerConcurrentDictionnaryReadOnly<long, CustomView>, ICustomViewManager
{
    public IEnumerable<CustomView> GetAllViews(long eventId) => Values.Where(v => v.EventId == eventId).ToArray();

    public void SetView(CustomView view)
    {
        if (view == null) return;
        AddValue(view.Id, view);
    }

    public void DeleteView(long id) => DeleteValue(id);

    public void DeleteViewByEventId(long eventId)
    {
        foreach (var view in GetAllViews(eventId)) DeleteValue(view.Id);
    }
}
