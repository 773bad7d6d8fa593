/*
 * Web-facing font slant, written to JSON by name. Each member is paired with the same-named stored
 * style, and the values start at 1, not 0.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FontStyle
    {
        [ConvertToEnum(LorroRix.StaticData.FontStyle.Normal)]
        Normal = 1,
        [ConvertToEnum(LorroRix.StaticData.FontStyle.Italic)]
        Italic = 2,
        [ConvertToEnum(LorroRix.StaticData.FontStyle.Oblique)]
        Oblique = 3,
    }
}
