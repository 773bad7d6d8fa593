/*
 * Serves the cars and drivers of the current event over a versioned JSON API, and lets admins
 * create or update them through local calls. Reads pull object-model cars from the car/driver
 * service, convert them to web models, attach drivers sorted by Order, and fill in per-car and
 * per-driver race parameters. Writes reverse the conversion, check every car with ValidateCar, and
 * only then pass the whole batch to AskSetCars before returning the refreshed list. Driving-time
 * endpoints read the per-car calculation result and flatten each driver's stints into DrivingTime
 * rows. The class also implements ISeCarsProxy, so in-process callers reach the same GetCars logic
 * without going through HTTP.
 */
using System.Linq;
using Atom.Core;

namespace LorroRix.Client.WebApi.Controllers
{
    [Microsoft.AspNetCore.Mvc.Route("lorrorix/v{version:apiVersion}")]
    [Microsoft.AspNetCore.Mvc.Produces("application/json")]
    [Asp.Versioning.ApiVersion("1.0")]
    public class CarsController : Atom.Mvp.WebApi.ApiControllerBase<LorroRix.Client.IService.Service.ILorroRixClientModel>, LorroRix.StrategyEngine.ISe.Proxy.ISeCarsProxy
    {
        /// <summary>
        /// Only the base constructor runs here; the model behind Mdl, which supplies all services,
        /// comes from the base class.
        /// </summary>
        public CarsController() : base()
        {
        }


