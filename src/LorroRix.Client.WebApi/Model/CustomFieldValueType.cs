/*
 * Web-facing value kind of a custom field, written to JSON by name. ConvertToEnum pairs each
 * member with the same-named stored value type, so conversions follow names rather than the
 * numeric values.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CustomFieldValueType
    {
        [ConvertToEnum(LorroRix.StaticData.CustomFieldValueType.String)]
        String = 0,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldValueType.Number)]
        Number = 1,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldValueType.Timespan)]
        Timespan = 2,
        [ConvertToEnum(LorroRix.StaticData.CustomFieldValueType.Enumeration)]
        Enumeration = 3,
    }
}
