/*
 * WeatherSessionData is a dictionary keyed by long, so Json.NET parses each property name of the
 * incoming object as a number. A non-numeric name makes deserialization fail. Every reading in
 * WeatherCurrentData is nullable, so absent or null values stay null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel
{
    public class WeatherSessionData : Dictionary<long, WeatherCurrentData> { }

    public class WeatherCurrentData
    {
        [JsonProperty(PropertyName = "ambientTemperature")]
        public double? AmbientTemperature { get; set; }
        /// <summary>
        /// Each metric and imperial pair is read from its own key. No conversion fills one from the
        /// other, so either can be null while its partner has a value.
        /// </summary>
        [JsonProperty(PropertyName = "ambientTemperatureF")]
        public double? AmbientTemperatureF { get; set; }
        [JsonProperty(PropertyName = "dayTime")]
        public long? DayTime { get; set; }
        [JsonProperty(PropertyName = "humidity")]
        public double? Humidity { get; set; }
        [JsonProperty(PropertyName = "pressure")]
        public double? Pressure { get; set; }
        [JsonProperty(PropertyName = "pressureInHg")]
        public double? PressureInHg { get; set; }
        [JsonProperty(PropertyName = "trackTemperature")]
        public double? TrackTemperature { get; set; }
        [JsonProperty(PropertyName = "trackTemperatureF")]
        public double? TrackTemperatureF { get; set; }
        [JsonProperty(PropertyName = "windDirection")]
        public int? WindDirection { get; set; }
        [JsonProperty(PropertyName = "windSpeed")]
        public double? WindSpeed { get; set; }
        [JsonProperty(PropertyName = "windSpeedMi")]
        public double? WindSpeedMi { get; set; }
    }
}
