/*
 * Backs a WPF screen for editing the classes of the current event: it lists them, lets the user
 * pick one, and edits a writable copy of the pick before sending it to the class service. Edits
 * are tracked by subscribing to change events on the copy and its ghosts; those handlers set
 * HasChanges unless _updateWork reports an update in progress. Saving and deleting set IsWorking
 * and only send requests. The service's result messages, handled in OnMvpMsgreceived, clear the
 * busy and dirty flags when they carry this client's InstanceId, and reload the list when they
 * carry a class list. Any code that replaces _currentClass must call EndCheckClassProperties on
 * the old copy first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ItemInitializer;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.Presenter
{
    public class PresenterEditClass : PresenterBaseWpf<IViewEditClass>
    {
        private readonly IServiceContextSelector _srvContext;
        private readonly IServiceClass _srvClass;
        private readonly IServiceRpcClient _srvClient;
        private readonly IServiceClientConfig _srvClientConfig;

        /// <summary>
        /// Shared guard for programmatic updates: the change handlers read its IsUpdating flag and
        /// skip marking the screen dirty while it is set, and reloads run through
        /// DoWorkIfNotUpdating.
        /// </summary>
        private readonly DoUpdateWork _updateWork = new DoUpdateWork();
        private readonly object _viewLocker = new object();

        /// <summary>
        /// Backing field for HasChanges; command checks and CloseView read it directly, so writes
        /// that bypass HasChanges send no property notification.
        /// </summary>
        private bool _dataHasChanges;
        /// <summary>
        /// The edited copy that the view binds to, never the instance held in Data; change handlers
        /// are attached to this object and its ghosts.
        /// </summary>
        private Class _currentClass;
        private ObservableCollection<Class> _data;
        private string _currentSelectedPropertyString;

        private ICommand _cmdSave;
        private ICommand _cmdCancel;
        private ICommand _cmdCreateClass;
        private ICommand _cmdDeleteClass;
        private ICommand _cmdResetCurrentClassColor;
        private ICommand _cmdResetCurrentLocalClassColor;

        public PresenterEditClass(
            IViewEditClass aView,
            IServiceContextSelector srvContext,
            IServiceClass srvClass,
            IServiceRpcClient srvClient,
            IServiceClientConfig srvClientConfig) : base(aView)
        {
            _srvContext = srvContext;
            _srvClass = srvClass;
            _srvClient = srvClient;
            _srvClientConfig = srvClientConfig;
            _data = new ObservableCollection<Class>();

            // Data update requests trigger a full Refresh; the set and delete results end a
            // pending save or delete and carry the updated class list.
            SubscribeMvpMsg(MvpMessages.MvpMessage_DataUpdateRequest);
            SubscribeMvpMsg(WcfMessagesIdentifier.WcfMessageSetClassResult, MsgPriority.Before);
            SubscribeMvpMsg(WcfMessagesIdentifier.WcfMessageDeleteClassResult, MsgPriority.Before);
        }

        public bool HasChanges
        {
            get => _dataHasChanges;
            // Raises the notification on every write, even when the value is unchanged.
            set
            {
                _dataHasChanges = value;
                OnPropertyChanged(nameof(HasChanges));
            }
        }

        public Class CurrentClass
        {
            get => _currentClass;
            // Handlers are detached from the old copy before the field is replaced; otherwise
            // edits on a copy the view no longer shows would still set HasChanges.
            set
            {
                EndCheckClassProperties();

                // A null value clears the selection and skips the ghost handling below; handlers
                // are then attached to nothing.
                _currentClass = value != null ? value.CreateWritableCopy<Class>() : null;
                if (_currentClass != null)
                {
                    // Ghosts are read from the incoming value, not from the copy, so the copy's
                    // collection is always rebuilt here.
                    if (value.Ghosts.IsNullOrEmpty<Ghost>())
                    {   // For compatibility, handle null collection case.
                        _currentClass.Ghosts = new ObservableCollection<Ghost>();
                    }
                    else
                    {   // Filter off non-local ghosts. Prepare for modification
                        // Only ghosts with IsLocal set are kept. For example, a class with ghosts
                        // A (local) and B (not local) is edited with only a copy of A.
                        _currentClass.Ghosts = new ObservableCollection<Ghost>(
                            value.Ghosts.Where(g => g.IsLocal).Select(g => g.CreateWritableCopy<Ghost>()));
                    }
                }

                BeginCheckClassProperties();
                OnPropertyChanged(nameof(CurrentClass));
                // GhostItemInitializer is built from CurrentClass on every read, so it has to be
                // re-announced whenever the selection changes.
                OnPropertyChanged(nameof(GhostItemInitializer));
            }
        }

        public ObservableCollection<Class> Data
        {
            get => _data;
            set
            {
                _data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        public string CurrentSelectedProperty
        {
            get => _currentSelectedPropertyString;
            set
            {
                _currentSelectedPropertyString = value;
                OnPropertyChanged(nameof(CurrentSelectedProperty));
            }
        }

        /// <summary>
        /// Returns a new initializer each time it is read, bound to whatever CurrentClass is at
        /// that moment, including null.
        /// </summary>
        public GhostItemInitializer GhostItemInitializer => new GhostItemInitializer(CurrentClass);

        /// <summary>
        /// Each command is created once on first read and then reused. Its enabled state comes from
        /// the paired Can method.
        /// </summary>
        public ICommand CmdSave
        {
            get
            {
                if (_cmdSave == null)
                    _cmdSave = new RelayCommand(Save, CanSave);

                return _cmdSave;
            }
        }

        public ICommand CmdCancel
        {
            get
            {
                if (_cmdCancel == null)
                    _cmdCancel = new RelayCommand(Cancel, CanCancel);

                return _cmdCancel;
            }
        }

        public ICommand CmdCreateClass
        {
            get
            {
                if (_cmdCreateClass == null)
                    _cmdCreateClass = new RelayCommand(CreateClass, CanCreateClass);

                return _cmdCreateClass;
            }
        }

        public ICommand CmdDeleteClass
        {
            get
            {
                if (_cmdDeleteClass == null)
                    _cmdDeleteClass = new RelayCommand(DeleteClass, CanDeleteClass);

                return _cmdDeleteClass;
            }
        }

        public ICommand CmdResetCurrentClassColor
        {
            get
            {
                if (_cmdResetCurrentClassColor == null)
                    _cmdResetCurrentClassColor = new RelayCommand(ResetClassColor, CanResetClassColor);

                return _cmdResetCurrentClassColor;
            }
        }

        public ICommand CmdResetCurrentLocalClassColor
        {
            get
            {
                if (_cmdResetCurrentLocalClassColor == null)
                    _cmdResetCurrentLocalClassColor = new RelayCommand(ResetLocalClassColor, CanResetLocalClassColor);

                return _cmdResetCurrentLocalClassColor;
            }
        }

        /// <summary>
        /// Detaches the edit handlers and clears the selection synchronously on the UI thread, then
        /// reloads the list; the new list is posted to the dispatcher, so it arrives after this
        /// method returns.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            EndCheckClassProperties();
            View.ViewDispatcher.Invoke(ResetClassColor);
            LoadData();
        }

        /// <summary>
        /// Handles both this client's results and those triggered by other clients, which is why
        /// the list reload below does not depend on InstanceId.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMessages.MvpMessage_DataUpdateRequest:
                        Refresh();
                        break;

                    case WcfMessagesIdentifier.WcfMessageSetClassResult:
                        // An argument of the wrong type ends handling for this message without
                        // reloading.
                        if (!(args is WcfMsgSetClass.Results setResult))
                            return;

                        // The busy and dirty flags are cleared only when this client sent the
                        // request and is still waiting. A result from another instance leaves a
                        // pending local save untouched.
                        if (setResult.InstanceId == _srvClient.InstanceId && IsWorking)
                        {
                            HasChanges = false;
                            IsWorking = false;
                        }

                        if (setResult.ClassList != null)
                        {
                            // The class list is filtered to the current event and replaces Data.
                            // When _updateWork is already updating, the reload is skipped.
                            LoadDataFromMessage(setResult.ClassList);
                        }

                        break;

                    case WcfMessagesIdentifier.WcfMessageDeleteClassResult:
                        if (!(args is WcfMsgDeleteClass.Results deleteResult))
                            return;

                        // Same handshake as for set results: only this instance's pending delete
                        // clears the flags.
                        if (deleteResult.InstanceId == _srvClient.InstanceId && IsWorking)
                        {
                            HasChanges = false;
                            IsWorking = false;
                        }

                        if (deleteResult.ClassList != null)
                        {
                            LoadDataFromMessage(deleteResult.ClassList);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.OnMvpMsgreceived - " + ex.Message);
            }
        }

        /// <summary>
        /// CloseView asks for confirmation only when there are unsaved edits; a false answer from
        /// the dialog cancels the close. Handlers are detached before closing so the edited copy
        /// stops raising change notifications into this presenter.
        /// </summary>
        public override void CloseView()
        {
            // Stays false unless the confirmation callback has run with a false answer before the
            // check below, so a screen without edits closes with no prompt.
            bool cancelClose = false;
            if (_dataHasChanges)
            {
                View.ShowConfirmationMessage(
                    "You have unsaved changes !\nAre you sure you want to leave ?",
                    (b) => cancelClose = !b);
            }

            if (cancelClose)
            {
                return;
            }

            // Handlers are detached only on the path that actually closes.
            this.EndCheckClassProperties();

            base.CloseView();
        }

        #region Private data initialization methods

        private void LoadData()
        {
            try
            {
                // Fetched on the calling thread. Only the assignment to Data is posted to the UI
                // dispatcher, and a null result leaves the current list as it is.
                var data = _srvClass.GetAllclass(_srvContext.CurrentEventId);
                if (data != null)
                {
                    View.ViewDispatcher.InvokeAsync(() => Data = new ObservableCollection<Class>(data));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.LoadData - " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces Data with copies of the classes that belong to the current event. Unlike
        /// LoadData, it assigns Data directly on the calling thread rather than through the
        /// dispatcher.
        /// </summary>
        private void LoadDataFromMessage(Class[] data)
        {
            if (data == null) return;

            try
            {
                // The event id is read once, before the filter runs. For example, with event 12
                // and a message holding classes for events 12 and 15, only the event-12 classes
                // are kept.
                long eventId = _srvContext.CurrentEventId;
                _updateWork.DoWorkIfNotUpdating(() =>
                {
                    Data = new ObservableCollection<Class>(
                        data.Where(c => c.EventId == eventId)
                        .Select(c => c.CreateWritableCopy<Class>()));
                });
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.LoadDataFromMessage - " + ex.Message);
            }
        }

        /// <summary>
        /// Removes every class whose Id appears in the given array from the current list. For
        /// example, Data with ids 3, 5 and 8 and an array holding 5 leaves 3 and 8.
        /// </summary>
        private void LoadDataFromMessage(long[] data)
        {
            if (data == null) return;

            try
            {
                _updateWork.DoWorkIfNotUpdating(() =>
                {
                    Data = new ObservableCollection<Class>(
                        Data.Where(c => !data.Contains(c.Id)));
                });
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.LoadDataFromMessage - " + ex.Message);
            }
        }

        #endregion //  Private data initialization methods

        #region Commands methods

        /// <summary>
        /// Shared handler for property changes on the edited class and on each ghost. Changes made
        /// while _updateWork is updating are treated as programmatic and leave HasChanges alone.
        /// </summary>
        private void OnSelectedClassendCheckClassProperties(object sender, PropertyChangedEventArgs e)
        {
            if (!_updateWork.IsUpdating)
            {   // Only when user is doing something (i.e. not in an update).
                HasChanges = true;
            }
        }

        /// <summary>
        /// Returns true without doing anything when there are no edits. Otherwise it validates,
        /// marks the presenter busy and sends the copy. A true result means only that the request
        /// was sent; the flags are cleared later by the set-result message.
        /// </summary>
        private bool SelectAndCheckClass()
        {
            try
            {
                if (_dataHasChanges)
                {
                    // Validate Data before sending changes to server
                    if (!this.CheckClass())
                        return false;

                    // Set before the requests so that Save, Cancel, Create and Delete are all
                    // disabled until the result arrives.
                    IsWorking = true;

                    // Update local color. Nothing to be passed to server
                    if (_srvClass.GetClassLocalColor(_currentClass.Name) != _currentClass.LocalClassColor)
                    {
                        // The local color lives only in the client configuration, keyed by class
                        // name. The whole config is read, one entry is changed, and the config is
                        // written back.
                        LorroRixClientConfig filesConfig = _srvClientConfig.ConfigMng.GetValue();
                        filesConfig.LocalClassColors[_currentClass.Name] = _currentClass.LocalClassColor;
                        _srvClientConfig.ConfigMng.SetValue(filesConfig);
                    }

                    // A further copy of the edited class is sent together with its name, so later
                    // edits on the screen do not change the object handed to the service.
                    _srvClass.AskSetclass(
                        new List<Class>(new Class[] { _currentClass.CreateWritableCopy<Class>() }),
                        new string[] { _currentClass.Name });
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.SaveDataIfNeeded - " + ex.Message);

                // On any failure the busy flag is released so that the commands become available
                // again; HasChanges stays set, so the edits are kept.
                IsWorking = false;
                return false;
            }
        }

        private void CreateClass(object arg)
        {
            // The new class is built for the current event on the calling thread. Adding and
            // selecting it happen together on the dispatcher.
            Class newClass = Class.CreateNewClass(_srvContext.CurrentEventId);

            View.ViewDispatcher.InvokeAsync(
                () =>
                {
                    Data.Add(newClass);
                    // The list holds newClass, while the editor works on a copy of it. The copy is
                    // what Save sends, and Cancel later removes the listed entry by its id.
                    CurrentClass = newClass.CreateWritableCopy<Class>();
                    BeginCheckClassProperties();
                });
        }

        private bool CanCreateClass(object arg)
        {
            // Creation is for admins only, and is blocked while edits are unsaved or a request is
            // pending, so the new selection cannot discard edits.
            return (_srvClient.UserLevel == MvpUserLevel.Admin && !_dataHasChanges && !IsWorking);
        }

        private void DeleteClass(object obj)
        {
            try
            {
                if (_currentClass == null) return;
                // The default class can never be deleted; the same rule disables the command in
                // CanDeleteClass.
                if (_currentClass.IsDefaultClass) return;

                // Stays false unless the confirmation callback reports a true answer before the
                // check below, so a declined or unanswered prompt sends nothing.
                bool isConfirmed = false;
                base.View.ShowConfirmationMessage(
                    "Class data will be lost.\nDelete class ?",
                    (b) => isConfirmed = b);

                if (isConfirmed)
                {
                    // The id is captured before the request. IsWorking stays set until a delete
                    // result with this client's InstanceId arrives.
                    long idToDelete = _currentClass.Id;

                    IsWorking = true;
                    _srvClass.AskDeleteclass(new List<long> { idToDelete });
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PresenterEditClass.Delete - " + ex.Message);

                // Releases the busy flag if the confirmation or the request throws.
                IsWorking = false;
            }
        }
        private bool CanDeleteClass(object obj)
        {
            return
                _srvClient.UserLevel == MvpUserLevel.Admin &&
                _currentClass != null &&
                !_currentClass.IsDefaultClass &&
                !_dataHasChanges &&
                !IsWorking;
        }

        private void Save(object obj)
        {
            // The returned success flag is ignored; validation failures are already reported to
            // the user inside CheckClass.
            SelectAndCheckClass();
        }
        private bool CanSave(object obj)
        {
            return (_dataHasChanges && !IsWorking);
        }

        private void Cancel(object obj)
        {
            // Cancel clears the dirty flag first. An unsaved new class, which has an id of zero or
            // below, is removed from the list and deselected. Any other class is reloaded from the
            // service and wrapped in an update, so the reload does not mark the screen dirty again.
            HasChanges = false;
            if (CurrentClass != null)
            {
                this.EndCheckClassProperties();
                View.ViewDispatcher.InvokeAsync(() =>
                {
                    CurrentSelectedProperty = string.Empty;

                    // Unsaved classes are recognised by an Id of zero or below. For example, a
                    // list with ids 3, 5 and 0 becomes 3 and 5, and the selection is cleared.
                    if (CurrentClass.Id <= 0)
                    {
                        HasChanges = false;
                        Data = new ObservableCollection<Class>(Data.Where(c => c.Id > 0));
                        CurrentClass = null;
                        return;
                    }

                    // The stored version is fetched by id from the service. When the service
                    // returns null, the handlers stay detached and the edited copy stays on
                    // screen.
                    Class source = _srvClass.GetClass(_currentClass.Id);
                    if (source != null)
                    {
                        _updateWork.DoWorkIfNotUpdating(() =>
                        {
                            CurrentClass = source.CreateWritableCopy<Class>();
                            BeginCheckClassProperties();
                        });
                    }
                });
            }
        }

        private bool CanCancel(object obj)
        {
            return _dataHasChanges && !IsWorking;
        }

        /// <summary>
        /// Clears the class color on the edited copy. Through the property change handler this
        /// marks the screen dirty, and the change is sent only on Save.
        /// </summary>
        private void ResetClassColor(object obj)
        {
            if (_currentClass != null)
            {
                _currentClass.Color = null;
            }
        }
        private bool CanResetClassColor(object obj)
        {
            // Enabled only when a class is selected, it has a color to clear, and no request is
            // pending.
            return (_currentClass?.Color != null && !IsWorking);
        }

        /// <summary>
        /// Clears LocalColor on the copy; this marks the screen dirty the same way as the class
        /// color reset.
        /// </summary>
        private void ResetLocalClassColor(object obj)
        {
            if (_currentClass != null)
            {
                _currentClass.LocalColor = null;
            }
        }

        private bool CanResetLocalClassColor(object obj)
        {
            return (_currentClass?.LocalColor != null && !IsWorking);
        }

        #endregion //  Commands methods

        #region Support methods

        /// <summary>
        /// Used by Refresh: it drops the selection without going through the CurrentClass setter,
        /// so no handlers are detached here and the caller has to detach them first.
        /// </summary>
        private void ResetClassColor()
        {
            _currentClass = null;
            OnPropertyChanged(nameof(CurrentClass));
            OnPropertyChanged(nameof(GhostItemInitializer));
        }

        /// <summary>
        /// Runs the checks in a fixed order and reports only the first failure to the user through
        /// the view. It returns false, without a message, when no class is selected.
        /// </summary>
        private bool CheckClass()
        {
            if (_currentClass == null) return false;
            if (string.IsNullOrWhiteSpace(_currentClass.Name))
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Name property cannot be empty");
                return false;
            }

            // A blank short name is allowed; only a non-blank one is limited to 5 characters.
            if (!string.IsNullOrWhiteSpace(_currentClass.ShortName) &&
                _currentClass.ShortName.Length > 5 )
            {
                base.View.DisplayMessage(
                    "Data error",
                    "ShortName property cannot be longer than 5 characters");
                return false;
            }

            // Names are compared against the classes stored for the current event, skipping the
            // class with the same Id. The edited name is trimmed and the comparison ignores case,
            // so " gt3 " clashes with a stored "GT3".
            IEnumerable<Class> dataList = _srvClass.GetAllclass(_srvContext.CurrentEventId);
            if (dataList.Any(c => c.Id != _currentClass.Id &&
                                  c.Name.Equals(_currentClass.Name.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                base.View.DisplayMessage(
                    "Data error",
                    "A class with this Name already exists.");
                return false;
            }

            // A missing reference lap time is allowed, while a value of 0 or below is rejected.
            if (_currentClass.LapTimeRef.HasValue && _currentClass.LapTimeRef <= 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid reference lap time");
                return false;
            }
            if (_currentClass.LapStint <= 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid stint lap count value");
                return false;
            }
            if (_currentClass.PitStopTime < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid pit stop time");
                return false;
            }
            if (_currentClass.LastPitStopTime < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid last pit stop time");
                return false;
            }
            if (_currentClass.StintDuration <= 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid stint duration");
                return false;
            }
            if (_currentClass.DrivingTimeMaxTimeInRace < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time limit");
                return false;
            }
            if (_currentClass.DrivingTimeMinTimeInRace < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time minimum time per driver");
                return false;
            }
            // Both limits have already been checked for negative values; the minimum may equal the
            // maximum. For example, a minimum of 60 and a maximum of 45 is rejected.
            if (_currentClass.DrivingTimeMinTimeInRace > _currentClass.DrivingTimeMaxTimeInRace)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time minimum time or limit");
                return false;
            }
            if (_currentClass.DrivingTimeMaxTimeInWindow < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time window duration");
                return false;
            }
            if (_currentClass.DrivingTimeWindowSize < 0)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time sliding window size");
                return false;
            }
            // The window must be at least as long as the time allowed inside it. For example, a
            // window of 60 with a maximum of 45 passes, while a window of 30 with a maximum of 45
            // fails.
            if (_currentClass.DrivingTimeWindowSize < _currentClass.DrivingTimeMaxTimeInWindow)
            {
                base.View.DisplayMessage(
                    "Data error",
                    "Invalid driving time window size compare to max instant time");
                return false;
            }

            if (!_currentClass.Ghosts.IsNullOrEmpty<Ghost>())
            {
                foreach (Ghost ghost in _currentClass.Ghosts)
                {
                    if (string.IsNullOrWhiteSpace(ghost.ShortName))
                    {
                        base.View.DisplayMessage(
                            "Data error",
                            "Ghost ShortName cannot be empty.");
                        return false;
                    }
                    if (ghost.ShortName.Length > 5)
                    {
                        base.View.DisplayMessage(
                            "Data error",
                            "Ghost ShortName property cannot be longer than 5 characters");
                        return false;
                    }
                    // Duplicates are found with an exact, case-sensitive comparison, so "A1" and
                    // "a1" both pass. Every ghost short name is already non-blank by the time this
                    // count runs for it.
                    if (_currentClass.Ghosts.Count(g => g.ShortName.Equals(ghost.ShortName)) > 1)
                    {
                        base.View.DisplayMessage(
                            "Data error",
                            $"This class contains more than one ghost with ShortName = {ghost.ShortName}.");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Attaches the dirty-tracking handlers to the class, its ghost collection and each current
        /// ghost. EndCheckClassProperties must be called on the same instance to remove them.
        /// </summary>
        private void BeginCheckClassProperties()
        {
            if (_currentClass != null)
            {
                _currentClass.PropertyChanged += OnSelectedClassendCheckClassProperties;
                if (_currentClass.Ghosts != null)
                {
                    _currentClass.Ghosts.CollectionChanged += CurrentClass_Ghosts_CollectionChanged;
                    foreach (Ghost ghost in _currentClass.Ghosts)
                    {
                        ghost.PropertyChanged += OnSelectedClassendCheckClassProperties;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps ghost handlers in step with the collection: added ghosts get the property handler
        /// and removed ones lose it. During an update nothing is attached or marked dirty.
        /// </summary>
        private void CurrentClass_Ghosts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_updateWork.IsUpdating)
            {   // Only when user is doing something (i.e. not in an update).
                HasChanges = true;
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    if (e.NewItems != null)
                    {
                        foreach (object ghost in e.NewItems)
                        {
                            if (ghost is Ghost f)
                            {
                                f.PropertyChanged += OnSelectedClassendCheckClassProperties;
                            }
                        }
                    }
                }
                else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    if (e.OldItems != null)
                    {
                        foreach (object ghost in e.OldItems)
                        {
                            if (ghost is Ghost f)
                            {
                                f.PropertyChanged -= OnSelectedClassendCheckClassProperties;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of BeginCheckClassProperties; it is safe to call with no selection.
        /// </summary>
        private void EndCheckClassProperties()
        {
            if (_currentClass != null)
            {
                _currentClass.PropertyChanged -= OnSelectedClassendCheckClassProperties;
                if (_currentClass.Ghosts != null)
                {
                    _currentClass.Ghosts.CollectionChanged -= CurrentClass_Ghosts_CollectionChanged;
                    foreach (Ghost ghost in _currentClass.Ghosts)
                    {
                        ghost.PropertyChanged -= OnSelectedClassendCheckClassProperties;
                    }
                }
            }
        }

        #endregion //  Support methods
    }
}
