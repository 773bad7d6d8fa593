using Atom.Core;
using DevExpress.XtraReports.UI;
using LorroRix.Client.Report;

namespace LorroRix.Client.View
{
    public partial class ViewRaceStatistics
    {
        /// <summary>
        /// The statistics grid as a report table titled with the view title.
        /// </summary>
        private Result<XRControl>[] CollectReportControls()
        {
            return [new(this.ExportToXRControl(this.DataGrid), this.DataGrid.Name)];
        }
    }
}
