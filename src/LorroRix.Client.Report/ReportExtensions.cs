using Atom.Core;
using Atom.Mvp.Wpf;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using LorroRix.Client.Report.XRControls;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorroRix.Client.Report;

/// <summary>
/// Report controls made from views, and the controls of a report whose data is fetched again.
/// </summary>
public static class ReportExtensions
{
    /// <summary>
    /// The report itself, its controls and the reports of its subreports that carry a data
    /// context.
    /// </summary>
    public static IEnumerable<XRControl> GetControlsWithDatasourceToRestore(this XtraReport report)
    {
        return report.AllControls<XRControl>()
            .Select(c => c is XRSubreport subreport ? subreport.ReportSource : c)
            .Prepend(report)
            .Where(c => c is IXRControlLorroRix lorroRixControl && lorroRixControl.DataContextLorroRix != null)
            .ToList();
    }

    /// <summary>
    /// The grid as a report titled with the view title; null when it cannot be made.
    /// </summary>
    public static XRControl ExportToXRControl(this ViewBaseWpf view, GridControl grid)
    {
        return XRControlConverterHelper.CreateXrTable(grid, grid?.Name, view.Title).Value;
    }

    /// <summary>
    /// Heading that shows the view title.
    /// </summary>
    public static Result<XRControl> CreateXrPageInfo(this ViewBaseWpf view)
    {
        return Result.Ok<XRControl>(new XRPageInfo()
        {
            Name = "pageInfo",
            Text = view.Title,
            WidthF = 500,
            Font = new DevExpress.Drawing.DXFont("Arial", 14, DevExpress.Drawing.DXFontStyle.Bold),
        });
    }

    /// <summary>
    /// Picture of the view as it is shown, kept as PNG. A view of no size fails.
    /// </summary>
    public static Result<XRControl> CreateXrControlImage(this ViewBaseWpf view)
    {
        try
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(view.ActualWidth), (int)Math.Ceiling(view.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(view);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            return Result.Ok<XRControl>(new XRPictureBox()
            {
                Name = "image",
                ImageSource = new DevExpress.XtraPrinting.Drawing.ImageSource("img", Convert.ToBase64String(stream.ToArray())),
                Sizing = DevExpress.XtraPrinting.ImageSizeMode.ZoomImage,
                HeightF = 500,
            });
        }
        catch (Exception ex)
        {
            return Result.Fail<XRControl>("Fail to create image: " + ex.Message);
        }
    }
}
