/*
 * Draws the current event's car trajectories and track sectors on a map view and keeps them
 * current from MVP messages. Layout load, track data, context refresh and speed refresh messages
 * all lead to PreparePainting: the event-id overload fetches the event track, sets it on
 * TrackViewModel and, on the view dispatcher, repaints trajectories then sectors; the string
 * overload turns each visible instant-speed curve into a MapTrajectoryViewModel whose points carry
 * speed, distance, GPS coordinates and, in power mode, a power looked up by distance. Other
 * messages pass selection, visibility and highlighted points straight to the view, and errors are
 * logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.Presenter;

public class PresenterTrajectory : PresenterBaseWpf<IViewTrajectory>, IPresenterTrajectory
{
    #region Fields

    private readonly IServiceContextSelector _srvContext;
    private readonly IServiceTrack _srvTrack;
    private readonly IServiceContextSelector _srvCtxSelector;
    private readonly LorroRix.Client.IService.Service.IServiceCalculationPosition _srvCalculPosition;
    private readonly LorroRix.Client.IService.Service.IServiceInstantSpeed _srvInstantSpeed;
    private readonly LorroRix.Client.IService.Service.IServiceDataStream _srvDataStream;

    /// <summary>
    /// Default display state, with trajectory and image map shown and the track drawn in the given
    /// ARGB colour; LoadOptions may later override image map, track, auto-center and rotation, but
    /// not ShowTrajectory or TrackColor.
    /// </summary>
    private TrackViewModel _trackViewModel = new TrackViewModel(false)
    {
        ShowTrajectory = true,
        ShowImageMap = true,
        TrackColor = "#FFFF3747"
    };

    #endregion

    #region Properties

    /// <summary>
    /// Assigning a new model raises PropertyChanged for TrackViewModel; PreparePainting instead
    /// sets Track on the model already held.
    /// </summary>
    public TrackViewModel TrackViewModel
    {
        get => _trackViewModel;
        set
        {
            _trackViewModel = value;
            OnPropertyChanged(nameof(TrackViewModel));
        }
    }

    #endregion


    #region Constructors

    /// <summary>
    /// Stores the services, then subscribes at normal priority to the seven messages that
    /// OnMvpMsgreceived handles.
    /// </summary>
    public PresenterTrajectory(IViewTrajectory aView, IServiceContextSelector srvContext,
        IServiceTrack srvTrack, LorroRix.Client.IService.Service.IServiceCalculationPosition srvCalculPosition,
        LorroRix.Client.IService.Service.IServiceInstantSpeed srvInstantSpeed,
        IServiceContextSelector srvCtxSelector, LorroRix.Client.IService.Service.IServiceDataStream srvDataStream)
        : base(aView)
    {
        _srvContext = srvContext;
        _srvTrack = srvTrack;
        _srvCalculPosition = srvCalculPosition;
        _srvInstantSpeed = srvInstantSpeed;
        _srvCtxSelector = srvCtxSelector;
        _srvDataStream = srvDataStream;

        SubscribeMvpMsg(MvpLabelMsg.AllLayoutLoaded, MsgPriority.Normal);
        SubscribeMvpMsg(ModelMetier.LorroRixClientModel.DataTrack, MsgPriority.Normal);
        SubscribeMvpMsg(ModelMetier.LorroRixClientModel.SrvContextSelectorRefreshed, MsgPriority.Normal);
        SubscribeMvpMsg(MvpMsgType.InstantSpeedRefresh, MsgPriority.Normal);
        SubscribeMvpMsg(MvpMsgType.LaptimeSearch, MsgPriority.Normal);
        SubscribeMvpMsg(MvpMsgType.InstantSpeedChartVisibilityChanged, MsgPriority.Normal);
        SubscribeMvpMsg(MvpMsgType.SelectedPointChanged, MsgPriority.Normal);
    }

    #endregion

    #region Loading / Refresh

    /// <summary>
    /// Applies saved image-map, track, auto-center and rotation settings to the current model; any
    /// other persistence type is ignored and the initializer defaults stay.
    /// </summary>
    public override void LoadOptions(AtomPersistenceData persistenceData)
    {
        if (persistenceData is TrajectoryPersistenceData trajectoryPersistenceData)
        {
            _trackViewModel.ShowImageMap = trajectoryPersistenceData.ShowImageMap;
            _trackViewModel.ShowTrack = trajectoryPersistenceData.ShowTrack;
            _trackViewModel.AutoCenter = trajectoryPersistenceData.AutoCenter;
            _trackViewModel.RotationAngle = trajectoryPersistenceData.RotationAngle;
        }
    }

    /// <summary>
    /// Repaints the current event without power mode, then broadcasts RefreshTrackSector with no
    /// arguments.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        PreparePainting(_srvCtxSelector.CurrentEventId, false);
        SendMvpMsg(StaticData.LabelMvpMsg.RefreshTrackSector, null);
    }

    /// <summary>
    /// Any exception from a handler is caught here and only its message is logged, so a failing
    /// message does not reach the caller.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            switch (message)
            {
                case MvpLabelMsg.AllLayoutLoaded:
                    Refresh();
                    break;

                case ModelMetier.LorroRixClientModel.DataTrack:
                {
                    // Ignores payloads that are not track results or that carry no tracks.
                    if (args is not WcfMsgSetTracks.Results results || results.Tracks.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Repaints at most once: the first track whose ParentId is the current event
                    // triggers painting and ends handling, while tracks of other events change
                    // nothing.
                    var eventId = _srvCtxSelector.CurrentEventId;
                    foreach (var track in results.Tracks)
                    {
                        if (track.ParentId == eventId)
                        {
                            PreparePainting(eventId, false);
                            return;
                        }
                    }
                    break;
                }

                case ModelMetier.LorroRixClientModel.SrvContextSelectorRefreshed:
                {
                    var eventId = _srvCtxSelector.CurrentEventId;
                    PreparePainting(eventId, false);
                    break;
                }

                case MvpMsgType.InstantSpeedRefresh:
                {
                    if (args is not InstantSpeedRefreshArgs refreshArgs)
                    {
                        return;
                    }

                    // Unlike the event-id paths, this builds trajectories on the thread that
                    // delivered the message, without ViewDispatcher, and passes the selected item
                    // so the matching trajectory is flagged IsSelected.
                    PreparePainting(refreshArgs.SelectedItem, refreshArgs.IsPowerModeVisible);
                    break;
                }

                case MvpMsgType.LaptimeSearch:
                    // A non-string argument reaches the view as null.
                    View.SelectTrajectory(args as string);
                    break;

                case MvpMsgType.InstantSpeedChartVisibilityChanged:
                    if (args is not IEnumerable<string> carNames)
                    {
                        return;
                    }

                    View.SetVisibleTrajectory(carNames);
                    break;

                case MvpMsgType.SelectedPointChanged:
                    // A speed point highlights its single GPS coordinate; any other argument,
                    // including null, clears the highlight by passing null.
                    if (args is InstantSpeedValue instantSpeedValue)
                    {
                        View.HighlightGpsPoints(new List<CoordonneeGps> { instantSpeedValue.CoordGps });
                    }
                    else
                    {
                        View.HighlightGpsPoints(null);
                    }

                    break;
            }
        }
        catch (Exception exception)
        {
            Logger.Error("PresenterTrajectory OnMvpMsgreceived Error : " + exception.Message);
        }
    }

    #endregion

    #region Methods

    private void PreparePainting(string selectedCarName, bool isPowerModeVisible)
    {
        try
        {
            // Each trajectory's visibility comes from the car numbers of selected cars marked
            // visible, matched below against each curve's Name.
            var visibleCarNames = _srvInstantSpeed.SelectedInstantSpeedCars.Where(x => x.IsVisible).Select(x => x.CarNumber).ToList();
            // The power lookup list holds the power curves and is built only in power mode.
            // Otherwise it stays null, and every point keeps a power of 0.
            var instantSpeedsPower = isPowerModeVisible
                ? _srvInstantSpeed.InstantSpeeds.Where(x => x.IsVisible && x.DataType == InstantSpeedDataType.Power).ToList()
                : null;

            // One view model per visible curve, whatever its DataType.
            var mapTrajectories = new List<MapTrajectoryViewModel>();
            foreach (var instantSpeed in _srvInstantSpeed.InstantSpeeds.Where(x => x.IsVisible))
            {
                // The power curve for this lap is the first visible power curve with the same
                // CarSessionLap; with none, every point keeps power 0.
                var instantSpeedPower = isPowerModeVisible
                    ? instantSpeedsPower.FirstOrDefault(i => i.CarSessionLap == instantSpeed.CarSessionLap)
                    : null;
                // Power index and value restart for each curve, so points before the first power
                // sample get 0.
                var nextIndexPower = 0;
                var power = 0d;
                var values = new List<TrajectoryValue>();

                foreach (var singleInstantSpeed in instantSpeed.Data)
                {
                    if (instantSpeedPower != null)
                    {
                        // If this point's distance is below the power sample at the current index,
                        // the index steps back until that sample's distance is not above the
                        // point's, so the forward search can resume from there.
                        while (nextIndexPower > 0 && nextIndexPower < instantSpeedPower.Data.Count)
                        {
                            var previousPowerValue = instantSpeedPower.Data[nextIndexPower];
                            if (previousPowerValue.Distance <= singleInstantSpeed.Distance)
                            {
                                break;
                            }

                            nextIndexPower--;
                        }

                        // Advances past every sample at or before this distance, keeping the last
                        // one's value: with power samples at distances 0, 100 and 200 valued 50,
                        // 60 and 70, a point at 150 takes 60 and leaves the index at 2; a next
                        // point at 250 keeps index 2, then takes 70 and ends at 3.
                        FindIndexPower();
                    }

                    values.Add(new TrajectoryValue
                    {
                        CoordGps = singleInstantSpeed.CoordGps,
                        Speed = singleInstantSpeed.Value,
                        Distance = singleInstantSpeed.Distance,
                        Power = power
                    });

                    // The continue ends the iteration before the local function declared below;
                    // FindIndexPower captures nextIndexPower, power and the current point, so its
                    // updates carry over to the next point.
                    continue;

                    void FindIndexPower()
                    {
                        while (nextIndexPower < instantSpeedPower.Data.Count)
                        {
                            var nextPowerValue = instantSpeedPower.Data[nextIndexPower];
                            if (nextPowerValue.Distance > singleInstantSpeed.Distance)
                            {
                                break;
                            }

                            power = nextPowerValue.Value;
                            nextIndexPower++;
                        }
                    }
                }

                var car = new MapTrajectoryViewModel
                {
                    Name = instantSpeed.Name,
                    CarSessionLap = instantSpeed.CarSessionLap,
                    Color = instantSpeed.CarColor,
                    IsVisible = visibleCarNames.Contains(instantSpeed.Name),
                    IsSelected = instantSpeed.Name == selectedCarName,
                    Values = values
                };
                mapTrajectories.Add(car);
            }

            // The power-mode thresholds go to the view with the trajectories; they are 0 when no
            // FE stream config is loaded.
            GetPowerMode(out var standard, out var attack, out var fanBoost);

            View.AddTrajectories(mapTrajectories, standard, attack, fanBoost);
        }
        catch (Exception e)
        {
            Logger.Error("PresenterTrajectory PreparePainting Error : " + e.Message);
        }
    }

    private void PreparePainting(long eventId, bool isPowerModeVisible)
    {
        try
        {
            // With no track for the event, only the trajectories are repainted and the model keeps
            // its previous Track.
            var eventTrack = _srvTrack.GetEventTrack(eventId);
            if (eventTrack != null)
            {
                // Runs synchronously on the view's dispatcher; Track is set first because
                // PrepareSectors reads TrackViewModel.Track, and the GPS request for the track id
                // goes out before painting.
                View.ViewDispatcher.Invoke(() =>
                {
                    // The sectors drawn are those of the fetched track.
                    TrackViewModel.Track = eventTrack;
                    _srvDataStream.AskCarGpsCoordinates(eventTrack.TrackId);
                    PreparePainting(string.Empty, isPowerModeVisible);
                    PrepareSectors();
                });
            }
            else
            {
                View.ViewDispatcher.Invoke(() => PreparePainting(string.Empty, isPowerModeVisible));
            }
        }
        catch (Exception ex)
        {
            Logger.Error("PresenterTrajectory PreparePainting Error : " + ex.Message);
        }
    }

    private void PrepareSectors()
    {
        // Null-conditional reads let a missing model or track end here, the same as an empty
        // section list.
        var sectorViewModels = TrackViewModel?.Track?.TrackSections;
        if (sectorViewModels.IsNullOrEmpty())
        {
            return;
        }

        var sectorMapItems = TrackViewModel.CreateSectorMapItems(sectorViewModels);
        View.AddSectors(sectorMapItems);
    }

    /// <summary>
    /// The out values start at 0, so callers get zeros when the config is absent, is not an FE
    /// config, or throws before a value is read.
    /// </summary>
    private void GetPowerMode(out double standardValue, out double attackValue, out double fanBoostValue)
    {
        standardValue = 0;
        attackValue = 0;
        fanBoostValue = 0;

        try
        {
            if (_srvDataStream.CurrentDeserializedDataStreamConfig is IDataStreamFE deserializedDataStreamConfig)
            {
                standardValue = deserializedDataStreamConfig.PowerModeStandard;
                attackValue = deserializedDataStreamConfig.PowerModeAttack;
                fanBoostValue = deserializedDataStreamConfig.PowerModeFanboost;
            }
        }
        catch (Exception e)
        {
            Logger.Error("PresenterInstantSpeed GetPowerMode Error : " + e.Message);
        }
    }

    #endregion
}
