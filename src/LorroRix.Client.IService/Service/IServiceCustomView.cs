/*
 * Declares the custom view service: each Ask method takes an async flag that defaults to false,
 * and AskSetViews and GetAllViews may return null.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCustomView
{
    void AskDeleteViews(IEnumerable<long> viewIds, bool async = false);
    void AskGetAllViews(long eventId, bool async = false);
    string? AskSetViews(IEnumerable<CustomView> views, bool async = false);
    IEnumerable<CustomView>? GetAllViews(long eventId);
    ICustomViewManager ViewMgr { get; }
}
