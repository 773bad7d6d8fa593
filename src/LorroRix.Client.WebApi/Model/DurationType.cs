/*
 * Web-facing way a session's length is measured, written to JSON by name and paired by
 * ConvertToEnum with the stored duration type.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DurationType
    {
        [ConvertToEnum(LorroRix.StaticData.DurationType.Not_Defined)]
        Not_Defined = 0,
        [ConvertToEnum(LorroRix.StaticData.DurationType.Distance)]
        Distance = 1,
        [ConvertToEnum(LorroRix.StaticData.DurationType.Duration)]
        Duration = 2,
        /// <summary>
        /// The value is 4, not 3; session validation requires both a non-zero distance and a
        /// non-zero duration for this member.
        /// </summary>
        [ConvertToEnum(LorroRix.StaticData.DurationType.DurationAndDistance)]
        DurationAndDistance = 4,
    }
}
