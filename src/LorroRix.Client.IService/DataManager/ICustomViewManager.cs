/*
 * Declares CustomView storage by long id with per-event listing and deletion; GetAllViews and
 * GetValue have nullable results.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICustomViewManager
{
    void Clear();
    void DeleteView(long id);
    void DeleteViewByEventId(long eventId);
    IEnumerable<CustomView>? GetAllViews(long eventId);
    CustomView? GetValue(long id);
    void SetView(CustomView view);
}
