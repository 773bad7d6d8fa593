/*
 * Font slant: normal, italic or oblique. The values start at 1, so 0 names no member.
 */
namespace LorroRix.StaticData
{
    public enum FontStyle
    {
        Normal = 1,
        Italic = 2,
        Oblique = 3
    }
}
