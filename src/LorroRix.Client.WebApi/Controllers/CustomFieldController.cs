/*
 * Serves the custom field definitions of the current event over HTTP and, through
 * ISeCustomFieldsProxy, to the strategy engine, with both paths running the same action methods.
 * Reads come from the custom-field service; when it holds nothing, a reload is asked for and the
 * read is repeated. Writes and deletes need a local call from an Admin user. Incoming fields are
 * converted to the object model, with enum values packed into JSON, and a write answers with a
 * fresh read. The two helpers map the fields one to one between the models and convert the enums
 * both ways.
 */
using Asp.Versioning;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using System.Net;
using ObjModel = LorroRix.ObjectData;

namespace LorroRix.Client.WebApi.Controllers
{
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class CustomFieldController : ApiControllerBase<ILorroRixClientModel>, ISeCustomFieldsProxy
    {
        /// <summary>
        /// ctor
        /// </summary>
        public CustomFieldController()
            : base()
        {
        }

        #region ISeCustomFieldsProxy implementation

        [NonAction]
        IEnumerable<ISeCustomField> ISeCustomFieldsProxy.GetCustomFields()
        {
            // The engine gets the same fetch-and-reload behaviour as an HTTP GET, because this
            // calls the action method.
            return GetCustomFields();
        }

        [NonAction]
        IEnumerable<ISeCustomField> ISeCustomFieldsProxy.SetCustomFields(IEnumerable<ISeCustomField> customFields)
        {
            // Each element must be the Web API CustomField type, as built by CreateObject, or Cast
            // throws when the sequence is enumerated.
            return SetCustomFields(customFields?.Cast<CustomField>());
        }

        [NonAction]
        public ISeCustomField CreateObject()
        {
            // The engine builds new fields through this factory, so they pass the cast in
            // SetCustomFields.
            return new LorroRix.Client.WebApi.Model.CustomField();
        }

        #endregion ISeCustomFieldsProxy implementation

        #region Controller methods

        [HttpGet]
        [Route("CustomFields")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse((int)HttpStatusCode.OK, Type = typeof(IEnumerable<global::LorroRix.Client.WebApi.Model.CustomField>))]
        public IEnumerable<global::LorroRix.Client.WebApi.Model.CustomField> GetCustomFields()
        {
            // A null or empty result triggers one reload for the current event and a second read;
            // if that is still empty, an empty array is returned.
            var customFields = Mdl.SrvCustomFieldValue.GetAllCustomFields(Mdl.SrvContextSelector.CurrentEventId);
            if ((customFields).IsNullOrEmpty())
            {
                Mdl.SrvCustomFieldValue.AskAllCustomFields(Mdl.SrvContextSelector.CurrentEventId, true);
                customFields = Mdl.SrvCustomFieldValue.GetAllCustomFields(Mdl.SrvContextSelector.CurrentEventId);
            }

            // ConvertToWebApiModel maps a null entry to null, so the array may hold null elements.
            var result = customFields?.Select(x => ConvertToWebApiModel(x))?.ToArray();
            return result ?? Array.Empty<global::LorroRix.Client.WebApi.Model.CustomField>();
        }

        [HttpPost]
        [Route("CustomFields")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse((int)HttpStatusCode.OK, Type = typeof(IEnumerable<global::LorroRix.Client.WebApi.Model.CustomField>))]
        public IEnumerable<global::LorroRix.Client.WebApi.Model.CustomField> SetCustomFields([FromBody][Required] IEnumerable<global::LorroRix.Client.WebApi.Model.CustomField> customFields)
        {
            // Both conditions must hold, so a remote Admin and a local non-Admin both get 401.
            if ((!IsLocalCall()) || (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin))
            {
                throw CreateHttpResponseException(HttpStatusCode.Unauthorized, $"Your are not authorized to update custom fields.");
            }

            // Count() walks the input once just to size the list; the loop below walks it again.
            var cfList = new List<ObjModel.CustomField>(customFields.Count());
            foreach (var cf in customFields)
            {
                cfList.Add(ConvertToObjectModel(cf));
            }

            // A non-empty string is an error message and becomes a 400 with that text; on success
            // nothing else is read from this call.
            var error = Mdl.SrvCustomFieldValue.AskSetCustomFields(cfList, true);
            if (!string.IsNullOrEmpty(error))
            {
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, error);
            }

            // The answer is a fresh read and may itself trigger a reload when the service comes
            // back empty.
            return GetCustomFields();
        }

