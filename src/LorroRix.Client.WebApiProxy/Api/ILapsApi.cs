using System;
using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ILapsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CarGap&gt;</returns>
        List<CarGap> LapsGetAllCarGapsLapByLap();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CarGap&gt;</returns>
        ApiResponse<List<CarGap>> LapsGetAllCarGapsLapByLapWithHttpInfo();
        /// <summary>
        /// Gets the completed laps of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>List&lt;Lap&gt;</returns>
        List<Lap> LapsGetCompletedLaps(long? carId);

        /// <summary>
        /// Gets the completed laps of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of List&lt;Lap&gt;</returns>
        ApiResponse<List<Lap>> LapsGetCompletedLapsWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the CarResult of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>CarResult</returns>
        CarResult LapsGetCurrentCarResult(long? carId);

        /// <summary>
        /// Gets the CarResult of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>ApiResponse of CarResult</returns>
        ApiResponse<CarResult> LapsGetCurrentCarResultWithHttpInfo(long? carId);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CarResult&gt;</returns>
        List<CarResult> LapsGetCurrentCarResults();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CarResult&gt;</returns>
        ApiResponse<List<CarResult>> LapsGetCurrentCarResultsWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="nbLast"></param>
        /// <returns>List&lt;Lap&gt;</returns>
        List<Lap> LapsGetNLastCompletedLaps(long? carId, int? nbLast);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="nbLast"></param>
        /// <returns>ApiResponse of List&lt;Lap&gt;</returns>
        ApiResponse<List<Lap>> LapsGetNLastCompletedLapsWithHttpInfo(long? carId, int? nbLast);
        /// <summary>
        /// Replaces the list of laps of a car with the extrapolated laps generated in Excel.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="clearAllExistingLaps"></param>
        /// <param name="body"></param>
        void LapsSetExtrapolatedLaps(long? carId, bool? clearAllExistingLaps, List<Lap> body);

        /// <summary>
        /// Replaces the list of laps of a car with the extrapolated laps generated in Excel.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="clearAllExistingLaps"></param>
        /// <param name="body"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> LapsSetExtrapolatedLapsWithHttpInfo(long? carId, bool? clearAllExistingLaps, List<Lap> body);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CarGap&gt;</returns>
        System.Threading.Tasks.Task<List<CarGap>> LapsGetAllCarGapsLapByLapAsync();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CarGap&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CarGap>>> LapsGetAllCarGapsLapByLapAsyncWithHttpInfo();
        /// <summary>
        /// Gets the completed laps of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of List&lt;Lap&gt;</returns>
        System.Threading.Tasks.Task<List<Lap>> LapsGetCompletedLapsAsync(long? carId);

        /// <summary>
        /// Gets the completed laps of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (List&lt;Lap&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Lap>>> LapsGetCompletedLapsAsyncWithHttpInfo(long? carId);
        /// <summary>
        /// Gets the CarResult of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of CarResult</returns>
        System.Threading.Tasks.Task<CarResult> LapsGetCurrentCarResultAsync(long? carId);

        /// <summary>
        /// Gets the CarResult of a car.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <returns>Task of ApiResponse (CarResult)</returns>
        System.Threading.Tasks.Task<ApiResponse<CarResult>> LapsGetCurrentCarResultAsyncWithHttpInfo(long? carId);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CarResult&gt;</returns>
        System.Threading.Tasks.Task<List<CarResult>> LapsGetCurrentCarResultsAsync();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CarResult&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CarResult>>> LapsGetCurrentCarResultsAsyncWithHttpInfo();
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="nbLast"></param>
        /// <returns>Task of List&lt;Lap&gt;</returns>
        System.Threading.Tasks.Task<List<Lap>> LapsGetNLastCompletedLapsAsync(long? carId, int? nbLast);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="nbLast"></param>
        /// <returns>Task of ApiResponse (List&lt;Lap&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Lap>>> LapsGetNLastCompletedLapsAsyncWithHttpInfo(long? carId, int? nbLast);
        /// <summary>
        /// Replaces the list of laps of a car with the extrapolated laps generated in Excel.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="clearAllExistingLaps"></param>
        /// <param name="body"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task LapsSetExtrapolatedLapsAsync(long? carId, bool? clearAllExistingLaps, List<Lap> body);

        /// <summary>
        /// Replaces the list of laps of a car with the extrapolated laps generated in Excel.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="carId"></param>
        /// <param name="clearAllExistingLaps"></param>
        /// <param name="body"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> LapsSetExtrapolatedLapsAsyncWithHttpInfo(long? carId, bool? clearAllExistingLaps, List<Lap> body);
        #endregion Asynchronous Operations
    }
}
