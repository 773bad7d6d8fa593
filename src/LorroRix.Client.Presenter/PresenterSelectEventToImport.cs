/*
 * Shows the events stored in a database file and lets an admin pick one to import. Before the view
 * loads, the file path is restored from the persisted view options. Events are loaded when the
 * view is ready and again after the file dialog call, and each load replaces EventList with view
 * models built from the event session service's result. Import passes the selected id, unboxed as
 * long, and the trimmed path to the event session service, then closes the view.
 */
using Atom;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace LorroRix.Client.Presenter;

public class PresenterSelectEventToImport : PresenterBaseWpf<IViewSelectEventToImport>
{
    private readonly IServiceEventSession _srvEventSession;
    private readonly IServiceClientConfig _srvClientConfig;
    private readonly IServiceRpcClient _srvClient;
    private ICommand _cmdImport;
    private ICommand _cmdSelectDbFile;
    /// <summary>
    /// Read by DoLoadEvents and DoImport through DbFilePath. BeforeLoadViewOptions writes this
    /// field directly.
    /// </summary>
    private string _DbFilePath;
    private object _selectedEventId;
    private IEnumerable<EventViewModel> _eventList;

    public PresenterSelectEventToImport(IViewSelectEventToImport aView, IServiceEventSession srvEventSession, IServiceClientConfig srvClientConfig, IServiceRpcClient srvClient)
        : base(aView)
    {
        EventList = new List<EventViewModel>();
        _srvEventSession = srvEventSession;
        _srvClientConfig = srvClientConfig;
        _srvClient = srvClient;
    }

    public string DbFilePath
    {
        get { return _DbFilePath; }
        set
        {
            _DbFilePath = value;
            OnPropertyChanged(nameof(DbFilePath));
        }
    }

    public object SelectedEventId
    {
        get { return _selectedEventId; }
        set
        {
            _selectedEventId = value;
            OnPropertyChanged(nameof(SelectedEventId));
        }
    }

    public IEnumerable<EventViewModel> EventList
    {
        get { return _eventList; }
        set { _eventList = value; }
    }

    public ICommand CmdImport => _cmdImport ?? (_cmdImport = new RelayCommand(DoImport, CanImport));

    public ICommand CmdSelectDbFile => _cmdSelectDbFile ?? (_cmdSelectDbFile = new RelayCommand(DoSelectDbFile, CanSelectDbFile));

    public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
    {
        try
        {
            if (persistenceData is SelectEventToImportPersistenceData aPersitenceData)
            {
                // Writing the backing field raises no property change. OnViewReady later reads
                // this value when it loads events.
                _DbFilePath = aPersitenceData.DbFilePath;
            }
        }
        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - " + exp.Message);
        }
    }

    public override void OnViewReady()
    {
        DoLoadEvents();
    }

    private void DoLoadEvents()
    {
        try
        {
            // With an empty path nothing is loaded, and EventList keeps its previous value, which
            // starts as the empty list set in the constructor.
            if (!string.IsNullOrEmpty(DbFilePath))
            {
                var lst = new List<EventViewModel>();

                var getEvent = _srvEventSession.AskLoadEventsFromDbFile(DbFilePath.Trim());
                if (getEvent.IsFailure)
                {
                    // The list is still replaced by the empty lst below, so events shown from an
                    // earlier file are cleared after a failed load.
                    View.DisplayMessage("ERR", getEvent.ErrorMsg, ViewMessageType.Warning);
                }
                else
                {
                    if (!getEvent.Value.IsNullOrEmpty())
                    {
                        foreach (var evt in getEvent.Value)
                        {
                            lst.Add(new EventViewModel(evt, null));
                        }
                    }
                }

                EventList = lst;
                // The EventList setter raises no notification, so the change is announced here.
                OnPropertyChanged(nameof(EventList));
            }
        }

        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - " + exp.Message);
        }
    }

    private void DoImport()
    {
        try
        {
            if (!string.IsNullOrEmpty(DbFilePath))
            {
                // The unbox throws if SelectedEventId is not a boxed long, and the catch below
                // only logs it. CanImport blocks that case when import runs through the command.
                _srvEventSession.AskImportEvent((long)SelectedEventId, DbFilePath.Trim());
                CloseView();
            }
        }
        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - " + exp.Message);
        }
    }

    private void DoImport(object obj)
    {
        DoImport();
    }

    private bool CanImport(object obj)
    {
        // A boxed int, or a long of 0 or less, fails here and disables the command, for example id
        // 0.
        return _srvClient.UserLevel is MvpUserLevel.Admin &&
               SelectedEventId != null && SelectedEventId is long id && id > 0 && !string.IsNullOrEmpty(DbFilePath);
    }

    private void DoSelectDbFile(object obj)
    {
        string defaultFolderPath = PathTools.GetApplicationLocalAppDataPath(ClientVariableNames.DATA_FOLDER, false);
        View.ShowSelectDbFileDialog(defaultFolderPath);
        // Reloads so the list matches whatever path is set once the dialog call returns.
        DoLoadEvents();
    }

    private bool CanSelectDbFile(object obj)
    {
        return _srvClient.UserLevel is MvpUserLevel.Admin;
    }
}
