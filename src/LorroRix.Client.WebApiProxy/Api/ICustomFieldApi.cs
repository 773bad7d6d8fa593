using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ICustomFieldApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Deletes the custom field (with associated custom values) in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFieldIds"></param>
        /// <returns>bool?</returns>
        bool? CustomFieldDeleteCustomFields(List<long?> customFieldIds);

        /// <summary>
        /// Deletes the custom field (with associated custom values) in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFieldIds"></param>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> CustomFieldDeleteCustomFieldsWithHttpInfo(List<long?> customFieldIds);
        /// <summary>
        /// Gets the available custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CustomField&gt;</returns>
        List<CustomField> CustomFieldGetCustomFields();

        /// <summary>
        /// Gets the available custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CustomField&gt;</returns>
        ApiResponse<List<CustomField>> CustomFieldGetCustomFieldsWithHttpInfo();
        /// <summary>
        /// Sets the provided custom fields in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFields"></param>
        /// <returns>List&lt;CustomField&gt;</returns>
        List<CustomField> CustomFieldSetCustomFields(List<CustomField> customFields);

        /// <summary>
        /// Sets the provided custom fields in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFields"></param>
        /// <returns>ApiResponse of List&lt;CustomField&gt;</returns>
        ApiResponse<List<CustomField>> CustomFieldSetCustomFieldsWithHttpInfo(List<CustomField> customFields);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Deletes the custom field (with associated custom values) in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFieldIds"></param>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> CustomFieldDeleteCustomFieldsAsync(List<long?> customFieldIds);

        /// <summary>
        /// Deletes the custom field (with associated custom values) in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFieldIds"></param>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> CustomFieldDeleteCustomFieldsAsyncWithHttpInfo(List<long?> customFieldIds);
        /// <summary>
        /// Gets the available custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CustomField&gt;</returns>
        System.Threading.Tasks.Task<List<CustomField>> CustomFieldGetCustomFieldsAsync();

        /// <summary>
        /// Gets the available custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CustomField&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomField>>> CustomFieldGetCustomFieldsAsyncWithHttpInfo();
        /// <summary>
        /// Sets the provided custom fields in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFields"></param>
        /// <returns>Task of List&lt;CustomField&gt;</returns>
        System.Threading.Tasks.Task<List<CustomField>> CustomFieldSetCustomFieldsAsync(List<CustomField> customFields);

        /// <summary>
        /// Sets the provided custom fields in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customFields"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomField&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomField>>> CustomFieldSetCustomFieldsAsyncWithHttpInfo(List<CustomField> customFields);
        #endregion Asynchronous Operations
    }
}
