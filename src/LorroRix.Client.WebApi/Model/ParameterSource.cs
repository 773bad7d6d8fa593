/*
 * Web-facing origin of a parameter value: not defined, car, class or track. It is written to JSON
 * by name, and each member is paired with its same-named counterpart.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    /// <summary>
    /// Maps onto LorroRix.Client.StaticData, not LorroRix.StaticData like the other enums here.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ParameterSource
    {
        /// <summary>
        /// NotDefined has value 0, so an omitted or default value reads as NotDefined.
        /// </summary>
        [ConvertToEnum(LorroRix.Client.StaticData.ParameterSource.NotDefined)]
        NotDefined = 0,
        [ConvertToEnum(LorroRix.Client.StaticData.ParameterSource.Car)]
        Car = 1,
        [ConvertToEnum(LorroRix.Client.StaticData.ParameterSource.Class)]
        Class = 2,
        [ConvertToEnum(LorroRix.Client.StaticData.ParameterSource.Track)]
        Track = 3,
    }
}