        /// <summary>
        /// NonAction keeps this explicit interface member from being picked up as a second HTTP
        /// route. It forwards to the public GetCars, so proxy callers also trigger the last-call
        /// record for the client.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.NonAction]
        System.Collections.Generic.IEnumerable<LorroRix.StrategyEngine.ISe.Model.ISeCar> LorroRix.StrategyEngine.ISe.Proxy.ISeCarsProxy.GetCars()
        {
            return GetCars();
        }

        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("cars")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("STARTER")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.Car[]))]
        public LorroRix.Client.WebApi.Model.Car[] GetCars()
        {
            // Reads every car of the event selected in the context; the event is taken from
            // Mdl.SrvContextSelector, not from the request.
            System.Collections.Generic.IList<LorroRix.ObjectData.Car> mdlCars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false);

            // A null list from the service becomes an empty JSON array, not an error.
            if (mdlCars == null)
            {
                return new LorroRix.Client.WebApi.Model.Car[0];
            }

            int cursor = 0;
            // The array is sized once from the list, and cursor fills it in list order, so the
            // output keeps the service's car order.
            LorroRix.Client.WebApi.Model.Car[] wacCars = new LorroRix.Client.WebApi.Model.Car[mdlCars.Count()];
            // Collects the ids of the returned cars so they can be recorded for the calling client
            // once the loop ends.
            System.Collections.Generic.List<long> carIdList = new System.Collections.Generic.List<long>();
            foreach (LorroRix.ObjectData.Car mdlCar in mdlCars)
            {
                LorroRix.Client.WebApi.Model.Car wapCar = ConvertToWebApiModel(mdlCar);
                System.Collections.Generic.IEnumerable<LorroRix.ObjectData.Driver> drvs = Mdl.SrvCarDriver.GetAllDrivers(mdlCar.Id);
                // When the service returns no driver list, Drivers is left at the value set by
                // ConvertToWebApiModel, which never assigns it.
                if (drvs != null)
                {
                    System.Collections.Generic.List<LorroRix.Client.WebApi.Model.Driver> sortedDrivers = new System.Collections.Generic.List<LorroRix.Client.WebApi.Model.Driver>();
                    // Drivers are sorted ascending by Order. For example, orders 2, 0, 1 come out
                    // as 0, 1, 2.
                    foreach (LorroRix.ObjectData.Driver drv in drvs.OrderBy(x => x.Order))
                    {
                        sortedDrivers.Add(ConvertToWebApiModel(drv));
                    }
                    wapCar.Drivers = sortedDrivers.ToArray();
                }

                wacCars[cursor++] = wapCar;
                carIdList.Add(wapCar.Id);
            }

            // Records which car ids this client last received and when, in UTC. This only happens
            // when the client id is neither null nor empty.
            string clientId = GetClientId();
            if (!string.IsNullOrEmpty(clientId))
            {
                Mdl.SrvWebApi.SetLastCallGetCars(clientId, carIdList, System.DateTime.UtcNow);
            }
            return wacCars;
        }

        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("car/CarNumber/{carNumber}")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("STANDARD")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.Car))]
        public LorroRix.Client.WebApi.Model.Car GetCarByCarNumber([System.ComponentModel.DataAnnotations.Required] string carNumber)
        {
            // The lookup is limited to the current event, so a car number that exists only in
            // another event still gives 404.
            LorroRix.ObjectData.Car mdlCar = Mdl.SrvCarDriver.CarMng.GetCarByEventAndCarNumber(Mdl.SrvContextSelector.CurrentEventId, carNumber);

            if (mdlCar == null)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.NotFound, $"Unable to find the car number {carNumber} in the current event.");
            }

            LorroRix.Client.WebApi.Model.Car wapCar = ConvertToWebApiModel(mdlCar);

            // Builds the driver list the same way as GetCars: ordered by Order, and left unset
            // when the service returns null.
            System.Collections.Generic.IEnumerable<LorroRix.ObjectData.Driver> drvs = Mdl.SrvCarDriver.GetAllDrivers(mdlCar.Id);
            if (drvs != null)
            {
                System.Collections.Generic.List<LorroRix.Client.WebApi.Model.Driver> sortedDrivers = new System.Collections.Generic.List<LorroRix.Client.WebApi.Model.Driver>();
                foreach (LorroRix.ObjectData.Driver drv in drvs.OrderBy(x => x.Order))
                {
                    sortedDrivers.Add(ConvertToWebApiModel(drv));
                }
                wapCar.Drivers = sortedDrivers.ToArray();
            }

            return wapCar;
        }

        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("CreateCars")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("ADVANCED")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.Car[]))]
        public LorroRix.Client.WebApi.Model.Car[] CreateCars([Microsoft.AspNetCore.Mvc.FromBody][System.ComponentModel.DataAnnotations.Required] System.Collections.Generic.IEnumerable<LorroRix.Client.WebApi.Model.Car> cars)
        {
            // Both conditions must hold: the request must be a local call and the user level must
            // be Admin. Failing either one returns 401 before the body is inspected.
            if(!IsLocalCall() || Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.Unauthorized, "Your are not authorized to update cars.");
            }
            
            // A null or empty body is rejected with 400 before any conversion.
            if (cars.IsNullOrEmpty())
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The list of cars is empty.");
            }

            // The event's track is loaded once and used to check every car's pit position. A null
            // track skips that check in ValidateCar.
            LorroRix.ObjectData.Track currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);

            // Convert to object model and save
            System.Collections.Generic.List<LorroRix.ObjectData.Car> cods = new System.Collections.Generic.List<LorroRix.ObjectData.Car>(cars.Count());
            // Every car is converted and validated before anything is saved. The first failing car
            // throws, so no part of the batch reaches AskSetCars.
            foreach (LorroRix.Client.WebApi.Model.Car car in cars)
            {
                // A new car must arrive with Id 0. Any other value, negative ones included, is
                // refused so that existing cars can't be changed through this route.
                if (car.Id != 0)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car Id must be equal to 0 when creating a new car (car number " + car.CarNumber + ").");
                }

                LorroRix.ObjectData.Car cod = ConvertToObjectModel(car);
                // ConvertToObjectModel returns null only for a null entry, so null items in the
                // array are skipped silently and not rejected.
                if (cod != null)
                {
                    ValidateCar(cod, true, currentTrack);
                    cods.Add(cod);
                }
            }

            // Hands the validated batch to the service in one call.
            Mdl.SrvCarDriver.AskSetCars(cods);

            // The response is the full car list of the event, not only the created cars. It also
            // updates the last-call record through GetCars.
            return GetCars();
        }

        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("UpdateCars")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("ADVANCED")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.Car[]))]
        public LorroRix.Client.WebApi.Model.Car[] UpdateCars([Microsoft.AspNetCore.Mvc.FromBody][System.ComponentModel.DataAnnotations.Required] System.Collections.Generic.IEnumerable<LorroRix.Client.WebApi.Model.Car> cars)
        {
            // Same access rule as CreateCars: local call and Admin level are both required.
            if (!IsLocalCall() || Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.Unauthorized, "Your are not authorized to update cars.");
            }
            
            if (cars.IsNullOrEmpty())
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The list of cars is empty.");
            }

            LorroRix.ObjectData.Track currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);

            // Convert to object model and save
            System.Collections.Generic.List<LorroRix.ObjectData.Car> cods = new System.Collections.Generic.List<LorroRix.ObjectData.Car>(cars.Count());
            foreach (LorroRix.Client.WebApi.Model.Car car in cars)
            {
                // Updates require a positive Id. 0 and negative values are rejected with the car
                // number quoted in the message.
                if(car.Id <= 0)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car Id must be greater than 0 when updating an existing car (car number " + car.CarNumber + ").");
                }

                LorroRix.ObjectData.Car cod = ConvertToObjectModel(car);
                if (cod != null)
                {
                    // isCreate false switches the driver checks in ValidateCar to require positive
                    // Id and CarId.
                    ValidateCar(cod, false, currentTrack);
                    cods.Add(cod);
                }
            }

            // Nothing is submitted unless every car in the request has passed validation.
            Mdl.SrvCarDriver.AskSetCars(cods);

            // Returns the whole event list after the update, in the same form as the GET cars
            // endpoint.
            return GetCars();
        }

        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("DrivingTimes/Driver/{driverId}")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("STANDARD")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.DrivingTime[]))]
        public LorroRix.Client.WebApi.Model.DrivingTime[] GetDrivingTimeByDriverId([System.ComponentModel.DataAnnotations.Required] long driverId)
        {
            // Get Driver
            LorroRix.ObjectData.Driver mdlDriver = Mdl.DrvManager.GetDriver(driverId);
            // An unknown driver id gives 404. A known driver with no results gives an empty array.
            if(mdlDriver == null)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.NotFound, $"The drvier Id {driverId} not found.");
            }

            // Results are stored per car, so the driver's CarId is used to find the result that
            // holds this driver's entry.
            LorroRix.Client.ObjectData.Calculation.CalculationResult results = Mdl.CalculByCarResultManager.GetCalculationResult(mdlDriver.CarId);

            // Each step of the chain may be missing: the result, its DriverResults map, the
            // driver's entry, or its DrivingTimes. Any gap falls through to the empty array.
            if( results?.DriverResults != null 
                && results.DriverResults.TryGetValue(driverId, out LorroRix.Client.ObjectData.Calculation.DriverResult drvResult) 
                && drvResult.DrivingTimes != null)
            {
                return ConvertToWebApiModel(drvResult);
            }

            return new LorroRix.Client.WebApi.Model.DrivingTime[0];
        }

        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("DrivingTimes/Car/{carId}")]
        [Atom.Mvp.WebApi.CustomAttributes.LicenseLevel("STANDARD")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(StatusCodes.Status200OK, Type = typeof(LorroRix.Client.WebApi.Model.DrivingTime[]))]
        public LorroRix.Client.WebApi.Model.DrivingTime[] GetDrivingTimeByCarId([System.ComponentModel.DataAnnotations.Required] long carId)
        {
            // No existence check is made here. An unknown car id and a car without results both
            // return an empty array.
            System.Collections.Generic.List<LorroRix.Client.WebApi.Model.DrivingTime> drivingTimes = new System.Collections.Generic.List<LorroRix.Client.WebApi.Model.DrivingTime>();

            // Get DrivingTimes for the care Id
            LorroRix.Client.ObjectData.Calculation.CalculationResult results = Mdl.CalculByCarResultManager.GetCalculationResult(carId);
            if(results?.DriverResults != null)
            {
                // Concatenates every driver's stints in the map's enumeration order. Rows are not
                // re-sorted by driver or stint.
                foreach(var drvR in results.DriverResults)
                {
                    drivingTimes.AddRange(ConvertToWebApiModel(drvR.Value));
                }
            }

            return drivingTimes.ToArray();
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure throws a 400 that names the car
        /// number. It also has one side effect, setting Watch, which happens only after every check
        /// has passed.
        /// </summary>
        private void ValidateCar(LorroRix.ObjectData.Car mdlCar, bool isCreate, LorroRix.ObjectData.Track currentTrack)
        {
            if (System.String.IsNullOrWhiteSpace(mdlCar.CarNumber))
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car number can't be empty.");
            }

            // DefaultLapTime is optional. Null is allowed, 0 is allowed, and only negative values
            // are rejected.
            if (mdlCar.DefaultLapTime.HasValue && mdlCar.DefaultLapTime < 0)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The DefaultLapTime must be greater or equal to 0 (car number " + mdlCar.CarNumber + "). Otherwise leave empty to fallback on the Class or Track default value.");
            }

            // The value must be a defined member of CarPitStopPosition and also not negative. A
            // raw integer with no matching enum member fails here.
            if (!System.Enum.IsDefined(typeof(LorroRix.StaticData.CarPitStopPosition), mdlCar.PitPosition) || mdlCar.PitPosition < 0)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The PitPosition is not a valid value (car number " + mdlCar.CarNumber + ").");
            }

            // A car can't be both an enemy to follow and in my team; either flag alone is fine.
            if(mdlCar.IsEnemyToFollow && mdlCar.IsInMyTeam)
            {
                throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car number " + mdlCar.CarNumber + " can't be an enemy to follow and part of my team.");
            }

            if (mdlCar.LapStint.HasValue)
            {
                // LapStint, when present, must be at least 1. For example, 0 is rejected, but
                // leaving it null is accepted.
                if(mdlCar.LapStint.Value <= 0)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The LapStint property for the car number " + mdlCar.CarNumber + " must be greater than 0 (or empty to use the class value).");
                }
            }

            if (mdlCar.PitStopTime.HasValue)
            {
                // PitStopTime, when present, must be strictly positive, so 0 is rejected.
                if(mdlCar.PitStopTime.Value <= 0)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The PitStopTime property for the car number " + mdlCar.CarNumber + " must be greater than 0 (or empty to use the class value).");
                }
            }

            if (mdlCar.LastPitStopTime.HasValue)
            {
                // LastPitStopTime, unlike PitStopTime, accepts 0 and rejects only negative values.
                if (mdlCar.LastPitStopTime.Value < 0)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The LastPitStopTime property for the car number " + mdlCar.CarNumber + " must be greater or equal than 0 (or empty to use the class value).");
                }
            }

            // The pit position must be FL_IN_PIT_OUT exactly when the track's IsFLoutsideINOUT is
            // true. For example, a track with the flag true and a car with any other position gets
            // a 400.
            if (currentTrack != null)
            {
                if (mdlCar.PitPosition == LorroRix.StaticData.CarPitStopPosition.FL_IN_PIT_OUT && currentTrack.IsFLoutsideINOUT == false)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car number " + mdlCar.CarNumber + " can't have pit position = FL outside IN and OUT. This value is not compatible with the track definition.");
                }
                else if (mdlCar.PitPosition != LorroRix.StaticData.CarPitStopPosition.FL_IN_PIT_OUT && currentTrack.IsFLoutsideINOUT == true)
                {
                    throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The car number " + mdlCar.CarNumber + " must have pit position = FL outside IN and OUT. This value is not compatible with the track definition.");
                }
            }

            // Driver checks run only when the converted car carries drivers. A car sent without
            // drivers passes this block.
            if (!mdlCar.Drivers.IsNullOrEmpty())
            {
                foreach (LorroRix.ObjectData.Driver driver in mdlCar.Drivers.ToArray())
                {
                    // On create, both the driver Id and the CarId must be 0. On update, both must
                    // be positive, so existing drivers have to point at their car explicitly.
                    if (isCreate)
                    {
                        if (driver.Id != 0)
                        {
                            throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver id must be equal to 0 when creating a driver and a car (car number " + mdlCar.CarNumber + ").");
                        }

                        if (driver.CarId != 0)
                        {
                            throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver CarId must be equal to 0 when creating a driver and a car (car number " + mdlCar.CarNumber + ").");
                        }
                    }
                    else
                    {
                        if (driver.Id <= 0)
                        {
                            throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver id must be different to 0 when updating a driver (car number " + mdlCar.CarNumber + ").");
                        }

                        if (driver.CarId <= 0)
                        {
                            throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver CarId must different to 0 when updating a driver (car number " + mdlCar.CarNumber + ").");
                        }
                    }

                    // Name and ShortName must not be null or empty. Unlike CarNumber,
                    // whitespace-only values pass.
                    if (System.String.IsNullOrEmpty(driver.Name))
                    {
                        throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver can't be empty (car number " + mdlCar.CarNumber + ").");
                    }

                    if (System.String.IsNullOrEmpty(driver.ShortName))
                    {
                        throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver short name can't be empty (car number " + mdlCar.CarNumber + ").");
                    }

                    // ShortName is limited to 3 characters. For example, "ABC" passes and "ABCD"
                    // is rejected.
                    if (driver.ShortName.Length > 3)
                    {
                        throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver short name can't exceed 3 characters (car number " + mdlCar.CarNumber + ").");
                    }

                    // Order may be 0. It is the sort key used when drivers are read back.
                    if (driver.Order < 0)
                    {
                        throw CreateHttpResponseException(System.Net.HttpStatusCode.BadRequest, "The driver order must be greater or equal to 0 (car number " + mdlCar.CarNumber + ").");
                    }
                }
            }

            // Watch must be true for an enemy or one of my team
            if(mdlCar.IsEnemyToFollow || mdlCar.IsInMyTeam)
            {
                // Forces Watch on for team and enemy cars whatever the client sent. A car with
                // neither flag keeps its submitted Watch value.
                mdlCar.Watch = true;
            }
        }

        /// <summary>
        /// The parameter named car is a car id. When no parameters are stored for it, a default
        /// instance is used so the response always carries a full set of values.
        /// </summary>
        private LorroRix.Client.WebApi.Model.RaceParameters GetCarParameters(long car)
        {
            LorroRix.Client.ObjectData.Calculation.RaceParameters rp = Mdl.SrvRaceParameters.GetCarParameters(car);
            if(rp == null)
            {
                // We fallback on the default race parameters
                rp = LorroRix.Client.ObjectData.Calculation.RaceParameters.CreateDefaultInstace();
            }

            // Each race parameter is copied as a value plus its source, with the source enum
            // mapped to the web model's ParameterSource.
            return new LorroRix.Client.WebApi.Model.RaceParameters()
            {
                CarId = car,

                EndRaceMode = rp.EndRaceMode.Value,
                LapStint = rp.LapStint.Value,
                LapTimeRef = rp.LaptimeRef.Value,
                LastPitStopTime = rp.LastPitStopTime.Value,
                PitStopTime = rp.PitStopTime.Value,
                StintDuration = rp.StintDuration.Value,

                LapStintSource = rp.LapStint.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>(),
                LapTimeRefSource = rp.LaptimeRef.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>(), 
                LastPitStopTimeSource = rp.LastPitStopTime.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>(),
                PitStopTimeSource = rp.PitStopTime.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>(),
                StintDurationSource = rp.StintDuration.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>(),
                EndRaceModeSource = rp.EndRaceMode.Source.ConvertBackTo<LorroRix.Client.WebApi.Model.ParameterSource>()
            };
        }

        /// <summary>
        /// When no driver parameters are stored, an instance with all four values null is used, so
        /// the response carries nulls and not an error.
        /// </summary>
        private LorroRix.Client.WebApi.Model.DriverParameters GetDriverParameters(long drvId)
        {
            LorroRix.Client.ObjectData.Calculation.DriverParameters dp = Mdl.SrvRaceParameters.GetDriverParameters(drvId);
            if (dp == null)
            {
                // We fallback on the null values
                dp = new LorroRix.Client.ObjectData.Calculation.DriverParameters((double?)null, (double?)null, (double?)null, (double?)null);
            }

            return new LorroRix.Client.WebApi.Model.DriverParameters()
            {
                DriverId = drvId,

                DrivingTimeWindowSize = dp.DrivingTimeWindowSize,
                DrivingTimeMaxTimeInWindow = dp.DrivingTimeMaxTimeInWindow,
                DrivingTimeMaxTimeInRace = dp.DrivingTimeMaxTimeInRace,
                DrivingTimeMinTimeInRace = dp.DrivingTimeMinTimeInRace,
            };
        }

        /// <summary>
        /// Builds the car without drivers; callers attach them afterwards. Each call also looks up
        /// the car's race parameters by Id.
        /// </summary>
        private LorroRix.Client.WebApi.Model.Car ConvertToWebApiModel(LorroRix.ObjectData.Car car)
        {
            if (car == null) return null;

            return new LorroRix.Client.WebApi.Model.Car()
            { 
                EventId = car.EventId,
                CarNumber = car.CarNumber,
                Class = car.Category,
                Color = car.Color,
                DefaultLapTime = car.DefaultLapTime,
                Id = car.Id,
                TeamName = car.TeamName,
                ProviderId = car.ProviderId,
                PitPosition = car.PitPosition.ConvertBackTo<LorroRix.Client.WebApi.Model.CarPitStopPosition>(),
                IsInMyTeam = car.IsInMyTeam,
                IsEnemyToFollow = car.IsEnemyToFollow,
                Watch = car.Watch,

                LapStint = car.LapStint,
                PitStopTime = car.PitStopTime,
                LastPitStopTime = car.LastPitStopTime,

                CarParameters = GetCarParameters(car.Id),
                TyreManufacturer = car.TyreManufacturer,
            };
        }

        private LorroRix.ObjectData.Car ConvertToObjectModel(LorroRix.Client.WebApi.Model.Car car)
        {
            // A null web car maps to null, and the create and update loops skip it.
            if (car == null) return null;
            LorroRix.ObjectData.Car modelCar = new LorroRix.ObjectData.Car()
            {
                CarNumber = car.CarNumber,
                Category = car.Class,
                Color = car.Color,
                DefaultLapTime = car.DefaultLapTime,
                Id = car.Id,
                TeamName = car.TeamName,
                EventId = Mdl.SrvContextSelector.CurrentEventId,
                ProviderId = car.ProviderId,
                PitPosition = car.PitPosition.ConvertTo<LorroRix.StaticData.CarPitStopPosition>(),
                IsInMyTeam = car.IsInMyTeam,
                IsEnemyToFollow = car.IsEnemyToFollow,
                Watch = car.Watch,
                LapStint = car.LapStint,
                PitStopTime = car.PitStopTime,
                LastPitStopTime = car.LastPitStopTime,
                TyreManufacturer = car.TyreManufacturer,
            };

            // Drivers are only set when the request has some. Null entries in the array are
            // dropped rather than rejected.
            if (!car.Drivers.IsNullOrEmpty())
            {
                System.Collections.Generic.List<LorroRix.ObjectData.Driver> driver = new System.Collections.Generic.List<LorroRix.ObjectData.Driver>();
                foreach (LorroRix.Client.WebApi.Model.Driver drv in car.Drivers)
                {
                    LorroRix.ObjectData.Driver modelDriver = ConvertToObjectModel(drv);
                    if (modelDriver != null)
                    {
                        driver.Add(modelDriver);
                    }
                }

                modelCar.Drivers = driver;
            }

            return modelCar;
        }

        /// <summary>
        /// Maps a driver one to one and adds its driver parameters, looked up by driver Id.
        /// </summary>
        private LorroRix.Client.WebApi.Model.Driver ConvertToWebApiModel(LorroRix.ObjectData.Driver drv)
        {
            if (drv == null) return null;

            return new LorroRix.Client.WebApi.Model.Driver()
            {
                CarId = drv.CarId,
                Class = drv.Category,
                Id = drv.Id,
                IsUsed = drv.IsUsed,
                Name = drv.Name,
                Order = drv.Order,
                ProviderId = drv.ProviderId,
                ShortName = drv.ShortName,

                DriverParameters = GetDriverParameters(drv.Id)
            };
        }

        /// <summary>
        /// The reverse mapping leaves out DriverParameters, so driver parameters can't be changed
        /// through the car endpoints.
        /// </summary>
        private LorroRix.ObjectData.Driver ConvertToObjectModel(LorroRix.Client.WebApi.Model.Driver drv)
        {
            if (drv == null) return null;
            return new LorroRix.ObjectData.Driver()
            {
                CarId = drv.CarId,
                Category = drv.Class,
                Id = drv.Id,
                IsUsed = drv.IsUsed,
                Name = drv.Name,
                Order = drv.Order,
                ProviderId = drv.ProviderId,
                ShortName = drv.ShortName
            };
        }

        /// <summary>
        /// Turns one driver's stint map into rows, one per entry, with the map key used as
        /// StintNumber. A null map yields an empty array.
        /// </summary>
        private LorroRix.Client.WebApi.Model.DrivingTime[] ConvertToWebApiModel(LorroRix.Client.ObjectData.Calculation.DriverResult drv)
        {
            if (drv == null) return null;
            if (drv.DrivingTimes == null) return new LorroRix.Client.WebApi.Model.DrivingTime[0];

            System.Collections.Generic.List<LorroRix.Client.WebApi.Model.DrivingTime> result = new System.Collections.Generic.List<LorroRix.Client.WebApi.Model.DrivingTime>();
            foreach (var kv in drv?.DrivingTimes)
            {
                result.Add(new LorroRix.Client.WebApi.Model.DrivingTime()
                {
                    DriverId = drv.DriverId,
                    StintNumber = kv.Key,
                    EndTime = kv.Value.EndTime,
                    StartTime = kv.Value.StartTime,
                    IsExtrapolated = kv.Value.IsExtrapolated
                });
            }

            return result.ToArray();
        }
    }
}
