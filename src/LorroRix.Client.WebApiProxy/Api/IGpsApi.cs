using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IGpsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>List&lt;Gps&gt;</returns>
        List<Gps> GpsGetGps(long? carId, int? lapNumber);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>ApiResponse of List&lt;Gps&gt;</returns>
        ApiResponse<List<Gps>> GpsGetGpsWithHttpInfo(long? carId, int? lapNumber);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>Task of List&lt;Gps&gt;</returns>
        System.Threading.Tasks.Task<List<Gps>> GpsGetGpsAsync(long? carId, int? lapNumber);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <returns>Task of ApiResponse (List&lt;Gps&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Gps>>> GpsGetGpsAsyncWithHttpInfo(long? carId, int? lapNumber);
        #endregion Asynchronous Operations
    }
}
