/*
 * Lets the user build a list of car, session and lap entries for instant speed and then apply it
 * to the instant speed service. Changing the car or session asks the times service for lap times,
 * and the response message fills LapNumbers only if it still matches the current car and session.
 * Two flags work together: _hasDataChanged records user edits to the pickers, and
 * _ignoreDataChanged suppresses that tracking and the lap time request while the code sets the
 * pickers itself. Picking another entry in the list first offers to apply pending edits, then
 * copies that entry into the pickers. Validating writes the local list back to the service, sends
 * an update message and closes the view.
 */
using Atom;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace LorroRix.Client.Presenter;

public class PresenterSelectInstantSpeedCars : PresenterBaseWpf<IViewSelectInstantSpeedCars>, IPresenterSelectInstantSpeedCars
{
    private readonly IServiceContextSelector _srvContextSelector;
    private readonly IServiceCarDriver _srvCarDriver;
    private readonly IServiceEventSession _srvEventSession;
    private readonly IServiceTimes _srvLaptime;
    private readonly IServiceInstantSpeed _srvInstantSpeed;
    private readonly ObservableCollection<SelectedInstantSpeedCarViewModel> _selectedInstantSpeedCars;
    private ICommand _cmdValidateSelection;
    private ICommand _cmdAdd;
    private ICommand _cmdRemove;
    private IEnumerable<LapTime> _laps;
    private SelectedInstantSpeedCarViewModel _currentSelectedInstantSpeedCar;
    private Car _selectedCar;
    private Session _selectedSession;
    private LapTime _selectedLapTime;
    /// <summary>
    /// Set to true only inside try blocks whose finally resets it to false, so an exception cannot
    /// leave tracking switched off.
    /// </summary>
    private bool _ignoreDataChanged; // Flag to temporarily ignore a data change in UI
    private bool _hasDataChanged; // Flag to indicate a data change in UI

    public PresenterSelectInstantSpeedCars(IViewSelectInstantSpeedCars aView, IServiceContextSelector srvContextSelector, IServiceCarDriver srvCarDriver, IServiceEventSession srvEventSession, IServiceTimes srvLaptime, IServiceInstantSpeed srvInstantSpeed)
        : base(aView)
    {
        _srvCarDriver = srvCarDriver;
        _srvContextSelector = srvContextSelector;
        _srvEventSession = srvEventSession;
        _srvLaptime = srvLaptime;
        _srvInstantSpeed = srvInstantSpeed;

        // A separate collection built from the service's items. The service list itself changes
        // only in ConfirmValidateSelection.
        _selectedInstantSpeedCars = new ObservableCollection<SelectedInstantSpeedCarViewModel>(_srvInstantSpeed.SelectedInstantSpeedCars);
        // Needed so OnMvpMsgreceived gets the lap times that AskTelemetryData requests.
        SubscribeMvpMsg(WcfMessages.WcfMsgGetAllLapTimesByCarAndSessionRsp, MsgPriority.Normal);
    }

    /// <summary>
    /// Recomputed on every read and sorted by car number with an alphanumeric comparer. A null
    /// result from the service gives an empty array.
    /// </summary>
    public IEnumerable<Car> Cars => _srvCarDriver.GetAllCars(_srvContextSelector.CurrentEventId)?.OrderBy(c => c.CarNumber, new AlphanumComparator()).ToArray() ?? [];

    public IEnumerable<Session> Sessions => _srvEventSession.GetAllSessionsByEvent(_srvContextSelector.CurrentEventId) ?? [];

    public IEnumerable<LapTime> LapNumbers
    {
        get { return _laps; }
        set
        {
            _laps = value;
            OnPropertyChanged(nameof(LapNumbers));
        }
    }

    public ObservableCollection<SelectedInstantSpeedCarViewModel> SelectedInstantSpeedCars => _selectedInstantSpeedCars;

