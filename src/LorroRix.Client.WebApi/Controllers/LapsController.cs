/*
 * Serves lap data for the currently selected session over HTTP and also implements ISeLapsProxy,
 * so strategy-engine code can call the same operations in process. The read endpoints gather
 * stored laps, sector, section, speed, pit and track-status records by car, session and lap
 * number, and turn them into Model.Lap, Model.CarResult and Model.CarGap objects. The two write
 * endpoints, CreateRealLap and SetExtrapolatedLaps, first check the caller, the live mode and the
 * payload, then pass records to services on Mdl. Each call reads the session from
 * Mdl.SrvContextSelector.CurrentSessionId when it runs, so results follow whichever session is
 * selected at that moment. Sector and section types are stored as offsets from TimeType.I1 and
 * TimeType.XTRAFEED_I1, and are turned into 1-based indices on output and back on input.
 */
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using System.Net;
using System.Threading.Channels;
using Asp.Versioning;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData.Calculation;
using Atom.Core;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.WebApi.Controllers
{
    /// <summary>
    /// Acts both as an MVC controller and as the ISeLapsProxy implementation. The proxy members are
    /// explicit interface implementations marked NonAction, so routing only sees the public
    /// endpoints. Each proxy call runs the endpoint's own checks, including the local-admin and
    /// live-mode rules, so engine callers are held to the same conditions as HTTP callers.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    [Produces("application/json")]
    public class LapsController : Atom.Mvp.WebApi.ApiControllerBase<LorroRix.Client.IService.Service.ILorroRixClientModel>, LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy
    {
        /// <summary>
        /// Holds no state of its own. The model is reached through the inherited Mdl member on
        /// every call, so each request sees the current session, event and mode.
        /// </summary>
        public LapsController()
        {
        }

		#region ISeLapsProxy Implementation

		/// <summary>
		/// NonAction keeps MVC from routing to this member. Proxy callers get the same result as
		/// the HTTP endpoint, including an empty array when the car has no calculation result.
		/// </summary>
		[NonAction]
        IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeLap> LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.GetCompletedLaps(long carId)
        {
            // Model.Lap converts to ISeLap, so the array is returned as the interface sequence
            // through a reference conversion.
            return this.GetCompletedLaps(carId);
        }

        [NonAction]
        void LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.SetExtrapolatedLaps(long carId, bool clearAllExistingLaps, IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeLap> extrapolatedLaps)
        {
            // Cast throws InvalidCastException during enumeration for any element that is not a
            // Model.Lap, so engine callers should build laps with CreateObject. A null sequence
            // passes through as null.
            this.SetExtrapolatedLaps(carId, clearAllExistingLaps, extrapolatedLaps?.Cast<LorroRix.Client.WebApi.Model.Lap>()?.ToArray());
        }

        [NonAction]
        void LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.CreateRealLap(LorroRix.StrategyEngine.ISe.Model.ISeLap newLap)
        {
            // The explicit cast throws InvalidCastException when the engine passes an ISeLap that
            // is not a Model.Lap.
            this.CreateRealLap((Model.Lap)newLap);
        }

        [NonAction]
        LorroRix.StrategyEngine.ISe.Model.ISeLap LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.CreateObject()
        {
            // InOuts and TrackStatus are created up front so the engine can set pit and
            // track-status fields on the new lap without null checks. This concrete type is what
            // the casts in SetExtrapolatedLaps and CreateRealLap expect.
            return new Client.WebApi.Model.Lap { InOuts = new Model.PitInfo(), TrackStatus = new Model.TrackStatus() };
        }

        [NonAction]
        IEnumerable<ISeCarResult> ISeLapsProxy.GetCurrentCarResults()
        {
            // Returns the same array as the HTTP endpoint, and throws the same BadRequest
            // exception when the current event has no cars.
            return this.GetCurrentCarResults();
        }

        #endregion

        /// <summary>
        /// Get all completed laps (lap after pit are not included) of a car.</br>
        /// </summary>
        /// <param name="carId">The unique ID of the car.</param>
        /// <returns>An array of Lap objects representing all completed laps for the specified car.
        /// Returns an empty array if no completed laps are found for the car.</returns>
        [HttpGet("completedlaps/{carId}")]
		[LicenseLevel("STARTER")]
		[SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Model.Lap[]))]
        public Model.Lap[] GetCompletedLaps([Required] long carId)
        {
			// Without a count, the default nLast of -1 is used, which returns every completed lap.
			return this.GetCompletedLapsInternal(carId);
        }

        /// <summary>
        /// Get all completed laps (lap after pit are not included) of a car.</br>
        /// </summary>
        /// <param name="carId">The unique ID of the car.</param>
        /// <param name="nbLast">The number of last completed laps to retrieve. Must be a positive value.</param>
        /// <returns>An array of Lap objects representing all completed laps for the specified car.
        /// Returns an empty array if no completed laps are found for the car.</returns>
        [HttpGet("completedlaps/{carId}/NLast/{nbLast}")]
		[LicenseLevel("STARTER")]
		[SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Model.Lap[]))]
        public LorroRix.Client.WebApi.Model.Lap[] GetNLastCompletedLaps([Required] long carId, [Required] int nbLast)
        {
            // Zero and negative counts are refused here because GetCompletedLapsInternal treats
            // any count below 1 as a request for all laps.
            if (nbLast <= 0)
            {
                throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"The nbLast parameter {nbLast} must be a positive value.");
            }

            // Example: with 20 completed laps and nbLast 5, laps 16 to 20 are returned. With
            // nbLast 30, all 20 are returned.
            return this.GetCompletedLapsInternal(carId, nbLast);
        }

        /// <summary>
        /// Create a new completed lap for the specified car.
        /// </summary>
        /// <param name="newLap"> The new lap to be created.</param>
        [HttpPost("lap")]
		[LicenseLevel("STARTER")]
		[ProducesResponseType(StatusCodes.Status201Created, Type = typeof(Model.Lap))]
		[ProducesResponseType(StatusCodes.Status400BadRequest, Type = typeof(object))]
		[ProducesResponseType(StatusCodes.Status404NotFound, Type = typeof(object))]
		[ProducesResponseType(StatusCodes.Status500InternalServerError, Type = typeof(object))]
		public void CreateRealLap([FromBody, Required] LorroRix.Client.WebApi.Model.Lap newLap)
		{
			// Both conditions must hold. A remote caller is refused even as Admin, and a local
			// caller below Admin is refused too. The check runs before any lookup, so a refused
			// request reads no data.
			if (!this.IsLocalCall() || this.Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.Unauthorized, $"Your are not authorized to create laps.");
			}
			// Manual laps are only accepted when the race-time view is not live.
			if (this.Mdl.SrvRaceTime.RaceTimeViewModel.IsLive)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"Unabel to create new Lap in Live mode.");
			}

			// The lap always goes into the currently selected session, because the request carries
			// no session id. Without a selected session the request is refused before any car or
			// driver lookup.
			var session = this.Mdl.SessionManager.GetValue(this.Mdl.SrvContextSelector.CurrentSessionId);
			if (session == null)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"No current session.");
			}

			// The car and the driver are looked up separately. Nothing here checks that the driver
			// belongs to the car.
			var car = this.Mdl.CarManager.GetValue(newLap.CarId);
			if (car == null)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.NotFound, $"Car {newLap.CarId} not found.");
			}

			var driver = this.Mdl.DrvManager.GetValue(newLap.DriverId);
			if (driver == null)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.NotFound, $"Driver {newLap.DriverId} not found.");
			}

			// Each nested record carries its own CarId, and each one must match the lap's CarId. A
			// mismatch is reported rather than silently overwritten, because the stored records
			// below take the lap's car anyway.
			if (newLap.InOuts != null && newLap.InOuts.CarId != newLap.CarId)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"Lap.InOuts.CarId ({newLap.InOuts.CarId}) and Lap.CarId ({newLap.CarId}) must be the same.");
			}

			// Sectors, sections and speeds are each checked entry by entry, and a single mismatch
			// rejects the whole lap.
			if (newLap.Sectors != null && newLap.Sectors.Any(c => c.CarId != newLap.CarId))
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"All CarId of the Sectors array must be the same as the Lap.CarId ({newLap.CarId}).");
			}

            if (newLap.Sections != null && newLap.Sections.Any(c => c.CarId != newLap.CarId))
            {
                throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"All CarId of the Sections array must be the same as the Lap.CarId ({newLap.CarId}).");
            }

            if (newLap.Speeds != null && newLap.Speeds.Any(c => c.CarId != newLap.CarId))
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"All CarId of the Speeds array must be the same as the Lap.CarId ({newLap.CarId}).");
			}

			// Laptime is in milliseconds. A value of 999 is refused and 1000 is accepted.
			if (newLap.Laptime < 1000)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"Laptime must be greater than 1 second ({newLap.Laptime} < 1000ms)");
			}

			// These holders are filled only after the lap is stored, once its stored lap number is
			// known.
			LorroRix.ObjectData.LapTime lapTime = null;
			LorroRix.ObjectData.InOutTime inOutTime = null;
            List<LorroRix.ObjectData.InterTime> sectorTimes = new List<LorroRix.ObjectData.InterTime>();
            List<LorroRix.ObjectData.SpeedAc> speedAcs = new List<LorroRix.ObjectData.SpeedAc>();

            // These defaults cover a lap with no pit information, or whose pit times are both
            // missing or negative: a Normal lap with an undefined time type.
            var lapType = LorroRix.StaticData.LapType.Normal;
			var timeType = LorroRix.StaticData.TimeType.Not_Defined;
			// ReceivedTime is the server's current UTC time in Unix-epoch milliseconds. The lap
			// and every record created below share it.
			var receivedTime = Atom.Core.AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);
			var sessionTime = Atom.Core.AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(session.DateSession);
			
			// The car's previous lap is the one with the highest race time among all the laps the
			// manager returns for the car. No session filter is applied here.
			var lastCarLap = this.Mdl.LapTimeManager.GetAllLapTimeByCar(car.Id)?.OrderBy(lt => lt.RaceTime).LastOrDefault();

			// The new lap ends where the previous one ended, plus its own laptime. Example: a
			// previous RaceTime of 3,600,000 and a Laptime of 95,000 give 3,695,000. With no
			// previous lap, the race time is just 95,000.
			var racetime = lastCarLap != null ? lastCarLap.RaceTime + newLap.Laptime : newLap.Laptime;

			// Both pit times set and non-negative: in before out means the car came in and went
			// out again on this lap, otherwise it left the pits and came back in.
			if (newLap.InOuts != null && newLap.InOuts.PitInRacetime.HasValue && newLap.InOuts.PitInRacetime.Value >= 0 && newLap.InOuts.PitOutRacetime.HasValue && newLap.InOuts.PitOutRacetime.Value >= 0)
			{
				// Example: PitIn 100,000 and PitOut 130,000 give In_Out, while PitIn 130,000 and
				// PitOut 100,000 give Out_In. Equal values also give Out_In, because the
				// comparison is strict.
				lapType = newLap.InOuts.PitInRacetime.Value < newLap.InOuts.PitOutRacetime.Value ? LorroRix.StaticData.LapType.In_Out : LorroRix.StaticData.LapType.Out_In;
				// In_Out laps get TimeType FLBox, while Out_In laps keep Not_Defined.
				timeType = lapType == LorroRix.StaticData.LapType.Out_In ? LorroRix.StaticData.TimeType.Not_Defined : LorroRix.StaticData.TimeType.FLBox;
            }
			else if (newLap.InOuts != null && newLap.InOuts.PitInRacetime.HasValue && newLap.InOuts.PitInRacetime.Value >= 0 && (!newLap.InOuts.PitOutRacetime.HasValue || newLap.InOuts.PitOutRacetime.Value < 0)) 
			{
                // Only the pit-in time is usable, because PitOut is missing or negative, so the
                // lap ends in the pits.
                lapType = LorroRix.StaticData.LapType.In;
                timeType = LorroRix.StaticData.TimeType.IN;
            }
			else if (newLap.InOuts != null && (!newLap.InOuts.PitInRacetime.HasValue || newLap.InOuts.PitInRacetime.Value < 0) && newLap.InOuts.PitOutRacetime.HasValue && newLap.InOuts.PitOutRacetime.Value >= 0)
			{
                // Only the pit-out time is usable, so the lap starts from the pits. When neither
                // time is usable, the Normal defaults stay.
                lapType = LorroRix.StaticData.LapType.Out;
                timeType = LorroRix.StaticData.TimeType.OUT;
            }

            // RaceTime is the value computed above, and PassingTime is derived from it through the
            // session's clock conversion. Any PassingTime or RaceTime in the request is ignored.
            // The records below use the lap number returned by the service, not this one.
            lapTime = new LorroRix.ObjectData.LapTime
			{
				CarId = car.Id,
				DriverId = driver.Id,
				IsUsed = newLap.IsUsed,
				Laptime = newLap.Laptime,
				LapNumber = newLap.LapNumber,
				LapType = lapType,
				PassingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, racetime),
				RaceTime = racetime,
				SessionId = session.Id,
				TimeType = timeType,
				IsRetired = newLap.IsRetired,
				IsRetiredLapNumber = newLap.IsRetiredLapNumber,
				ReceivedTime = receivedTime,
				Comment = newLap.Comment
            };

			// The clock is started inside the try and stopped in the finally block. It is
			// therefore stopped even when storing the lap or any nested record throws, including
			// the 500 raised below.
			try
			{
				if (newLap != null)
				{
                    this.Mdl.SrvRaceTime?.StartClock();

                    // The call is synchronous, so the returned list can be read right away to get
                    // the stored lap's number.
                    var newLapTimes = this.Mdl.SrvTimes.AskSetLapTimes(
						[lapTime],
						isAddedByApi: true,
						synchrone: true);

					// An empty result means no lap came back. No pit, sector or speed record has
					// been written by this method at this point, so the request fails with 500
					// before any of them is sent.
					if (newLapTimes.IsNullOrEmpty())
					{
						throw this.CreateHttpResponseException(HttpStatusCode.InternalServerError, $"An error has occured during the creation of the new lap.");
					}

					// Every nested record below takes this stored lap number, which ties it to the
					// lap just stored.
					var lapNumber = newLapTimes.First().LapNumber;

					if (newLap.InOuts != null)
					{
						// Only single-event laps, In or Out, produce a pit record. In_Out and
						// Out_In laps keep their lap type and time type on the lap but get no
						// InOutTime.
						if (timeType == LorroRix.StaticData.TimeType.IN || timeType == LorroRix.StaticData.TimeType.OUT)
						{
							// Picks the pit time that decided the lap type. That value was checked
							// as present and non-negative above, so reading .Value is safe for the
							// branch chosen.
							var time = timeType == LorroRix.StaticData.TimeType.IN ? newLap.InOuts.PitInRacetime.Value : newLap.InOuts.PitOutRacetime.Value;

							// PitTime is 0 when the request leaves it out. PassingTime is derived
							// from the pit race time, just as for the lap.
							inOutTime = new LorroRix.ObjectData.InOutTime
							{
								CarId = newLap.CarId,
								SessionId = session.Id,
								LapNumber = lapNumber,
								TimeType = timeType,
								PassingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, time),
								RaceTime = time,
								ReceivedTime = receivedTime,
								InOut_Time = newLap.InOuts.PitTime ?? 0
							};

							if (inOutTime != null)
							{
								// Sent after the lap is stored, carrying the stored lap number.
								this.Mdl.SrvTimes.AskSetInOutTimes([inOutTime]);
							}
						}
					}

					// Sectors and sections are collected into one list and sent in one call. They
					// can only be told apart by their TimeType range.
					if (!newLap.Sectors.IsNullOrEmpty())
					{
						foreach (var c in newLap.Sectors)
						{
							// The request's sector index is 1-based and is moved onto the I1
							// range: index 1 becomes I1 and index 3 becomes I1 + 2. RaceTime is
							// used as sent, and PassingTime is derived from it.
							sectorTimes.Add(new LorroRix.ObjectData.InterTime
							{
								CarId = car.Id,
								SessionId = session.Id,
								IntermediaryTime = c.Time,
								TimeType = LorroRix.StaticData.TimeType.I1 + (c.TimeType - 1),
								PassingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, c.RaceTime),
								RaceTime = c.RaceTime,
								LapNumber = lapNumber,
								ReceivedTime = receivedTime,
                                DriverId = driver.Id
							});
						}
					}

                    if (!newLap.Sections.IsNullOrEmpty())
                    {
                        foreach (var c in newLap.Sections)
                        {
                            // Sections are mapped the same way onto the XTRAFEED_I1 range, so
                            // section 2 becomes XTRAFEED_I1 + 1.
                            sectorTimes.Add(new LorroRix.ObjectData.InterTime
                            {
                                CarId = car.Id,
                                SessionId = session.Id,
                                IntermediaryTime = c.Time,
                                TimeType = LorroRix.StaticData.TimeType.XTRAFEED_I1 + (c.TimeType - 1),
                                PassingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, c.RaceTime),
                                RaceTime = c.RaceTime,
                                LapNumber = lapNumber,
                                ReceivedTime = receivedTime,
                                DriverId = driver.Id
                            });
                        }
                    }

                    // Skipped when neither array had entries, so the service gets no empty call.
                    if (!sectorTimes.IsNullOrEmpty())
					{
						this.Mdl.SrvTimes.AskSetInterTimes(sectorTimes);
					}

					if (!newLap.Speeds.IsNullOrEmpty())
					{
						foreach (var c in newLap.Speeds)
						{
							// SpeedValue is narrowed to float, and the request's integer SpeedType
							// is used as the SpeedType enum value exactly as given.
							speedAcs.Add(new LorroRix.ObjectData.SpeedAc
							{
								CarId = car.Id,
								SessionId = session.Id,
								LapNumber = lapNumber,
								PassingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, c.RaceTime),
								RaceTime = c.RaceTime,
								SpeedAcInfo = (float)c.SpeedValue,
								SpeedAcType = (LorroRix.StaticData.SpeedType)c.SpeedType,
								ReceivedTime = receivedTime
							});
						}

						if (!speedAcs.IsNullOrEmpty())
						{
							// Sent only when at least one speed record was built.
							this.Mdl.SrvTimes.AskSeSpeedAcs(speedAcs);
						}
					}
				}
			}
			finally
			{
				// Pairs with the StartClock call before the lap is stored.
				this.Mdl.SrvRaceTime.StopClock();
			}
		}

		/// <summary>
		/// Set the the extrapolated laps for a single car.
		/// </summary>
		/// <param name="carId">The unique ID of the car.</param>
		/// <param name="clearAllExistingLaps">If true, existing extrapolated laps will be cleared first, default values is false.</param>
		/// <param name="extrapolatedLaps">The extrapolated laps.</param>
		/// 
		/// <remarks>Outside the race timing mode of LorroRix, the access to this API endpoint do need a specific license level.
		/// There is no restrictions on the usage when we are on race timings mode.</remarks>
		[HttpPost("extrapolatedlaps/{carId}")]
		[LicenseLevel("ADVANCED")]
		public void SetExtrapolatedLaps([Required] long carId, [Required] bool clearAllExistingLaps, [FromBody, Required] LorroRix.Client.WebApi.Model.Lap[] extrapolatedLaps)
		{
			// Uses the same local-call and Admin rule as CreateRealLap, applied before any branch
			// on mode or payload.
			if (!this.IsLocalCall() || this.Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
			{
				throw this.CreateHttpResponseException(HttpStatusCode.Unauthorized, $"Your are not authorized to update laps.");
			}

			// In the live branch, requests are forwarded through AskSendExtrapolationToAll instead
			// of being written here.
			if (this.Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && this.Mdl.CurrentUserLevelPriority == Atom.Mvp.MvpUserLevel.Admin)
			{
                // A clear request with no laps is forwarded with a null lap list and ends the
                // call. Any other live request goes on to validation.
                if (clearAllExistingLaps == true && extrapolatedLaps.IsNullOrEmpty())
                {
                    // The clear flag travels with the forwarded request, so the clearing happens
                    // wherever that request is handled.
                    this.Mdl.SrvCalcul.AskSendExtrapolationToAll(carId, null, clearAllExistingLaps);
                    return;
                }
            }
			else
			{
				// Outside live mode, a request without the clear flag goes straight to validation.
				if (clearAllExistingLaps == true)
				{
					// Outside live mode a clear request with no laps deletes the existing laps right
					// away; with laps, the set below replaces them once the laps are validated, so a
					// rejected request leaves them in place.
					if (extrapolatedLaps.IsNullOrEmpty())
					{
						this.Mdl.SrvCalcul.LapExtrapolatedManager.DeleteExtrapolatedLaps(carId);
                        // After the delete, the change is announced with a null lap list and the
                        // clear flag, tagged with this instance's id.
                        this.Mdl.SendMvpMsg(nameof(LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.SetExtrapolatedLaps), new LorroRix.ObjectData.WcfMessages.WcfMsgSendExtrapolationToAll.Results(carId, null, this.Mdl.InstanceID, clearAllExistingLaps));
                        return;
                    }
                }
			}

			// Every request still without laps reaches this point, whether the clear flag is off
			// or in either mode. It is refused.
			if (extrapolatedLaps.IsNullOrEmpty())
			{
				throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"The list of laps is empty.");
			}

			// Unlike CreateRealLap, the session is looked up through the event-session service
			// here. A missing session does not stop the request; only an existing session that is
			// not a race is refused.
			var sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
			var session = this.Mdl.SrvEventSession.SessionMng.GetValue(sessionId);
			if (session != null)
			{
				if (session.SessionType != LorroRix.StaticData.SessionType.Race)
				{
					throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"The session isn't of type 'Race'.");
				}
			}

			// The car's drivers are read once, so laps that give only a driver name can be matched
			// without a lookup per lap.
			var drivers = this.Mdl.DrvManager.GetAllDriversByCar(carId);
			// Every lap is checked before any is applied. Invalid laps are collected by their
			// zero-based position in the request, and the whole request is refused afterwards if
			// any exist.
			List<LapExtrapolated> laps = new List<LapExtrapolated>(extrapolatedLaps.Count());
            List<int> invalidLapsIndex = new List<int>();
			// Starts at -1 because it is incremented at the top of each pass, before the continue,
			// so the first lap gets index 0.
			int index = -1;
            foreach (var c in extrapolatedLaps)
            {
				index++;
                // A lap is invalid if its CarId is negative, its car number is empty, or any of
                // lap number, laptime, passing time or race time is zero or below. A CarId of 0
                // passes this check.
                if (c.CarId < 0 || string.IsNullOrEmpty(c.CarNumber) || c.LapNumber <= 0 || c.Laptime <= 0 || c.PassingTime <= 0 || c.RaceTime <= 0)
                {
					invalidLapsIndex.Add(index);
                    continue;
                }

				// A positive DriverId is used as given, with no check against the car's drivers.
				// Otherwise the driver is looked up by name.
				long? drvId = c.DriverId > 0 ? c.DriverId : default(long?);
				if (!drvId.HasValue && c.DriverId <= 0 && !string.IsNullOrEmpty(c.DriverName))
				{
					// The name match ignores case using the invariant culture, and the first
					// matching driver wins. With no match, DrvId stays null.
					var drv = drivers.FirstOrDefault(d => d.Name.Equals(c.DriverName, StringComparison.InvariantCultureIgnoreCase));
					if (drv != null)
					{
						drvId = drv.Id;
					}
				}

				// Each lap takes the current session id, not one from the request. Pit info is
				// copied only when InOuts is present, and its session id is replaced the same way.
				laps.Add(new LapExtrapolated()
				{
					CarId = c.CarId,
					DrvId = drvId,
					IsSpecialLap = c.IsSpecialLap,
					LapNumber = c.LapNumber,
					Laptime = c.Laptime,
					NbPitstop = c.NbPitstop,
					PassingTime = c.PassingTime,
					RaceTime = c.RaceTime,
					SessionId = sessionId,
					IsUsed = c.IsUsed,
					Comment = c.Comment,
                    PitInfos = c.InOuts != null ? new PitInfoExtrapolated
                    {
                        CarId = c.CarId,
                        LapNumber = c.InOuts.LapNumber,
                        PitInRacetime = c.InOuts.PitInRacetime,
                        PitOutRacetime = c.InOuts.PitOutRacetime,
                        PitTime = c.InOuts.PitTime,
                        SessionId = sessionId
                    } : null,
                    TyreLapCount = c.TyreLapCount
                });
			}

            // Example: if the laps at positions 0 and 2 are invalid, the message ends with "index
            // : 0, 2". Nothing is stored or forwarded.
            if (!invalidLapsIndex.IsNullOrEmpty())
            {
                string valuesString = string.Join(", ", invalidLapsIndex.ToArray());
                throw this.CreateHttpResponseException(HttpStatusCode.BadRequest, $"Some laps are invalid. Operation has been aborted. Please check laps at index : " + valuesString);
            }

            // In live mode, the validated laps are forwarded together with the clear flag.
            if (this.Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && this.Mdl.CurrentUserLevelPriority == Atom.Mvp.MvpUserLevel.Admin)
			{
				this.Mdl.SrvCalcul.AskSendExtrapolationToAll(carId, laps, clearAllExistingLaps);
			}
			else
			{
				// Outside live mode the laps are stored here, and the service's returned set, not
				// the request's laps, is broadcast. The clear flag is not passed to
				// SetExtrapolatedLaps; it only travels in the message.
				var extrapolated = this.Mdl.SrvCalcul.SetExtrapolatedLaps(carId, laps);
				this.Mdl.SendMvpMsg(nameof(LorroRix.StrategyEngine.ISe.Proxy.ISeLapsProxy.SetExtrapolatedLaps), new LorroRix.ObjectData.WcfMessages.WcfMsgSendExtrapolationToAll.Results(carId, extrapolated, this.Mdl.InstanceID, clearAllExistingLaps));
            }
        }

        /// <summary>
        /// Get the last car result of a specific car.</br>
        /// This operation do no take into account, laps that have been purged in the calculation mechanism of LorroRix.</br>
        /// The last lap of CarResult.Laps array might not be the lapNumber of the CarResult object.
        /// </summary>
        /// <param name="carId">The unique ID of the car.</param>
        [HttpGet("currentcarresult/{carId}")]
		[LicenseLevel("ADVANCED")]
		[SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Model.CarResult))]
        public Model.CarResult GetCurrentCarResult([Required] long carId)
        {
            // Lap data comes from the current session. Only the car id comes from the route.
            var sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;

            // A car with no lap view models gives 400 rather than an empty result.
            var laptimes = this.Mdl.SrvTimes.GetLaptimeViewModelsForCar(carId)?.ToList();
            if (laptimes.IsNullOrEmpty())
            {
                throw this.CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, $"There is no lap available for the car {carId}");
            }

            // The last lap is the one with the highest lap number. It supplies every current-lap
            // field and the lap number used by the detail queries below.
            var last = laptimes.OrderByDescending(x => x.LapNumber).FirstOrDefault();
            if (last == null)
            {
                throw this.CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, $"There is no lap available for the car {carId}");
            }
            // The previous lap is taken by position: the second entry from the end of the list, in
            // the order the service returned it. It supplies the Last* fields and the start of the
            // track-status window. With a single lap it is null, and those fields become 0.
            var secondToLast = laptimes.Count >= 2 ? laptimes[laptimes.Count - 2] : null;

            // The per-car result gives rank, gaps, bests and averages, and the overall result
            // gives the bests across all cars. Either one may be null, and its fields then stay
            // null.
            var calculationResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(carId);
            var calcOverallResult = this.Mdl.CalculationOverallResultManager.GetOverallCalculationResult();

            // IsCurrentRunningLap is always true here. Laptime, PassingTime and RaceTime describe
            // the last lap, the Last* fields describe the previous one, and missing numbers become
            // 0.
            var carResult = new Client.WebApi.Model.CarResult 
            {
                SessionId = sessionId,
                CarId = carId,
                CarNumber = last.CarNumber,
                DriverId = last.DriverId,
                DriverName = last.DriverName,
                InOuts = new Model.PitInfo
                {
                    CarId = last.CarId,
                    IsRunning = last.CarStatus == LorroRix.StaticData.CarStatus.Running,
                    IsSpecialLap = last.IsSpecialLap,
                    LapNumber = last.LapNumber,
                    NbPitStop = last.NbPitStop,
                    NbSpecialLap = last.NbSpecialLap,
                    PitInRacetime = last.PitInRaceTime,
                    PitOutRacetime = last.PitOutRaceTime,
                    PitTime = last.PitTime,
                    PowerModeAttackOn = last.PowerModeAttackOn,
                    PowerModeAttackPercentage = last.PowerModeAttackPercentage ?? 0d,
                    PowerModeAttackDuration = last.PowerModeAttackDurationOnLap,
                    PowerModeFanboostOn = last.PowerModeFanboostOn,
                    PowerModeFanboostPercentage = last.PowerModeFanboostPercentage ?? 0d,
                    PowerModeFanboostDuration = last.PowerModeFanboostDurationOnLap
                },
				IsCurrentRunningLap = true,
                IsUsed = last.IsUsed,
                IsRetired = last.IsRetired,
                LapNumber = last.LapNumber,
                Laptime = last.LastLaptime?.TotalMilliseconds ?? 0d,
                PassingTime = last.PassingTime ?? 0,
                RaceTime = last.Racetime ?? 0d,
                TeamName = last.TeamName,
                Category = last.Category,
                Rank = calculationResult?.RankResult?.Rank,
                BestLaptime = calculationResult?.LaptimeResult?.BestLaptime,
                BestCarSectorArray = calculationResult?.InterTimeResult?.GetBestSectorArrayAsDouble(),
                BestCarSectionTimeArray = calculationResult?.XtraSectionTimeResult?.GetBestSectorArrayAsDouble(),
                BestCarSpeedArray = calculationResult?.GetBestCarSpeedArray(),
                Diff = calculationResult?.RankResult?.GapWithFrontCar,
                Gap = calculationResult?.RankResult?.GapWithFirstCar,
                BestOverallLaptime = calcOverallResult?.LaptimeResult?.BestLaptime,
                BestOverallSpeedArray = calcOverallResult?.GetBestCarSpeedArray(),
                BestOverallSectorArray = calcOverallResult?.InterTimeResult?.GetBestSectorArrayAsDouble(),
                BestOverallSectionTimeArray = calcOverallResult?.XtraSectionTimeResult?.GetBestSectorArrayAsDouble(),
                MovingAverageLaptime = calculationResult?.LaptimeResult?.MovingAverageLaptime,
                IdealLaptime = calculationResult?.LaptimeResult?.IdealLaptime,
                LastLaptime = secondToLast?.LastLaptime?.TotalMilliseconds ?? 0d,
                LastRaceTime = secondToLast?.Racetime ?? 0d,
                LastPassingTime = secondToLast?.PassingTime ?? 0,
            };

            // Sectors
            {
                // Sectors, sections and speeds are all queried for the last lap's number with the
                // same filter flag, so the three arrays describe the same lap.
                var interTimes = this.Mdl.SrvTimes.GetInterTimesByCarSessionLapNumber(
                        carId: carId,
                        sessionId: sessionId,
                        lapNumber: last.LapNumber,
                        useRaceTimeFilter: true);
                // When a query returns null, the matching array is left unset rather than empty.
                if (interTimes != null)
                {
                    // The array is sized from the raw count, then filled in TimeType order after
                    // null entries are skipped.
                    carResult.Sectors = new Model.SectorTime[interTimes.Count()];
                    int index = 0;
                    foreach (var c in interTimes.Where(it => it != null).OrderBy(x => x.TimeType))
                    {
                        // Stored types are turned back into 1-based indices: I1 becomes 1 and I1 +
                        // 2 becomes 3.
                        carResult.Sectors[index++] = new Model.SectorTime
                        {
                            CarId = c.CarId,
                            Id = c.Id,
                            LapNumber = c.LapNumber,
                            PassingTime = c.PassingTime,
                            RaceTime = c.RaceTime,
                            Time = c.IntermediaryTime,
                            TimeType = c.TimeType - LorroRix.StaticData.TimeType.I1 + 1
                        };
                    }
                }
            }

            // Sections
            {
                var sectionTimes = this.Mdl.SrvTimes.GetXtraSectionTimesByCarSessionLapNumber(
                        carId: carId,
                        sessionId: sessionId,
                        lapNumber: last.LapNumber,
                        useRaceTimeFilter: true);
                if (sectionTimes != null)
                {
                    // Sections use the XTRAFEED_I1 base instead, so XTRAFEED_I1 + 1 becomes 2.
                    carResult.SectionTimes = new Model.SectorTime[sectionTimes.Count()];
                    int index = 0;
                    foreach (var c in sectionTimes.Where(it => it != null).OrderBy(x => x.TimeType))
                    {
                        carResult.SectionTimes[index++] = new Model.SectorTime
                        {
                            CarId = c.CarId,
                            Id = c.Id,
                            LapNumber = c.LapNumber,
                            PassingTime = c.PassingTime,
                            RaceTime = c.RaceTime,
                            Time = c.IntermediaryTime,
                            TimeType = c.TimeType - LorroRix.StaticData.TimeType.XTRAFEED_I1 + 1
                        };
                    }
                }
            }

            // Speeds
            {
                var speedAcs = this.Mdl.SrvTimes.GetAllSpeedAcsByCarSessionAndLapNumber(
                        carId: carId,
                        sessionId: sessionId,
                        lapNumber: last.LapNumber,
                        useRaceTimeFilter: true);
                if (speedAcs != null)
                {
                    carResult.Speeds = new Model.Speed[speedAcs.Count()];
                    int index = 0;
                    // Speeds are sorted by type. If there are several VMax records, the last one
                    // in that order sets VMax.
                    foreach (var c in speedAcs.Where(s => s != null).OrderBy(s => s.SpeedAcType))
                    {
                        if (c.SpeedAcType == LorroRix.StaticData.SpeedType.VMax)
                        {
                            // A VMax of 0 or below is reported as null rather than 0.
                            carResult.VMax = c.SpeedAcInfo > 0 ? (double)c.SpeedAcInfo : default(double?);
                        }

                        carResult.Speeds[index++] = new Model.Speed
                        {
                            CarId = c.CarId,
                            Id = c.Id,
                            LapNumber = c.LapNumber,
                            PassingTime = c.PassingTime,
                            RaceTime = c.RaceTime,
                            SpeedValue = c.SpeedAcInfo,
                            SpeedType = (int)c.SpeedAcType
                        };
                    }
                }
            }

            // Track status
            {
                // The track-status window ends at the last lap's passing time. When that is
                // missing, it ends at the passing time of the current race-time filter.
                var passingTime = last.PassingTime ?? this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(sessionId, this.Mdl.SrvRaceTime.CurrentRaceTimeFilter);

                // The window starts at the previous lap's passing time, or at 0 when there is no
                // previous lap or it has none. In that case the window covers everything up to its
                // end.
                var previousPassingTime = secondToLast?.PassingTime ?? 0d;
                // When no status comes back, TrackStatus is left unset.
                var trackStatus = this.Mdl.SrvRaceItem.GetTrackStatus(sessionId, previousPassingTime, passingTime);
                if (trackStatus != null)
                {
                    carResult.TrackStatus = new Model.TrackStatus
                    {
                        IsFCY = trackStatus.IsFCY,
                        IsGreen = trackStatus.IsGreen,
                        IsRed = trackStatus.IsRed,
                        IsSafetyCar = trackStatus.IsSafetyCar,
                        IsSlowZone = trackStatus.IsSlowZone,
                        IsYellow = trackStatus.IsYellow,
                        PercentageFCY = trackStatus.PercentageFCY,
                        PercentageSafetyCar = trackStatus.PercentageSafetyCar,
                        PercentageSlowZone = trackStatus.PercentageSlowZone,
                        PercentageYellow = trackStatus.PercentageYellow
                    };
                }
            }

            return carResult;

        }

        /// <summary>
        /// Get the last car result for each car.</br>
        /// This operation do no take into account, laps that have been purged in the calculation mechanism of LorroRix for each car.</br>
        /// The last lap of CarResult.Laps array might not be the lapNumber of the CarResult object for a specific car.
        /// </summary>
        [HttpGet("currentcarresults")]
		[LicenseLevel("ADVANCED")]
		[SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Model.CarResult[]))]
        public Model.CarResult[] GetCurrentCarResults()
        {
            var sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;

            // An event with no cars gives 400, but cars without laps are skipped silently. The
            // array can therefore be shorter than the car list, or empty.
            var cars = this.Mdl.CarManager.GetAllCarsByEvent(this.Mdl.SrvContextSelector.CurrentEventId);
            if (cars.IsNullOrEmpty())
            {
                throw this.CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, $"There is no cars on the current event");
            }

            // The overall result is the same for every car, so it is read once, outside the loop.
            var calcOverallResult = this.Mdl.CalculationOverallResultManager.GetOverallCalculationResult();

            var results = new List<Client.WebApi.Model.CarResult>();

            foreach (var car in cars)
            {
                // Each car is built the same way as in GetCurrentCarResult, with this car's id in
                // every query.
                var laptimes = this.Mdl.SrvTimes.GetLaptimeViewModelsForCar(car.Id)?.ToList();
                if (!laptimes.IsNullOrEmpty())
                {
                    // As in the single-car endpoint, the previous lap is taken by list position,
                    // while the last lap is chosen by highest lap number.
                    var secondToLast = laptimes.Count >= 2 ? laptimes[laptimes.Count - 2] : null;
                    var last = laptimes.OrderByDescending(x => x.LapNumber).FirstOrDefault();
                    if (last != null)
                    {
                        var calculationResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);

                        var carResult = new Client.WebApi.Model.CarResult
                        {
                            SessionId = sessionId,
                            CarId = car.Id,
                            CarNumber = last.CarNumber,
                            DriverId = last.DriverId,
                            DriverName = last.DriverName,
                            InOuts = new Model.PitInfo
                            {
                                CarId = last.CarId,
                                IsRunning = last.CarStatus == LorroRix.StaticData.CarStatus.Running,
                                IsSpecialLap = last.IsSpecialLap,
                                LapNumber = last.LapNumber,
                                NbPitStop = last.NbPitStop,
                                NbSpecialLap = last.NbSpecialLap,
                                PitInRacetime = last.PitInRaceTime,
                                PitOutRacetime = last.PitOutRaceTime,
                                PitTime = last.PitTime,
                                PowerModeAttackOn = last.PowerModeAttackOn,
                                PowerModeAttackPercentage = last.PowerModeAttackPercentage ?? 0d,
                                PowerModeAttackDuration = last.PowerModeAttackDurationOnLap,
                                PowerModeFanboostOn = last.PowerModeFanboostOn,
                                PowerModeFanboostPercentage = last.PowerModeFanboostPercentage ?? 0d,
                                PowerModeFanboostDuration = last.PowerModeFanboostDurationOnLap
                            },
							IsCurrentRunningLap = true,
							IsUsed = last.IsUsed,
                            IsRetired = last.IsRetired,
                            LapNumber = last.LapNumber,
                            Laptime = last.LastLaptime?.TotalMilliseconds ?? 0d,
                            PassingTime = last.PassingTime ?? 0,
                            RaceTime = last.Racetime ?? 0d,
                            TeamName = last.TeamName,
                            Category = last.Category,
                            Rank = calculationResult?.RankResult?.Rank,
                            BestLaptime = calculationResult?.LaptimeResult?.BestLaptime,
                            BestCarSectorArray = calculationResult?.InterTimeResult?.GetBestSectorArrayAsDouble(),
                            BestCarSectionTimeArray = calculationResult?.XtraSectionTimeResult?.GetBestSectorArrayAsDouble(),
                            BestCarSpeedArray = calculationResult?.GetBestCarSpeedArray(),
                            Diff = calculationResult?.RankResult?.GapWithFrontCar,
                            Gap = calculationResult?.RankResult?.GapWithFirstCar,
                            BestOverallLaptime = calcOverallResult?.LaptimeResult?.BestLaptime,
                            BestOverallSpeedArray = calcOverallResult?.GetBestCarSpeedArray(),
                            BestOverallSectorArray = calcOverallResult?.InterTimeResult?.GetBestSectorArrayAsDouble(),
                            BestOverallSectionTimeArray = calcOverallResult?.XtraSectionTimeResult?.GetBestSectorArrayAsDouble(),
                            MovingAverageLaptime = calculationResult?.LaptimeResult?.MovingAverageLaptime,
                            IdealLaptime = calculationResult?.LaptimeResult?.IdealLaptime,
                            LastLaptime = secondToLast?.LastLaptime?.TotalMilliseconds ?? 0d,
                            LastRaceTime = secondToLast?.Racetime ?? 0d,
                            LastPassingTime = secondToLast?.PassingTime ?? 0,
                        };

                        // Sectors
                        {
                            var interTimes = this.Mdl.SrvTimes.GetInterTimesByCarSessionLapNumber(
                                                    carId: car.Id,
                                                    sessionId: sessionId,
                                                    lapNumber: last.LapNumber,
                                                    useRaceTimeFilter: true);
                            if (interTimes != null)
                            {
                                carResult.Sectors = new Model.SectorTime[interTimes.Count()];
                                int index = 0;
                                foreach (var c in interTimes.Where(it => it != null).OrderBy(it => it.TimeType))
                                {
                                    carResult.Sectors[index++] = new Model.SectorTime
                                    {
                                        CarId = c.CarId,
                                        Id = c.Id,
                                        LapNumber = c.LapNumber,
                                        PassingTime = c.PassingTime,
                                        RaceTime = c.RaceTime,
                                        Time = c.IntermediaryTime,
                                        TimeType = c.TimeType - LorroRix.StaticData.TimeType.I1 + 1
                                    };
                                }
                            }
                        }

                        // Sections
                        {
                            var sectionTimes = this.Mdl.SrvTimes.GetXtraSectionTimesByCarSessionLapNumber(
                                                    carId: car.Id,
                                                    sessionId: sessionId,
                                                    lapNumber: last.LapNumber,
                                                    useRaceTimeFilter: true);
                            if (sectionTimes != null)
                            {
                                carResult.SectionTimes = new Model.SectorTime[sectionTimes.Count()];
                                int index = 0;
                                foreach (var c in sectionTimes.Where(it => it != null).OrderBy(x => x.TimeType))
                                {
                                    carResult.SectionTimes[index++] = new Model.SectorTime
                                    {
                                        CarId = c.CarId,
                                        Id = c.Id,
                                        LapNumber = c.LapNumber,
                                        PassingTime = c.PassingTime,
                                        RaceTime = c.RaceTime,
                                        Time = c.IntermediaryTime,
                                        TimeType = c.TimeType - LorroRix.StaticData.TimeType.XTRAFEED_I1 + 1
                                    };
                                }
                            }
                        }

                        // Speeds
                        {
                            var speedAcs = this.Mdl.SrvTimes.GetAllSpeedAcsByCarSessionAndLapNumber(
                                                    carId: car.Id,
                                                    sessionId: sessionId,
                                                    lapNumber: last.LapNumber,
                                                    useRaceTimeFilter: true);
                            if (speedAcs != null)
                            {
                                carResult.Speeds = new Model.Speed[speedAcs.Count()];
                                int index = 0;
                                foreach (var c in speedAcs.Where(s => s != null).OrderBy(s => s.SpeedAcType))
                                {
                                    if (c.SpeedAcType == LorroRix.StaticData.SpeedType.VMax)
                                    {
                                        carResult.VMax = c.SpeedAcInfo > 0 ? (double)c.SpeedAcInfo : default(double?);
                                    }

                                    carResult.Speeds[index++] = new Model.Speed
                                    {
                                        CarId = c.CarId,
                                        Id = c.Id,
                                        LapNumber = c.LapNumber,
                                        PassingTime = c.PassingTime,
                                        RaceTime = c.RaceTime,
                                        SpeedValue = c.SpeedAcInfo,
                                        SpeedType = (int)c.SpeedAcType
                                    };
                                }
                            }
                        }

                        // Track status
                        {
                            var passingTime = last.PassingTime ?? this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(sessionId, this.Mdl.SrvRaceTime.CurrentRaceTimeFilter);

                            var previousPassingTime = secondToLast?.PassingTime ?? 0d;
                            var trackStatus = this.Mdl.SrvRaceItem.GetTrackStatus(sessionId, previousPassingTime, passingTime);
                            if (trackStatus != null)
                            {
                                carResult.TrackStatus = new Model.TrackStatus
                                {
                                    IsFCY = trackStatus.IsFCY,
                                    IsGreen = trackStatus.IsGreen,
                                    IsRed = trackStatus.IsRed,
                                    IsSafetyCar = trackStatus.IsSafetyCar,
                                    IsSlowZone = trackStatus.IsSlowZone,
                                    IsYellow = trackStatus.IsYellow,
                                    PercentageFCY = trackStatus.PercentageFCY,
                                    PercentageSafetyCar = trackStatus.PercentageSafetyCar,
                                    PercentageSlowZone = trackStatus.PercentageSlowZone,
                                    PercentageYellow = trackStatus.PercentageYellow
                                };
                            }
                        }

                        results.Add(carResult);
                    }
                    else
                    {
                        throw this.CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, $"There is no lap available for the car {car.Id}");
                    }
                }
            }

            // Results keep the order of the event's car list.
            return results.ToArray();
        }

        /// <summary>
        /// Get the gap time of each car lap by lap filter by last lap.
        /// </summary>
        [HttpGet("gapslapbylap")]
		[LicenseLevel("ADVANCED")]
		[SwaggerResponse(StatusCodes.Status200OK, Type = typeof(Model.CarGap[]))]
        public Model.CarGap[] GetAllCarGapsLapByLap()
        {
            // Receives one row per rank entry that matches a car of the current event.
            var gaps = new List<Model.CarGap>();

            var sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
            // Cars are keyed by id so each rank entry can find its car directly. ToDictionary
            // throws ArgumentException if the event lists the same car id twice.
            var cars = this.Mdl.CarManager.GetAllCarsByEvent(this.Mdl.SrvContextSelector.CurrentEventId)?.ToDictionary(x => x.Id);
            if (cars.IsNullOrEmpty())
            {
                throw this.CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, $"There is no cars on the current event");
            }

            // Rank entries come from the overall calculation result. Without that result, or
            // without its rank results, an empty array is returned.
            var calcOverallResult = this.Mdl.CalculationOverallResultManager.GetOverallCalculationResult();
            if (calcOverallResult?.RankResults != null)
            {
				// Each key is used as the lap number of its rows, and each entry in that key's
				// list produces one gap row.
				foreach (var c in calcOverallResult.RankResults)
				{
					if (!c.Value.IsNullOrEmpty())
					{
						foreach (var r in c.Value)
						{
							// Rank entries for cars that are not in the current event are skipped.
							if (cars.TryGetValue(r.CarId, out var car))
							{
								// The driver is looked up in the car's own driver list. With no
								// match, DriverName is null while DriverId keeps the rank entry's
								// value.
								var driver = car.Drivers?.FirstOrDefault(x => x.Id == r.DrvId);
								gaps.Add(new Model.CarGap
								{
									SessionId = sessionId,
									CarId = car.Id,
									CarNumber = car.CarNumber,
									DriverId = r.DrvId,
									DriverName = driver?.Name,
									LapNumber = c.Key,
									TeamName = car.TeamName,
									Category = car.Category,
									Diff = r.GapWithFrontCar,
									Gap = r.GapWithFirstCar,
									Rank = r.Rank
								});
							}
						}
					}
				}
			}
			// Rows come out lap by lap, in the order of the rank results.
			return gaps.ToArray();
        }

        /// <summary>
        /// Builds full lap objects from the car's calculation result. Each lap in
        /// LapsCompletedForExtrapolation gets its driver, stint, relative lap number, sectors,
        /// speeds, sections, pit data and track status. nLast then keeps only the most recent laps.
        /// </summary>
        private LorroRix.Client.WebApi.Model.Lap[] GetCompletedLapsInternal([Required] long carId, int nLast = -1)
        {
            // When the caller has a client id, the time of this call is recorded against that
            // client and car before any data is read. This happens even if the result turns out
            // empty.
            var clientId = this.GetClientId();
            if (!string.IsNullOrEmpty(clientId))
            {
                this.Mdl.SrvWebApi.SetLastCallGetLaps(clientId, carId, DateTime.UtcNow);
            }

            // noDbLoad is true only outside live mode for an Admin user. It is passed to the
            // sector, speed, section and pit queries below.
            bool noDbLoad = this.Mdl.SrvRaceTime.RaceTimeViewModel.IsLive == false && this.Mdl.CurrentUserLevelPriority == Atom.Mvp.MvpUserLevel.Admin;

            var calculationResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(carId);

            // No calculation result, or no completed laps, gives an empty array rather than an
            // error, unlike GetCurrentCarResult.
            if (calculationResult == null || calculationResult.LapsCompletedForExtrapolation.IsNullOrEmpty())
            {
                return new Model.Lap[0];
            }

            // An unknown car also gives an empty array. The car is needed for its number and its
            // pit position.
            var car = this.Mdl.CarManager.GetValue(carId);
            if (car == null)
            {
                return new Model.Lap[0];
            }

            var sessionId = this.Mdl.SrvContextSelector.CurrentSessionId;

            // Get all sectors
            Dictionary<int, List<LorroRix.ObjectData.InterTime>> sectorTimesByLap = this.Mdl.SrvTimes.GetAllInterTimesByCarAndSession(carId, sessionId, noDbLoad)?.GroupBy(x => x.LapNumber)?.ToDictionary(k => k.Key, v => v?.ToList());

            // Get all speeds by car and session
            Dictionary<int, List<LorroRix.ObjectData.SpeedAc>> speedsByLap = this.Mdl.SrvTimes.GetAllSpeedAcsByCarAndSession(carId, sessionId, noDbLoad)?.GroupBy(x => x.LapNumber)?.ToDictionary(k => k.Key, v => v?.ToList());

            // Get all sections
            Dictionary<int, List<LorroRix.ObjectData.InterTime>> sectionTimesByLap = this.Mdl.SrvTimes.GetAllXtraSectionTimesByCarAndSession(carId, sessionId, noDbLoad)?.GroupBy(x => x.LapNumber)?.ToDictionary(k => k.Key, v => v?.ToList());
			
			// Pit information is keyed by lap number and read with TryGetValue in the loop below.
			var inOuts = this.Mdl.SrvTimes.GetInOutInfosLapByLap(carId, sessionId, -1, noDbLoad, false);

            // Get the stint of each lap
            var stintByLap = new Dictionary<int, int>();
            // Maps each lap number to its stint. If a lap appears in several stints, the stint
            // processed last wins.
            if (calculationResult.StintResults != null)
            {
                foreach (var c in calculationResult.StintResults)
                {
                    if (c.Laptimes != null)
                    {
                        foreach (var lap in c.Laptimes)
                        {
                            stintByLap[lap.LapNumber] = c.StintNumber;
                        }
                    }
                }
            }

            var laps = new List<Model.Lap>();

            // previousLap supplies the start of each lap's track-status window.
            Model.Lap previousLap = null;

            // Relative lap numbers restart at 1 whenever the stint changes. Example: laps 1 to 10
            // in stint 1 and laps 11 to 15 in stint 2 get 1 to 10 and then 1 to 5. A lap with no
            // stint entry continues the previous count.
            int? currentStint = 0;
            int relativeLapNumber = 0;
            // Laps are processed in the order the calculation result holds them, and that order
            // drives previousLap and the relative numbering.
            foreach (var c in calculationResult.LapsCompletedForExtrapolation)
            {
                var lap = new Model.Lap
				{
					LapId = c.LapId,
					SessionId = c.SessionId,
                    CarId = c.CarId,
                    CarNumber = car.CarNumber,
                    Comment = c.Comment
                };

                // A lap without a driver id, or whose driver is not found, gets DriverId -1 and an
                // empty name.
                LorroRix.ObjectData.Driver driver = null;
                if(c.DrvId != null)
                {
                    driver = this.Mdl.DrvManager.GetDriver(c.DrvId.Value);
                }

				if (driver != null)
				{
					lap.DriverId = driver.Id;
					lap.DriverName = driver.Name;
				}
				else
				{
					lap.DriverId = -1;
					lap.DriverName = string.Empty;
				}

                lap.IsCurrentRunningLap = c.IsCurrentRunningLap;
                lap.IsSpecialLap = c.IsSpecialLap;
                lap.NbPitstop = c.NbPitstop;
                lap.LapNumber = c.LapNumber;
                lap.Laptime = c.Laptime;
                lap.PassingTime = c.PassingTime;
                lap.RaceTime = c.RaceTime;
                lap.IsUsed = c.IsUsed;
                lap.IsRetired = c.IsRetired;
                lap.IsRetiredLapNumber = c.IsRetiredLapNumber;

                if (stintByLap.TryGetValue(lap.LapNumber, out var stint) == true)
                {
                    lap.Stint = stint;
                    // currentStint starts at 0, so the first lap with a stint restarts the count
                    // unless that stint is itself 0.
                    if (currentStint != stint)
                    {
                        currentStint = stint;
                        relativeLapNumber = 0;
                    }

                }
                // Pre-increment, so the first lap of a stint gets 1.
                lap.RelativeLapNumber = ++relativeLapNumber;

                // Sectors
                var sectors = new List<Model.SectorTime>();
                // A grouped dictionary is null when its query returned null. The lap then gets an
                // empty array rather than null.
                if(sectorTimesByLap != null)
                {
                    if (sectorTimesByLap.TryGetValue(lap.LapNumber, out var theISectors) == true && theISectors != null)
                    {
                        // Same conversion as in the car-result endpoints: I1 becomes index 1, I1 +
                        // 1 becomes index 2.
                        foreach (var i in theISectors.Where(it => it != null).OrderBy(x => x.TimeType))
                        {
                            sectors.Add(new Model.SectorTime
                            {
                                CarId = i.CarId,
                                Id = i.Id,
                                LapNumber = i.LapNumber,
                                PassingTime = i.PassingTime,
                                RaceTime = i.RaceTime,
                                Time = i.IntermediaryTime,
                                TimeType = i.TimeType - LorroRix.StaticData.TimeType.I1 + 1
                            });
                        }
                    }
                }
                lap.Sectors = sectors?.ToArray();

                // Speeds
                var speeds = new List<Model.Speed>();
                if (speedsByLap != null)
                {
                    if (speedsByLap.TryGetValue(lap.LapNumber, out var theSpeeds) == true && theSpeeds != null)
                    {
                        foreach (var s in theSpeeds.Where(s => s != null).OrderBy(s => s.SpeedAcType))
                        {
                            speeds.Add(new Model.Speed
                            {
                                CarId = s.CarId,
                                Id = s.Id,
                                LapNumber = s.LapNumber,
                                PassingTime = s.PassingTime,
                                RaceTime = s.RaceTime,
                                SpeedValue = s.SpeedAcInfo,
                                SpeedType = (int)s.SpeedAcType
                            });
                        }
                    }
                }
                lap.Speeds = speeds?.ToArray();

                // Sections
                var sections = new List<Model.SectorTime>();
                if (sectionTimesByLap != null)
                {
                    if (sectionTimesByLap.TryGetValue(lap.LapNumber, out var theSections) == true && theSections != null)
                    {
                        foreach (var i in theSections.Where(it => it != null).OrderBy(x => x.TimeType))
                        {
                            // Sections are converted against XTRAFEED_I1, so XTRAFEED_I1 becomes
                            // index 1.
                            sections.Add(new Model.SectorTime
                            {
                                CarId = i.CarId,
                                Id = i.Id,
                                LapNumber = i.LapNumber,
                                PassingTime = i.PassingTime,
                                RaceTime = i.RaceTime,
                                Time = i.IntermediaryTime,
                                TimeType = i.TimeType - LorroRix.StaticData.TimeType.XTRAFEED_I1 + 1
                            });
                        }
                    }
                }
                lap.Sections = sections?.ToArray();

                // Inout
                if (inOuts != null)
                {
                    // Laps without a pit entry get no InOuts from this step.
                    if (inOuts.TryGetValue(lap.LapNumber, out var value) && value != null)
                    {
                        // Power-mode percentages become 0 when missing, and the durations are
                        // copied as they are.
                        lap.InOuts = new Model.PitInfo
                        {
                            CarId = value.CarId,
                            IsRunning = value.CarStatus == LorroRix.StaticData.CarStatus.Running,
                            IsSpecialLap = value.IsSpecialLap,
                            LapNumber = value.LapNumber,
                            NbPitStop = value.NbPitStop,
                            NbSpecialLap = value.NbSpecialLap,
                            PitInRacetime = value.PitInRacetime,
                            PitOutRacetime = value.PitOutRacetime,
                            PitTime = value.PitTime,
                            PowerModeAttackOn = value.PowerModeAttackOn,
                            PowerModeAttackPercentage = value.PowerModeAttackPercentageOnLap ?? 0d,
                            PowerModeAttackDuration = value.PowerModeAttackDurationOnLap,
                            PowerModeFanboostOn = value.PowerModeFanboostOn,
                            PowerModeFanboostPercentage = value.PowerModeFanboostPercentageOnLap ?? 0d,
                            PowerModeFanboostDuration = value.PowerModeFanboostDurationOnLap
                        };

                        // TrackTime and PitlaneTime are only computed when the lap has a pit-in or
                        // a pit-out time.
                        if (value.PitInRacetime!= null|| value.PitOutRacetime != null)
                        {
                            // A temporary view model does the computation. Its fields are set
                            // between BeginUpdate and EndUpdate, and the two derived properties
                            // are read after EndUpdate.
                            var inoutViewModel = new LorroRix.Client.ObjectData.ViewModel.LaptimeViewModel();
                            inoutViewModel.BeginUpdate();
                            inoutViewModel.CarId = carId;
                            inoutViewModel.LapNumber = lap.LapNumber;
                            inoutViewModel.PitPosition = car.PitPosition;
                            inoutViewModel.PitTime = value.PitTime;
                            // The lap's millisecond laptime is turned into a TimeSpan for the view
                            // model.
                            inoutViewModel.LastLaptime = TimeSpan.FromMilliseconds(lap.Laptime);
                            inoutViewModel.Racetime = lap.RaceTime;
                            inoutViewModel.PitOutRaceTime = value.PitOutRacetime;
                            inoutViewModel.PitInRaceTime = value.PitInRacetime;
                            inoutViewModel.EndUpdate();

								// Both derived values are multiplied by 1000 before being stored
								// on the lap.
								lap.TrackTime = inoutViewModel.EstimatedLaptimeWithoutPitstop * 1000;
								lap.PitlaneTime = inoutViewModel.PitlaneTime * 1000;
                        }
                    }
                }

                // Track Status
                var previousPassingTime = previousLap != null ? previousLap.PassingTime : (lap.PassingTime > 0 && lap.Laptime > 0 ? lap.PassingTime - lap.Laptime : 0);
                // The window runs from the previous lap's passing time to this lap's. For the
                // first lap, it starts at its passing time minus its laptime when both are
                // positive, and at 0 otherwise. It is open-ended, using double.MaxValue, when the
                // passing time is 0 or below. Example: a first lap passing at 3,695,000 with
                // laptime 95,000 gives a window from 3,600,000 to 3,695,000.
                var passingTime = lap.PassingTime > 0 ? lap.PassingTime : double.MaxValue;

                // When no status comes back, the lap's TrackStatus is left unset.
                var trackStatus = this.Mdl.SrvRaceItem.GetTrackStatus(sessionId, previousPassingTime, passingTime);
                if (trackStatus != null)
                {
                    lap.TrackStatus = new Model.TrackStatus
                    {
                        IsFCY = trackStatus.IsFCY,
                        IsGreen = trackStatus.IsGreen,
                        IsRed = trackStatus.IsRed,
                        IsSafetyCar = trackStatus.IsSafetyCar,
                        IsSlowZone = trackStatus.IsSlowZone,
                        IsYellow = trackStatus.IsYellow,
                        PercentageFCY = trackStatus.PercentageFCY,
                        PercentageSafetyCar = trackStatus.PercentageSafetyCar,
                        PercentageSlowZone = trackStatus.PercentageSlowZone,
                        PercentageYellow = trackStatus.PercentageYellow
                    };
                }

                laps.Add(lap);

                // Kept as the start of the next lap's window.
                previousLap = lap;
            }

            // Any nLast below 1, including the default -1, returns every lap.
            if(nLast > 0 && laps.Count > 0)
            {
                // Drops the oldest laps: with 20 laps and nLast 5, the result starts at index 15.
                // An nLast larger than the count is clamped to index 0.
                var inx = nLast > 0 ? Math.Max(0, laps.Count - nLast) : 0;
                return laps.Skip(inx).ToArray();
            }

            return laps.ToArray();
        }
    }
}
