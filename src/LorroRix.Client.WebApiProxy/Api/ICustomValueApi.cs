using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ICustomValueApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Creates the provided custom values in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>bool?</returns>
        bool? CustomValueCreateCustomValues(List<CustomValue> customValues);

        /// <summary>
        /// Creates the provided custom values in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> CustomValueCreateCustomValuesWithHttpInfo(List<CustomValue> customValues);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cutomValueIds"></param>
        /// <returns>bool?</returns>
        bool? CustomValueDeleteCustomValues(List<long?> cutomValueIds);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cutomValueIds"></param>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> CustomValueDeleteCustomValuesWithHttpInfo(List<long?> cutomValueIds);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetCustomValuesCar(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetCustomValuesCarWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the available custom values of CarSession custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetCustomValuesCarSession(long? carId);

        /// <summary>
        /// Gets the available custom values of CarSession custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetCustomValuesCarSessionWithHttpInfo(long? carId);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetCustomValuesEvent();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetCustomValuesEventWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetCustomValuesLap(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetCustomValuesLapWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the available custom values of Session custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetCustomValuesSession();

        /// <summary>
        /// Gets the available custom values of Session custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetCustomValuesSessionWithHttpInfo();
        /// <summary>
        /// Gets the available custom values of a ongoing lap.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>List&lt;CustomValue&gt;</returns>
        List<CustomValue> CustomValueGetLorrorixV10CustomValuesCarByCarIdLapByLapNumber(long? carId, int? lapNumber);

        /// <summary>
        /// Gets the available custom values of a ongoing lap.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>ApiResponse of List&lt;CustomValue&gt;</returns>
        ApiResponse<List<CustomValue>> CustomValueGetLorrorixV10CustomValuesCarByCarIdLapByLapNumberWithHttpInfo(long? carId, int? lapNumber);
        /// <summary>
        /// Updates the provided custom value in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>bool?</returns>
        bool? CustomValueUpdateCustomValues(List<CustomValue> customValues);

        /// <summary>
        /// Updates the provided custom value in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> CustomValueUpdateCustomValuesWithHttpInfo(List<CustomValue> customValues);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Creates the provided custom values in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> CustomValueCreateCustomValuesAsync(List<CustomValue> customValues);

        /// <summary>
        /// Creates the provided custom values in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> CustomValueCreateCustomValuesAsyncWithHttpInfo(List<CustomValue> customValues);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cutomValueIds"></param>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> CustomValueDeleteCustomValuesAsync(List<long?> cutomValueIds);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cutomValueIds"></param>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> CustomValueDeleteCustomValuesAsyncWithHttpInfo(List<long?> cutomValueIds);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetCustomValuesCarAsync(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetCustomValuesCarAsyncWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the available custom values of CarSession custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetCustomValuesCarSessionAsync(long? carId);

        /// <summary>
        /// Gets the available custom values of CarSession custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetCustomValuesCarSessionAsyncWithHttpInfo(long? carId);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetCustomValuesEventAsync();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetCustomValuesEventAsyncWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetCustomValuesLapAsync(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetCustomValuesLapAsyncWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the available custom values of Session custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetCustomValuesSessionAsync();

        /// <summary>
        /// Gets the available custom values of Session custom fields.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetCustomValuesSessionAsyncWithHttpInfo();
        /// <summary>
        /// Gets the available custom values of a ongoing lap.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>Task of List&lt;CustomValue&gt;</returns>
        System.Threading.Tasks.Task<List<CustomValue>> CustomValueGetLorrorixV10CustomValuesCarByCarIdLapByLapNumberAsync(long? carId, int? lapNumber);

        /// <summary>
        /// Gets the available custom values of a ongoing lap.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomValue&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomValue>>> CustomValueGetLorrorixV10CustomValuesCarByCarIdLapByLapNumberAsyncWithHttpInfo(long? carId, int? lapNumber);
        /// <summary>
        /// Updates the provided custom value in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> CustomValueUpdateCustomValuesAsync(List<CustomValue> customValues);

        /// <summary>
        /// Updates the provided custom value in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customValues"></param>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> CustomValueUpdateCustomValuesAsyncWithHttpInfo(List<CustomValue> customValues);
        #endregion Asynchronous Operations
    }
}
