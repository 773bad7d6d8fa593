/*
 * Serves the current event's custom values over HTTP and, through the same methods, to the
 * strategy engine via ISeCustomValuesProxy. Each read takes the event and session from the context
 * selector and first loads the event's custom fields. If fields are known but none has the
 * matching parent type, it returns an empty array at once. Otherwise it reads the local custom
 * value manager and, when that yields nothing, sends one synchronous request to the custom field
 * value service and reads again. Writes check for a local admin caller, validate ids, convert to
 * the object model and send a single synchronous set or delete request.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.StaticData;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using Swashbuckle.AspNetCore.Annotations;
using Asp.Versioning;
using CustomValue = LorroRix.ObjectData.CustomValue;

#endregion

namespace LorroRix.Client.WebApi.Controllers
{
  /// <summary>
  /// Every HTTP action here carries the ADVANCED license level attribute and sits under the
  /// versioned lorrorix/v{version} route. All data access goes through the Mdl model from the base
  /// class.
  /// </summary>
  [ApiVersion("1.0")]
  [Route("lorrorix/v{version:apiVersion}")]
  [Produces("application/json")]
  public class CustomValueController : ApiControllerBase<ILorroRixClientModel>, ISeCustomValuesProxy
  {
        /// <summary>
        /// The explicit proxy members delegate to the public actions. Strategy engine callers
        /// therefore get the same validation, early returns and HTTP exceptions as web clients.
        /// </summary>
        [NonAction]
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesEvent()
        {
            return GetCustomValuesEvent();
        }

        [NonAction]
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesSession()
        {
            return GetCustomValuesSession();
        }

        [NonAction]
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesCar(long carId)
        {
            return GetCustomValuesCar(carId);
        }

        /// <summary>
        /// A carId of 0 or less throws the same BadRequest exception here that a web request would
        /// receive.
        /// </summary>
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesCarSession(long carId)
        {
            return GetCustomValuesCarSession(carId);
        }

        /// <summary>
        /// This call resolves to the one-parameter overload, so it returns the values of every lap
        /// for the car in the current session, not a single lap.
        /// </summary>
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesLap(long carId)
        {
            return GetCustomValuesLap(carId);
        }

        bool ISeCustomValuesProxy.CreateCustomValues(IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> customValues)
        {
            // Cast is lazy: an element that is not the WebApi CustomValue type throws
            // InvalidCastException only when the action enumerates it. A null list stays null and
            // reaches the emptiness check.
            return CreateCustomValues(customValues?.Cast<LorroRix.Client.WebApi.Model.CustomValue>());
        }

        bool ISeCustomValuesProxy.UpdateCustomValues(IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCustomValue> customValues)
        {
            // Same cast rules as create. The update action then requires every Id to be greater
            // than 0.
            return UpdateCustomValues(customValues?.Cast<LorroRix.Client.WebApi.Model.CustomValue>());
        }

        bool ISeCustomValuesProxy.DeleteCustomValues(IEnumerable<long> cutomValueIds)
        {
            // Returns the action's result, which can be false without an exception when the ids
            // still exist afterwards.
            return DeleteCustomValues(cutomValueIds);
        }

        LorroRix.StrategyEngine.ISe.Model.ISeCustomValue ISeCustomValuesProxy.CreateObject()
        {
            // Objects built here are the WebApi model type, so filling them and passing them back
            // to create or update survives the Cast above.
            return new LorroRix.Client.WebApi.Model.CustomValue();
        }

    /// <summary>
    /// Get all custom values belonging to the event.
    /// </summary>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/Event")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesEvent()
    {
      // The event comes from the selected context, not from the request, so the result changes
      // when the selection changes.
      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fiel are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        // Example: fields with parent types Car and Lap and none of Event return an empty array
        // without touching the value manager or the service. A null or empty field list means
        // nothing is known, so the lookup continues.
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.Event))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }


      IList<CustomValue> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByEvent(eventId);
      if (modelValues.IsNullOrEmpty())
      {
        // This extra round trip happens only when the local read is empty. The second read relies
        // on the request being synchronous. If the service also has nothing, the result is an
        // empty array.
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesByEvent(eventId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByEvent(eventId);
      }

      // A null list becomes an empty array. Any null element maps to a null entry rather than
      // being dropped.
      return modelValues?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? Array.Empty<LorroRix.Client.WebApi.Model.CustomValue>();
    }

    /// <summary>
    /// Get all custom values belonging to the given car.
    /// </summary>
    /// <param name="carId">The car identifier.</param>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/Car/{carId}")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesCar(long carId)
    {
      // Invalid car ids are rejected with 400 before any context or manager lookup.
      if (carId <= 0)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "CarId must be > 0.");
      }

      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fiel are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.Car))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }


      // The local read filters by car, but the fallback below asks for the whole event's values
      // and then filters again.
      IList<CustomValue> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByCar(carId);
      if (modelValues.IsNullOrEmpty())
      {
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesByEvent(eventId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByCar(carId);
      }
      return modelValues?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? Array.Empty<LorroRix.Client.WebApi.Model.CustomValue>();
    }

    /// <summary>
    /// Get all custom values belonging to the session.
    /// </summary>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/Session")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesSession()
    {
      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      // The current session scopes all the session, car-session and lap reads below.
      long sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fiel are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.Session))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }

      IList<CustomValue> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesBySession(sessionId);
      if (modelValues.IsNullOrEmpty())
      {
        // The session refresh passes both the event id and the session id.
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesBySession(eventId, sessionId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesBySession(sessionId);
      }
      return modelValues?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? Array.Empty<LorroRix.Client.WebApi.Model.CustomValue>();
    }

    /// <summary>
    /// Get all custom values belonging to the session and car.
    /// </summary>
    /// <param name="carId">The car identifier.</param>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/CarSession/{carId}")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesCarSession([Required] long carId)
    {
      if (carId <= 0)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "CarId must be > 0.");
      }

      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      long sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fields are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        // Only fields whose parent type is CarSession count here. Car or Session fields alone
        // still lead to an empty result.
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.CarSession))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }

      // Argument order is session first, then car.
      IList<CustomValue> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByCarSession(sessionId, carId);
      if (modelValues.IsNullOrEmpty())
      {
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesBySession(eventId, sessionId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByCarSession(sessionId, carId);
      }
      return modelValues?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? Array.Empty<LorroRix.Client.WebApi.Model.CustomValue>();
    }

    /// <summary>
    /// Get all custom values belonging to the given car and lap.
    /// </summary>
    /// <param name="carId">The car identifier.</param>
    /// <param name="lapNumber">The lap number.</param>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/Car/{carId}/Lap/{lapNumber}")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesLap([Required] long carId,
                                                                                    [Required] int lapNumber)
    {
      if (carId <= 0)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "CarId must be > 0.");
      }

      // Lap numbers start at 1. Zero or negative gives 400 after the car check has passed.
      if (lapNumber <= 0)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "LapNumber must be > 0.");
      }

      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      long sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fiel are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.Lap))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }

      // The lap read is scoped to the current session, car and lap. The fallback still loads the
      // whole session.
      IList<CustomValue> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByLap(sessionId, carId, lapNumber);
      if (modelValues.IsNullOrEmpty())
      {
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesBySession(eventId, sessionId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByLap(sessionId, carId, lapNumber);
      }
      return modelValues?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? Array.Empty<LorroRix.Client.WebApi.Model.CustomValue>();
    }

    /// <summary>
    /// Get all custom values belonging to the given car. Each custom value is assigned to a lap.
    /// </summary>
    /// <param name="carId">The car identifier.</param>
    /// <returns>List of custom values.</returns>
    [HttpGet]
    [Route("CustomValues/Car/{carId}/Laps")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    [SwaggerResponse(StatusCodes.Status200OK,
                   Type = typeof(IEnumerable<LorroRix.Client.WebApi.Model.CustomValue>))]
    public IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> GetCustomValuesLap([Required] long carId)
    {
      if (carId <= 0)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "CarId must be > 0.");
      }

      long eventId = this.Mdl.SrvContextSelector.CurrentEventId;
      long sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
      IList<LorroRix.ObjectData.CustomField> eventCfs = this.Mdl.CustomFieldManager.GetAllCustomFields(eventId);

      //if custom fiel are known but there is no field which refer to his fileld we can return imidially because this must be empty.
      if (!eventCfs.IsNullOrEmpty())
      {
        if (!eventCfs.Any(x => x.ParentType == LorroRix.StaticData.CustomFieldParentType.Lap))
        {
          return new LorroRix.Client.WebApi.Model.CustomValue[0];
        }
      }

      // Returns one list per int key. The fallback applies when the dictionary is null or has no
      // entries.
      Dictionary<int, List<CustomValue>> modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByLap(sessionId, carId);
      if (modelValues.IsNullOrEmpty())
      {
        this.Mdl.SrvCustomFieldValue.AskAllCustomValuesBySession(eventId, sessionId, sendSynchrone: true);
        modelValues = this.Mdl.CustomValueManager.GetAllCustomValuesByLap(sessionId, carId);
      }

      // The lists are flattened in the dictionary's enumeration order and null lists are skipped.
      // Keys are not returned; each value keeps its own LapNumber. Example: {1: [a, b], 2: null,
      // 3: [c]} gives [a, b, c].
      if (modelValues != null)
      {
        List<LorroRix.Client.WebApi.Model.CustomValue> retval = new();
        foreach (var keyValues in modelValues)
        {
          if (keyValues.Value != null)
          {
            retval.AddRange(keyValues.Value.Select(x => ConvertToWebApiModel(x)));
          }
        }
        return retval;
      }
      else
      {
        return new LorroRix.Client.WebApi.Model.CustomValue[0];
      }
    }

    /// <summary>
    /// Creates the custom values.
    /// </summary>
    /// <param name="customValues">The custom values.</param>
    /// <returns>Returns true if successful, otherwise an error message.</returns>
    [HttpPost]
    [Route("CustomValues")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    public bool CreateCustomValues([FromBody, Required] IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> customValues)
    {
      // Both conditions are required. A remote admin or a local non-admin both get 401, before the
      // body is inspected.
      if (!this.IsLocalCall() || this.Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.Unauthorized, "Your are not authorized to set custom views.");
      }

      if (customValues.IsNullOrEmpty())
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "The customValues list is empty.");
      }

      // Count() enumerates the input once to size the list, and the loop enumerates it again.
      List<CustomValue> converted = new(customValues.Count());
      foreach (var customValue in customValues)
      {
        // The whole batch is validated before anything is sent. For ids [0, 0, 7], the third one
        // throws 400 and nothing reaches the service.
        if (customValue.Id != 0)
        {
          throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "Custom value Id must be equal to 0 to create a new value.");
        }

        converted.Add(this.ConvertToObjectModel(customValue));
      }

      // One request carries the whole batch. A non-empty returned string is passed back as the 400
      // message, while null or empty counts as success.
      string error = this.Mdl.SrvCustomFieldValue.AskSetCustomValues(converted, sendSynchrone: true);
      if (!String.IsNullOrEmpty(error))
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, error);
      }
      return true;
    }

    /// <summary>
    /// Updates the custom values.
    /// </summary>
    /// <param name="customValues">The custom values.</param>
    /// <returns>Returns true if successful, otherwise an error message.</returns>
    [HttpPut]
    [Route("CustomValues")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    public bool UpdateCustomValues([FromBody, Required] IEnumerable<LorroRix.Client.WebApi.Model.CustomValue> customValues)
    {
      // Same local-and-admin requirement as create, checked before the body.
      if (!this.IsLocalCall() || this.Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.Unauthorized, "Your are not authorized to set custom views.");
      }

      if (customValues.IsNullOrEmpty())
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "The customValues list is empty.");
      }

      List<CustomValue> converted = new(customValues.Count());
      foreach (var customValue in customValues)
      {
        // Ids of 0 or below are rejected, the mirror image of the create rule. An update batch
        // cannot create new values.
        if (customValue.Id <= 0)
        {
          throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "Custom value Id must be greater than 0 to update an existing value.");
        }

        converted.Add(this.ConvertToObjectModel(customValue));
      }

      // Create and update send the same service call; only the Id validation before it differs.
      string error = this.Mdl.SrvCustomFieldValue.AskSetCustomValues(converted, sendSynchrone: true);
      if (!String.IsNullOrEmpty(error))
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, error);
      }
      return true;
    }

    /// <summary>
    /// Deletes the custom values.
    /// </summary>
    /// <param name="cutomValueIds">The custom value ids.</param>
    /// <returns>Returns true if successful, otherwise an error message.</returns>
    [HttpDelete]
    [Route("CustomValues")]
    [LicenseLevel(nameof(ApiLicenseLevel.ADVANCED))]
    public bool DeleteCustomValues([FromBody, Required] IEnumerable<long> cutomValueIds)
    {
      // Emptiness is checked before authorization, so an empty list gets 400 even from a remote or
      // non-admin caller.
      if (cutomValueIds.IsNullOrEmpty())
      {
        throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, "The CutomValueIds list is empty.");
      }

      if (!this.IsLocalCall() || this.Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
      {
        throw this.CreateHttpResponseException(HttpStatusCode.Unauthorized, "Your are not authorized to delete custom values.");
      }

      // The delete request is synchronous, so the manager is queried for the same ids only after
      // the request returns.
      this.Mdl.SrvCustomFieldValue.AskDeleteAllCustomValues(cutomValueIds, sendSynchrone: true);
      // The action reports true only when the manager says the ids are missing after the delete.
      // Otherwise it returns false with a 200 response rather than an error.
      if (!this.Mdl.CustomValueManager.AreMissing(cutomValueIds))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Non-positive car, lap and session ids become null. Example: CarId 12, LapNumber 0, SessionId
    /// -1 map to CarId 12, LapNumber null, SessionId null. EventId and the remaining fields are
    /// copied as they are.
    /// </summary>
    private LorroRix.Client.WebApi.Model.CustomValue ConvertToWebApiModel(CustomValue value)
    {
      if (value == null)
      {
        return null;
      }

      LorroRix.Client.WebApi.Model.CustomValue retVal = new()
      {
        EventId = value.EventId,
        Id = value.Id,
        CarId = value.CarId > 0 ? value.CarId : null,
        CustomFieldId = value.CustomFieldId,
        LapNumber = value.LapNumber > 0 ? value.LapNumber : null,
        LastUpdateDateUtc = value.LastUpdateDateUtc,
        NumberValue = value.NumberValue,
        StringValue = value.StringValue,
        SessionId = value.SessionId > 0 ? value.SessionId : null,
        TimespanValue = value.TimespanValue
      };
      return retVal;
    }

    /// <summary>
    /// Null ids become 0, the reverse of the mapping above. A round trip therefore turns any
    /// negative car, lap or session id into 0. Example: SessionId -1 becomes null on the way out
    /// and 0 on the way back.
    /// </summary>
    private CustomValue ConvertToObjectModel(LorroRix.Client.WebApi.Model.CustomValue value)
    {
      if (value == null)
      {
        return null;
      }

      CustomValue retVal = new()
      {
        EventId = value.EventId,
        Id = value.Id,
        CarId = value.CarId ?? 0,
        CustomFieldId = value.CustomFieldId,
        LapNumber = value.LapNumber ?? 0,
        LastUpdateDateUtc = value.LastUpdateDateUtc,
        NumberValue = value.NumberValue,
        StringValue = value.StringValue,
        SessionId = value.SessionId ?? 0,
        TimespanValue = value.TimespanValue
      };
      return retVal;
    }

  }
}
