/*
 * Supplies the save and open commands of the DevExpress WPF report designer and turns off creating
 * new documents. Save and Save As both go through SaveReport, which serializes the active report
 * layout to XML bytes, asks for a name when needed and hands everything to the presenter. The
 * presenter's result is written back into the report's Tag for the next save. Opening a document
 * hooks its Loaded event so the data sources of the custom report controls are fetched from the
 * presenter and restored once.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.Report.XRControls;
using System;
using System.IO;
using System.Linq;

namespace LorroRix.Client.View
{
    public class CustomDesignerCommands : ReportDesignerCommands
    {
        private readonly IPresenter presenter;
        private readonly IViewBaseWpf view;

        public CustomDesignerCommands(IPresenter presenter, IViewBaseWpf view)
        {
            this.presenter = presenter;
            this.view = view;
        }

        private IPresenter Presenter => this.presenter;
        private IViewBaseWpf View => this.view;

        /// <summary>
        /// Returning false disables the designer's New command.
        /// </summary>
        protected override bool CanNewDocument()
        {
            return false;
        }

        protected override void SaveDocument()
        {
            this.SaveReport(false);
        }

        protected override void SaveDocumentAs()
        {
            this.SaveReport(true);
        }

        protected override void OpenDocument()
        {
            // The handler is attached before the document finishes loading, and it detaches itself
            // in its finally block, so each opened document restores its data sources once.
            this.Designer.OpenDocument(doc =>
            {
                doc.Loaded += this.OnDesignerDocumentLoaded;
            });
        }

        /// <summary>
        /// With forceSaveAs the report id becomes zero, so the presenter stores a new record. Any
        /// id of zero or less brings up a name prompt, while an existing id saves at once under the
        /// stored name.
        /// </summary>
        private void SaveReport(bool forceSaveAs)
        {
            try
            {
                XtraReport xtraReport = this.Designer.ActiveDocument?.Report;

                if (xtraReport == null)
                    return;

                const string newReport = "Neues Dokument";

                long reportId = 0;
                string reportTitle = newReport;

                ReportViewModel viewModel = xtraReport.Tag as ReportViewModel;

                if (viewModel != null)
                {
                    // Example: Save As on report 42 sends id 0 and creates a copy, while a plain
                    // Save sends 42 and overwrites it.
                    reportId = forceSaveAs ? 0 : viewModel.ReportId;
                    // New reports offer the designer's display name, or the default title, in the
                    // prompt. Saved reports keep the view model's ReportName.
                    reportTitle = viewModel.IsNewReport ? xtraReport.DisplayName ?? newReport : viewModel.ReportName;
                }


                byte[] xtraContent = null;

                using (MemoryStream memStream = new MemoryStream())
                {
                    // The layout bytes are taken before the prompt, and the same bytes are
                    // reopened after a successful Save As.
                    xtraReport.SaveLayoutToXml(memStream);
                    xtraContent = memStream.ToArray();
                }

                bool mayContinue = false;
                if (reportId <= 0)
                {
                    // Saving depends on the callback having set mayContinue by the time
                    // ShowInputBox returns. Otherwise, or when ok is false, nothing is saved.
                    View.ShowInputBox("Speichern", "Bitte geben sie einen Namen für die Vorlage ein:", reportTitle, (ok, strInput) =>
                    {
                        reportTitle = strInput;
                        mayContinue = ok;
                    });
                }
                else
                    mayContinue = true;

                if (mayContinue)
                {
                    // The title is trimmed before saving; a null input stays null.
                    Result<ReportViewModel> res = ((IPresenterReporting)Presenter).ViewAskSaveReport(reportId, reportTitle?.Trim(), xtraContent);

                    if (res.IsSuccess)
                    {
                        // Only a plain Save renames the open document to the name the presenter
                        // returned; Save As reopens the report instead.
                        if (!forceSaveAs && !string.IsNullOrWhiteSpace(res.Value.ReportName) && !res.Value.ReportName.Equals(xtraReport.DisplayName))
                        {
                            // run rename document command
                            Designer.ActiveDocument.MakeChanges(xrService => xrService.CreateCommand("ChangeDisplayName")?.Execute(res.Value.ReportName));
                        }

                        //Mark document as unmodified
                        Designer.ActiveDocument.Diagram.SetHasChanges(false);

                        // refresh tag with new data
                        xtraReport.Tag = res.Value;

                        // fix for desirializing report content.
                        // might be a bug in dev express.
                        // if we do not restore report from document
                        // the object inside of xtra report are broken
                        // and we will die in exceptions ... 
                        if (forceSaveAs)
                            ((IViewReporting)View).OpenReport(xtraContent, res.Value);
                    }
                    else if (!string.IsNullOrEmpty(res.ErrorMsg))
                    {
                        // A failed result without an error message shows nothing to the user.
                        View.DisplayMessage("Fehler", res.ErrorMsg, ViewMessageType.Error);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception anywhere in saving is only logged as a warning, and no message
                // reaches the user.
                Presenter.Logger.Warn("An error occurs in CustomReportRibbonController: " + e.Message);
            }
        }

        /// <summary>
        /// Restores the data sources of the report controls once the document is loaded.
        /// </summary>
        private async void OnDesignerDocumentLoaded(object sender, ReportDesignerDocumentEventArgs e)
        {
            try
            {
                if (e.Document?.Report == null)
                    return;

                // Each returned control is treated as an IXRControlLorroRix: its
                // DataContextLorroRix is sent to the presenter, and the object that comes back is
                // restored into the control.
                var xtraControl = e.Document.Report.GetControlsWithDatasourceToRestore();

                if (xtraControl == null || xtraControl.Count() <= 0)
                    return;

                foreach (XRControl ctrl in xtraControl)
                {
                    IXRControlLorroRix datasource = ctrl as IXRControlLorroRix;

                    // Each fetch is awaited in turn, so the data sources load one after another in
                    // collection order.
                    object res = await ((IPresenterReporting)Presenter).GetDataSourceAsync(datasource.DataContextLorroRix);

                    datasource.RestoreDataSource(res);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining controls from being restored and is only
                // logged.
                Presenter.Logger.Warn("Could not bind datasources. " + ex.Message);
            }
            finally
            {
                if (e.Document != null)
                    e.Document.Loaded -= this.OnDesignerDocumentLoaded;
            }
        }
    }
}
