/*
 * Builds one combined report from the report controls of several exportable views and returns its
 * layout as XML bytes, or opens Explorer with a saved file selected. Each view is made active and
 * waited on until its control loads, so that its controls can be collected. Generation stops with
 * null as soon as this view's presenter starts closing.
 */
using Atom.Mvp.Wpf;
using DevExpress.Xpf.Docking;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;
using LorroRix.Client.Report;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace LorroRix.Client.View {
    /// <summary>
    /// Interaction logic for ViewGenerateReport.xaml
    /// </summary>
    public partial class ViewGenerateReport : ViewWpfDevExpress, IViewGenerateReport {
        public ViewGenerateReport() {
            InitializeComponent();
        }

        #region IViewGenerateReport interface functions

        /// <summary>
        /// Returns null on null input, when this view closes during generation, or when any
        /// exception is thrown; otherwise returns the XML layout of the report built from every
        /// successful control.
        /// </summary>
        public byte[]? SelectAndGenerateReport(IEnumerable<IExportableView> exportableViews, ReportGeneralInfosViewModel rpInfos, string reportName) {
            if (exportableViews == null) return null;
            ReportManager rpM = new ReportManager();
            try {
                foreach (var view in exportableViews) {
                    // An unloaded view is activated, then polled every 20 ms up to 500 times,
                    // about 10 seconds in all, until it loads or its presenter starts closing.
                    if (!view.IsControlLoaded()) {
                        (view as ViewBaseWpf)!.ActiveContent();
                        int count = 0;

                        // Check if view is not in process of closing during loading
                        while (!(view as ViewBaseWpf)!.Presenter.IsClosingView && !view.IsControlLoaded() && count < 500) {
                            if (Presenter.IsClosingView)
                                return null;
                            count++;
                            Task.Delay(20).Wait();
                        }
                        if (Presenter.IsClosingView)
                            return null;
                        // A view that closed while loading is skipped, and the remaining views are
                        // still collected.
                        if ((view as ViewBaseWpf)!.Presenter.IsClosingView)
                            continue;
                    }
                    if (Presenter.IsClosingView)
                        return null;

                    var dc = view.GetViewDataContext();
                    var res = view.GetReportControls();
                    if (res != null) {
                        foreach (var control in res) {
                            // Controls that failed are logged as warnings and left out, so the
                            // report holds only the successful ones.
                            if (control.IsSuccess)
                                rpM.AddControl(control.Value, dc);
                            else
                                Presenter.Logger.Warn(control.ErrorMsg);
                        }
                    }
                }
                // Global report generation
                DevExpress.XtraReports.UI.XtraReport report = rpM.CreateDocument();
                report.DisplayName = reportName;
                // The tag carries report metadata with ReportId 0 and the current UTC time.
                report.Tag = new ReportViewModel() {
                    ReportId = 0,
                    ReportName = reportName,
                    LastUpdateDateUtc = System.DateTime.UtcNow
                };
                {
                    byte[]? result = null;
                    using (var stream = new MemoryStream()) {
                        report.SaveLayoutToXml(stream);
                        result = stream.ToArray();
                    }
                    return result;
                }
            } catch (System.Exception ex) {
                // Errors are only logged, and the caller then gets null.
                Presenter.Logger.Warn(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Opens Explorer on the folder with the saved report selected.
        /// </summary>
        public void OpenFolderAndSelectFile(string folderPath, string fileName) {
            // The combined path is wrapped in quotes so that paths with spaces stay one argument.
            System.Diagnostics.Process.Start("explorer.exe", "/select, \"" + Path.Combine(folderPath, fileName) + "\"");
        }
        #endregion

        protected override ContentItem DockContentFactory() {
            return new LayoutPanel();
        }
    }
}
