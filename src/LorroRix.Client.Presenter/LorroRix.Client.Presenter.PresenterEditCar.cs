/*
 * A WPF presenter for the car editor: it lists the current event's cars, lets the user edit one
 * car, checks the edit and sends it to the car service, and deletes cars. RefreshData builds Data
 * from the car service. Result messages for set-cars, delete-cars, set-drivers and deleted drivers
 * then patch Data by car id. When a result carries this client's instance id and a request is
 * pending, it also clears IsWorking and HasChanges. The edited car is a copy held in CurrentCar.
 * Change events from the copy, its drivers and its ghosts set HasChanges and record which drivers
 * and colours changed, and SaveCar uses these records to build the request. The change handlers
 * ignore events while _updateWork reports IsUpdating, and the presenter runs its own rebuilds and
 * resets through that guard.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.Client.Presenter
{
    public class PresenterEditCar : PresenterBaseWpf<IViewEditCar>
    {
        private readonly IServiceContextSelector _srvContext;

        private readonly IServiceCarDriver _srvCar;

        private readonly IServiceClass _srvClass;

        private readonly IServiceRpcClient _srvClient;

        private readonly IServiceTrack _srvTrack;

        private readonly IServiceRaceParameters _srvRaceParameters;

        private readonly IServiceClientConfig _srvClientConfig;

        /// <summary>
        /// Shared guard. While IsUpdating is set, OnEditedItemPropertyChanged and
        /// OnDriversCollectionChanged do nothing, so changes the presenter makes itself are not
        /// counted as user edits.
        /// </summary>
        private readonly DoUpdateWork _updateWork = new DoUpdateWork();

        /// <summary>
        /// Dirty flag for the edited car. SaveCar and the Can* predicates read the field directly.
        /// Only the HasChanges setter also clears _carColorChanged and raises the change
        /// notification.
        /// </summary>
        private bool _hasChanges;

        /// <summary>
        /// The car being edited. It is never an item of _data: it is a Duplicate made by the
        /// CurrentCar setter, or a freshly built view model from create or restore.
        /// </summary>
        private CarViewModel _currentCar;

        /// <summary>
        /// Held while _data is enumerated into a snapshot, in the drivers-deleted handler,
        /// RefreshCars and RemoveCars.
        /// </summary>
        private object _dataLock = new object();

        /// <summary>
        /// Driver ids whose colour the user edited or reset. In SaveCar, a changed driver missing
        /// from this map gets its colour reloaded from the driver manager instead of keeping the
        /// edited value.
        /// </summary>
        private Dictionary<long, bool> _driverColorChanged = new Dictionary<long, bool>();

        private ObservableCollection<CarViewModel> _data;

        /// <summary>
        /// Ids of drivers that raised any property change or had their colour reset. Together with
        /// Id 0 for new drivers, it decides which drivers SaveCar sends. Ids are added without a
        /// duplicate check, and the Contains lookup tolerates repeats.
        /// </summary>
        private List<long> _changedDriverIds;

        /// <summary>
        /// Decides whether SaveCar sends EditCarColor or the colour the car manager already stores.
        /// It is cleared whenever HasChanges is set to false.
        /// </summary>
        private bool _carColorChanged;

        /// <summary>
        /// Cleared after a save request is sent and when a cancelled edit is restored.
        /// </summary>
        private string _currentSelectedProperty;

        private ICommand _cmdSave;

        private ICommand _cmdCancel;

        private ICommand _cmdCreateCar;

        private ICommand _cmdDeleteCar;
        private ICommand _cmdUseClassColor;
        private ICommand _cmdResetCarColor;

        private ICommand _cmdResetLocalCarColor;
        private ICommand _cmdResetDriverColor;

        /// <summary>
        /// Subscribes to the general refresh and to the four result messages that change cars or
        /// drivers. OnMvpMsgreceived dispatches all of them.
        /// </summary>
        public PresenterEditCar(IViewEditCar aView, IServiceContextSelector srvContext, IServiceCarDriver srvCar, IServiceRpcClient srvClient, IServiceTrack srvTrack, IServiceRaceParameters srvRaceParameters, IServiceClass srvClass, IServiceClientConfig srvClientConfig)
            : base(aView)
        {
            _srvContext = srvContext;
            _srvCar = srvCar;
            _srvClient = srvClient;
            _srvTrack = srvTrack;
            _srvRaceParameters = srvRaceParameters;
            _srvClass = srvClass;
            _srvClient = srvClient;
            _srvClientConfig = srvClientConfig;
            _data = new ObservableCollection<CarViewModel>();
            _changedDriverIds = new List<long>();

            SubscribeMvpMsg(AppMsg.RefreshData, MsgPriority.Normal);
            SubscribeMvpMsg(ModelMetier.rPresenter.Msg_M2V_UpdateCars, MsgPriority.Before);
            SubscribeMvpMsg(ModelMetier.LorroRixMsgType.WcfMsgDeleteCarsResult, MsgPriority.Before);
            SubscribeMvpMsg(ModelMetier.CstRC.MPV_SET_DRIVERS, MsgPriority.Before);
            SubscribeMvpMsg(ModelMetier.MessageDefaultIDs.MVP_MSG_DRIVERSDELETED, MsgPriority.Before);
        }

        public bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            set
            {
                _hasChanges = value;
                // Clearing the dirty flag also forgets a pending car colour edit, so a later save
                // sends the stored colour unless the colour is changed again.
                if (!value)
                {
                    _carColorChanged = false;
                }
                OnPropertyChanged("HasChanges");
            }
        }

        public CarViewModel CurrentCar
        {
            get
            {
                return _currentCar;
            }
            set
            {
                // The old copy is unsubscribed before it is replaced. Otherwise its handlers would
                // keep marking HasChanges for a car that is no longer shown.
                UnsubscribeCurrentCar();
                // Storing a Duplicate keeps the item in Data unchanged until a save result reloads
                // it. A null value leaves no car selected and subscribes nothing.
                _currentCar = value?.Duplicate();
                SubscribeCurrentCar();
                OnPropertyChanged("CurrentCar");
                // Tells the race-parameter bindings of the new copy to reread their values, then
                // notifies the presenter's own RaceParameters binding.
                _currentCar?.RaceParameters?.NotifyPropertychanged();
                OnPropertyChanged("RaceParameters");
            }
        }

        public ObservableCollection<CarViewModel> Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                OnPropertyChanged("Data");
            }
        }

        public string CurrentSelectedProperty
        {
            get
            {
                return _currentSelectedProperty;
            }
            set
            {
                _currentSelectedProperty = value;
                OnPropertyChanged("CurrentSelectedProperty");
            }
        }

        /// <summary>
        /// Uses the class named by the edited car's category, or the event's default class when
        /// there is none. If both are missing, it returns "Transparent".
        /// </summary>
        public string BestClassColor
        {
            get
            {
                var evId = _srvContext.CurrentEventId;

                var currentClass = _srvClass.GetClassByEventAndName(evId, _currentCar?.Category) ?? _srvClass.GetDefaultClass(evId);

                return currentClass?.ClassColor ?? "Transparent";
            }
        }

        /// <summary>
        /// Each command is created on first read and cached, so every binding gets the same
        /// instance and predicate.
        /// </summary>
        public ICommand CmdSave
        {
            get
            {
                return _cmdSave ?? (_cmdSave = new RelayCommand(ExecuteSave, CanSave));
            }
        }

        public ICommand CmdCancel
        {
            get
            {
                return _cmdCancel ?? (_cmdCancel = new RelayCommand(ExecuteCancel, CanCancel));
            }
        }

        public ICommand CmdCreateCar
        {
            get
            {
                return _cmdCreateCar ?? (_cmdCreateCar = new RelayCommand(ExecuteCreateCar, CanCreateCar));
            }
        }

        public ICommand CmdDeleteCar
        {
            get
            {
                return _cmdDeleteCar ?? (_cmdDeleteCar = new RelayCommand(ExecuteDeleteCar, CanDeleteCar));
            }
        }

        public ICommand CmdUseClassColor
        {
            get
            {
                return _cmdUseClassColor ?? (_cmdUseClassColor = new RelayCommand(ExecuteUseClassColor, CanUseClassColor));
            }
        }

        public ICommand CmdResetCarColor
        {
            get
            {
                return _cmdResetCarColor ?? (_cmdResetCarColor = new RelayCommand(ExecuteResetCarColor, CanResetCarColor));
            }
        }

        public ICommand CmdResetLocalCarColor
        {
            get
            {
                return _cmdResetLocalCarColor ?? (_cmdResetLocalCarColor = new RelayCommand(ExecuteResetLocalCarColor, CanResetLocalCarColor));
            }
        }

        public ICommand CmdResetDriverColor
        {
            get
            {
                return _cmdResetDriverColor ?? (_cmdResetDriverColor = new RelayCommand(ExecuteResetDriverColor, CanResetDriverColor));
            }
        }

        // Methods
        public override void Refresh()
        {
            // Unsubscribing happens before the car is cleared, because ClearCurrentCar writes the
            // field directly and skips the unsubscribe in the setter.
            base.Refresh();

            UnsubscribeCurrentCar();

            // Invoke runs synchronously on the UI thread, so the selection is gone before the list
            // reload starts.
            View.ViewDispatcher.Invoke(ClearCurrentCar);

            RefreshData();
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case AppMsg.RefreshData:
                        Refresh();
                        break;
                    case ModelMetier.rPresenter.Msg_M2V_UpdateCars:
                        // Each result case ignores arguments of the wrong type and returns without
                        // touching state.
                        var setCarsResults = args as WcfMsgSetCars.Results;
                        if (setCarsResults == null)
                        {
                            return;
                        }
                        // Only a result for this client's own request, arriving while IsWorking is
                        // set, ends the pending state and clears the dirty flag. Results from
                        // other clients only update the list.
                        if (setCarsResults.InstanceId == _srvClient.InstanceId && base.IsWorking)
                        {
                            HasChanges = false;
                            base.IsWorking = false;
                        }
                        if (setCarsResults.Cars != null)
                        {
                            RefreshCars(setCarsResults.Cars);
                        }
                        break;
                    case ModelMetier.LorroRixMsgType.WcfMsgDeleteCarsResult:
                        var deleteCarsResults = args as WcfMsgDeleteCars.Results;
                        if (deleteCarsResults == null)
                        {
                            return;
                        }
                        if (deleteCarsResults.InstanceId == _srvClient.InstanceId && base.IsWorking)
                        {
                            HasChanges = false;
                            base.IsWorking = false;
                        }
                        if (deleteCarsResults.CarIds != null)
                        {
                            RemoveCars(deleteCarsResults.CarIds);
                        }
                        break;
                    case ModelMetier.CstRC.MPV_SET_DRIVERS:
                        var setDriversResults = args as WcfMsgSetDrivers.Results;
                        if (setDriversResults == null)
                        {
                            return;
                        }
                        if (setDriversResults.InstanceId == _srvClient.InstanceId && base.IsWorking)
                        {
                            HasChanges = false;
                            base.IsWorking = false;
                        }
                        if (setDriversResults.Drivers != null)
                        {
                            // Each reported driver is mapped to its car through the car manager.
                            // Drivers whose car is unknown are dropped, so RefreshCars rebuilds
                            // only known cars.
                            Car[] carsOfDrivers = setDriversResults.Drivers.Select(GetCarOfDriver).Where(car => car != null).ToArray();
                            if (carsOfDrivers != null)
                            {
                                RefreshCars(carsOfDrivers);
                            }
                        }
                        break;
                    case ModelMetier.MessageDefaultIDs.MVP_MSG_DRIVERSDELETED:
                        var deleteDriversResults = args as WcfMsgDeleteDrivers.Results;
                        if (deleteDriversResults == null)
                        {
                            return;
                        }
                        if (deleteDriversResults.InstanceId == _srvClient.InstanceId && base.IsWorking)
                        {
                            HasChanges = false;
                            base.IsWorking = false;
                        }
                        if (deleteDriversResults.DriverIds != null)
                        {
                            CarViewModel[] affectedCars = null;
                            lock (_dataLock)
                            {
                                // Selects the listed cars that hold any of the deleted drivers.
                                // They are reloaded from the car manager so their driver lists
                                // reflect the deletion.
                                affectedCars = _data.Where(carInList => carInList.Drivers != null && carInList.Drivers.Any(driver => deleteDriversResults.DriverIds.Contains(driver.Id))).ToArray();
                            }
                            if (affectedCars != null)
                            {
                                RefreshCars(affectedCars.Select(GetCarOfViewModel).Where(car => car != null).ToArray());
                            }
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                // Any failure while handling a message is logged and swallowed, so a bad message
                // does not stop later ones.
                Logger.Error("PresenterEditCar Error: " + exception.Message);
            }
        }

        public override void CloseView()
        {
            // With unsaved edits, the view asks for confirmation first. The view closes only if
            // the callback reports true; otherwise the edit stays subscribed and open.
            if (_hasChanges)
            {
                View.ShowConfirmationMessage(Strings.EditCarPopup_UnsavedChangesClose, delegate (bool result)
                {
                    if (result)
                    {
                        UnsubscribeCurrentCar();
                        base.CloseView();
                    }
                });
            }
            else
            {
                UnsubscribeCurrentCar();
                base.CloseView();
            }
        }

        private void RefreshData()
        {
            try
            {
                // A full reload starts change tracking over, because the previous driver records
                // may refer to cars that are no longer shown.
                _changedDriverIds.Clear();
                _driverColorChanged.Clear();
                // Cars are fetched on the calling thread. The collection is built and published
                // asynchronously on the UI thread. A null result leaves Data as it was.
                IList<Car> cars = _srvCar.GetAllCars(_srvContext.CurrentEventId, false);
                if (cars != null)
                {
                    View.ViewDispatcher.InvokeAsync(delegate
                    {
                        // Each view model gets the display colour, the local colour keyed by car
                        // number, the car's drivers, the colour of its class (or the default
                        // class) and the track's IsFLoutsideINOUT flag. RefreshCars and
                        // RestoreCurrentCar build cars the same way.
                        _data = new ObservableCollection<CarViewModel> ( from ca in cars
                                                                      select new CarViewModel(ca, _srvCar.GetDisplayCarColor(ca.Id, ca.Color, ca.Category), _srvCar.GetCarLocalColor(ca.CarNumber), _srvCar.GetAllDrivers(ca.Id)) {
                                                                          BestClassColor = (_srvClass.GetClassByEventAndName(_srvContext.CurrentEventId, ca.Category) ?? _srvClass.GetDefaultClass(_srvContext.CurrentEventId))?.Color,
                                                                          IsFLoutsideINOUT = _srvTrack.GetEventTrack(_srvContext.CurrentEventId)?.IsFLoutsideINOUT ?? false
                                                                      });
                        // _data is assigned directly here, bypassing the setter, so the
                        // notification is raised by hand.
                        OnPropertyChanged("Data");
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error("RefreshPresenterEditCar: Error" + ex.Message);
            }
        }

        private void RefreshCars(Car[] args)
        {
            if (args != null)
            {
                try
                {
                    // The event id is read once before the work runs, so every rebuilt car uses
                    // the same event.
                    long evId = _srvContext.CurrentEventId;
                    _updateWork.DoWorkIfNotUpdating(delegate
                    {
                        List<CarViewModel> carList;
                        lock (_dataLock)
                        {
                            // Works on a snapshot copy of the list, so the shown collection is not
                            // changed while cars are replaced.
                            carList = _data.ToList();
                        }

                        foreach (Car car in args)
                        {
                            var carViewModel = new CarViewModel(car, _srvCar.GetDisplayCarColor(car.Id, car.Color, car.Category), _srvCar.GetCarLocalColor(car.CarNumber), _srvCar.GetAllDrivers(car.Id)) {
                                BestClassColor = (_srvClass.GetClassByEventAndName(evId, car.Category) ?? _srvClass.GetDefaultClass(evId))?.Color,
                                IsFLoutsideINOUT = _srvTrack.GetEventTrack(evId)?.IsFLoutsideINOUT ?? false
                            };
                            // Merges by car id. With listed ids [1, 2, 3] and incoming ids [2, 5],
                            // the result is [1, new 2, 3, new 5]. Existing positions are kept and
                            // unknown cars are appended.
                            int index = carList.FindIndex(carInList => carInList.Id == car.Id);
                            if (index >= 0)
                            {
                                carList[index] = carViewModel;
                            }
                            else
                            {
                                carList.Add(carViewModel);
                            }
                        }

                        // The collection is replaced rather than edited, and the setter raises the
                        // Data notification.
                        Data = new ObservableCollection<CarViewModel>(carList);
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error("RefreshEditCarItemsSource: Error" + ex.Message);
                }
            }
        }

        private void RemoveCars(long[] carList)
        {
            if (carList != null)
            {
                try
                {
                    _updateWork.DoWorkIfNotUpdating(delegate
                    {
                        CarViewModel[] remainingCars;
                        lock (_dataLock)
                        {
                            // Keeps every car whose id is not in the deleted list. With listed ids
                            // [1, 2, 3] and deleted ids [2, 9], the new list is [1, 3]; unknown
                            // ids have no effect.
                            remainingCars = _data.Where(carInList => !carList.Contains(carInList.Id)).ToArray();
                        }
                        Data = new ObservableCollection<CarViewModel>(remainingCars);
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error("OnWcfDeleteCars_Result: Error" + ex.Message);
                }
            }
        }

        private void OnEditedItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events raised while _updateWork is updating come from the presenter itself and are
            // not user edits.
            if (!_updateWork.IsUpdating)
            {
                HasChanges = true;
                // Driver changes are handled first and then return, because driver property names
                // must not reach the car checks below.
                if (sender is Driver driver)
                {
                    _changedDriverIds.Add(driver.Id);
                    if (e.PropertyName == "DriverColor")
                    {
                        // Marking the colour as user-set stops SaveCar from reloading the stored
                        // colour, and the edited colour is copied into the string Color that is
                        // sent.
                        _driverColorChanged[driver.Id] = true;
                        driver.Color = driver.DriverColor.ToString();
                    }
                    return;
                }
                // Ghost changes fall through the name checks below and only set HasChanges. A
                // change of the default lap time also refreshes the bound race parameters.
                if (e.PropertyName == "DefaultLaptimeTimeSpan")
                {
                    OnPropertyChanged("RaceParameters");
                    return;
                }
                if (e.PropertyName == "CarColor")
                {
                    _carColorChanged = true;
                    // The chosen colour is kept as a string in EditCarColor, which SaveCar sends
                    // because _carColorChanged is now set.
                    _currentCar.EditCarColor = _currentCar.Color.ToString();
                    return;
                }
                if (e.PropertyName == "CarLocalColor")
                {
                    // A cleared local colour becomes a null EditLocalCarColor, which SaveCar
                    // writes into the client config as null.
                    _currentCar.EditLocalCarColor = _currentCar.LocalColor?.ToString();
                }
            }
        }

        private void OnDriversCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing a driver only marks the car dirty. New drivers have Id 0 and are
            // always included by SaveCar.
            if (!_updateWork.IsUpdating)
            {
                HasChanges = true;
            }
        }

        private bool SaveCar()
        {
            try
            {
                // With no pending changes, nothing is sent and the method still reports success.
                if (_hasChanges)
                {
                    if (!ValidateCar())
                    {
                        return false;
                    }
                    // IsWorking is set before any request, which disables save, cancel, create,
                    // delete and the colour commands until a matching result or an error clears
                    // it.
                    base.IsWorking = true;

                    // Für diese Teamfahrer ein Lösch-Ticket an den Manager senden
                    var drivListInDb = _srvCar.GetAllDrivers(_currentCar.Id);
                    // Drivers stored for this car but missing from the edited list get a delete
                    // request. For example, stored ids [4, 7, 9] and edited ids [4, 9, 0] send a
                    // request to delete [7].
                    if (_currentCar?.Drivers != null && drivListInDb != null)
                    {
                        var removeDrivList = new List<long>();
                        foreach (var driverInDb in drivListInDb)
                        {
                            bool isDeleted = !_currentCar.Drivers.Any(driver => driver.Id == driverInDb.Id);
                            if (isDeleted)
                            {
                                removeDrivList.Add(driverInDb.Id);
                            }
                        }

                        if (removeDrivList.Count > 0)
                        {
                            _srvCar.AskDeleteDrivers(removeDrivList);
                        }
                    }

                    base.IsWorking = true;

                    // Without a colour edit, the manager's stored colour is sent. This keeps the
                    // derived display colour in the view model from replacing the real one.
                    string carColor = _carColorChanged ? _currentCar.EditCarColor : _srvCar.CarMng.GetCarColor(_currentCar.Id);

                    var localCarColorInDb = _srvCar.GetCarLocalColor(_currentCar.CarNumber);
                    // The local colour is kept in the client config, keyed by car number. It is
                    // written right away when it differs from the stored value, without waiting
                    // for the server result.
                    if (localCarColorInDb != _currentCar.EditLocalCarColor)
                    {
                        var configValue = _srvClientConfig.ConfigMng.GetValue();
                        configValue.LocalCarColors[_currentCar.CarNumber] = _currentCar.EditLocalCarColor;
                        _srvClientConfig.ConfigMng.SetValue(configValue);
                    }

                    var updateCar = new Car() {
                        CarNumber = _currentCar.CarNumber,
                        Category = _currentCar.Category,
                        Color = carColor,
                        EventId = _srvContext.CurrentEventId,
                        Id = _currentCar.Id,
                        TeamName = _currentCar.TeamName,
                        DefaultLapTime = _currentCar.DefaultLaptime,
                        PitPosition = _currentCar.PitPosition,
                        ProviderId = _currentCar.ProviderId,
                        IsEnemyToFollow = _currentCar.IsEnemyToFollow,
                        IsInMyTeam = _currentCar.IsInMyTeam,
                        Watch = _currentCar.IsEnemyToFollow || _currentCar.IsInMyTeam || _currentCar.Watch,
                        LapStint = _currentCar.LapStint,
                        PitStopTime = _currentCar.PitStopTime,
                        LastPitStopTime = _currentCar.LastPitStopTime,
                        TyreManufacturer = _currentCar.TyreManufacturer,
                    };

                    if (_currentCar.Drivers != null)
                    {
                        var tempDrivers = new List<Driver>();
                        foreach (var vdriver in _currentCar.Drivers)
                        {
                            // Only new drivers (Id 0) and changed drivers are sent. With drivers
                            // [0, 4, 9] and changed ids [9], the request holds the new driver and
                            // driver 9.
                            if (vdriver.Id == 0 || _changedDriverIds.Contains(vdriver.Id))
                            {
                                // The out value is true only for drivers whose colour the user
                                // edited or reset. All other sent drivers get the colour stored by
                                // the driver manager.
                                _driverColorChanged.TryGetValue(vdriver.Id, out bool isColorFromDb);
                                if (!isColorFromDb)
                                {
                                    vdriver.Color = _srvCar.DriverMng.GetDriverColor(vdriver.Id);
                                }
                                tempDrivers.Add(vdriver);
                            }
                        }
                        updateCar.Drivers = tempDrivers;
                    }

                    var track = _srvTrack.GetEventTrack(_srvContext.CurrentEventId);
                    // On a track with IsFLoutsideINOUT, the pit position is always sent as
                    // FL_IN_PIT_OUT, whatever was edited.
                    if (track != null && track.IsFLoutsideINOUT)
                    {
                        updateCar.PitPosition = CarPitStopPosition.FL_IN_PIT_OUT;
                    }

                    if (_currentCar.Ghosts != null)
                    {
                        // Ghosts are sent as the values returned by ClearCacheValues, not as the
                        // edited objects.
                        updateCar.Ghosts = new ObservableCollection<Ghost>(from g in _currentCar.Ghosts
                                                                               select g.ClearCacheValues());
                    }
                    
                    // The result comes back as Msg_M2V_UpdateCars, which ends IsWorking and clears
                    // HasChanges for this instance.
                    _srvCar.AskSetCars(new List<Car> { updateCar });
                    _changedDriverIds.Clear();
                    _driverColorChanged.Clear();
                    CurrentSelectedProperty = string.Empty;
                    // The selection is cleared as soon as the request is sent. IsWorking stays set
                    // until the matching set-cars result resets it.
                    CurrentCar = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("RefreshEditCarItemsSource: Save Error" + ex.Message);
                // A failed save ends the pending state so the commands enable again. HasChanges
                // stays set, so the edit can be retried.
                base.IsWorking = false;
                return false;
            }
        }

        private void DeleteCar()
        {
            try
            {
                if (_currentCar != null)
                {
                    // result is read as soon as ShowConfirmationMessage returns. The delete
                    // request is sent only if the callback has set it to true by then.
                    var result = false;
                    View.ShowConfirmationMessage(Strings.EditCarPopup_DeleteCarWarning, delegate (bool r)
                    {
                        result = r;
                    });
                    if (result)
                    {
                        var id = _currentCar.Id;
                        base.IsWorking = true;
                        // The delete result comes back as WcfMsgDeleteCarsResult, which removes
                        // the car from Data and clears IsWorking for this instance.
                        _srvCar.AskDeleteCars(new List<long> { id });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditCar: DeleteCar Error" + ex.Message);
                base.IsWorking = false;
            }
        }

        /// <summary>
        /// The checks run in a fixed order. The first failure shows its message and returns false,
        /// so only one error is reported per save attempt.
        /// </summary>
        private bool ValidateCar()
        {
            if (_currentCar == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(_currentCar.CarNumber))
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningCarNumberEmpty);
                return false;
            }
            // The car number must be unique among the event's other cars, ignoring case, with the
            // edited car skipped by id.
            if (_srvCar.GetAllCars(_srvContext.CurrentEventId, false).Any(IsOtherCarWithSameNumber))
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningCarNumberAlreadyUsed);
                return false;
            }
            if (_currentCar.DefaultLaptime < 0.0)
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDefaultLaptimeMustBePositive);
                return false;
            }
            if (_currentCar.IsInMyTeam && _currentCar.IsEnemyToFollow)
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_IsInfoTeamInfoAlreadyCrossingError);
                return false;
            }
            // Optional values are checked only when they are set. A lap stint and a pit stop time
            // must be above zero, and the last pit stop time may be zero.
            if (_currentCar.LapStint.HasValue && _currentCar.LapStint.Value <= 0)
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_LapStintInvalidValue);
                return false;
            }
            if (_currentCar.PitStopTime.HasValue && _currentCar.PitStopTime.Value <= 0.0)
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_PitStopInvalidValue);
                return false;
            }
            if (_currentCar.LastPitStopTime.HasValue && _currentCar.LastPitStopTime.Value < 0.0)
            {
                View.DisplayMessage("Error", Strings.EditCarPopup_LastPSRemainingTimeInvalidValue);
                return false;
            }
            if (_currentCar.Drivers != null)
            {
                foreach (Driver driver in _currentCar.Drivers)
                {
                    if (string.IsNullOrEmpty(driver.Name))
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDriverNameEmpty);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(driver.ShortName))
                    {
                        // The short name is upper-cased in place even if a later check fails. Its
                        // length is checked after trimming, so "abcd" becomes "ABCD" and fails,
                        // while "ab " passes and keeps its space.
                        driver.ShortName = driver.ShortName.ToUpper();
                        if (driver.ShortName.Trim().Length > 3)
                        {
                            View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDriverShortNameSize);
                            return false;
                        }
                    }
                    if (driver.Order <= 0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDriversOrder);
                        return false;
                    }
                    // ReferenceEquals skips the driver itself, so each order must be used once.
                    // With orders [1, 2, 2], the first driver with order 2 fails.
                    if (_currentCar.Drivers.Any((Driver d) => d.Order == driver.Order && !ReferenceEquals(d, driver)))
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDriversOrderAlreadyUsed);
                        return false;
                    }
                    if (driver.DrivingTimeMaxTimeInRace.HasValue && driver.DrivingTimeMaxTimeInRace.Value.TotalSeconds < 0.0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningMaxDrivingTimeInRaceMustBePositive);
                        return false;
                    }
                    if (driver.DrivingTimeMinTimeInRace.HasValue && driver.DrivingTimeMinTimeInRace.Value.TotalSeconds < 0.0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningMinDrivingTimeInRaceMustBePositive);
                        return false;
                    }
                    // When both are set, the minimum time in the race may not exceed the maximum.
                    // For example, min 2h with max 1h fails.
                    if (driver.DrivingTimeMaxTimeInRace.HasValue && driver.DrivingTimeMinTimeInRace.HasValue && driver.DrivingTimeMinTimeInRace > driver.DrivingTimeMaxTimeInRace)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningMinMaxDrivingMustBePositive);
                        return false;
                    }
                    if (driver.DrivingTimeMaxTimeInWindow.HasValue && driver.DrivingTimeMaxTimeInWindow.Value.TotalSeconds < 0.0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningMaxDrivingTimeInWindowMustBePositive);
                        return false;
                    }
                    if (driver.DrivingTimeWindowSize.HasValue && driver.DrivingTimeWindowSize.Value.TotalSeconds < 0.0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningMaxDrivingTimeInWindowMustBePositive);
                        return false;
                    }
                    // The driving window must be at least as long as the maximum driving time
                    // allowed inside it.
                    if (driver.DrivingTimeWindowSize.HasValue && driver.DrivingTimeMaxTimeInWindow.HasValue && driver.DrivingTimeWindowSize.Value < driver.DrivingTimeMaxTimeInWindow)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningDrivingTimeInWindowMustBePositive);
                        return false;
                    }
                }
            }
            if (_currentCar.Ghosts != null)
            {
                foreach (Ghost ghost in _currentCar.Ghosts)
                {
                    if (ghost.OffsetTime.HasValue && ghost.OffsetTime.Value < 0.0)
                    {
                        View.DisplayMessage("Error", Strings.EditCarPopup_CarWarningGhostOffsetMustBePositive);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Every handler attached here must be removed by UnsubscribeCurrentCar while the same car
        /// is still in _currentCar. Only the drivers present at this point get a PropertyChanged
        /// handler; drivers added later are seen only through the collection event.
        /// </summary>
        private void SubscribeCurrentCar()
        {
            if (_currentCar != null)
            {
                _currentCar.PropertyChanged += OnEditedItemPropertyChanged;
                if (_currentCar.Drivers != null)
                {
                    _currentCar.Drivers.CollectionChanged += OnDriversCollectionChanged;
                    foreach (Driver driver in _currentCar.Drivers)
                    {
                        driver.PropertyChanged += OnEditedItemPropertyChanged;
                    }
                }
                if (_currentCar.Ghosts != null)
                {
                    foreach (Ghost ghost in _currentCar.Ghosts)
                    {
                        ghost.PropertyChanged += OnEditedItemPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeCurrentCar against the current _currentCar. It must run before the
        /// field is replaced or cleared directly.
        /// </summary>
        private void UnsubscribeCurrentCar()
        {
            if (_currentCar != null)
            {
                _currentCar.PropertyChanged -= OnEditedItemPropertyChanged;
                if (_currentCar.Drivers != null)
                {
                    _currentCar.Drivers.CollectionChanged -= OnDriversCollectionChanged;
                    foreach (Driver driver in _currentCar.Drivers)
                    {
                        driver.PropertyChanged -= OnEditedItemPropertyChanged;
                    }
                }
                if (_currentCar.Ghosts != null)
                {
                    foreach (Ghost ghost in _currentCar.Ghosts)
                    {
                        ghost.PropertyChanged -= OnEditedItemPropertyChanged;
                    }
                }
            }
        }

        private void ExecuteSave(object _)
        {
            SaveCar();
        }

        /// <summary>
        /// Saving needs a pending edit and no request in flight. CanCancel uses the same rule.
        /// </summary>
        private bool CanSave(object _)
        {
            return _hasChanges && !base.IsWorking;
        }

        private void ExecuteCancel(object _)
        {
            // Change tracking is reset at once, and the car is unsubscribed so further changes are
            // not counted. The reload then runs asynchronously on the UI thread.
            HasChanges = false;
            _changedDriverIds.Clear();
            _driverColorChanged.Clear();
            if (CurrentCar != null)
            {
                UnsubscribeCurrentCar();
                View.ViewDispatcher.InvokeAsync(RestoreCurrentCar);
            }
        }

        private void RestoreCurrentCar()
        {
            CurrentSelectedProperty = string.Empty;
            // A car with no positive id was never saved, so cancelling simply drops it.
            if (CurrentCar.Id <= 0)
            {
                HasChanges = false;
                CurrentCar = null;
                return;
            }
            // The car, its drivers and its ghosts are reloaded from the services. If the car no
            // longer exists, the edit stays unsubscribed and nothing is restored.
            var originalCar = _srvCar.CarMng.GetValue(_currentCar.Id);
            var drivers = _srvCar.GetAllDrivers(_currentCar.Id);
            var ghosts = _srvCar.GetAllGhosts(_currentCar.Id);
            if (originalCar != null)
            {
                var raceParams = _srvRaceParameters.GetCarParameters(originalCar.Id);
                // The copy is rebuilt under the update guard, so change events raised while it is
                // assigned are not taken as edits.
                _updateWork.DoWorkIfNotUpdating(delegate
                {
                    try
                    {
                        _hasChanges = false;
                        CurrentCar = new CarViewModel(originalCar, _srvCar.GetDisplayCarColor(originalCar.Id, originalCar.Color, originalCar.Category), _srvCar.GetCarLocalColor(originalCar.CarNumber), _srvCar.GetAllDrivers(originalCar.Id)) {
                            BestClassColor = (_srvClass.GetClassByEventAndName(_srvContext.CurrentEventId, originalCar.Category) ?? _srvClass.GetDefaultClass(_srvContext.CurrentEventId))?.Color,
                            IsFLoutsideINOUT = _srvTrack.GetEventTrack(_srvContext.CurrentEventId)?.IsFLoutsideINOUT ?? false,
                            PitPosition = originalCar.PitPosition,
                            Drivers = drivers == null ? new DriversViewModel() : new DriversViewModel(from driver in drivers
                                                                                                                              where driver.CarId == originalCar.Id
                                                                                                                              select driver),
                            Ghosts = ghosts != null ? new GhostsViewModel(from ghost in ghosts
                                                                                      select ghost) : null,
                            RaceParameters = raceParams,
                            EditCarColor = null
                        };
                    }
                    catch (Exception ex)
                    {
                        _hasChanges = false;
                        Logger.Error("PresenterEditCar: Cancel Error" + ex.Message);
                    }
                });
            }
        }

        private bool CanCancel(object _)
        {
            return _hasChanges && !base.IsWorking;
        }

        private void ExecuteCreateCar(object _)
        {
            // The default pit position depends on the licence type. A track with IsFLoutsideINOUT
            // overrides it with FL_IN_PIT_OUT.
            CarPitStopPosition carPitStopPosition = LicenseInformation.Instance.IsWrxLicense ? CarPitStopPosition.FL_IN_PIT_OUT : CarPitStopPosition.IN_PIT_FL_OUT;
            var track = _srvTrack.GetEventTrack(_srvContext.CurrentEventId);
            if (track != null && track.IsFLoutsideINOUT)
            {
                carPitStopPosition = CarPitStopPosition.FL_IN_PIT_OUT;
            }

            var newCar = new CarViewModel {
                CarNumber = "",
                PitPosition = carPitStopPosition,
                Color = (Color)ColorConverter.ConvertFromString(_srvCar.GetDisplayCarColor(0L, null, "Transparent"))
            };
            View.ViewDispatcher.InvokeAsync(delegate
            {
                CurrentCar = newCar;
            });
        }

        private bool CanCreateCar(object _)
        {
            // Only admins can create a car, and only with no unsaved edit and no request in
            // flight. CanDeleteCar adds the need for a selected car.
            return _srvClient.UserLevel == MvpUserLevel.Admin && !_hasChanges && !IsWorking;
        }

        private void ExecuteDeleteCar(object _)
        {
            DeleteCar();
        }

        private bool CanDeleteCar(object _)
        {
            return _srvClient.UserLevel == MvpUserLevel.Admin && _currentCar != null && !_hasChanges && !IsWorking;
        }

        private void ExecuteUseClassColor(object _)
        {
            // A blank category uses the event's default class; otherwise the class named by the
            // category is used.
            Class obj = string.IsNullOrWhiteSpace(_currentCar?.Category) ? _srvClass.GetDefaultClass(_srvContext.CurrentEventId) : _srvClass.GetClassByEventAndName(_srvContext.CurrentEventId, _currentCar.Category);
            string localColor = _srvClass.GetClassLocalColor(_currentCar.Category);
            if (obj != null && obj.Color.HasValue)
            {
                View?.HideColorEditor();
                // The class's local colour, when set, wins over the class colour for both the
                // stored string and the shown colour.
                _currentCar.EditCarColor = localColor ?? obj.Color.ToString();
                var color = obj.Color.Value;
                try
                {
                    // If the local colour cannot be converted, the conversion throws and the shown
                    // colour falls back to the class colour.
                    color = (Color)ColorConverter.ConvertFromString(localColor);
                }
                catch (Exception)
                {
                    color = obj.Color.Value;
                }
                _currentCar.Color = color;
            }
        }

        private bool CanUseClassColor(object _)
        {
            return _currentCar != null && !IsWorking;
        }

        private void ExecuteResetCarColor(object _)
        {
            // The reset runs through the update guard, like the other reset commands.
            _updateWork.DoWorkIfNotUpdating(ResetCarColor);
        }

        private void ResetCarColor()
        {
            try
            {
                // Only a car with an edited colour is reset. The car then shows the display colour
                // worked out without a stored colour, and EditCarColor becomes null, which SaveCar
                // sends because _carColorChanged is set.
                if (!string.IsNullOrEmpty(_currentCar.EditCarColor))
                {
                    string driverColor = _srvCar.GetDisplayCarColor(_currentCar.Id, null, _currentCar.Category);
                    _currentCar.EditCarColor = null;
                    _currentCar.Color = (Color)ColorConverter.ConvertFromString(driverColor ?? "Transparent");
                    _carColorChanged = true;
                    HasChanges = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private bool CanResetCarColor(object _)
        {
            return _currentCar != null && !IsWorking;
        }

        private void ExecuteResetLocalCarColor(object _)
        {
            _updateWork.DoWorkIfNotUpdating(ResetLocalCarColor);
        }
        private void ResetLocalCarColor()
        {
            try
            {
                // Clearing both values makes SaveCar compare the stored local colour with null and
                // write null into the config when they differ.
                _currentCar.EditLocalCarColor = null;
                _currentCar.LocalColor = null;
                HasChanges = true;
            }
            catch (Exception)
            {
            }
        }

        private bool CanResetLocalCarColor(object _)
        {
            return _currentCar != null && !IsWorking;
        }

        private void ExecuteResetDriverColor(object obj)
        {
            _updateWork.DoWorkIfNotUpdating(delegate
            {
                // The command parameter is the driver to reset. Any other parameter does nothing.
                if (obj is Driver driver)
                {
                    driver.Color = null;
                    // Marking the colour as user-set makes SaveCar send the cleared colour instead
                    // of reloading the stored one, and recording the id makes sure the driver is
                    // sent.
                    _driverColorChanged[driver.Id] = true;
                    _changedDriverIds.Add(driver.Id);
                    HasChanges = true;
                }
            });
        }

        private bool CanResetDriverColor(object _)
        {
            return _currentCar != null && !IsWorking;
        }

        /// <summary>
        /// Bypasses the CurrentCar setter: no Duplicate, no handler changes and no RaceParameters
        /// notification. The caller must unsubscribe first.
        /// </summary>
        private void ClearCurrentCar()
        {
            _currentCar = null;
            OnPropertyChanged("CurrentCar");
        }

        /// <summary>
        /// Looks the car up in the car manager by the driver's CarId. A null result is filtered out
        /// by the caller.
        /// </summary>
        private Car GetCarOfDriver(Driver driver)
        {
            return _srvCar.CarMng.GetValue(driver.CarId);
        }

        private Car GetCarOfViewModel(CarViewModel carViewModel)
        {
            return _srvCar.CarMng.GetValue(carViewModel.Id);
        }

        /// <summary>
        /// Compares numbers ignoring case, so "12a" and "12A" count as the same number, and any car
        /// with the edited car's id is skipped.
        /// </summary>
        private bool IsOtherCarWithSameNumber(Car car)
        {
            return car.Id != _currentCar.Id && car.CarNumber.Equals(_currentCar.CarNumber, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
