/*
 * Returns the header data of the current event, both over HTTP and to in-process callers through
 * ISeEventProxy, by reading the event cache with the context selector's current event id.
 */
using Asp.Versioning;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using Swashbuckle.AspNetCore.Annotations;

namespace LorroRix.Client.WebApi.Controllers
{
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class EventController
        : ApiControllerBase<ILorroRixClientModel>, ISeEventProxy
    {
        #region Public Members
        /// <summary>
        /// Gets the current event.
        /// </summary>
        /// <returns>Returns the current event.</returns>
        /// <response code="400">Returns bad request.</response>
        /// <response code="200">Returns the current event.</response>
        [NonAction]
        ISeEvent ISeEventProxy.GetCurrentEvent() => GetEvent();
        #endregion

        #region Get methods

        [HttpGet]
        [Route("Event")]
        [LicenseLevel("STARTER")]
        public Event GetEvent()
        {
            // The result follows whichever event is currently selected; an id missing from the
            // cache gives null.
            var evt = Mdl.SrvEventSession.EventMng.GetValue(Mdl.SrvContextSelector.CurrentEventId);

            if (evt == null)
                return null;

            // LocalTimeOffset is sent in seconds: an offset of two hours becomes 7200, and a
            // missing offset stays null.
            return new Event()
            {
                Id = evt.Id,
                DateEvent = evt.DateEvent,
                Description = evt.Description,
                Name = evt.Name,
                
                LocalTimeOffset = evt.LocalTimeOffset?.TotalSeconds,
            };
        }
        #endregion
    }
}
