using System;
using System.Collections.Generic;
using LorroRix.Client.WebApiProxy.Client;
using LorroRix.Client.WebApiProxy.Model;

namespace LorroRix.Client.WebApiProxy.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ICustomViewApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Deletes the custom view in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViewIds"></param>
        /// <returns>bool?</returns>
        bool? CustomViewDeleteCustomViews(List<long?> customViewIds);

        /// <summary>
        /// Deletes the custom view in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViewIds"></param>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> CustomViewDeleteCustomViewsWithHttpInfo(List<long?> customViewIds);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="viewId"></param>
        void CustomViewGetCustomView(long? viewId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="viewId"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> CustomViewGetCustomViewWithHttpInfo(long? viewId);
        /// <summary>
        /// Gets the available custom views.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;CustomView&gt;</returns>
        List<CustomView> CustomViewGetCustomViews();

        /// <summary>
        /// Gets the available custom views.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;CustomView&gt;</returns>
        ApiResponse<List<CustomView>> CustomViewGetCustomViewsWithHttpInfo();
        /// <summary>
        /// Sets the provided custom views in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViews"></param>
        /// <returns>List&lt;CustomView&gt;</returns>
        List<CustomView> CustomViewSetCustomViews(List<CustomView> customViews);

        /// <summary>
        /// Sets the provided custom views in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViews"></param>
        /// <returns>ApiResponse of List&lt;CustomView&gt;</returns>
        ApiResponse<List<CustomView>> CustomViewSetCustomViewsWithHttpInfo(List<CustomView> customViews);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Deletes the custom view in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViewIds"></param>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> CustomViewDeleteCustomViewsAsync(List<long?> customViewIds);

        /// <summary>
        /// Deletes the custom view in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViewIds"></param>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> CustomViewDeleteCustomViewsAsyncWithHttpInfo(List<long?> customViewIds);
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="viewId"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CustomViewGetCustomViewAsync(long? viewId);

        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="viewId"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> CustomViewGetCustomViewAsyncWithHttpInfo(long? viewId);
        /// <summary>
        /// Gets the available custom views.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;CustomView&gt;</returns>
        System.Threading.Tasks.Task<List<CustomView>> CustomViewGetCustomViewsAsync();

        /// <summary>
        /// Gets the available custom views.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;CustomView&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomView>>> CustomViewGetCustomViewsAsyncWithHttpInfo();
        /// <summary>
        /// Sets the provided custom views in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViews"></param>
        /// <returns>Task of List&lt;CustomView&gt;</returns>
        System.Threading.Tasks.Task<List<CustomView>> CustomViewSetCustomViewsAsync(List<CustomView> customViews);

        /// <summary>
        /// Sets the provided custom views in the database.
        /// </summary>
        /// <exception cref="LorroRix.Client.WebApiProxy.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="customViews"></param>
        /// <returns>Task of ApiResponse (List&lt;CustomView&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<CustomView>>> CustomViewSetCustomViewsAsyncWithHttpInfo(List<CustomView> customViews);
        #endregion Asynchronous Operations
    }
}
