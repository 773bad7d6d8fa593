using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IInstantSpeedApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <param name="filterLevel">0 returns every instants, superior number returns less data but the computation is faster (optional)</param>
        /// <returns>List&lt;InstantSpeed&gt;</returns>
        List<InstantSpeed> InstantSpeedGetInstantSpeeds(long? carId, int? lapNumber, int? filterLevel = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <param name="filterLevel">0 returns every instants, superior number returns less data but the computation is faster (optional)</param>
        /// <returns>ApiResponse of List&lt;InstantSpeed&gt;</returns>
        ApiResponse<List<InstantSpeed>> InstantSpeedGetInstantSpeedsWithHttpInfo(long? carId, int? lapNumber, int? filterLevel = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <param name="filterLevel">0 returns every instants, superior number returns less data but the computation is faster (optional)</param>
        /// <returns>Task of List&lt;InstantSpeed&gt;</returns>
        System.Threading.Tasks.Task<List<InstantSpeed>> InstantSpeedGetInstantSpeedsAsync(long? carId, int? lapNumber, int? filterLevel = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="lapNumber"></param>
        /// <param name="filterLevel">0 returns every instants, superior number returns less data but the computation is faster (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;InstantSpeed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<InstantSpeed>>> InstantSpeedGetInstantSpeedsAsyncWithHttpInfo(long? carId, int? lapNumber, int? filterLevel = null);
        #endregion Asynchronous Operations
    }
}
