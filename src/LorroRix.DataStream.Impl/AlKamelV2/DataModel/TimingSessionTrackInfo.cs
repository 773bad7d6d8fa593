/*
 * Holds a track description deserialized by Json.NET. Intermediates, sections and timing loops
 * each arrive as a JSON object and become a dictionary keyed by its property names, with the
 * nested classes below as values. Each dictionary stays null when its key is missing. Length and
 * NumberOfTimingLoops are not nullable, so a missing key leaves them at 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    public class TimingSessionTrackInfo
    {
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }
        [JsonProperty(PropertyName = "direction")]
        public string Direction { get; set; }
        /// <summary>
        /// Dictionary keys come from the JSON property names. Nothing here checks that a key equals
        /// the Number inside its entry.
        /// </summary>
        [JsonProperty(PropertyName = "intermediates")]
        public Dictionary<string, TimingSessionTrackInfoIntermediates> Intermediates { get; set; }
        [JsonProperty(PropertyName = "length")]        
        public double Length { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// NumberOfSectors and NumberOfTurns can be null, while NumberOfTimingLoops reads a missing
        /// value as 0.
        /// </summary>
        [JsonProperty(PropertyName = "numberOfSectors")]
        public int? NumberOfSectors { get; set; }
        [JsonProperty(PropertyName = "numberOfTimingLoops")]
        public int NumberOfTimingLoops { get; set; }
        [JsonProperty(PropertyName = "numberOfTurns")]
        public int? NumberOfTurns { get; set; }
        [JsonProperty(PropertyName = "sections")]
        public Dictionary<string, TimingSessionTrackInfoSection> Sections { get; set; }
        [JsonProperty(PropertyName = "shortName")]
        public string ShortName { get; set; }
        [JsonProperty(PropertyName = "timingLoops")]
        public Dictionary<string, TimingSessionTrackInfoTimingLoops> TimingLoops { get; set; }
    }

    public class TimingSessionTrackInfoSection
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "length")]
        public double Length { get; set; }
    }

    public class TimingSessionTrackInfoTimingLoops
    {
        /// <summary>
        /// Index is a string, so sorting by it is lexical: "10" sorts before "2".
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public string Index { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    public class TimingSessionTrackInfoIntermediates
    {
        [JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }
        [JsonProperty(PropertyName = "number")]
        public string Number { get; set; }
    }
}
