using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorroRix.Client.WebApi.Model
{
    /// <summary>
    /// Web-facing kind of track section, written to JSON by name, with contiguous values 0 to 8.
    /// TrackController fills each exported section's type by converting the stored type back
    /// through these ConvertToEnum pairings.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TrackSectionType
    {
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.Intermediary)]
        Intermediary = 0,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.Speed)]
        Speed = 1,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.Acceleration)]
        Acceleration = 2,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.FinishLine)]
        FinishLine = 3,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.FinishLineBox)]
        FinishLineBox = 4,
        /// <summary>
        /// IN and OUT mirror the stored members' upper-case names exactly, since each pairing names
        /// its stored member directly.
        /// </summary>
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.IN)]
        IN = 5,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.OUT)]
        OUT = 6,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.Section)]
        Section = 7,
        [ConvertToEnum(LorroRix.StaticData.TrackSectionType.Marker)]
        Marker = 8,
    }
}
