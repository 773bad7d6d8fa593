/*
 * Drives a gap graph of cars or drivers measured against a selected reference, which is a car
 * number or one of two special GapGraphDataSource values, and can add ghost cars of the reference
 * car. Handlers are registered in ProcessActions per message type and receive lists of payloads.
 * Most of them reload through DoRefresh. Overall instant-speed results are loaded into the data
 * source and, through a one-shot one-second timer, lead to a chart refresh. RefreshAllData
 * rebuilds the data source, then hands cars, selection, tables and ghosts to the view under the
 * builder's table lock. Chart redraws are queued to the view dispatcher.
 */
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;

namespace LorroRix.Client.Presenter
{
    public class PresenterGapGraph : PresenterBaseCarGraph<IViewGapGraph, DataSource.PresenterGapGraphDataSource>, IPresenterGapGraph
    {
        /// <summary>
        /// One-shot timer that delays the chart refresh after extrapolation results arrive. It is
        /// created stopped.
        /// </summary>
        private readonly Timer _updateTimer;
        private readonly IServiceRaceParameters _srvRaceParams;
        //====================================================================================================================
        public PresenterGapGraph
        (
            IViewGapGraph aView, IServiceCalculation srvCalcul, IServiceContextSelector srvCtx, IServiceCarDriver srvCar,
            IServiceEventSession srvEventSession, IServiceTimes srvTimes, IServiceCarSelection srvCarSelection, IServiceClientConfig srvClientConfig,
            IServiceRaceParameters srvRaceParameters
        ) : base(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection)
        {
            _srvRaceParams = srvRaceParameters;
            _dataSourceBuilder.InitServices(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvCalcul, srvClientConfig, srvRaceParameters);
            // Extrapolated data is shown by default; LoadOptions can overwrite this setting.
            _dataSourceBuilder.ShowExtrapolated = true;

            // A due time and period of -1 keep the timer stopped until OnUpdateTimer arms it.
            _updateTimer = new Timer(OnTimerElapsed, null, -1, -1);

            GroupMessageList.Add(MVPMessage.InstantSpeed);

            ProcessActions.Add(MessageType.StaticData, DoRefresh);
            ProcessActions.Add(MessageType.EventSessionTimes, DoRefresh);
            ProcessActions.Add(MessageType.HasTimeLineGraphChange, DoRefresh);
            ProcessActions.Add(MessageType.HasGraphLineTypeChange, DoRefresh);
            ProcessActions.Add(MessageType.GraphLineWidthChange, DoRefresh);
            ProcessActions.Add(MessageType.CarNumber, DoRefresh);
            // Instant-speed results go to DoRefreshExtrapolate and ComputeReady goes to the ghost
            // check, instead of to DoRefresh.
            ProcessActions.Add(MVPMessage.InstantSpeed, DoRefreshExtrapolate);
            ProcessActions.Add(MVPMessage.ComputeReady, PredictGhostsSessionTranslation);

            SubscribeMvpMsg(MessageType.StaticData, MsgPriority.Normal);
            SubscribeMvpMsg(MessageType.EventSessionTimes, MsgPriority.Normal);
            SubscribeMvpMsg(MessageType.HasGraphLineTypeChange, MsgPriority.Normal);
            SubscribeMvpMsg(MessageType.CarNumber, MsgPriority.Normal);
            SubscribeMvpMsg(MessageType.GraphLineWidthChange, MsgPriority.Normal);
            SubscribeMvpMsg(MessageType.HasTimeLineGraphChange, MsgPriority.Normal);
            SubscribeMvpMsg(MVPMessage.InstantSpeed, MsgPriority.Normal);
            SubscribeMvpMsg(MVPMessage.ComputeReady, MsgPriority.Normal);
        }

        /// <summary>
        /// The view binds directly to the builder's own collection.
        /// </summary>
        public ObservableCollection<Tuple<string, string>> RefCars => _dataSourceBuilder.RefCars;

        public string SelectedRefCar
        {
            get
            {
                return _dataSourceBuilder.SelectedRefCar;
            }
            set
            {
                if (_dataSourceBuilder.SelectedRefCar != value)
                {
                    _dataSourceBuilder.SelectedRefCar = value;
                    // Changing the reference rebuilds the graph through CmdRefresh before the
                    // change is announced. The reference lap time and ShowGhosts follow the same
                    // pattern.
                    CmdRefresh.Execute(null);
                    OnPropertyChanged("SelectedRefCar");
                }
            }
        }

        public TimeSpan? SelectedRefLaptime
        {
            get
            {
                return _dataSourceBuilder.SelectedRefLaptime;
            }
            set
            {
                if (_dataSourceBuilder.SelectedRefLaptime != value)
                {
                    _dataSourceBuilder.SelectedRefLaptime = value;
                    CmdRefresh.Execute(null);
                    OnPropertyChanged("SelectedRefLaptime");
                }
            }
        }

