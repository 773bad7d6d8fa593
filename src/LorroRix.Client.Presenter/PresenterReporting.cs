/*
 * Drives the reporting screen. It keeps a collection of saved reports that the view binds to,
 * forwards the open, rename, delete, export and car selection commands, and answers the view's
 * requests for data sources, saving, event and session details and the car list. The report list
 * is loaded once from the report service when the view first loads. After that, ReportChanged
 * messages add or update entries by id. Opening a report, whether from the list, from a parameter
 * given to Refresh or from a DisplayReportArea message, always goes through OnMvpMsgreceived. That
 * method finds the report on the UI thread, asks the view for a document and then fetches the
 * content on a worker thread.
 */
using Atom.Mvp.Wpf;

using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;

using System;
using System.Windows.Input;
using Atom.Core;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Client.ObjectData;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Presenter for the reporting screen: keeps the list of saved reports, opens them as documents
    /// and forwards rename, delete and export requests.
    /// </summary>
    public class PresenterReporting : PresenterBaseWpf<IViewReporting>, IPresenterReporting
    {
        #region VARIABLES
        /// <summary>
        /// Services are set once in the constructor. The report service handles list, get, save,
        /// rename and delete requests, the data source builder turns a persisted data context into
        /// a data source, and the event, context and car services supply the general details and
        /// the car list.
        /// </summary>
        private readonly IServiceDataSourceBuilder _serviceDataSource;
        private readonly IServiceReport _srvReport;
        private readonly IServiceEventSession _srvEventSession;
        private readonly IServiceContextSelector _srvContext;
        private readonly IServiceCarDriver _srvCars;

        /// <summary>
        /// Holds whatever the view selects. The actions and most command checks only act when it is
        /// a boxed long report id, which is what Refresh stores.
        /// </summary>
        private object _lbSelectedReport;
        private string _waitMessage;
        /// <summary>
        /// Each command field starts null and is filled on first access through its property below.
        /// </summary>
        private ICommand _cmdOpenReport;
        private ICommand _cmdRenameReport;
        private ICommand _cmdDeleteReport;
        private ICommand _cmdExportReport;
        private ICommand _cmdSelectCarsGlobal;

        /// <summary>
        /// Created once in the constructor and never replaced, so the view can bind to
        /// ReportCollection a single time. LoadReports clears and refills it, and ReportChanged
        /// messages change it item by item.
        /// </summary>
        private readonly CrossThreadObservableCollection<ReportViewModel> _reports;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public PresenterReporting(IViewReporting aView, IServiceDataSourceBuilder serviceDataSource, IServiceReport srvReport, IServiceEventSession srvEventSession,
                                  IServiceContextSelector srvContext, IServiceCarDriver srvCars) : base(aView)
        {
            _serviceDataSource = serviceDataSource;
            _srvReport = srvReport;
            _srvEventSession = srvEventSession;
            _srvContext = srvContext;
            _srvCars = srvCars;

            _reports = new CrossThreadObservableCollection<ReportViewModel>();

            // Both messages are handled in OnMvpMsgreceived: ReportChanged keeps the list in step
            // with the server, and DisplayReportArea opens a report by id.
            SubscribeMvpMsg(Messages.ReportChanged);
            SubscribeMvpMsg(Messages.DisplayReportArea);
        }
        #endregion CONSTRUCTORS

        #region PUBLIC_PROPERTIES
        public CrossThreadObservableCollection<ReportViewModel> ReportCollection => _reports;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set { _waitMessage = value; OnPropertyChanged(nameof(WaitMessage)); }
        }
        public object SelectedReport
        {
            get { return _lbSelectedReport; }
            set { _lbSelectedReport = value; OnPropertyChanged(nameof(SelectedReport)); }
        }
        #endregion PUBLIC_PROPERTIES

        #region COMMANDS
        /// <summary>
        /// Each command is built on first access and reused afterwards; its enabled state comes
        /// from the matching Can method further down.
        /// </summary>
        public ICommand CmdOpenReport => _cmdOpenReport ?? (_cmdOpenReport = new RelayCommand(OpenReport, CanOpenReport));
        public ICommand CmdRenameReport => _cmdRenameReport ?? (_cmdRenameReport = new RelayCommand(RenameReport, CanRenameReport));
        public ICommand CmdDeleteReport => _cmdDeleteReport ?? (_cmdDeleteReport = new RelayCommand(DeleteReport, CanDeleteReport));
        public ICommand CmdExportReport => _cmdExportReport ?? (_cmdExportReport = new RelayCommand(ExportReport, CanExportReport));
        public ICommand CmdSelectCarsGlobal => _cmdSelectCarsGlobal ?? (_cmdSelectCarsGlobal = new RelayCommand(SelectCarsGlobal, CanSelectCarsGlobal));
        #endregion COMMANDS

        #region PUBLIC_METHODS
        public override void Refresh()
        {
            // Without a parameter Refresh does nothing; the report list itself is loaded in
            // OnViewReady.
            if(Param != null)
            {
                // A ReportViewModel passed as parameter with a positive id is selected and opened
                // at once.
                var rpVm = Param as ReportViewModel;
                if (rpVm != null && rpVm.ReportId > 0)
                {
                    // SelectedReport holds the report id as a long, not the view model; the
                    // command checks rely on that.
                    SelectedReport = rpVm.ReportId;
                    // OpenReport reads SelectedReport, so the id must be set first. If the id is
                    // not yet in ReportCollection, for example before LoadReports has filled it,
                    // no document opens.
                    OpenReport();
                }
            }
        }
        public override void OnViewReady()
        {
            try
            {
                // Reports load only on the first view load, not on each ready event.
                if (!View.IsViewLoaded)
                    LoadReports();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} {nameof(OnViewReady)} error : {ex.Message}");
            }
        }
        /// <summary>
        /// May be called from any thread. List lookups and document opening go through the view
        /// dispatcher, and the report fetch runs on a worker task. Exceptions thrown inside those
        /// delegates are not caught by this try block.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (message == Messages.DisplayReportArea)
                {
                    // Only a boxed long is accepted; an id of any other numeric type is ignored.
                    if (args is long)
                    {
                        var rpId = (long)args;
                        //Swith to UI Thread
                        View.ViewDispatcher.InvokeAsync(() =>
                        {
                            var report = ReportCollection.FirstOrDefault(x => x.ReportId == rpId);
                            // Content is only requested when the report is in the list and the
                            // view actually opened its document.
                            if (report != null && View.OpenDocumentReport(report))
                            {
                                //Ask report content
                                Task.Run(() =>
                                {
                                    // AskGetReport runs on the worker thread. If it returns null,
                                    // the view receives null content together with the report view
                                    // model.
                                    View.OpenReport(_srvReport.AskGetReport(rpId)?.ReportContent, report);
                                });
                            }

                        });
                    }
                }
                else if (message == Messages.ReportChanged)
                {
                    // Anything other than a Report with a positive id is ignored.
                    var rptm = args as LorroRix.ObjectData.Report;
                    if(rptm != null && rptm.Id > 0)
                    {
                        // The view model is built on the calling thread from the message data;
                        // only the collection change below needs the dispatcher.
                        var rptVm = new ReportViewModel()
                        {
                            ReportId = rptm.Id,
                            ReportName = rptm.Name,
                            LastUpdateDateUtc = rptm.LastUpdateDateUtc,
                        };
                        View.ViewDispatcher.InvokeAsync(() =>
                        {
                            // Matched by id: a new report is added, while a known one gets
                            // its name and update time changed.
                            var rptExisting = ReportCollection.FirstOrDefault(fk => fk.ReportId == rptVm.ReportId);
                            if (rptExisting == null)
                                ReportCollection.Add(rptVm);
                            else
                            {
                                rptExisting.ReportName = rptVm.ReportName;
                                rptExisting.LastUpdateDateUtc = rptVm.LastUpdateDateUtc;
                            }
                        });

                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} {nameof(OnMvpMsgreceived)} error : {ex.Message}");
            }
        }
        /// <summary>
        /// With a null context the builder is not called and null is returned. Otherwise the
        /// builder's result is awaited and returned unchanged.
        /// </summary>
        public async Task<object?> GetDataSourceAsync(DataContextPersistenceDataBase dataContextLorroRix)
        {
            object? res = null;
            if(dataContextLorroRix != null)
                res = await _serviceDataSource.GetDataSourceFromContextAsync(dataContextLorroRix);
            return res;
        }
        /// <summary>
        /// Service exceptions are logged and turned into a failed Result carrying the exception
        /// message, so the view gets a result instead of an exception.
        /// </summary>
        public Result<ReportViewModel> ViewAskSaveReport(long rpId, string reportName, byte[] reportContent)
        {
            try
            {
                return _srvReport.AskSaveReport(rpId, reportName, reportContent);
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} {nameof(ViewAskSaveReport)} error : {ex.Message}");
                return Result.Fail<ReportViewModel>("Failed to save report : " + ex.Message);
            }
        }
        /// <summary>
        /// Event and session are looked up by the ids currently chosen in the context service. An
        /// unknown event or session gives a null name, and a missing session makes the date fall
        /// back to the local current time.
        /// </summary>
        public ReportGeneralInfosViewModel GetGeneralInfos()
        {
            var evt = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
            var session = _srvEventSession.SessionMng.GetValue(_srvContext.CurrentSessionId);

            return new ReportGeneralInfosViewModel()
            {
                EventName = evt?.Name,
                SessionName = session?.Name,
                SessionDateLocale = session != null ? session.DateSessionLocalTime : DateTime.Now,
            };
        }
        /// <summary>
        /// Returns the car service's current car view models as they come, with no filtering here.
        /// </summary>
        public IEnumerable<CarViewModel> GetCarList()
        {
            return _srvCars.GetCurrentCarViewModels(false);
        }
        #endregion PUBLIC_METHODS

        #region PRIVATE_METHODS
        private void LoadReports()
        {
            // Runs off the UI thread. If the server returns no reports, the current list is left
            // as it is.
            Task.Run(() =>
            {
                try
                {
                    // IsWorking and WaitMessage are set from the worker thread. The outer finally
                    // clears IsWorking on every exit, including the early return for an empty
                    // list.
                    IsWorking = true;
                    WaitMessage = "Getting Report from server ...";
                    var allReports = _srvReport.AskGetAllReportWithoutContent();
                    if (allReports.IsNullOrEmpty())
                        return;
                    //Always update
                    try
                    {
                        // Cleared inside BeginUpdate/EndUpdate, and refilled on the UI thread
                        // sorted by name, so the view sees one update.
                        ReportCollection.BeginUpdate();
                        // Clear runs on the worker thread while the adds run on the UI thread
                        // through the blocking Invoke, so EndUpdate is only reached after all adds
                        // are done.
                        ReportCollection.Clear();
                        View.ViewDispatcher.Invoke(() =>
                        {
                            // Only id and name are copied, so LastUpdateDateUtc is not set here; a
                            // later ReportChanged message fills it for that report.
                            foreach (var rp in allReports.OrderBy(o => o.Name))
                                ReportCollection.Add(new ReportViewModel()
                                {
                                    ReportId = rp.Id,
                                    ReportName = rp.Name,
                                });
                        });
                    }
                    finally
                    {
                        ReportCollection.EndUpdate();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn($"{GetType().Name} error : {ex.Message}");
                }
                finally
                {
                    IsWorking = false;
                }

            });
        }
        /// <summary>
        /// Open the Selected report from the list
        /// </summary>
        private void OpenReport()
        {
            try
            {
                // SelectedReport is read once, so a selection change during the call does not
                // alter the id that is used.
                var lbSel = SelectedReport;
                if (lbSel is long)
                {
                    var rpId = (long)lbSel;
                    // Sent as a DisplayReportArea message on a worker thread, so opening from the
                    // list and from a message follow the same path.
                    Task.Run(() =>
                    {
                        // OnMvpMsgreceived dispatches its own UI work, so calling it from this
                        // worker task is fine.
                        OnMvpMsgreceived(Messages.DisplayReportArea, rpId);
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} error : {ex.Message}");
            }
        }
        private void RenameReport()
        {
            try
            {
                var lbSel = SelectedReport;
                if (lbSel is long)
                {
                    var rpId = (long)lbSel;
                    var rp = ReportCollection.FirstOrDefault(x => x.ReportId == rpId);
                    if (rp != null)
                    {
                        // The new name is sent only if the dialog succeeded and the name isn't
                        // blank and differs from the current one.
                        var newReportName = View?.RenameReport(rp);
                        var reportName = newReportName.Value;
                        if (newReportName.IsSuccess && !string.IsNullOrWhiteSpace(reportName) && reportName != rp.ReportName)
                            _srvReport.AskRenameReport(rp.ReportId, reportName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} error : {ex.Message}");
            }
        }
        private void DeleteReport()
        {
            try
            {
                var lbSel = SelectedReport;
                if (lbSel is long)
                {
                    var rpId = (long)lbSel;
                    var msgCallBack = false;
                    // The callback result is read right after the call, so the delete only happens
                    // if the confirmation runs the callback before returning.
                    View?.ShowConfirmationMessage("Delete this report ?", (bOk) =>
                    {
                        msgCallBack = bOk;
                    }, DialogButtonType.YesNo, "Confirm Delete Report", null);
                    if (msgCallBack)
                        _srvReport.AskDeleteReport(rpId);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} error : {ex.Message}");
            }
        }
        /// <summary>
        /// Export and global car selection are left entirely to the view. The presenter only
        /// enables them through the view's own flags in the Can methods.
        /// </summary>
        private void ExportReport()
        {
            try
            {
                View?.ExportReport();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} error : {ex.Message}");
            }
        }
        private void SelectCarsGlobal()
        {
            try
            {
                View?.SelectCarsGlobal();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} error : {ex.Message}");
            }
        }

        /// <summary>
        /// These object-taking overloads adapt the parameterless actions to RelayCommand. The
        /// command parameter is ignored, and the current SelectedReport decides what is acted on.
        /// </summary>
        private void OpenReport(object args)
        {
            OpenReport();
        }
        private bool CanOpenReport(object args)
        {
            // Disabled when the selected report already has an open document.
            return (this.SelectedReport is long) && !View.IsReportOpened((long)this.SelectedReport);
        }
        private void RenameReport(object args)
        {
            RenameReport();
        }
        private bool CanRenameReport(object args)
        {
            // Rename needs a long id, matching what RenameReport itself checks before looking the
            // report up.
            return this.SelectedReport is long;
        }
        private void DeleteReport(object args)
        {
            DeleteReport();
        }
        private bool CanDeleteReport(object args)
        {
            // Unlike rename and open, this only checks for a non-null selection; DeleteReport
            // itself still acts only on a long id.
            return this.SelectedReport != null;
        }
        private void ExportReport(object args)
        {
            ExportReport();
        }
        private bool CanExportReport(object args)
        {
            // Without a view, export and global car selection are both disabled, because the
            // null-coalescing default is false.
            return (View?.HasActiveDocument ?? false);
        }
        private void SelectCarsGlobal(object args)
        {
            SelectCarsGlobal();
        }
        private bool CanSelectCarsGlobal(object args)
        {
            return (View?.CanSelectCarsGlobal ?? false);
        }
        #endregion PRIVATE_METHODS
    }
}
