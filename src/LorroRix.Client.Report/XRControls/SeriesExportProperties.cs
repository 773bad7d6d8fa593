namespace LorroRix.Client.Report.XRControls
{
    using System.Windows;

    /// <summary>
    /// Attached to a screen chart series: true prints the series even when it is unchecked in the
    /// legend (a hidden series is never printed).
    /// </summary>
    public static class SeriesExportProperties {
        public static readonly DependencyProperty ExportEvenIfNotCheckedInLegendProperty = DependencyProperty.RegisterAttached(
            "ExportEvenIfNotCheckedInLegend", typeof(bool), typeof(SeriesExportProperties), new PropertyMetadata(false));

        public static bool GetExportEvenIfNotCheckedInLegendProperty(this DevExpress.Xpf.Charts.Series series) {
            return (bool)series.GetValue(ExportEvenIfNotCheckedInLegendProperty);
        }
    }
}
