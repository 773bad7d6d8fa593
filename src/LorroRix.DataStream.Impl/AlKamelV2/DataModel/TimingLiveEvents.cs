using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    /// <summary>
    /// Fields shared by the timing.liveEvents.* messages: who passed and when (epoch ms).
    /// </summary>
    public abstract class TimingLiveEvent
    {
        [JsonProperty("participant")] public string Participant { get; set; }
        [JsonProperty("driver")] public int Driver { get; set; }
        [JsonProperty("dayTime")] public long Daytime { get; set; }
    }

    public class TimingLiveEventsSector : TimingLiveEvent
    {
        [JsonProperty("sector")] public int Sector { get; set; }
        [JsonProperty("time")] public long Time { get; set; }
    }

    public class TimingLiveEventsFL : TimingLiveEvent
    {
        [JsonProperty("lapNumber")] public int LapNumber { get; set; }
        [JsonProperty("lapTime")] public long LapTime { get; set; }
        /// <summary>Race time of the crossing, ms.</summary>
        [JsonProperty("elapsedTime")] public long ElapsedTime { get; set; }
    }

    public class TimingLiveEventsFlag : TimingLiveEvent
    {
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("sector")] public int Sector { get; set; }
    }

    public class TimingLiveEventsPitIn : TimingLiveEvent { }

    public class TimingLiveEventsPitOut : TimingLiveEvent
    {
        [JsonProperty("pitTime")] public long PitTime { get; set; }
    }

    public class TimingLiveEventsSection : TimingLiveEvent
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("time")] public long? Time { get; set; }
        [JsonProperty("speed")] public double? Speed { get; set; }
    }

    public class TimingLiveEventsTopSpeed : TimingLiveEvent
    {
        [JsonProperty("speed")] public double Speed { get; set; }
    }

    public class TimingLiveEventsLoop : TimingLiveEvent
    {
        [JsonProperty("loop")] public int Loop { get; set; }
        /// <summary>Time accumulated since the lap line, ms.</summary>
        [JsonProperty("accumTime")] public long AccumTime { get; set; }
    }

    /// <summary>rgps: positions keyed by participant.</summary>
    public class RGpsDictionary : Dictionary<string, RGps> { }

    public class RGps
    {
        /// <summary>Latitude and longitude in millionths of a degree.</summary>
        [JsonProperty("lat")] public long Lat { get; set; }
        [JsonProperty("lon")] public long Lon { get; set; }
    }

    /// <summary>
    /// A position held until its car is known, with its receive time (epoch ms).
    /// </summary>
    public class RGpsTemp : RGps
    {
        public RGpsTemp(RGps gps, long receiveTime)
        {
            Lat = gps.Lat;
            Lon = gps.Lon;
            ReceiveTime = receiveTime;
        }

        public long ReceiveTime { get; }
    }

    /// <summary>telemEvent: telemetry events keyed by participant.</summary>
    public class TelemEventDictionary : Dictionary<string, TelemEvent> { }

    public class TelemEvent
    {
        [JsonProperty("dayTime")] public long Daytime { get; set; }
        [JsonProperty("powerMode")] public int PowerMode { get; set; }
    }
}