        public int ExtrapolatedZoneStart
        {
            get
            {
                return _dataSourceBuilder.ExtrapolatedZoneStart;
            }
            set
            {
                if (_dataSourceBuilder.ExtrapolatedZoneStart != value)
                {
                    // Unlike the reference settings, this does not start a refresh. It is
                    // announced again after each rebuild and chart refresh.
                    _dataSourceBuilder.ExtrapolatedZoneStart = value;
                    OnPropertyChanged("ExtrapolatedZoneStart");
                }
            }
        }

        private bool _isGraphVisible;
        public bool IsGraphVisible
        {
            get
            {
                return _isGraphVisible;
            }
            set
            {
                if (_isGraphVisible != value)
                {
                    // Only LoadData sets this, to true only when the builder's session is a race.
                    _isGraphVisible = value;
                    OnPropertyChanged("IsGraphVisible");
                }
            }
        }


        public bool ShowGhosts
        {
            get
            {
                return _dataSourceBuilder.ShowGhosts;
            }
            set
            {
                if (_dataSourceBuilder.ShowGhosts != value)
                {
                    _dataSourceBuilder.ShowGhosts = value;
                    CmdRefresh.Execute(null);
                    OnPropertyChanged("ShowGhosts");
                }
            }
        }

        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            if (persistenceData is ViewGapGraphPersistenceData savedData)
            {
                _dataSourceBuilder.ShowExtrapolated = savedData.ShowExtrapolated;
                _dataSourceBuilder.SelectedRefCar = savedData.SelectedRefCar;
                // The saved reference lap time is a number of seconds; for example, 92.5 becomes
                // 1:32.5. Nothing here starts a refresh, and ExtrapolatedZoneStart is not
                // restored.
                _dataSourceBuilder.SelectedRefLaptime = savedData.SelectedRefLaptime is null ? null : TimeSpan.FromSeconds((double)savedData.SelectedRefLaptime.Value);
                _dataSourceBuilder.ShowGhosts = savedData.ShowGhosts;
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // These message types are queued instead of handled inline. ComputeReady and every
                // other message go to the base class. Any exception is logged and swallowed.
                switch (message)
                {
                    case MessageType.StaticData:
                    case MessageType.EventSessionTimes:
                    case MessageType.HasTimeLineGraphChange:
                    case MessageType.HasGraphLineTypeChange:
                    case MessageType.GraphLineWidthChange:
                    case MessageType.CarNumber:
                    case MVPMessage.InstantSpeed:
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;

                    default:
                        base.OnMvpMsgreceived(message, args);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(GetType().Name + ": OnMvpMsgreceived : " + ex.Message);
            }
        }

        protected override void ClearData()
        {
            _dataSourceBuilder.ClearData();
        }

        protected override void LoadData()
        {
            try
            {
                // A non-race session hides the graph, but the data is still refreshed.
                IsGraphVisible = _dataSourceBuilder.SessionType == SessionType.Race;

                RefreshAllData();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " : LoadData : " + ex.Message);
            }
        }

