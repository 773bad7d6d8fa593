/*
 * Drives a dialog that edits one recorded lap of a car: its used flag, comment and driver, the
 * car's retired state, and whether a pit stop with its duration and tyre change belongs to this
 * lap. Refresh resolves the lap from the view parameter, and LoadLap fills the bindable properties
 * while _isLoading keeps those assignments from counting as edits; the _initial* fields keep the
 * loaded pit and driver state. Save compares the edited state with that snapshot and uses
 * ComputePitLaps to place the pit's in and out laps and their race times. It then sends writable
 * copies of lap times and in/out records to the times service. When in/out records are sent, the
 * view stays open until the matching result message reaches OnMvpMsgreceived, which closes it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.Presenter
{
    public class PresenterEditLap : PresenterBaseWpf<IViewEditLap>, IPresenterEditLap
    {
        private readonly IServiceRpcClient _srvClient;
        private readonly IServiceContextSelector _srvCtxSelector;
        private readonly IServiceTimes _srvTimes;
        private readonly IServiceCarDriver _srvCarDriver;
        private readonly IServiceTrack _srvTrack;
        /// <summary>
        /// Driver choices for the car of the loaded lap, exposed as Drivers and refilled by
        /// LoadLap; each pair holds a driver id and name.
        /// </summary>
        private readonly ObservableCollection<PairStringKey<long>> _drivers;
        private bool _hasChanges;
        /// <summary>
        /// Set only while LoadLap runs; it stops SetModified from flagging changes and stops the
        /// DriverId setter from forcing a tyre change while stored values are filled in.
        /// </summary>
        private bool _isLoading;
        private LapTime? _currentLap;
        /// <summary>
        /// _initialIsPit, _initialPitTime, _initialIsTyreChanged and _initialDriverId hold the
        /// state found by LoadLap; Save, ValidatePitTimes and ComputePitLaps compare the edited
        /// values against them to decide what to write.
        /// </summary>
        private bool _initialIsPit;
        private TimeSpan _initialPitTime;
        private bool _initialIsTyreChanged;
        private long? _initialDriverId;
        private bool _isUsed;
        private bool _isRetired;
        private bool _isPit;
        private bool _isTyreChanged;
        private TimeSpan _pitTime;
        private long? _driverId;
        private string? _comment;
        private ICommand? _cmdSave;
        private ICommand? _cmdCancel;

        /// <summary>
        /// Subscribes to the result messages of the three times-service requests Save can issue, so
        /// OnMvpMsgreceived can close the dialog once the results arrive.
        /// </summary>
        public PresenterEditLap(IViewEditLap aView, IServiceRpcClient srvClient, IServiceContextSelector srvCtxSelector, IServiceTimes srvTimes, IServiceCarDriver srvCarDriver, IServiceTrack srvTrack) : base(aView)
        {
            _drivers = new ObservableCollection<PairStringKey<long>>();
            _srvClient = srvClient;
            _srvCtxSelector = srvCtxSelector;
            _srvTimes = srvTimes;
            _srvCarDriver = srvCarDriver;
            _srvTrack = srvTrack;

            SubscribeMvpMsg(Messages.WcfMsgSetLapTimes_Results, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.WcfMsgSetInOutTimes_Results, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.WcfMsgDeleteInOutTimes_Results, MsgPriority.Normal);
        }

        public bool HasChanges
        {
            get => _hasChanges;
            set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    OnPropertyChanged(nameof(HasChanges));
                }
            }
        }
        public LapTime? CurrentLap
        {
            get => _currentLap;
            set
            {
                // IsDriverEnabled reads CurrentLap, so its binding is refreshed along with the
                // lap.
                if (_currentLap != value)
                {
                    _currentLap = value;
                    OnPropertyChanged(nameof(CurrentLap));
                    OnPropertyChanged(nameof(IsDriverEnabled));
                }
            }
        }
        /// <summary>
        /// The editable setters share one pattern: they notify only on a real value change and then
        /// call SetModified, which marks HasChanges unless LoadLap is running.
        /// </summary>
        public bool IsUsed
        {
            get => _isUsed;
            set
            {
                if (_isUsed != value)
                {
                    _isUsed = value;
                    OnPropertyChanged(nameof(IsUsed));
                    SetModified();
                }
            }
        }
        public bool IsRetired
        {
            get => _isRetired;
            set
            {
                if (_isRetired != value)
                {
                    _isRetired = value;
                    OnPropertyChanged(nameof(IsRetired));
                    SetModified();
                }
            }
        }
        public bool IsPit
        {
            get => _isPit;
            set
            {
                if (_isPit != value)
                {
                    _isPit = value;
                    OnPropertyChanged(nameof(IsPit));
                    // IsDriverEnabled depends on IsPit, so its binding is refreshed too.
                    OnPropertyChanged(nameof(IsDriverEnabled));
                    SetModified();
                }
            }
        }
        public bool IsTyreChanged
        {
            get => _isTyreChanged;
            set
            {
                if (_isTyreChanged != value)
                {
                    _isTyreChanged = value;
                    OnPropertyChanged(nameof(IsTyreChanged));
                    // TyreChangedText reads IsTyreChangeManual, which depends on _isTyreChanged.
                    OnPropertyChanged(nameof(TyreChangedText));
                    SetModified();
                }
            }
        }
        public TimeSpan PitTime
        {
            get => _pitTime;
            set
            {
                if (_pitTime != value)
                {
                    _pitTime = value;
                    OnPropertyChanged(nameof(PitTime));
                    SetModified();
                }
            }
        }
        public long? DriverId
        {
            get => _driverId;
            set
            {
                if (_driverId != value)
                {
                    _driverId = value;
                    OnPropertyChanged(nameof(DriverId));
                    SetModified();

                    // Only a user edit of the driver applies this rule: when the lap's tyre change
                    // is not marked manual, a new driver implies a tyre change. Example:
                    // IsManualTyreChange is false and the driver switches, so IsTyreChanged
                    // becomes true, and its setter also marks HasChanges.
                    if (!_isLoading && _currentLap != null)
                    {
                        if (!_currentLap.IsManualTyreChange)
                        {
                            IsTyreChanged = true;
                        }

                        // Raised even when the manual flag blocks the automatic change, because
                        // IsTyreChangeManual compares the chosen driver with the previous stint
                        // and the text depends on it.
                        OnPropertyChanged(nameof(TyreChangedText));
                    }
                }
            }
        }
        public string? Comment
        {
            get => _comment;
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged(nameof(Comment));
                    SetModified();
                }
            }
        }

        public ObservableCollection<PairStringKey<long>> Drivers => _drivers;

        public string TyreChangedText
        {
            get
            {
                // The lifted comparison is false when no lap is loaded, so both lap 1 and a
                // missing lap add an empty suffix; only laps after the first call
                // IsTyreChangeManual.
                var s = _currentLap?.LapNumber > 1
                    ? (IsTyreChangeManual()
                        ? "Next lap stint"
                        : "Next lap stint")
                    : string.Empty;

                return "This lap stint" + s;
            }
        }

        /// <summary>
        /// The driver can be chosen only when the lap carries a pit stop or is the first lap; with
        /// IsPit false and no lap loaded the result is false.
        /// </summary>
        public bool IsDriverEnabled => IsPit || CurrentLap != null && CurrentLap.LapNumber == 1;

        /// <summary>
        /// Commands are created on first access and then reused; their CanExecute predicates read
        /// _hasChanges and IsWorking.
        /// </summary>
        public ICommand CmdSave => _cmdSave ??= new RelayCommand(ExecuteSave, CanExecuteSave);

        public ICommand CmdCancel => _cmdCancel ??= new RelayCommand(ExecuteCancel, CanExecuteCancel);

        /// <summary>
        /// Param must be a LaptimeViewModel whose car, session and lap number match a stored lap;
        /// otherwise the dialog closes at once. The lap is assigned to the field rather than to
        /// CurrentLap, so the setter's notifications do not fire, and IsDriverEnabled and
        /// TyreChangedText are raised explicitly after LoadLap has set the pit state they read.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            if (Param == null)
            {
                CloseView();
                return;
            }

            if (Param is not LaptimeViewModel lap)
            {
                CloseView();
                return;
            }

            _currentLap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(lap.CarId, lap.SessionId, lap.LapNumber);
            if (_currentLap == null)
            {
                CloseView();
                return;
            }

            LoadLap();
            OnPropertyChanged(nameof(IsDriverEnabled));
            OnPropertyChanged(nameof(TyreChangedText));
        }

        /// <summary>
        /// Handles the results of the three requests subscribed in the constructor; a result with
        /// an empty payload is ignored. Only a result carrying this client's InstanceId while a
        /// save is pending ends the save, and any exception is logged and not rethrown.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object? args)
        {
            try
            {
                if (message == Messages.WcfMsgSetLapTimes_Results ||
                    message == Messages.WcfMsgSetInOutTimes_Results ||
                    message == Messages.WcfMsgDeleteInOutTimes_Results)
                {
                    // With no lap loaded there is nothing to complete, so the pending state is
                    // simply cleared.
                    if (_currentLap == null)
                    {
                        IsWorking = false;
                        return;
                    }

                    // An argument of any other type leaves this as Guid.Empty.
                    var instanceId = Guid.Empty;

                    if (args is WcfMsgSetLapTimes.Results lapTimesResults)
                    {
                        instanceId = lapTimesResults.InstanceId;
                        if (lapTimesResults.LapTimes.IsNullOrEmpty())
                        {
                            return;
                        }
                    }
                    else if (args is WcfMsgSetInOutTimes.Results setInOutResults)
                    {
                        instanceId = setInOutResults.InstanceId;
                        if (setInOutResults.InOutTimes.IsNullOrEmpty())
                        {
                            return;
                        }
                    }
                    else if (args is WcfMsgDeleteInOutTimes.Results deleteInOutResults)
                    {
                        instanceId = deleteInOutResults.InstanceId;
                        if (deleteInOutResults.InOutTimes.IsNullOrEmpty())
                        {
                            return;
                        }
                    }

                    // Results with another InstanceId leave this dialog open. HasChanges is
                    // cleared before closing so CloseView asks no confirmation, and the close is
                    // queued on the view's dispatcher.
                    if (instanceId == _srvClient.InstanceId && IsWorking)
                    {
                        HasChanges = false;
                        IsWorking = false;

                        View.ViewDispatcher.BeginInvoke(() =>
                        {
                            CloseView();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("OnMvpMsgreceived: " + ex.Message);
            }
        }

        /// <summary>
        /// With pending edits the user is asked to confirm; a false answer in the callback sets
        /// close, and close being set returns before the base close and before
        /// MsgObjLapEditorViewClosed is sent.
        /// </summary>
        public override void CloseView()
        {
            var close = false;

            if (_hasChanges)
            {
                View.ShowConfirmationMessage("It may have changes, are you sure you want to close ?", r =>
                {
                    if (!r)
                    {
                        close = true;
                    }
                }, ViewConfirmationMsgButton.YesNoCancel);
            }

            if (close) return;

            base.CloseView();
            // Sent only after the base close has run.
            SendMvpMsg(PresenterMsg.MsgObjLapEditorViewClosed, null);
        }

        /// <summary>
        /// Fills the editable state from stored data with _isLoading set, so none of the setters it
        /// calls counts as a user edit; the finally block clears the flag even when a lookup
        /// throws, and errors are only logged.
        /// </summary>
        private void LoadLap()
        {
            try
            {
                _isLoading = true;

                int lap;

                // The car may be missing; the pit position then keeps the default set below, and
                // the title shows no car number.
                var car = this._srvCarDriver.CarMng.GetValue(this._currentLap.CarId);
                var inouttimes = this._srvTimes.GetAllInOutTimesByCarAndSession(this._currentLap.CarId, this._currentLap.SessionId, false);
                var drivers = this._srvCarDriver.DriverMng.GetAllDriversByCar(this._currentLap.CarId);

                // Cleared before refilling so a repeated Refresh does not duplicate drivers.
                this._drivers.Clear();
                if (drivers != null)
                {
                    foreach (var d in drivers)
                    {
                        this._drivers.Add(new PairStringKey<long>(d.Id, d.Name));
                    }
                }

                View.SetTitle($"Lap #{this._currentLap.LapNumber} of car #{car?.CarNumber}");
                IsUsed = this._currentLap.IsUsed;
                // The service result is compared with zero; any positive value means retired.
                IsRetired = this._srvTimes.IsCarRetired(this._currentLap.CarId, this._currentLap.SessionId, false) > 0;
                Comment = this._currentLap?.Comment;

                var pitPos = CarPitStopPosition.IN_PIT_FL_OUT;
                if (car != null)
                {
                    pitPos = car.PitPosition;
                }

                lap = this._currentLap.LapNumber;
                // True when any in/out record exists for the lap before this one.
                var hasInOutTime = inouttimes != null && inouttimes.Any(c => c.LapNumber == this._currentLap.LapNumber - 1);

                // Chooses the lap that holds this lap's in/out record. Every position except None
                // moves one lap forward when the previous lap has a record: lap 10 with a record
                // on lap 9 looks at lap 11, while lap 10 without one looks at lap 10. With None
                // the record is looked up on this lap.
                switch (pitPos)
                {
                    case CarPitStopPosition.None:
                        lap = this._currentLap.LapNumber;
                        break;
                    case CarPitStopPosition.IN_FL_PIT_OUT:
                        lap = hasInOutTime ? this._currentLap.LapNumber + 1 : this._currentLap.LapNumber;
                        break;
                    case CarPitStopPosition.IN_PIT_FL_OUT:
                        lap = hasInOutTime ? this._currentLap.LapNumber + 1 : this._currentLap.LapNumber;
                        break;
                    default:
                        lap = hasInOutTime ? this._currentLap.LapNumber + 1 : this._currentLap.LapNumber;
                        break;
                }

                // The first record of any type on that lap counts as a pit; its InOut_Time is read
                // as milliseconds for PitTime.
                var inOutTime = inouttimes != null ? inouttimes.FirstOrDefault(c => c.LapNumber == lap) : null;
                if (inOutTime != null)
                {
                    IsPit = true;
                    this._initialIsPit = true;
                    PitTime = TimeSpan.FromMilliseconds(inOutTime.InOut_Time);
                    this._initialPitTime = PitTime;

                    var pitLaps = ComputePitLaps();
                    // When in and out lap are the same lap, the previous stint ends on the lap
                    // before; otherwise it ends on the in lap. Example: in 10 and out 11 give 10,
                    // while in 10 and out 10 give 9.
                    var prevStintLapNumber = pitLaps.Item1 == pitLaps.Item2 ? pitLaps.Item1 - 1 : pitLaps.Item1;
                    var prevLap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(_currentLap.CarId, _currentLap.SessionId, prevStintLapNumber);
                    var outLap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(_currentLap.CarId, _currentLap.SessionId, pitLaps.Item2);

                    // The stint after the pit uses the out lap's driver; when that lap is missing,
                    // the edited lap's own driver is used.
                    DriverId = outLap?.DriverId ?? _currentLap.DriverId;

                    if (prevLap != null && outLap != null)
                    {
                        // A manual flag on the out lap keeps its stored tyre value; otherwise a
                        // tyre change is inferred when the driver differs between the previous
                        // stint and the out lap. _driverId already holds the value just assigned.
                        IsTyreChanged = (outLap.IsManualTyreChange && outLap.IsTyreChanged) ||
                                        (!outLap.IsManualTyreChange && (prevLap.DriverId != this._driverId));
                    }

                    // Captured even when the inference is skipped, so Save compares against the
                    // value the user saw.
                    this._initialIsTyreChanged = IsTyreChanged;
                }
                else
                {
                    // No pit record: the lap's own driver is shown, and the pit fields are left as
                    // they are.
                    DriverId = _currentLap.DriverId;
                }

                // Snapshot Save uses to detect a driver edit.
                _initialDriverId = DriverId;
            }
            catch (Exception ex)
            {
                Logger.Error("Refresh: " + ex.Message);
            }
            finally
            {
                this._isLoading = false;
            }
        }

        /// <summary>
        /// Returns true without work when nothing changed, and false when validation fails or the
        /// lap can no longer be found. It marks IsWorking and builds the changed records as
        /// writable copies. It then sends lap times, the retirement state and in/out records; the
        /// view closes here only when no in/out request was sent. Exceptions are logged and clear
        /// IsWorking.
        /// </summary>
        private bool Save()
        {
            try
            {
                if (!HasChanges) return true;

                if (!ValidatePitTimes()) return false;

                IsWorking = true;

                // Edits are made on a writable copy of the freshly read lap, never on the stored
                // object, and only copies are sent.
                var lap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(_currentLap.CarId, _currentLap.SessionId, _currentLap.LapNumber);
                if (lap == null)
                {
                    IsWorking = false;
                    return false;
                }

                lap = lap.CreateWritableCopy<LapTime>();

                var hasChange = false;
                var lapTimes = new List<LapTime>();

                if (lap.IsUsed != IsUsed)
                {
                    lap.IsUsed = IsUsed;
                    hasChange = true;
                }

                if (lap.Comment != Comment)
                {
                    lap.Comment = Comment;
                    hasChange = true;
                }

                var lapNumber = _currentLap.LapNumber;
                var inOutTimes = _srvTimes.GetAllInOutTimesByCarAndSession(_currentLap.CarId, _currentLap.SessionId, false);
                // Pit layout for the edited state: Item1 is the in lap, Item2 the out lap, and
                // Item8 carries the in-time and later-records flags.
                var oldLaps = ComputePitLaps();

                var hasDriverChanged = false;
                var bigUpdate = 0;
                long driverId = 0;
                var isDriverChangeWithoutPit = false;

                // Pit removed on a lap after the first with the driver untouched: when lapBefore's
                // driver differs from the one shown, the following laps take lapBefore's driver.
                // lapBefore is this lap when it holds an IN record, else the lap before.
                if (DriverId == this._initialDriverId && this._initialIsPit != IsPit && !IsPit && lapNumber > 1)
                {
                    var lapBefore = oldLaps.Item8.Item1 ? lapNumber : lapNumber - 1;
                    var newDriver = this._srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(
                            this._currentLap.CarId, this._currentLap.SessionId, lapBefore);

                    if (newDriver != null && newDriver.DriverId != DriverId)
                    {
                        hasDriverChanged = true;
                        bigUpdate = lapBefore;
                        driverId = newDriver.DriverId.GetValueOrDefault();
                        isDriverChangeWithoutPit = true;
                    }
                }

                // A driver edit updates the lap itself on lap 1. With a pit, the new driver goes
                // to the out lap: either this lap when it is the out lap, or a copy of lap Item2
                // added to lapTimes.
                if (DriverId != this._initialDriverId)
                {
                    if (lapNumber == 1)
                    {
                        lap.DriverId = DriverId;
                        hasChange = true;
                    }

                    hasDriverChanged = true;
                    bigUpdate = lapNumber;
                    driverId = DriverId.GetValueOrDefault();
                    // This flag only chooses the wording of the confirmation below.
                    isDriverChangeWithoutPit = !IsPit;

                    if (IsPit)
                    {
                        if (lapNumber == oldLaps.Item2)
                        {
                            lap.DriverId = driverId;
                            hasChange = true;
                        }
                        else
                        {
                            bigUpdate = oldLaps.Item2;
                            var lt = this._srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(this._currentLap.CarId, this._currentLap.SessionId, oldLaps.Item2);
                            if (lt != null)
                            {
                                lt = lt.CreateWritableCopy<LapTime>();
                                lt.DriverId = driverId;
                                lapTimes.Add(lt);
                            }
                        }
                    }
                }

                if (hasDriverChanged)
                {
                    // Later laps start at this lap when records exist at or after it
                    // (Item8.Item2), otherwise at the next lap.
                    var lastLap = oldLaps.Item8.Item2 ? lapNumber : lapNumber + 1;

                    var curMaxLap = inOutTimes != null ? inOutTimes.FirstOrDefault(c => c.LapNumber > 0 && c.TimeType == TimeType.CurrentMaxLapNumber) : null;
                    // Later laps run from lastLap up to the lap in the current-max-lap-number
                    // record; with none, int.MaxValue leaves no upper limit.
                    var maxLap = curMaxLap == null ? int.MaxValue : curMaxLap.LapNumber;

                    var lapTimesAfter = this._srvTimes.GetAllLapTimesByCarAndSession(this._currentLap.CarId, this._currentLap.SessionId, false)?.Where(c => c.LapNumber >= lastLap && c.LapNumber <= maxLap).ToArray();
                    if (!lapTimesAfter.IsNullOrEmpty())
                    {
                        // IsWorking is lowered while the user answers, so CanExecuteSave and
                        // CanExecuteCancel do not report a pending save during the question; it is
                        // raised again afterwards.
                        IsWorking = false;

                        var msg = isDriverChangeWithoutPit
                            ? "Changing driver has side effects on the following laps"
                            : "Changing lap 1 driver has side effects on the following laps";


                        var question = msg + $" {lapTimesAfter.Count()}, continue ?";

                        // Later laps are copied with the new driver only on a true answer; a false
                        // answer leaves them unchanged, but the rest of Save still runs.
                        View.ShowConfirmationMessage(question, r =>
                        {
                            if (!r)
                            {
                                return;
                            }

                            foreach (var lt in lapTimesAfter)
                            {
                                if (lt == null) continue;

                                var lapClone = lt.CreateWritableCopy<LapTime>();
                                lapClone.DriverId = driverId;

                                lapTimes.Add(lapClone);
                            }
                        }, ViewConfirmationMsgButton.YesNoCancel);

                        IsWorking = true;
                    }
                }

                // The edited lap is queued only when one of its own fields changed.
                if (hasChange)
                {
                    lapTimes.Add(lap);
                }

                var inOutTimesToSet = new List<InOutTime>();
                var inOutTimesToDel = new List<long>();

                // In/out records are written only when the pit flag or duration differs from the
                // loaded state.
                if (this._initialIsPit != IsPit || this._initialPitTime != PitTime)
                {
                    if (IsPit)
                    {
                        // Lap 1
                        if (oldLaps.Item1 > 0)
                        {
                            // An existing IN record on Item1 is reused as a writable copy;
                            // otherwise a new one is created.
                            var inout = inOutTimes != null
                                ? inOutTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item1 && c.TimeType == TimeType.IN)
                                : null;

                            if (inout == null)
                            {
                                inout = new InOutTime
                                {
                                    CarId = this._currentLap.CarId,
                                    SessionId = this._currentLap.SessionId,
                                    LapNumber = oldLaps.Item1,
                                    TimeType = TimeType.IN
                                };
                            }
                            else
                            {
                                inout = inout.CreateWritableCopy<InOutTime>();
                            }

                            // Passing and received times move by the same amount as the race time.
                            // Example: base race time 600000, new in race time 580000 and passing
                            // time 1000000 give a passing time of 980000.
                            inout.RaceTime = oldLaps.Item3;
                            inout.PassingTime = oldLaps.Item6 - (long)(oldLaps.Item5 - oldLaps.Item3);
                            inout.ReceivedTime = oldLaps.Item7 - (long)(oldLaps.Item5 - oldLaps.Item3);

                            inOutTimesToSet.Add(inout);
                        }

                        // Lap 2
                        if (oldLaps.Item2 > 0)
                        {
                            var inout = inOutTimes != null
                                ? inOutTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item2 && c.TimeType == TimeType.OUT)
                                : null;

                            if (inout == null)
                            {
                                inout = new InOutTime
                                {
                                    CarId = this._currentLap.CarId,
                                    SessionId = this._currentLap.SessionId,
                                    LapNumber = oldLaps.Item2,
                                    TimeType = TimeType.OUT
                                };
                            }
                            else
                            {
                                inout = inout.CreateWritableCopy<InOutTime>();
                            }

                            // When the out lap is lap 1, the out race time is the pit duration
                            // itself; the tuple is a local value, so only this call sees the
                            // change.
                            if (oldLaps.Item2 == 1)
                            {
                                oldLaps.Item4 = PitTime.TotalMilliseconds;
                            }

                            inout.RaceTime = oldLaps.Item4;
                            inout.PassingTime = oldLaps.Item6 - (long)(oldLaps.Item5 - oldLaps.Item4);
                            inout.ReceivedTime = oldLaps.Item7 - (long)(oldLaps.Item5 - oldLaps.Item4);
                            inout.InOut_Time = PitTime.TotalMilliseconds;

                            inOutTimesToSet.Add(inout);
                        }
                    }
                    else
                    {
                        // With no pit in the edited state, every record of any type on the in lap
                        // is queued for deletion by id.
                        var inLapRecords = inOutTimes != null
                            ? inOutTimes.Where(c => c.LapNumber == oldLaps.Item1)
                            : null;

                        if (!inLapRecords.IsNullOrEmpty())
                        {
                            inOutTimesToDel.AddRange(inLapRecords.Select(c => c.Id));
                        }
                    }
                }

                // The in lap never keeps a tyre-change mark. Its used flag follows the pit edit:
                // an unchanged pit state keeps the stored value, a newly added pit marks it
                // unused, and a removed pit marks it used. A lap already queued in lapTimes is
                // updated in place, so it is not queued twice.
                var tLap = this._srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(this._currentLap.CarId, this._currentLap.SessionId, oldLaps.Item1);
                if (tLap != null)
                {
                    var tmpLap = lapTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item1);
                    if (tmpLap != null)
                    {
                        tmpLap.IsManualTyreChange = false;
                        tmpLap.IsTyreChanged = false;

                        var v = IsPit == this._initialIsPit ? tmpLap.IsUsed : !IsPit;
                        tmpLap.IsUsed = v;
                    }
                    else
                    {
                        var io = IsPit == this._initialIsPit ? tLap.IsUsed : !IsPit;

                        // A copy is queued only when one of the flags differs from the stored lap.
                        if (tLap.IsManualTyreChange || tLap.IsTyreChanged != IsTyreChanged || tLap.IsUsed != io)
                        {
                            tLap = tLap.CreateWritableCopy<LapTime>();
                            tLap.IsManualTyreChange = false;
                            tLap.IsTyreChanged = false;
                            tLap.IsUsed = io;

                            lapTimes.Add(tLap);
                            hasChange = true;
                        }
                    }
                }

                // Change tyre

                var tyreChanged = IsTyreChangeManual();

                // The out lap gets the tyre flags and the same used rule as the in lap. Its manual
                // flag comes from IsTyreChangeManual, which is true when the user's tyre choice
                // differs from what the driver change alone implies.
                tLap = this._srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(this._currentLap.CarId, this._currentLap.SessionId, oldLaps.Item2);
                if (tLap != null)
                {
                    var tmpLap = lapTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item2);
                    if (tmpLap != null)
                    {
                        tmpLap.IsManualTyreChange = tyreChanged;
                        tmpLap.IsTyreChanged = IsTyreChanged;
                        var v = IsPit == this._initialIsPit ? tmpLap.IsUsed : !IsPit;
                        tmpLap.IsUsed = v;
                    }
                    else
                    {
                        var io = IsPit == this._initialIsPit ? tLap.IsUsed : !IsPit;
                        if (tLap.IsManualTyreChange != tyreChanged || tLap.IsTyreChanged != IsTyreChanged || tLap.IsUsed != io)
                        {
                            tLap = tLap.CreateWritableCopy<LapTime>();
                            tLap.IsManualTyreChange = tyreChanged;
                            tLap.IsTyreChanged = IsTyreChanged;
                            tLap.IsUsed = io;

                            lapTimes.Add(tLap);
                            hasChange = true;
                        }
                    }
                }

                if (!lapTimes.IsNullOrEmpty())
                {
                    // A lap-time request alone does not keep the dialog open; only in/out requests
                    // set waitRes below.
                    _srvTimes.AskSetLapTimes(lapTimes, false, false, true);
                }

                // The retired state is written for this one car, and only when it differs from the
                // service's current value.
                if (_srvTimes.IsCarRetired(_currentLap.CarId, _currentLap.SessionId, false) > 0 != IsRetired)
                {
                    _srvTimes.SetCarRetired(IsRetired, [_currentLap.CarId]);
                }

                // Set when an in/out request was sent; the dialog then waits for its result
                // message instead of closing here.
                var waitRes = false;

                if (!inOutTimesToSet.IsNullOrEmpty())
                {
                    waitRes = true;
                    _srvTimes.AskSetInOutTimes(inOutTimesToSet);
                }

                if (!inOutTimesToDel.IsNullOrEmpty())
                {
                    waitRes = true;
                    _srvTimes.AskDeleteInOutTimes(inOutTimesToDel);
                }

                if (!waitRes)
                {
                    HasChanges = false;
                    IsWorking = false;
                    CloseView();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Save: " + ex.Message);
                IsWorking = false;
                return false;
            }
        }

        /// <summary>
        /// A pit needs a positive duration. When the pit state or duration changed, the recomputed
        /// race time of the in or out lap must not exceed the race time of the lap after it, nor
        /// that of the existing in/out record on that lap. An unchanged pit is not rechecked. Each
        /// failure shows an error message and returns false.
        /// </summary>
        private bool ValidatePitTimes()
        {
            if (IsPit && PitTime <= TimeSpan.Zero)
            {
                View.DisplayMessage("Error", "Pit duration is required", ViewMessageType.Error);
                return false;
            }

            if (IsPit)
            {
                if (this._initialIsPit != IsPit || this._initialPitTime != PitTime)
                {
                    var oldLaps = ComputePitLaps();
                    var inOutTimes = _srvTimes.GetAllInOutTimesByCarAndSession(_currentLap.CarId, _currentLap.SessionId, false);

                    if (oldLaps.Item1 > 0)
                    {
                        var l = _srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(_currentLap.CarId, _currentLap.SessionId, oldLaps.Item1 + 1);
                        if (l != null && oldLaps.Item3 > l.RaceTime)
                        {
                            View.DisplayMessage("Error", "RaceTime of lap 1 greater than next lap RaceTime", ViewMessageType.Error);
                            return false;
                        }

                        var inout = inOutTimes != null
                            ? inOutTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item1 && c.TimeType == TimeType.IN)
                            : null;
                        if (inout != null && oldLaps.Item3 > inout.RaceTime)
                        {
                            View.DisplayMessage("Error", "RaceTime of In time greater than lap RaceTime", ViewMessageType.Error);
                            return false;
                        }
                    }

                    if (oldLaps.Item2 > 0)
                    {
                        var l = _srvTimes.LapTimeMng.GetAllLapTimeByCarSessionLapNumber(_currentLap.CarId, _currentLap.SessionId, oldLaps.Item2 + 1);
                        if (l != null && oldLaps.Item4 > l.RaceTime)
                        {
                            View.DisplayMessage("Error", "RaceTime of lap 1 greater than next lap RaceTime", ViewMessageType.Error);
                            return false;
                        }

                        var inout = inOutTimes != null
                            ? inOutTimes.FirstOrDefault(c => c.LapNumber == oldLaps.Item2 && c.TimeType == TimeType.OUT)
                            : null;
                        if (inout != null && oldLaps.Item4 > inout.RaceTime)
                        {
                            View.DisplayMessage("Error", "RaceTime of In time greater than lap RaceTime", ViewMessageType.Error);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private void SetModified()
        {
            if (!_isLoading)
            {
                HasChanges = true;
            }
        }

        /// <summary>
        /// Tells whether the tyre flag goes against the automatic rule. Example: previous stint
        /// driver A, chosen driver B and tyre flag false give true != false, which is true; with
        /// the flag true the result is false. Lap 1, no pit, or a missing previous stint lap give
        /// false.
        /// </summary>
        private bool IsTyreChangeManual()
        {
            if (_currentLap.LapNumber <= 1 || !IsPit)
            {
                return false;
            }

            var pitLaps = ComputePitLaps();
            var prevStintLapNumber = pitLaps.Item1 == pitLaps.Item2 ? pitLaps.Item1 - 1 : pitLaps.Item1;
            var prevStintLap = _srvTimes.GetLapTimeByCarSessionAndLapNumber(_currentLap.CarId, _currentLap.SessionId, prevStintLapNumber);

            return prevStintLap != null && (prevStintLap.DriverId != DriverId) != _isTyreChanged;
        }

        /// <summary>
        /// Places a pit on the edited lap using the car's pit position and the track's pit-lane
        /// times. It returns the in lap, the out lap, the in and out race times, the base race
        /// time, the passing and received times aligned with that base, and the flags (IN record on
        /// this lap, later in/out records).
        /// </summary>
        private (int, int, double, double, double, long, long, (bool, bool)) ComputePitLaps()
        {
            var curLap = this._currentLap.LapNumber;
            var inOutTimes = _srvTimes.GetAllInOutTimesByCarAndSession(_currentLap.CarId, _currentLap.SessionId, false);
            // Looks for an IN record on this lap, and for any in/out record at or after it other
            // than max-lap and starting-position markers.
            var chkInTime = inOutTimes != null && inOutTimes.Any(c => c.LapNumber == curLap && c.TimeType == TimeType.IN);
            var hasInOutTheRest = inOutTimes != null && inOutTimes.Any(c => c.LapNumber >= curLap && c.TimeType != TimeType.CurrentMaxLapNumber && c.TimeType != TimeType.StartingPosition);

            // A pit added in this edit has no records yet, so it is placed on this lap as an in
            // time with nothing after it.
            if (IsPit && !this._initialIsPit)
            {
                chkInTime = true;
                hasInOutTheRest = false;
            }

            var car = _srvCarDriver.CarMng.GetValue(_currentLap.CarId);
            var track = _srvTrack.GetEventTrack(this._srvCtxSelector.CurrentEventId);
            var pitPos = CarPitStopPosition.IN_PIT_FL_OUT;
            // Track pit-lane times are multiplied by 1000 so they can be added to PitTime, which
            // is in milliseconds.
            double inT = track.TimeInPitlane * 1000;
            double outT = track.TimeOutPitlane * 1000;
            double circT = track.TimeTrackInRefCircuit * 1000;
            double rt = _currentLap.RaceTime;
            long passTime = _currentLap.PassingTime;
            long recTime = _currentLap.ReceivedTime;
            // With later records present, the base moves back by this lap's Laptime to where the
            // lap began.
            if (hasInOutTheRest)
            {
                rt -= _currentLap.Laptime;
                passTime -= (long)_currentLap.Laptime;
                recTime -= (long)_currentLap.Laptime;
            }

            double pitT = PitTime.TotalMilliseconds;
            var lapN1 = 0;
            var lapN2 = 0;
            var laptNewRt1 = 0.0;
            var laptNewRt2 = 0.0;

            if (car != null)
            {
                pitPos = car.PitPosition;
            }

            // Worked case for IN_PIT_FL_OUT: base 3600000, in-lane 20000, out-lane 15000 and pit
            // 50000 give an in race time of 3580000 and an out race time of 3600000 + max(30000,
            // 15000) = 3630000 on the next lap. With None both fall on this lap, and the out time
            // adds the pit and out-lane times to the in time.
            switch (pitPos)
            {
                case CarPitStopPosition.None: // Au delà du box
                    lapN1 = curLap;
                    lapN2 = curLap;
                    laptNewRt1 = rt + circT;
                    laptNewRt2 = rt + circT + pitT + outT; // outTime
                    break;
                case CarPitStopPosition.IN_FL_PIT_OUT: // Avant le box
                    lapN1 = curLap;
                    lapN2 = curLap + 1;
                    laptNewRt1 = rt - Math.Max((pitT - outT), inT);
                    laptNewRt2 = rt + outT;
                    break;
                case CarPitStopPosition.IN_PIT_FL_OUT: // Après le box
                    lapN1 = curLap;
                    lapN2 = curLap + 1;
                    laptNewRt1 = rt - inT;
                    laptNewRt2 = rt + Math.Max(pitT - inT, outT);
                    break;
                default:
                    lapN1 = curLap;
                    lapN2 = curLap + 1;
                    laptNewRt1 = rt - inT;
                    laptNewRt2 = rt + Math.Max(pitT - inT, outT);
                    break;
            }

            // When records exist only after this lap and not as an IN record on it, both lap
            // numbers move back by one.
            if (hasInOutTheRest && !chkInTime)
            {
                lapN1--;
                lapN2--;
            }

            return (lapN1, lapN2, laptNewRt1, laptNewRt2, rt, passTime, recTime, (chkInTime, hasInOutTheRest));
        }


        private void ExecuteSave(object? obj)
        {
            Save();
        }

        /// <summary>
        /// Save is offered only with pending edits and no request in flight.
        /// </summary>
        private bool CanExecuteSave(object? obj)
        {
            return _hasChanges && !IsWorking;
        }


        /// <summary>
        /// Clears the field directly so CloseView skips the confirmation; no HasChanges
        /// notification is raised.
        /// </summary>
        private void ExecuteCancel(object? obj)
        {
            _hasChanges = false;
            CloseView();
        }

        private bool CanExecuteCancel(object? obj)
        {
            return !IsWorking;
        }
    }
}
