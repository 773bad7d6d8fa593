using DevExpress.XtraReports.UI;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.Report.XRControls;

namespace LorroRix.Client.Report;

/// <summary>
/// Gathers the report controls of the exported views and lays them out, one below the other, in
/// the detail band of a MainXtraReport.
/// </summary>
public class ReportManager
{
    private readonly List<XRControl> _controls = new();

    /// <summary>
    /// A control that carries a data context gets the view's one, so its data can be fetched again
    /// when the report is opened. A grid report is placed through a subreport.
    /// </summary>
    public void AddControl(XRControl control, DataContextPersistenceDataBase dataContext)
    {
        if (control == null)
        {
            return;
        }
        if (control is IXRControlLorroRix lorroRixControl)
        {
            lorroRixControl.DataContextLorroRix = dataContext;
        }
        _controls.Add(control is XtraReport report ? new XRSubreport { Name = report.DisplayName, ReportSource = report } : control);
    }

    /// <summary>
    /// Every control spans the printable width, in the order added.
    /// </summary>
    public XtraReport CreateDocument()
    {
        MainXtraReport report = new MainXtraReport();
        Band detail = report.Bands[BandKind.Detail];
        float width = report.PageWidth - report.Margins.Left - report.Margins.Right;
        float top = 0F;
        foreach (XRControl control in _controls)
        {
            detail.Controls.Add(control);
            control.LocationF = new System.Drawing.PointF(0F, top);
            control.WidthF = width;
            top += control.HeightF;
        }
        detail.HeightF = Math.Max(detail.HeightF, top);
        return report;
    }
}
