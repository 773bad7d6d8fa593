/*
 * Shows a grid of per-car race statistics for the current event and manages named grid layouts
 * that are stored through the client config service. The constructor seeds the layout list with a
 * built-in default entry and any stored layouts, maps the task-fetched and cars-updated messages
 * to handlers in ProcessActions, and subscribes to the MVP messages. Refresh checks the guest
 * permission, then starts the base refresh and runs Initialize on a background task, while
 * LoadData rebuilds Data from the statistics service. Incoming cars-updated and task-fetched
 * messages are passed to TryAddToMsQueue, and their handlers later add, refresh, reset or recolor
 * rows. The layout commands save, overwrite or delete named layouts, and changing
 * SelectedGridConfig applies the chosen layout to the view unless view options are loading.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using Atom.Network;
using NLog;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
    public class PresenterRaceStatistics : PresenterAsyncWpf<IViewRaceStatistics>, IPresenterRaceStatistics, IGridLayouts
    {
        private readonly IServiceCarDriver _srvCarDriver;
        private readonly IServiceClientConfig _srvClientConfig;
        private readonly IServiceContextSelector _srvCtxSelector;
        private readonly IServiceCalculation _srvCalculation;
        private readonly IServiceRaceTime _srvRaceTime;
        private readonly IServiceRaceStatistics _srvRaceStatistics;
        private ICommand _cmdSaveGridConfig;
        private ICommand _cmdRemoveGridConfig;
        private RaceStatisticsViewModel _selectedRow;
        /// <summary>
        /// Index 0 is always the built-in default entry with Id Guid.Empty, added in the
        /// constructor; stored layouts follow it.
        /// </summary>
        private ObservableCollection<DataGridLayout> _gridConfigs = new ObservableCollection<DataGridLayout>();
        /// <summary>
        /// Guid.Empty selects the built-in default layout, which is never written to storage.
        /// </summary>
        private Guid _selectedGridConfig;
        /// <summary>
        /// True only while BeforeLoadViewOptions runs; it stops OnGridConfigSelectionChanged from
        /// applying a layout during that window.
        /// </summary>
        private bool _isLoadingViewOptions;
        /// <summary>
        /// Rows are created with the captured synchronization context, so changes made from
        /// background handlers can reach bound controls through it.
        /// </summary>
        private CrossThreadBindingList<RaceStatisticsViewModel> _data;
        private SynchronizationContext _syncContext;

        public PresenterRaceStatistics(IViewRaceStatistics view, IServiceContextSelector srvCtxSelector, IServiceClientConfig srvClientConfig,
            IServiceCarDriver srvCarDriver, IServiceRaceTime srvRaceTime, IServiceCalculation srvCalculation, IServiceRaceStatistics srvRaceStatistics) : base(view, 2000)
        {
            _srvCtxSelector = srvCtxSelector;
            _srvClientConfig = srvClientConfig;
            _srvCarDriver = srvCarDriver;
            _srvRaceTime = srvRaceTime;
            _srvCalculation = srvCalculation;
            _srvRaceStatistics = srvRaceStatistics;

            // Captured at construction, so the presenter must be created on the thread whose
            // context should receive list updates; off such a thread this is null.
            _syncContext = SynchronizationContext.Current;
            _data = new CrossThreadBindingList<RaceStatisticsViewModel>(false, _syncContext);

            // The default entry gives the selector a fallback for unknown ids and is excluded when
            // layouts are saved.
            GridConfigs.Add(new DataGridLayout() { Id = Guid.Empty, Name = CreateDefaultConfigName });

            // Layouts are stored under the view model's type name, and a null result simply means
            // none are stored.
            var layouts = _srvClientConfig.DataGridConfigMng.GetDataGridLayouts(nameof(RaceStatisticsViewModel));
            if (layouts != null)
            {
                foreach (var grid in layouts)
                {
                    this.GridConfigs.Add(grid);
                }
            }

            // Only these two messages reach handlers through ProcessActions; each handler receives
            // a list of the payloads collected for that message.
            ProcessActions.Add(MsgTaskFetched, Msg_TaskRaceStatisticsTaskFetched);
            ProcessActions.Add(MsgCarsUpdated, Msg_CarsUpdated);

            // Close, data-changed and task-fetched use Before priority, while cars-updated
            // subscribes with Normal priority.
            this.SubscribeMvpMsg(MsgCloseView, MsgPriority.Before);
            this.SubscribeMvpMsg(MsgDataChanged, MsgPriority.Before);
            this.SubscribeMvpMsg(MsgTaskFetched, MsgPriority.Before);
            this.SubscribeMvpMsg(MsgCarsUpdated, MsgPriority.Normal);
        }

        #region public property

        /// <inheritdoc/>
        public BindingList<RaceStatisticsViewModel> Data { get => _data; }

        #region System

        /// <inheritdoc/>
        public RaceStatisticsViewModel SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value;
                OnPropertyChanged(nameof(SelectedRow));
            }
        }

        /// <inheritdoc/>
        public Guid SelectedGridConfig
        {
            get { return _selectedGridConfig; }
            set
            {
                // An id that is not in GridConfigs, such as one from a deleted layout, falls back
                // to Guid.Empty, the default entry.
                if(GridConfigs.All(a=>a.Id != value))
                {
                    value = Guid.Empty;
                }

                // Notifications and the layout application run only on a real change, so setting
                // the current id again does not reapply the layout.
                if (_selectedGridConfig != value)
                {
                    _selectedGridConfig = value;
                    OnPropertyChanged(nameof(SelectedGridConfig));
                    OnGridConfigSelectionChanged();
                }
            }
        }

        /// <inheritdoc/>
        public ObservableCollection<DataGridLayout> GridConfigs { get => _gridConfigs; set { _gridConfigs = value; OnPropertyChanged(nameof(GridConfigs)); } }

        #endregion

        #region Command

        /// <inheritdoc/>
        public ICommand CmdSaveGridConfig => _cmdSaveGridConfig ?? (_cmdSaveGridConfig = new RelayCommand(SaveGridConfig));

        /// <inheritdoc/>
        public ICommand CmdRemoveGridConfig => _cmdRemoveGridConfig ?? (_cmdRemoveGridConfig = new RelayCommand(RemoveGridConfig, RemoveGridConfig_CanExecute));

        #endregion

        #endregion

        #region Base

        public override void Refresh()
        {
            try
            {
                // Without the guest permission the view closes and no data is loaded.
                if (LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.Guest) == false)
                {
                    CloseView();
                    return;
                }

                base.Refresh();

                // Initialize runs on the thread pool without being awaited, so exceptions thrown
                // inside it are not caught by this try block.
                Task.Run(this.Initialize);
            }
            catch(Exception exc)
            {
                Logger.Warn(GetType().Name + ".Refresh(): " + exc.Message);   
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MsgCloseView:

                        // The pending message queue is reset before the rows are cleared, and
                        // BeginDataUpdate/EndDataUpdate wrap the clearing.
                        ReInitBlockingCollection();
                        View.BeginDataUpdate();
                        ClearData();

                        View.EndDataUpdate();

                        break;

                    case MsgDataChanged:
                        Refresh();
                        break;

                    // Both messages are queued here instead of being handled on the sending
                    // thread; the handlers mapped in the constructor process them later.
                    case MsgCarsUpdated:
                    case MsgTaskFetched:
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                }
            }
            catch (Exception exc)
            {
                this.Logger.Warn(this.GetType().Name + ".OnMvpMsgreceived(): " + exc.Message);
            }
        }

        /// <summary>
        /// Copies the view's current layout into the selected entry and then persists every entry;
        /// for the default entry the layout is kept in memory only, because SaveGridConfigs skips
        /// Guid.Empty.
        /// </summary>
        public void SaveCurrentGridLayout()
        {
            DataGridLayout config = GridConfigs.FirstOrDefault(a => a.Id == this.SelectedGridConfig);
            if (config != null)
            {
                config.Data = View.GetGridLayout();
                SaveGridConfigs();
            }
        }

        public override void BeforeLoadViewOptions(Atom.Core.Persistence.AtomPersistenceData persistenceData)
        {
            try
            {
                this._isLoadingViewOptions = true;

                // If the layout loader changes SelectedGridConfig during this call, the selection
                // is recorded but no layout is applied, because the flag is set.
                View.InitializeGridLayoutLoader();
            }
            catch (Exception exc)
            {
                this.Logger.Warn(this.GetType().Name + ".BeforeLoadViewOptions(): " + exc.Message);
            }
            finally
            {
                this._isLoadingViewOptions = false;
            }
        }

        protected override void LoadData()
        {
            // FetchRaceStatisticsTaskAsync runs synchronously here, so IsWorking stays true for
            // the whole fetch and is reset in finally.
            IsWorking = true;
            try
            {
                FetchRaceStatisticsTaskAsync();
                return;
            }
            catch (Exception exc)
            {
                Logger.Warn(this.GetType().Name + ".LoadData(): " + exc.Message);
                return;
            }
            finally
            {
                IsWorking = false;
            }
        }

        protected override void ClearData()
        {
            _data.Clear();
        }

        #endregion

        #region private method

        /// <summary>
        /// Asks for a layout name, pre-filled with the selected layout's name unless the default is
        /// selected. An unused name creates and saves a new layout; an existing name asks before
        /// overwriting it.
        /// </summary>
        private void SaveGridConfig()
        {
            DataGridLayout activeLayout = GridConfigs.FirstOrDefault(a => a.Id == this.SelectedGridConfig);
            string defName = (activeLayout == null || this.SelectedGridConfig == Guid.Empty) ? string.Empty : activeLayout.Name;

            View.ShowInputBox("", "Configurations name", defName, (result, name) =>
            {
                if (result == true)
                {
                    // Names are matched exactly. For example, entering "Default" matches the
                    // built-in entry, so an overwrite selects Guid.Empty and the layout is saved
                    // in memory only.
                    DataGridLayout config = GridConfigs.FirstOrDefault(a => a.Name == name);
                    if (config == null)
                    {
                        config = new DataGridLayout() { Name = name, Id = Guid.NewGuid() };
                        GridConfigs.Add(config);
                        // The new entry is selected before its Data is filled, and
                        // SaveCurrentGridLayout then captures the view's layout into it.
                        SelectedGridConfig = config.Id;
                        SaveCurrentGridLayout();
                    }
                    else
                    {
                        View.ShowConfirmationMessage("Do you want to overwrite this layout", (result) =>
                        {
                            if (result == true)
                            {
                                SelectedGridConfig = config.Id;
                                SaveCurrentGridLayout();
                            }
                        }, (int)System.Windows.MessageBoxImage.Question, "Overwrite", null);
                    }
                }
            });
        }

        private void RemoveGridConfig()
        {
            // The command's CanExecute blocks the default entry, so only stored layouts are
            // removed through it.
            DataGridLayout current = GridConfigs.FirstOrDefault(a => a.Id == this.SelectedGridConfig);
            if (current != null)
            {
                View.ShowConfirmationMessage($"Layout {current.Name} delete?", (result) =>
                {
                    if (result == true)
                    {
                        GridConfigs.Remove(current);
                        // After removal the first remaining entry is selected, which is the
                        // built-in default added in the constructor unless GridConfigs was
                        // replaced.
                        SelectedGridConfig = GridConfigs.FirstOrDefault()?.Id ?? Guid.Empty;
                        SaveGridConfigs();
                    }
                }, (int)System.Windows.MessageBoxImage.Question, "Confirmation", null);
            }
        }

        /// <summary>
        /// Writes every layout except the Guid.Empty default, replacing the stored set under the
        /// view model's type name.
        /// </summary>
        private void SaveGridConfigs()
        {
            var layouts = new DataGridLayouts();
            foreach (DataGridLayout config in GridConfigs.Where(a => a.Id != Guid.Empty))
            {
                layouts.Add(config);
            }

            _srvClientConfig.DataGridConfigMng.SetDataGridLayouts(nameof(RaceStatisticsViewModel), layouts);
        }

        private void OnGridConfigSelectionChanged()
        {
            // Layout application is suppressed while view options load, and the selection change
            // itself is still kept.
            if (_isLoadingViewOptions == true)
            {
                return;
            }
            var config = _gridConfigs.FirstOrDefault(a => a.Id == this._selectedGridConfig);
            if (config != null)
            {
                View.ApplyGridLayout(config.Data);
            }
        }

        /// <summary>
        /// Gathers the cars from every queued WcfMsgSetCars.Results payload, then updates the font
        /// and car colors of existing rows only; it never adds a row.
        /// </summary>
        private void Msg_CarsUpdated(List<object> list)
        {
            if (list == null)
            {
                return;
            }

            List<Car> cars = new List<Car>();
            for (int i = 0; i < list.Count; i++)
            {
                var msg = list[i] as WcfMsgSetCars.Results;
                if (msg != null && msg.Cars.IsNullOrEmpty() == false)
                {
                    cars.AddRange(msg.Cars);
                }
            }

            if (cars.Count == 0)
            {
                return;
            }
            try
            {
                long currentEventId = _srvCtxSelector.CurrentEventId;
                foreach (var car in cars)
                {
                    // Only cars of the current event that are not safety cars are considered, and
                    // a car without a current view model is skipped.
                    if (car.EventId == currentEventId && car.IsSafetyCar == false)
                    {
                        var currentState = _srvCarDriver.GetCurrentCarViewModel(car.Id);
                        if (currentState != null)
                        {
                            var colors = _srvCarDriver.GetViewModelCarColors(currentState);
                            RaceStatisticsViewModel orgEntry = Data.FirstOrDefault(a => a.CarId == car.Id);
                            if (orgEntry != null)
                            {
                                orgEntry.ForegroundColor = colors.fontColor;
                                orgEntry.CarColor = currentState.CarColorDisplay.ToString();
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                this.Logger.Warn("PresenterRaceStatistic.Msg_TaskRaceCarTable_DataGridLayoutUpdated(): " + exc.Message);
            }
        }

        /// <summary>
        /// Each payload is a sequence of car ids. A positive id refreshes or adds that car's row,
        /// long.MinValue requests a full reload of all car ids, and zero or other negative values
        /// are ignored.
        /// </summary>
        private void Msg_TaskRaceStatisticsTaskFetched(List<object> list)
        {
            if (list == null || IsInitializing)
            {
                return;
            }

            List<long> ids = new List<long>();
            for (int y = 0; y < list.Count; y++)
            {
                var obj = list[y] as IEnumerable<long>;
                if (obj != null)
                {
                    ids.AddRange(obj);
                }
            }

            for (int i = 0; i < ids.Count; i++)
            {
                long carHashCode = ids[i];
                // IsInitializing is checked again inside the loop, so the remaining ids are
                // skipped once initialization starts during processing.
                if (carHashCode > 0 || carHashCode == long.MinValue)
                {
                    if (IsInitializing == false)
                    {
                        try
                        {
                            if (carHashCode == long.MinValue)
                            {
                                var lstIds = _srvCalculation.CalculResultByCarManager.GetCarIds();
                                // With no cars known and a race clock under 10000 ms, the rows are
                                // cleared and the rest of the id list is dropped by the break.
                                if (lstIds.IsNullOrEmpty() && _srvRaceTime.RaceTimeViewModel.ClockTimeMilliseconds < 10000)
                                {
                                    CleanData();
                                    break;
                                }

                                if (!lstIds.IsNullOrEmpty())
                                {
                                    // The reload reuses this handler with the full id list. For
                                    // example, ids [7, long.MinValue] first refresh car 7, then
                                    // recurse over every id the calculation manager returns.
                                    Msg_TaskRaceStatisticsTaskFetched(new List<object>() { lstIds });
                                }
                                else
                                {
                                    CleanData();
                                }
                            }
                            else
                            {
                                if (IsInitializing == true)
                                {
                                    break;
                                }

                                // A statistics item is built for the car, and the later steps
                                // depend on whether it has a CarSummary.
                                var statsItem = this._srvRaceStatistics.CreateCarItem(carHashCode, this._syncContext, SchedulerOptions.CreateDefault(), out _, 50);
                                var found = Data.FirstOrDefault(a => a.CarId == carHashCode);

                                // An existing row is reset when no summary is available; otherwise
                                // it takes the values of a freshly built view model, so the row
                                // object bound to the grid stays the same.
                                if (found != null)
                                {
                                    if (statsItem?.CarSummary == null)
                                    {
                                        found.ResetData();
                                        continue;
                                    }

                                    var newRaceStatisticVM = new RaceStatisticsViewModel(statsItem);
                                    found.CopyFrom(newRaceStatisticVM);
                                    continue;
                                }

                                // New rows are added only when a summary exists, so cars with no
                                // statistics yet do not appear.
                                if (IsInitializing == false && statsItem?.CarSummary != null)
                                {
                                    Data.Add(new RaceStatisticsViewModel(statsItem));
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            this.Logger.Warn("PresenterRaceStatistic.Msg_TaskRaceCarTable_WcfMsgSetCarsFetched(): " + exc.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name of the built-in layout (Guid.Empty).
        /// </summary>
        private const string CreateDefaultConfigName = "Default";

        /// <summary>
        /// Clears the rows only when there is something to clear, so an empty list does not get a
        /// needless reset.
        /// </summary>
        private void CleanData()
        {
            if (!Data.IsNullOrEmpty())
            {
                Data.Clear();
            }
        }

        /// <summary>
        /// Replaces all rows with the view models from the statistics service, and the batch of
        /// changes is bracketed by BeginUpdate/EndUpdate.
        /// </summary>
        private void FetchRaceStatisticsTaskAsync()
        {
            try
            {
                this._data.BeginUpdate();
                Data.Clear();

                var viewmodels = this._srvRaceStatistics.GetRaceStatisticsViewModels(_syncContext);
                if (viewmodels.IsNullOrEmpty())
                {
                    // Returning on an empty result still runs finally, so the cleared list ends
                    // its update and the bindings are reset.
                    return;
                }

                foreach (var viewmodel in viewmodels)
                {
                    this.Data.Add(viewmodel);
                }
            }
            catch (Exception exc)
            {
                this.Logger.Warn(this.GetType().Name + ".FetchRaceCarTableTaskAsync(): " + exc.Message);
            }
            finally
            {
                // Runs on success, on an empty result and on failure alike, so the list never
                // stays in update mode and the view is always told to re-read it.
                this._data.EndUpdate();
                this.Data.ResetBindings();
            }

            return;
        }

        /// <summary>
        /// Command adapter that ignores the command parameter.
        /// </summary>
        private void SaveGridConfig(object obj) => SaveGridConfig();

        private void RemoveGridConfig(object obj) => RemoveGridConfig();

        /// <summary>
        /// Removal is disabled while the built-in default layout is selected.
        /// </summary>
        private bool RemoveGridConfig_CanExecute(object obj) => this._selectedGridConfig != Guid.Empty;

        /// <summary>
        /// Wraps base.Initialize as a parameterless method so Refresh can pass it to Task.Run.
        /// </summary>
        private void Initialize()
        {
            base.Initialize();
        }

        #endregion
    }
}
