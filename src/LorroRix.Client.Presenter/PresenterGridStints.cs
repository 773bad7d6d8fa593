/*
 * Shows the stints of the current context in a grid, grouped by car id in a chunked binding list,
 * and keeps the rows current from server notifications. The constructor loads the saved grid
 * layouts behind a built-in default entry and registers message handlers. Context changes and
 * connection validation are handled at once. Stint, car, race item and track condition
 * notifications are queued with their payloads and later passed to the matching ProcessActions
 * handler, which merges stints, recolours rows or recomputes track conditions. Saved layouts are
 * selected, saved and removed through the view. Each such change rewrites the full list of named
 * layouts through the client config service.
 */
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Media;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;
using LorroRix.Client.ObjectData.Calculation;
using TrackStatus = LorroRix.Client.ObjectData.Entities.TrackStatus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.Presenter
{
    public class PresenterGridStints : PresenterAsyncWpf<IViewGridStints>, IPresenterGridStints, IGridLayouts
    {
        private readonly IServiceCarDriver m_SrvCarDriver;
        private readonly IServiceClientConfig m_SrvClientConfig;
        private readonly IServiceContextSelector m_SrvContextSelector;
        private readonly IServiceRaceItem m_SrvRaceItem;
        private readonly IServiceStint m_SrvStint;
        private ICommand m_CmdSaveGridConfig;
        private ICommand m_CmdRemoveGridConfig;
        private StintViewModel m_SelectedRow;
        /// <summary>
        /// Guid.Empty means the built-in default layout. The setter only ever stores an id present
        /// in GridConfigs or Guid.Empty.
        /// </summary>
        private Guid m_SelectedGridConfig;
        /// <summary>
        /// While true, BlockingApplyLayout returns without touching the view. It is only raised for
        /// the duration of BeforeLoadViewOptions.
        /// </summary>
        private bool m_IsBlockingApplyLayout;
        private ObservableCollection<DataGridLayout> m_GridConfigs = new ObservableCollection<DataGridLayout>();
        /// <summary>
        /// Holds every stint row, grouped under its car id. It is assigned only in the constructor,
        /// so the handlers below can use it without a null check.
        /// </summary>
        private ChunkBindingList<long, StintViewModel> m_Data;

        public PresenterGridStints(IViewGridStints view, IServiceContextSelector srvCtxSelector, IServiceClientConfig srvClientConfig, IServiceCarDriver srvCarDriver, IServiceRaceItem srvRaceItem, IServiceStint srvStint)
            : base(view, 2000)
        {
            m_SrvContextSelector = srvCtxSelector;
            m_SrvClientConfig = srvClientConfig;
            m_SrvCarDriver = srvCarDriver;
            m_SrvRaceItem = srvRaceItem;
            m_SrvStint = srvStint;
            m_Data = new ChunkBindingList<long, StintViewModel>(100);

            // The default entry is always first and carries Guid.Empty. SaveConfigurationGrid
            // never writes it, and CmdRemoveGridConfig is disabled while it is selected.
            GridConfigs.Add(new DataGridLayout { Id = Guid.Empty, Name = Properties.Resources.DataGrid_Default });
            // Layouts are stored and read under the runtime type name, so a subclass would see its
            // own separate set.
            DataGridLayouts gridLayouts = m_SrvClientConfig.DataGridConfigMng.GetDataGridLayouts(GetType().Name);
            if (gridLayouts != null)
            {
                foreach (DataGridLayout gridLayout in gridLayouts)
                {
                    GridConfigs.Add(gridLayout);
                }
            }

            GroupMessageList.Add(WcfMsgNotifyStintUpdate.Id);
            // Each handler takes the list of payloads queued for its message id. It silently skips
            // payloads of a type it does not expect.
            ProcessActions.Add(WcfMsgNotifyStintUpdate.Id, ProcessNotifyUpdateStint);
            ProcessActions.Add(WcfMsgNotifyCarsUpdate.Id, ProcessNotifyCarsUpdate);
            ProcessActions.Add(WcfMsgNotifyRaceItemCreate.Id, ProcessNotifyCreateRaceItem);
            ProcessActions.Add(WcfMsgNotifyRaceItemUpdate.Id, ProcessNotifyUpdateRaceItem);
            ProcessActions.Add(WcfMsgNotifyTrackConditionsUpdate.Id, ProcessNotifyTrackConditionsUpdate);

            // Context and connection messages are handled directly in OnMvpMsgreceived. The five
            // data notifications are only queued there.
            SubscribeMvpMsg(WcfMsgNotifyContextUpdate.Id, MsgPriority.After);
            SubscribeMvpMsg(MvpLabelMsg.ConnectionRemotingValidated, MsgPriority.After);
            SubscribeMvpMsg(WcfMsgNotifyStintUpdate.Id, MsgPriority.Normal);
            SubscribeMvpMsg(WcfMsgNotifyCarsUpdate.Id, MsgPriority.Normal);
            SubscribeMvpMsg(WcfMsgNotifyRaceItemCreate.Id, MsgPriority.Normal);
            SubscribeMvpMsg(WcfMsgNotifyRaceItemUpdate.Id, MsgPriority.Normal);
            SubscribeMvpMsg(WcfMsgNotifyTrackConditionsUpdate.Id, MsgPriority.Normal);
        }

        public BindingList<StintViewModel> Data
        {
            get
            {
                return m_Data?.Data;
            }
        }

        public StintViewModel SelectedRow
        {
            get
            {
                return m_SelectedRow;
            }
            set
            {
                m_SelectedRow = value;
                OnPropertyChanged(nameof(SelectedRow));
            }
        }

        public Guid SelectedGridConfig
        {
            get
            {
                return m_SelectedGridConfig;
            }
            set
            {
                // An id that matches no entry falls back to the default. For example, setting the
                // id of a layout just removed from GridConfigs yields Guid.Empty.
                if (GridConfigs.All((config) => config.Id != value))
                {
                    value = Guid.Empty;
                }

                // The layout is applied only on a real change. Re-selecting the current id neither
                // raises PropertyChanged nor re-applies the grid layout.
                if (m_SelectedGridConfig != value)
                {
                    m_SelectedGridConfig = value;
                    OnPropertyChanged(nameof(SelectedGridConfig));
                    BlockingApplyLayout();
                }
            }
        }

        public ObservableCollection<DataGridLayout> GridConfigs
        {
            get
            {
                return m_GridConfigs;
            }
            set
            {
                m_GridConfigs = value;
                OnPropertyChanged(nameof(GridConfigs));
            }
        }

        public ICommand CmdSaveGridConfig
        {
            get
            {
                // Created lazily once and then reused, so bindings always get the same command
                // instance.
                return m_CmdSaveGridConfig ?? (m_CmdSaveGridConfig = new RelayCommand((o) => ProcessSaveGridConfiguration()));
            }
        }

        public ICommand CmdRemoveGridConfig
        {
            get
            {
                // Disabled while the default entry is selected, which keeps Guid.Empty out of
                // ProcessRemoveSelectedGridConfiguration.
                return m_CmdRemoveGridConfig ?? (m_CmdRemoveGridConfig = new RelayCommand((o) => ProcessRemoveSelectedGridConfiguration(), (o) => SelectedGridConfig != Guid.Empty));
            }
        }

        public override void Refresh()
        {
            try
            {
                // Without the ReadRaceItems permission the view is closed and no loading starts.
                if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.ReadRaceItems))
                {
                    CloseView();
                    return;
                }
                base.Refresh();
                // Initialize runs on a thread-pool task, so Refresh returns immediately. An
                // exception thrown inside that task is not caught by the catch below.
                Task.Run(Initialize);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".Refresh: " + ex.Message);
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case WcfMsgNotifyContextUpdate.Id:
                        // A context change drops all rows here without reloading them. The clear
                        // is wrapped in BeginDataUpdate/EndDataUpdate on the view.
                        ReInitBlockingCollection();
                        View.BeginDataUpdate();
                        ClearData();
                        View.EndDataUpdate();
                        break;
                    case MvpLabelMsg.ConnectionRemotingValidated:
                        Refresh();
                        break;
                    case WcfMsgNotifyStintUpdate.Id:
                    case WcfMsgNotifyCarsUpdate.Id:
                    case WcfMsgNotifyRaceItemCreate.Id:
                    case WcfMsgNotifyRaceItemUpdate.Id:
                    case WcfMsgNotifyTrackConditionsUpdate.Id:
                        // The message id and payload are queued as a pair. The ProcessActions
                        // handler registered in the constructor deals with them later, not on this
                        // call.
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".OnMvpMsgreceived: " + ex.Message);
            }
        }

        /// <summary>
        /// Permet au client de sauvegarder la configuration de la grid en cours.
        /// </summary>
        public void SaveCurrentGridLayout()
        {
            // When the default entry is selected, its Data is updated in memory only, because
            // SaveConfigurationGrid excludes Guid.Empty from what it writes.
            DataGridLayout config = GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig);
            if (config != null)
            {
              config.Data = View.GetGridLayout();
              SaveConfigurationGrid();
            }
        }

        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                // Set before the view starts loading layouts, so any SelectedGridConfig change
                // raised meanwhile does not re-apply a layout. The finally block lowers it again
                // even if loading throws.
                m_IsBlockingApplyLayout = true;
                View.InitializeGridLayoutLoader();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".BeforeLoadViewOptions: " + ex.Message);
            }
            finally
            {
                m_IsBlockingApplyLayout = false;
            }
        }

        protected override void LoadData()
        {
            // IsWorking stays true during the whole fetch and merge, and is reset in finally even
            // when the service call throws.
            IsWorking = true;
            try
            {
                ProcessStintsViewModel(m_SrvStint.GetStintsViewModels());
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".LoadData: " + ex.Message);
            }
            finally
            {
                IsWorking = false;
            }
        }

        protected override void ClearData()
        {
            // Empties the per-car chunked list.
            m_Data.ClearData();
        }

        private void ProcessSaveGridConfiguration()
        {
            DataGridLayout selectedConfig = GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig);
            // The input box is pre-filled with the selected layout's name, or left empty when the
            // default entry is selected.
            string defaultName = (selectedConfig != null && SelectedGridConfig != Guid.Empty) ? selectedConfig.Name : string.Empty;
            View.ShowInputBox(Properties.Resources.DataGrid_ConfigSave, Properties.Resources.Generic_Name, defaultName, delegate(bool result, string name)
            {
                if (result && !string.IsNullOrEmpty(name))
                {
                    // The selected entry is removed and a new entry holding the grid's current
                    // layout is appended with a fresh Guid. Overwriting a named layout therefore
                    // changes its id.
                    GridConfigs.Remove(GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig));
                    DataGridLayout newGridConfig = new DataGridLayout { Id = Guid.NewGuid(), Name = name, Data = View.GetGridLayout() };
                    GridConfigs.Add(newGridConfig);
                    // A new Guid always differs from the previous selection. The setter therefore
                    // raises PropertyChanged and re-applies the layout just captured.
                    SelectedGridConfig = newGridConfig.Id;
                    // Written at once, whether the layout is new or replaces the selected one.
                    SaveConfigurationGrid();
                }
            });
        }

        private void ProcessRemoveSelectedGridConfiguration()
        {
            DataGridLayout selectedConfig = GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig);
            if (selectedConfig != null)
            {
                View.ShowConfirmationMessage(string.Format(Properties.Resources.DataGrid_ConfigRemoveMsg, selectedConfig.Name), delegate(bool result)
                {
                    if (result)
                    {
                        GridConfigs.Remove(GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig));
                        // Going back to Guid.Empty makes the setter apply the default entry's
                        // layout, before the reduced list is written.
                        SelectedGridConfig = Guid.Empty;
                        SaveConfigurationGrid();
                    }
                }, (int)MessageBoxImage.Question, Properties.Resources.Generic_Warning);
            }
        }

        private void SaveConfigurationGrid()
        {
            DataGridLayouts saveGridConfigs = new DataGridLayouts();
            // The whole list is rewritten each time, so a removed layout disappears from storage
            // simply by being left out.
            foreach (DataGridLayout dataGridLayout in GridConfigs.Where((c) => c.Id != Guid.Empty))
            {
                saveGridConfigs.Add(dataGridLayout);
            }
            m_SrvClientConfig.DataGridConfigMng.SetDataGridLayouts(GetType().Name, saveGridConfigs);
        }

        /// <summary>
        /// Essaye d'appliquer la grille de donée du layout actif.
        /// </summary>
        private void BlockingApplyLayout()
        {
            // Skipped while BeforeLoadViewOptions is running.
            if (m_IsBlockingApplyLayout)
            {
                return;
            }
            // An id without a matching entry applies nothing, and the grid keeps its current
            // layout.
            DataGridLayout config = GridConfigs.FirstOrDefault((c) => c.Id == SelectedGridConfig);
            if (config != null)
            {
                View.ApplyGridLayout(config.Data);
            }
        }

        private void ProcessNotifyCarsUpdate(List<object> objs)
        {
            if (objs == null)
            {
                return;
            }
            try
            {
                // On rècupère les données
                List<Car> cars = new List<Car>();
                for (int i = 0; i < objs.Count; i++)
                {
                    // Payloads that are not WcfMsgSetCars.Results are skipped. Cars from an event
                    // other than the current one are dropped.
                    WcfMsgSetCars.Results results = objs[i] as WcfMsgSetCars.Results;
                    if (results?.Cars != null)
                    {
                        foreach (Car car in results.Cars)
                        {
                            if (car != null && car.EventId == m_SrvContextSelector.CurrentEventId)
                            {
                                cars.Add(car);
                            }
                        }
                    }
                }

                // Nothing to do when no payload holds a car of the current event.
                if (cars.Count == 0)
                {
                    return;
                }

                // On reformate les info
                Dictionary<long, string> dict = new Dictionary<long, string>();

                foreach (Car car in cars)
                {
                    string colorString;
                    // On recupere la liste des relais de la voiture.
                    List<StintViewModel> carStints;
                    // Only cars that already have rows are touched. A car with no stints creates
                    // no rows here.
                    if (m_Data.TryGetValue(car.Id, out carStints) && !carStints.IsNullOrEmpty())
                    {
                        // On formate la couleur a afficher dans la grille.
                        if (!dict.TryGetValue(car.Id, out colorString))
                        {
                            string localColor = m_SrvCarDriver.GetCarLocalColor(car.CarNumber);
                            colorString = m_SrvCarDriver.GetDisplayCarColor(car.Id, !string.IsNullOrEmpty(localColor) ? localColor : car.Color, car.Category);
                            dict[car.Id] = colorString;
                        }

                        // On met a jour les relais.
                        foreach (StintViewModel stint in carStints.ToArray())
                        {
                            stint.Category = car.Category;
                            stint.Color = colorString;
                            stint.TeamName = car.TeamName;
                            stint.TyreManufacturer = car.TyreManufacturer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ProcessNotifyCarsUpdate: " + ex.Message);
            }
        }

        /// <summary>
        /// Met a jour les relais passe en argument.
        /// </summary>
        private void ProcessNotifyUpdateStint(List<object> objs)
        {
            if (objs == null)
            {
                return;
            }
            try
            {
                // On rècupère les données
                List<CalculationResultArgs> objects = new List<CalculationResultArgs>();
                for (int i = 0; i < objs.Count; i++)
                {
                    CalculationResultArgs results = objs[i] as CalculationResultArgs;
                    if (results != null)
                    {
                        // One restart-all result triggers a full Initialize on this thread. It
                        // discards the whole batch, including results already collected before it.
                        if (results.IsRestartAllResult)
                        {
                            Initialize();
                            return;
                        }
                        objects.Add(results);
                    }
                }

                // Gestion des StintResults envoyés séparemment.
                List<StintViewModel> stintsToAdd = new List<StintViewModel>();
                for (int i = 0; i < objects.Count; i++)
                {
                    CalculationResultArgs calculationResultArgs = objects[i];
                    // Overall results are ignored; only per-car stint results are merged, and
                    // extrapolated stints are skipped below.
                    if (calculationResultArgs?.Result?.StintResults != null && !calculationResultArgs.IsOverallResult)
                    {
                        foreach (StintResult stintResult in calculationResultArgs.Result.StintResults)
                        {
                            if (!stintResult.IsExtrapolatedStint)
                            {
                                StintViewModel stint = m_SrvStint.CreateStintViewModel(calculationResultArgs.Result.CarId, stintResult);
                                if (stint != null)
                                {
                                    // An existing row is matched on car, session and stint number
                                    // and updated in place. Unmatched stints are gathered and
                                    // added in one pass afterwards.
                                    StintViewModel existStint = GetViewModelByCarIdSessionIdStintNum(stint.CarId, stint.SessionId, stint.StintNumber);
                                    if (existStint == null)
                                    {
                                        stintsToAdd.Add(stint);
                                    }
                                    else
                                    {
                                        existStint.UpdateProperties(stint);
                                    }
                                }
                            }
                        }
                    }
                }

                // On ajoute les StintViewModel
                if (stintsToAdd.Count > 0)
                {
                    // New rows go through the same merge as LoadData, which compares stint numbers
                    // only within the car's list.
                    ProcessStintsViewModel(stintsToAdd);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ProcessNotifyUpdate: " + ex.Message);
            }
        }

        /// <summary>
        /// Same filtering as ProcessNotifyUpdateRaceItem, but the payloads here are
        /// WcfMsgSetRaceItems.Results rather than bare List&lt;RaceItem&gt;.
        /// </summary>
        private void ProcessNotifyCreateRaceItem(List<object> objs)
        {
            if (objs == null)
            {
                return;
            }
            try
            {
                // On rècupère les données
                long sessionId = m_SrvContextSelector.CurrentSessionId;
                List<RaceItem> raceItems = new List<RaceItem>();
                for (int i = 0; i < objs.Count; i++)
                {
                    WcfMsgSetRaceItems.Results results = objs[i] as WcfMsgSetRaceItems.Results;
                    if (results?.RaceItems != null)
                    {
                        foreach (RaceItem raceItem in results.RaceItems)
                        {
                            // Only pit stops and stints of the current session matter. The items
                            // are merely counted, then every row's track condition is recomputed.
                            if (raceItem != null && raceItem.SessionId == sessionId && (raceItem.ItemType == ItemType.PitStop || raceItem.ItemType == ItemType.Stint))
                            {
                                raceItems.Add(raceItem);
                            }
                        }
                    }
                }

                if (raceItems.Count == 0)
                {
                    return;
                }

                RecalculateTrackConditions(sessionId);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ProcessNotifyUpdateRaceItem: " + ex.Message);
            }
        }

        private void ProcessNotifyUpdateRaceItem(List<object> objs)
        {
            if (objs == null)
            {
                return;
            }
            try
            {
                // On rècupère les données
                long sessionId = m_SrvContextSelector.CurrentSessionId;
                List<RaceItem> raceItems = new List<RaceItem>();
                for (int i = 0; i < objs.Count; i++)
                {
                    List<RaceItem> results = objs[i] as List<RaceItem>;
                    if (results != null)
                    {
                        foreach (RaceItem raceItem in results)
                        {
                            if (raceItem != null && raceItem.SessionId == sessionId && (raceItem.ItemType == ItemType.PitStop || raceItem.ItemType == ItemType.Stint))
                            {
                                raceItems.Add(raceItem);
                            }
                        }
                    }
                }

                if (raceItems.Count == 0)
                {
                    return;
                }

                RecalculateTrackConditions(sessionId);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ProcessNotifyUpdateRaceItem: " + ex.Message);
            }
        }

        /// <summary>
        /// Met a jour les conditions de piste dans la grid.
        /// </summary>
        private void ProcessNotifyTrackConditionsUpdate(List<object> objs)
        {
            // Row data is not changed here. Each row raises PropertyChanged for TrackCondition so
            // the grid re-reads it. The payload list is not used, so null is accepted.
            foreach (StintViewModel stint in m_Data.SafeDataCopy)
            {
                stint.OnPropertyChanged(nameof(StintViewModel.TrackCondition));
            }
        }

        private void ProcessStintsViewModel(IEnumerable<StintViewModel> stints)
        {
            if (stints.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                foreach (StintViewModel stint in stints)
                {
                    // Merged under the stint's car id. The predicate pairs an old and a new row by
                    // StintNumber only, without comparing SessionId.
                    m_Data.Update(stint.CarId, stint, (o, n) => o.StintNumber == n.StintNumber);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ProcessStintsViewModel: " + ex.Message);
            }
        }

        private StintViewModel GetViewModelByCarIdSessionIdStintNum(long carId, long sessionId, int stintNum)
        {
            // Guard for calls on an unset list, in which case no row is found.
            if (m_Data == null)
            {
                return null;
            }
            List<StintViewModel> carStints;
            if (m_Data.TryGetValue(carId, out carStints) && !carStints.IsNullOrEmpty())
            {
                return carStints.FirstOrDefault((st) => st.SessionId == sessionId && st.StintNumber == stintNum);
            }

            return null;
        }

        private void RecalculateTrackConditions(long sessionId)
        {
            foreach (StintViewModel stint in m_Data.SafeDataCopy)
            {
                if (stint != null)
                {
                    // Rows without a start passing time keep their current TrackCondition and
                    // Brightness.
                    if (stint.StintStartPassingtime.HasValue)
                    {
                        // The interval runs from start to start plus duration. For example, a
                        // start of 1000 and a duration of 300 gives an end of 1300. When the sum
                        // is null, 0 is passed as the end.
                        TrackStatus status = m_SrvRaceItem.GetTrackStatus(sessionId, stint.StintStartPassingtime.Value, (stint.StintStartPassingtime.Value + stint.StintDuration) ?? 0, false);
                        // A null status clears both TrackCondition and Brightness.
                        stint.TrackCondition = status?.TrackCondition;
                        stint.Brightness = status?.Brightness;
                    }
                }
            }
        }
    }
}