    public SelectedInstantSpeedCarViewModel CurrentSelectedInstantSpeedCar
    {
        get => _currentSelectedInstantSpeedCar;
        set
        {
            // Pending edits are offered for apply before the current entry changes.
            if (_currentSelectedInstantSpeedCar != value)
            {
                ValidateSelection();
                _currentSelectedInstantSpeedCar = value;
                OnPropertyChanged(nameof(CurrentSelectedInstantSpeedCar));
                if (value != null)
                {
                    // Setting null only clears the current entry and leaves the pickers as they
                    // are.
                    UpdateSelectionDataFromLastSelectedInstantSpeedCar();
                }
            }
        }
    }

    public Car SelectedCar
    {
        get => _selectedCar;
        set
        {
            if (_selectedCar != value)
            {
                // Changes made by the code under _ignoreDataChanged do not count as user edits.
                if (!_ignoreDataChanged)
                {
                    _hasDataChanged = true;
                }

                _selectedCar = value;
                OnPropertyChanged(nameof(SelectedCar));
                if (!_ignoreDataChanged)
                {
                    // The lap list is refreshed later, when the response message arrives.
                    AskTelemetryData();
                }
            }
        }
    }

    public Session SelectedSession
    {
        get => _selectedSession;
        set
        {
            if (_selectedSession != value)
            {
                if (!_ignoreDataChanged)
                {
                    _hasDataChanged = true;
                }

                _selectedSession = value;
                OnPropertyChanged(nameof(SelectedSession));
                if (!_ignoreDataChanged)
                {
                    AskTelemetryData();
                }
            }
        }
    }

    public LapTime SelectedLapNumber
    {
        get => _selectedLapTime;
        set
        {
            if (_selectedLapTime != value)
            {
                // Unlike car and session, a lap change does not request telemetry, because the
                // laps already belong to the chosen car and session.
                if (!_ignoreDataChanged)
                {
                    _hasDataChanged = true;
                }

                _selectedLapTime = value;
                OnPropertyChanged(nameof(SelectedLapNumber));
            }
        }
    }

    public ICommand CmdValidateSelection => _cmdValidateSelection ?? (_cmdValidateSelection = new RelayCommand(ValidateSelection));

    public ICommand CmdAdd => _cmdAdd ?? (_cmdAdd = new RelayCommand(AskAdd, CanAdd));

    public ICommand CmdRemove => _cmdRemove ?? (_cmdRemove = new RelayCommand(AskRemove, CanRemove));

