/*
 * Weather reading with a Timestamp. Temperatures, rain, wind speed and pressure are doubles,
 * Humidity and WindDirection are ints, and all may be null.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Weather
    {
        //All optionals
        public long? Timestamp { get; set; }
        public double? AirTemp { get; set; }
        public double? TrackTemp { get; set; }

        public int? Humidity { get; set; }

        public double? RainFall { get; set; }

        public double? RainRate { get; set; }

        public double? WindSpeed { get; set; }

        public int? WindDirection { get; set; }

        public double? AirPressure { get; set; }
    }
}
