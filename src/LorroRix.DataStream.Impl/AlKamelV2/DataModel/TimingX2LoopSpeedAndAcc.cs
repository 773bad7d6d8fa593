/*
 * Maps one JSON event with day time, event, loop, participant and transponder fields. DayTime is a
 * non-nullable long, so a missing key leaves it at 0. The other fields remain strings or null.
 */
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    public class TimingX2LoopSpeedAndAcc
    {
        [JsonProperty(PropertyName = "dayTime")]
        public long DayTime { get; set; }
        [JsonProperty(PropertyName = "event")]
        public string Event { get; set; }
        [JsonProperty(PropertyName = "loop")]
        public string Loop { get; set; }
        [JsonProperty(PropertyName = "participant")]
        public string Participant { get; set; }
        [JsonProperty(PropertyName = "transponder")]
        public string Transponder { get; set; }
    }
}
