/*
 * Web-facing kind of object a custom field belongs to, written to JSON by member name.
 * ConvertToEnum pairs each of the five members with the same-named stored member, so they are
 * converted by name, not by number.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CustomFieldParentType
    {
        [ConvertToEnum(LorroRix.StaticData.CustomFieldParentType.Event)]
        Event = 0,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldParentType.Car)]
        Car = 1,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldParentType.Session)]
        Session = 2,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldParentType.CarSession)]
        CarSession = 3,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldParentType.Lap)]
        Lap = 4,
    }
}
