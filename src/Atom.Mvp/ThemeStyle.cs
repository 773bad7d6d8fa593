namespace Atom.Mvp
{
    /// <summary>
    /// Enumeration des thèmes 
    /// </summary>
    public enum ThemeStyle
    {
        /// <summary>
        /// None means no theme is applied.
        /// </summary>
        None = 0,
        VS2015Light = 1,
        VS2015Dark = 2,
        W11Light = 3,
        W11Dark = 4
    }
}
