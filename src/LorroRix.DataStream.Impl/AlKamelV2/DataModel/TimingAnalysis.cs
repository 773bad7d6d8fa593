/*
 * Shapes of the timing.analysis.laps, pitIn and pitOut messages for Json.NET, which fills each
 * property from the JSON key its JsonProperty names. Each root is a dictionary keyed by
 * participant; each entry repeats its participant and holds a nested dictionary of laps keyed by
 * lap number, or of pits keyed by string. A lap carries its sectors, loop sectors and sections,
 * each keyed by string. A pit out reuses every pit in field and adds its pit time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    /// <summary>timing.analysis.laps: lap records keyed by participant.</summary>
    public class TimingAnalysisLapsRoot : Dictionary<string, TimingAnalysisLaps> { }

    public class TimingAnalysisLaps
    {
        [JsonProperty("participant")] public string Participant { get; set; }
        /// <summary>
        /// Json.NET parses the JSON property names into int keys, so a non-numeric key makes the
        /// message fail to deserialize.
        /// </summary>
        [JsonProperty("laps")] public Dictionary<int, TimingAnalysisLapsLap> Laps { get; set; }
    }

    public class TimingAnalysisLapsLap
    {
        [JsonProperty("lapNum")] public int LapNum { get; set; }
        [JsonProperty("startTime")] public long StartTime { get; set; }
        /// <summary>Lap time in ms; the lap ends at StartTime + Time.</summary>
        [JsonProperty("time")] public long Time { get; set; }
        [JsonProperty("driver")] public int Driver { get; set; }
        [JsonProperty("topSpeed")] public double TopSpeed { get; set; }
        /// <summary>
        /// Nullable: a missing or null pitIn or pitOut stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("pitIn")] public long? PitIn { get; set; }
        [JsonProperty("pitOut")] public long? PitOut { get; set; }
        [JsonProperty("sectors")] public Dictionary<string, TimingAnalysisLapsSectors> Sectors { get; set; }
        [JsonProperty("loopSectors")] public Dictionary<string, TimingAnalysisLapsLoopSectors> LoopSectors { get; set; }
        [JsonProperty("sections")] public Dictionary<string, TimingAnalysisLapsSections> Sections { get; set; }

        /// <summary>
        /// An update of the lap's driver: a driver is named for a lap that carries no lap time.
        /// </summary>
        public bool IsDriverUpdateTrame()
        {
            // LapNum 12, Driver 2, Time 0 gives true; the same lap with Time 95000, or with LapNum
            // 0, gives false. A negative Time also counts as no lap time.
            return LapNum > 0 && Driver > 0 && Time <= 0;
        }
    }

    public class TimingAnalysisLapsSectors
    {
        [JsonProperty("number")] public int Number { get; set; }
        [JsonProperty("time")] public long Time { get; set; }
    }

    public class TimingAnalysisLapsLoopSectors
    {
        [JsonProperty("number")] public int Number { get; set; }
        [JsonProperty("dayTime")] public long DayTime { get; set; }
        [JsonProperty("time")] public long Time { get; set; }
    }

    public class TimingAnalysisLapsSections
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("dayTime")] public long DayTime { get; set; }
        [JsonProperty("time")] public long Time { get; set; }
        [JsonProperty("speed")] public double Speed { get; set; }
    }

    /// <summary>timing.analysis.pitIn: pit entries keyed by participant.</summary>
    public class TimingAnalysisPitInsRoot : Dictionary<string, TimingAnalysisPitIns> { }

    public class TimingAnalysisPitIns
    {
        [JsonProperty("participant")] public string Participant { get; set; }
        [JsonProperty("pits")] public Dictionary<string, TimingAnalysisPitIn> Pits { get; set; }
    }

    public class TimingAnalysisPitIn
    {
        /// <summary>
        /// Filled from the JSON key dayTime, which is matched through the attribute and not through
        /// the property name.
        /// </summary>
        [JsonProperty("dayTime")] public long Daytime { get; set; }
        [JsonProperty("driver")] public int Driver { get; set; }
        [JsonProperty("lapNumber")] public int LapNumber { get; set; }
    }

    /// <summary>timing.analysis.pitOut: pit exits keyed by participant.</summary>
    public class TimingAnalysisPitOutsRoot : Dictionary<string, TimingAnalysisPitOuts> { }

    public class TimingAnalysisPitOuts
    {
        [JsonProperty("participant")] public string Participant { get; set; }
        [JsonProperty("pits")] public Dictionary<string, TimingAnalysisPitOut> Pits { get; set; }
    }

    /// <summary>
    /// Inherits Daytime, Driver and LapNumber with their JSON keys, so one pit out record
    /// deserializes all four fields.
    /// </summary>
    public class TimingAnalysisPitOut : TimingAnalysisPitIn
    {
        /// <summary>Time spent in the pit, ms.</summary>
        [JsonProperty("pitTime")] public long PitTime { get; set; }
    }
}
