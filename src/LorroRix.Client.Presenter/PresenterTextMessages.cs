/*
 * Keeps a filtered, time-ordered copy of the text-message service's shared message list for a WPF
 * view. Filters come from the chosen media, the normal/urgent/follow category flags and the chosen
 * tags, and IsSelected applies them. A full reload builds the media list from the current event's
 * video streams, reloads the tags and restores the saved media choice. That choice then rebuilds
 * the message list through UpdateTitle and UpdateTextMessages. After that, the service's
 * ListChanged and ItemRemoved events add or remove single messages, and _lock guards changes to
 * the bound lists across the UI thread and background tasks.
 */
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Presenter for the text-message view; it is built on the async WPF presenter base and uses
    /// the car/driver, context, event/session, race-time and text-message services.
    /// </summary>
    public class PresenterTextMessages : PresenterAsyncWpf<IViewTextMessages>,
                                         IPresenterTextMessages
    {
        #region Fields
        private readonly IServiceCarDriver _srvCarDriver;

        private readonly IServiceContextSelector _srvContext;

        private readonly IServiceEventSession _srvEventSession;

        private readonly IServiceRaceTime _srvRaceTime;

        private readonly IServiceTextMessage _srvTextMessage;

        /// <summary>
        /// Only the messages that pass IsSelected, kept in ascending StartTime order; the view
        /// binds to this list, and code changes it only while holding _lock.
        /// </summary>
        private readonly CrossThreadBindingList<TextMessageViewModel> _textMessages;

        private readonly CrossThreadBindingList<MediaViewModel> _medias;

        /// <summary>
        /// Lock object handed to WPF so the binding engine can read _textMessages while other
        /// threads change it; it is separate from _lock.
        /// </summary>
        private readonly object _textMessagesSyncLock;

        /// <summary>
        /// Guards changes to _textMessages, _medias and _allTags, and the rebuild of
        /// _mediasSelection. Monitor locks are re-entrant, so nested lock calls on the same thread
        /// do not deadlock.
        /// </summary>
        private readonly object _lock;

        /// <summary>
        /// Taken from the thread that builds the presenter and passed to both cross-thread lists;
        /// it is null if that thread has no synchronization context.
        /// </summary>
        private SynchronizationContext _syncContext;

        /// <summary>
        /// When true, SelectCurrentTextMessage moves the view to the service's current message;
        /// when false it does nothing.
        /// </summary>
        private bool _followRaceTime;

        /// <summary>
        /// Media names that IsSelected matches against a message's From value or its car's media;
        /// the SelectedMedias setter refills it.
        /// </summary>
        private List<string> _selectedMediaNames;

        private List<object> _selectedMedias;

        /// <summary>
        /// Set only while EndInitializing resets the media bindings, so the SelectedMedias setter
        /// ignores whatever the view pushes back during that reset.
        /// </summary>
        private bool _isResettingMedias;

        // Sauvegarde de la selection des médias uniquement pour la configuration
        private string[] _mediasSelection;

        /// <summary>
        /// True during a full rebuild in UpdateTextMessages; the list-change handler and
        /// SelectCurrentTextMessage skip their work while it is set.
        /// </summary>
        private bool _isUpdatingTextMessages;

        private bool _showNormal;

        private bool _showUrgent;

        private bool _showFollow;

        /// <summary>
        /// Tags a message must share at least one of; an empty list turns tag filtering off.
        /// </summary>
        private List<string> _selectedTags;
        #endregion


        #region Constructor
        public PresenterTextMessages(IViewTextMessages view,
                                     IServiceContextSelector srvCtx,
                                     IServiceCarDriver srvCar,
                                     IServiceEventSession srvEventSession,
                                     IServiceRaceTime srvRaceTime,
                                     IServiceTextMessage srvTextMessage)
            : base(view, 2000)
        {
            _allTags = new CrossThreadBindingList<Tuple<string>>();
            _textMessagesSyncLock = new object();
            _lock = new object();
            _selectedTags = new List<string>();
            _srvContext = srvCtx;
            _srvCarDriver = srvCar;
            _srvEventSession = srvEventSession;
            _srvRaceTime = srvRaceTime;
            _srvTextMessage = srvTextMessage;
            // Must run before the two bound lists below are built, because both receive this
            // context.
            _syncContext = SynchronizationContext.Current;
            _selectedMediaNames = new List<string>();
            _selectedMedias = new List<object>();

            // Listes pour l'affichage lié à la vue
            _textMessages = new CrossThreadBindingList<TextMessageViewModel>(false, _syncContext);
            // Registers _textMessagesSyncLock with WPF for this collection; this is not done for
            // _medias.
            BindingOperations.EnableCollectionSynchronization(_textMessages, _textMessagesSyncLock);
            _medias = new CrossThreadBindingList<MediaViewModel>(false, _syncContext);
            // These handlers are removed again in CloseView; while attached, the service holds a
            // reference to this presenter and keeps calling it.
            _srvTextMessage.ViewModelMessages.ListChanged += OnViewModelMessagesListChanged;
            _srvTextMessage.ViewModelMessages.ItemRemoved += OnViewModelMessagesItemRemoved;

            // All three message categories start visible, and BeforeLoadViewOptions may later
            // override them from saved options.
            _showNormal = true;
            _showUrgent = true;
            _showFollow = true;

            // S'abonner aux messages
            SubscribeMvpMsg(Messages.MessageReloadData, MsgPriority.Before);
            // Only MessageReloadData uses MsgPriority.Before; the other five messages are
            // subscribed at Normal.
            SubscribeMvpMsg(Messages.MessageReloadedData, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.MsgIsrIntercomTalking, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.MsgStartLoad, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.MsgEndLoad, MsgPriority.Normal);
            SubscribeMvpMsg(Messages.MsgChangedTab, MsgPriority.Normal);
        }
        #endregion


        #region Properties
        public CrossThreadBindingList<TextMessageViewModel> TextMessages => _textMessages;

        public CrossThreadBindingList<MediaViewModel> Medias => _medias;

        private readonly CrossThreadBindingList<Tuple<string>> _allTags;
        public CrossThreadBindingList<Tuple<string>> AllTags => _allTags;

        /// <summary>
        /// Turning following on jumps straight to the current message; turning it off leaves the
        /// current selection as it is.
        /// </summary>
        public bool FollowRaceTime
        {
            get => _followRaceTime;
            set
            {
                if (_followRaceTime != value)
                {
                    _followRaceTime = value;
                    if (value)
                        SelectCurrentTextMessage();
                    OnPropertyChanged(nameof(FollowRaceTime));
                }
            }
        }

        public string[] MediasSelection => _mediasSelection;

        /// <summary>
        /// Joins the tags with single spaces, the same format BeforeLoadViewOptions splits apart;
        /// for example, ["pit","flag"] gives "pit flag".
        /// </summary>
        public string ShowTags => string.Join(" ", _selectedTags);

        /// <summary>
        /// The view passes its selected items here, and each one must be a string for the Cast to
        /// succeed. A null value clears the existing lists in place instead of replacing them.
        /// </summary>
        public List<object> SelectedMedias
        {
            get => _selectedMedias;
            set
            {
                if (_isResettingMedias)
                    return;

                if (value is not null)
                {
                    _selectedMedias = value;
                    _selectedMediaNames = value.Cast<string>()?.ToList();
                }
                else
                {
                    _selectedMedias.Clear();
                    _selectedMediaNames.Clear();
                }

                // Mis à jour du flux des textes
                if (!IsInitializing)
                {
                    // Outside initialization, the title update, list rebuild and save run on a
                    // thread-pool task so the setter returns at once; during initialization they
                    // run inline and finish before initialization ends.
                    Task.Run(() =>
                    {
                        UpdateTitle();
                        SaveMediasSelection();
                    });
                }
                else
                {
                    UpdateTitle();
                    SaveMediasSelection();
                }

                OnPropertyChanged(nameof(SelectedMedias));
            }
        }

        public bool ShowNormal
        {
            get => _showNormal;
            set
            {
                // A change to any category flag rebuilds the message list, and setting the same
                // value does nothing.
                if (_showNormal != value)
                {
                    _showNormal = value;
                    RefreshTextMessages();
                    OnPropertyChanged(nameof(ShowNormal));
                }
            }
        }

        public bool ShowUrgent
        {
            get => _showUrgent;
            set
            {
                if (_showUrgent != value)
                {
                    _showUrgent = value;
                    RefreshTextMessages();
                    OnPropertyChanged(nameof(ShowUrgent));
                }
            }
        }

        public bool ShowFollow
        {
            get => _showFollow;
            set
            {
                if (_showFollow != value)
                {
                    _showFollow = value;
                    RefreshTextMessages();
                    OnPropertyChanged(nameof(ShowFollow));
                }
            }
        }

        public List<string> SelectedTags
        {
            get => _selectedTags;
            set
            {
                // The check compares references, so assigning a new list with the same tags still
                // triggers a rebuild. Changing the current list in place does not, and the
                // notification raised is for ShowTags.
                if (_selectedTags != value)
                {
                    _selectedTags = value;
                    RefreshTextMessages();
                    OnPropertyChanged(nameof(ShowTags));
                }
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand.
        /// </summary>
        public ICommand CmdRefresh => new RelayCommand(ExecuteRefresh, CanExecuteRefresh);
        #endregion


        #region IPresenter
        /// <summary>
        /// Writes the fields directly and skips the property setters, so restoring options triggers
        /// no rebuild and no notification. Other persistence types are ignored, and exceptions are
        /// only logged as warnings.
        /// </summary>
        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                if (persistenceData is not ViewTextMessagesPersistenceData viewTextMessagesPersistenceData)
                    return;

                _mediasSelection = viewTextMessagesPersistenceData.Selected;
                _followRaceTime = viewTextMessagesPersistenceData.FollowRacetime;
                _showNormal = viewTextMessagesPersistenceData.ShowNormal;
                _showUrgent = viewTextMessagesPersistenceData.ShowUrgent;
                _showFollow = viewTextMessagesPersistenceData.ShowFollow;
                _selectedTags.Clear();
                // Splitting on single spaces keeps empty entries, so "a  b" gives "a", "" and "b".
                if (!string.IsNullOrEmpty(viewTextMessagesPersistenceData.ShowTags))
                    foreach (string tag in viewTextMessagesPersistenceData.ShowTags.Split(' '))
                        _selectedTags.Add(tag);
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - BeforeLoadViewOptions : {ex.Message}");
            }
        }

        public override void Refresh()
        {
            // If the licence lacks the ViewTextMessages permission, the view is closed rather than
            // refreshed.
            if (!LorroRix.ObjectData.Helpers.LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.ViewTextMessages))
                CloseView();
            else
                Refresh(true);
        }

        public override void CloseView()
        {
            // Detaches the service events before the base close so no more list changes reach a
            // closed presenter.
            _srvTextMessage.ViewModelMessages.ListChanged -= OnViewModelMessagesListChanged;
            _srvTextMessage.ViewModelMessages.ItemRemoved -= OnViewModelMessagesItemRemoved;

            base.CloseView();
        }

        /// <summary>
        /// Does nothing while this presenter or the text-message service is still initializing.
        /// Otherwise it runs the base refresh, then ReInitBlockingCollection, then Initialize and
        /// SelectCurrentTextMessage, either on a task or inline.
        /// </summary>
        public void Refresh(bool asynchrone)
        {
            if (IsInitializing || _srvTextMessage.IsInitializing)
                return;

            base.Refresh();
            ReInitBlockingCollection();

            if (asynchrone)
                Task.Run(() =>
                {
                    Initialize();
                    SelectCurrentTextMessage();
                });
            else
            {
                Initialize();
                SelectCurrentTextMessage();
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case Messages.MessageReloadData:
                    case Messages.MessageReloadedData:
                        // The reload messages refresh inline, so the data is rebuilt before this
                        // handler returns.
                        Refresh(false);
                        break;

                    case Messages.MsgChangedTab:
                        // A tab change reloads only when a session is selected, meaning the
                        // session id is greater than zero.
                        if (_srvContext.CurrentSessionId <= 0)
                            break;
                        Refresh(false);
                        break;

                    case Messages.MsgIsrIntercomTalking:
                        SelectCurrentTextMessage();
                        break;

                    case Messages.MsgStartLoad:
                        // MsgStartLoad and MsgEndLoad bracket a bulk load. The end resets the
                        // bindings so the view reads the whole list again, and then it re-selects
                        // the current message.
                        lock (_lock)
                            _textMessages.BeginUpdate();
                        break;

                    case Messages.MsgEndLoad:
                        lock (_lock)
                        {
                            _textMessages.EndUpdate();
                            _textMessages.ResetBindings();
                        }

                        SelectCurrentTextMessage();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - OnMvpMsgReceived : {ex.Message}");
            }
        }

        /// <summary>
        /// Returns true only for a visible message that passes the category test, the tag test and
        /// the media test. A normal message is neither urgent nor follow. A message that is both
        /// urgent and follow passes if either ShowUrgent or ShowFollow is on.
        /// </summary>
        public bool IsSelected(TextMessageViewModel vm)
        {
            if (!vm.IsVisible)
                return false;

            if (!ShowNormal && !vm.IsUrgent && !vm.IsFollow)
                return false;

            if ((ShowNormal && !vm.IsUrgent && !vm.IsFollow)
            || (ShowUrgent && vm.IsUrgent)
            || (ShowFollow && vm.IsFollow))
            {
                if (!_selectedTags.IsNullOrEmpty())
                {
                    // When tags are selected, a message with no tags always fails. Otherwise one
                    // shared tag is enough: with selected {"pit"}, the tags "pit  safety" split
                    // into "pit", "" and "safety", the empty entry is dropped, and "pit" matches.
                    if (string.IsNullOrEmpty(vm.Tags))
                        return false;
                    bool hastag = false;
                    foreach (string tag in vm.Tags.Split(' ').Where(x => !string.IsNullOrEmpty(x)))
                        if (_selectedTags.Any(selectedtag => selectedtag == tag))
                        {
                            hastag = true;
                            break;
                        }
                    if (!hastag)
                        return false;
                }

                // The media test passes if the sender name From is itself a selected media name.
                if (_selectedMediaNames.Contains(vm.From))
                    return true;

                // Otherwise the test passes if any media whose name is selected belongs to the
                // message's car, matched by CarId.
                if (vm.Car is not null)
                    return _selectedMediaNames.Any(media => _medias.Any(m => m.CarId == vm.Car.Id && media == m.MediaName));
            }

            return false;
        }

        public void PlayAudio(TextMessageViewModel vm) => SendMvpMsg(Messages.MsgIsrPlayTextMessage, vm);

        public void EditMessage(TextMessageViewModel vm)
        {
            // Builds a separate view model from the message the manager stores under this id and
            // keeps the bound item's car. The dialog therefore works on that new object and is
            // owned by the main presenter's view.
            TextMessageViewModel msg = new(_srvTextMessage.TextMsgMng.GetTextMessage(vm.Id), vm.Car);
            ViewManager.ShowDialog(PresenterNames.PresenterTextMessagesEdit, msg, ViewManager?.MainPresenter?.ViewInterface);
        }

        /// <summary>
        /// Rebuilds the tag list for the current session, sorted and without empty entries. It then
        /// drops any selected tag that no longer exists: with selected {"pit","old"} and session
        /// tags {"flag","pit"}, the selection becomes {"pit"}, ShowTags changes and the message
        /// list is rebuilt.
        /// </summary>
        public void LoadTags()
        {
            lock (_lock)
            {
                try
                {
                    _allTags.BeginUpdate();
                    _allTags.Clear();
                    IEnumerable<string> tags = _srvTextMessage.GetAllTags(_srvContext.CurrentSessionId);
                    if (!tags.IsNullOrEmpty())
                        foreach (string tag in tags.Where(x => !string.IsNullOrEmpty(x)).OrderBy(x => x))
                            _allTags.Add(new Tuple<string>(tag));

                    List<string> tempselectedtag = new();
                    bool taginvalid = false;
                    foreach (string tag in _selectedTags)
                        if (_allTags.Any(x => x.Item1 == tag))
                            tempselectedtag.Add(tag);
                        else
                            taginvalid = true;
                    if (taginvalid)
                    {
                        _selectedTags.Clear();
                        _selectedTags.AddRange(tempselectedtag);
                        OnPropertyChanged(nameof(ShowTags));
                        // Runs while _lock is held. During initialization the rebuild runs inline
                        // and takes _lock again on the same thread, which is allowed because the
                        // lock is re-entrant.
                        RefreshTextMessages();
                    }
                }
                finally
                {
                    // The finally block always closes the update bracket, even if reading the tags
                    // throws.
                    _allTags.EndUpdate();
                    _allTags.ResetBindings();

                    OnPropertyChanged(nameof(AllTags));
                }
            }
        }

        protected override void ClearData()
        {
            lock (_lock)
            {
                _textMessages?.Clear();
                _medias?.Clear();
            }
        }

        protected override void LoadData()
        {
            try
            {
                // Media are built only when the current event id resolves to an event.
                LorroRix.ObjectData.Event evt = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);

                if (evt is not null)
                {
                    var cars = _srvCarDriver.GetAllCars(_srvContext.CurrentEventId, false);

                    lock (_lock)
                    {
                        // Video streams with a null name are skipped, and the rest are ordered by
                        // name. A stream whose car number matches no car in the event gets no
                        // media entry.
                        foreach (var videoStream in evt.VideoStreams.Where(x => x.VideoStreamName is not null).OrderBy(x => x.VideoStreamName))
                        {
                            var car = cars.FirstOrDefault((c) => c.CarNumber == videoStream.CarNumber);
                            if (car is not null)
                            {
                                // The variable carNumber holds the car's local color. If that is
                                // empty, the car's own Color is passed to GetDisplayCarColor
                                // instead.
                                string carNumber = _srvCarDriver.GetCarLocalColor(car?.CarNumber);

                                string carColor = _srvCarDriver.GetDisplayCarColor(car.Id, (!string.IsNullOrEmpty(carNumber) ? carNumber : car.Color), car.Category);

                                MediaViewModel vm = new(videoStream, car, carColor);
                                _medias.Add(vm);
                            }
                        }
                    }
                }

                // Order matters here: the media list must already be filled before the selection
                // is restored, because SaveMediasSelection keeps only names found in _medias.
                LoadTags();
                RestoreMediasSelection();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} - LoadData : {ex.Message}");
            }
        }

        /// <summary>
        /// BeginInitializing and EndInitializing bracket the load, opening and closing an update on
        /// both bound lists.
        /// </summary>
        protected override void BeginInitializing()
        {
            lock (_lock)
            {
                _textMessages?.BeginUpdate();
                _medias?.BeginUpdate();
            }
        }

        protected override void EndInitializing()
        {
            lock (_lock)
            {
                _textMessages?.EndUpdate();
                _medias?.EndUpdate();
            }

            try
            {
                // The try/finally makes sure _isResettingMedias is cleared even if the reset
                // throws; otherwise SelectedMedias would ignore every later change.
                _isResettingMedias = true;
                _medias?.ResetBindings();
            }
            finally
            {
                _isResettingMedias = false;
            }
        }
        #endregion


        #region Event handler
        // Restaure la sélection des médias sauvegardée en configuration
        private void RestoreMediasSelection()
        {
            // Keeps only the saved names that still match a video stream of the current event.
            // Assigning through SelectedMedias then runs the title update, the list rebuild and
            // the save.
            var evt = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
            if (evt is null)
                return;
            var selectMedia = new List<object>();
            if (_mediasSelection is not null)
                foreach (string item in _mediasSelection)
                {
                    var value = evt.VideoStreams.FirstOrDefault(x => x.VideoStreamName == item);
                    if (value is not null)
                        selectMedia.Add(value.VideoStreamName);
                }

            SelectedMedias = selectMedia;
        }

        // Mise à jour du texte affiché sur la vue en fonction des médias sélectionnés
        private void UpdateTitle()
        {
            string title = "Liste des textes";
            int nbstream = 0;
            foreach (string media in _selectedMediaNames)
            {
                if (nbstream == 0)
                    title += " " + media;
                else if (nbstream > 3)
                {
                    title += " (...)";
                    break;
                }
                else
                    title = $"{title}, {media}";
                nbstream++;
            }
            View?.SetTitle(title);
            UpdateTextMessages();
            SelectCurrentTextMessage();
        }

        // Mise à jour du flux des textes
        private void UpdateTextMessages()
        {
            // Skipped while the service is initializing, because its list may be incomplete then.
            if (_srvTextMessage.IsInitializing)
                return;

            lock (_lock)
            {
                _isUpdatingTextMessages = true;
                try
                {
                    _textMessages.BeginUpdate();
                    _textMessages.Clear();

                    // Iterates over a ToList snapshot of the service list, so the new list keeps
                    // the service's order.
                    foreach (TextMessageViewModel vm in _srvTextMessage.ViewModelMessages.ToList())
                        if (IsSelected(vm))
                            _textMessages.Add(vm);
                }
                finally
                {
                    _textMessages.EndUpdate();
                    _textMessages.ResetBindings();

                    _isUpdatingTextMessages = false;
                }
            }
        }

        // Selectionne le texte courant dans la vue en fonction du temps réel et du flux sélectionné par rapport aux textes en cours aux paramètres d'affichages
        private void SelectCurrentTextMessage()
        {
            // On doit selectionner le message courant
            if (_followRaceTime && !_isUpdatingTextMessages)
            {
                var current = _srvTextMessage.CurrentTextMessage;
                if (current is not null)
                {
                    if (!IsSelected(current))
                    {
                        lock (_lock)
                        {
                            current = _textMessages.FirstOrDefault(x => IsSelected(x));
                            if (current is null)
                                current = _textMessages.LastOrDefault(x => IsSelected(x));
                        }
                    }

                    if (current is not null)
                        View?.SetCurrentItem(current);
                }
            }
        }

        // Vu médias selectionnée passage en media (nécessaire d'attendre l'initialisation de la liste des médias)
        private void SaveMediasSelection()
        {
            //On sauvegarde la selection en configuration
            if (_srvContext.CurrentSessionId > 0)
                lock (_lock)
                {
                    _mediasSelection = new string[_selectedMediaNames.Count];
                    int i = 0;
                    foreach (string media in _selectedMediaNames)
                    {
                        var value = _medias.FirstOrDefault(x => x.MediaName == media);
                        if (value is not null)
                            _mediasSelection[i++] = value.MediaName;
                    }
                }
        }
        #endregion


        #region Events
        // Sur les changements sur la liste des textMessages
        private void OnViewModelMessagesListChanged(object sender, ListChangedEventArgs e)
        {
            // Events raised during a full rebuild or while the service initializes are ignored,
            // because the next rebuild covers them.
            if (_isUpdatingTextMessages || _srvTextMessage.IsInitializing)
                return;

            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                    lock (_lock)
                    {
                        // A Reset leads to a full rebuild. Additions are looked up by NewIndex in
                        // the service list, and removals arrive through ItemRemoved, whose
                        // arguments carry the item itself.
                        UpdateTextMessages();
                        break;
                    }

                case ListChangedType.ItemAdded:
                    AddTextMessage(_srvTextMessage.ViewModelMessages[e.NewIndex]);
                    break;

                case ListChangedType.ItemChanged:
                    // A visibility change adds or removes the message directly. A change to Text,
                    // IsUrgent or IsFollow runs the filter again, and changes to other properties
                    // are ignored.
                    if (e.PropertyDescriptor.Name == nameof(TextMessageViewModel.IsVisible))
                    {
                        TextMessageViewModel vm = _srvTextMessage.ViewModelMessages[e.NewIndex];
                        if (vm.IsVisible)
                            AddTextMessage(vm);
                        else
                            RemoveTextMessage(vm);
                    }
                    else if (e.PropertyDescriptor.Name == nameof(TextMessageViewModel.Text)
                           || e.PropertyDescriptor.Name == nameof(TextMessageViewModel.IsUrgent)
                           || e.PropertyDescriptor.Name == nameof(TextMessageViewModel.IsFollow))
                    {
                        TextMessageViewModel current = _srvTextMessage.ViewModelMessages[e.NewIndex];
                        if (current.IsVisible)
                        {
                            if (IsSelected(current))
                                AddTextMessage(current);
                            else
                                RemoveTextMessage(current);
                        }
                    }
                    break;
            }
        }

        // Sur les textMessages removed
        private void OnViewModelMessagesItemRemoved(object sender, ItemRemovedEventArgs e)
        {
            // Items that are not text-message view models are ignored.
            if (e.Item is TextMessageViewModel vm)
                RemoveTextMessage(vm);
        }

        // Ajoute un message le message s'il est attendu
        private void AddTextMessage(TextMessageViewModel vm)
        {
            // Keeps _textMessages in ascending StartTime order without duplicates. A message that
            // fails the filter, or is already present by reference, is not added.
            if (!IsSelected(vm))
                return;

            lock (_lock)
            {
                if (_textMessages.Count == 0)
                {
                    _textMessages.Add(vm);
                    return;
                }

                if (_textMessages.Any(x => x == vm))
                    return;

                // Peut-être a-t-on le temps + simple
                if (_textMessages[_textMessages.Count - 1].StartTime <= vm.StartTime)
                {
                    _textMessages.Add(vm);
                    return;
                }

                // Respecter l'ordre des temps
                for (int i = 0; i < _textMessages.Count; i++)
                    if (_textMessages[i].StartTime > vm.StartTime)
                    {
                        _textMessages.Insert(i, vm);
                        return;
                    }
            }
        }

        // Retire le message
        private void RemoveTextMessage(TextMessageViewModel vm)
        {
            lock (_lock)
                _textMessages.Remove(vm);
        }

        // Rafraichir la liste des messages
        private void RefreshTextMessages()
        {
            //Force l'actualisation pour être sûr de la bonne initialisation avant la synchronisation du temps réel
            if (!IsInitializing)
                Task.Run(() =>
                {
                    UpdateTextMessages();
                    SelectCurrentTextMessage();
                });
            else
            {
                UpdateTextMessages();
                SelectCurrentTextMessage();
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// The command runs the full Refresh, including the licence check, and is disabled while
        /// the presenter is initializing.
        /// </summary>
        private void ExecuteRefresh(object sender) => Refresh();

        private bool CanExecuteRefresh(object sender) => !IsInitializing;
        #endregion
    }
}
