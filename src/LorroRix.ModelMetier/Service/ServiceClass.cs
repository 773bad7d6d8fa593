/*
 * Exposes class data of the database manager. Reads and saves go straight to _db.ClassRepo, while
 * deletes first filter out any class named "Default". Errors are logged through the model's logger
 * and turned into null or false, with the message in errMsg on writes.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;

namespace LorroRix.ModelMetier.Service
{
  public class ServiceClass : Service<LorroRixModel>, IServiceClass
  {
    private readonly IDbManager _db;

    public ServiceClass(IDbManager db)
    {
      _db = db;
    }

    public IEnumerable<Class>? GetAllClass(long eventId)
    {
      try
      {
        // No eventId check is made here, so any value, including zero or a negative id, goes to
        // the repository.
        return _db.ClassRepo.GetAllClassByEvent(eventId);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("GetAllClass error " + ex.Message);
        return null;
      }
    }

    public IEnumerable<Class>? SetClass(IEnumerable<Class> classList, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (classList.IsNullOrEmpty())
          return null;
        return _db.ClassRepo.SetClass(classList, false);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("SetClass error " + ex.Message);
        errMsg = ex.Message;
        return null;
      }
    }

    public bool DeleteClass(long[] classIds, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (classIds.IsNullOrEmpty())
          return false;
        List<long> idsToDelete = new();
        foreach (var classId in classIds)
        {
          var existingClass = _db.ClassRepo.GetClass(classId);
          // The comparison ignores case, so "default" or "DEFAULT" is also kept. A protected id
          // sets errMsg, but the remaining ids are still deleted, and the return value reflects
          // that delete.
          if (existingClass != null && existingClass.Name.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
          {
            errMsg = "You can't delete the default class";

          }
          else
          {
            idsToDelete.Add(classId);
          }
        }
        return _db.ClassRepo.DeleteClass(idsToDelete, true);
      }
      catch (System.Exception ex)
      {
        Mdl.Logger.Error("DeleteClass error " + ex.Message);
        errMsg = ex.Message;
        return false;
      }
    }
  }
}
