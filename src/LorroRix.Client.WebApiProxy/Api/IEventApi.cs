using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IEventApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Event</returns>
        Event EventGetEvent();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Event</returns>
        ApiResponse<Event> EventGetEventWithHttpInfo();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Event</returns>
        System.Threading.Tasks.Task<Event> EventGetEventAsync();

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Event)</returns>
        System.Threading.Tasks.Task<ApiResponse<Event>> EventGetEventAsyncWithHttpInfo();
        #endregion Asynchronous Operations
    }
}