        bool _refreshingAllData;
        protected override void RefreshAllData()
        {
            // A call that arrives while a rebuild is under way returns at once. The finally block
            // clears the flag even when the rebuild throws.
            if (_refreshingAllData)
            {
                return;
            }
            try
            {
                _refreshingAllData = true;

                _dataSourceBuilder.RefreshAllData();

                OnPropertyChanged("ExtrapolatedZoneStart");

                var carsOrDrivers = _dataSourceBuilder.CarsOrDrivers;
                // The watched-only filter applies only to the list of cars or drivers. The
                // selection and the tables are passed unfiltered.
                if (ShowWatchedOnly)
                {
                    carsOrDrivers = carsOrDrivers.Where(e => e.Watch).ToList();
                }

                // The builder's tables are handed to the view while holding the builder's own lock
                // object, so other code that takes that lock cannot change them during the
                // hand-off.
                lock (_dataSourceBuilder.LockSyncDatatable)
                {
                    View.SetData(
                        carsOrDrivers,
                        _dataSourceBuilder.GetSelectedCarsOrDrivers(),
                        _dataSourceBuilder.DataTables);

                    if (CanDisplayGhost())
                    {
                        // The reference car is looked up by car number in the full, unfiltered
                        // list. Its id must then have a data table with at least one row before
                        // any ghosts are built.
                        var refCarId = _dataSourceBuilder.CarsOrDrivers.FirstOrDefault(e => e.CarNumber == _dataSourceBuilder.SelectedRefCar)?.Id;
                        if (refCarId != null && _dataSourceBuilder.DataTables.TryGetValue(refCarId.Value, out var dataTable))
                        {
                            var refCar = _srvCar.CarMng.GetValue(refCarId.Value);
                            var ghosts = _srvCar.GetAllGhosts(refCar.Id);
                            if (ghosts.Any() && dataTable.Rows.Count > 0)
                            {
                                List<GraphCarDriverViewModel> carGhosts = new();
                                foreach (var ghost in ghosts)
                                {
                                    var ghostId = _srvRaceParams.GetGhostIdFromRealCarId(refCar.Id, ghost.ShortName);
                                    var timeOffset = TimeSpan.FromSeconds(_srvRaceParams.GetGhostTimeOffset(ghostId));
                                    // Each ghost reuses the reference car and its colour but takes
                                    // its id from the race parameters service, which keys it apart
                                    // from the real car.
                                    var gCarDriver = new GraphCarDriverViewModel(refCar, refCar.Color, null)
                                    {
                                        Id = ghostId,
                                        GhostName = ghost.ShortName,
                                        GhostIcon = ghost.Icon
                                    };

                                    carGhosts.Add(gCarDriver);
                                }

                                View.SetGhosts(carGhosts, _dataSourceBuilder.DataTablesGhosts);
                            }
                        }    
                    }
                }

                // The redraw and the reference-time flag are applied even when no ghosts were set.
                View.RefreshChart();
                // Tells the view whether the reference is the reference-time special value rather
                // than a car.
                View.SetIsRefTime(_dataSourceBuilder.SelectedRefCar == GapGraphDataSource.RefTimeRefCar);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " : RefreshAllData : " + ex.Message);
            }
            finally
            {
                _refreshingAllData = false;
            }
        }

        protected override void SetGraphName()
        {
        }

        protected override DataTable CreateDataTable(string name)
        {
            return _dataSourceBuilder.CreateDataTable(name);
        }

        protected override void SetData()
        {
            _dataSourceBuilder.SetData();
        }

        protected override void FilterData()
        {
            // Ghost positions are updated after filtering, queued on the view dispatcher without
            // waiting.
            _dataSourceBuilder.FilterData();
            if (CanDisplayGhost())
            {
                View.ViewDispatcher.InvokeAsync(UpdateGhostPositions);
            }
        }

        protected override void RefreshChart()
        {
            // This can be reached from the timer's thread. Filtering runs on the calling thread,
            // while the redraw is queued to the dispatcher.
            if (View is not null)
            {
                FilterData();
                View.ViewDispatcher.InvokeAsync(UpdateChart);
                OnPropertyChanged("ExtrapolatedZoneStart");
            }
        }

        private void OnUpdateTimer()
        {
            // Each call re-arms the timer for a single tick 1000 ms later, so a burst of results
            // produces one refresh. For example, three results 200 ms apart lead to one
            // RefreshChart about a second after the last one.
            _updateTimer.Change(1000, -1);
        }

        private void DoRefreshExtrapolate(List<object> args)
        {
            if (args is null)
            {
                return;
            }
            var resultList = new List<CalculationResultArgs>();
            // Payloads in the batch that are not calculation results are ignored.
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is CalculationResultArgs calculation)
                {
                    resultList.Add(calculation);
                }
            }
            for (int iResult = 0; iResult < resultList.Count; iResult++)
            {
                var resultArgs = resultList[iResult];
                if (resultArgs is not null && resultArgs.Result is not null)
                {
                    var result = resultArgs.Result;
                    try
                    {
                        // Only overall results are loaded, and the timer is armed only when the
                        // builder reports that it took the result. An exception on one result is
                        // logged, and the loop continues with the next.
                        if (resultArgs.IsOverallResult && _dataSourceBuilder.LoadCalcResult(result))
                        {
                            OnUpdateTimer();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn($"DoRefreshExtrapolate : {ex.Message}");
                    }
                }
            }
        }

        /// <returns>True si les fantômes doivent être affichés</returns>
        bool CanDisplayGhost()
        {
            // Ghosts need the option turned on and a reference that is an actual car number: not
            // null and not either of the two special values.
            return ShowGhosts && _dataSourceBuilder.SelectedRefCar is not null && _dataSourceBuilder.SelectedRefCar != GapGraphDataSource.RefTimeRefCar && _dataSourceBuilder.SelectedRefCar != GapGraphDataSource.LeaderRefCar;
        }

        /// <summary>
        /// Recharge les données si la catégorie de la voiture de référence a changé
        /// </summary>
        /// <param name="messages">Messages reçus</param>
        private void PredictGhostsSessionTranslation(List<object> messages)
        {
            if (messages is null || !CanDisplayGhost())
            {
                return;
            }
            // The reference is stored as a car number, so the car is looked up in the current
            // event. An unknown number ends the check.
            var car = _srvCar.CarMng.GetCarByEventAndCarNumber(_srvCtxSelector.CurrentEventId, SelectedRefCar);
            if (car is null) return;
            for (int i = 0; i < messages.Count; i++)
            {
                // Data is reloaded at most once per batch, on the first class message whose class
                // list contains the reference car's category name.
                if (messages[i] is WcfMsgSetClass msgClass && msgClass.Result.ClassList.Any(c => c.Name == car.Category))
                {
                    LoadData();
                    return;
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer fires.
        /// </summary>
        private void OnTimerElapsed(object state)
        {
            RefreshChart();
        }
        private void UpdateChart()
        {
            View.RefreshChart();
        }

        #region GhostSession

        private void UpdateGhostPositions()
        {
            View.UpdateGhostsPosition();
        }
        #endregion GhostSession
    }
}
