/*
 * Keeps a grid of driver driving times in sync with race data, and manages named, saved column
 * layouts for that grid. OnMvpMsgreceived handles the subscribed messages. A settings change
 * clears the list, a finished calculation starts a background Refresh, and car, class and result
 * changes are queued as message/argument pairs for the handlers registered in ProcessActions.
 * Those handlers filter the batched arguments, find the affected drivers and refresh their entries
 * in drivingTimeList, a chunked list keyed by driver id whose Data the view binds to. The layout
 * side keeps GridConfigs with a built-in all-columns entry at Guid.Empty, saves every other entry
 * through the client config service, and applies the selected layout to the view unless
 * suppressGridConfigBind is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;

using LorroRix.Client.IView.View;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IService.Service;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.ViewModel;

namespace LorroRix.Client.Presenter
{
    public class PresenterDrivingTimes : PresenterAsyncWpf<IViewDrivingTimes>, IPresenterDrivingTimes, IGridLayouts
    {
        #region Fields
        private readonly IServiceRaceParameters srvRaceParameters;
        private readonly IServiceCalculation srvCalculation;
        private readonly IServiceCarDriver srvCarDriver;
        private readonly IServiceClass srvClass;
        private readonly IServiceContextSelector srvCtxSelector;
        private readonly IServiceClientConfig srvClientConfig;
        private readonly IServiceRaceTime srvRaceTime;

        /// <summary>
        /// Both commands are created lazily on first access to their properties and reused after
        /// that.
        /// </summary>
        private ICommand cmdSaveGridConfig;
        private ICommand cmdRemoveGridConfig;

        /// <summary>
        /// Index 0 holds the built-in all-columns entry, whose Id is Guid.Empty; saved layouts
        /// follow it.
        /// </summary>
        private ObservableCollection<DataGridLayout> gridConfigs = new ObservableCollection<DataGridLayout>();
        private Guid selectedGridConfig;
        /// <summary>
        /// While true, changing SelectedGridConfig still stores the id and raises PropertyChanged,
        /// but the layout is not applied to the view.
        /// </summary>
        private bool suppressGridConfigBind;
        /// <summary>
        /// Entries are keyed by DriverId, and each key maps to a list, so duplicate driver ids can
        /// coexist.
        /// </summary>
        private ChunkBindingList<long, DrivingTimeViewModel> drivingTimeList;
        #endregion

        #region Constructor
        //*****************************************************************************************
        //
        //***************************************************************************************** 
        public PresenterDrivingTimes(IViewDrivingTimes view,
                                     IServiceContextSelector srvCtxSelector,
                                     IServiceCalculation srvCalculation,
                                     IServiceClientConfig srvClientConfig,
                                     IServiceCarDriver srvCarDriver,
                                     IServiceRaceParameters srvRaceParameters,
                                     IServiceRaceTime srvRaceTime,
                                     IServiceClass srvClass)
            : base(view, 2000)
        {
            this.srvCtxSelector = srvCtxSelector;
            this.srvCalculation = srvCalculation;
            this.srvClientConfig = srvClientConfig;
            this.srvCarDriver = srvCarDriver;
            this.srvRaceParameters = srvRaceParameters;
            this.srvRaceTime = srvRaceTime;
            this.srvClass = srvClass;

            drivingTimeList = new ChunkBindingList<long, DrivingTimeViewModel>(500);

            // The Guid.Empty entry is the fallback selection and is never saved or removable:
            // SaveGridConfigs skips it and CanExecuteRemoveGridConfig rejects it.
            gridConfigs.Add(new DataGridLayout { Id = Guid.Empty, Name = MainConfiguration.ConfigurationAssets.CONFIG_ALL_COLUMNS });

            // Layouts saved under CONFIG_DATA_GRID, the same key SaveGridConfigs writes, are
            // appended after the built-in entry; a null result leaves only that entry.
            var persistenceDataGridLayout = srvClientConfig.DataGridConfigMng.GetDataGridLayouts(MainConfiguration.ConfigurationData.CONFIG_DATA_GRID);

            if (persistenceDataGridLayout != null)
            {
                foreach (DataGridLayout persistenceItem in persistenceDataGridLayout)
                {
                    gridConfigs.Add(persistenceItem);
                }
            }

            // Only MsgRefreshVisibleContent goes into GroupMessageList; the two data-modified
            // messages get handlers but are not added here.
            GroupMessageList.Add(AppMessageList.MsgRefreshVisibleContent);
            // Each handler receives a List<object> of queued arguments, so method-group conversion
            // picks the List<object> overload of ProcessDriverDataModified.
            ProcessActions.Add(AppMessageList.MsgRefreshVisibleContent, this.ProcessResultCalculation);
            ProcessActions.Add(AppMessageList.MsgDriverDataModified, this.ProcessDriverDataModified);
            ProcessActions.Add(AppMessageList.MsgClassDataModified, this.ProcessClassDataModified);

            this.SubscribeMvpMsg(AppMessageList.MsgCalculationIsReady, MsgPriority.Before);
            this.SubscribeMvpMsg(AppMessageList.MsgSettingModified, MsgPriority.Before);
            this.SubscribeMvpMsg(AppMessageList.MsgRefreshVisibleContent, MsgPriority.Normal);
            this.SubscribeMvpMsg(AppMessageList.MsgDriverDataModified, MsgPriority.After);
            this.SubscribeMvpMsg(AppMessageList.MsgClassDataModified, MsgPriority.After);
        }
        #endregion

        #region IPresenterDrivingTimes
        /// <summary>
        /// The view binds to the inner BindingList of the chunked list, not to drivingTimeList
        /// itself.
        /// </summary>
        public BindingList<DrivingTimeViewModel> Data => drivingTimeList?.Data;
        #endregion

        #region IGridLayouts
        public Guid SelectedGridConfig
        {
            get => selectedGridConfig;
            set
            {
                // An id that matches no entry, such as one from a layout that was just removed, is
                // turned into Guid.Empty, so the selection falls back to all columns.
                if (GridConfigs.All(x => x.Id != value))
                {
                    value = Guid.Empty;
                }

                // The view is notified and the layout applied only on a real change; setting the
                // same id twice does nothing.
                if (selectedGridConfig != value)
                {
                    selectedGridConfig = value;
                    this.OnPropertyChanged(nameof(SelectedGridConfig));

                    ApplySelectedGridConfig();
                }
            }
        }

        public ObservableCollection<DataGridLayout> GridConfigs
        {
            get => gridConfigs;
            set
            {
                // This replaces the whole collection, so the view must rebind through
                // PropertyChanged to see the new instance.
                gridConfigs = value;
                this.OnPropertyChanged(nameof(GridConfigs));
            }
        }

        public ICommand CmdSaveGridConfig => cmdSaveGridConfig ?? (cmdSaveGridConfig = new RelayCommand(ExecuteSaveGridConfig));

        public ICommand CmdRemoveGridConfig => cmdRemoveGridConfig ?? (cmdRemoveGridConfig = new RelayCommand(ExecuteRemoveGridConfig, CanExecuteRemoveGridConfig));
        #endregion

        #region Public Methods
        //*****************************************************************************************
        //
        //*****************************************************************************************
        public override void Refresh()
        {
            try
            {
                // Skips a refresh while a previous initialization is still running.
                if (IsInitializing) return;
                base.Refresh();

                // Initialize runs on the thread pool, so this catch covers only scheduling;
                // exceptions thrown inside Initialize stay on the returned task.
                Task.Run(() => this.Initialize());
            }
            catch (Exception ex)
            {
                Logger.Warn($"{this.GetType().Name}: PresenterDrivingTimes - Refresh: {ex.Message}");
            }
        }

        //*****************************************************************************************
        //
        //*****************************************************************************************
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case AppMessageList.MsgSettingModified:
                        // The queue is reinitialized before the grid is cleared, so queued
                        // messages are handled under the new settings.
                        ReInitBlockingCollection();

                        // Clearing inside Begin/EndDataUpdate lets the view treat the removal as
                        // one batch update.
                        View.BeginDataUpdate();
                        ClearData();
                        View.EndDataUpdate();
                        break;

                    case AppMessageList.MsgCalculationIsReady:
                        Refresh();
                        break;

                    case AppMessageList.MsgDriverDataModified:
                    case AppMessageList.MsgClassDataModified:
                    case AppMessageList.MsgRefreshVisibleContent:
                        // Car, class and refresh messages are not processed here; they are queued
                        // as message/argument pairs for the ProcessActions handlers.
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - Exception in OnMvpMsgreceived: " + ex.Message);
            }
        }
        
        //*****************************************************************************************
        //
        //*****************************************************************************************
        public void SaveCurrentGridLayout()
        {
            // When the built-in entry is selected, its Data is overwritten in memory but
            // SaveGridConfigs leaves it out, so that change is not saved.
            var matchingGridConfig = GridConfigs.FirstOrDefault(x => x.Id == SelectedGridConfig);

            if (matchingGridConfig != null)
            {
                matchingGridConfig.Data = View.GetGridLayout();
                SaveGridConfigs();
            }
        }
        #endregion

        #region IPresenter
        //*****************************************************************************************
        //
        //*****************************************************************************************
        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                // The flag blocks ApplySelectedGridConfig while the view restores its layout
                // loader, so a selection set during loading does not reapply a stored layout over
                // it; finally clears it even on failure.
                suppressGridConfigBind = true;
                View.InitializeGridLayoutLoader();
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - Exception in BeforeLoadViewOptions: " + ex.Message);
            }
            finally
            {
                suppressGridConfigBind = false;
            }
        }
        #endregion

        #region Protected Methods
        //*****************************************************************************************
        //
        //*****************************************************************************************
        protected override void LoadData()
        {
            // IsWorking is reset in finally, so a failed load does not leave the presenter marked
            // busy.
            IsWorking = true;
            
            try
            {
                var drivingTimeViewModels = srvCarDriver.GetCurrentSessionDrivingTimeViewModels();
                // The current session's view models go through the IEnumerable overload, which
                // merges them into drivingTimeList by DriverId.
                ProcessDriverDataModified(drivingTimeViewModels);
            }
            catch(Exception ex)
            {
                Logger.Warn($"{this.GetType().Name}: PresenterDrivingTimes - LoadData: {ex.Message}");
            }
            finally
            {
                IsWorking = false;
            }
        }
        
        //*****************************************************************************************
        //
        //*****************************************************************************************
        protected override void ClearData()
        {
            drivingTimeList.ClearData();
        }
        #endregion      

        #region Private/Internal Methods
        //*****************************************************************************************
        //
        //*****************************************************************************************
        private void ProcessDriverDataModified(List<object> modifyCars)
        {
            // Handles batched car-change arguments: only WcfMsgSetCars.Results items count, and
            // only cars of the current event are kept.
            if (modifyCars == null) return;

            try
            {
                List<Car> allCars = new List<Car>();

                for(int i = 0; i < modifyCars.Count; i++)
                {
                    var getCars = modifyCars[i] as WcfMsgSetCars.Results;

                    if (getCars?.Cars != null)
                    {
                        foreach (var currentCar in getCars.Cars)
                        {
                            // For example, a batch with three cars, one of them from another
                            // event, yields two cars to process.
                            if (currentCar != null && currentCar.EventId == srvCtxSelector.CurrentEventId)
                            {
                                allCars.Add(currentCar);
                            }
                        }
                    }
                }

                if (allCars.Count == 0) return;

                foreach (var car in allCars)
                {
                    var allDriversFromCar = srvCarDriver.GetAllDrivers(car.Id);

                    if (!allDriversFromCar.IsNullOrEmpty())
                    {
                        foreach(var item in allDriversFromCar)
                        {
                            // Only drivers already shown are refreshed; a driver missing from
                            // drivingTimeList is not added here.
                            var findInList = GetDrivingTimeViewModel(item.Id);

                            if (findInList != null)
                            {
                                // The view model is rebuilt from the service, not from the
                                // message, and its values are copied into the existing instance so
                                // bound rows update in place.
                                var vm = srvCarDriver.GetDrivingTimeViewModel(item.Id);

                                if (vm != null)
                                    findInList.UpdateProperties(vm);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - PresenterDrivingTimes - ProcessDriverDataModified: " + ex.Message);
            }
        }

        //*****************************************************************************************
        //
        //*****************************************************************************************
        private void ProcessClassDataModified(List<object> modifyClasses)
        {
            // Handles batched class-change arguments: WcfMsgSetClass.Results items for the current
            // event select the cars, and then the drivers, to refresh.
            if (modifyClasses == null) return;

            try
            {
                List<Class> allClass = new List<Class>();

                for (int i = 0; i < modifyClasses.Count; i++)
                {
                    var getClasses = modifyClasses[i] as WcfMsgSetClass.Results;

                    if (getClasses?.ClassList != null)
                    {
                        foreach (var currentClass in getClasses.ClassList)
                        {
                            if (currentClass != null && currentClass.EventId == srvCtxSelector.CurrentEventId)
                            {
                                allClass.Add(currentClass);
                            }
                        }
                    }
                }

                if (allClass.Count == 0) return;

                var defaultClass = srvClass.GetDefaultClass(srvCtxSelector.CurrentEventId);

                foreach (var item in allClass)
                {
                    // The default-class flag is passed along with the class name, so the car
                    // lookup can treat the event's default class separately.
                    bool isDefaultClass = defaultClass != null && item.Id == defaultClass!.Id;
                    IEnumerable<Car> allCars = srvCarDriver.CarMng.GetAllCarByClassAndEvent(item.Name, isDefaultClass, item.EventId);

                    // If no car matches the class, the fallback takes event cars whose Category is
                    // non-blank but names no existing class.
                    if (allCars.IsNullOrEmpty())
                    {
                        var allCarsOfEvent = srvCarDriver.GetAllCars(item.EventId, false);

                        if (allCarsOfEvent.IsNullOrEmpty()) continue;
                        List<Car> possibleCars = new List<Car>();

                        foreach (var car in allCarsOfEvent)
                        {
                            // For example, cars with Category "X", where no class "X" exists in
                            // the event, are taken, while cars with a blank Category or a known
                            // class are skipped.
                            if (!string.IsNullOrWhiteSpace(car.Category) && !srvClass.ClassMng.Exists(car.Category, item.EventId))
                                possibleCars.Add(car);
                        }

                        if (possibleCars.Count == 0) continue;
                        allCars = possibleCars;
                    }

                    IEnumerable<Driver>? allDriversFromClass = srvCarDriver.GetAllDriversByCarIds(allCars.Select(x => x.Id).ToArray());

                    if (!allDriversFromClass.IsNullOrEmpty())
                    {
                        foreach (var currentDriver in allDriversFromClass)
                        {
                            // As with car changes, only drivers already in the list are refreshed
                            // in place; others are ignored.
                            var findInList = GetDrivingTimeViewModel(currentDriver.Id);

                            if (findInList != null)
                            {
                                var vm = srvCarDriver.GetDrivingTimeViewModel(currentDriver.Id);

                                if (vm != null)
                                    findInList.UpdateProperties(vm);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - PresenterDrivingTimes - ProcessClassDataModified: " + ex.Message);
            }
        }

        //*****************************************************************************************
        //
        //*****************************************************************************************
        private void ProcessResultCalculation(List<object> modifyResults)
        {
            // Result arguments are handled in two passes: first filtered for
            // CalculationResultArgs, then applied.
            if (modifyResults == null) return;

            try
            {
                List<CalculationResultArgs> calcResults = new List<CalculationResultArgs>();

                for (int i = 0; i < modifyResults.Count; i++)
                {
                    var item = modifyResults[i] as CalculationResultArgs;

                    if(item != null)
                    {
                        // A restart result reloads everything synchronously and drops the whole
                        // batch, including items collected before it.
                        if(item.IsRestartAllResult)
                        {
                            this.Initialize();
                            return;
                        }
                        else
                        {
                            calcResults.Add(item);
                        }
                    }
                }

                var driverResultsToUpdate = new List<DrivingTimeViewModel>();

                for (int i = 0; i < calcResults.Count; i++)
                {
                    var results = calcResults[i];

                    // Overall results are skipped; only non-overall results with driver results
                    // update the grid.
                    if (results?.Result?.DriverResults != null && results.IsOverallResult == false)
                    {
                        foreach (var item in results.Result.DriverResults.Values)
                        {
                            var findInList = GetDrivingTimeViewModel(item.DriverId);

                            if (findInList != null)
                            {
                                // A known driver gets its driving times recalculated with the
                                // current race-time filter.
                                findInList.UpdateDrivingTimes(item, srvRaceTime.CurrentRaceTimeFilter);
                            }
                            else
                            {
                                // An unknown driver gets a fresh view model from the service,
                                // collected for insertion after the loop.
                                var vm = srvCarDriver.GetDrivingTimeViewModel(item.DriverId);

                                if (vm != null)
                                    driverResultsToUpdate.Add(vm);
                            }
                        }
                    }
                }

                // List<DrivingTimeViewModel> is not a List<object>, so this call resolves to the
                // IEnumerable overload, which inserts into drivingTimeList rather than refreshing
                // only existing entries.
                if (driverResultsToUpdate.Count > 0)
                    ProcessDriverDataModified(driverResultsToUpdate);
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - PresenterDrivingTimes - ProcessResultCalculation: " + ex.Message);
            }
        }

        //*****************************************************************************************
        // 
        //***************************************************************************************** 
        private DrivingTimeViewModel? GetDrivingTimeViewModel(long driverId)
        {
            // Returns null when the list is missing, the key is absent or its bucket is null, so
            // callers need only one null check.
            if(drivingTimeList == null)
                return null;

            if(drivingTimeList.TryGetValue(driverId, out List<DrivingTimeViewModel>? findList))
            {
                if(findList == null)
                    return null;

                return findList.FirstOrDefault(); //this search function is only used to retrieve a specific/fixed driver, so it is no problem if there was a duplicate driverId and we only find the 1st
            }
            else
            {
                return null;
            }
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************       
        private void ProcessDriverDataModified(IEnumerable<DrivingTimeViewModel> drivingTimeViewModels)
        {
            // Unlike the List<object> overload, this one is keyed straight on each DriverId and
            // does not filter by event.
            if (drivingTimeViewModels.IsNullOrEmpty())
                return;

            try
            {
                foreach (var currentDriver in drivingTimeViewModels)
                {
                    // The callback merges into an existing entry by copying properties, keeping
                    // the same bound instance; returning true reports the merge as applied.
                    drivingTimeList.Update(currentDriver.DriverId, currentDriver, (cur, upd) =>
                    {
                        cur.UpdateProperties(upd);
                        return true;
                    });
                }
            }
            catch(Exception ex)
            {
                Logger.Warn(this.GetType().Name + " - PresenterDrivingTimes - ProcessDriverDataModified: " + ex.Message);
            }
        }
        #endregion

        #region ICommand Methods
        //*****************************************************************************************
        //
        //*****************************************************************************************
        private void ExecuteSaveGridConfig()
        {
            var matchingGridConfig = GridConfigs.FirstOrDefault(x => x.Id == SelectedGridConfig);

            // The name box is prefilled with the selected layout's name, or left empty when the
            // built-in entry or no layout is selected.
            string currentGridConfig = matchingGridConfig == null || SelectedGridConfig == Guid.Empty
                                     ? string.Empty
                                     : matchingGridConfig.Name;

            View.ShowInputBox(MainConfiguration.ConfigurationAssets.TITLE_PLZ_INPUT_NAME,
                              MainConfiguration.ConfigurationAssets.MSG_PLZ_INPUT_NAME,
                              currentGridConfig,
                              (result, inputMsg) =>
            {
                // Cancelling or entering an empty name saves nothing.
                if (result && !string.IsNullOrEmpty(inputMsg))
                {
                    // The match is on Name with case-sensitive string equality, so "Main"
                    // overwrites an existing "Main" but "main" creates a new entry.
                    var matchingGridConfig = GridConfigs.FirstOrDefault(x => x.Name == inputMsg);

                    // The view's current layout is read once and stored either in the matched
                    // entry or in a new one.
                    var allGridLayouts = View.GetGridLayout();

                    if (matchingGridConfig != null)
                    {
                        matchingGridConfig.Data = allGridLayouts;
                    }
                    else
                    {
                        var newGridConfig = new DataGridLayout
                        {
                            Name = inputMsg!,
                            Data = allGridLayouts
                        };
                        // The new entry's Id is not set here, so it has the value DataGridLayout
                        // gives by default.
                        GridConfigs.Add(newGridConfig);
                    }
                    // Saving after both branches writes the full list, so an overwrite and an
                    // addition go out the same way.
                    SaveGridConfigs();
                }
            });            
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************
        private void ExecuteRemoveGridConfig()
        {
            // Nothing happens when the selected id matches no entry.
            var matchingGridConfig = GridConfigs.FirstOrDefault(x => x.Id == SelectedGridConfig);

            if (matchingGridConfig != null)
            {
                View.ShowConfirmationMessage($"{MainConfiguration.ConfigurationAssets.MSG_REALY_OVERWRITE}{matchingGridConfig.Name}{MainConfiguration.ConfigurationAssets.MSG_QUESTIONMARK}",
                                             result =>
                {
                    if (result)
                    {
                        // Removal and saving happen only after the user confirms.
                        GridConfigs.Remove(matchingGridConfig);
                        SaveGridConfigs();

                        // After removal the view falls back to the built-in entry's stored layout
                        // data.
                        View.ApplyGridLayout(GridConfigs.FirstOrDefault(x => x.Id == Guid.Empty)?.Data!);
                    }
                });
            }
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************
        private void SaveGridConfigs()
        {
            // Each save rebuilds the full set of layouts, so this replaces the stored collection
            // under the key.
            DataGridLayouts persistenceDataGridLayout = new DataGridLayouts();

            // The built-in Guid.Empty entry is left out, and the constructor adds it again on the
            // next load.
            foreach (var persistenceItem in GridConfigs.Where(x => x.Id != Guid.Empty))
            {
                persistenceDataGridLayout.Add(persistenceItem);
            }

            srvClientConfig.DataGridConfigMng.SetDataGridLayouts(MainConfiguration.ConfigurationData.CONFIG_DATA_GRID, persistenceDataGridLayout);
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************
        private void ApplySelectedGridConfig()
        {
            // Returns early while BeforeLoadViewOptions is running, so the view's own layout
            // restore is not overwritten.
            if (suppressGridConfigBind) return;
            
            var gridConfig = GridConfigs.FirstOrDefault(x => x.Id == selectedGridConfig);

            if (gridConfig != null)
            {
                // Applies the stored Data of the selected entry; an id that matches no entry
                // leaves the view unchanged.
                View.ApplyGridLayout(gridConfig.Data);
            }
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************
        private void ExecuteSaveGridConfig(object arg)
        {
            // RelayCommand takes an action with an object parameter; the argument is ignored and
            // the parameterless overload does the work.
            ExecuteSaveGridConfig();
        }

        //*****************************************************************************************
        // 
        //*****************************************************************************************
        private void ExecuteRemoveGridConfig(object arg)
        {
            // Same adapter pattern: the command argument is ignored.
            ExecuteRemoveGridConfig();
        }

        //*****************************************************************************************
        //
        //*****************************************************************************************
        private bool CanExecuteRemoveGridConfig(object arg)
        {
            // Removal is offered for saved layouts only; with the built-in all-columns entry
            // selected (Guid.Empty), the command is disabled.
            return selectedGridConfig != Guid.Empty;
        }
        #endregion
    }
}
