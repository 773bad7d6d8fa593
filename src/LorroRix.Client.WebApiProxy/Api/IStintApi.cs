using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IStintApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;Stint&gt;</returns>
        List<Stint> StintGetStints();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;Stint&gt;</returns>
        ApiResponse<List<Stint>> StintGetStintsWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>List&lt;Stint&gt;</returns>
        List<Stint> StintGetStints_0(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of List&lt;Stint&gt;</returns>
        ApiResponse<List<Stint>> StintGetStints_0WithHttpInfo(long? carId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;Stint&gt;</returns>
        System.Threading.Tasks.Task<List<Stint>> StintGetStintsAsync();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;Stint&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Stint>>> StintGetStintsAsyncWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of List&lt;Stint&gt;</returns>
        System.Threading.Tasks.Task<List<Stint>> StintGetStints_0Async(long? carId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (List&lt;Stint&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Stint>>> StintGetStints_0AsyncWithHttpInfo(long? carId);
        #endregion Asynchronous Operations
    }
}
