/*
 * Web-facing font weight, written to JSON by member name. ConvertToEnum pairs each member with the
 * same-named stored weight. The numeric values follow the common 100 to 900 weight scale in steps
 * of 100.
 */
using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FontWeight
    {
        /// <summary>
        /// There is no member at 0, so a default value matches no weight name.
        /// </summary>
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Thin)]
        Thin = 100,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.ExtraLight)]
        ExtraLight = 200,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Light)]
        Light = 300,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Normal)]
        Normal = 400,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Medium)]
        Medium = 500,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.SemiBold)]
        SemiBold = 600,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Bold)]
        Bold = 700,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.ExtraBold)]
        ExtraBold = 800,
        [ConvertToEnum(LorroRix.StaticData.FontWeight.Black)]
        Black = 900,
    }
}
