namespace Atom.Mvp
{
    public static class AppConstants
    {
        /// <summary>
        /// Key of the main view.
        /// </summary>
        public const string VIEW_MAIN = "Main";
    }
}