    /// <summary>
    /// Refresh only drops the pending-edit flag.
    /// </summary>
    public override void Refresh()
    {
        _hasDataChanged = false;
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            if (message == WcfMessages.WcfMsgGetAllLapTimesByCarAndSessionRsp)
            {
                List<LapTime> laps = new();
                // Replies for another car or session, such as a late reply after the user switched
                // cars, are ignored, and LapNumbers is left unchanged.
                if (args is LorroRix.ObjectData.WcfMessages.WcfMsgGetAllLapTimesByCarAndSession.Results results && SelectedCar != null && SelectedSession != null && results != null && results.CarId == SelectedCar.Id && results.SessionId == SelectedSession.Id)
                {
                    if (results.LapTimes != null)
                    {
                        laps.AddRange(results.LapTimes);
                    }

                    // Sorted by lap number, so laps 3, 1, 2 show as 1, 2, 3.
                    LapNumbers = laps?.OrderBy(i => i.LapNumber)?.ToArray() ?? [];
                }
            }
        }
        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - " + exp.Message);
        }
    }

    private void ValidateSelection()
    {
        // Prompts only for real user edits, never while the code is updating the pickers.
        if (_hasDataChanged && !_ignoreDataChanged)
        {
            View.ShowConfirmationMessage("Confirm apply selection", ConfirmValidateSelection, (int)System.Windows.MessageBoxImage.Question, "Confirnation", null);
        }
    }

    /// <summary>
    /// Yes runs AskAdd, whose finally clears the flag. No just discards the pending edit.
    /// </summary>
    private void ConfirmValidateSelection(bool answerTrue)
    {
        if (answerTrue)
        {
            AskAdd();
            return;
        }

        _hasDataChanged = false;
    }

    /// <summary>
    /// Runs from the validate command. It first offers to apply pending edits and clears the flag
    /// either way, then replaces the service list with the local one.
    /// </summary>
    private void ConfirmValidateSelection()
    {
        try
        {
            ValidateSelection();
        }
        finally
        {
            _hasDataChanged = false;
        }

        _srvInstantSpeed.SelectedInstantSpeedCars.Clear();
        foreach (var car in SelectedInstantSpeedCars)
        {
            _srvInstantSpeed.SelectedInstantSpeedCars.Add(car);
        }

        // Tells other presenters that the instant speed selection has changed.
        SendMvpMsg(WcfMessages.WcfMsgUpdateLapTimeInterval, null);
        CloseView();
    }

    private void AskAdd()
    {
        // If any picker is empty, nothing happens and _hasDataChanged stays set.
        if (SelectedCar != null && SelectedSession != null && SelectedLapNumber != null)
        {
            // Duplicates are detected on the combination of car id, session id and lap time id.
            if (SelectedInstantSpeedCars.Any(x => x.CarId == SelectedCar.Id && x.SessionId == SelectedSession.Id && x.LapTimeId == SelectedLapNumber.Id))
            {
                View.DisplayMessage("ERR", "This selection already exists", ViewMessageType.Warning);
                return;
            }

            try
            {
                SelectedInstantSpeedCarViewModel newSelected = new() { CarId = SelectedCar.Id, LapNumber = SelectedLapNumber.LapNumber, SessionId = SelectedSession.Id, LapTimeId = SelectedLapNumber.Id, Name = $"{SelectedCar.CarNumber} - {SelectedSession.Name} - {SelectedLapNumber.LapNumber} - {SelectedLapNumber.Laptime.DoubleToFormatedTimespan()}" };
                // The entry is kept only if the service reports it can compute instant speed for
                // it. Otherwise a warning is shown.
                if (_srvInstantSpeed.CanComputeInstantSpeed(newSelected))
                {
                    // When an entry is selected, the user chooses between overwriting it (yes) and
                    // adding a new entry (no) in ConfirmReplaceSelected.
                    if (CurrentSelectedInstantSpeedCar != null)
                    {
                        View.ShowConfirmationMessage("Save or abort the current data?", ConfirmReplaceSelected, (int)System.Windows.MessageBoxImage.Question, "Confirnation", null);
                    }
                    else
                    {
                        AddSelection();
                    }
                }
                else
                {
                    View.DisplayMessage("ERR", $"Not telemetry data found for {newSelected.Name}", ViewMessageType.Warning);
                }
            }
            finally
            {
                // Cleared whether the entry was added, rejected or left to the confirmation
                // callback.
                _hasDataChanged = false;
            }
        }
    }

    private void ConfirmReplaceSelected(bool answerTrue)
    {
        if (answerTrue)
        {
            if (CurrentSelectedInstantSpeedCar != null)
            {
                try
                {
                    _ignoreDataChanged = true;
                    CurrentSelectedInstantSpeedCar.CarId = SelectedCar.Id;
                    CurrentSelectedInstantSpeedCar.SessionId = SelectedSession.Id;
                    CurrentSelectedInstantSpeedCar.LapNumber = SelectedLapNumber.LapNumber;
                    CurrentSelectedInstantSpeedCar.LapTimeId = SelectedLapNumber.Id;
                    // Same name format as in AskAdd and AddSelection: car number, session name,
                    // lap number and formatted lap time, joined by " - ".
                    CurrentSelectedInstantSpeedCar.Name = $"{SelectedCar.CarNumber} - {SelectedSession.Name} - {SelectedLapNumber.LapNumber} - {SelectedLapNumber.Laptime.DoubleToFormatedTimespan()}";
                }
                finally
                {
                    _ignoreDataChanged = false;
                }
            }
        }
        else
        {
            AddSelection();
        }
    }

    private void AddSelection()
    {
        // Reads all three pickers without null checks. The callers reach this only after AskAdd
        // has checked them.
        SelectedInstantSpeedCarViewModel add = new() { CarId = SelectedCar.Id, SessionId = SelectedSession.Id, LapNumber = SelectedLapNumber.LapNumber, LapTimeId = SelectedLapNumber.Id, Name = $"{SelectedCar.CarNumber} - {SelectedSession.Name} - {SelectedLapNumber.LapNumber} - {SelectedLapNumber.Laptime.DoubleToFormatedTimespan()}" };
        SelectedInstantSpeedCars.Add(add);
        try
        {
            _ignoreDataChanged = true;
            // With _ignoreDataChanged set, the ValidateSelection call inside the setter does not
            // prompt.
            CurrentSelectedInstantSpeedCar = null;
        }
        finally
        {
            _ignoreDataChanged = false;
        }
    }

    /// <summary>
    /// Copies the current entry into the pickers. The car and session come from the managers by id.
    /// The suppression flag keeps the setters from marking edits or sending their own request, and
    /// a single request is sent if either picker changed.
    /// </summary>
    private void UpdateSelectionDataFromLastSelectedInstantSpeedCar()
    {
        if (CurrentSelectedInstantSpeedCar != null)
        {
            try
            {
                _ignoreDataChanged = true;
                bool hasUpdate = false;
                Car car = SelectedCar;
                Car fromCurrent = _srvCarDriver.CarMng.GetValue(CurrentSelectedInstantSpeedCar.CarId);
                if (car != fromCurrent)
                {
                    SelectedCar = fromCurrent;
                    hasUpdate = true;
                }

                Session session = SelectedSession;
                Session sessionFromCurrent = _srvEventSession.SessionMng.GetValue(CurrentSelectedInstantSpeedCar.SessionId);
                if (session != sessionFromCurrent)
                {
                    SelectedSession = sessionFromCurrent;
                    hasUpdate = true;
                }

                if (hasUpdate)
                {
                    AskTelemetryData();
                }

                // The lap is looked up among the laps loaded at this moment. If the matching lap
                // is not there, the lap picker keeps its value.
                if (_laps != null)
                {
                    LapTime lap = _laps.FirstOrDefault(x => x.Id == CurrentSelectedInstantSpeedCar.LapTimeId);
                    if (lap != null)
                    {
                        SelectedLapNumber = lap;
                    }
                }
            }
            finally
            {
                _ignoreDataChanged = false;
            }
        }
    }

    private void AskTelemetryData()
    {
        // Needs both car and session, so setting only one of them sends nothing.
        if (SelectedSession != null && SelectedCar != null)
        {
            _srvLaptime.AskAllLapTimesByCarAndSession(SelectedCar.Id, SelectedSession.Id, true);
        }
    }

    private void Remove()
    {
        if (CurrentSelectedInstantSpeedCar != null)
        {
            SelectedInstantSpeedCars.Remove(CurrentSelectedInstantSpeedCar);
            try
            {
                _ignoreDataChanged = true;
                CurrentSelectedInstantSpeedCar = null;
            }
            finally
            {
                _ignoreDataChanged = false;
            }

            // Removing an entry drops any pending edit.
            _hasDataChanged = false;
        }
    }

    private void ValidateSelection(object obj)
    {
        ConfirmValidateSelection();
    }

    private void AskAdd(object obj)
    {
        AskAdd();
    }

    private bool CanAdd(object obj)
    {
        // Same precondition that AskAdd checks.
        return SelectedCar != null && SelectedSession != null && SelectedLapNumber != null;
    }

    private void AskRemove(object obj)
    {
        Remove();
    }

    private bool CanRemove(object obj)
    {
        return CurrentSelectedInstantSpeedCar != null;
    }
}
