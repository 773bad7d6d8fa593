/*
 * Web-facing kind of session, written to JSON by name. SessionController converts it to and from
 * the stored session type through these ConvertToEnum pairings.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SessionType
    {
        [ConvertToEnum(LorroRix.StaticData.SessionType.Not_Defined)]
        Not_Defined = 0,
        [ConvertToEnum(LorroRix.StaticData.SessionType.Practice)]
        Practice = 1,
        [ConvertToEnum(LorroRix.StaticData.SessionType.Qualification)]
        Qualification = 2,
        [ConvertToEnum(LorroRix.StaticData.SessionType.Race)]
        Race = 3,
    }
}
