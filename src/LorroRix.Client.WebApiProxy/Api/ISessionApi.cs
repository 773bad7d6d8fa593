using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ISessionApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets the information about the current Session from a Race Control Server.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Session</returns>
        Session SessionGetSession();

        /// <summary>
        /// Gets the information about the current Session from a Race Control Server.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Session</returns>
        ApiResponse<Session> SessionGetSessionWithHttpInfo();
        /// <summary>
        /// Updates Session.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="session"></param>
        /// <returns>Session</returns>
        Session SessionUpdateSession(Session session);

        /// <summary>
        /// Updates Session.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="session"></param>
        /// <returns>ApiResponse of Session</returns>
        ApiResponse<Session> SessionUpdateSessionWithHttpInfo(Session session);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets the information about the current Session from a Race Control Server.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Session</returns>
        System.Threading.Tasks.Task<Session> SessionGetSessionAsync();

        /// <summary>
        /// Gets the information about the current Session from a Race Control Server.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Session)</returns>
        System.Threading.Tasks.Task<ApiResponse<Session>> SessionGetSessionAsyncWithHttpInfo();
        /// <summary>
        /// Updates Session.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="session"></param>
        /// <returns>Task of Session</returns>
        System.Threading.Tasks.Task<Session> SessionUpdateSessionAsync(Session session);

        /// <summary>
        /// Updates Session.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="session"></param>
        /// <returns>Task of ApiResponse (Session)</returns>
        System.Threading.Tasks.Task<ApiResponse<Session>> SessionUpdateSessionAsyncWithHttpInfo(Session session);
        #endregion Asynchronous Operations
    }
}
