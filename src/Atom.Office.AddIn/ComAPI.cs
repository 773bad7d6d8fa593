namespace Atom.Office.AddIn
{
    /// <summary>
    ///  Provides the GUid code to use in ribbon class
    /// </summary>
    public class ComAPI
    {
        /// <summary>
        /// Provides the GUid code to use in ribbon class
        /// </summary>
        public const string GstrIRibbonExtensibility = "000C0396-0000-0000-C000-000000000046";
    }
}
