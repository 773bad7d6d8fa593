/*
 * Presents a chart of lap times, intermediate times or speeds for the selected cars or drivers,
 * with most data work delegated to _dataSourceBuilder. The constructor maps each message to a
 * handler in ProcessActions and subscribes to it. OnMvpMsgreceived queues timing and session
 * messages as message/argument pairs rather than handling them at once. Each handler gathers the
 * typed payloads, then, under the builder's LockSyncDatatable, keeps items that match the current
 * session, the selected time type, the selected ids and the stint filter, and adds or deletes
 * rows. A handler then sets _doAfterProcessLoopAction to 1 when the graph changed.
 * BeginInitializing prepares the view (series count, loop and section markers) and the remaining
 * overrides forward each refresh step to the builder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using Atom;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Newtonsoft.Json;
using LorroRix.Client.IView.View;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Presenter.DataSource;
using LorroRix.ObjectData;
using WcfMsgSetInterTimes = LorroRix.ObjectData.WcfMessages.WcfMsgSetInterTimes;
using WcfMsgSetLapTimes = LorroRix.ObjectData.WcfMessages.WcfMsgSetLapTimes;
using WcfMsgSetSpeedAcs = LorroRix.ObjectData.WcfMessages.WcfMsgSetSpeedAcs;
using LorroRix.StaticData;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter;

/// <summary>
/// Presentateur des graphiques des temps au tour.
/// </summary>
public class PresenterLaptimeGraph : PresenterBaseCarGraph<IViewLaptimeGraph, PresenterLaptimeGraphDataSource>, IPresenterLaptimeGraph
{
    /// <summary>
    /// Supplies the event's track, read for its reference lap time in SetDefaultScale and for its
    /// sections, loops and extra sections in BeginInitializing.
    /// </summary>
    private readonly IServiceTrack _srvTrack;
    /// <summary>
    /// Supplies the event's classes, whose LapTimeRef values set the default Y axis bounds.
    /// </summary>
    private readonly IServiceClass _srvClass;

    /// <summary>
    /// The builder receives the same services as the base plus track and class, so it can compute
    /// names, scales and points without going through this presenter.
    /// </summary>
    public PresenterLaptimeGraph(IViewLaptimeGraph aView, IServiceTrack srvTrack, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection, IServiceClass srvClass) : base(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection)
    {
        _srvTrack = srvTrack;
        _srvClass = srvClass;
        _dataSourceBuilder.InitServices(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvTrack, srvClass);

        // Both session messages map to DoRefresh, which rebuilds everything; set and load
        // extrapolation share one handler.
        ProcessActions.Add(MsgBeginSession, DoRefresh);
        ProcessActions.Add(MsgLoadSession, DoRefresh);
        ProcessActions.Add(MsgSetExtrapolation, OnMsgSetExtrapolation);
        ProcessActions.Add(MsgLoadExtrapolation, OnMsgSetExtrapolation);
        ProcessActions.Add(MsgSetInterTimes, OnMsgSetInterTimes);
        ProcessActions.Add(MsgAddInterTimes, OnMsgAddInterTimes);
        ProcessActions.Add(MsgSetLapTimes, OnMsgSetLapTimes);
        ProcessActions.Add(MsgSetSpeedAcs, OnMsgSetSpeedAcs);
        ProcessActions.Add(MsgSetCarOnTrack, OnMsgSetCarOnTrack);

        // Each message handled above is subscribed with Before priority; MsgLoadSession is not in
        // the queuing switch of OnMvpMsgreceived and so goes to the base handler.
        SubscribeMvpMsg(MsgBeginSession, MsgPriority.Before);
        SubscribeMvpMsg(MsgLoadSession, MsgPriority.Before);
        SubscribeMvpMsg(MsgSetExtrapolation, MsgPriority.Before);
        SubscribeMvpMsg(MsgLoadExtrapolation, MsgPriority.Before);
        SubscribeMvpMsg(MsgSetInterTimes, MsgPriority.Before);
        SubscribeMvpMsg(MsgAddInterTimes, MsgPriority.Before);
        SubscribeMvpMsg(MsgSetLapTimes, MsgPriority.Before);
        SubscribeMvpMsg(MsgSetSpeedAcs, MsgPriority.Before);
        SubscribeMvpMsg(MsgSetCarOnTrack, MsgPriority.Before);
    }

    /// <summary>
    /// Obtient la liste des types de temps.
    /// </summary>
    public ObservableCollection<Tuple<Enum, string>> TimeTypes
    {
        // The list is owned by the builder; the presenter only exposes it for binding.
        get { return _dataSourceBuilder.TimeTypes; }
    }

    /// <summary>
    /// Obtient ou définit le type de temps sélectionné.
    /// </summary>
    public Enum SelectedTimeType
    {
        get { return _dataSourceBuilder.SelectedTimeType; }
        set
        {
            // Equals compares the boxed enum values; a plain != on two Enum references would
            // compare references and report a change even for the same value.
            if (!Equals(_dataSourceBuilder.SelectedTimeType, value))
            {
                _dataSourceBuilder.SelectedTimeType = value;

                // While the view is restoring saved options, each property set would otherwise
                // trigger its own refresh.
                if (!View.IsLoadingOptions)
                {
                    // Rafraîchir si on ne charge pas les options.
                    CmdRefresh.Execute(null);
                }

                OnPropertyChanged(nameof(SelectedTimeType));

                // The graph title is derived from the selected time type, so it must be rebuilt
                // after every change.
                SetGraphName();
            }
        }
    }

    /// <summary>
    /// Obtient ou définit les numéros de relais sélectionnés.
    /// </summary>
    public string StintNumbers
    {
        get { return _dataSourceBuilder.StintNumbers; }
        set
        {
            // Unlike SelectedTimeType, a change here does not rename the graph.
            if (_dataSourceBuilder.StintNumbers != value)
            {
                _dataSourceBuilder.StintNumbers = value;

                if (!View.IsLoadingOptions)
                {
                    // Rafraîchir si on ne charge pas les options.
                    CmdRefresh.Execute(null);
                }

                OnPropertyChanged(nameof(StintNumbers));
            }
        }
    }

    /// <inheritdoc />
    public override void OnMvpMsgreceived(string message, object args)
    {
        // Exceptions are logged rather than rethrown, so a failing message never propagates to the
        // sender.
        try
        {
            switch (message)
            {
                case MsgSetInterTimes:
                case MsgAddInterTimes:
                case MsgSetLapTimes:
                case MsgSetSpeedAcs:
                case MsgSetExtrapolation:
                case MsgLoadExtrapolation:
                case MsgSetCarOnTrack:
                case MsgBeginSession:
                case MsgBeginSessionMemento:
                    // These messages are stored for later processing instead of being handled on
                    // the spot; MsgBeginSessionMemento is queued here although no handler is
                    // registered for it in the constructor.
                    TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                    break;

                default:
                    base.OnMvpMsgreceived(message, args);
                    break;
            }
        }
        catch (Exception e)
        {
            Logger.Error($"{GetType().Name}.{nameof(OnMvpMsgreceived)} {e.Message}");
        }
    }

    /// <summary>
    /// Affecter les valeurs par défaut aux échelles de temps.
    /// </summary>
    public void SetDefaultScale()
    {
        // On part sur des valeurs standards PC.
        IEnumerable<Class> classes = _srvClass.GetAllclass(_srvCtxSelector.CurrentEventId);
        // A null class list leaves both bounds null, so the track lap time is used instead.
        double? min = classes?.Min(c => c.LapTimeRef);
        double? max = classes?.Max(c => c.LapTimeRef);

        Track track = _srvTrack.GetEventTrack(_srvCtxSelector.CurrentEventId);

        if (!min.HasValue)
        {
            min = track?.TrackLaptime;
        }

        if (!max.HasValue)
        {
            max = track?.TrackLaptime;
        }

        // Adds a 2% margin on each side: a reference of 100000 gives bounds of 98000 and 102000.
        // If neither the classes nor the track give a value, both stay null.
        min = min * 0.98;
        max = max * 1.02;

        View.YAxisMinScale = null;
        View.YAxisMaxScale = null;

        View.YAxisMinScale = min;
        View.YAxisMaxScale = max;
    }

    /// <inheritdoc />
    /// <remarks>
    /// En mode non bloquant. Rend la main le plus vite possible à la vue.
    /// </remarks>
    protected override void BeginInitializing()
    {
        // The base initialization runs first; the view steps below all go through the view's
        // dispatcher, and Invoke blocks until each one completes.
        base.BeginInitializing();

        View.ViewDispatcher.Invoke(() =>
        {
            View.ClearData();
        });

        Track track = _srvTrack.GetEventTrack(_srvCtxSelector.CurrentEventId);

        // Counts used sections with a floor of 4, then adds one: no track or 3 used sections gives
        // 5 series; 7 gives 8.
        int trackSections = track != null ? track.TrackSections.Count(s => s.IsUsed) : 0;
        trackSections = Math.Max(trackSections, 4);
        trackSections++; // Une section en plus notamment pour 12H; 2 voitures par abscisse

        View.ViewDispatcher.Invoke(() =>
        {
            View.SetMaxLaptimeGraphSeries(trackSections);
        });

        // LoopsMapping is a JSON array of LoopTimeInfo; a null string skips loop markers, and
        // malformed JSON makes DeserializeObject throw out of this method.
        if (track?.LoopsMapping != null)
        {
            LoopTimeInfo[] loops = JsonConvert.DeserializeObject<LoopTimeInfo[]>(track.LoopsMapping);

            if (!loops.IsNullOrEmpty())
            {
                View.ViewDispatcher.Invoke(() =>
                {
                    // Loops are drawn in time-type order, one line per loop at its rank.
                    foreach (var (loopLimits, index) in loops.OrderBy(l => l.TimeType).Select((l, i) => (l, i)))
                    {
                        // Ranks are 1-based in TimeType order, so the loop with the smallest time
                        // type is drawn at 1.
                        View.AddLap(loopLimits.LoopName, index + 1);
                    }
                });
            }
        }

        // Extra sections come from JSON like the loops; when there are none, the view instead gets
        // a track length based on used sections.
        XtraSectionInfo[] extraSectionLimits = track?.ExtraSectionsMapping != null ? JsonConvert.DeserializeObject<XtraSectionInfo[]>(track.ExtraSectionsMapping) : null;

        if (!extraSectionLimits.IsNullOrEmpty())
        {
            View.ViewDispatcher.Invoke(() =>
            {
                foreach (var (sectionLimits, index) in extraSectionLimits.OrderBy(l => l.TimeType).Select((l, i) => (l, i)))
                {
                    // An unnamed section is labelled by its rank: the third one in TimeType order
                    // becomes SEC3.
                    View.AddSection(sectionLimits.XtraSectionName ?? $"SEC{index + 1}", index + 1);
                }
            });
        }
        else
        {
            // Uses a floor of 5 here, not the 4 used for the series count, so a track with 2 used
            // sections gives a length of 5.
            int sections = track != null ? track.TrackSections.Count(s => s.IsUsed) : 0;
            sections = Math.Max(sections, 5);

            View.ViewDispatcher.Invoke(() =>
            {
                View.SetSelectedTrackLength(sections);
            });
        }

        View.ViewDispatcher.Invoke(() =>
        {
            // Tells the view to reset its zoom when the next data refresh arrives.
            View.ResetZoomOnDataRefresh = true;
        });
    }

    /// <summary>
    /// Asks the builder for a title from the current selection; if that throws, logs a warning and
    /// shows N/A so the view still has a title.
    /// </summary>
    protected override void SetGraphName()
    {
        try
        {
            View?.SetTitle(_dataSourceBuilder.GetGraphName());
        }
        catch (Exception e)
        {
            Logger.Warn($"{GetType().Name}.{nameof(SetGraphName)}.ex: {e.Message}");
            View?.SetTitle("N/A");
        }
    }

    /// <summary>
    /// Crée un jeu de données. 
    /// </summary>
    protected override DataTable CreateDataTable(string name)
    {
        // Each table layout is defined by the builder.
        return _dataSourceBuilder.CreateDataTable(name);
    }

    /// <summary>
    /// Charger les données.
    /// </summary>
    protected override void SetData()
    {
        // This step and the scale, sort and filter steps below hand the work to the builder, which
        // holds the tables and selection state.
        _dataSourceBuilder.SetData();
    }

    protected override void SetScales()
    {
        _dataSourceBuilder.SetScales();
    }

    protected override void SortData()
    {
        _dataSourceBuilder.SortData();
    }

    protected override void FilterData()
    {
        _dataSourceBuilder.FilterData();
    }

    protected override void LoadSelectedData()
    {
        // The chart is redrawn only when the builder returns true.
        if (_dataSourceBuilder.LoadSelectedData())
        {
            View.RefreshChart();
        }
    }

    /// <summary>
    /// Réception d'un message MsgSetInterTimes.
    /// </summary>
    /// <param name="args">Arguments passés.</param>
    private void OnMsgSetInterTimes(List<object> args)
    {
        // Runs only when an intermediate time type is selected and there is at least one payload.
        if (!_dataSourceBuilder.IsSelectedTimeTypeInter() || args.IsNullOrEmpty())
        {
            return;
        }

        // Aggréger les temps intermédiaires.
        List<InterTime> interLapTimes = new();

        foreach (object result in args)
        {
            // Payloads of any other type, or with no times, are skipped.
            if (result is WcfMsgSetInterTimes.Results toProcess && !toProcess.InterTimes.IsNullOrEmpty())
            {
                interLapTimes.AddRange(toProcess.InterTimes);
            }
        }

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            // Ajouter les données.
            bool isStintFiltered = _dataSourceBuilder.IsStintNumberSelectionEnabled();
            // The lap list is read only when needed, either to map a car lap to its driver or to
            // find the lap's stint.
            IList<LaptimeViewModel> laptimes = DriversMode || isStintFiltered ? _srvTimes.DataLaps : null;
            List<long> current = _dataSourceBuilder.GetCurrentSelectionIds();
            bool doUpdateGraph = false;

            foreach (InterTime item in interLapTimes)
            {
                // Ignorer si session incorrecte.
                if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                {
                    continue;
                }

                // Ignorer type de temps non sélectionné.
                if (Equals(_dataSourceBuilder.SelectedTimeType, item.TimeType))
                {
                    // Filtre conducteurs
                    LaptimeViewModel lap = laptimes?.FirstOrDefault(l => l.CarId == item.CarId && l.LapNumber == item.LapNumber);

                    // In driver mode the id comes from the matching lap; with no match it stays 0
                    // and the item is dropped by the id > 0 test below.
                    long id = 0;
                    if (DriversMode)
                    {
                        if (lap != null)
                        {
                            id = lap.DriverId;
                        }
                    }
                    else
                    {
                        id = item.CarId;
                    }

                    // Ignorer si car/drv non présent dans la grille.
                    if (id > 0 && current.Contains(id))
                    {
                        // Leaves the whole handler without setting the refresh flag; rows already
                        // added earlier in this pass stay in the tables.
                        if (_dataSourceBuilder.IsNewCarOrDriver(id))
                        {
                            // Un nouveau CarId est apparu dans le message: refraichir complètement.
                            return;
                        }

                        // Filtre stint
                        if (!isStintFiltered || lap == null || _dataSourceBuilder.IsSelectedStintNumber(lap.StintNumber))
                        {
                            // The builder derives the point's argument and value from lap number,
                            // race time, passing time and the intermediate time, according to its
                            // current axis settings.
                            _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.IntermediaryTime, out object argument, out object val);
                            _dataSourceBuilder.AddData(id, item.LapNumber, argument, val, false);
                            doUpdateGraph = true;
                        }
                    }
                }
            }

            if (doUpdateGraph)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }
    }

    /// <summary>
    /// Réception d'un message MsgAddInterTimes.
    /// </summary>
    /// <param name="args">Arguments passés.</param>
    private void OnMsgAddInterTimes(List<object> args)
    {
        // Follows the same steps as OnMsgSetInterTimes, except that it runs only when the selected
        // type lies between L1 and L49 inclusive.
        TimeType timeType = (TimeType)_dataSourceBuilder.SelectedTimeType;

        if (timeType < TimeType.L1 || timeType > TimeType.L49 || args.IsNullOrEmpty())
        {
            return;
        }

        // Aggréger les temps intermédiaires.
        List<InterTime> interLapTimes = new();

        foreach (object result in args)
        {
            if (result is WcfMsgSetInterTimes.Results toProcess && !toProcess.InterTimes.IsNullOrEmpty())
            {
                interLapTimes.AddRange(toProcess.InterTimes);
            }
        }

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            // Ajouter les données.
            bool isStintFiltered = _dataSourceBuilder.IsStintNumberSelectionEnabled();
            IList<LaptimeViewModel> laptimes = DriversMode || isStintFiltered ? _srvTimes.DataLaps : null;
            List<long> car = _dataSourceBuilder.GetCurrentSelectionIds();
            bool add = false;

            foreach (InterTime item in interLapTimes)
            {
                // Ignorer si session incorrecte.
                if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                {
                    continue;
                }

                // Ignorer type de temps non sélectionné.
                if (Equals(_dataSourceBuilder.SelectedTimeType, item.TimeType))
                {
                    LaptimeViewModel lap = laptimes?.FirstOrDefault(l => l.CarId == item.CarId && l.LapNumber == item.LapNumber);

                    long id = 0;

                    if (DriversMode)
                    {
                        if (lap != null)
                        {
                            id = lap.DriverId;
                        }
                    }
                    else
                    {
                        id = item.CarId;
                    }

                    // Ignorer si car/drv non présent dans la grille
                    if (id > 0 && car.Contains(id))
                    {
                        if (_dataSourceBuilder.IsNewCarOrDriver(id))
                        {
                            // Un nouveau CarId est apparu dans le message: refraichir complètement.
                            return;
                        }

                        // Filtre stint
                        if (!isStintFiltered || lap == null || _dataSourceBuilder.IsSelectedStintNumber(lap.StintNumber))
                        {
                            _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.IntermediaryTime, out object argument, out object val);
                            _dataSourceBuilder.AddData(id, item.LapNumber, argument, val, false);
                            add = true;
                        }
                    }
                }
            }

            if (add)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }
    }

    /// <summary>
    /// Réception d'un message MsgSetCarOnTrack.
    /// </summary>
    /// <param name="args">Arguments passés : identifiant de la voiture et indicateur d'ajout ou de suppression du tour en cours.</param>
    private void OnMsgSetCarOnTrack(List<object> args)
    {
        // Aggréger les états des voitures.
        List<(long, bool)> cars = new();

        // The foreach casts each argument to a (long, bool) tuple, so an argument of any other
        // type throws an InvalidCastException.
        foreach ((long, bool) carState in args)
        {
            cars.Add(carState);
        }

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            bool doUpdateGraph = false;
            IList<LaptimeViewModel> laptimes = _srvTimes.DataLaps;
            List<long> current = _dataSourceBuilder.GetCurrentSelectionIds();

            foreach ((long carId, bool isAdded) in cars)
            {
                // Cars with no table of their own, or with no lap list available, are skipped.
                if (!_dataSourceBuilder.DataTables.TryGetValue(carId, out DataTable dt) || dt?.Columns == null || laptimes == null)
                {
                    continue;
                }

                // Scans the laps for the selected car or driver with no LastLaptime yet, which is
                // the lap in progress.
                for (int i = 0; i < laptimes.Count; i++)
                {
                    LaptimeViewModel lap = laptimes[i];
                    long id = DriversMode ? lap.DriverId : lap.CarId;

                    // Tour en cours de la voiture (pas encore de temps au tour).
                    if (current.Contains(id) && lap.CarId == carId && !lap.LastLaptime.HasValue)
                    {
                        // This overload builds the point from the lap view model itself, not from
                        // separate times.
                        _dataSourceBuilder.GetArgumentAndValue(lap, out object argument, out object val);

                        if (isAdded)
                        {
                            // Filtre stint
                            if (_dataSourceBuilder.IsSelectedStintNumber(lap.StintNumber))
                            {
                                _dataSourceBuilder.AddData(id, lap.LapNumber, argument, val, false);
                                doUpdateGraph = true;
                            }
                        }
                        else
                        {
                            // Finds the lap's row by lap number in the car's table; DataRow.Delete
                            // then removes or marks that row.
                            DataRow dr = _dataSourceBuilder.FindRow<int>(dt, LorroRix.Client.ModelMetier.Service.ObjectDataSource.LaptimeGraphDataSource.ColumnNameLapNumber, lap.LapNumber);

                            if (dr != null)
                            {
                                dr.Delete();
                                doUpdateGraph = true;
                            }
                        }

                        // Only the first lap in progress is handled for each car.
                        break;
                    }
                }
            }

            if (doUpdateGraph)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }
    }

    /// <summary>
    /// Réception d'un message MsgSetLapTimes.
    /// </summary>
    /// <param name="args">Arguments passés.</param>
    private void OnMsgSetLapTimes(List<object> args)
    {
        // Lap time messages are used only when the full lap type FL is selected.
        if (args.IsNullOrEmpty() || !Equals(_dataSourceBuilder.SelectedTimeType, TimeType.FL))
        {
            return;
        }

        // Aggréger les temps au tour.
        List<LapTime> laps = new();

        foreach (object result in args)
        {
            if (result is WcfMsgSetLapTimes.Results toProcess && !toProcess.LapTimes.IsNullOrEmpty())
            {
                laps.AddRange(toProcess.LapTimes);
            }
        }

        // Collects ids whose driver short name changed, so the legend can be updated after the
        // lock is released.
        List<long> widgetsShortNamesToUpdate = new();

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            // Ajouter les données.
            bool isStintFiltered = _dataSourceBuilder.IsStintNumberSelectionEnabled();
            // Only the stint filter needs the lap list here, since LapTime carries its own
            // DriverId.
            IList<LaptimeViewModel> laptimes = isStintFiltered ? _srvTimes.DataLaps : null;
            List<long> current = _dataSourceBuilder.GetCurrentSelectionIds();
            bool doUpdateGraph = false;

            foreach (LapTime item in laps)
            {
                // Ignorer si session incorrecte.
                if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                {
                    continue;
                }

                // In driver mode a missing DriverId becomes -1 and fails the id > 0 test.
                long id = DriversMode ? item.DriverId ?? -1 : item.CarId;

                // Ignorer si car/drv non présent dans la grille
                if (id > 0 && current.Contains(id))
                {
                    if (_dataSourceBuilder.IsNewCarOrDriver(id))
                    {
                        // Un nouveau CarId est apparu dans le message: refraichir complètement.
                        return;
                    }

                    // Filtre stint
                    if (isStintFiltered)
                    {
                        // A lap missing from the list is kept; only a lap found in an unselected
                        // stint is dropped.
                        LaptimeViewModel lap = laptimes?.FirstOrDefault(l => l.CarId == item.CarId && l.LapNumber == item.LapNumber);

                        if (lap != null && !_dataSourceBuilder.IsSelectedStintNumber(lap.StintNumber))
                        {
                            continue;
                        }
                    }

                    // Ajouter le temps au tour.
                    _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.Laptime, out object argument, out object val);

                    DataTable dt = null;
                    _dataSourceBuilder.DataTables.TryGetValue(id, out dt);
                    DataRow dr = _dataSourceBuilder.FindRow<int>(dt, LorroRix.Client.ModelMetier.Service.ObjectDataSource.LaptimeGraphDataSource.ColumnNameLapNumber, item.LapNumber);

                    // A used lap is added or replaced through AddData; a lap no longer used has
                    // its existing row deleted.
                    if (item.IsUsed)
                    {
                        _dataSourceBuilder.AddData(id, item.LapNumber, argument, val, false);
                        doUpdateGraph = true;
                    } 
                    else if (dr != null && !item.IsUsed)
                    {
                        dr.Delete();
                        doUpdateGraph = true;
                    }

                    // Pit laps get an extra row keyed by the negated lap number with a null value:
                    // lap 12 gives -12, which cannot collide with the lap's own row. This row is
                    // not added when the X axis is pit stop time or stop time.
                    if (item.LapType == LapType.In || item.LapType == LapType.Out || item.LapType == LapType.In_Out)
                    {
                        if (_dataSourceBuilder.SelectedXAxisType != AxisType.PitStopTime && _dataSourceBuilder.SelectedXAxisType != AxisType.StopTime)
                        {
                            _dataSourceBuilder.AddData(id, -item.LapNumber, argument, null, false);
                            doUpdateGraph = true;
                        }
                    }

                    // Only with the short name option on: the legend entry takes the driver's
                    // short name if it is non-blank and differs.
                    if (CarViewModel.UseShortNameDisplayOption && item.DriverId != null)
                    {
                        Driver driver = _srvCar.DriverMng.GetDriver((long)item.DriverId);
                        GraphCarDriverViewModel carDriver = _dataSourceBuilder.CarsOrDrivers.FirstOrDefault(c => c.Id == id);

                        if (!string.IsNullOrWhiteSpace(driver?.ShortName) && carDriver != null && carDriver.DriverShortName != driver.ShortName)
                        {
                            carDriver.DriverShortName = driver.ShortName;
                            widgetsShortNamesToUpdate.Add(id);
                        }
                    }
                }
            }

            if (doUpdateGraph)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }

        // Runs after the lock is released.
        if (widgetsShortNamesToUpdate.Count > 0)
        {
            View.UpdateLegend(widgetsShortNamesToUpdate);
        }
    }

    /// <summary>
    /// Réception d'un message MsgSetSpeedAcs.
    /// </summary>
    /// <param name="args">Arguments passés.</param>
    private void OnMsgSetSpeedAcs(List<object> args)
    {
        // Runs only when a speed type is selected.
        if (!_dataSourceBuilder.IsSelectedTimeTypeSpeed())
        {
            return;
        }

        // Aggréger les données de vitesse.
        List<SpeedAc> interLapTimes = new();

        foreach (object result in args)
        {
            if (result is WcfMsgSetSpeedAcs.Results toProcess && !toProcess.SpeedAcs.IsNullOrEmpty())
            {
                interLapTimes.AddRange(toProcess.SpeedAcs);
            }
        }

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            // Ajouter les données.
            bool isStintFiltered = _dataSourceBuilder.IsStintNumberSelectionEnabled();

            IList<LaptimeViewModel> laptimes = DriversMode || isStintFiltered ? _srvTimes.DataLaps : null;
            List<long> current = _dataSourceBuilder.GetCurrentSelectionIds();
            bool add = false;

            foreach (SpeedAc item in interLapTimes)
            {
                // Ignorer si session incorrecte.
                if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                {
                    continue;
                }

                // Ignorer type de temps non sélectionné.
                if (Equals(_dataSourceBuilder.SelectedTimeType, (SpeedType)((int)item.SpeedAcType + 1000)))
                {
                    LaptimeViewModel lap = laptimes?.FirstOrDefault(l => l.CarId == item.CarId && l.LapNumber == item.LapNumber);

                    long id = 0;

                    if (DriversMode)
                    {
                        if (lap != null)
                        {
                            id = lap.DriverId;
                        }
                    }
                    else
                    {
                        id = item.CarId;
                    }

                    // Ignorer si car/drv non présent dans la grille
                    if (id > 0 && current.Contains(id))
                    {
                        if (_dataSourceBuilder.IsNewCarOrDriver(id))
                        {
                            // Un nouveau CarId est apparu dans le message: refraichir complètement.
                            return;
                        }
                        
                        // Filtre stint
                        if (!isStintFiltered || lap == null || _dataSourceBuilder.IsSelectedStintNumber(lap.StintNumber))
                        {
                            // The speed value replaces the measured time in the argument and value
                            // computation.
                            _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.RaceTime, item.PassingTime, item.SpeedAcInfo, out object argument, out object val);
                            _dataSourceBuilder.AddData(id, item.LapNumber, argument, val, false);
                            add = true;
                        }
                    }
                }
            }

            if (add)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }
    }

    /// <summary>
    /// Réception d'un message MsgSetExtrapolation.
    /// </summary>
    /// <param name="args">Arguments passés.</param>
    private void OnMsgSetExtrapolation(List<object> args)
    {
        // Runs only when extrapolated laps are shown, FL is selected and payloads are present.
        if (!_dataSourceBuilder.ShowExtrapolated || !Equals(_dataSourceBuilder.SelectedTimeType, TimeType.FL) || args.IsNullOrEmpty())
        {
            return;
        }

        // Aggréger les temps avec extrapolation.
        List<LaptimeViewModel> laptimes = new();

        foreach (object result in args)
        {
            if (result is List<LaptimeViewModel> toProcess)
            {
                // Laps without a passing time cannot be placed and are dropped while gathering.
                laptimes.AddRange(toProcess.Where(l => l.PassingTime.HasValue));
            }
        }

        // Mettre à jour les données.   
        lock (_dataSourceBuilder.LockSyncDatatable)
        {
            // Ajouter les données.
            List<long> current = _dataSourceBuilder.GetCurrentSelectionIds();
            bool doUpdateGraph = false;

            foreach (LaptimeViewModel item in laptimes)
            {
                // Ignorer si session incorrecte.
                if (item.SessionId != _dataSourceBuilder.CurrentSessionId)
                {
                    continue;
                }

                // Here the id is read straight from the view model, with no id > 0 test.
                long id = DriversMode ? item.DriverId : item.CarId;

                // Ignorer si car/drv non présent dans la grille
                if (current.Contains(id))
                {
                    if (_dataSourceBuilder.IsNewCarOrDriver(id))
                    {
                        // Un nouveau CarId est apparu dans le message: refraichir complètement.
                        return;
                    }

                    // Filtre stint
                    if (item.Racetime.HasValue && item.PassingTime.HasValue && item.LastLaptime.HasValue && _dataSourceBuilder.IsSelectedStintNumber(item.StintNumber))
                    {
                        // The value is the last lap time in milliseconds: a 1 min 45 s lap gives
                        // 105000.
                        _dataSourceBuilder.GetArgumentAndValue(item.LapNumber, item.Racetime.Value, item.PassingTime.Value, item.LastLaptime.GetValueOrDefault().TotalMilliseconds, out object argument, out object val);

                        // On recoit toutes les estimations, y compris celles potentielles avant le temps réel,
                        // et donc pas cohérentes avec le temps de course en cours. Du coup faut les ignorer aussi.
                        if (item.IsUsed)
                        {
                            _dataSourceBuilder.AddData(id, item.LapNumber, argument, val, false);
                            doUpdateGraph = true;
                        }

                        // A positive pit-in race time adds the negated lap number row with no
                        // value; unlike OnMsgSetLapTimes, this happens whatever the X axis type.
                        if (item.PitInRaceTime.HasValue && item.PitInRaceTime.GetValueOrDefault() > 0 && item.PitInRaceTime.HasValue)
                        {
                            _dataSourceBuilder.AddData(id, -item.LapNumber, argument, null, false);
                            doUpdateGraph = true;
                        }
                    }
                }
            }

            if (doUpdateGraph)
            {
                // Signaler pour rafraichier le graphe.
                Interlocked.Exchange(ref _doAfterProcessLoopAction, 1);
            }
        }
    }
}
