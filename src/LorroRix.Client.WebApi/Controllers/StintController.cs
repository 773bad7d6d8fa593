/*
 * Flattens per-car stint calculation results into web-API Stint records, either for every car with
 * results or for a single car. Car ids come from the calculation result manager. Each id is paired
 * with its car from the car manager and its stint results, and a car lacking either is skipped.
 * Every stint is converted with its driver's names looked up by driver id and the current session
 * id stamped on it.
 */
using Atom.Core;
using Atom.Mvp.WebApi;
using Asp.Versioning;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.WebApi.Model;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

using StintResult = LorroRix.Client.ObjectData.Calculation.StintResult;

namespace LorroRix.Client.WebApi.Controllers
{
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class StintController : ApiControllerBase<ILorroRixClientModel>
    {
        #region public methods

        [HttpGet]
        [Route("stints")]
        [LicenseLevel("STANDARD")]
        [SwaggerResponse(StatusCodes.Status200OK, null, typeof(Stint[]))]
        public Stint[] GetStints()
        {
            var carIds = Mdl.CalculByCarResultManager.GetCarIds();

            // IsNullOrEmpty also covers a null id list, so both cases return an empty array.
            if (carIds.IsNullOrEmpty())
                return Array.Empty<Stint>();

            List<Stint> result = new();

            foreach (var carId in carIds)
            {
                var car = Mdl.CarManager.GetValue(carId);
                CalculationResult calculationResult = Mdl.CalculByCarResultManager.GetCalculationResult(carId);

                // A car missing from the car manager, or one with a null stint list, contributes
                // nothing; the remaining cars are still processed.
                if (calculationResult.StintResults == null || car == null)
                    continue;

                foreach (var stintResult in calculationResult.StintResults)
                {
                    // The converter returns null for a null stint result, and that null is added,
                    // so the array may contain null entries.
                    result.Add(ConvertToWebApiModel(car, stintResult));
                }
            }

            return result.ToArray();
        }

        [HttpGet]
        [Route("stints/Car/{carId}")]
        [LicenseLevel("STANDARD")]
        [SwaggerResponse(StatusCodes.Status200OK, null, typeof(Stint[]))]
        public Stint[] GetStints([Required] long carId)
        {
            List<Stint> result = new();

            var car = Mdl.CarManager.GetValue(carId);
            CalculationResult calculationResult = Mdl.CalculByCarResultManager.GetCalculationResult(carId);

            if (calculationResult.StintResults == null || car == null)
                return result.ToArray();

            foreach (var stint in calculationResult.StintResults)
            {
                result.Add(ConvertToWebApiModel(car, stint));
            }

            return result.ToArray();
        }

        #endregion

        #region private methods

        /// <summary>
        /// DriverName and DriverShortName are null when the stint has no driver id or the driver
        /// manager returns no driver. SessionId is taken from the current context, not from the
        /// stint result, so every converted stint carries the current session id.
        /// </summary>
        private Stint? ConvertToWebApiModel(LorroRix.ObjectData.Car car, StintResult stintResult)
        {
            if (stintResult == null)
                return null;

            var driver = stintResult.DriverId.HasValue ? Mdl.DrvManager.GetDriver(stintResult.DriverId.Value) : null;
            long sessionId = Mdl.SrvContextSelector.CurrentSessionId;

            return new Stint
            {
                CarId = car.Id,
                CarNumber = car.CarNumber,
                SessionId = sessionId,
                AverageLaptime = stintResult.AverageLaptime,
                DeviationLaptime = stintResult.DeviationLaptime,
                DriverId = stintResult.DriverId,
                DriverName = driver?.Name,
                DriverShortName = driver?.ShortName,
                DriverStintCount = stintResult.DriverStintCount,
                IsCurrentStint = stintResult.IsCurrentStint,
                IsExtrapolatedStint = stintResult.IsExtrapolatedStint,
                LapCount = stintResult.LapCount,
                MaxLaptime = stintResult.MaxLaptime,
                MedianLaptime = stintResult.MedianLaptime,
                MinLaptime = stintResult.MinLaptime,
                StintDuration = stintResult.StintDuration,
                StintNumber = stintResult.StintNumber,
                StintStartPassingtime = stintResult.StintStartPassingtime,
                StintStartTime = stintResult.StintStartTime,
                ValidLapCount = stintResult.ValidLapCount
            };
        }
        #endregion
    }
}
