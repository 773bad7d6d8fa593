/*
 * Drives a track editing screen. It keeps a list of tracks merged from the server and a separate
 * writable copy of the selected track, which is the only object the user edits. Change handlers
 * attached to that copy and to its sections set HasChanges and redraw the map sectors, KML or DIS
 * data. Commands save, cancel, import, export, create, duplicate and delete tracks; they are
 * enabled or disabled by IsWorking, HasChanges and the admin user level. Server replies come back
 * as MVP messages: a reply carrying this client's InstanceId ends the pending work, and any reply
 * is merged into the list. The doUpdateWork guard keeps merges and cancel's reload from being
 * counted as user edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Core;
using Atom.Mvp.Wpf;
using Atom.Core.Persistence;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.ItemInitializer;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using Atom.Mvp;
using LorroRix.Client.StaticData;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter
{
    public class PresenterEditTrack : PresenterBaseWpf<IViewEditTrack>, IPresenterEditTrack
    {
        /// <summary>
        /// Handed in by the constructor. The context selector supplies the current event id, the
        /// track service does the loading and server requests, and the rpc client supplies the
        /// instance id and user level that the message handlers and command guards compare against.
        /// </summary>
        private readonly IServiceContextSelector service_context_selector;
        private readonly IServiceTrack service_track;
        private readonly IServiceRpcClient service_rpc_client;
        private readonly IServiceEventSession service_event_session;

        /// <summary>
        /// The three change handlers read IsUpdating and skip marking changes while it is set.
        /// Merges and cancel's reload run their updates through DoWorkIfNotUpdating.
        /// </summary>
        private readonly DoUpdateWork doUpdateWork = new DoUpdateWork();

        /// <summary>
        /// Backs HasChanges, which enables save and cancel and disables create, duplicate and
        /// delete while true.
        /// </summary>
        private bool m_has_changes;
        /// <summary>
        /// The writable copy being edited. It is a different object from the entries in m_tracks,
        /// so edits stay local until saved.
        /// </summary>
        private Track m_current_track;
        private ObservableCollection<Track> m_tracks;
        private string m_current_selected_property_name;
        /// <summary>
        /// The list entry the user picked. Setting it through the property also rebuilds
        /// m_current_track from it.
        /// </summary>
        private Track m_current_selected_track;
        /// <summary>
        /// Starts in edit mode with the image map and the track shown in red. LoadOptions may later
        /// replace ShowImageMap, ShowTrack and RotationAngle from stored options.
        /// </summary>
        private TrackViewModel m_trackViewModel = new TrackViewModel(false){IsEditView = true, ShowImageMap = true, ShowTrack = true, TrackColor = System.Windows.Media.Colors.Red.ToString()};

        #region ctr

        /// <summary>
        /// Subscribes to three messages: event changes, track data replies and delete replies.
        /// CurrentEventChanged is subscribed with Before priority and the other two with Normal.
        /// </summary>
        public PresenterEditTrack(IViewEditTrack aView, IServiceContextSelector srvContext, IServiceTrack srvTrack, IServiceRpcClient srvClient, IServiceEventSession srvEventSession) : base(aView)
        {
            service_context_selector = srvContext;
            service_track = srvTrack;
            service_rpc_client = srvClient;
            service_event_session = srvEventSession;

            m_tracks = new ObservableCollection<Track>();
            this.SubscribeMvpMsg(MvpMessages.CurrentEventChanged, MsgPriority.Before);
            this.SubscribeMvpMsg(ModelMetier.LorroRixClientModel.DataTrack, MsgPriority.Normal);
            this.SubscribeMvpMsg(ModelMetier.LorroRixClientModel.EndOfDeleteTracks, MsgPriority.Normal);
        }

        #endregion
        #region property

        public bool HasChanges
        {
            get => m_has_changes;
            set
            {
                m_has_changes = value;
                OnPropertyChanged(nameof(HasChanges));
            }
        }

        /// <summary>
        /// The selected entry is stored as is, but CurrentTrack receives it and makes its own copy,
        /// so the list entry itself never gets the user's edits.
        /// </summary>
        public Track CurrentSelectedTrack
        {
            get => m_current_selected_track;
            set
            {
                m_current_selected_track = value;
                OnPropertyChanged(nameof(CurrentSelectedTrack));
                CurrentTrack = value;
            }
        }

        /// <summary>
        /// Null when no track is being edited.
        /// </summary>
        public string CurrentTrackName => m_current_track?.TrackName;

        public Track CurrentTrack
        {
            get => m_current_track;
            set
            {
                // Detaches the handlers from the outgoing copy first. Otherwise edits to a
                // discarded copy would still set HasChanges, and re-subscribing would add a second
                // handler.
                clearEventhandler();

                m_current_track = value != null ? value.CreateWritableCopy<Track>() : null;
                // The copy gets a new collection of section copies with every Marker section left
                // out. For example, a source holding FinishLine, IN, OUT and Marker sections
                // yields a copy with three sections.
                if (m_current_track != null && !value.TrackSections.IsNullOrEmpty())
                {
                    m_current_track.TrackSections = new ObservableCollection<TrackSection>(value.TrackSections.Where(i => i.TrackSectionType != TrackSectionType.Marker).Select(i => i.CreateWritableCopy<TrackSection>()));
                }

                TrackViewModel.Track = m_current_track;
                // With a track, the speed profile is hidden and the KML, DIS and sectors are
                // loaded, zooming to the whole track. Without one, both data managers and the view
                // are cleared.
                if (TrackViewModel.Track != null)
                {
                    TrackViewModel.ShowSpeedProfil = false;
                    loadKml();
                    loadDis();
                    loadSectors(true);
                }
                else
                {
                    TrackViewModel.DataManagerKml?.Clear();
                    TrackViewModel.DataManagerDis?.Clear();
                    View.ClearTrack();
                }

                // Runs after the section collection has been replaced, so the handlers attach to
                // the new collection and its items rather than to the source track's.
                subscribeEventhandler();

                OnPropertyChanged(nameof(CurrentTrack));
                // The section initializer is made for the track being edited, so it changes with it.
                OnPropertyChanged(nameof(TrackSectionItemInitializer));
            }
        }

        /// <summary>
        /// The list the view shows. The merge methods and the event-change handler change it in
        /// place, and only this setter replaces it.
        /// </summary>
        public ObservableCollection<Track> Data
        {
            get => m_tracks;
            set
            {
                m_tracks = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// Cancel and doSelectTrackWithoutAskingUser reset it to an empty string.
        /// </summary>
        public string CurrentSelectedProperty
        {
            get => m_current_selected_property_name;
            set
            {
                m_current_selected_property_name = value;
                OnPropertyChanged(nameof(CurrentSelectedProperty));
            }
        }

        /// <summary>
        /// Every read builds a new initializer from whatever CurrentTrack holds at that moment.
        /// </summary>
        public TrackSectionItemInitializer TrackSectionItemInitializer => new TrackSectionItemInitializer(CurrentTrack);

        public TrackViewModel TrackViewModel
        {
            get => m_trackViewModel;
            set { m_trackViewModel = value; OnPropertyChanged(nameof(TrackViewModel)); }
        }

        #endregion

        #region command

        /// <summary>
        /// Each command is created once, on first access, as a RelayCommand pairing an execute
        /// method with its can-execute check.
        /// </summary>
        public ICommand CmdSave => m_cmd_save ?? (m_cmd_save = new RelayCommand(cmdSaveExecuted, cmdSaveCanExecute));
        private ICommand m_cmd_save;

        public ICommand CmdExport => m_cmd_export ?? (m_cmd_export = new RelayCommand(cmdExportExecuted, cmdExportCanExecute));
        private ICommand m_cmd_export;

        public ICommand CmdImport => m_cmd_import ?? (m_cmd_import = new RelayCommand(cmdImportExecuted, cmdImportCanExecute));
        private ICommand m_cmd_import;

        public ICommand CmdCancel => m_cmd_cancel ?? (m_cmd_cancel = new RelayCommand(cmdCancelExecuted, cmdCancelCanExecute));
        private ICommand m_cmd_cancel;

        public ICommand CmdCreateTrack => m_cmd_new ?? (m_cmd_new = new RelayCommand(cmdCreateTrackExecuted, cmdCreateTrackCanExecute));
        private ICommand m_cmd_new;

        public ICommand CmdDuplicateTrack => m_cmd_duplicate ?? (m_cmd_duplicate = new RelayCommand(cmdDuplicateTrackExecuted, cmdDuplicateTrackCanExecute));
        private ICommand m_cmd_duplicate;

        public ICommand CmdDeleteTrack => m_cmd_delete ?? (m_cmd_delete = new RelayCommand(cmdDeleteTrackExecuted, cmdDeleteTrackCanExecute));
        private ICommand m_cmd_delete;

        #endregion

        #region IPresenter imp

        /// <summary>
        /// Other kinds of persistence data are ignored, which leaves the constructor defaults of
        /// the view model in place.
        /// </summary>
        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            if (persistenceData is ViewEditTrackPersistenceData viewEditTrackPersistenceData)
            {
                m_trackViewModel.ShowImageMap = viewEditTrackPersistenceData.ShowImageMap;
                m_trackViewModel.ShowTrack = viewEditTrackPersistenceData.ShowTrack;
                m_trackViewModel.RotationAngle = viewEditTrackPersistenceData.RotationAngle;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Detaches the handlers before reloading. loadDataFromServer clears the copy through
            // the field, not the setter, so nothing is re-attached afterwards.
            clearEventhandler();

            loadDataFromServer();
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    // With unsaved edits on a track whose ParentId is above zero, the edits are
                    // dropped on the dispatcher thread without asking. The list is then pruned to
                    // the new event: a track is removed only when its ParentId is set and differs.
                    // For event 7, tracks with ParentId null, 7 and 3 lose only the last.
                    case MvpMessages.CurrentEventChanged:
                    {
                        if (HasChanges)
                        {
                            if (CurrentTrack != null && CurrentTrack.ParentId is > 0)
                            {
                                clearEventhandler();

                                View.ViewDispatcher.Invoke(doSelectTrackWithoutAskingUser);
                            }
                        }

                        ResetParam();

                        if (m_tracks.IsNullOrEmpty())
                            return;

                        long serverId = service_context_selector.CurrentEventId;

                        // Iterates over a snapshot, because removing from m_tracks while
                        // enumerating it directly would throw.
                        foreach (var track in m_tracks.ToArray())
                        {
                            if (track.ParentId is { } pId && pId != serverId)
                            {
                                View.ViewDispatcher.Invoke(() => m_tracks.Remove(track));
                            }
                        }
                        break;
                    }

                    case ModelMetier.LorroRixClientModel.DataTrack:
                    {
                        if (args is not WcfMsgSetTracks.Results results)
                            return;

                        // A matching InstanceId marks this client's own save reply, which ends the
                        // pending work and clears the unsaved flag. Replies from other clients are
                        // only merged.
                        if (results.InstanceId == service_rpc_client.InstanceId)
                        {
                            if(IsWorking)
                            { 
                                HasChanges = false;
                                IsWorking = false;
                            }
                        }

                        if (results.Tracks != null)
                            merge(results.Tracks);
                        break;
                    }

                    case ModelMetier.LorroRixClientModel.EndOfDeleteTracks:
                    {
                        if (args is not WcfMsgDeleteTracks.Results results)
                            return;

                        // Same pattern as DataTrack, but the reply lists deleted ids, and those
                        // entries are removed from the list.
                        if (results.InstanceId == service_rpc_client.InstanceId)
                        {
                            if (IsWorking)
                            { 
                                HasChanges = false;
                                IsWorking = false;
                            }
                        }

                        if (results.TrackIds != null)
                            merge(results.TrackIds);
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.OnMvpMsgReceived " + exception.Message);
            }
        }

        /// <summary>
        /// If there are unsaved edits and the user confirms, the track is saved first. A failed
        /// save keeps the view open, while declining closes it and drops the edits. This relies on
        /// ShowConfirmationMessage running its callback before it returns; otherwise deleteAction
        /// is still false when checked.
        /// </summary>
        public override void CloseView()
        {
            bool deleteAction = false;

            if (HasChanges)
            {
                View.ShowConfirmationMessage("Do you want to save the changes you made?", response =>
                {
                    if (response && !saveFunction())
                        deleteAction = true;
                });
            }

            if (deleteAction)
                return;

            clearEventhandler();
            base.CloseView();
        }

        #endregion


        #region private

        /// <summary>
        /// Unsaved edits block the refresh: the user gets a message, and neither the list nor the
        /// copy changes. Otherwise the copy field is cleared synchronously on the dispatcher and
        /// the merge is queued after it, so the merge always runs against a cleared copy.
        /// </summary>
        private void loadDataFromServer()
        {
            try
            {
                var data = service_track.GetAllDefaultTracks();

                if (data != null)
                {
                    if (HasChanges)
                    {
                        View.DisplayMessage("There are changes in the current track that are not yet saved. Click here to see the data that has now been saved on the server.", "Track not updated");
                        return;
                    }

                    View.ViewDispatcher.Invoke(() => m_current_track = null);
                    View.ViewDispatcher.InvokeAsync(() => merge(data));
                }
                else
                {
                    View.ViewDispatcher.Invoke(() => m_current_track = null);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.loadDataFromServer " + exception.Message);
            }
        }

        /// <summary>
        /// Tracks already in the list are updated in place by TrackId, so the view's bound items
        /// keep their identity. Unknown tracks trigger a message, are locked and are inserted in
        /// ordinal name order. With names Alpha, Delta, Zulu, an incoming Monza counts Alpha and
        /// Delta and goes in at index 2.
        /// </summary>
        private void merge(IEnumerable<Track> aTracks)
        {
            if (aTracks == null)
                return;

            try
            {
                // ToDictionary throws if the list holds two tracks with the same TrackId; the
                // catch below logs that and no track is merged.
                Dictionary<long, Track> dic = m_tracks.ToDictionary(arg => arg.TrackId);

                doUpdateWork.DoWorkIfNotUpdating(() =>
                {
                    foreach (Track track in aTracks)
                    {
                        // The dictionary is built once and not updated on insert, so a new TrackId
                        // that appears twice in aTracks is inserted twice.
                        if (dic.TryGetValue(track.TrackId, out Track org))
                        {
                            org.UpdateFrom(track);
                        }
                        else
                        {
                            string theory = "The merge should be about loading the tracks and not about creating new objects";
                            Logger.Info(theory);
                            View.DisplayMessage(theory, "Merge error", ViewMessageType.Info);

                            track.Lock();
                            int index = m_tracks.TakeWhile(arg => string.CompareOrdinal(arg.TrackName, track.TrackName) <= 0).Count();
                            m_tracks.Insert(index, track);
                        }
                    }
                });
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.merge " + exception.Message);
            }
        }

        /// <summary>
        /// Removes each listed id found in the list. Ids not present are ignored, so a repeated or
        /// stale delete reply does nothing.
        /// </summary>
        private void merge(IEnumerable<long> aTrackIds)
        {
            if (aTrackIds == null)
                return;

            try
            {
                Dictionary<long, Track> dic = m_tracks.ToDictionary(arg => arg.TrackId);

                doUpdateWork.DoWorkIfNotUpdating(() =>
                {
                    foreach (long id in aTrackIds)
                    {
                        if (dic.TryGetValue(id, out Track org))
                        {
                            m_tracks.Remove(org);
                        }
                    }
                });
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.merge " + exception.Message);
            }

        }


        /// <summary>
        /// Rebuilds the sector map items from the copy's sections, passing null when no track is
        /// edited. The flag is true when a new track is loaded and false after edits, so the view
        /// can keep its current extent while the user works.
        /// </summary>
        private void loadSectors(bool aLookAtWholeTrack)
        {
            IEnumerable<MapSectorViewModel> sectors = TrackViewModel.CreateSectorMapItems(m_current_track?.TrackSections);

            View.AddSectors(sectors, aLookAtWholeTrack);
        }

        /// <summary>
        /// On a failed load only a log entry is written and the view keeps its previous KML. A
        /// loaded manager with no value passes null GPS data on.
        /// </summary>
        private void loadKml()
        {
            if (!TrackViewModel.LoadKmlData())
            {
                Logger.Error("Die KML Daten konnten nicht geladen werden.");
                return;
            }

            View.AddKml(m_trackViewModel.DataManagerKml.GetValue()?.DataGps);
        }

        /// <summary>
        /// Only logs on failure. Callers check DataManagerDis.IsLoaded themselves to show an error
        /// or to block saving.
        /// </summary>
        private void loadDis()
        {
            if (!TrackViewModel.LoadDisData())
            {
                Logger.Error("Die DIS Daten konnten nicht geladen werden.");
                return;
            }

        }

        /// <summary>
        /// Mirrors clearEventhandler exactly; the two must stay paired, because each extra += would
        /// make every edit run the handler twice. Sections added later get their handler in
        /// TrackSections_CollectionChanged.
        /// </summary>
        private void subscribeEventhandler()
        {
            if (m_current_track != null)
            {
                m_current_track.PropertyChanged += CurrentTrack_PropertyChanged;
                if (m_current_track.TrackSections != null)
                {
                    m_current_track.TrackSections.CollectionChanged += TrackSections_CollectionChanged;
                    foreach (var trackSection in m_current_track.TrackSections)
                    {
                        trackSection.PropertyChanged += CurrentTrackSection_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// While no merge or reload is running, any property change marks unsaved edits. Selected
        /// properties also refresh their part of the map: file changes reload the KML or DIS data,
        /// geometry changes redraw sectors, and a width change adjusts the drawn track.
        /// </summary>
        private void CurrentTrack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(!doUpdateWork.IsUpdating)
            { 
                HasChanges = true;

                switch (e.PropertyName)
                {
                    case nameof(Track.KmlFile):
                    {
                        loadKml();
                        break;
                    }
                    case nameof(Track.DisFile):
                    {
                        loadDis();

                        if (!TrackViewModel.DataManagerDis.IsLoaded)
                        {
                            View.DisplayMessage("Error occurred", "Die Kopiervorlage von der Strecke konnte nicht geladen werden.", ViewMessageType.Error);
                        }
                        break;
                    }
                    case nameof(Track.TrackSections):
                    case nameof(Track.TrackLength):
                    case nameof(Track.DistanceIn):
                    case nameof(Track.DistanceOut):
                    case nameof(Track.RatioIN):
                    case nameof(Track.RatioOUT):
                    {
                        loadSectors(false);
                        break;
                    }
                    case nameof(Track.TrackWidth):
                    {
                        View?.AdjustTrackWidth();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when validation fails or an exception is thrown; with nothing to save
        /// it returns true. A copy of the edited track goes to the service. For a track not yet
        /// stored (TrackId 0), the list entry with the returned id becomes the selection, which is
        /// null if the reply has not been merged yet.
        /// </summary>
        private bool saveFunction()
        {
            try
            {
                if (HasChanges)
                {
                    if (!checkValues())
                        return false;

                    IsWorking = true;

                    var trackList = service_track.AskSetTracks(new[] { CurrentTrack?.CreateWritableCopy<Track>() }, false);

                    if (!trackList.IsNullOrEmpty() && m_current_track.TrackId == 0)
                    {
                        var track = trackList.FirstOrDefault();
                        var fromTrackSelector = track != null ? m_tracks.FirstOrDefault(i => i.TrackId == track.TrackId) : null;

                        CurrentTrack = fromTrackSelector;
                        CurrentSelectedTrack = fromTrackSelector;
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.saveTrack " + exception.Message);
                return false;
            }
            finally
            {
                // Runs on every path, so IsWorking is false again when this returns, even before
                // the server's DataTrack reply arrives.
                IsWorking = false;
            }
        }

        private void cmdSaveExecuted(object aQueryParams)
        {
            saveFunction();
        }

        /// <summary>
        /// Enabled only while there is something unsaved and no request is running.
        /// </summary>
        private bool cmdSaveCanExecute(object aQueryParams)
        {
            return HasChanges && IsWorking == false;
        }
        private void cmdExportExecuted(object aQueryParams)
        {
            exportFunction();
        }

        private bool cmdExportCanExecute(object aQueryParams)
        {
            return CurrentTrack != null && IsWorking == false;
        }

        private void cmdImportExecuted(object aQueryParams)
        {
            importFunction();
        }

        private bool cmdImportCanExecute(object aQueryParams)
        {
            return IsWorking == false;
        }

        /// <summary>
        /// A null path means the dialog was cancelled. Only the TrackId is passed to the service,
        /// not the edited copy.
        /// </summary>
        private void exportFunction()
        {
            try
            {
                string filePath = View.DisplaySaveFileDialog();
                if (filePath != null)
                {
                    IsWorking = true;

                    var modelId = CurrentTrack.TrackId;
                    service_track.ExportTrack(modelId, filePath);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.exportFunction " + exception.Message);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// replaceTrack is passed as a callback, so the service can ask the user about each name
        /// conflict during the import.
        /// </summary>
        private void importFunction()
        {
            try
            {
                string filePath = View.DisplayOpenFileDialog();
                if (filePath != null)
                {
                    IsWorking = true;

                    service_track.ImportTrack(filePath, replaceTrack);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.importFunction: " + exception.Message);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Returns true only if the confirmation callback ran before ShowConfirmationMessage
        /// returned and the user answered yes; any other case keeps the existing track.
        /// </summary>
        private bool replaceTrack(string aTrackName)
        {
            bool replace = false;
            View?.ShowConfirmationMessage($"Track [{aTrackName}] already exists. Do you want to overwrite the track?", response => { replace = response;});
            return replace;
        }

        /// <summary>
        /// Builds a track with zero length and three zero-position white sections: finish line, pit
        /// input and pit output. checkValues rejects it until a length and the other values are
        /// filled in. It is set on the dispatcher without changing CurrentSelectedTrack. Save and
        /// cancel treat a TrackId of zero or below as not yet stored.
        /// </summary>
        private void cmdCreateTrackExecuted(object aQueryParams)
        {
            var new_track = new Track()
            {
                TrackName = "New track",
                TrackLength = 0,
                IsDefault = true
            };

            new_track.TrackSections.Add(new TrackSection()
            {
                TrackSectionStart = 0,
                TrackSectionEnd = 0,
                TrackSectionName = "Start/Finish",
                TrackSectionType = TrackSectionType.FinishLine,
                TrackSectionColor = System.Windows.Media.Colors.White.ToString()
            });
            new_track.TrackSections.Add(new TrackSection()
            {
                TrackSectionStart = 0,
                TrackSectionEnd = 0,
                TrackSectionName = "BX Input",
                TrackSectionType = TrackSectionType.IN,
                TrackSectionColor = System.Windows.Media.Colors.White.ToString()
            });
            new_track.TrackSections.Add(new TrackSection()
            {
                TrackSectionStart = 0,
                TrackSectionEnd = 0,
                TrackSectionName = "BX Output",
                TrackSectionType = TrackSectionType.OUT,
                TrackSectionColor = System.Windows.Media.Colors.White.ToString()
            });


            View.ViewDispatcher.InvokeAsync(() => CurrentTrack = new_track);

        }

        /// <summary>
        /// Creating, duplicating and deleting all require admin level, no running request and no
        /// unsaved edits, so these actions never discard pending changes.
        /// </summary>
        private bool cmdCreateTrackCanExecute(object aQueryParams)
        {
            return IsWorking == false && service_rpc_client.UserLevel == MvpUserLevel.Admin && HasChanges == false;
        }

        private void cmdDuplicateTrackExecuted(object aQueryParams)
        {
            duplicateFunction();
        }

        private bool cmdDuplicateTrackCanExecute(object aQueryParams)
        {
            return CurrentTrack!=null && IsWorking == false && service_rpc_client.UserLevel == MvpUserLevel.Admin && HasChanges == false;
        }

        private void cmdDeleteTrackExecuted(object aQueryParams)
        {
            deleteTrackFunction();
        }

        private bool cmdDeleteTrackCanExecute(object aQueryParams)
        {
            return IsWorking == false && service_rpc_client.UserLevel == MvpUserLevel.Admin && CurrentTrack!=null && HasChanges == false;
        }


        /// <summary>
        /// Clears the flag at once, then reloads on the dispatcher. A track never stored is simply
        /// dropped. A stored track is replaced by a fresh copy of the service's version from
        /// TrackMgr, under the update guard so the reload is not counted as an edit.
        /// </summary>
        private void cmdCancelExecuted(object aQueryParams)
        {
            HasChanges = false;
            if (CurrentTrack != null)
            {
                clearEventhandler();
                View.ViewDispatcher.InvokeAsync(()=>
                {
                    CurrentSelectedProperty = string.Empty;
                    if (m_current_track.TrackId <= 0)
                    {
                        HasChanges = false;
                        CurrentTrack = null;
                        return;
                    }

                    Track orig = service_track.TrackMgr.GetValue(m_current_track.TrackId);
                    if (orig != null)
                    {
                        doUpdateWork.DoWorkIfNotUpdating(() =>
                        {
                            CurrentTrack = orig.CreateWritableCopy<Track>();
                            CurrentSelectedProperty = m_current_selected_property_name;
                        });
                    }
                });
            }
        }
        private bool cmdCancelCanExecute(object aQueryParams)
        {
            return HasChanges && IsWorking == false;
        }


        /// <summary>
        /// Drops the edit state without asking the user. It is used when the current event changes
        /// under unsaved edits.
        /// </summary>
        private void doSelectTrackWithoutAskingUser()
        {
            CurrentSelectedProperty = string.Empty;
            HasChanges = false;
            CurrentTrack = null;
        }

        /// <summary>
        /// Only sends the request; nothing in this method changes the list or the selection.
        /// </summary>
        private void duplicateFunction()
        {
            try
            {
                if (m_current_track == null)
                    return;

                service_track.AskDuplicateTrack(m_current_track.TrackId, true);
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.duplicateFunction " + exception.Message);
            }
        }

        /// <summary>
        /// Asks before deleting. IsWorking stays true until an EndOfDeleteTracks reply with this
        /// client's InstanceId clears it, or until an exception here resets it. As in CloseView,
        /// the answer is only seen if the callback runs synchronously.
        /// </summary>
        private void deleteTrackFunction()
        {
            try
            {
                if (m_current_track == null)
                    return;

                bool userResponse = false;

                View.ShowConfirmationMessage("Do you really want to delete this track?", response => { userResponse = response; });
                if (userResponse)
                {
                    long id = m_current_track.TrackId;
                    IsWorking = true;
                    service_track.AskDeleteTracks(new List<long>(){ id }, false);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PresenterEditTrak.deleteTrackFunction " + exception.Message);
                IsWorking = false;
            }
        }
        /// <summary>
        /// Checks the rules in order and stops at the first failure, showing its message and
        /// returning false. Name uniqueness compares the trimmed name case-insensitively against
        /// freshly fetched tracks with other ids, so "Spa " clashes with a stored "SPA". All pit
        /// distances, ratios, speed and lap time must be positive, a KML file must be set and DIS
        /// data must be loaded.
        /// </summary>
        private bool checkValues()
        {
            if (m_current_track == null)
                return false;

            if (string.IsNullOrWhiteSpace(m_current_track.TrackName))
            {
                View.DisplayMessage("Error occurred", "Der Streckenname ist nicht definiert.", ViewMessageType.Error);
                return false;
            }

            if (service_track.GetAllDefaultTracks().Any(
                arg => arg.TrackId != m_current_track.TrackId && arg.TrackName.Equals(m_current_track.TrackName.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                View.DisplayMessage("Error occurred", "Der Streckenname wird bereits verwendet.", ViewMessageType.Error);
                return false;
            }

            if (m_current_track.TrackLength <= 0)
            {
                View.DisplayMessage("Error occurred", "Die Streckenlänge ist nicht definiert.", ViewMessageType.Error);
                return false;
            }

            if (m_current_track.TrackLaptime <= 0)
            {
                View.DisplayMessage("Error occurred", "Die Referenzrundenzeit ist nicht definiert.", ViewMessageType.Error);
                return false;
            }

            if (m_current_track.DistanceIn <= 0)
            {
                View.DisplayMessage("Error occurred", "Die Länge der Einlaufstrecke in die Boxengasse ist nicht definiert.", ViewMessageType.Error);
                return false;
            }
            if (m_current_track.DistanceOut <= 0)
            {
                View.DisplayMessage("Error occurred", "Die Länge der Auslaufstrecke aus der Boxengasse ist nicht definiert.", ViewMessageType.Error);
                return false;
            }
            if (m_current_track.RatioIN <= 0)
            {
                View.DisplayMessage("Error occurred", "Der Übersetzungsfaktor für die Einlaufstrecke in die Boxengasse ist nicht definiert.", ViewMessageType.Error);
                return false;
            }
            if (m_current_track.RatioOUT <= 0)
            {
                View.DisplayMessage("Error occurred", "Der Übersetzungsfaktor für die Auslaufstrecke aus der Boxengasse ist nicht definiert.", ViewMessageType.Error);
                return false;
            }

            if (m_current_track.PitlaneSpeed <= 0)
            {
                View.DisplayMessage("Error occurred", "Die Blockiergeschwindigkeit ist nicht definiert.", ViewMessageType.Error);
                return false;
            }

            if (m_current_track.KmlFile.IsNullOrEmpty())
            {
                View.DisplayMessage("Error occurred", "Die KML Datei ist nicht angelegt.", ViewMessageType.Error);
                return false;
            }

            if (!TrackViewModel.DataManagerDis.IsLoaded)
            {
                View.DisplayMessage("Error occurred", "Die Kopiervorlage von der Strecke konnte nicht geladen werden.", ViewMessageType.Error);
                return false;
            }

            // Every section needs a start of at least 0, a non-blank name and a name used by no
            // other section, compared case-insensitively. End checks apply only to Marker
            // sections, and an end of 0 is allowed. With start 500, end 0 passes, end 300 fails
            // and end 600 passes.
            if (!m_current_track.TrackSections.IsNullOrEmpty())
            {
                foreach (var section in m_current_track.TrackSections)
                {
                    if (section.TrackSectionStart < 0)
                    {
                        View.DisplayMessage("Error occurred", "Der Beginn der Sektion liegt unter 0.", ViewMessageType.Error);
                        return false;
                    }

                    if (section.TrackSectionType == TrackSectionType.Marker)
                    {
                        if (section.TrackSectionEnd < 0)
                        {
                            View.DisplayMessage("Error occurred", "Das Ende der Sektion liegt unter 0.", ViewMessageType.Error);
                            return false;
                        }

                        if (section.TrackSectionEnd != 0 && section.TrackSectionEnd < section.TrackSectionStart)
                        {
                            View.DisplayMessage("Error occurred", "Das Ende der Sektion liegt vor der eigentlichen Sektion.", ViewMessageType.Error);
                            return false;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(section.TrackSectionName))
                    {
                        View.DisplayMessage("Error occurred", "Es gibt eine Sektion ohne Bezeichnung.", ViewMessageType.Error);
                        return false;
                    }

                    if (m_current_track.TrackSections.Count(i => i.TrackSectionName.Equals(section.TrackSectionName, StringComparison.InvariantCultureIgnoreCase)) > 1)
                    {
                        View.DisplayMessage("Error occurred", "Die Sektion [" + section.TrackSectionName + "] ist mehrfach vorhanden.", ViewMessageType.Error);
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Has to run while m_current_track still refers to the copy the handlers were added to,
        /// which is why the setter calls it before replacing the field.
        /// </summary>
        private void clearEventhandler()
        {
            if (m_current_track != null)
            {
                m_current_track.PropertyChanged -= CurrentTrack_PropertyChanged;
                if (m_current_track.TrackSections != null)
                {
                    m_current_track.TrackSections.CollectionChanged -= TrackSections_CollectionChanged;
                    foreach (var trackSection in m_current_track.TrackSections)
                    {
                        trackSection.PropertyChanged -= CurrentTrackSection_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the per-section handlers in step with the collection for Add and Remove; Replace
        /// and Reset actions leave subscriptions unchanged. Any change outside the update guard
        /// marks unsaved edits and redraws the sectors without zooming out.
        /// </summary>
        private void TrackSections_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!doUpdateWork.IsUpdating)
            {
                HasChanges = true;
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is TrackSection section)
                        {
                            section.PropertyChanged += CurrentTrackSection_PropertyChanged;
                        }
                    }
                }
                else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item is TrackSection section)
                        {
                            section.PropertyChanged -= CurrentTrackSection_PropertyChanged;
                        }
                    }
                }

                loadSectors(false);
            }
        }

        /// <summary>
        /// Any property change of any subscribed section counts as an edit and redraws all sectors,
        /// not just the one that changed.
        /// </summary>
        private void CurrentTrackSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!doUpdateWork.IsUpdating)
            {
                HasChanges = true;
                loadSectors(false);
            }
        }

        #endregion
    }
}
