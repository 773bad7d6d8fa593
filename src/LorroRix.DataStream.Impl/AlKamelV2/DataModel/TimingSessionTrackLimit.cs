/*
 * Deserializes track-limit entries. Deriving from Dictionary lets a JSON object of named entries
 * map directly onto the collection, with each entry's key as the dictionary key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    public class TimingSessionTrackLimits : Dictionary<string, TimingSessionTrackLimit> { }

    public class TimingSessionTrackLimit
    {
        [JsonProperty("affectedLaps")]
        public Dictionary<string, int> AffectedLaps { get; set; }

        /// <summary>
        /// The JSON key is capitalized, unlike the other keys.
        /// </summary>
        [JsonProperty("Participant")]
        public string Participant { get; set; }

        [JsonProperty("time")]
        public long Time { get; set; }

        [JsonProperty("trackLimitsName")]
        public string TrackLimitsName { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of serialization, so it stays null until code assigns it.
        /// </summary>
        [JsonIgnore]
        public string ExternalId { get; set; }
    }
}
