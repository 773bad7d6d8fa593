/*
 * Reads, saves and deletes custom views through _db.CustomViewRepo. Errors are logged through the
 * model's logger and mapped to null or false, with the message in errMsg on writes.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;

namespace LorroRix.ModelMetier.Service
{
  public class ServiceCustomView : Service<LorroRixModel>, IServiceCustomView
  {
    private readonly IDbManager _db;

    public ServiceCustomView(IDbManager db)
    {
      _db = db;
    }

    public IEnumerable<CustomView>? GetAllCustomViews(long eventId)
    {
      try
      {
        // eventId is passed unchecked, so zero or negative values reach the repository.
        return _db.CustomViewRepo.GetViews(eventId);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("GetAllCustomViews error " + ex.Message);
        return null;
      }

    }

    public IEnumerable<CustomView>? SetCustomViews(IEnumerable<CustomView> views, out string? errMsg)
    {
      errMsg = null;
      // The empty check runs before the try, so only the repository call is covered by the catch;
      // empty input returns null and leaves errMsg null.
      if (views.IsNullOrEmpty())
        return null;
      try
      {
        return _db.CustomViewRepo.SetCustomViews(views);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("SetCustomViews error " + ex.Message);
        errMsg = ex.Message;
        return null;
      }
    }

    public bool DeleteCustomViews(IEnumerable<long> ids, out string? errMsg)
    {
      errMsg = null;
      if (ids.IsNullOrEmpty())
        return false;
      try
      {
        return _db.CustomViewRepo.DeleteAllViews(ids);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("DeleteCustomViews error " + ex.Message);
        errMsg = ex.Message;
        return false;
      }
    }

  }
}
