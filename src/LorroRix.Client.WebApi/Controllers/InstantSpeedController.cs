/*
 * Computes the instant speed profile for one lap of one car in the current session and returns it
 * as points with distance, speed, WGS84 coordinates and Lambert II X/Y. The lap is resolved
 * through the times service and wrapped as a one-car selection. That selection goes to the instant
 * speed service, whose result is flattened into one array. A bad filter level, a missing lap or an
 * empty result gives a 400.
 */
using Asp.Versioning;
using Atom.Core;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.WebApi.Model;
using LorroRix.ObjectData;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace LorroRix.Client.WebApi.Controllers
{
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class InstantSpeedController : ApiControllerBase<ILorroRixClientModel>
    {
        #region Constructors

        public InstantSpeedController()
           : base()
        { }

        #endregion

        #region Get methods

        /// <summary>
        /// Gets the instant speeds of a lap number for the specified car.
        /// </summary>
        /// <returns>Returns the instant speeds of a lap number for the specified car.</returns>
        /// <response code="400">Returns Bad request.</response>
        /// <response code="200">Returns the instant speeds of a lap number for the specified car.</response>
        [HttpGet]
        [Route("instantspeeds/{carId}/{lapNumber}")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(InstantSpeed[]))]
        public InstantSpeed[] GetInstantSpeeds(
            [Required]
            long carId,
            [Required]
            int lapNumber,
            int? filterLevel = null)
        {
            // The filter level is optional, but when given it must lie in 0 to 10 inclusive: 10
            // passes, while 11 or -1 is rejected before any lookup.
            if (filterLevel.HasValue && (filterLevel < 0 || filterLevel > 10))
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, "Filter level must be between 0 and 10.");

            var sessionId = Mdl.SrvContextSelector.CurrentSessionId;
            var lapTime = Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(carId, sessionId, lapNumber);

            if (lapTime == null)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"There is no lap number {lapNumber} available for the car {carId}");

            // Compute the display text.
            var individualDisplayName = $"{carId} - {sessionId} - {lapTime.LapNumAndLapTime}";

            // The selection holds just this car and lap; its Name joins car id, session id and the
            // lap's number-and-time text with " - ", so car 12 in session 3 gives "12 - 3 - "
            // followed by that text.
            var carsSelection = new List<SelectedInstantSpeedCarViewModel>()
            {
                new SelectedInstantSpeedCarViewModel()
                {
                    CarId = carId,
                    LapNumber = lapNumber,
                    LapTimeId = lapTime.Id,
                    SessionId = sessionId,
                    Name = individualDisplayName,
                }
            };

            // An omitted filter level defaults to 3; the algorithm is fixed to Auto and the
            // aggregation to per car.
            var instantSpeedItems = Mdl.SrvInstantSpeed.ComputeInstantSpeed(carsSelection, filterLevel.GetValueOrDefault(3),
                                                                            InstantSpeedAlgorithm.Auto,
                                                                            InstantSpeedAggregation.Car,
                                                                            null, false, false, true);

            var res = new List<LorroRix.Client.WebApi.Model.InstantSpeed>();

            // Points from every result entry are flattened into one list in enumeration order, and
            // each entry's points keep their own order.
            foreach (var keyValue in instantSpeedItems)
            {
                foreach (var data in keyValue.Value.Data)
                {
                    var gpsCoord = data.CoordGps;
                    // Each point's WGS84 position is also converted to Lambert II, so clients get
                    // latitude/longitude and planar X/Y together.
                    var gpsCoordL2 = GeoHelper.ConvertWGS84ToLambertII(gpsCoord);

                    res.Add(new InstantSpeed()
                    {
                        Distance = data.Distance,
                        Speed = data.Value,
                        Latitude = gpsCoord.Latitude,
                        Longitude = gpsCoord.Longitude,
                        X = gpsCoordL2.X,
                        Y = gpsCoordL2.Y,
                    });
                }
            }

            // A computation that yields no points is reported as a 400 rather than as an empty
            // array.
            if (res.IsNullOrEmpty())
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"There is no instant speed available for lap number {lapNumber} and car {carId}");

            return res.ToArray();
        }
        #endregion
    }
}
