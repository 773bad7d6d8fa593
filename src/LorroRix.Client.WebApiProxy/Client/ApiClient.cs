namespace LorroRix.Client.WebApiProxy.Client
{
    /// <summary>What every API accessor of the generated client exposes.</summary>
    public interface IApiAccessor
    {
        Configuration Configuration { get; set; }
        string GetBasePath();
        ExceptionFactory ExceptionFactory { get; set; }
    }

    public interface IApiResponse
    {
        int StatusCode { get; }
        IDictionary<string, string> Headers { get; }
        object Content { get; }
    }

    /// <summary>A call's status, headers and decoded body.</summary>
    public class ApiResponse<T>(int statusCode, IDictionary<string, string> headers, T data) : IApiResponse
    {
        public int StatusCode { get; } = statusCode;
        public IDictionary<string, string> Headers { get; } = headers;
        public T Data { get; } = data;
        public object Content => Data;
    }

    /// <summary>Turns a failed response into the exception to throw, or null to accept it.</summary>
    public delegate Exception ExceptionFactory(string methodName, IApiResponse response);

    /// <summary>Thrown when a call fails.</summary>
    public class ApiException(int errorCode, string message) : Exception(message)
    {
        public int ErrorCode { get; } = errorCode;
    }

    /// <summary>Where the accessors call: the client for the service's base path.</summary>
    public class Configuration(ApiClient apiClient)
    {
        public ApiClient ApiClient { get; set; } = apiClient;

        /// <summary>An error status (400 and up) gives an ApiException carrying the reply.</summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
            response.StatusCode >= 400 ? new ApiException(response.StatusCode, $"Error calling {methodName}: {response.Content}") : null;
    }

    /// <summary>The service's base path (e.g. http://localhost:port) and the call timeout in ms.</summary>
    public class ApiClient(string basePath)
    {
        public string BasePath { get; } = basePath;
        public int Timeout { get; set; } = 100000;

        private static readonly HttpClient Http = new() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>Sends a GET to BasePath + path within Timeout and returns the status, headers and body.</summary>
        public ApiResponse<string> CallApi(string path)
        {
            using var cts = new CancellationTokenSource(Timeout);
            using var response = Http.Send(new HttpRequestMessage(HttpMethod.Get, BasePath.TrimEnd('/') + path), cts.Token);
            var content = new StreamReader(response.Content.ReadAsStream(cts.Token)).ReadToEnd();
            return new ApiResponse<string>((int)response.StatusCode, response.Headers.ToDictionary(h => h.Key, h => string.Join(",", h.Value)), content);
        }
    }
}
