/*
 * Newtonsoft.Json fills this session-status object from JSON whose keys are the camelCase names in
 * the attributes. The nullable properties stay null when a key is absent or holds JSON null. The
 * plain bool properties fall back to false when their key is absent. A JSON null sent for one of
 * those plain bools makes Json.NET throw while converting, because bool cannot hold null.
 */
using System;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    public class TimingSessionStatus
    {
        /// <summary>
        /// The time-like fields are 64-bit integers that are stored as received. Nothing here
        /// states or converts their unit.
        /// </summary>
        [JsonProperty(PropertyName = "closeTime")]
        public Int64? CloseTime { get; set; }
        [JsonProperty(PropertyName = "currentFlag")]
        public string CurrentFlag { get; set; }
        [JsonProperty(PropertyName = "currentFlagTime")]
        public Int64? CurrentFlagTime { get; set; }
        [JsonProperty(PropertyName = "currentLap")]
        public int? CurrentLap { get; set; }
        [JsonProperty(PropertyName = "elapsedLaps")]
        public int? ElapsedLaps { get; set; }
        [JsonProperty(PropertyName = "elapsedLapsAfterTimeFinish")]
        public int? ElapsedLapsAfterTimeFinish { get; set; }
        [JsonProperty(PropertyName = "finalLaps")]
        public int? FinalLaps { get; set; }
        [JsonProperty(PropertyName = "finalAddedLaps")]
        public int? FinalAddedLaps { get; set; }
        [JsonProperty(PropertyName = "finalTime")]
        public Int64? FinalTime { get; set; }
        [JsonProperty(PropertyName = "finalAddedTime")]
        public Int64? FinalAddedTime { get; set; }        
        [JsonProperty(PropertyName = "finalType")]
        public string FinalType { get; set; }
        /// <summary>
        /// Because IsClosed is not nullable, a missing key and an explicit false both read as
        /// false. IsSessionRunning below is nullable, so it can tell the two apart.
        /// </summary>
        [JsonProperty(PropertyName = "isClosed")]
        public bool IsClosed { get; set; }
        [JsonProperty(PropertyName = "isFinished")]
        public bool IsFinished { get; set; }
        [JsonProperty(PropertyName = "isForcedByTime")]
        public bool IsForcedByTime { get; set; }
        [JsonProperty(PropertyName = "isForcedLastLap")]
        public bool IsForcedLastLap { get; set; }
        [JsonProperty(PropertyName = "isSessionRunning")]
        public bool? IsSessionRunning { get; set; }
        [JsonProperty(PropertyName = "isTimeFinished")]
        public bool IsTimeFinished { get; set; }
        [JsonProperty(PropertyName = "sessionStartTime")]
        public Int64? SessionStartTime { get; set; }
        [JsonProperty(PropertyName = "startTime")]
        public Int64? StartTime { get; set; }
        [JsonProperty(PropertyName = "stopTime")]
        public Int64? StopTime { get; set; }
        /// <summary>
        /// StoppedMilliSeconds and StoppedSeconds are read from separate keys. No conversion or
        /// consistency check links them.
        /// </summary>
        [JsonProperty(PropertyName = "stoppedMilliSeconds")]
        public Int64? StoppedMilliSeconds { get; set; }
        [JsonProperty(PropertyName = "stoppedSeconds")]
        public Int64? StoppedSeconds { get; set; }
    }
}
