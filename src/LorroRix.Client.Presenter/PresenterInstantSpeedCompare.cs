/*
 * Compares per-lap instant speed curves: the user picks car/session/lap entries into a selection
 * list held by the instant speed service, and the presenter asks that service to compute matching
 * speed series into its InstantSpeeds collection. Each option property (filter level, algorithm,
 * reference car, per-car averaging) starts either a background recompute or only a chart redraw,
 * and does neither while the view reports it is loading options. Recomputes are serialized by one
 * lock and always end by pushing visible names to the view, re-checking the reference car and
 * broadcasting a refresh message. Messages about resets, event changes, deleted sessions, deleted
 * tracks and new tracks prune or rebuild the selection, and export commands hand the presenter to
 * a CSV exporter on a background task.
 */
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.MvpMsgArgs;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
    public class PresenterInstantSpeedCompare : PresenterBaseWpf<IViewInstantSpeedCompare>, IPresenterInstantSpeedCompare
    {
        #region === Services ====================================================================

        /// <summary>
        /// Supplies the current event id, read once at construction and again whenever a tracks
        /// message arrives.
        /// </summary>
        private readonly IServiceContextSelector ctxSelectorSrv;
        /// <summary>
        /// Session lookups by id decide whether a selected lap's session still exists; a null
        /// result means it is gone.
        /// </summary>
        private readonly IServiceEventSession sessionSrv;
        /// <summary>
        /// Owns both the selected lap list and the computed speed series; the presenter exposes
        /// these collections directly instead of keeping its own copies.
        /// </summary>
        private readonly IServiceInstantSpeed instantSpeedSrv;
        /// <summary>
        /// Resolves a car, session and lap number to a lap time record, used to accept or reject
        /// laps before they are selected.
        /// </summary>
        private readonly IServiceTimes timesSrv;
        #endregion === Services =================================================================

        #region === Commands ====================================================================

        private ICommand configCommand;
        private ICommand cmdAddSpeedCarLapTime;
        private ICommand cmdRemoveSpeedCarLapTime;
        private ICommand cmdRemoveAllLaps;
        private ICommand cmdExportCsv;
        private ICommand cmdExportCurrentCsv;
        private ICommand cmdExportCheckedCsv;
        private ICommand cmdExportAllCsv;
        private ICommand cmdOpenTrajectorie;
        #endregion === Commands =================================================================

        #region === Variables ===================================================================

        private string refCarName;
        private bool isRefCarEnabled;
        /// <summary>
        /// Default smoothing level; the FilterLevel setter clamps later values to 0..10, but
        /// LoadOptions writes the stored value straight into this field.
        /// </summary>
        private int filterLevel = 3;
        /// <summary>
        /// Shared by CmdConfiguration_Executed and both Force wrappers so only one recompute or
        /// refresh runs at a time; the wrappers hold it and then call into code that locks it
        /// again, which a C# lock allows on the same thread.
        /// </summary>
        private object syncObject = new();

        private InstantSpeedItem selectedCar;
        /// <summary>
        /// Last event id seen; compared on event and track messages to decide whether every
        /// selected lap must be cleared.
        /// </summary>
        private long currentEventId;
        private bool isPowerModesEnabled;
        private bool disSpeedEnabled;
        private bool rawSpeedEnabled;
        private bool disAlgorithmEnabled;
        private bool speedAverageByCarsEnabled;
        private bool showAllCarsForSpeedAverageEnabled;
        /// <summary>
        /// Toggled only by the GPS corrected command and passed as the last argument of every
        /// compute call; LoadOptions does not restore it.
        /// </summary>
        private bool isLaptimeAverageSpeedEnabled;
        #endregion === Variables ================================================================

        #region === Constructors & Destructor ===================================================

        /// <summary>
        /// Stores the services, takes the event id in effect now and subscribes to five message
        /// types; reset and track deletion are subscribed with Before priority, the other three
        /// with Normal.
        /// </summary>
        public PresenterInstantSpeedCompare(IViewInstantSpeedCompare aView, IServiceContextSelector srvContextSelector,
            IServiceEventSession srvEventSession, IServiceInstantSpeed srvInstantSpeed, IServiceTimes srvTime)
            : base(aView)
        {
            ctxSelectorSrv = srvContextSelector;
            sessionSrv = srvEventSession;
            instantSpeedSrv = srvInstantSpeed;
            timesSrv = srvTime;
            currentEventId = ctxSelectorSrv.CurrentEventId;
            SubscribeMvpMsg(MvpMsgType.PerformReset, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsgType.CurrentEventChanged, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsgType.SessionDeleted, MsgPriority.Normal);
            SubscribeMvpMsg(MvpMsgType.TrackDelete, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsgType.TracksSet, MsgPriority.Normal);
        }

        #endregion === Constructors & Destructor ================================================

        #region === Properties (Presenter) ======================================================

        /// <summary>
        /// Live service collection, so removing or clearing items here changes the same series the
        /// service and the chart use.
        /// </summary>
        public ObservableCollection<InstantSpeedItem> InstantSpeeds
        {
            get { return instantSpeedSrv.InstantSpeeds; }
        }

        public InstantSpeedItem SelectedCar
        {
            get { return this.selectedCar; }
            set
            {
                if (this.selectedCar != value)
                {
                    this.selectedCar = value;
                    this.OnPropertyChanged(nameof(this.SelectedCar));
                    // Every selection change broadcasts the selected lap name as a lap time
                    // search; clearing the selection broadcasts null.
                    this.SendSelectedCarLap();
                }
            }
        }

        public string SelectedRefCar
        {
            get { return this.refCarName; }
            set
            {
                if (this.refCarName != value)
                {
                    this.refCarName = value;
                    OnPropertyChanged(nameof(SelectedRefCar));
                    // While the view applies stored options, setters only store and notify;
                    // otherwise a new reference car forces a full recompute on a background task
                    // because the reference lap is an input of the compute.
                    if (!View.IsLoadingOptions)
                        Task.Run(CmdConfiguration_ExecutedForce);
                }
            }
        }

        public int FilterLevel
        {
            get { return this.filterLevel; }
            set
            {
                // Clamp to 0..10, e.g. -2 becomes 0, 15 becomes 10 and 7 stays 7; if the clamped
                // value equals the current one the setter returns without notifying or
                // recomputing.
                var normalized = Math.Max(0, value);
                normalized = Math.Min(10, normalized);

                if(this.filterLevel == normalized)
                    return;

                this.filterLevel = normalized;
                OnPropertyChanged(nameof(FilterLevel));

                if (!View.IsLoadingOptions)
                    Task.Run(() => CmdConfiguration_Executed(true));
            }
        }

        public bool DisAlgorithmEnabled
        {
            get { return disAlgorithmEnabled; }

            set
            {
                if (this.disAlgorithmEnabled != value)
                {
                    this.disAlgorithmEnabled = value;
                    OnPropertyChanged(nameof(DisAlgorithmEnabled));
                    // The algorithm choice feeds GetInstantSpeedAlgorithm, so every series is
                    // rebuilt from scratch.
                    if (!View.IsLoadingOptions)
                        Task.Run(() => CmdConfiguration_Executed(true));
                }
            }
        }

        public bool RefCarEnabled
        {
            get { return this.isRefCarEnabled; }
            set
            {
                if (this.isRefCarEnabled != value)
                {
                    this.isRefCarEnabled = value;
                    OnPropertyChanged(nameof(RefCarEnabled));
                    if (!View.IsLoadingOptions)
                    {
                        // Turning the reference on needs a recompute because the reference lap is
                        // passed to the service; turning it off only redraws the chart.
                        if (value)
                            Task.Run(CmdConfiguration_ExecutedForce);
                        else
                            View.RefreshChart();
                    }
                }
            }
        }

        public IList<string> RefCars
        {
            // Candidates are the names of speed-type series only, so other data types such as
            // closing points never appear; without a service an empty array is returned.
            get { return this.instantSpeedSrv?.InstantSpeeds.Where(item => item.DataType == InstantSpeedDataType.Speed).Select(item => item.Name).ToArray() ?? Array.Empty<string>(); }
        }

        public ObservableCollection<SelectedInstantSpeedCarViewModel> SelectedInstantSpeedCars
        {
            // Same collection object as the service's list, so Clear, Add and Remove here act on
            // the service's selection.
            get { return this.instantSpeedSrv?.SelectedInstantSpeedCars; }
        }

        public bool PowerModesEnabled
        {
            get { return isPowerModesEnabled; }
            set
            {
                if (isPowerModesEnabled != value)
                {
                    isPowerModesEnabled = value;
                    OnPropertyChanged(nameof(PowerModesEnabled));
                    if (!View.IsLoadingOptions)
                    {
                        // Power modes only change the refresh message payload, so the refresh is
                        // sent under the lock in the background while the chart is redrawn at
                        // once.
                        Task.Run(SendInstantSpeedRefreshForce);
                        View.RefreshChart();
                    }
                }
            }
        }

        public bool DisSpeedEnabled
        {
            get { return disSpeedEnabled; }
            set
            {
                if (disSpeedEnabled != value)
                {
                    disSpeedEnabled = value;
                    OnPropertyChanged(nameof(DisSpeedEnabled));
                    // Display-only option: the chart is redrawn and nothing is recomputed.
                    if (!View.IsLoadingOptions)
                        View.RefreshChart();
                }
            }
        }

        public bool RawSpeedEnabled
        {
            get { return rawSpeedEnabled; }
            set
            {
                if (rawSpeedEnabled != value)
                {
                    rawSpeedEnabled = value;
                    OnPropertyChanged(nameof(RawSpeedEnabled));
                    if (!View.IsLoadingOptions)
                        View.RefreshChart();
                }
            }
        }

        public bool SpeedAverageByCarsEnabled
        {
            get { return speedAverageByCarsEnabled; }
            set {

                // Per-car averaging excludes power modes and the reference car: enabling it clears
                // those backing fields directly, bypassing their setters, so they start no
                // recompute or redraw; disabling it drops show-all. These side effects run even
                // when the value is unchanged.
                if (!value)
                {
                    showAllCarsForSpeedAverageEnabled = false;
                    OnPropertyChanged(nameof(ShowAllCarsForSpeedAverageEnabled));
                }
                else
                {
                    isPowerModesEnabled = false;
                    isRefCarEnabled = false;
                    OnPropertyChanged(nameof(PowerModesEnabled));
                    OnPropertyChanged(nameof(RefCarEnabled));
                }

                if (speedAverageByCarsEnabled != value)
                {
                    speedAverageByCarsEnabled = value;
                    OnPropertyChanged(nameof(SpeedAverageByCarsEnabled));
                    // Aggregation mode changes the computed series, so a full recompute follows.
                    if (!View.IsLoadingOptions)
                        Task.Run(() => CmdConfiguration_Executed(true));
                }
            }
        }

        public bool ShowAllCarsForSpeedAverageEnabled
        {
            get => showAllCarsForSpeedAverageEnabled;
            set { 
                if(showAllCarsForSpeedAverageEnabled != value)
                {
                    showAllCarsForSpeedAverageEnabled = value;
                    OnPropertyChanged(nameof(ShowAllCarsForSpeedAverageEnabled));
                    // Only the view's series filter changes; no recompute is started.
                    if (!View.IsLoadingOptions)
                        View.ShowOnlyAverageSpeedSeries(speedAverageByCarsEnabled, value);
                }
            }
        }


        #endregion === Properties (Presenter) ===================================================

        #region === Commands ====================================================================

        public ICommand CmdGpsCorrectedConfiguration
        {
            get
            {
                // Created on first access and then reused; executing it toggles the lap time
                // average flag and recomputes everything.
                return this.configCommand
                       ?? (this.configCommand = new RelayCommand(param => this.CmdGpsCorrectedConfiguration_Executed()));
            }
        }

        public ICommand CmdAddCarSessionLap
        {
            get
            {
                // Opens the option dialog in which laps are chosen; the laps come back through
                // ViewAskAddInstantSpeed.
                return this.cmdAddSpeedCarLapTime
                       ?? (this.cmdAddSpeedCarLapTime = new RelayCommand(param => this.CmdAddCarSessionLap_Executed()));
            }
        }

        public ICommand CmdRemoveCarSessionLap
        {
            get
            {
                // Enabled only when a series is selected and it is not a closing point.
                return this.cmdRemoveSpeedCarLapTime
                       ?? (this.cmdRemoveSpeedCarLapTime = new RelayCommand(param => this.CmdRemoveCarSessionLap_Executed(), param => CmdRemoveCarSessionLap_CanExecute()));
            }
        }

        public ICommand CmdRemoveAllLaps
        {
            get
            {
                return this.cmdRemoveAllLaps
                       ?? (this.cmdRemoveAllLaps = new RelayCommand(param => this.CmdRemoveAllLaps_Executed()));
            }
        }

        public ICommand CmdExportCsv
        {
            get
            {
                // Exports the selected series to a file; enabled when the service holds any
                // computed series.
                return this.cmdExportCsv
                       ?? (this.cmdExportCsv = new RelayCommand(param => this.CmdExportCsv_Executed(), param => CmdExportCsv_CanExecute()));
            }
        }

        public ICommand CmdExportCurrentCsv
        {
            get
            {
                // Exports the selected series to a file; enabled only when that series has data.
                return this.cmdExportCurrentCsv
                       ?? (this.cmdExportCurrentCsv = new RelayCommand(param => this.CmdExportCurrentCsv_Executed(), param => CmdExportCurrentCsv_CanExecute()));
            }
        }

        public ICommand CmdExportCheckedCsv
        {
            get
            {
                // Exports the checked laps to a folder; enabled when at least one lap is selected.
                return this.cmdExportCheckedCsv
                       ?? (this.cmdExportCheckedCsv = new RelayCommand(param => this.CmdExportCheckedCsv_Executed(), param => CmdExportCheckedCsv_CanExecute()));
            }
        }

        public ICommand CmdExportAllCsv
        {
            get
            {
                // Exports all computed series to a folder; enabled when any series exists.
                return this.cmdExportAllCsv
                       ?? (this.cmdExportAllCsv = new RelayCommand(param => this.CmdExportAllCsv_Executed(), param => CmdExportAllCsv_CanExecute()));
            }
        }

        public ICommand CmdOpenTrajectory
        {
            get
            {
                // Docks the compare view and resends the refresh message so the docked view
                // receives the current selection.
                return this.cmdOpenTrajectorie
                       ?? (this.cmdOpenTrajectorie = new RelayCommand(param => this.CmdOpenTrajectory_Executed()));
            }
        }

        #endregion === Commands =================================================================

        #region === Methods (IPresenterInstantSpeedCompare) ======================================
        /// <summary>
        /// Clears the current selection, then copies stored options into backing fields so no
        /// setter starts a recompute; DisAlgorithmEnabled alone goes through its setter, which
        /// recomputes only when the view is not loading options.
        /// </summary>
        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                SelectedInstantSpeedCars.Clear();
                if (persistenceData is InstantSpeedComparePersistenceData dta)
                {
                    this.refCarName = dta.RefCarName;
                    this.isRefCarEnabled = dta.IsRefCarEnabled;
                    this.isPowerModesEnabled = dta.IsPowerModesEnabled;
                    this.disSpeedEnabled = dta.DisSpeedEnabled;
                    this.rawSpeedEnabled = dta.RawSpeedEnabled;
                    this.DisAlgorithmEnabled = dta.DisAlgorithmEnabled;
                    this.speedAverageByCarsEnabled = dta.IsSpeedAverageByCarsEnabled;
                    // Show-all is kept only together with averaging, e.g. stored true with
                    // averaging false loads as false.
                    this.showAllCarsForSpeedAverageEnabled = dta.ShowAllCarsForSpeedAverageEnabled && dta.IsSpeedAverageByCarsEnabled;
                    // Taken as stored, without the 0..10 clamp that the setter applies.
                    this.filterLevel = dta.FilterLevel;
                    // The fields above raise no change themselves; the bound toolbar items are told here.
                    OnPropertyChanged(nameof(SelectedRefCar));
                    OnPropertyChanged(nameof(RefCarEnabled));
                    OnPropertyChanged(nameof(PowerModesEnabled));
                    OnPropertyChanged(nameof(DisSpeedEnabled));
                    OnPropertyChanged(nameof(RawSpeedEnabled));
                    OnPropertyChanged(nameof(SpeedAverageByCarsEnabled));
                    OnPropertyChanged(nameof(ShowAllCarsForSpeedAverageEnabled));
                    OnPropertyChanged(nameof(FilterLevel));

                    if (dta.InstantSpeedCarsToComapre != null)
                    {
                        SelectedInstantSpeedCarViewModel car;
                        foreach (var carToAdd in dta.InstantSpeedCarsToComapre)
                        {
                            // Restored laps keep their stored name, which later matches series by
                            // CarSessionLap.
                            car = new SelectedInstantSpeedCarViewModel()
                            {
                                CarId = carToAdd.CarId,
                                Name = carToAdd.Name,
                                LapNumber = carToAdd.LapNumber,
                                LapTimeId = carToAdd.LapTimeId,
                                SessionId = carToAdd.SessionId
                            };
                            // A stored lap is restored when its lap time still exists, otherwise
                            // only if the service says it can still compute a speed for it; laps
                            // failing both are dropped without a message.
                            if (timesSrv.GetLapTimeByCarSessionAndLapNumber(carToAdd.CarId, carToAdd.SessionId, carToAdd.LapNumber) != null)
                            {
                                SelectedInstantSpeedCars.Add(car);
                            }
                            else
                            {
                                if (instantSpeedSrv.CanComputeInstantSpeed(car))
                                {
                                    SelectedInstantSpeedCars.Add(car);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and keeps whatever laps were restored before it.
                Logger.Warn("Failed to PresenterInstantSpeedCompare.LoadOptions: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the view when the instant speed permission is missing; otherwise drops selected
        /// laps whose session no longer exists and then recomputes every series in the background.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.InstantSpeed))
                {
                    CloseView();
                    return;
                }

                // supprimer les sessions openées qui n'existent plus
                for (int i = this.SelectedInstantSpeedCars.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so RemoveAt does not shift entries that are still to
                    // be checked.
                    if (sessionSrv.SessionMng.GetValue(SelectedInstantSpeedCars[i].SessionId) == null)
                    {
                        SelectedInstantSpeedCars.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {

                Logger.Warn("Failed to PresenterInstantSpeedCompare.Refresh: " + ex.Message);
            }

            // Reached after success and after a logged failure, but not after the view was closed
            // by the permission check.
            Task.Run(() => CmdConfiguration_Executed(true));
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMsgType.PerformReset:
                        // Append follows the averaging flag: with averaging off, append is false,
                        // so unselected series are removed and only missing ones are computed.
                        Task.Run(() => CmdConfiguration_Executed(speedAverageByCarsEnabled));
                        break;
                    case MvpMsgType.CurrentEventChanged:
                        // Only a long argument that differs from the stored id clears all laps;
                        // the same id does nothing.
                        if (args is long id)
                        {
                            if (currentEventId != id)
                            {
                                currentEventId = id;
                                CmdRemoveAllLaps_Executed();
                            }
                        }
                        break;
                    // delete session
                    case MvpMsgType.SessionDeleted:
                        // A wrong argument type leaves the whole method, not just the switch; a
                        // refresh runs only if a selected lap belongs to the deleted session.
                        if (args is not WcfMsgDeleteSession.Results result)
                            return;

                        if (this.SelectedInstantSpeedCars.Any(hasSession => hasSession.SessionId == result.SessionId))
                        {
                            Refresh();
                        }
                        break;
                    // delete trajectoire
                    case MvpMsgType.TrackDelete:
                        // Track deletion only re-broadcasts the current state; no series is
                        // recomputed here.
                        SendInstantSpeedRefresh();
                        break;
                    // New lap
                    case MvpMsgType.TracksSet:
                        // Missing or empty track lists are ignored.
                        if(args is not WcfMsgSetTracks.Results tracksResult || tracksResult.Tracks.IsNullOrEmpty())
                            return;

                        // The event id comes from the context selector, not the message, and a
                        // change clears all laps before the tracks are checked.
                        long currentEvId = ctxSelectorSrv.CurrentEventId;
                        if (currentEventId != currentEvId)
                        {
                            currentEventId = currentEvId;
                            CmdRemoveAllLaps_Executed();
                        }

                        // Refresh runs once per track of the current event, so a message with
                        // three such tracks starts three refreshes and three background
                        // recomputes.
                        foreach (Track track in tracksResult.Tracks)
                        {
                            if (track.ParentId == currentEvId)
                            {
                                Refresh();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to PresenterInstantSpeedCompare.OnMvpMsgReceived: " + ex.Message);
            }
        }

        public override void CloseView()
        {
            // Closes the view through the view manager first, then runs the base close.
            ViewManager.CloseView(MvpViewType.InstantSpeedCompare); 
            base.CloseView();
        }

        /// <summary>
        /// Adds each requested lap that has a last lap time, an existing session, a known lap time
        /// record and no duplicate for the same session, car and lap; laps the service cannot
        /// compute are gathered by name into one error message instead of being added.
        /// </summary>
        public void ViewAskAddInstantSpeed(IEnumerable<LaptimeViewModel> lapsAdded)
        {
            try
            {
                if (lapsAdded.IsNullOrEmpty())
                    return;

                StringBuilder sb = new StringBuilder();
                foreach (LaptimeViewModel item in lapsAdded)
                {
                    // The property pattern skips both null items and items whose LastLaptime is
                    // null.
                    if (item is not { LastLaptime: not null })
                        continue;

                    Session? session = sessionSrv.SessionMng.GetValue(item.SessionId);
                    if (session == null)
                        continue;

                    var lapTime = timesSrv.GetLapTimeByCarSessionAndLapNumber(item.CarId, item.SessionId, item.LapNumber);
                    if (lapTime == null)
                        continue;

                    // A lap already selected for the same session, car and lap number is skipped,
                    // so selecting it twice adds it once.
                    if (SelectedInstantSpeedCars.Any(x => x.SessionId == item.SessionId && x.CarId == item.CarId && x.LapNumber == item.LapNumber))
                        continue;

                    // Name joins car number, session name, lap and time as minutes, seconds and
                    // milliseconds, e.g. car 12, session Race, lap 5 at 1:23.456 gives
                    // 12-Race-L5-01:23.456; series are later matched to laps by this name.
                    SelectedInstantSpeedCarViewModel car = new SelectedInstantSpeedCarViewModel
                    {
                        CarId = item.CarId,
                        LapNumber = item.LapNumber,
                        SessionId = item.SessionId,
                        Name = $"{item.CarNumber}-{session.Name}-L{item.LapNumber}-{item.LastLaptime.Value.ToString(@"mm\:ss\.fff")}",
                        LapTimeId = lapTime.Id
                    };

                    if (!instantSpeedSrv.CanComputeInstantSpeed(car))
                    {
                        // Separator goes before every name but the first, e.g. A, B, C.
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(car.Name);
                    }
                    else
                    {
                        SelectedInstantSpeedCars.Add(car);
                    }
                }

                if (sb.Length > 0)
                {
                    this.View.DisplayMessage(Resources.Lang.W_InstantSpeed,
                        Resources.Lang.M_InstantSpeed_CanNotCalculateInstantSpeedMessage + Environment.NewLine + sb.ToString(),
                        ViewMessageType.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to PresenterInstantSpeedCompare.ViewAskAddInstantSpeed: " + ex.Message);
            }
            // Recompute runs even when nothing was added or an error was logged, with append
            // following the averaging flag.
            Task.Run(() => CmdConfiguration_Executed(speedAverageByCarsEnabled));
        }

        public void InstantSpeedVisibleChanged()
        {
            // The view's visible names are pushed to the service first; with averaging a full
            // recompute is needed, otherwise visibility is only broadcast to other views.
            var vis = View.GetVisible();
            this.instantSpeedSrv.SetVisibleInstantSpeed(vis);
            if (speedAverageByCarsEnabled)
            {
                Task.Run(() => CmdConfiguration_Executed(true));
            }
            else
            {
                this.SendMvpMsg(MvpMsgType.InstantSpeedChartVisibilityChanged, vis);
            }
        }

        public void SelectedPointChanged(InstantSpeedItem instantSpeedItem, double distance)
        {
            // Sends the first data point whose distance is at or below the given one, so the
            // result follows the stored order, e.g. points stored at 20, 10, 0 with distance 15
            // give the point at 10; with none at or below it the first point is sent, and a null
            // item or data sends null.
            var ret = instantSpeedItem?.Data?.FirstOrDefault(x => distance >= x.Distance)
                 ?? instantSpeedItem?.Data?.FirstOrDefault();

            this.SendMvpMsg(MvpMsgType.SelectedPointChanged, ret);
        }
        #endregion === Methods (IPresenterInstantSpeedCompare) ===================================

        #region === Methods (Commands) ==========================================================

        private void CmdGpsCorrectedConfiguration_Executed()
        {
            // The flag is read by every later compute call, so the full recompute applies it to
            // all series.
            isLaptimeAverageSpeedEnabled = !isLaptimeAverageSpeedEnabled;
            Task.Run(() => CmdConfiguration_Executed(true));
        }

        private void CmdAddCarSessionLap_Executed()
        {
            // The dialog is owned by the main presenter's view when one exists.
            ViewManager.ShowDialog(MvpViewType.InstantSpeedCompareOption, ViewManager?.MainPresenter?.ViewInterface);
        }

        private void CmdRemoveCarSessionLap_Executed()
        {
            try
            {
                // Removes every series that shares the selected series' lap time id, together with
                // the selected lap whose name equals that series' CarSessionLap.
                if (selectedCar?.Name != null)
                {
                    InstantSpeedItem tempItem;
                    for (int i = InstantSpeeds.Count - 1; i >= 0; i--)
                    {
                        tempItem = InstantSpeeds[i];
                        if (selectedCar.LaptimeId == tempItem.LaptimeId)
                        {
                            if (SelectedInstantSpeedCars != null)
                            {
                                var speedToRemove = SelectedInstantSpeedCars.FirstOrDefault(x => x.Name == tempItem.CarSessionLap);
                                if(speedToRemove != null)
                                {
                                    SelectedInstantSpeedCars.Remove(speedToRemove);
                                }
                            }

                            InstantSpeeds.RemoveAt(i);
                            // If the removed selection was the reference car, clearing goes
                            // through the setter, which may start a forced recompute in the
                            // background.
                            if (refCarName != null && refCarName.Equals(selectedCar.Name, StringComparison.InvariantCultureIgnoreCase))
                                SelectedRefCar = null;
                        }
                    }
                    // The reference list is re-checked and a refresh broadcast; a per-car average
                    // has to be rebuilt from the remaining laps.
                    RefreshRefCars();
                    SendInstantSpeedRefresh();
                    if (speedAverageByCarsEnabled)
                    {
                        Task.Run(() => CmdConfiguration_Executed(true));
                    }
                }
            }
            catch (Exception ex)
            {

                Logger.Warn("Failed to PresenterInstantSpeedCompare.CmdAddSpeedCarLapTime_Executed: " + ex.Message);
            }
        }

        private void CmdRemoveAllLaps_Executed()
        {
            try
            {
                // Selection and series are cleared only when series exist, but the reference car
                // is always re-checked and the selected series reset, which broadcasts a null lap
                // search.
                if (InstantSpeeds.Count > 0)
                {
                    this.SelectedInstantSpeedCars.Clear();
                    InstantSpeeds.Clear();
                    SendInstantSpeedRefresh();
                }
                RefreshRefCars();
                SelectedCar = null;
            }
            catch (Exception ex)
            {

                Logger.Warn("Failed to PresenterInstantSpeedCompare.CmdAddSpeedCarLapTime_Executed: " + ex.Message);
            }
        }

        /// <summary>
        /// Core recompute, run on background tasks and serialized by syncObject. With append true
        /// all series are cleared and every selected lap is computed; with append false series
        /// without a matching selected name are removed and only selected laps lacking a series are
        /// computed. The finally block always updates visibility, reference list, busy flag,
        /// refresh broadcast and any error text from the service.
        /// </summary>
        private void CmdConfiguration_Executed(bool append)
        {
            lock (syncObject)
            {
                string invalidLapsMessage = string.Empty;
                try
                {
                    IsWorking = true;

                    // Defaults to the whole selection; in incremental mode it is replaced below by
                    // the missing subset.
                    ObservableCollection<SelectedInstantSpeedCarViewModel> tmpLapTimesToCompare = this.SelectedInstantSpeedCars;

                    bool removedItemMatchRefItem = false;
                    if (!append)
                    {
                        var speedsToKeep = this.SelectedInstantSpeedCars ?? new ObservableCollection<SelectedInstantSpeedCarViewModel>();

                        for (int i = InstantSpeeds.Count - 1; i >= 0; i--)
                        {
                            var speed = InstantSpeeds[i];
                            // Series and selected laps match by name, e.g. selection {A, B} and
                            // series {A, C}: C is removed and only B is computed.
                            bool speedExist = speedsToKeep.Any(x => x.Name == speed.CarSessionLap);
                            if (!speedExist)
                            {
                                InstantSpeeds.RemoveAt(i);
                                if (refCarName != null && refCarName.Equals(speed.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // The reference is cleared after the loop, so the setter's
                                    // forced recompute starts once, after removals, and waits for
                                    // this lock.
                                    removedItemMatchRefItem = true;
                                }
                            }
                        }

                        if (this.SelectedInstantSpeedCars != null)
                        {
                            var speedsToAdd = new ObservableCollection<SelectedInstantSpeedCarViewModel>();
                            foreach (var toAdd in this.SelectedInstantSpeedCars)
                            {
                                bool mustAdd = !this.InstantSpeeds.Any(item => item.CarSessionLap == toAdd.Name);
                                if (mustAdd)
                                {
                                    speedsToAdd.Add(toAdd);
                                }
                            }

                            tmpLapTimesToCompare = speedsToAdd;
                        }
                    }
                    else
                    {
                        // Full rebuild: every series goes and every selected lap is computed
                        // again.
                        InstantSpeeds.Clear();
                    }

                    if (removedItemMatchRefItem)
                        SelectedRefCar = null;

                    if (tmpLapTimesToCompare != null)
                    {
                        InstantSpeedAlgorithm algo = GetInstantSpeedAlgorithm();
                        // Per-car averaging asks the service to aggregate by car; otherwise each
                        // lap stays its own series.
                        InstantSpeedAggregation aggregation = speedAverageByCarsEnabled ? InstantSpeedAggregation.Car : InstantSpeedAggregation.None;
                        // 1. On extraie la référence pour la recherche des trous
                        SelectedInstantSpeedCarViewModel? selectedInstantSpeedCar = null;
                        // The reference lap is looked up only among the laps to compute, so in
                        // incremental mode a reference that already has a series is not found and
                        // null is passed.
                        if (RefCarEnabled)
                            selectedInstantSpeedCar = tmpLapTimesToCompare.FirstOrDefault(x => x.Name == SelectedRefCar);
                        // 2. Calul des vitesses. En cas d'erreur on crée une liste des noms des voitures pas calculé
                        instantSpeedSrv.ComputeAllInstantSpeed(tmpLapTimesToCompare, FilterLevel, algo, aggregation, selectedInstantSpeedCar, append, out invalidLapsMessage, isLaptimeAverageSpeedEnabled);
                    }
                }
                catch (Exception ex)
                {

                    Logger.Warn("Failed to PresenterInstantSpeedCompare.CmdConfiguration_Executed: " + ex.Message);
                }
                finally
                {
                    // Visibility comes from the service's selection, filtered to speed data; it is
                    // the same collection the presenter exposes.
                    View.SetVisible(instantSpeedSrv.SelectedInstantSpeedCars
                        .Where(ispeed => ispeed.DataType == InstantSpeedDataType.Speed)
                        .Select(x => x.Name)
                        .ToList());

                    RefreshRefCars();
                    IsWorking = false;
                    OnPropertyChanged(nameof(IsWorking));
                    // The refresh goes out on its own task, after this lock is released.
                    Task.Run(SendInstantSpeedRefresh);
                    // message d'erreur quoiqu'il arrive
                    if (!invalidLapsMessage.IsNullOrEmpty())
                    {
                        // Shown even when computing threw, as long as the service had set the text
                        // before failing.
                        this.View.DisplayMessage(Resources.Lang.W_InstantSpeed, invalidLapsMessage, ViewMessageType.Error);
                    }
                }
            }
        }

        private InstantSpeedAlgorithm GetInstantSpeedAlgorithm()
        {
            // DisFile when the algorithm toggle is on, otherwise Auto.
            InstantSpeedAlgorithm algo = InstantSpeedAlgorithm.Auto;
            if (DisAlgorithmEnabled)
                algo = InstantSpeedAlgorithm.DisFile;

            return algo;
        }

        private void CmdConfiguration_ExecutedForce()
        {
            // Marks the presenter busy and runs a full recompute; the inner call takes the same
            // lock again, which the thread already holding it may do.
            lock (syncObject)
            {
                try
                {
                    IsWorking = true;
                    CmdConfiguration_Executed(true);
                }
                catch (Exception ex)
                {
                    Logger.Warn("Failed to PresenterInstantSpeedCompare.CmdExportCsv_Executed: " + ex.Message);
                }
                finally
                {
                    IsWorking = false;
                }
            }
        }

        private void SendInstantSpeedRefreshForce()
        {
            // Sends the refresh message under the lock, so it cannot interleave with a running
            // recompute.
            lock (syncObject)
            {
                try
                {
                    IsWorking = true;
                    SendInstantSpeedRefresh();
                }
                catch (Exception ex)
                {

                    Logger.Warn("Failed to PresenterInstantSpeedCompare.CmdExportCurrentCsv_Executed: " + ex.Message);
                }
                finally
                {
                    IsWorking = false;
                }
            }
        }

        /// <summary>
        /// Flags choose the scope: last for checked laps, append for all series, neither for the
        /// selected series alone. Only the single-series export needs data on the selected series
        /// and asks for a file; the other two ask for a folder.
        /// </summary>
        private void CmdExport_Executed(bool last, bool append)
        {
            if (!last && !append)
            {
                if (selectedCar?.Data == null)
                {
                    this.View.DisplayMessage(Resources.Lang.W_InstantSpeed, Resources.Lang.I_InstantSpeed__CanNotCalculateInstantSpeedLack, ViewMessageType.Info);
                    return;
                }
            }

            // Choix path
            // Dossier
            string path = (last || append) ? this.View.DisplayBrowseDirectoryDialog() : this.View.DisplaySaveFileDialog();
            // An empty or cancelled path ends the export; otherwise the exporter receives this
            // presenter and runs in the background.
            if (string.IsNullOrEmpty(path))
                return;
            // Export
            Task.Run(() => new InstantSpeedExport(path, this, last, append).CsvExportAll());
        }

        /// <summary>
        /// Mirrors the export scopes: checked needs at least one selected lap, all needs at least
        /// one computed series, single needs data on the selected series.
        /// </summary>
        private bool CmdExportCanExecute(bool last, bool append)
        {
            if (last)
            {
                return instantSpeedSrv.SelectedInstantSpeedCars.Count > 0;
            }
            else if (append)
            {
                return this.instantSpeedSrv.InstantSpeeds.Count > 0;
            }
            else
            {
                if (this.selectedCar?.Data != null)
                    return true;
                return false;
            }
        }

        private void CmdOpenTrajectory_Executed()
        {
            ViewManager.ShowDockContent(MvpViewType.InstantSpeedCompare);
            SendInstantSpeedRefresh();
        }

        private bool CmdRemoveCarSessionLap_CanExecute()
        {
            return selectedCar != null && selectedCar.DataType != InstantSpeedDataType.ClosingPoint;
        }

        private void CmdExportCsv_Executed()
        {
            CmdExport_Executed(false, false);
        }

        private void CmdExportCurrentCsv_Executed()
        {
            CmdExport_Executed(false, false);
        }

        private void CmdExportCheckedCsv_Executed()
        {
            CmdExport_Executed(true, false);
        }

        private void CmdExportAllCsv_Executed()
        {
            CmdExport_Executed(false, true);
        }

        private bool CmdExportCsv_CanExecute()
        {
            return this.CmdExportCanExecute(false, true);
        }

        private bool CmdExportCurrentCsv_CanExecute()
        {
            return this.CmdExportCanExecute(false, false);
        }

        private bool CmdExportCheckedCsv_CanExecute()
        {
            return this.CmdExportCanExecute(true, false);
        }

        private bool CmdExportAllCsv_CanExecute()
        { 
            return this.CmdExportCanExecute(false, true);
        }
        #endregion === Methods (Commands) =======================================================

        #region === Methods (Others) ============================================================

        private void SendInstantSpeedRefresh()
        {
            // Payload carries the selected series' name, or null, and the power modes flag read
            // from the backing field.
            this.SendMvpMsg(MvpMsgType.InstantSpeedRefresh, new InstantSpeedRefreshArgs(selectedCar?.CarSessionLap, isPowerModesEnabled));
        }

        private void SendSelectedCarLap()
        {
            // Other views search for this lap name; null is sent when nothing is selected.
            this.SendMvpMsg(MvpMsgType.LaptimeSearch, selectedCar?.CarSessionLap);
        }

        private void RefreshRefCars()
        {
            // Notifies first so bindings re-read the list, then clears the reference if its name
            // is no longer offered; when it is already null the setter sees no change and does
            // nothing.
            OnPropertyChanged(nameof(RefCars));
            if (!RefCars.Contains(SelectedRefCar))
                SelectedRefCar = null;
        }

        #endregion === Methods (Others) =========================================================
    }
}
