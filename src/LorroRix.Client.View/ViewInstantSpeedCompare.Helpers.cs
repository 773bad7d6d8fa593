using System.Diagnostics;
using System.Linq;
using Atom.Core;
using DevExpress.XtraReports.UI;
using LorroRix.Client.Report.XRControls;

namespace LorroRix.Client.View
{
    public partial class ViewInstantSpeedCompare
    {
        /// <summary>
        /// The speed chart as a report chart titled with the view title, its axes scaled
        /// automatically.
        /// </summary>
        private Result<XRControl> GetChartControl()
        {
            return XRControlConverterHelper.CreateXrChart(this.chartControl, this.Title, true, true, false);
        }

        /// <summary>
        /// True when the presenter of this view (Presenter + the view name without "View") is on
        /// the call stack: the change comes from the presenter updating the view, not from the
        /// user.
        /// </summary>
        private bool IsFromPresenterUpdate(string viewName)
        {
            string presenterName = "Presenter" + viewName.Substring("View".Length);
            return new StackTrace().GetFrames().Select(f => f.GetMethod()?.DeclaringType)
                .Any(t => t != null && (t.Name == presenterName || t.DeclaringType?.Name == presenterName));
        }
    }
}
