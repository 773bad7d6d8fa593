/*
 * Web-facing pit stop position, written to JSON by member name; each member is paired via
 * ConvertToEnum with a stored member that uses FL where these names use CH.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CarPitStopPosition
    {
        [ConvertToEnum(LorroRix.StaticData.CarPitStopPosition.IN_FL_PIT_OUT)]
        IN_CH_PIT_OUT = 0,
        [ConvertToEnum(LorroRix.StaticData.CarPitStopPosition.IN_PIT_FL_OUT)]
        IN_PIT_CH_OUT = 1,
        [ConvertToEnum(LorroRix.StaticData.CarPitStopPosition.FL_IN_PIT_OUT)]
        CH_IN_PIT_OUT = 2,
    }
}
