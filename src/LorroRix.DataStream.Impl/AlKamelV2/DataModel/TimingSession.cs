using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    /// <summary>
    /// Shape of a message on the timing.session.info channel.
    /// </summary>
    public class TimingSessionInfo
    {
        [JsonProperty("sessionDbId")] public long SessionDbId { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("champName")] public string ChampName { get; set; }
        /// <summary>Session date, epoch milliseconds; race times are counted from it.</summary>
        [JsonProperty("date")] public long Date { get; set; }
        [JsonProperty("officialVehicles")] public OfficialVehicles OfficialVehicles { get; set; }
        /// <summary>Not part of the payload: receive time of the first session info, epoch ms.</summary>
        [JsonIgnore] public long ReceivedTimeUtc { get; set; }
    }

    public class OfficialVehicle
    {
        [JsonProperty("name")] public string Name { get; set; }
    }

    /// <summary>timing.session.entry: entries keyed by participant number.</summary>
    public class TimingSessionEntries : Dictionary<string, TimingSessionEntry> { }

    public class TimingSessionEntry
    {
        [JsonProperty("number")] public string Number { get; set; }
        [JsonProperty("class")] public string Class { get; set; }
        [JsonProperty("team")] public string Team { get; set; }
        [JsonProperty("tires")] public string Tires { get; set; }
        [JsonProperty("drivers")] public Dictionary<string, Driver> Drivers { get; set; }
    }

    /// <summary>timing.session.flags: flags keyed by their id.</summary>
    public class TimingSessionFlags : Dictionary<string, TimingSessionFlag> { }

    public class TimingSessionFlag
    {
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("time")] public long Time { get; set; }
        [JsonProperty("info")] public string Info { get; set; }
        [JsonProperty("sector")] public int Sector { get; set; }
    }

    /// <summary>raceControl.messages: messages keyed by their feed time (epoch ms).</summary>
    public class RaceControlMessages : Dictionary<long, RaceControlMessage> { }

    public class RaceControlMessage
    {
        [JsonProperty("text")] public string Text { get; set; }
    }
}
