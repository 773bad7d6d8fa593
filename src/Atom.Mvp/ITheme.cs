namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour le theme de MVP
    /// </summary>
    public interface ITheme
    {
        /// <summary>
        /// ThemeStyle.None means no theme.
        /// </summary>
        ThemeStyle Theme { get; }

        void SetTheme(ThemeStyle theme);
    }
}
