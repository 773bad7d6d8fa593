/*
 * Stores and removes custom fields and their values for events through _db.CustomFieldValueRepo.
 * Reads reject non-positive event or session ids with null. Saves check every item first and
 * refuse the whole batch on the first invalid one, so the repository only receives a list that
 * passed every check. Every failure is logged and returned as null or false, with the reason in
 * errMsg for writes.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;

namespace LorroRix.ModelMetier.Service
{
  public class ServiceCustomFieldValue : Service<LorroRixModel>, IServiceCustomFieldValue
  {
    private readonly IDbManager _db;

    public ServiceCustomFieldValue(IDbManager db)
    {
      _db = db;
    }

    /// <summary>
    /// An eventId of zero or below yields null, the same value returned when the repository throws.
    /// </summary>
    public IEnumerable<CustomField>? GetAllCustomFields(long eventId)
    {
      try
      {
        if (eventId <= 0)
          return null;
        return _db.CustomFieldValueRepo.GetAllCustomFields(eventId);
      }
      catch (Exception ex)
      {
        Logger.Error($"GetAllCustomFields err : {ex.Message}");
        return null;
      }
    }

    public IEnumerable<CustomField>? SetCustomFields(IEnumerable<CustomField> cfs, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (cfs.IsNullOrEmpty())
          return null;

        // Validation finishes before anything is saved. With three fields where the second has a
        // blank Name, the call returns null with "The customfield name is empty." and none of the
        // three is written. A name made only of spaces counts as blank.
        foreach (var cf in cfs)
        {
          if (string.IsNullOrWhiteSpace(cf.Name))
          {
            errMsg = "The customfield name is empty.";
            return null;
          }

          if (cf.EventId <= 0)
          {
            errMsg = "The EventId is empty.";
            return null;
          }
        }
        return _db.CustomFieldValueRepo.SetCustomFields(cfs);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"SetCustomFields err : {ex.Message}");
        return null;
      }
    }

    public bool DeleteAllCustomFields(IEnumerable<long> ids, out string? errMsg)
    {
      errMsg = null;
      try
      {
        // Empty input returns false without calling the repository, so false alone doesn't tell an
        // empty request from a failed delete; errMsg stays null in the empty case.
        if (ids.IsNullOrEmpty())
          return false;
        return _db.CustomFieldValueRepo.DeleteAllCustomFields(ids);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"DeleteAllCustomFields err : {ex.Message}");
        return false;
      }
    }

    public IEnumerable<CustomValue>? GetAllCustomValuesByEvent(long eventId)
    {
      try
      {
        if (eventId <= 0)
          return null;
        return _db.CustomFieldValueRepo.GetAllCustomValuesByEvent(eventId);
      }
      catch (Exception ex)
      {
        Logger.Error($"GetAllCustomValuesByEvent err : {ex.Message}");
        return null;
      }
    }

    public IEnumerable<CustomValue>? GetAllCustomValuesBySession(long sessionId)
    {
      try
      {
        if (sessionId <= 0)
          return null;
        return _db.CustomFieldValueRepo.GetAllCustomValuesBySession(sessionId);
      }
      catch (Exception ex)
      {
        Logger.Error($"GetAllCustomValuesBySession err : {ex.Message}");
        return null;
      }
    }

    public IEnumerable<CustomValue>? SetCustomValues(IEnumerable<CustomValue> cvs, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (cvs.IsNullOrEmpty())
          return null;
        foreach (var cv in cvs)
        {
          if (cv.EventId <= 0)
          {
            errMsg = "The EventId is empty.";
            return null;
          }
          // The session and car requirement applies only when LapNumber is above zero. A value
          // with LapNumber 3, SessionId 5 and CarId 0 rejects the batch, while a value with
          // LapNumber 0 needs only a positive EventId.
          if (cv.LapNumber > 0)
          {
            if (cv.SessionId <= 0 || cv.CarId <= 0)
            { 
              errMsg = "If LapId has a value then SessionId and CarId must have a value too.";
              return null;
            }
          }
        }


        return _db.CustomFieldValueRepo.SetCustomValues(cvs);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"SetCustomValues err : {ex.Message}");
        return null;
      }
    }

    public bool DeleteAllCustomValues(IEnumerable<long> ids, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (ids.IsNullOrEmpty())
          return false;
        return _db.CustomFieldValueRepo.DeleteAllCustomValues(ids);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"DeleteAllCustomValues err : {ex.Message}");
        return false;
      }
    }
  }
}
