/*
 * Returns the recorded GPS positions for one lap of one car in the current session. The lap is
 * found through the times service. The GPS record for that lap is then taken from the GPS
 * service's cache and loaded on demand when absent. A missing lap, or a missing or empty record,
 * ends in a 400 with a message.
 */
using Asp.Versioning;
using Atom.Core;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.ObjectData;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Gps = LorroRix.Client.WebApi.Model.Gps;

namespace LorroRix.Client.WebApi.Controllers
{
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class GpsController : ApiControllerBase<ILorroRixClientModel>
    {
        #region Constructors
        public GpsController()
            : base()
        { }
        #endregion

        #region Get methods
        /// <summary>
        /// Gets the gps points of a lap number for the specified car.
        /// </summary>
        /// <returns>Returns the Gps points.</returns>
        /// <response code="400">Returns Bad request.</response>
        /// <response code="200">Returns the gps points of a lap number for the specified car.</response>
        [HttpGet]
        [Route("gps/{carId}/{lapNumber}")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Gps[]))]
        public Gps[] GetGps(
            [Required]
            long carId,
            [Required]
            int lapNumber)
        {
            var sessionId = Mdl.SrvContextSelector.CurrentSessionId;
            // Lap numbers are resolved within the current session only, so the same car and lap
            // number can point to a different lap after the session changes.
            var lapTime = Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(carId, sessionId, lapNumber);

            if (lapTime == null)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"There is no lap number {lapNumber} available for the car {carId}");

            // The cached values are scanned for the record whose LapId matches the lap.
            var gpsInfo = Mdl.SrvGps.GpsInfoMng.Values.FirstOrDefault(x => x.LapId == lapTime.Id);

            if (gpsInfo == null)
            {
                // On a miss, only this lap's GPS info is requested before the cache is searched
                // again.
                Mdl.SrvGps.AskAllGpsInfos(new List<long> { lapTime.Id },true);
                gpsInfo = Mdl.SrvGps.GpsInfoMng.Values.FirstOrDefault(x => x.LapId == lapTime.Id);
            }

            // A record with no positions is treated the same as no record.
            if (gpsInfo == null || gpsInfo.Positions.IsNullOrEmpty())
            {
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"There is no GPS position available for lap number {lapNumber} and car {carId}");
            }

            // Positions keep their stored order; only longitude, latitude and receive time are
            // exposed.
            return gpsInfo.Positions.Select(x => new Gps()
                                                        {
                                                            Longitude = x.Longitude,
                                                            Latitude = x.Latitude,
                                                            ReceiveTime = x.ReceiveTime
                                                        }).ToArray();
        }
        #endregion
    }
}
