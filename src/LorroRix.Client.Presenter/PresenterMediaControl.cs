using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace LorroRix.Client.Presenter;

public class PresenterMediaControl : PresenterAsyncWpf<IViewMediaControl>, IPresenterMediaControl
{
    private readonly IServiceVideoStream _srvStream;
    private readonly IServiceCarDriver _srvCarDriver;
    private readonly IServiceContextSelector _srvContext;
    private readonly IServiceEventSession _srvEventSession;
    private readonly CrossThreadBindingList<MediaViewModel> _data;
    private readonly object _dataLock = new();
    private SynchronizationContext _syncContext;
    private IList<Car> _cars;

    public PresenterMediaControl(IViewMediaControl view, IServiceVideoStream srvStream, IServiceContextSelector srvCtx, IServiceCarDriver srvCar, IServiceEventSession srvEventSession) : base(view, 1_000)
    {
        _srvStream = srvStream;
        _srvContext = srvCtx;
        _srvCarDriver = srvCar;
        _srvEventSession = srvEventSession;
        _syncContext = SynchronizationContext.Current;
        // The list is built with the context captured on the constructing thread.
        // EnableCollectionSynchronization makes the binding engine lock _dataLock, so every change
        // to _data must hold the same lock.
        _data = new CrossThreadBindingList<MediaViewModel>(asyncMode: false, _syncContext);
        BindingOperations.EnableCollectionSynchronization(_data, _dataLock);
        ProcessActions.Add(WcfMessageConstants.GetVideoStreamUpdatedStatus, OnVideoStreamUpdatedStatusRequests);
        ProcessActions.Add(WcfMessageConstants.GetVideoStreamStatus, OnVideoStreamStatusResults);
        SubscribeMvpMsg(LorroRixMessageConstants.CarChanged, MsgPriority.Major);
        SubscribeMvpMsg(LorroRixMessageConstants.VideoStreamChanged, MsgPriority.Major);
        SubscribeMvpMsg(LorroRixMessageConstants.ScreenDeviceChanged, MsgPriority.Before);
        SubscribeMvpMsg(LorroRixMessageConstants.ScreenUpdated, MsgPriority.After);
        SubscribeMvpMsg(WcfMessageConstants.GetVideoStreamStatus, MsgPriority.After);
        SubscribeMvpMsg(WcfMessageConstants.GetVideoStreamUpdatedStatus, MsgPriority.After);
    }

    public CrossThreadBindingList<MediaViewModel> Data
    {
        get { return _data; }
    }

    public ICommand CmdRefresh
    {
        get
        {
            // A new command is built on every get, and it is disabled while an initialisation is
            // running.
            return new RelayCommand
            (
                execute: ExecuteRefresh,
                canExecute: o => !IsInitializing
            );
        }
    }

    public override void Refresh()
    {
        // The view is closed only when both the remote and the local media permission are missing;
        // either one alone is enough to stay open.
        if (!LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.RemoteViewMediaControlVideoStream) &&
            !LicenseInformation.Instance.GetPermission(LorroRix.StaticData.LorroRixPermissions.LocalViewMediaControlVideoStream))
        {
            CloseView();
            return;
        }

