using LorroRix.Client.WebApiProxy.Client;
using Newtonsoft.Json;

// The accessors of the client's Web API (routes lorrorix/v1.0/...) that the Excel add-in calls,
// one per controller, their methods named after the operation ids the API declares (Controller_Action).
namespace LorroRix.Client.WebApiProxy
{
    /// <summary>Lap.InOuts and Lap.TrackStatus under the names the generator gives them.</summary>
    public class LapInOuts : Model.PitInfo { }
    public class LapTrackStatus : TrackStatus { }

    public abstract class ApiBase(string basePath) : IApiAccessor
    {
        public Configuration Configuration { get; set; } = new(new ApiClient(basePath));
        public ExceptionFactory ExceptionFactory { get; set; } = Configuration.DefaultExceptionFactory;
        public string GetBasePath() => Configuration.ApiClient.BasePath;

        /// <summary>Call timeout in ms.</summary>
        public int Timeout { get => Configuration.ApiClient.Timeout; set => Configuration.ApiClient.Timeout = value; }

        /// <summary>GETs lorrorix/v1.0/{path}; a failed status throws what ExceptionFactory makes of it, else the JSON reply is decoded.</summary>
        protected T Get<T>(string methodName, string path)
        {
            var response = Configuration.ApiClient.CallApi("/lorrorix/v1.0/" + path);
            var exception = ExceptionFactory?.Invoke(methodName, response);
            if (exception != null) throw exception;
            return JsonConvert.DeserializeObject<T>(response.Data);
        }
    }

    public class CarsApi(string basePath = "http://localhost") : ApiBase(basePath)
    {
        public List<Car> Cars_GetCars() => Get<List<Car>>(nameof(Cars_GetCars), "cars");
        public Car Cars_GetCarByCarNumber(string carNumber) => Get<Car>(nameof(Cars_GetCarByCarNumber), "car/CarNumber/" + Uri.EscapeDataString(carNumber));
    }

    public class LapsApi(string basePath = "http://localhost") : ApiBase(basePath)
    {
        public List<Lap> Laps_GetCompletedLaps(long carId) => Get<List<Lap>>(nameof(Laps_GetCompletedLaps), $"completedlaps/{carId}");
        public List<CarResult> Laps_GetCurrentCarResults() => Get<List<CarResult>>(nameof(Laps_GetCurrentCarResults), "currentcarresults");
        public List<CarGap> Laps_GetAllCarGapsLapByLap() => Get<List<CarGap>>(nameof(Laps_GetAllCarGapsLapByLap), "gapslapbylap");
    }

    public class StintApi(string basePath = "http://localhost") : ApiBase(basePath)
    {
        /// <summary>The stints of one car (the second GetStints of the API).</summary>
        public List<Stint> Stint_GetStints2(long carId) => Get<List<Stint>>(nameof(Stint_GetStints2), $"stints/Car/{carId}");
    }

    public class SessionApi(string basePath = "http://localhost") : ApiBase(basePath)
    {
        public Session Session_GetSession() => Get<Session>(nameof(Session_GetSession), "Session");
    }

    public class LicenseApi(string basePath = "http://localhost") : ApiBase(basePath)
    {
        public int License_GetLicense() => Get<int>(nameof(License_GetLicense), "license");
        public string License_GetExcelAddinVersion() => Get<string>(nameof(License_GetExcelAddinVersion), "ExcelAddinVersion");
    }

    public class TrackApi(string basePath = "http://localhost") : ApiBase(basePath);
}
