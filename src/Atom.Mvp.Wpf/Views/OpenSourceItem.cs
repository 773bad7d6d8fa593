namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// For Assembly that declare themself an attribute for source code available
    /// </summary>
    public class OpenSourceItem
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public OpenSourceItem(string i1, string i2, string i3, string i4, string i5)
        {
            // The arguments are positional, so their order must match Item1 through Item5. Values
            // are stored as given, with no null check.
            Item1 = i1;
            Item2 = i2;
            Item3 = i3;
            Item4 = i4;
            Item5 = i5;
        }

        /// <summary>
        /// Name of the assembly
        /// </summary>
        public string Item1 { get; set; }
        /// <summary>
        /// Description of the assembly
        /// </summary>
        public string Item2 { get; set; }
        /// <summary>
        /// Url to the source code
        /// </summary>
        public string Item3 { get; set; }
        /// <summary>
        /// Url to the up to date framework
        /// </summary>
        public string Item4 { get; set; }
        /// <summary>
        /// Available version of the assembly
        /// </summary>
        public string Item5 { get; set; }
    }
}
