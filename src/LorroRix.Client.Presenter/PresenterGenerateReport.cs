/*
 * Loads the views that can be exported into a report, lets the user generate a report from them
 * and saves the result. When the view is ready, a background task scans every presenter known to
 * the view manager. Each view implementing IExportableView is added both to the selection list, so
 * all start selected, and to the bound item collection. Generating builds the report bytes on a
 * pool thread and passes them to the report service to save. The bytes are then written to the
 * local Reports folder, the view opens that folder and the window closes. IsWorking and
 * WaitMessage carry the busy state for both background phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.ObjectData;

namespace LorroRix.Client.Presenter;

/// <summary>
/// Présenteur de la fenêtre de génération de rapport
/// </summary>
public class PresenterGenerateReport
    : PresenterBaseWpf<IViewGenerateReport>, IPresenterGenerateReport
{
    private readonly IServiceReport _srvReport;
    private readonly IServiceEventSession _srvEventSession;
    private readonly IServiceContextSelector _srvContext;
    /// <summary>
    /// The setter swaps the whole list, while the loader adds into the current instance without
    /// using the setter.
    /// </summary>
    private List<object> _selectedExportableViews;
    private string _waitMessage;
    /// <summary>
    /// Used as the file name for building and saving, and a blank value disables generation.
    /// </summary>
    private string _reportName = "Summary";
    private ICommand _cmdGenerateReport;
    private ICommand _cmdCancel;
    private readonly CrossThreadObservableCollection<ReportItemViewModel> _exportableViews;

    public PresenterGenerateReport(IViewGenerateReport aView, IServiceReport srvReport, IServiceEventSession srvEventSession,
        IServiceContextSelector srvContext)
        : base(aView)
    {
        this._srvReport = srvReport;
        this._srvEventSession = srvEventSession;
        this._srvContext = srvContext;
        this._selectedExportableViews = new();
        this._exportableViews = new();
    }

    public CrossThreadObservableCollection<ReportItemViewModel> ExportableViews => _exportableViews;

    public string WaitMessage
    {
        get => _waitMessage;
        set { _waitMessage = value; OnPropertyChanged(nameof(WaitMessage)); }
    }

    public List<object> SelectedExportableViews
    {
        get => _selectedExportableViews;
        set { _selectedExportableViews = value; OnPropertyChanged(nameof(SelectedExportableViews)); }
    }

    public string ReportName
    {
        get => _reportName;
        set { _reportName = value; OnPropertyChanged(nameof(ReportName)); }
    }

    /// <summary>
    /// Both commands are created on first access and the same instance is returned afterwards.
    /// </summary>
    public ICommand CmdGenerateReport { get => _cmdGenerateReport ??= new RelayCommand(ExecuteGenerateReport, CanGenerateReport); }

    public ICommand CmdCancel { get => _cmdCancel ??= new RelayCommand(ExecuteCancel); }

    public override void OnViewReady()
    {
        try
        {
            // The task is not awaited, so this catch only sees failures while starting it; errors
            // inside loading are logged by LoadExportableViews itself.
            this.StartLoadingExportableViews();
        }
        catch (Exception ex)
        {
            this.Logger.Warn($"{this.GetType().Name} : {ex.Message}");
        }
    }

    public ReportGeneralInfosViewModel GetGeneralInfos()
    {
        // If the current event or session is not found, its name stays null and the session date
        // falls back to the local current time.
        Event evt = this._srvEventSession.EventMng.GetValue(this._srvContext.CurrentEventId);
        Session session = this._srvEventSession.SessionMng.GetValue(this._srvContext.CurrentSessionId);
        return new()
        {
            EventName = evt?.Name,
            SessionName = session?.Name,
            SessionDateLocale = session?.DateSessionLocalTime ?? DateTime.Now
        };
    }

    private void StartLoadingExportableViews()
    {
        Task.Run(this.LoadExportableViews);
    }

    /// <summary>
    /// Nothing awaits this async void method, so every exception must be caught here or it would
    /// escape the command.
    /// </summary>
    private async void GenerateAndSaveReport()
    {
        try
        {
            byte[] bytes = await Task.Run(this.BuildReport);
            // Null covers an empty selection, a null result from the view, or a failure already
            // reported by BuildReport, which then also shows the "no file" message below.
            if (bytes != null)
            {
                var result = this._srvReport.AskSaveReport(0, this._reportName, bytes);
                if (result.IsFailure)
                {
                    this.View.DisplayMessage(
                       MsgBoxTitle.EMPTY_SELECTION_ERROR_TITLE,
                       result.ErrorMsg,
                       ViewMessageType.Error);
                }
                else
                {
                    // The saved report is also written to the local reports folder, which the view
                    // opens with the file selected.
                    string file = PathTools.GetApplicationLocalAppDataPath(System.IO.Path.Combine("Reports", result.Value.ReportName + ".repx"));
                    // The file name comes from the name returned by the save service, not from
                    // _reportName, and an existing file is overwritten.
                    System.IO.File.WriteAllBytes(file, bytes);
                    // Queued on the dispatcher without waiting, so CloseView runs before the
                    // folder is necessarily opened.
                    _ = this.View.ViewDispatcher.InvokeAsync(() =>
                    { this.View.OpenFolderAndSelectFile(System.IO.Path.GetDirectoryName(file), System.IO.Path.GetFileName(file));}).Task?.ConfigureAwait(false);
                    this.CloseView();
                }
            }
            else
            {
                this.View?.DisplayMessage(
                    MsgBoxTitle.EMPTY_SELECTION_ERROR_TITLE,
                    "Aucun fichier n'a été généré",
                    ViewMessageType.Error);
            }
        }
        catch (Exception ex)
        {
            this.Logger.Warn($"{GetType().Name} : {ex.Message}");
            this.View?.DisplayMessage(
                    MsgBoxTitle.EMPTY_SELECTION_ERROR_TITLE,
                    "Une erreur est survenue lors de la génération du document : " + ex.Message,
                    ViewMessageType.Error);
        }
    }

    private void ExecuteGenerateReport(object _)
    {
        this.GenerateAndSaveReport();
    }

    private bool CanGenerateReport(object _)
    {
        // For example, a name of "   " or an empty selection disables the command.
        return !EnumerableTools.IsNullOrEmpty(this.SelectedExportableViews) && !string.IsNullOrWhiteSpace(_reportName);
    }

    private void ExecuteCancel(object _)
    {
        this.CloseView();
    }

    private void LoadExportableViews()
    {
        try
        {
            this.IsWorking = true;
            this.WaitMessage = "Chargement en cours...";
            var oPresenters = base.ViewManager.GetAllPresenter();
            // The early return still passes through the finally block, so IsWorking is reset.
            if (EnumerableTools.IsNullOrEmpty(oPresenters))
            {
                return;
            }

            try
            {
                // Notifications are batched, and EndUpdate sits in finally so the collection
                // leaves update mode even if adding fails.
                this.ExportableViews.BeginUpdate();
                foreach (IPresenter oPresenter in oPresenters)
                {
                    if (oPresenter.ViewInterface is IExportableView)
                    {
                        // The raw view goes into the selection, which is what BuildReport later
                        // casts to IExportableView.
                        this.SelectedExportableViews.Add(oPresenter.ViewInterface);
                        // Each item is added synchronously on the view's dispatcher thread before
                        // the loop continues.
                        this.View.ViewDispatcher.Invoke(() =>
                        {
                            this.ExportableViews.Add(new()
                            {
                                ViewInstance = (IViewBaseWpf)oPresenter.ViewInterface
                            });
                        });
                    }
                }
            }
            finally
            {
                this.ExportableViews.EndUpdate(true);
            }

            // Items were added to the existing list without the setter, so the change is announced
            // once here.
            View.ViewDispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(SelectedExportableViews));
            });
        }
        catch (Exception ex)
        {
            this.Logger.Warn($"{this.GetType().Name} async iVLF : {ex.Message}");
        }
        finally
        {
            this.IsWorking = false;
        }
    }

    private byte[] BuildReport()
    {
        try
        {
            this.IsWorking = true;
            this.WaitMessage = "Génération en cours...";
            // Returning null makes the caller show the "no file generated" message.
            if (EnumerableTools.IsNullOrEmpty(_selectedExportableViews))
            {
                return null;
            }

            // Only IExportableView instances were added by the loader, so the cast holds for them;
            // a null View yields null.
            return View?.SelectAndGenerateReport(this._selectedExportableViews.Cast<IExportableView>(), this.GetGeneralInfos(), this._reportName);
        }
        catch (Exception ex)
        {
            this.Logger.Warn($"{this.GetType().Name} : {ex.Message}");
            this.View?.DisplayMessage(
                MsgBoxTitle.EMPTY_SELECTION_ERROR_TITLE,
                "Une erreur est survenue lors de la génération du document : " + ex.Message,
                ViewMessageType.Error);
            return null;
        }
        finally
        {
            this.IsWorking = false;
        }
    }
}
