using Atom.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// ReSharper disable RedundantExtendsListEntry
// ReSharper disable ArrangeObjectCreationWhenTypeNotEvident
namespace LorroRix.Client.WebApi.Model;

/// <summary>
/// Defines the type of UI control used to display a value. The type drives both the widget
/// rendering logic and which value fields (numeric vs. string) are meaningful on the UpdateItem.
/// Serialised as a string (e.g. "StringSingle") in all API responses (JsonConverter applies).
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ViewItemType
{
    /// <summary>Single-line text box. Value is in StringValue; NumericValue is ignored.</summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.StringSingle)]
    StringSingle = 1,

    /// <summary>Multi-line text box. Value is in StringValue; NumericValue is ignored.</summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.StringMulti)]
    StringMulti = 2,

    /// <summary>
    /// Elapsed time display. Always rendered as hh:mm:ss.SSS. Both StringValue and NumericValue
    /// carry the same value represented in a different way to allow coloring based on the displayed value.
    /// </summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.Timespan)]
    Timespan = 3,

    /// <summary>
    /// Integer or decimal numeric display. PropertyFlags.Multiline formats it across multiple lines.
    /// Both StringValue and NumericValue carry the same value represented as a number.
    /// In doubt, Numeric should be used over LinearModel/CircularModel.
    /// </summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.Numeric)]
    Numeric = 4,

    /// <summary>
    /// Horizontal progress bar. Value is in NumericValue. Rendered with a log10 scale:
    /// value 0 . start of bar (0% fill);
    /// log10(value) = RefMin . 5% fill;
    /// log10(value) = RefMax . 95% fill;
    /// values at/below 10^RefMin hold at 5%; values at/above 10^RefMax hold at 95%.
    /// </summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.LinearModel)]
    LinearModel = 5,

    /// <summary>
    /// Gauge (front view) and donut chart (back view). Value is in NumericValue.
    /// Same log10 scale and clamping logic as LinearModel.
    /// Requires PropertyFlags.Front and PropertyFlags.Back; behaving as undefined otherwise.
    /// Innermost circle represents the logged value; Value1-4 FIFO small circles around it.
    /// </summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.CircularModel)]
    CircularModel = 6,

    /// <summary>Dropdown selection. Uses the Values array on the ViewItem. Value is in StringValue.</summary>
    [ConvertToEnum(LorroRix.StaticData.ViewItemType.Combobox)]
    Combobox = 7,
}
