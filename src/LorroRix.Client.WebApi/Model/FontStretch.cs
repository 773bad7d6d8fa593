/*
 * Web-facing font width setting, written to JSON by member name. ConvertToEnum pairs each member
 * with the same-named stored font stretch for conversion. The values run from 1 for the narrowest
 * to 9 for the widest.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FontStretch
    {
        /// <summary>
        /// Numbering starts at 1 and there is no 0 member, so an unset or default value matches
        /// none of these names.
        /// </summary>
        [ConvertToEnum(LorroRix.StaticData.FontStretch.UltraCondensed)]
        UltraCondensed = 1,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.ExtraCondensed)]
        ExtraCondensed = 2,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.Condensed)]
        Condensed = 3,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.SemiCondensed)]
        SemiCondensed = 4,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.Medium)]
        Medium = 5,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.SemiExpanded)]
        SemiExpanded = 6,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.Expanded)]
        Expanded = 7,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.ExtraExpanded)]
        ExtraExpanded = 8,
        [ConvertToEnum(LorroRix.StaticData.FontStretch.UltraExpanded)]
        UltraExpanded = 9,
    }
}
