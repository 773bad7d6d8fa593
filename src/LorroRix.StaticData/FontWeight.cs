/*
 * Font weights on the 100-to-900 scale, with Normal at 400 and Bold at 700.
 */
namespace LorroRix.StaticData
{
    public enum FontWeight
    {
        Thin = 100,
        ExtraLight = 200,
        Light = 300,
        Normal = 400,
        Medium = 500,
        SemiBold = 600,
        Bold = 700,
        ExtraBold = 800,
        Black = 900
    }
}
