namespace AtomOne.Constants
{
    /// <summary>
    /// Names of the layout files and folders.
    /// </summary>
    public static class Strings
    {
        public const string LayoutSetsDirectary = "LayoutSets";
        public const string LayoutFileExtension = ".xml";
        public const string LayoutSetInGroups = "Layout ";
    }
}
