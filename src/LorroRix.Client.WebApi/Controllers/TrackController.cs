/*
 * Builds the web-API track of the current event, and serves the same result to the strategy engine
 * through ISeTrackProxy. The scalar track fields are copied directly. Each section is copied with
 * its type converted through ConvertToEnum. Extra feed section names are read from a JSON mapping
 * string. When the event has no track, the result is null.
 */
using Atom.Core;
using Atom.Mvp.WebApi;
using Asp.Versioning;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using Swashbuckle.AspNetCore.Annotations;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApi.Controllers
{
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class TrackController : ApiControllerBase<ILorroRixClientModel>, ISeTrackProxy
    {
#region ISeTrackProxy
        /// <summary>
        /// NonAction keeps this interface member out of routing; the engine receives exactly what
        /// the HTTP endpoint returns.
        /// </summary>
        [NonAction]
        ISeTrack? ISeTrackProxy.GetCurrentTrack() => GetTrack();
        #endregion
        #region public methods

        [HttpGet]
        [Route("Track")]
        [LicenseLevel("STANDARD")]
        public Track? GetTrack()
        {
            LorroRix.ObjectData.Track? source = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);

            if (source == null)
                return null;

            Track targetTrack = new Track()
            {
                TrackId = source.TrackId,
                TrackLaptime = source.TrackLaptime,
                TrackLength = source.TrackLength,
                TrackName = source.TrackName,
                TrackWidth = source.TrackWidth,
                DriveThroughLostTime = source.DriveThroughLostTime,
                DistanceIn = source.DistanceIn,
                DistanceOut = source.DistanceOut,
                RatioIN = source.RatioIN,
                RatioOUT = source.RatioOUT,
                PitlaneSpeed = source.PitlaneSpeed,
                IsFLoutsideINOUT = source.IsFLoutsideINOUT,
                TimeInPitlane = source.TimeInPitlane,
                TimeOutPitlane = source.TimeOutPitlane,
                TimePitlane = source.TimePitlane,
                TimeTrackInRefCircuit = source.TimeTrackInRefCircuit,
                TimeTrackOutRefCircuit = source.TimeTrackOutRefCircuit
            };

            // With no source sections, TrackSections is left unassigned rather than set to an
            // empty array.
            if (source.TrackSections != null)
            {
                List<TrackSection> trackSections = new List<TrackSection>();

                foreach (var section in source.TrackSections)
                {
                    trackSections.Add(new TrackSection
                    {
                        TrackSectionColor = section.TrackSectionColor,
                        TrackSectionEnd = section.TrackSectionEnd,
                        TrackSectionName = section.TrackSectionName,
                        TrackSectionStart = section.TrackSectionStart,
                        TrackSectionType = EnumTools.ConvertBackTo<TrackSectionType>(section.TrackSectionType)
                    });
                }

                targetTrack.TrackSections = trackSections.ToArray();
            }

            // Xtra sections
            if(source.ExtraSectionsMapping != null)
            {
                // The mapping string holds a JSON array of XtraSectionInfo and may deserialize to
                // null. Malformed JSON makes JsonConvert throw. A null or empty result leaves
                // ExtraFeedSectionNames unassigned.
                LorroRix.ObjectData.XtraSectionInfo[]? extraMapping = Newtonsoft.Json.JsonConvert.DeserializeObject<LorroRix.ObjectData.XtraSectionInfo[]>(source.ExtraSectionsMapping);
                if (!extraMapping.IsNullOrEmpty())
                {
                    string[] extraNames = new string[extraMapping.Length];
                    for (int i = 0; i < extraMapping.Length; i++)
                    {
                        // Names follow array order with 1-based fallbacks. Example: three entries
                        // where the second has no name give ["A", "SECT 2", "C"].
                        extraNames[i] = extraMapping[i].XtraSectionName ?? $"SECT {(i + 1)}";
                    }
                    targetTrack.ExtraFeedSectionNames = extraNames;
                }
            }

            return targetTrack;
        }

        #endregion
    }
}
