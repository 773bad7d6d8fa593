/*
 * Hosts a report designer in which reports are opened from byte content, refreshed, renamed,
 * exported and closed, and lets the user choose which cars a chart or grid subreport shows.
 * Members called through IViewReporting read or change designer state on the UI thread through the
 * Dispatcher: queries and renames use blocking Invoke, while refresh and export are queued with
 * InvokeAsync. Each document that opens gets a clone handler and a closing handler. The clone
 * handler refills general info and data sources from the presenter, and the closing handler
 * replaces the designer's unsaved-changes prompt with its own. Car selection first preselects cars
 * from visible chart series and grid filter clauses, shows a SelectCarsBox, and then applies the
 * choice through legend visibility and the grid filter string.
 */
using Atom.Core;
using Atom.Mvp;
using DevExpress.Xpf.Ribbon;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.Report.XRControls;
using LorroRix.Client.Resources;
using LorroRix.Client.View.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorroRix.Client.View
{
    public partial class ViewReporting : ViewWpfDevExpress, IViewReporting
    {
        /// <summary>
        /// Set only in CloseViewDelegate. Once true, the closing handler shows a yes/no prompt with
        /// no cancel option and never keeps a document open after an incomplete save.
        /// </summary>
        private bool _forceSaveChangedReport;
        /// <summary>
        /// Finds the car clause inside a grid subreport's FilterString, ignoring case. It is used
        /// to read which cars are filtered and to replace that clause with a new one.
        /// </summary>
        private Regex _carFilterReg = new Regex("CAR_FILTER_PATTERN", RegexOptions.IgnoreCase);
        /// <summary>
        /// Applied to each text matched by _carFilterReg to take out the part that holds the
        /// comma-separated, quoted car numbers.
        /// </summary>
        private Regex _carNumberReg = new Regex("CAR_NUMBER_PATTERN");

        /// <summary>
        /// Handles a document's ReportCloned event. A MainXtraReport clone gets the presenter's
        /// event name, session name and localized session date. Then every control listed by
        /// GetControlsWithDatasourceToRestore has its data fetched by its DataContextLorroRix and
        /// restored. Because the method is async void, the try block is the only place its failures
        /// end up, and they are logged as warnings.
        /// </summary>
        private async void OnViewReportingCloned(object sender, DevExpress.Xpf.Reports.UserDesigner.ReportClonedEventArgs e)
        {
            try
            {
                if (e.Cloned != null)
                {
                    var presenter = Presenter as IPresenterReporting;
                    if (e.Cloned is MainXtraReport mCloned)
                    {

                        var genInfos = presenter.GetGeneralInfos();
                        mCloned.SetGeneralInfos(genInfos.EventName, genInfos.SessionName, genInfos.SessionDateLocale);
                    }
                    var datasourceObjs = e.Cloned.GetControlsWithDatasourceToRestore();
                    if (datasourceObjs != null && datasourceObjs.Count() > 0)
                    {
                        // Sources are fetched one at a time, and each await finishes before the
                        // next control is handled.
                        foreach (var datasource in datasourceObjs)
                        {
                            var datasourceObj = datasource as IXRControlLorroRix;
                            var data = await presenter.GetDataSourceAsync(datasourceObj.DataContextLorroRix);
                            datasourceObj.RestoreDataSource(data);
                        }
                    }
                    presenter = null;
                }
            }
            catch (Exception exc)
            {
                Presenter.Logger.Warn($"ViewReporting.OnReportCloned(sender, e) exception was: {exc.Message}");
            }
        }

        #region Constructor
        /// <summary>
        /// Runs once, before the first instance is created. It removes these control types from the
        /// report designer's registered controls, so they cannot be added to any report designed in
        /// this process.
        /// </summary>
        static ViewReporting()
        {
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRBarCode>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRCharacterComb>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRChart>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRSparkline>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRPdfContent>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRPdfSignature>();
            DevExpress.Xpf.Reports.UserDesigner.ReportDesigner.UnregisterControl<XRGauge>();
        }

        public ViewReporting()
        {
            this.InitializeComponent();

            // Uses a tabbed browser view. Turning off CloseWindowWhenLastTabIsClosed keeps the
            // designer host alive when the user closes the last report tab.
            DevExpress.Xpf.Reports.UserDesigner.ReportDesignerBrowserView browserView = new DevExpress.Xpf.Reports.UserDesigner.ReportDesignerBrowserView();
            browserView.CloseWindowWhenLastTabIsClosed = false;
            this.ReportDesigner.View = browserView;

            // Designer commands are replaced in OnViewReportingLoad. The closing handler's save
            // path depends on the SaveDocumentCommand of those commands.
            this.Load += OnViewReportingLoad;
            // Every document the designer opens is wired to the clone and closing handlers here.
            this.ReportDesigner.DocumentOpened += OnViewReportingDocumentOpened;
        }
        #endregion

        #region IViewReporting Members
        /// <summary>
        /// Reads the designer through a blocking Dispatcher.Invoke, so any thread can call it and
        /// gets the value read on the UI thread.
        /// </summary>
        public bool HasActiveDocument
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(() =>
                {
                    result = this.ReportDesigner.ActiveDocument != null;
                });
                return result;
            }
        }
        /// <summary>
        /// Stricter than HasActiveDocument: a report must also be loaded. SelectCarsGlobal uses the
        /// same test to return early.
        /// </summary>
        public bool CanSelectCarsGlobal
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(() =>
                {
                    result = this.ReportDesigner.ActiveDocument?.Report != null;
                });
                return result;
            }
        }
        public bool HasChanges
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(() =>
                {
                    result = this.ReportDesigner.HasChanges;
                });
                return result;
            }
        }

        /// <summary>
        /// Null content is ignored. Otherwise the bytes open in the designer with the temp file
        /// path that TempFileManager derives from vm. Exceptions thrown while opening are logged,
        /// not rethrown.
        /// </summary>
        public void OpenReport(byte[] reportContent, ReportViewModel vm)
        {
            if (reportContent == null)
            {
                return;
            }
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.ReportDesigner.OpenReport(reportContent, TempFileManager.GetReportTempFilePath(vm));
                });
            }
            catch (Exception exc)
            {
                this.Presenter.Logger.Warn(exc.Message);
            }

        }
        /// <summary>
        /// Refreshes an already open report from vm. Ids of zero or less are ignored. The work is
        /// queued with InvokeAsync, so the call returns before the refresh runs. Only an open
        /// document without unsaved edits is touched. When vm carries content, the tab is replaced
        /// by reopening that content. When it does not, the layout is reloaded from the temp file
        /// and data sources are fetched again.
        /// </summary>
        public void UpdateOpenedReports(ReportViewModel vm)
        {
            if (vm == null || vm.ReportId <= 0)
            {
                return;
            }
            this.Dispatcher.InvokeAsync(async () =>
            {
                if (this.ReportDesigner.IsDocumentOpen(vm))
                {
                    // Picks the first open document whose report Tag is a ReportViewModel with the
                    // same ReportId.
                    var existingReport = ReportDesigner.Documents.Where(x => x.Report != null && x.Report.Tag is ReportViewModel tmp && tmp.ReportId == vm.ReportId).First();
                    if (!existingReport.HasChanges)
                    {
                        if (vm.ReportContent != null)
                        {
                            ReportDesigner.Documents.Remove(existingReport);
                            this.ReportDesigner.OpenReport(vm.ReportContent, TempFileManager.GetReportTempFilePath(vm));
                        }
                        else
                        {
                            // First pass: collects data-bound controls whose source the presenter
                            // resolves to non-null. The list only decides, through its count,
                            // whether the second pass runs.
                            var itemsToRestore = new List<IXRControlLorroRix>();
                            foreach (var ctrl in existingReport.Report.AllControls<IXRControlLorroRix>())
                            {
                                if (ctrl.DataContextLorroRix != null)
                                {
                                    var dataSource = await (this.Presenter as IPresenterReporting).GetDataSourceAsync(ctrl.DataContextLorroRix);
                                    if (dataSource != null)
                                    {
                                        itemsToRestore.Add(ctrl);
                                    }
                                }
                            }
                            // Reloads the layout from the same temp path that OpenReport passed to
                            // the designer for this vm.
                            existingReport.RestoreLayoutFromXml(TempFileManager.GetReportTempFilePath(vm));
                            if (itemsToRestore.Count > 0)
                            {
                                // Second pass: walks the controls again after the layout reload
                                // and fetches each source again, so it works on the controls the
                                // reloaded layout holds.
                                foreach (var ctrl in existingReport.Report.AllControls<IXRControlLorroRix>())
                                {
                                    if (ctrl.DataContextLorroRix == null)
                                    {
                                        continue;
                                    }
                                    var dataSource = await (this.Presenter as IPresenterReporting).GetDataSourceAsync(ctrl.DataContextLorroRix);
                                    if (dataSource != null)
                                    {
                                        ctrl.RestoreDataSource(dataSource);
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A report not open yet is to be opened (its content is asked for, then OpenReport shows
        /// it); an open one is not opened twice.
        /// </summary>
        public bool OpenDocumentReport(ReportViewModel report)
        {
            // True only for a non-null report whose ReportId is not already open in the designer.
            return report != null && !this.IsReportOpened(report.ReportId);
        }

        public bool IsReportOpened(long reportId)
        {
            bool result = false;
            // Ids of zero or less count as not open, and the UI thread is not touched.
            if (reportId <= 0)
            {
                return result;
            }
            this.Dispatcher.Invoke(() =>
            {
                result = this.ReportDesigner.IsDocumentOpen(reportId);
            });
            return result;
        }

        public void ExportReport()
        {
            // Queued without waiting. ExportReportFactory does nothing when no document is active.
            this.Dispatcher.InvokeAsync(ExportReportFactory);
        }

        /// <summary>
        /// Renames the active report synchronously on the UI thread. The designer's callback sets
        /// the new name and the success flag only when it reports success. If the callback has not
        /// run by the time Invoke returns, the rename is reported as failed. On success the name
        /// returned is the one the callback supplied, which may differ from vm.ReportName.
        /// </summary>
        public Result<string> RenameReport(ReportViewModel vm)
        {
            if (vm == null)
            {
                return Result.Fail<string>(Strings.MessageRenameReportNotAllowed);
            }
            bool isNameChanged = false;
            string newName = vm.ReportName;
            this.Dispatcher.Invoke(() =>
            {
                this.ReportDesigner.RenameActiveReport(newName, callback: (callbackRes, name) =>
            {
                if (callbackRes)
                {
                    newName = name;
                    isNameChanged = callbackRes;
                }
            });
            });

            if (!isNameChanged)
            {
                return Result.Fail<string>(Strings.MessageRenameReportNotAllowed);
            }
            return Result.Ok<string>(newName);
        }
        /// <summary>
        /// Lets one dialog set the cars shown by every chart and grid subreport of the active
        /// report. Preselection: for each chart not bound to the new data context, each visible
        /// series is matched to a car. Driver-mode series match when their name starts with the car
        /// number plus a hyphen. Other series match when their name equals the car number. Grid
        /// subreports add the cars found in their filter. After the dialog is confirmed, the
        /// selection is applied to the same charts and grids.
        /// </summary>
        public void SelectCarsGlobal()
        {
            try
            {
                if (this.ReportDesigner.ActiveDocument?.Report == null)
                {
                    return;
                }

                var allCars = (this.Presenter as IPresenterReporting).GetCarList();
                var currentCars = new List<CarViewModel>();
                var xrCharts = this.ReportDesigner.ActiveDocument.Report.AllControls<XRChartLorroRix>();
                if (!xrCharts.IsNullOrEmpty())
                {
                    foreach (var xrchart in xrCharts)
                    {
                        // Charts bound to the new data context are left out here and again when
                        // the selection is applied.
                        if (xrchart.DataContextLorroRix?.DataContextId == LookupIds.DataContextId_New)
                        {
                            continue;
                        }
                        if (xrchart.Series != null)
                        {
                            foreach (DevExpress.XtraCharts.Series serie in xrchart.Series)
                            {
                                if (!serie.Visible)
                                {
                                    continue;
                                }
                                if (xrchart.IsDriverModeSeries)
                                {
                                    // The hyphen is part of the prefix, so a series named "12-B"
                                    // matches car "12" but not car "1".
                                    var driverCar = allCars.FirstOrDefault(x => serie.Name.StartsWith($"{x.CarNumber}-"));
                                    // Each car is added once, however many series refer to it.
                                    if (driverCar != null && !currentCars.Any(x => x == driverCar))
                                    {
                                        currentCars.Add(driverCar);
                                    }
                                }
                                else
                                {
                                    var car = allCars.FirstOrDefault(x => x.CarNumber == serie.Name);
                                    if (car != null && !currentCars.Any(x => x == car))
                                    {
                                        currentCars.Add(car);
                                    }
                                }
                            }
                        }
                    }
                }
                var xrSubreports = this.ReportDesigner.ActiveDocument.Report.AllControls<XRSubreport>();
                var xrGridReports = new List<XtraGridReportLorroRix>();
                if (!xrSubreports.IsNullOrEmpty())
                {
                    foreach (var xrSubreport in xrSubreports)
                    {
                        if (xrSubreport.ReportSource is XtraGridReportLorroRix xtraGrid)
                        {
                            xrGridReports.Add(xtraGrid);
                            // A grid whose filter has no car clause gives back every car, so an
                            // unfiltered grid preselects all cars.
                            var associatedCars = ExtractCarsFromFilter(allCars, xtraGrid);
                            if (associatedCars != null)
                            {
                                foreach (var associatedCar in associatedCars)
                                {
                                    if (associatedCar != null && !currentCars.Any(x => x == associatedCar))
                                    {
                                        currentCars.Add(associatedCar);
                                    }
                                }
                            }
                        }
                    }
                }

                SelectCarsBox sBox = new SelectCarsBox("Zeige Daten der Startplätze", allCars, currentCars);
                if (sBox.ShowDialog() == true)
                {
                    // A confirmed dialog with a null selection changes nothing.
                    if (sBox.SelectedCars != null)
                    {
                        foreach (var xrchart in xrCharts)
                        {
                            if (xrchart.DataContextLorroRix?.DataContextId == LookupIds.DataContextId_New)
                            {
                                continue;
                            }
                            SolveLocalChartSeries(xrchart.IsDriverModeSeries, xrchart.Series, sBox.SelectedCars);
                        }
                        foreach (var xrGrid in xrGridReports)
                        {
                            SolveLocalGridReports(xrGrid, sBox.SelectedCars);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Presenter.Logger.Warn($"{this.GetType().Name}.SelectCarsGlobal() exception was: {exc.Message}");
            }
        }
        /// <summary>
        /// Same flow as SelectCarsGlobal, but only when exactly one diagram item is selected, and
        /// only for that chart or grid subreport. A chart bound to the new data context shows a
        /// warning instead of the dialog. Any other kind of selected item does nothing.
        /// </summary>
        public void SelectCarsSingle()
        {
            try
            {
                if (this.ReportDesigner.ActiveDocument == null)
                {
                    return;
                }
                ReadOnlyCollection<DevExpress.Xpf.Diagram.DiagramItem> selectedItems = this.ReportDesigner.ActiveDocument.Diagram.SelectedItems;
                if (selectedItems.Count == 1)
                {
                    var allCars = (this.Presenter as IPresenterReporting).GetCarList();
                    var currentCars = new List<CarViewModel>();
                    var diagramItem = selectedItems.Single();
                    if (diagramItem is DevExpress.Xpf.Reports.UserDesigner.XRDiagram.XRChartDiagramItem chartDiagramItem)
                    {
                        if (chartDiagramItem.XRObject is XRChartLorroRix xrChart)
                        {
                            if (xrChart.DataContextLorroRix?.DataContextId == LookupIds.DataContextId_New)
                            {
                                this.DisplayMessage(Strings.LblDisplayPreviewNoCarsWarningTitle, Strings.LblDisplayPreviewNoCarsWarning, ViewMessageType.Warning);
                                return;
                            }
                            if (chartDiagramItem.XRObject?.Series != null)
                            {
                                foreach (DevExpress.XtraCharts.Series serie in chartDiagramItem.XRObject.Series)
                                {
                                    if (!serie.Visible)
                                    {
                                        continue;
                                    }
                                    if (xrChart.IsDriverModeSeries)
                                    {
                                        var driverCar = allCars.FirstOrDefault(x => serie.Name.StartsWith($"{x.CarNumber}-"));
                                        if (driverCar != null && !currentCars.Any(x => x == driverCar))
                                        {
                                            currentCars.Add(driverCar);
                                        }
                                    }
                                    else
                                    {
                                        var car = allCars.FirstOrDefault(x => x.CarNumber == serie.Name);
                                        if (car != null && !currentCars.Any(x => x == car))
                                        {
                                            currentCars.Add(car);
                                        }
                                    }
                                }
                            }
                            SelectCarsBox sBoxChart = new SelectCarsBox("Zeige Daten der Startplätze (Optimierung im Diagrammsteuerelement)", allCars, currentCars);
                            if (sBoxChart.ShowDialog() == true)
                            {
                                var selectedCars = sBoxChart.SelectedCars;
                                if (selectedCars != null)
                                {
                                    SolveLocalChartSeries(xrChart.IsDriverModeSeries, chartDiagramItem.XRObject?.Series, selectedCars);
                                }
                            }
                        }

                    }
                    else if (diagramItem is DevExpress.Xpf.Reports.UserDesigner.XRDiagram.XRSubreportDiagramItem xrSubreportDiagramItem)
                    {
                        if (xrSubreportDiagramItem.XRObject?.ReportSource is XtraGridReportLorroRix xrGrid)
                        {
                            var associatedCars = ExtractCarsFromFilter(allCars, xrGrid);
                            if (associatedCars != null)
                            {
                                // No duplicate check is needed here: currentCars is empty at this
                                // point, and ExtractCarsFromFilter already drops duplicates.
                                currentCars.AddRange(associatedCars);
                            }
                            SelectCarsBox sBoxGrid = new SelectCarsBox("Zeige Daten der Startplätze (Optimierung im Subreport-Steuerelement)", allCars, currentCars);

                            if (sBoxGrid.ShowDialog() == true)
                            {
                                var selectedCars = sBoxGrid.SelectedCars;
                                if (selectedCars != null)
                                {
                                    SolveLocalGridReports(xrGrid, selectedCars);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Presenter.Logger.Warn($"{this.GetType().Name}.SelectCarsSingle() exception was: {exc.Message}");
            }
        }
        #endregion
        #region ViewBaseWpfDevExpress
        /// <summary>
        /// Each view of this kind is docked as a document panel.
        /// </summary>
        protected override DevExpress.Xpf.Docking.ContentItem DockContentFactory()
        {
            return new DevExpress.Xpf.Docking.DocumentPanel();
        }
        protected override object CloseViewDelegate(object arg)
        {
            // Set before the base close logic, so any document Closing event raised from then on
            // uses the yes/no prompt and never cancels the close.
            this._forceSaveChangedReport = true;
            return base.CloseViewDelegate(arg);
        }
        #endregion
        #region Private Anonymous
        private void OnViewReportingLoad(object sender, System.EventArgs e)
        {
            // Assigned on Load. The closing handler later runs SaveDocumentCommand from these
            // commands.
            this.ReportDesigner.Commands = new CustomDesignerCommands(this.Presenter, this);
        }
        private void OnViewReportingDocumentOpened(object sender, DevExpress.Xpf.Reports.UserDesigner.ReportDesignerDocumentEventArgs e)
        {
            try
            {
                if (e.Document != null)
                {
                    // Both handlers are detached at the end of OnViewReportingClosing. A close
                    // that is cancelled returns before that, so the document keeps its handlers.
                    e.Document.ReportCloned += OnViewReportingCloned;
                    e.Document.Closing += OnViewReportingClosing;
                }
            }
            catch (Exception exc)
            {
                this.Presenter.Logger.Warn($"ViewReporting.OnViewReportingDocumentOpened(sender, e) exception was: {exc.Message}");
            }
        }
        /// <summary>
        /// Replaces the designer's own unsaved-changes prompt. A document without changes or
        /// without a report only has its handlers detached. In the normal case, Yes saves, Other
        /// cancels the close, and any other answer discards the changes. During a forced close, the
        /// answer only decides whether to save.
        /// </summary>
        private void OnViewReportingClosing(object sender, DevExpress.Xpf.Reports.UserDesigner.ReportDesignerDocumentClosingEventArgs e)
        {
            if (e.Document != null)
            {
                e.ShowConfirmationMessageIfDocumentContainsUnsavedChanges = false;
                if (e.Document.HasChanges && e.Document.Report != null)
                {
                    bool cancelSaveActiveDocument = false;
                    bool askForSave = false;
                    if (this._forceSaveChangedReport)
                    {
                        this.ShowConfirmationMessage(e.Document.Report.DisplayName + Strings.MessageReportChanged, (bool result) =>
                        {
                            askForSave = result;
                        }, (int)MessageBoxImage.Question);
                    }
                    else
                    {
                        this.ShowConfirmationMessage3Buttons(e.Document.Report.DisplayName + Strings.MessageReportChanged, new[] { Strings.Save, Strings.DontSave, Strings.Cancel }, (ConfirmationDialogResult result) =>
                        {
                            if (result == ConfirmationDialogResult.Yes)
                            {
                                askForSave = true;
                            }
                            else if (result == ConfirmationDialogResult.Other)
                            {
                                cancelSaveActiveDocument = true;
                            }
                        }, (int)MessageBoxImage.Question);
                    }
                    if (askForSave)
                    {
                        // Reports tagged with a ReportViewModel are saved through the custom save
                        // command. Any other report goes through SaveAs.
                        if (e.Document.Report.Tag is ReportViewModel)
                        {
                            this.ReportDesigner.Commands.SaveDocumentCommand.Execute(null);
                        }
                        else
                        {
                            e.Document.SaveAs();
                        }
                        // If the document still has changes after saving, for example when SaveAs
                        // was dismissed, the close is cancelled. A forced close goes ahead anyway.
                        if (e.Document.HasChanges && !this._forceSaveChangedReport)
                        {
                            cancelSaveActiveDocument = true;
                        }
                    }
                    if (cancelSaveActiveDocument)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        if (!askForSave)
                        {
                            // When the user chose not to save, the diagram is marked unchanged
                            // before the document closes.
                            e.Document.Diagram?.SetHasChanges(false);
                        }
                    }
                }
                e.Document.Closing -= OnViewReportingClosing;
                e.Document.ReportCloned -= OnViewReportingCloned;
            }
        }
        private void CustomButtonSelectCarsSingleClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SelectCarsSingle();
        }
        /// <summary>
        /// Double-clicking the status bar runs the presenter's open-report command when it can
        /// execute.
        /// </summary>
        private void StatusbarReadReport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IPresenterReporting presenter = this.Presenter as IPresenterReporting;
            if (presenter.CmdOpenReport.CanExecute(null))
            {
                presenter.CmdOpenReport.Execute(null);
            }
        }
        #endregion

        #region Private
        private void ExportReportFactory()
        {
            // Does nothing when no document is active.
            this.ReportDesigner.ActiveDocument?.SaveAs();
        }
        /// <summary>
        /// For every series, legend display is first set from its Tag: a Tag starting with
        /// TAG_MARKER stays shown, and any other series is hidden. The series is then shown if it
        /// matches a selected car, using the same naming rule as preselection. Example: with
        /// non-driver series "7" and "8", neither tagged, and cars {"7"} selected, "7" is shown and
        /// "8" is hidden. Changes go through the active document, so the series are expected to
        /// belong to it.
        /// </summary>
        private void SolveLocalChartSeries(bool isDriverModeSerie, DevExpress.XtraCharts.SeriesCollection seriesColl, IEnumerable<CarViewModel> selectedCars)
        {
            if (seriesColl == null || selectedCars == null)
            {
                return;
            }
            foreach (DevExpress.XtraCharts.Series serie in seriesColl)
            {
                var serieTag = serie.Tag as string;
                var showAllCars = !string.IsNullOrEmpty(serieTag) && serieTag.StartsWith(Constants.XRChartLorroRix.TAG_MARKER);
                this.ReportDesigner.ActiveDocument.MakeChanges(xrService =>
                {
                    xrService.SetShowInLegend(new List<object> { serie }, showAllCars);
                });
                foreach (var selectedCar in selectedCars)
                {
                    if ((isDriverModeSerie && serie.Name.StartsWith($"{selectedCar.CarNumber}-")) || (!isDriverModeSerie && serie.Name == selectedCar.CarNumber))
                    {
                        this.ReportDesigner.ActiveDocument.MakeChanges(xrService =>
                        {
                            xrService.SetShowInLegend(new List<object> { serie }, true);
                        });

                    }
                }
            }
        }
        /// <summary>
        /// Writes the selected cars into the grid's FilterString as a CarNumber In clause. Example:
        /// cars "7" and "12" give CarNumber In ('7', '12'), and an empty selection gives CarNumber
        /// In (). An empty filter is replaced by the clause. A filter without a car clause gets it
        /// appended with AND. An existing car clause is swapped for the new one, and the result is
        /// kept only if it is not blank.
        /// </summary>
        private void SolveLocalGridReports(XtraGridReportLorroRix grid, IEnumerable<CarViewModel> selectedCars)
        {
            if (grid == null || selectedCars == null)
            {
                return;
            }
            string joinedFilter = string.Empty;
            int t = 0;
            foreach (CarViewModel car in selectedCars)
            {
                // The counter makes only the first car go in without a leading comma.
                if (t++ == 0)
                {
                    joinedFilter = $"'{car.CarNumber}'";
                }
                else
                {
                    joinedFilter += $", '{car.CarNumber}'";
                }
            }
            var filter = $"CarNumber In ({joinedFilter})";
            if (string.IsNullOrWhiteSpace(grid.FilterString))
            {
                grid.FilterString = filter;
                return;
            }
            else if (!this._carFilterReg.IsMatch(grid.FilterString))
            {
                grid.FilterString += $" AND {filter}";
                return;
            }
            else
            {
                // Replace swaps every text matched by _carFilterReg, so several car clauses all
                // become the new one.
                var matchReplace = this._carFilterReg.Replace(grid.FilterString, filter);
                if (!string.IsNullOrWhiteSpace(matchReplace))
                {
                    grid.FilterString = matchReplace;
                }
            }
        }
        /// <summary>
        /// Returns the cars named in the grid's car clauses, taken from allCars in the order they
        /// are found, without duplicates. Numbers that match no known car are skipped. A null
        /// FilterString makes Matches throw, and both callers catch and log that.
        /// </summary>
        private IEnumerable<CarViewModel> ExtractCarsFromFilter(IEnumerable<CarViewModel> allCars, XtraGridReportLorroRix xGrid)
        {
            var extractedCars = new List<CarViewModel>();
            var matchColl = this._carFilterReg.Matches(xGrid.FilterString);
            var hasCarClause = false;
            if (matchColl != null)
            {
                foreach (Match match in matchColl)
                {
                    if (match.Success && match.Value != null)
                    {
                        hasCarClause = true;
                        var numberMatch = this._carNumberReg.Match(match.Value);
                        if (numberMatch.Success && numberMatch.Value != null)
                        {
                            // Example: a number match of In ('7', '12' loses its quotes to become
                            // In (7, 12, and splits into "In (7" and " 12". Stripping "In (" and
                            // trimming then gives "7" and "12".
                            var extArr = numberMatch.Value.Replace("'", string.Empty).Split(',');
                            if (extArr != null)
                            {
                                foreach (var v in extArr)
                                {
                                    if (v != null)
                                    {
                                        var cNum = v.Replace("'", string.Empty).Replace("In (",string.Empty).Trim();
                                        var car = allCars.FirstOrDefault(x => x.CarNumber == cNum);
                                        if (car != null && !extractedCars.Any(x => x == car))
                                        {
                                            extractedCars.Add(car);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Only a filter with no car clause at all yields every car. A clause whose numbers
            // match no known car yields an empty list.
            if (!hasCarClause && extractedCars.Count == 0)
            {
                extractedCars.AddRange(allCars);
            }
            return extractedCars;
        }
        #endregion
    }
}
