/*
 * Serves the current session over HTTP and to the strategy engine through ISeSessionProxy. It also
 * lets a local admin edit an existing session and records race items posted for any session. Reads
 * look up the session for the context selector's current session id and copy it field by field
 * into the web model, converting enums back through their ConvertToEnum pairings. Updates check
 * the caller, check the input, validate it, write a writable copy through AskSetSession, and then
 * re-read the current session. Race items get a passing time derived from their race time before
 * being stored.
 */
using Atom.Core;
using Atom.Mvp.WebApi;
using Asp.Versioning;
using Atom.Core.Security;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using System.Net;

using Session = LorroRix.Client.WebApi.Model.Session;

namespace LorroRix.Client.WebApi.Controllers
{
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class SessionController : ApiControllerBase<ILorroRixClientModel>, ISeSessionProxy
    {
#region ISeSessionProxy

        /// <summary>
        /// NonAction keeps this interface member out of routing while the strategy engine reuses
        /// the same mapping as the HTTP endpoint.
        /// </summary>
        [NonAction]
        ISeSession ISeSessionProxy.GetCurrentSession() => GetSession();

        #endregion
        #region public methods

        [HttpGet]
        [Route("Session")]
        [LicenseLevel("STARTER")]
        [SwaggerResponse(StatusCodes.Status200OK, null, typeof(Session))]
        public Session GetSession()
        {
            // No session for the current session id yields null rather than an error.
            var source = Mdl.SrvEventSession.SessionMng.GetValue(Mdl.SrvContextSelector.CurrentSessionId);

            if (source == null)
                return null;

            Session targetObject = new Session();

            targetObject.EventId = source.EventId;
            targetObject.DateSession = source.DateSession;
            targetObject.Description = source.Description;
            // ConvertBackTo maps the stored enum onto the web enum; UpdateSession maps the other
            // way with ConvertTo.
            targetObject.DurationType = EnumTools.ConvertBackTo<DurationType>(source.DurationType);
            targetObject.Id = source.Id;
            targetObject.Name = source.Name;
            targetObject.SessionDistance = source.SessionDistance;
            targetObject.SessionDuration = source.SessionDuration;
            targetObject.SessionType = EnumTools.ConvertBackTo<SessionType>(source.SessionType);
            targetObject.RefPointLatitudeLive = source.RefPointLatitudeLive;
            targetObject.RefPointLongitudeLive = source.RefPointLongitudeLive;

            return targetObject;
        }

        [HttpGet]
        [Route("SessionId")]
        [LicenseLevel("STARTER")]
        [SwaggerResponse(StatusCodes.Status200OK, null, typeof(long))]
        public long GetSessionId()
        {
            var source = Mdl.SrvEventSession.SessionMng.GetValue(Mdl.SrvContextSelector.CurrentSessionId);

            // -1 stands for "no current session", so callers get a number instead of null.
            if (source == null)
                return -1;

            return source.Id;
        }

        [HttpPut]
        [Route("UpdateSession")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK, null, typeof(Session))]
        public Session UpdateSession([Required] Session session)
        {
            // Both conditions must hold: a local request and an Admin user level. Otherwise the
            // response is 401, and this runs before any body check, so a remote call with a null
            // body still gets Unauthorized.
            if (!IsLocalCall() || Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
                throw CreateHttpResponseException(HttpStatusCode.Unauthorized, $"Your are not authorized to update the session.");

            // Only authorize the update of the session coming from the client running in local. This way it prevent remote access to update an important information that could result to a bad session (driver confusion, or team confusion...).
            if (session == null)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The session is empty.");

            // Only existing sessions can be edited. An id of 0 or below, or an id with no stored
            // session, is a BadRequest rather than a NotFound.
            if (session.Id <= 0)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The session Id must be greater than 0 when updating an existing session.");

            var sourceSession = Mdl.SrvEventSession.SessionMng.GetValue(session.Id);

            if (sourceSession == null)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The session Id {session.Id} was not found.");

            ValidateSession(session);

            // The changes go onto a writable copy, not the stored object. Id, EventId and the live
            // reference point are not taken from the request, so they keep their stored values.
            var targetSession = sourceSession.CreateWritableCopy<LorroRix.ObjectData.Session>();

            targetSession.DateSession = session.DateSession;
            targetSession.Description = session.Description;
            targetSession.DurationType = EnumTools.ConvertTo<LorroRix.StaticData.DurationType>(session.DurationType);
            targetSession.Name = session.Name;
            targetSession.SessionDistance = session.SessionDistance;
            targetSession.SessionDuration = session.SessionDuration;
            targetSession.SessionType = EnumTools.ConvertTo<LorroRix.StaticData.SessionType>(session.SessionType);

            Mdl.SrvEventSession.AskSetSession(targetSession, true);

            // The result is the session for the current session id, which may not be the one just
            // edited, or null if there is none.
            return GetSession();
        }

        [HttpPost]
        [Route("session/{sessionId}/sendraceitem")]
        [LicenseLevel("STARTER")]
        [SwaggerResponse(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status404NotFound, Type = typeof(object))]
        public IActionResult SendRaceItem([Required] long sessionId, [Required, FromBody] RaceItem raceItem)
        {
            // The search covers all sessions, not just the current one; an unknown id gives 404.
            var session = Mdl.SessionManager.GetAllSessions().FirstOrDefault(s => s.Id == sessionId);

            if (session == null)
                throw CreateHttpResponseException(HttpStatusCode.NotFound, $"No session found with id: {sessionId}.");

            long currentSessionStartTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(session.DateSession);

            // PassingTime is computed by the race-time service from this session and the posted
            // race time. ReceivedTime is the current UTC instant in Unix epoch milliseconds.
            LorroRix.ObjectData.RaceItem dmRaceItem = new LorroRix.ObjectData.RaceItem
            {
                SessionId = session.Id,
                RaceTime = raceItem.RaceTime,
                PassingTime = Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(session.Id, raceItem.RaceTime),
                ItemType = raceItem.ItemType,
                Name = raceItem.Name,
                TotalStoppedTime = raceItem.TotalStoppedTime,
                SectorId = raceItem.SectorId,
                ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow)
            };

            // The item is submitted as a one-element list, and the action answers 204 with no
            // body.
            Mdl.SrvRaceItem.AskSetRaceItems(new List<LorroRix.ObjectData.RaceItem> { dmRaceItem });
            return NoContent();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Rules: the name must be non-empty, and distance and duration must not be negative. A
        /// zero duration is refused for Duration and DurationAndDistance, and a zero distance for
        /// Distance and DurationAndDistance. Example: DurationAndDistance with distance 0 and
        /// duration 3600 fails the distance check, while Distance with duration 0 passes.
        /// </summary>
        private void ValidateSession(Session session)
        {
            if (string.IsNullOrEmpty(session.Name))
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The session name is empty.");

            if (session.SessionDistance < 0)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The SessionDistance must be greater or equals to zero.");

            if (session.SessionDuration < 0)
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The SessionDuration must be greater or equals to zero.");

            if(session.SessionDuration == 0)
            {
                if(session.DurationType == DurationType.Duration || session.DurationType == DurationType.DurationAndDistance)
                    throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The SessionDuration can be equal to 0 when DurationType is of type Duration or DurationAndDistance.");
            }

            if (session.SessionDistance == 0)
            {
                if(session.DurationType == DurationType.Distance || session.DurationType == DurationType.DurationAndDistance)
                    throw CreateHttpResponseException(HttpStatusCode.BadRequest, $"The SessionDistance can be equal to 0 when DurationType is of type Distance or DurationAndDistance.");
            }
        }

        #endregion
    }
}
