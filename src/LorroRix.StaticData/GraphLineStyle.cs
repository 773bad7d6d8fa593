/*
 * Dash patterns for graph lines, from solid to dash-dot-dot.
 */
namespace LorroRix.StaticData
{
    public enum GraphLineStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
    }
}