        [HttpDelete]
        [Route("CustomFields")]
        [LicenseLevel("ADVANCED")]
        public bool DeleteCustomFields([FromBody][Required] IEnumerable<long> customFieldIds)
        {
            if ((!IsLocalCall()) || (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin))
            {
                throw CreateHttpResponseException(HttpStatusCode.Unauthorized, $"Your are not authorized to delete custom fields.");
            }

            // Success is checked by rereading from CustomFieldManager rather than from this call.
            Mdl.SrvCustomFieldValue.AskDeleteCustomFields(customFieldIds, true);

            // Check if even one deletion is not done
            if (Mdl.CustomFieldManager.GetAllCustomFields(Mdl.SrvContextSelector.CurrentEventId).Any(x => customFieldIds.Contains(x.Id)))
            {
                // For example, with ids {3, 7} where field 7 still exists for the event, the
                // result is false, even though 3 was removed.
                return false;
            }

            return true;
        }

        #endregion Controller methods

        #region Helper methods

        private CustomField? ConvertToWebApiModel(ObjModel.CustomField field)
        {
            if (field is null) return null;

            // Enum values that are missing or hold malformed JSON become null, so one bad field
            // does not fail the whole list.
            List<string>? enumValues = null;
            try
            {
                enumValues = !string.IsNullOrEmpty(field.JsonEnumValues) ? JsonConvert.DeserializeObject<List<string>>(field.JsonEnumValues) : null;
            }
            catch (Exception)
            {
                enumValues = null;
            }

            // ParentType and ValueType go through ConvertBackTo into the Web API enum types; the
            // other members are copied as they are.
            return new CustomField()
            {
                DefaultNumberValue = field.DefaultNumberValue,
                DefaultStringValue = field.DefaultStringValue,
                DefaultTimespanValue = field.DefaultTimespanValue,
                Description = field.Description,
                DisplayFormat = field.DisplayFormat,
                EventId = field.EventId,
                Id = field.Id,
                Name = field.Name,
                ParentType = field.ParentType.ConvertBackTo<global::LorroRix.Client.WebApi.Model.CustomFieldParentType>(),
                ValueType = field.ValueType.ConvertBackTo<global::LorroRix.Client.WebApi.Model.CustomFieldValueType>(),
                EnumValues = enumValues,
            };
        }

        private LorroRix.ObjectData.CustomField? ConvertToObjectModel(CustomField field)
        {
            if (field is null) return null;

            string? enumValues = null;
            try
            {
                // An empty list is stored as null, so a field sent with no enum values is read
                // back with null EnumValues, not an empty list.
                enumValues = (field.EnumValues is not null) && (field.EnumValues.Count > 0) ? JsonConvert.SerializeObject(field.EnumValues, Formatting.None) : null;
            }
            catch (Exception)
            {
                enumValues = null;
            }

            // This mirrors ConvertToWebApiModel, using ConvertTo into the StaticData enum types.
            return new LorroRix.ObjectData.CustomField()
            {
                DefaultNumberValue = field.DefaultNumberValue,
                DefaultStringValue = field.DefaultStringValue,
                DefaultTimespanValue = field.DefaultTimespanValue,
                Description = field.Description,
                DisplayFormat = field.DisplayFormat,
                EventId = field.EventId,
                Id = field.Id,
                Name = field.Name,
                ParentType = field.ParentType.ConvertTo<global::LorroRix.StaticData.CustomFieldParentType>(),
                ValueType = field.ValueType.ConvertTo<global::LorroRix.StaticData.CustomFieldValueType>(),
                JsonEnumValues = enumValues,
            };
        }

        #endregion Helper methods
    }
}
