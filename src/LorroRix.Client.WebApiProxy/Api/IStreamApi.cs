using System;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IStreamApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="fileName"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Object</returns>
        Object StreamGetStreamFile(Guid? streamId, Guid? sequenceId, string fileName, string apiVersion = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="fileName"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> StreamGetStreamFileWithHttpInfo(Guid? streamId, Guid? sequenceId, string fileName, string apiVersion = null);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Object</returns>
        Object StreamGetStreamPlaylist(Guid? streamId, Guid? sequenceId, string apiVersion = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> StreamGetStreamPlaylistWithHttpInfo(Guid? streamId, Guid? sequenceId, string apiVersion = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="fileName"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> StreamGetStreamFileAsync(Guid? streamId, Guid? sequenceId, string fileName, string apiVersion = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="fileName"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> StreamGetStreamFileAsyncWithHttpInfo(Guid? streamId, Guid? sequenceId, string fileName, string apiVersion = null);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> StreamGetStreamPlaylistAsync(Guid? streamId, Guid? sequenceId, string apiVersion = null);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="streamId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="apiVersion"> (optional)</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> StreamGetStreamPlaylistAsyncWithHttpInfo(Guid? streamId, Guid? sequenceId, string apiVersion = null);
        #endregion Asynchronous Operations
    }
}