        Refresh(asynchrone: true);
    }

    public void Refresh(bool asynchrone)
    {
        // A refresh asked for while an initialisation is running is dropped rather than queued, so
        // changes that arrive during a load are not reloaded.
        if (IsInitializing) // Initialisation already in progress
            return;

        // On re-initialize
        base.Refresh();

        // On re-create the list used for messages management
        ReInitBlockingCollection();

        if (asynchrone)
            Task.Run(StartInitialize);
        else
            Initialize();
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            // Récupération des messages externes (issu des autres Presenter) d'intérêt pour le Presenter
            switch (message)
            {
            // A change to cars, streams or screen devices can alter the list itself, so it
            // triggers a full reload, including the permission check.
            case LorroRixMessageConstants.CarChanged: // Pour le mailbox
            case LorroRixMessageConstants.VideoStreamChanged:
            case LorroRixMessageConstants.ScreenDeviceChanged:
                Refresh();
                return;

            // on ajoute tous les messages qui nous intérèsse et que l’on aurait pas reçu
            case WcfMessageConstants.GetVideoStreamUpdatedStatus: // Pour le timer service client
            // Status messages are not handled here. They go to the message queue, and the handlers
            // registered in the constructor process them in batches.
            case WcfMessageConstants.GetVideoStreamStatus:
                break;

            default:
                return;
            }

            // Ajout du message à la liste de ceux à traiter
            TryAddToMsQueue(new(message, args));
        }
        catch (Exception e)
        {
            Logger.Warn(GetType().Name + "- OnMvpMsgreceived: " + e.Message);
        }
    }

    protected override void ClearData()
    {
        lock (_dataLock)
            _data?.Clear();
    }

    protected override void LoadData()
    {
        try
        {
            // With no event for the current id, nothing is loaded and the list stays as ClearData
            // left it.
            var evt = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
            if (evt != null)
            {
                //On stock les voitures de l'évènement pour limiter les appels
                _cars = _srvCarDriver.GetAllCars(_srvContext.CurrentEventId, false);
                var lstStreamIds = new List<Guid>();

                // On parcours les flux vidéo, triés par nom
                foreach (var streamInfo in evt
                             .VideoStreams
                             .OrderBy(id => id.VideoStreamName))
                    // Création du MediaViewModel
                {
                    var model = CreateViewModel(streamInfo, null);

                    lock (_dataLock) // Vu qu'il peut être accédé à partir de plusieurs thread, on fait un petit lock
                        _data.Add(model);

                    lstStreamIds.Add(streamInfo.VideoStreamId);
                }

                // Lance la demande pour avoir le statut des enregistrements
                if (!lstStreamIds.IsNullOrEmpty())
                    TryAddToMsQueue(new(WcfMessageConstants.GetVideoStreamUpdatedStatus, new WcfMsgGetVideoStreamUpdatedStatus.Results(lstStreamIds, null)));
            }
        }
        catch (Exception e)
        {
            Logger.Warn(GetType().Name + "- LoadData: " + e.Message);
        }
    }

    protected override void BeginInitializing()
    {
        lock (_dataLock)
            _data?.BeginUpdate();
    }

    protected override void EndInitializing()
    {
        lock (_dataLock)
        {
            _data?.EndUpdate();
            _data?.ResetBindings();
        }
    }

    /// <summary>
    /// Convertion objet serveur en un objet vm
    /// </summary>
    private MediaViewModel CreateViewModel(VideoStream stream, VideoStreamStatusInfo statusInfo)
    {
        // _cars holds the cars loaded once per LoadData, so building each view model needs no
        // service call. A stream with no matching car gets a null car and a null display colour.
        var car = _cars.FirstOrDefault(c => c.CarNumber == stream.CarNumber);
        var localCarColor = _srvCarDriver.GetCarLocalColor(car?.CarNumber);
        // A non-empty local colour for the car number takes precedence over the car's own Color
        // when the display colour is computed.
        var displayCarColor = car != null ? _srvCarDriver.GetDisplayCarColor(car.Id, string.IsNullOrEmpty(localCarColor) ? car.Color : localCarColor, car.Category) : null;

        return new MediaViewModel(stream, car, displayCarColor, statusInfo);
    }

    /// <summary>
    /// Handler de message contenant les requêtes pour le status des videostreams
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>"), SuppressMessage("Major Bug", "S1172:Les paramètres inutilisés doivent être supprimés", Justification = "<En attente>")]
    private void OnVideoStreamUpdatedStatusRequests(List<object> lst)
    {
        if (lst == null)
            return;

        // Gathers the stream ids from every queued status request into one list, so several queued
        // requests cost a single service call. Entries of another type are skipped; with no
        // matching entry the list stays empty.
        var lstIds = lst.OfType<WcfMsgGetVideoStreamUpdatedStatus.Results>().Select(result => result.StreamIds).Aggregate(new List<Guid>(), (array1, array2) =>
        {
            array1.AddRange(array2);
            return array1;
        });

        // Lance la demande pour le status des enregistrements
        _srvStream.AskGetVideoStreamStatus(lstIds.Distinct(), false); // Return: WcfMessageConstants.GetVideoStreamStatus
    }

    /// <summary>
    /// Handler de message contenant les réponses du status des videostreams
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>"), SuppressMessage("Major Bug", "S1172:Les paramètres inutilisés doivent être supprimés", Justification = "<En attente>")]
    private void OnVideoStreamStatusResults(List<object> lst)
    {
        if (lst == null)
            return;

        // Results with a null or empty StatusInfos are dropped before merging. If every result is
        // empty, VMUpdate receives an empty sequence and returns without touching the list.
        var statusInfos = lst.OfType<WcfMsgGetVideoStreamStatus.Results>().Where(result => !result.StatusInfos.IsNullOrEmpty()).Select(result => result.StatusInfos).Aggregate(new List<VideoStreamStatusInfo>(), (list1, list2) =>
        {
            list1.AddRange(list2);
            return list1;
        });

        VMUpdate(statusInfos.Distinct());
    }


    /// <summary>
    /// On mets à jour les status des vidéos fournit dans les paramètres
    /// </summary>
    private void VMUpdate(IEnumerable<VideoStreamStatusInfo> lstStatusInfo)
    {
        if (lstStatusInfo.IsNullOrEmpty())
            return;

        // The whole batch of status changes is wrapped in BeginUpdate/EndUpdate, so the view gets
        // one ResetBindings at the end rather than a notification per stream.
        BeginInitializing();

        try
        {
            foreach (var statusInfo in lstStatusInfo)
            {
                lock (_dataLock) // Vu qu'il peut être accédé à partir de plusieurs thread, on fait un petit lock
                {
                    //Cherche le MediaViewModel qui correspond au status en cour
                    var model = _data.FirstOrDefault(m => m.MediaId == statusInfo.StreamId);
                    model?.SetStatusInfos(statusInfo); // Enregistrement de la nouvelle session pour le VM
                }
            }
        }
        catch (Exception e)
        {
            Logger.Warn(GetType().Name + "- VMUpdate(StatusInfos): " + e.Message);
        }
        finally
        {
            // Runs in finally so that a failing SetStatusInfos still ends the update; otherwise
            // the list would stay in update mode.
            EndInitializing();
        }
    }


    [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>"), SuppressMessage("Major Bug", "S1172:Les paramètres inutilisés doivent être supprimés", Justification = "<En attente>")]
    private void ExecuteRefresh(object args)
    {
        Refresh();
    }

    private void StartInitialize()
    {
        // On commence à charger les datas
        Initialize();
    }
}
