/*
 * Keeps a time-ordered, bindable list of text-message view models for the current session, and
 * tracks which message matches the race clock. A context change reloads the list on a pool thread,
 * and server results add, update or remove items under syncRoot. Race-clock changes recolor every
 * item and reselect the current message, which is announced through an MVP message. The race start
 * time, taken from the session's race-start item or from the session date, anchors every time
 * comparison. The IsInitializing flag stops any reselection while the list is being rebuilt.
 */
using LorroRix.ObjectData;
using LorroRix.Client.ObjectData.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp.Wpf;
using Atom.Mvp;
using System.Threading;
using System.Threading.Tasks;
using Atom.Core;
using System.ComponentModel;
using LorroRix.StaticData;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceTextMessage : Service<LorroRixClientModel>, IServiceTextMessage
    {
        #region Constructeur

        public ServiceTextMessage()
        {
            viewModelMessages = new CrossThreadBindingList<TextMessageViewModel>();
            // Context changes are subscribed with Major priority and every other message with
            // Normal; OnMvpMsgreceived dispatches all six by name.
            SubscribeMvpMsg(MvpMsg.BeginGlobalContextChange, MsgPriority.Major);
            SubscribeMvpMsg(MvpMsg.EndGlobalContextChange, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsg.TextMessageSent, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsg.TextMessageDeleted, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsg.StartupDone, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsg.TextMessageSelectionReset, MsgPriority.Normal);
        }

        #endregion Constructeur

        #region Fields

        private static readonly Color TextColorDark = Color.FromArgb(255, 42, 42, 42);

        private static readonly Color TextColorNowMessage = Colors.Blue;
        private static readonly Color TextColorFuturMessage = Colors.LightGray;
        private static readonly Color TextColorPastMessage = Colors.DimGray;

        private readonly CrossThreadBindingList<TextMessageViewModel> viewModelMessages;
        /// <summary>
        /// Cache of car view models by car id, filled only by CreateOrUpdateVm; entries are only
        /// added, so each car view model is built once.
        /// </summary>
        private readonly Dictionary<long, CarViewModel> carViewModels = new Dictionary<long, CarViewModel>();
        private readonly object syncRoot = new object();
        /// <summary>
        /// IsInitializing is read from pool threads and the race-clock path without taking
        /// syncRoot, so this lock guards the flag on its own.
        /// </summary>
        private readonly ReaderWriterLockSlim initializingLock = new ReaderWriterLockSlim();
        private bool disposed;
        private DateTime raceStartTime;
        private Session currentSession;
        private TextMessageViewModel currentTextMessage;
        private bool isInitializing;
        /// <summary>
        /// Set only while UpdateAllMessageColor holds syncRoot; UpdateCurrentMessageIndexCore
        /// checks it before publishing a selection.
        /// </summary>
        private bool isColorizing;

        #endregion Fields

        #region Properties

        public ITextMessageManager TextMsgMng { get { return Mdl.TextMsgManager; } }

        public CrossThreadBindingList<TextMessageViewModel> ViewModelMessages { get { return viewModelMessages; } }

        public TextMessageViewModel CurrentTextMessage
        {
            get { return currentTextMessage; }
            // The message is sent only when the value differs, so assigning the same message twice
            // raises no CurrentTextMessageChanged.
            private set
            {
                if (currentTextMessage != value)
                {
                    currentTextMessage = value;
                    SendMvpMsg(MvpMsg.CurrentTextMessageChanged, value);
                }
            }
        }

        public Boolean IsInitializing
        {
            get
            {
                initializingLock.EnterReadLock();
                try { return isInitializing; }
                finally { initializingLock.ExitReadLock(); }
            }
            private set
            {
                initializingLock.EnterWriteLock();
                try { isInitializing = value; }
                finally { initializingLock.ExitWriteLock(); }
            }
        }

        #endregion Properties

        #region Methods -> Public -> Ask -> Send Wcf Message

        /// <summary>
        /// Only sends the request; the messages are then read through TextMsgMng, as
        /// GetAllTextMessages does. Send failures are logged as warnings and not rethrown.
        /// </summary>
        public void AskAllTextMessages(Int64 sessionId)
        {
            try
            {
                IMessagesLorroRix wcfMsg = new WcfMsgGetAllTextMessages(sessionId);
                Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
            }
            catch (Exception ex) { Mdl.Logger.Warn(ex); }
        }

        public void AskSetTextMessages(IEnumerable<TextMessage> textMessages)
        {
            // A null or empty sequence returns at once, so no empty request reaches the server.
            if (textMessages.IsNullOrEmpty()) { return; }
            try
            {
                // The message array is sent together with this client's instance id.
                var wcfArgs = new WcfMsgSetTextMessages.Arguments(textMessages.ToArray(), Mdl.InstanceID);

                IMessagesLorroRix wcfMsg = new WcfMsgSetTextMessages(wcfArgs);

                Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
            }
            catch (Exception ex) { Mdl.Logger.Warn(ex); }
        }

        public void AskDeleteTextMessages(IEnumerable<Int64> ids)
        {
            // As in AskSetTextMessages, nothing is sent for null or empty input.
            if (ids.IsNullOrEmpty()) { return; }
            try
            {
                var wcfArgs = new WcfMsgDeleteTextMessages.Arguments(ids.ToArray(), Mdl.InstanceID);

                IMessagesLorroRix wcfMsg = new WcfMsgDeleteTextMessages(wcfArgs);

                Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
            }
            catch (Exception ex) { Mdl.Logger.Warn(ex); }
        }

        #endregion Methods -> Public -> Ask -> Send Wcf Message

        #region Methods -> Public -> Get

        public IEnumerable<TextMessage> GetAllTextMessages(Int64 sessionId)
        {
            return TextMsgMng.GetAllTextMessageBySession(sessionId);
        }

        /// <summary>
        /// Tags are stored as one space-separated string per message. For example, "pit  yellow"
        /// and "pit" give "pit" and "yellow": empty parts from double spaces are dropped and
        /// duplicates are removed. It returns null when the manager returns null.
        /// </summary>
        public IEnumerable<String> GetAllTags(Int64 sessionId)
        {
            var allMsg = GetAllTextMessages(sessionId);
            if (allMsg == null) return null;

            return allMsg.Where(e => e.Tags != null).SelectMany(e => e.Tags.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Distinct();
        }

        #endregion Methods -> Public -> Get

        #region Methods -> Public -> OnMsgReceived

        public override void OnMvpMsgreceived(String message, Object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMsg.BeginGlobalContextChange:
                    case MvpMsg.EndGlobalContextChange:
                        // Il ne faut pas bloquer le thread de réception du message.
                        // -> Sinon, pendant le temps du traitement, la couche appelante ne reçoit pas de retour.
                        Task.Run(RunProcessMessageWhenContextCleared);
                        break;

                    case MvpMsg.TextMessageSent:
                        #region Traitement

                        // Results are handled only when they carry messages. Sorting by StartTime
                        // lets OnModelReceived append in order, and items from other sessions are
                        // skipped.
                        if (args is WcfMsgSetTextMessages.Results setTextResult && !setTextResult.TextMessages.IsNullOrEmpty())
                        {
                            var currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;
                            lock (syncRoot)
                            {
                                foreach (var msg in setTextResult.TextMessages.OrderBy(e => e.StartTime))
                                {
                                    if (msg.SessionId == currentSessionId)
                                    {
                                        var vm = viewModelMessages.FirstOrDefault(e => e.Id == msg.Id);
                                        if (vm == null)
                                        {
                                            // An unknown id gets a new view model inserted in time
                                            // order. A known id is updated in place so bindings
                                            // keep the same item.
                                            vm = CreateOrUpdateVm(e: msg);
                                            OnModelReceived(vm);
                                        }
                                        else
                                        {
                                            vm.Text = msg.Text;
                                            vm.StartTime = msg.StartTime;
                                            vm.EndTime = msg.EndTime;
                                            vm.TimeString = msg.StartTime.ToLongTimeString();
                                            vm.From = msg.From;
                                            // HasRecord holds only whether RecordId is positive.
                                            vm.HasRecord = msg.RecordId > 0;
                                            vm.IsUrgent = msg.IsUrgent;
                                            vm.IsFollow = msg.IsFollow;
                                            vm.Tags = msg.Tags;
                                        }
                                    }
                                }
                            }
                        }

                        #endregion Traitement
                        break;

                    case MvpMsg.TextMessageDeleted:
                        #region Traitement

                        // TextMessages here is checked against view-model ids, so it is treated as
                        // the set of deleted ids.
                        if (args is WcfMsgDeleteTextMessages.Results deleteResult && !deleteResult.TextMessages.IsNullOrEmpty())
                        {
                            lock (syncRoot)
                            {
                                // The list is walked through an array snapshot, because removing
                                // items from the list while enumerating it directly would throw.
                                foreach (var msg in viewModelMessages.ToArray())
                                {
                                    if (deleteResult.TextMessages.Contains(msg.Id))
                                    {
                                        viewModelMessages.Remove(msg);
                                    }
                                }
                            }
                        }

                        #endregion Traitement
                        break;

                    case MvpMsg.StartupDone:
                        #region Traitement

                        // Runs only while raceStartTime still has its default value, so a start
                        // time already set by a context load is not overwritten.
                        if (raceStartTime == DateTime.MinValue && args is WcfMsgSetRaceItems.Results setRaceItems)
                        {
                            var race = setRaceItems.RaceItems.FirstOrDefault(e => e.ItemType == ItemType.RaceStart);
                            if (race != null)
                            {
                                ProcessRaceItemSelected(race);
                            }
                        }

                        #endregion Traitement
                        break;

                    case MvpMsg.TextMessageSelectionReset:
                        // The field is cleared without the setter, so no change message is sent
                        // here. UpdateCurrentMessageIndexCore then sees a null current message and
                        // publishes a selection. If no message matches, it assigns null again and
                        // the setter stays silent.
                        currentTextMessage = null;
                        UpdateCurrentMessageIndexCore(true);
                        break;
                }
            }
            catch (Exception ex) { Logger.Warn("Exception : " + ex.Message); }
        }

        #endregion Methods -> Public -> OnMsgReceived

        #region Methods -> Public -> Dispose

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        /// <summary>
        /// The disposed flag makes later calls do nothing. Managed objects are released only when
        /// called from Dispose().
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    currentTextMessage?.Dispose();
                    currentTextMessage = null;
                    initializingLock?.Dispose();
                }
                disposed = true;
            }
        }

        #endregion Methods -> Public -> Dispose

        #region Methods -> Private

        /// <summary>
        /// Rebuilds the list for the session now selected. It holds syncRoot for the whole reload,
        /// and Monitor locks are re-entrant, so nested locks taken on this thread by the calls
        /// below do not block.
        /// </summary>
        private void ProcessMessageWhenContextCleared()
        {
            try
            {
                lock (syncRoot)
                {
                    // While this is true, UpdateCurrentMessageIndexCore returns at once. The
                    // reselection triggered by ProcessCurrentRaceItem below is therefore skipped
                    // until the finally block runs.
                    IsInitializing = true;
                    try
                    {
                        #region Traitement

                        // Enlever le timer
                        Mdl.SrvRaceTime.RaceTimeViewModel.PropertyChanged -= OnRaceTimeChange;

                        // Notification du chargement
                        SendMvpMsg(MvpMsg.ProcessTextMessagesWhenContextCleared, null);

                        // Vider les donnnées
                        viewModelMessages.Clear();

                        #endregion Traitement

                        #region Traitement

                        var currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;
                        // With no valid session the list stays empty. The finally block still
                        // runs, so the clock handler is reattached and the end-of-load message is
                        // sent.
                        if (currentSessionId <= 0) { return; }

                        // Mise à jour de la session courante
                        currentSession = Mdl.SrvEventSession.SessionMng.GetValue(currentSessionId);

                        // Mise à jour l'heure de départ
                        ProcessCurrentRaceItem();

                        // DataManager
                        var allMsg = GetAllTextMessages(currentSessionId);
                        // No messages is not an error: the finally block clears the selection and
                        // reattaches the clock handler.
                        if (allMsg.IsNullOrEmpty()) { return; }

                        // Ajout des messages
                        foreach (var msgReceive in allMsg.OrderBy(e => e.StartTime))
                        {
                            // Messages are added in StartTime order, which the selection and
                            // insertion code rely on.
                            var msgVM = CreateOrUpdateVm(msgReceive);
                            viewModelMessages.Add(msgVM);
                        }

                        #endregion Traitement
                    }
                    finally
                    {
                        #region Traitement

                        // The flag is cleared before the reselection below; otherwise
                        // UpdateCurrentMessageIndexCore would return without selecting anything.
                        IsInitializing = false;

                        // Notification de la fin de chargement
                        SendMvpMsg(MvpMsg.ProcessTextMessagesWhenContextSetted, null);

                        // Mettre à jour la selection courante
                        currentTextMessage = null;

                        // Selectionner le premier index
                        UpdateCurrentMessageIndexCore(true);

                        // Re-Activer le timer
                        Mdl.SrvRaceTime.RaceTimeViewModel.PropertyChanged += OnRaceTimeChange;

                        #endregion Traitement
                    }
                }
            }
            catch (Exception ex) { Logger.Warn("Exception : " + ex.Message); }
        }

        // Utilisé pour l'initialisation ou la reception d'un nouveau vm.
        // On ne souhaite  pas notifier la modification à la couche contenant le viewmodel
        private TextMessageViewModel CreateOrUpdateVm(TextMessage e)
        {
            CarViewModel carVm = null;
            if (e.CarId > 0)
            {
                carViewModels.TryGetValue(e.CarId, out carVm);
                if (carVm == null)
                {
                    var car = Mdl.CarManager.GetValue(e.CarId);
                    if (car != null)
                    {
                        var carLocalColor = Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);
                        carVm = new CarViewModel(car, Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, car.Color, car.Category), carLocalColor, null);
                        carViewModels.Add(e.CarId, carVm);
                    }
                }
            }
            var msgVm = new TextMessageViewModel(e, carVm);
            ColorizeTextMsg(msgVm);

            return msgVm;
        }

        /// <summary>
        /// Keeps the list sorted by StartTime. A message at or after the last one is appended.
        /// Otherwise it goes before the first item that starts later, so messages with equal start
        /// times keep their arrival order.
        /// </summary>
        private void OnModelReceived(TextMessageViewModel e)
        {
            // Enregistrement du message dans la liste
            if (viewModelMessages.Count == 0 || viewModelMessages[viewModelMessages.Count - 1].StartTime <= e.StartTime)
            {
                viewModelMessages.Add(e);
            }
            else
            {
                // This loop always finds a slot: it runs only when the last item starts after the
                // new one.
                for (var i = 0; i < viewModelMessages.Count; i++)
                {
                    var x = viewModelMessages[i];
                    if (x.StartTime > e.StartTime)
                    {
                        viewModelMessages.Insert(i, e);
                        break;
                    }
                }
            }

            // Mise à jour que si on affiche celui qui vient d'être recu.
            if (IsRaceLive()) { CurrentTextMessage = e; }
        }

        /// <summary>
        /// The race-start item of the session is used when it exists. Otherwise
        /// ProcessRaceItemSelected falls back to the session date, and with no session at all the
        /// start time is left unchanged.
        /// </summary>
        private void ProcessCurrentRaceItem()
        {
            if (currentSession != null)
            {
                var raceItem = (Mdl.SrvRaceItem.GetAllRaceItems(currentSession.Id, false)?.FirstOrDefault(e => e.ItemType == ItemType.RaceStart));
                ProcessRaceItemSelected(raceItem);
            }
            else
            {
                ProcessRaceItemSelected(null);
            }
        }

        private void ProcessRaceItemSelected(RaceItem e)
        {
            if (e != null)
            {
                // PassingTime is divided by 1000 before being converted as a Unix timestamp.
                raceStartTime = AtomConverter.UnixTimeStampToDateTime(e.PassingTime / 1000);
                UpdateCurrentMessageIndexCore(true);
            }
            else if (currentSession != null)
            {
                raceStartTime = currentSession.DateSession;
                UpdateCurrentMessageIndexCore(true);
            }
        }

        /// <summary>
        /// Every message is recolored with a single race time and a single video-mode check, so all
        /// items are judged against the same moment.
        /// </summary>
        private void UpdateAllMessageColor()
        {
            lock (syncRoot)
            {
                this.isColorizing = true;
                try
                {
                    var dtNow = GetRaceTimeNow();
                    var isLive = IsVideoMode();
                    foreach (var msg in viewModelMessages)
                    {
                        ColorizeTextMsg(msg, dtNow, isLive);
                    }
                }
                finally
                {
                    this.isColorizing = false;
                }
            }
        }

        private void ColorizeTextMsg(TextMessageViewModel e)
        {
            ColorizeTextMsg(e, GetRaceTimeNow(), IsVideoMode());
        }

        /// <summary>
        /// The end time defaults to ten seconds after the start. With the race start at 14:05:00, a
        /// message from 14:00:00 with no end time ends at 14:00:10 and gets the past color. When
        /// the race is not live, a message starting after dtNow also gets the past color. A message
        /// is visible when the race is live, in video mode, or when it starts before dtNow.
        /// </summary>
        private void ColorizeTextMsg(TextMessageViewModel e, DateTime dtNow, Boolean isLive)
        {
            var endTime = e.EndTime ?? e.StartTime.AddSeconds(10);
            var isRaceLive = IsRaceLive();
            var isPast = endTime < raceStartTime || (!isRaceLive && e.StartTime > dtNow);
            e.TextColor = isPast ? TextColorPastMessage : TextColorFuturMessage;
            e.IsVisible = isRaceLive || isLive || e.StartTime < dtNow;
        }

        /// <summary>
        /// The race start plus the clock filter in milliseconds: a start of 14:00:00 with a filter
        /// of 90000 gives 14:01:30.
        /// </summary>
        private DateTime GetRaceTimeNow() { return raceStartTime.AddMilliseconds(Mdl.SrvRaceTime.CurrentRaceTimeFilter); }

        /// <summary>
        /// True when the clock is not live, is paused, and the filter lies within 1000 ms of the
        /// race time. For example, a race time of 60000 and a filter of 59500 give true.
        /// </summary>
        private Boolean IsVideoMode() { return !Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && Mdl.SrvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Paused && Mdl.SrvRaceTime.CurrentRaceTimeFilter > Mdl.SrvRaceTime.RaceTimeViewModel.RaceTime - 1000; }

        private Boolean IsRaceLive() { return Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && Mdl.SrvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started; }

        #endregion Methods -> Private

        #region Methods -> Private -> Events

        private void OnRaceTimeChange(Object sender, PropertyChangedEventArgs e)
        {
            // The race clock raises this on the UI thread, while the list is changed under
            // syncRoot by threads that wait for the UI thread; so the work runs on a pool thread.
            Task.Run(() => OnRaceTimeChangeCore(e));
        }

        /// <summary>
        /// Colors are refreshed on every clock change. The selection moves only when the user is
        /// not dragging the clock and either RaceTime itself changed or video mode is active.
        /// </summary>
        private void OnRaceTimeChangeCore(PropertyChangedEventArgs e)
        {
            UpdateAllMessageColor();
            if (!Mdl.SrvRaceTime.RaceTimeViewModel.UserIsMoving)
            {
                var raceTimeChange = e.PropertyName == nameof(RaceTimeViewModel.RaceTime);
                if (raceTimeChange || IsVideoMode())
                {
                    UpdateCurrentMessageIndexCore(false);
                }
            }
        }

        /// <summary>
        /// Selects the first message, in StartTime order, whose time window contains the race time;
        /// a null EndTime means it has no end. Reselection still happens when the choice is
        /// unchanged if nothing is selected or video mode is on.
        /// </summary>
        private void UpdateCurrentMessageIndexCore(Boolean forceUpdate)
        {
            if (IsInitializing) { return; }

            var raceTimeNow = GetRaceTimeNow();

            TextMessageViewModel msgToSelect;
            lock (syncRoot)
            {
                msgToSelect = viewModelMessages.FirstOrDefault(t => raceTimeNow >= t.StartTime && (t.EndTime == null || raceTimeNow <= t.EndTime));
            }
            if (msgToSelect != CurrentTextMessage || CurrentTextMessage == null || IsVideoMode())
            {
                if (IsInitializing || this.isColorizing) { return; }

                // The assignment runs on a pool thread, so the CurrentTextMessageChanged message
                // is not sent on the caller's thread or while syncRoot is held.
                Task.Run(() => { CurrentTextMessage = msgToSelect; });
            }
        }

        #endregion Methods -> Private -> Events

        #region Methods -> Private -> Task

        /// <summary>
        /// Entry point used by Task.Run when a context change is received, so the loading runs off
        /// the message thread.
        /// </summary>
        private void RunProcessMessageWhenContextCleared()
        { ProcessMessageWhenContextCleared(); }

        #endregion Methods -> Private -> Task
    }
}
