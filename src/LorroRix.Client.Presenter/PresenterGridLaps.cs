/*
 * Presenter for a grid of lap-time rows. It loads laps from the times service and applies row add
 * and remove messages, which are queued first and then handled in batches between BeginUpdate and
 * EndUpdate. It also keeps a list of named grid layouts stored in client config, starting with an
 * in-memory "<Default>" entry whose Id is Guid.Empty, and keeps that list in step with other
 * instances through a message carrying each presenter's own id. Commands on the current selection
 * enable or disable laps, retire cars, open the lap editor, jump to race time or export the
 * filtered rows. Bursts of selection changes are collapsed by a one-shot timer into a single
 * selection message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.Client.ObjectData.PersistenceData;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// The lap view model is both the data row and the grid row: CreateViewModel hands back the
    /// same instance, so edits to a row object are edits to the data the grid shows.
    /// </summary>
    public class PresenterGridLaps : PresenterWithCustomColumnsBase<IViewGridLaps, LaptimeViewModel, LaptimeViewModel>, IPresenterGridLaps, IGridLayouts
    {
        #region Services, ViewLauncher and Consts
        private readonly IServiceTimes srvTimes;
        private readonly IServiceRaceTime srvRaceTime;
        private readonly IServiceClientConfig srvClientConfig;
        private readonly IServiceDataStream srvDataStream;
        #endregion
        #region Commands
        private ICommand _cmdEditLap;
        private ICommand _cmdEnableLap;
        private ICommand _cmdDisableLap;
        private ICommand _cmdCarRetired;
        private ICommand _cmdCarNotRetired;
        private ICommand _cmdSaveGridConfig;
        private ICommand _cmdRemoveGridConfig;
        private ICommand _cmdExportSpeeds;
        private ICommand _cmdJumpToRacetime;
        private ICommand _cmdOpenLapEditor;
        #endregion
        #region Fields
        /// <summary>
        /// Sent as the argument of MsgObjDataGridLayoutUpdated so this instance can recognise and
        /// ignore its own broadcast when the message comes back to it.
        /// </summary>
        private readonly Guid _presenterId = Guid.NewGuid();
        /// <summary>
        /// These four defaults match the fallback values LoadPowerModeStatus restores when reading
        /// the data stream config throws.
        /// </summary>
        private string _strPowerModeAttackDisplayName = "Attack mode";
        private string _strPowerModePushToPassDisplayName = "Fan boost";
        private string _strPowerModeAttacColor = "Red";
        private string _strPowerModePushToPassColor = "LimeGreen";
        /// <summary>
        /// Guid.Empty selects the "&lt;Default&gt;" entry that InitializeGridConfig puts first in
        /// GridConfigs.
        /// </summary>
        private Guid _selectedGridConfig = Guid.Empty;
        private readonly ObservableCollection<LaptimeViewModel> _selectedLaps = [];
        private ObservableCollection<DataGridLayout> _gridConfigs = [];
        /// <summary>
        /// Created with due time and period both Infinite, so it stays idle until
        /// SelectedLaps_OnCollectionChanged arms it with Change.
        /// </summary>
        private System.Threading.Timer? _tmrSetConfigChanged;
        /// <summary>
        /// The three header arrays are filled from srvTimes by LoadColumnHeaders and exposed
        /// through the read-only properties below.
        /// </summary>
        private string[]? _loopColumnHeaders;
        private string[]? _xtraSectionColumnHeaders;
        private string[]? _speedColumnHeaders;
        #endregion
        #region Constructors
        public PresenterGridLaps(
            IViewGridLaps view,
            IServiceContextSelector srvCtxSelector,
            IServiceCustomFieldValue serviceCustomFieldValue,
            IServiceTimes srvTimes,
            IServiceRaceTime srvRaceTime,
            IServiceClientConfig srvClientConfig,
            IServiceDataStream srvDataStream)
            : base(view, 1000, false, false, serviceCustomFieldValue, srvCtxSelector)
        {
            this.srvTimes = srvTimes;
            this.srvRaceTime = srvRaceTime;
            this.srvClientConfig = srvClientConfig;
            this.srvDataStream = srvDataStream;

            // Runs first so GridConfigs already holds the "<Default>" entry and the stored layouts
            // before anything can read or set SelectedGridConfig.
            this.InitializeGridConfig();
            this._selectedLaps.CollectionChanged += this.SelectedLaps_OnCollectionChanged;
            // The selection handler is attached before the timer exists; it reaches the timer
            // through ?. so a change in between arms nothing.
            this._tmrSetConfigChanged = new System.Threading.Timer(this.TimerSetConfigChangedEvent, null, Timeout.Infinite, Timeout.Infinite);
            this.LoadPowerModeStatus();

            // Only the row-changed message goes into GroupMessageList; the three entries below are
            // keyed by the same message names that OnMvpMsgreceived hands to TryAddToMsQueue. The
            // casts throw if ProcessActions is not that exact dictionary type.
            this.GroupMessageList.Add(MsgObjDataRowChanged);
            ((Dictionary<string, Action<List<object>>?>)this.ProcessActions).Add(MsgObjDataRowChanged, ProcessAddRow);
            ((Dictionary<string, Action<List<object>>?>)this.ProcessActions).Add(MsgObjDataRowDeleted, ProcessRemoveRow);
            ((Dictionary<string, Action<List<object>>?>)this.ProcessActions).Add(MsgObjDataRowNotCancelled, this.ProcessRowNotCancelled);


            this.SubscribeMvpMsg(MsgObjClientStatusChanged, MsgPriority.Normal);
            this.SubscribeMvpMsg(MsgObjCommandStatusChanged, MsgPriority.Normal);
            this.SubscribeMvpMsg(MsgObjRaceControlChanged, MsgPriority.Normal);
            this.SubscribeMvpMsg(MsgObjRefreshRow, MsgPriority.Normal);

            // The row messages and the layout, lap-editor and race-item messages use After
            // priority, while the status and refresh messages above use Normal.
            this.SubscribeMvpMsg(MsgObjDataRowChanged, MsgPriority.After);
            this.SubscribeMvpMsg(MsgObjDataRowDeleted, MsgPriority.After);
            this.SubscribeMvpMsg(MsgObjDataRowNotCancelled, MsgPriority.After);

            this.SubscribeMvpMsg(MsgObjLapEditorViewClosed, MsgPriority.After);
            this.SubscribeMvpMsg(MsgObjRaceItemDataChanged, MsgPriority.After);
            this.SubscribeMvpMsg(MsgObjRaceItemDataUpdated, MsgPriority.After);

            this.SubscribeMvpMsg(MsgObjDataGridLayoutUpdated, MsgPriority.After);
        }
        #endregion
        #region Props
        public string[]? LoopColumnHeader
        {
            get
            {
                return this._loopColumnHeaders;
            }

            private set
            {
                this._loopColumnHeaders = value;
            }
        }

        public string[]? XtraSectionColumnHeader
        {
            get
            {
                return this._xtraSectionColumnHeaders;
            }

            private set
            {
                this._xtraSectionColumnHeaders = value;
            }
        }

        public string[]? SpeedColumnHeader
        {
            get
            {
                return this._speedColumnHeaders;
            }

            private set
            {
                this._speedColumnHeaders = value;
            }
        }

        public ObservableCollection<LaptimeViewModel> SelectedRows
        {
            get { return this._selectedLaps; }
        }

        public Guid SelectedGridConfig
        {
            get { return this._selectedGridConfig; }
            set
            {
                Guid selectedGridConfig = value;
                // An id that is not in GridConfigs is coerced to Guid.Empty, so assigning the id
                // of a layout that was just removed selects "<Default>".
                if (this.GridConfigs.All(gc => gc.Id != selectedGridConfig))
                {
                    selectedGridConfig = Guid.Empty;
                }
                // The layout is applied only on an actual change. Assigning the id that is already
                // selected does nothing, and does not re-apply it either.
                if (this._selectedGridConfig != selectedGridConfig)
                {
                    this._selectedGridConfig = selectedGridConfig;
                    OnPropertyChanged(nameof(this.SelectedGridConfig));

                    this.OnSelectedGridConfigChanged();
                }
            }
        }

        public ObservableCollection<DataGridLayout> GridConfigs
        {
            get { return this._gridConfigs; }
            // Replacing the collection raises a property change only; the current selection is not
            // re-checked against the new list.
            set { this._gridConfigs = value; OnPropertyChanged(nameof(this.GridConfigs)); }
        }

        public string PowerModeAttackDisplayName
        {
            get { return this._strPowerModeAttackDisplayName; }
            set { this._strPowerModeAttackDisplayName = value; OnPropertyChanged(nameof(this.PowerModeAttackDisplayName)); }
        }

        public string PowerModeAttackColor
        {
            get { return this._strPowerModeAttacColor; }
            set { this._strPowerModeAttacColor = value; OnPropertyChanged(nameof(this.PowerModeAttackColor)); }
        }

        public string PowerModeFanboostDisplayName
        {
            get { return this._strPowerModePushToPassDisplayName; }
            set { this._strPowerModePushToPassDisplayName = value; OnPropertyChanged(nameof(this.PowerModeFanboostDisplayName)); }
        }

        public string PowerModeFanboostColor
        {
            get { return this._strPowerModePushToPassColor; }
            set { this._strPowerModePushToPassColor = value; OnPropertyChanged(nameof(this.PowerModeFanboostColor)); }
        }

        /// <summary>
        /// Commande pour la gestion des touches clavier de la grille.
        /// </summary>
        public ICommand CmdEditLap
        {
            get
            {
                // Created lazily on first read with no CanExecute, so key handling is always
                // enabled and ProcessKeyDown does its own filtering.
                return this._cmdEditLap ??= new RelayCommand(ProcessKeyDown);
            }
        }

        /// <summary>
        /// Commande pour activer un tour supprimé de la grille.
        /// </summary>
        public ICommand CmdEnableLap
        {
            get
            {
                return this._cmdEnableLap ??= new RelayCommand(ProcessEnableLap, CanProcessEnableLap);
            }
        }

        /// <summary>
        /// Commande pour désactiver un tour de la grille.
        /// </summary>
        public ICommand CmdDisableLap
        {
            get
            {
                return this._cmdDisableLap ??= new RelayCommand(ProcessDisableLap, CanProcessDisableLap);
            }
        }

        /// <summary>
        /// Commande pour activer l'état de retirement d'une voiture.
        /// </summary>
        public ICommand CmdCarRetired
        {
            get
            {
                return this._cmdCarRetired ??= new RelayCommand(ProcessCarRetired, CanProcessCarRetired);
            }
        }

        /// <summary>
        /// Commande pour désactiver l'état de retirement d'une voiture.
        /// </summary>
        public ICommand CmdCarNotRetired
        {
            get
            {
                return this._cmdCarNotRetired ??= new RelayCommand(ProcessCarNotRetired, CanProcessCarNotRetired);
            }
        }

        /// <summary>
        /// Commande pour enregistrer la disposition de la grille.
        /// </summary>
        public ICommand CmdSaveGridConfig
        {
            get
            {
                return this._cmdSaveGridConfig ??= new RelayCommand(ProcessSaveGridLayout);
            }
        }

        /// <summary>
        /// Commande pour supprimer la disposition de grille sélectionnée.
        /// </summary>
        public ICommand CmdRemoveGridConfig
        {
            get
            {
                return this._cmdRemoveGridConfig ??= new RelayCommand(ProcessRemoveGridLayout, CanProcessRemoveGridLayout);
            }
        }

        /// <summary>
        /// Commande pour exporter les vitesses.
        /// </summary>
        public ICommand CmdExportSpeeds
        {
            get
            {
                return this._cmdExportSpeeds ??= new RelayCommand(ProcessExportSpeeds);
            }
        }

        /// <summary>
        /// Commande pour aller au temps de course du tour sélectionné.
        /// </summary>
        public ICommand CmdJumpToRacetime
        {
            get
            {
                return this._cmdJumpToRacetime ??= new RelayCommand(ProcessJumpToRacetime, CanProcessJumpToRacetime);
            }
        }

        /// <summary>
        /// Commande pour ouvrir l'éditeur de tour.
        /// </summary>
        public ICommand CmdOpenLapEditor
        {
            get
            {
                return this._cmdOpenLapEditor ??= new RelayCommand(ProcessOpenLapEditor, CanProcessOpenLapEditor);
            }
        }
        #endregion
        #region Methods
        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            // The base call runs before the view prepares its layout loader.
            base.BeforeLoadViewOptions(persistenceData);
            this.View.InitializeGridLayoutLoader();
        }

        public string GetViewTitle()
        {
            return this.GetMultiViewTitle("Times");
        }

        /// <summary>
        /// Re-applies the selected layout to the view, using the same path as a change of
        /// selection.
        /// </summary>
        public void ViewCustomColumnsChanged()
        {
            this.OnSelectedGridConfigChanged();
        }

        public void OpenLapEditor()
        {
            // Opens the dialog only when the selection holds exactly one row and that row has a
            // LastLaptime. The lap view model is the dialog argument and the main presenter's view
            // is its owner.
            if (this.SelectedRows != null && this.SelectedRows.Count == 1)
            {
                LaptimeViewModel lap = this.SelectedRows[0];
                if (lap.LastLaptime != null)
                {
                    this.ViewManager.ShowDialog(ViewItems.ViewLapEditor.ToString(), lap, this.ViewManager?.MainPresenter?.ViewInterface);
                }
            }
        }
        public override void Refresh()
        {
            try
            {
                // After the base refresh and a header reload, Initialize is started on the thread
                // pool and not awaited. It is skipped while the times service is still
                // initializing. Exceptions thrown inside that task do not reach the catch below.
                base.Refresh();
                this.LoadColumnHeaders();

                if (this.srvTimes.IsInitializingData == false) { _ = Task.Run(() => this.Initialize()); }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - Refresh() - " + ex.Message);
            }
        }
        /// <summary>
        /// Same as Refresh but without base.Refresh, and with Initialize run on the caller's
        /// thread, so it returns only after the data has been reloaded.
        /// </summary>
        public void RefreshSynchrone()
        {
            try
            {
                this.LoadColumnHeaders();

                if (this.srvTimes.IsInitializingData == false) { this.Initialize(); }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - Refresh() - " + ex.Message);
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            // The base class sees every message before the switch below.
            base.OnMvpMsgreceived(message, args);

            try
            {
                switch (message)
                {
                    case MsgObjClientStatusChanged:
                        // On a client status change the queue is rebuilt, then the custom columns
                        // are set up for the current event and the rows cleared inside one view
                        // update bracket.
                        this.ReInitBlockingCollection();
                        ((IViewDataUpdateWpf)this.View).BeginDataUpdate();
                        this.SetConfigByCurrentEvent(this._srvContextSelector.CurrentEventId);
                        this.ClearData();
                        ((IViewDataUpdateWpf)this.View).EndDataUpdate();
                        break;

                    case MsgObjCommandStatusChanged:
                    case MsgObjRaceControlChanged:
                    case MsgObjRefreshRow:
                        this.Refresh();
                        this.LoadPowerModeStatus();
                        break;

                    case MsgObjDataRowChanged:
                    case MsgObjDataRowDeleted:
                    case MsgObjDataRowNotCancelled:
                        // Row messages are only queued here and handled later by the
                        // ProcessActions entries registered in the constructor.
                        this.TryAddToMsQueue(new KeyValuePair<string, object>(message, args));

                        break;

                    case MsgObjRaceItemDataChanged:
                    case MsgObjRaceItemDataUpdated:
                        this.LoadPowerModeStatus();
                        break;

                    case MsgObjLapEditorViewClosed:
                        this.LoadColumnHeaders();
                        break;

                    case MsgObjDataGridLayoutUpdated:
                        // Only broadcasts from another presenter are acted on. SaveDataGridConfig
                        // then re-reads the stored layouts and merges them into this instance's
                        // list; it writes nothing back.
                        if (args is Guid senderId && senderId != this._presenterId)
                        {
                            this.SaveDataGridConfig();
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - MvpController_MsgEvent() - " + ex.Message);
            }
        }

        public void SaveCurrentGridLayout()
        {
            // Overwrites the selected layout's Data with the view's current layout and stores it
            // without notifying other instances. With "<Default>" selected, the Default entry is
            // updated in memory only, because SetDataGridConfig never writes Guid.Empty entries.
            DataGridLayout? gridConfig = this.GridConfigs.FirstOrDefault(gc => gc.Id == this.SelectedGridConfig);
            if (gridConfig != null)
            {
                gridConfig.Data = this.View.GetGridLayout();
                this.SetDataGridConfig(false);
            }
        }
        #endregion
        #region Overrides Methods
        protected override void LoadData()
        {
            // Protection contre les exceptions.
            this.IsWorking = true;
            try
            {
                if (this.srvTimes.IsInitializingData == false)
                {
                    try
                    {
                        this.BeginUpdate();
                        // The service's lap list is pushed to the collection between BeginUpdate
                        // and EndUpdate; EndUpdate runs even if SetDataToCollection throws.
                        var data = this.srvTimes.DataLaps;
                        this.SetDataToCollection(data);
                    }
                    finally
                    {
                        this.EndUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - LoadData() - " + ex.Message);
            }
            finally
            {
                // The flag is read again here. If initialization started during the load,
                // IsWorking stays true.
                if (this.srvTimes.IsInitializingData == false)
                {
                    this.IsWorking = false;
                }
            }
        }

        protected override LaptimeViewModel CreateViewModel(LaptimeViewModel lap, Car? car)
        {
            // The car argument is unused and the row is returned unchanged.
            return lap;
        }

        #endregion
        #region Methodes privées
        private void InitializeGridConfig()
        {
            try
            {
                // The Default entry is added before the stored layouts are read, so it is kept
                // even if that read throws.
                this.GridConfigs.Add(new DataGridLayout { Id = Guid.Empty, Name = "<Default>" });
                DataGridLayouts? layouts = this.srvClientConfig.DataGridConfigMng.GetDataGridLayouts(MsgObjGridLaps);
                if (layouts != null)
                {
                    foreach (DataGridLayout layout in layouts)
                    {
                        this.GridConfigs.Add(layout);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - InitDataGridConfig() - " + ex.Message);
            }
        }

        /// <summary>
        /// Merges the stored layouts into GridConfigs without replacing the collection. Entries
        /// present in both are updated in place, new stored ones are appended, and non-Default
        /// entries missing from the store are removed. Example: store {A, B}, list {Default, A, C}
        /// with C selected gives {Default, A, B} and moves the selection to Default.
        /// </summary>
        private void SaveDataGridConfig()
        {
            try
            {
                this._gridConfigs ??= [];

                DataGridLayouts dbLayouts = this.srvClientConfig.DataGridConfigMng.GetDataGridLayouts(MsgObjGridLaps) ?? new DataGridLayouts();

                bool isCurrentGridConfigChanged = false;
                List<Guid> layoutIds = [];
                foreach (DataGridLayout layout in dbLayouts)
                {
                    layoutIds.Add(layout.Id);
                    DataGridLayout? selectedLayout = this.GridConfigs.FirstOrDefault(ly => ly.Id == layout.Id);
                    if (selectedLayout != null)
                    {
                        // Update reports whether the entry changed. Only a change to the selected
                        // layout causes it to be re-applied below.
                        bool gridLayoutChanged = selectedLayout.Update(layout);
                        if (selectedLayout.Id == this.SelectedGridConfig && gridLayoutChanged)
                        {
                            isCurrentGridConfigChanged = true;
                        }
                    }
                    else
                    {
                        this.GridConfigs.Add(layout);
                    }
                }

                bool currentGridConfigDeleted = false;
                // Iterates backwards so removing an entry does not shift the indices still to be
                // visited. Guid.Empty is skipped so "<Default>" survives.
                for (int i = this.GridConfigs.Count - 1; i >= 0; i--)
                {
                    DataGridLayout? layout = this.GridConfigs[i];
                    if (layout != null && layout.Id != Guid.Empty)
                    {
                        if (!layoutIds.Contains(layout.Id))
                        {
                            this.GridConfigs.Remove(layout);
                            if (this._selectedGridConfig == layout.Id)
                            {
                                currentGridConfigDeleted = true;
                            }
                        }
                    }
                }

                if (currentGridConfigDeleted)
                {
                    // Going through the setter fires the property change and applies the Default
                    // layout. A change to a layout that was not deleted is applied directly
                    // instead, because re-assigning the same id would do nothing.
                    this.SelectedGridConfig = Guid.Empty;
                }
                else if (isCurrentGridConfigChanged)
                {
                    this.OnSelectedGridConfigChanged();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - SaveDataGridConfig() - " + ex.Message);
            }
        }

        private void SetConfigByCurrentEvent(long eventId)
        {
            // Custom columns are cleared and rebuilt for the event. The saved grid layout is
            // re-applied only when SetCustomColumns returns false.
            bool isSyncNotify = this.HandleCustomValueChanges;
            this.View.ClearCustomColumns(isSyncNotify, false);
            bool setConfigByCurrentEvent = this.SetCustomColumns(eventId);
            if (!setConfigByCurrentEvent)
            {
                this.OnSelectedGridConfigChanged();
            }
        }

        private void SetCarRetired(bool bRetired)
        {
            // Car ids are taken once, before any confirmation, and de-duplicated. Example: three
            // selected laps from two cars give two ids, and the prompt reads "'2' cars".
            long[] carIds = [.. this._selectedLaps.Select(lr => lr.CarId).Distinct()];

            void Operation()
            {
                this.SendMvpMsg(MsgObjAskRetirementCar, (carIds, bRetired));
            }

            // The confirmation appears only for a multi-row selection. A single row sends the
            // retirement request at once.
            if (this._selectedLaps.Count > 1)
            {
                int cars = carIds.Count();
                string strWord = bRetired ? "retire" : "unretire";
                string strQuestion = $"'{cars}' cars are selected. Do you want to {strWord} them?";
                this.View.ShowConfirmationMessage(strQuestion, result =>
                {
                    if (result)
                    {
                        Operation();
                    }
                }, (int)System.Windows.MessageBoxImage.Warning, "Confirmation", null);
            }
            else
            {
                Operation();
            }
        }

        /// <summary>
        /// Acts per car, not per lap: the request carries the distinct car ids of the selected laps
        /// with the wanted state.
        /// </summary>
        private void SetCarctiveLap(bool bActive)
        {
            void Operation()
            {
                // Ids are computed inside Operation, so after a confirmation they reflect the
                // selection at the moment the user answers.
                long[] carIds = [.. this._selectedLaps.Select(lr => lr.CarId).Distinct()];
                this.SendMvpMsg(MsgObjAskSetCarActiveLap, (carIds, bActive));
            }

            if (this._selectedLaps.Count > 1)
            {
                // Counts only the laps that would change. Example: with five laps selected and two
                // unused, enabling asks about '2' laps, while disabling asks about the three used
                // ones.
                int laps = this._selectedLaps.Count(lap => !lap.IsUsed == bActive);
                string strWord = bActive ? "enable" : "disable";
                string strQuestion = $"Do you want to {strWord} '{laps}' laps?";
                this.View.ShowConfirmationMessage(strQuestion, result =>
                {
                    if (result)
                    {
                        Operation();
                    }
                }, (int)System.Windows.MessageBoxImage.Warning, "Confirmation", null);
            }
            else
            {
                Operation();
            }
        }

        private void ProcessAddRow(List<object>? lstParams)
        {
            // Each item of the queued batch is checked for a List of lap view models; every other
            // item is ignored. An empty result ends the call without opening an update bracket.
            if (lstParams == null)
            {
                return;
            }

            try
            {
                List<LaptimeViewModel> laptimeVMs = [];
                for (int i = 0; i < lstParams.Count; i++)
                {
                    if (lstParams[i] is List<LaptimeViewModel> lstOfVms)
                    {
                        laptimeVMs.AddRange(lstOfVms);
                    }
                }

                if (laptimeVMs.IsNullOrEmpty())
                {
                    return;
                }

                try
                {
                    // The whole flattened batch is applied inside a single BeginUpdate/EndUpdate
                    // pair.
                    this.BeginUpdate();
                    this.SetDataToCollection(laptimeVMs);
                }
                finally
                {
                    this.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - ProcessAddRow() - " + ex.Message);
            }
        }

        private void ProcessRemoveRow(List<object>? lstParams)
        {
            // Mirrors ProcessAddRow but removes the flattened rows from the collection.
            if (lstParams == null)
            {
                return;
            }

            try
            {
                List<LaptimeViewModel> laptimeVMs = [];
                for (int i = 0; i < lstParams.Count; i++)
                {
                    if (lstParams[i] is List<LaptimeViewModel> lstOfVms)
                    {
                        laptimeVMs.AddRange(lstOfVms);
                    }
                }

                if (laptimeVMs.IsNullOrEmpty())
                {
                    return;
                }

                try
                {
                    this.BeginUpdate();
                    this.RemoveDataToCollection(laptimeVMs);
                }
                finally
                {
                    this.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " - ProcessRemoveRow() - " + ex.Message);
            }
        }

        private void ProcessRowNotCancelled(List<object>? lstParams)
        {
        }

        private void SaveGridLayoutAs()
        {
            DataGridLayout? currentLayout = this.GridConfigs.FirstOrDefault(gc => gc.Id == this.SelectedGridConfig);
            // Suggests the current layout's name unless "<Default>" is selected, in which case the
            // box starts empty.
            string defaultName = currentLayout == null || this.SelectedGridConfig == Guid.Empty ? string.Empty : currentLayout.Name;
            ((IViewBaseWpf)this.View).ShowInputBox("Save grid layout", "Layout name:", defaultName, (result, name) =>
            {
                // A cancelled dialog or a blank name saves nothing.
                if (!result || string.IsNullOrWhiteSpace(name))
                {
                    return;
                }

                // Matching is by exact name among non-Default entries. Reusing an existing name
                // overwrites that layout and keeps its Id, while a name of "<Default>" creates a
                // new entry.
                DataGridLayout? layout = this.GridConfigs.FirstOrDefault(gc => gc.Id != Guid.Empty && gc.Name == name);
                if (layout == null)
                {
                    layout = new DataGridLayout { Id = Guid.NewGuid(), Name = name };
                    this.GridConfigs.Add(layout);
                }

                layout.Data = this.View.GetGridLayout();
                // The layout is stored and broadcast before it is selected. If the saved layout
                // was already selected, the setter sees no change and does not re-apply it.
                this.SetDataGridConfig(true);
                this.SelectedGridConfig = layout.Id;
            });
        }

        private void RemoveGridLayout()
        {
            // The Remove command's CanExecute keeps "<Default>" from reaching this path.
            DataGridLayout? layout = this.GridConfigs.FirstOrDefault(gc => gc.Id == this.SelectedGridConfig);
            if (layout != null)
            {
                this.View.ShowConfirmationMessage("Do you want to delete the layout '" + layout.Name + "'?", result =>
                {
                    if (result)
                    {
                        // The order is remove, fall back to Default through the setter, then store
                        // and broadcast the shortened list.
                        this.GridConfigs.Remove(layout);
                        this.SelectedGridConfig = Guid.Empty;
                        this.SetDataGridConfig(true);
                    }
                }, (int)System.Windows.MessageBoxImage.Question, "Confirmation", null);
            }
        }

        private void SetDataGridConfig(bool notifyOthers)
        {
            DataGridLayouts layouts = new DataGridLayouts();
            // Writes the whole list, minus "<Default>", under the MsgObjGridLaps key, so the store
            // holds exactly the named layouts in memory.
            foreach (DataGridLayout layout in this.GridConfigs.Where(gc => gc.Id != Guid.Empty))
            {
                layouts.Add(layout);
            }

            this.srvClientConfig.DataGridConfigMng.SetDataGridLayouts(MsgObjGridLaps, layouts);
            if (notifyOthers)
            {
                // The own id goes with the message so OnMvpMsgreceived in this instance skips it.
                this.SendMvpMsg(MsgObjDataGridLayoutUpdated, this._presenterId);
            }
        }

        private void OnSelectedGridConfigChanged()
        {
            // While view options are loading, selection changes do not touch the view.
            if (this._isBeforeLoadViewOptions)
            {
                return;
            }

            DataGridLayout? layout = this._gridConfigs.FirstOrDefault(gc => gc.Id == this._selectedGridConfig);
            if (layout != null)
            {
                // Applies whatever Data the entry holds. For "<Default>" that is only what
                // SaveCurrentGridLayout last put there.
                this.View.ApplyGridLayout(layout.Data);
            }
        }

        private void LoadPowerModeStatus()
        {
            try
            {
                // Only an IDataStreamFE config updates the names and colours. Any other config
                // leaves the current values and the view untouched.
                if (this.srvDataStream.CurrentDeserializedDataStreamConfig is IDataStreamFE dataCfg)
                {
                    this.PowerModeAttackDisplayName = dataCfg.PowerModeAttackDisplayName;
                    this.PowerModeAttackColor = dataCfg.PowerModeAttackColor;
                    this.PowerModeFanboostDisplayName = dataCfg.PowerModeFanboostDisplayName;
                    this.PowerModeFanboostColor = dataCfg.PowerModeFanboostColor;

                    this.View.SetColors(this.PowerModeAttackColor, this.PowerModeFanboostColor);
                }
            }
            catch (Exception)
            {
                // On an error the constructor defaults are restored and pushed to the view.
                this.PowerModeAttackDisplayName = "Attack mode";
                this.PowerModeAttackColor = "Red";
                this.PowerModeFanboostDisplayName = "Fan boost";
                this.PowerModeFanboostColor = "LimeGreen";

                this.View.SetColors(this.PowerModeAttackColor, this.PowerModeFanboostColor);
            }
        }

        private void ExportSpeeds()
        {
            // The dialog receives the view's filtered rows, so rows hidden by a grid filter are
            // not exported.
            IEnumerable<LaptimeViewModel> datagridData = this.View.GetFilteredData();
            this.ViewManager.ShowDialog(ViewItems.ViewFileStreamingCreationEditor.ToString(), datagridData, this.ViewManager?.MainPresenter?.ViewInterface);
        }

        private void JumpToRacetime()
        {
            // Needs exactly one selected row with a Racetime; otherwise nothing moves.
            if (this.SelectedRows != null && this.SelectedRows.Count == 1)
            {
                LaptimeViewModel lap = this.SelectedRows[0];
                if (lap != null)
                {
                    if (lap.Racetime != null)
                    {
                        this.srvRaceTime.RaceTimeViewModel.MoveToRaceTime(lap.Racetime.Value);
                    }
                }
            }
        }

        private void LoadLoopColumnHeader()
        {
            // The property is always overwritten, even with null. The change is announced only
            // when the new headers are non-empty, so bindings are not told when headers are
            // cleared.
            this.LoopColumnHeader = this.srvTimes.GetLoopColumnHeader();
            if (!this.LoopColumnHeader.IsNullOrEmpty())
            {
                this.OnPropertyChanged(nameof(this.LoopColumnHeader));
            }
        }

        private void LoadXtraSectionColumnHeader()
        {
            this.XtraSectionColumnHeader = this.srvTimes.GetXtraSectionColumnHeader();
            if (!this.XtraSectionColumnHeader.IsNullOrEmpty())
            {
                this.OnPropertyChanged(nameof(this.XtraSectionColumnHeader));
            }
        }

        private void LoadSpeedColumnHeader()
        {
            this.SpeedColumnHeader = this.srvTimes.GetSpeedColumnHeader();
            if (!this.SpeedColumnHeader.IsNullOrEmpty())
            {
                this.OnPropertyChanged(nameof(this.SpeedColumnHeader));
            }
        }

        private void LoadColumnHeaders()
        {
            // Called from Refresh, RefreshSynchrone and after the lap editor closes.
            this.LoadLoopColumnHeader();
            this.LoadXtraSectionColumnHeader();
            this.LoadSpeedColumnHeader();
        }

        private void SelectedLaps_OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Le timer est démarré au premier changement de la collection de tours séléctionnés et attends 100ms.
            // Tant que ces tours là sont affichés, on RAZ le time à chaque changement.
            if (!this.IsClosingView && !this.IsInitializing)
            {
                // Each change pushes the one-shot 100 ms further out. Selecting 20 rows in a burst
                // therefore sends one MsgLapHistorySelectionChanged message 100 ms after the last change,
                // not 20 messages.
                _ = this._tmrSetConfigChanged?.Change(100, Timeout.Infinite);
            }
        }

        private void TimerSetConfigChangedEvent(object? state)
        {
            // Runs on a timer thread; the send is moved to its own task so the timer callback
            // returns at once.
            _ = Task.Run(() => SendSelectedRows());
        }

        private void SendSelectedRows()
        {
            this.SendMvpMsg(MsgLapHistorySelectionChanged, this._selectedLaps);
        }

        private void ProcessKeyDown(object? param)
        {
            // Keys are acted on only when the grid has focus, the parameter is a KeyEventArgs and
            // at least one lap is selected. E enables, D disables, and every other key is ignored.
            if (!this.View.DataGridHasKeyboardFocus)
            {
                return;
            }

            if (param is not KeyEventArgs eKeyArgs)
            {
                return;
            }
            if (this._selectedLaps.IsNullOrEmpty())
            {
                return;
            }

            if (eKeyArgs.Key == Key.E)
            {
                this.SetCarctiveLap(true);
            }
            else if (eKeyArgs.Key == Key.D)
            {
                this.SetCarctiveLap(false);
            }
        }

        private void ProcessEnableLap(object? vm)
        {
            this.SetCarctiveLap(true);
        }

        private bool CanProcessEnableLap(object? vm)
        {
            // Enabled when at least one selected lap is unused; CanProcessDisableLap below is the
            // converse, needing at least one used lap.
            return this._selectedLaps.IsNullOrEmpty() == false && this._selectedLaps.Any(lap => !lap.IsUsed);
        }

        private void ProcessDisableLap(object? vm)
        {
            this.SetCarctiveLap(false);
        }

        private bool CanProcessDisableLap(object? vm)
        {
            return this._selectedLaps.IsNullOrEmpty() == false && this._selectedLaps.Any(lap => lap.IsUsed);
        }

        private void ProcessCarRetired(object? vm)
        {
            this.SetCarRetired(true);
        }

        private bool CanProcessCarRetired(object? vm)
        {
            return this._selectedLaps.IsNullOrEmpty() == false && this._selectedLaps.Any(IsCarNotRetired);
        }

        private bool IsCarNotRetired(LaptimeViewModel lap)
        {
            // A result of zero counts as not retired and a positive one as retired, so a negative
            // value fits neither test and enables neither retirement command.
            return this.srvTimes.IsCarRetired(lap.CarId, lap.SessionId, false) == 0;
        }

        private void ProcessCarNotRetired(object? vm)
        {
            this.SetCarRetired(false);
        }

        private bool CanProcessCarNotRetired(object? vm)
        {
            return this._selectedLaps.IsNullOrEmpty() == false && this._selectedLaps.Any(IsCarRetired);
        }

        private bool IsCarRetired(LaptimeViewModel lap)
        {
            return this.srvTimes.IsCarRetired(lap.CarId, lap.SessionId, false) > 0;
        }

        private void ProcessSaveGridLayout(object? vm)
        {
            this.SaveGridLayoutAs();
        }

        private void ProcessRemoveGridLayout(object? vm)
        {
            this.RemoveGridLayout();
        }

        private bool CanProcessRemoveGridLayout(object? vm)
        {
            // "<Default>" cannot be removed.
            return this._selectedGridConfig != Guid.Empty;
        }

        private void ProcessExportSpeeds(object? vm)
        {
            this.ExportSpeeds();
        }

        private void ProcessJumpToRacetime(object? vm)
        {
            this.JumpToRacetime();
        }

        private bool CanProcessJumpToRacetime(object? vm)
        {
            // Checks only for a single selection. A row without a Racetime still enables the
            // command, and JumpToRacetime then does nothing.
            return this.SelectedRows != null && this.SelectedRows.Count == 1;
        }

        private void ProcessOpenLapEditor(object? vm)
        {
            this.OpenLapEditor();
        }

        private bool CanProcessOpenLapEditor(object? vm)
        {
            if (this._selectedLaps.IsNullOrEmpty() == false)
            {
                // Counts only rows with a LastLaptime, so two selected rows where one has a time
                // enable the command. OpenLapEditor additionally requires the selection itself to
                // have exactly one row.
                return this._selectedLaps.Count(lap => lap.LastLaptime != null) == 1;
            }
            return false;
        }

        #endregion

    }
}
