namespace LorroRix.Client.Report;

public static class Constants
{
    public static class XRChartLorroRix
    {
        /// <summary>
        /// Start of the Tag of a print series that belongs to no single car: the car selection
        /// keeps it in the legend.
        /// </summary>
        public const string TAG_MARKER = "#";
    }
}
