/*
 * Font widths from UltraCondensed (1) to UltraExpanded (9), with Medium (5) in the middle.
 */
namespace LorroRix.StaticData
{
    public enum FontStretch
    {
        UltraCondensed = 1,
        ExtraCondensed = 2,
        Condensed = 3,
        SemiCondensed = 4,
        Medium = 5,
        SemiExpanded = 6,
        Expanded = 7,
        ExtraExpanded = 8,
        UltraExpanded = 9
    }
}
