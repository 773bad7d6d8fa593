/*
 * Lets a polling client ask whether car or lap data changed since its own previous call, and clear
 * that tracking. Each request passes the caller's client id to the web-API service, which holds
 * the per-client change state. The lap query asks once per car of the current event and returns
 * only the ids of cars whose laps changed.
 */
using Atom.Core;
using Atom.Mvp.WebApi;
using Asp.Versioning;
using Atom.Core.Security;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.WebApi.Controllers
{
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class MonitorController : ApiControllerBase<ILorroRixClientModel>
    {
        #region public methods

        [HttpGet]
        [Route("HasNewCarData")]
        [LicenseLevel("STANDARD")]
        public bool GetHasNewCarData()
        {
            return Mdl.SrvWebApi.CarDataHasChangedFromLastCall(GetClientId());
        }

        [HttpGet]
        [Route("HasNewLapData")]
        [LicenseLevel("STANDARD")]
        public long[] GetHasNewLapData()
        {
            // A null car list gives an empty array, not null, so callers can always iterate the
            // result.
            var cars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false);

            if (cars == null)
                return new long[0];

            List<long> result = new();

            foreach (var car in cars)
            {
                // Example: cars 7, 12 and 15 where only 12 changed since this client's last call
                // gives [12].
                if (Mdl.SrvWebApi.LapDataHasChangedFromLastCall(GetClientId(), car.Id))
                    result.Add(car.Id);
            }

            return result.ToArray();
        }

        [HttpPost]
        [Route("ResetMonitoring")]
        [LicenseLevel("STANDARD")]
        public void ResetMonitoring()
        {
            // With no client id there is no tracking to clear, so the call returns without
            // touching the service.
            var clientId = GetClientId();
            if (string.IsNullOrEmpty(clientId))
                return;

            Mdl.SrvWebApi.ResetClientMonitoring(clientId);
        }

        #endregion
    }
}
