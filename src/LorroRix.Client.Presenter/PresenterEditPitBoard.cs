/*
 * Drives a WPF editor for pit board presets: it loads the preset list from IServicePitBoard, shows
 * the selected preset and element to the view, and turns relay commands into local edits or into
 * save and delete requests. Requests go out through the service, and their results come back as
 * broker messages in OnMvpMsgreceived. That handler merges returned presets into Data, removes
 * deleted ones, and clears IsWorking and HasChanges for the instance that made the request. Only
 * the selected element's PropertyChanged is watched; any change to it sets HasChanges and rebuilds
 * the preview through UpdateChildClients. Collection and selection changes run on the view
 * dispatcher, and server merges run through m_DoUpdateWork, whose IsUpdating flag makes
 * HasPropertiesChanged ignore notifications.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Editors;
using Atom.Media;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter;

public class PresenterEditPitBoard
    : PresenterBaseWpf<IViewEditPitBoard>, IPresenterEditPitBoard
{
    /// <summary>
    /// Source of preset data, lap preset slots, pit board size and preview rendering; every save,
    /// delete and reload goes through it.
    /// </summary>
    private readonly IServicePitBoard m_SrvPitBoard;
    /// <summary>
    /// Only its InstanceId is read, to tell results of this client's own requests apart from
    /// results of requests made by other clients.
    /// </summary>
    private readonly IServiceRpcClient m_SrvRpcClient;
    /// <summary>
    /// Wraps server-driven merges; HasPropertiesChanged checks its IsUpdating flag so that those
    /// merges do not mark the preset as changed.
    /// </summary>
    private readonly DoUpdateWork m_DoUpdateWork = new();

    public PresenterEditPitBoard(
        IViewEditPitBoard view,
        IServicePitBoard srvPitBoard,
        IServiceRpcClient srvClient
    )
        : base(view)
    {
        m_SrvPitBoard = srvPitBoard;
        m_SrvRpcClient = srvClient;
        // Data is created here, before any message is handled, because the load and merge paths
        // write to it through Data?.
        m_Data = new ObservableCollection<PitBoardPresetViewModel>();
        // Computes the preview size from the service's pit board size at once, so PreviewWidth and
        // PreviewHeight hold a value from construction on.
        UpdateSize();

        // Server results arrive through these messages. A result of a preset save comes as
        // SetPitBoardPresetsResults and a result of a delete comes as
        // DeletePitBoardPresetsResults, and both are handled in OnMvpMsgreceived.
        SubscribeMvpMsg(MsgBroker.AllPitBoardPresetsSet, MsgPriority.Before);
        SubscribeMvpMsg(MsgBroker.SetPitBoardPresetsResults, MsgPriority.Before);
        SubscribeMvpMsg(MsgBroker.DeletePitBoardPresetsResults, MsgPriority.Before);
        // UpdateData and ClientConfigChanged are handled at Normal priority; the first reloads the
        // whole list and the second can resize the preview.
        SubscribeMvpMsg(MsgBroker.UpdateData, MsgPriority.Normal);
        SubscribeMvpMsg(MsgBroker.ClientConfigChanged, MsgPriority.Normal);
    }

    #region Private Fields

    /// <summary>
    /// Guards only the m_Data reference in the Data accessors, not the contents of the collection.
    /// </summary>
    private readonly object m_LockData = new();
    /// <summary>
    /// Set by element edits, additions and deletions; cleared by this instance's own save or delete
    /// result and by CreatePreset; read by the command predicates.
    /// </summary>
    private bool m_HasChanges;
    private PitBoardPresetViewModel? m_CurrentPreset;
    private PitBoardPresetElementViewModel? m_CurrentElement;
    /// <summary>
    /// Kept in step with m_CurrentElement: each setter assigns the other, and their equality checks
    /// end the round trip.
    /// </summary>
    private Guid? m_SelectedItemId;
    private ObservableCollection<PitBoardPresetViewModel>? m_Data;
    private string? m_CurrentSelectedProperty;
    private ICommand? m_CmdSave;
    private ICommand? m_CmdCancel;
    private ICommand? m_CmdCreatePreset;
    private ICommand? m_CmdDuplicatePreset;
    private ICommand? m_CmdDeletePreset;
    private ICommand? m_CmdAddText;
    private ICommand? m_CmdAddImage;
    private ICommand? m_CmdAddFixedField;
    private ICommand? m_CmdDuplicateElement;
    private ICommand? m_CmdDeleteElement;
    private ICommand? m_CmdBringForward;
    private ICommand? m_CmdSendBackward;
    /// <summary>
    /// Set by TryToSave when a lap preset slot in the service was changed, so that the next save
    /// result broadcasts UpdateData; LoadPitBoardPresets() clears it.
    /// </summary>
    private bool m_UpdateAtlasClient;
    private int m_PreviewWidth;
    private int m_PreviewHeight;
    /// <summary>
    /// Unscaled pit board size, stored by UpdateSize.
    /// </summary>
    private int m_MasterWidth;
    private int m_MasterHeight;

    #endregion

    #region Public Properties

    public Guid? SelectedItemId
    {
        get => m_SelectedItemId;
        set
        {
            if (m_SelectedItemId != value)
            {
                m_SelectedItemId = value;
                OnPropertyChanged(nameof(SelectedItemId));
                // Picks the element of the current preset with this Id. If none matches,
                // CurrentElement becomes null, and that setter then sets this Id back to null.
                if (m_CurrentPreset?.Content is not null)
                {
                    CurrentElement = m_CurrentPreset.Content.FirstOrDefault(IsMatchingCurrentItem);
                }
            }
        }
    }

    /// <summary>
    /// The four position and size properties read and write the selected element directly and
    /// return 0 when nothing is selected; a set with no selection is ignored.
    /// </summary>
    public int SelectedItemLeft
    {
        get => CurrentElement?.Left ?? 0;
        set
        {
            if (CurrentElement is not null && CurrentElement.Left != value)
            {
                CurrentElement.Left = value;
                OnPropertyChanged(nameof(SelectedItemLeft));
            }
        }
    }

    public int SelectedItemTop
    {
        get => CurrentElement?.Top ?? 0;
        set
        {
            if (CurrentElement is not null && CurrentElement.Top != value)
            {
                CurrentElement.Top = value;
                OnPropertyChanged(nameof(SelectedItemTop));
            }
        }
    }

    public int SelectedItemWidth
    {
        get => CurrentElement?.Width ?? 0;
        set
        {
            if (CurrentElement is not null && CurrentElement.Width != value)
            {
                CurrentElement.Width = value;
                OnPropertyChanged(nameof(SelectedItemWidth));
            }
        }
    }

    public int SelectedItemHeight
    {
        get => CurrentElement?.Height ?? 0;
        set
        {
            if (CurrentElement is not null && CurrentElement.Height != value)
            {
                CurrentElement.Height = value;
                OnPropertyChanged(nameof(SelectedItemHeight));
            }
        }
    }

    public bool HasChanges
    {
        get => m_HasChanges;
        set
        {
            if (m_HasChanges != value)
            {
                m_HasChanges = value;
                OnPropertyChanged(nameof(HasChanges));
            }
        }
    }

    public PitBoardPresetViewModel? CurrentPreset
    {
        get => m_CurrentPreset;
        set
        {
            if (m_CurrentPreset != value)
            {
                // With unsaved edits, the answer to this prompt goes to
                // OnMessageConfirmAfterChangePreset: yes saves through TryToSave, no calls
                // CreatePreset.
                if (m_CurrentPreset is not null && m_HasChanges == true)
                {
                    View.ShowConfirmationMessage(
                        "Des changements non sauvegardés ont été apportés à ce preset.\r\nVoulez-vous les sauver avant de passer à ce preset?",
                        OnMessageConfirmAfterChangePreset
                    );
                }

                m_CurrentPreset = value;
                OnPropertyChanged(nameof(CurrentPreset));
                // Each switch of preset redraws the preview from the new preset's content.
                UpdateChildClients();
            }
        }
    }

    public PitBoardPresetElementViewModel? CurrentElement
    {
        get => m_CurrentElement;
        set
        {
            if (m_CurrentElement != value)
            {
                // Unhooks the old element before it is replaced, so edits to an element that is no
                // longer selected do not set HasChanges.
                RevokePropertyChangedWatching();
                m_CurrentElement = value;
                if (m_CurrentElement is not null)
                {
                    WatchForPropertyChanged();
                    // An element with Text that is not a fixed field is handled as a text element.
                    // An image or fixed-field element is not.
                    var fixedField = m_CurrentElement.IsFixedField;
                    var inScreen = m_CurrentElement.Text is not null && !fixedField;
                    // These calls change the Browsable attribute on the type, not on the instance.
                    // The property grid then shows image and fixed-field properties only for
                    // non-text elements, TextAlign only for text elements, Text only for fixed
                    // fields, and transparency only for elements that are neither text nor fixed
                    // field.
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.Image), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.ImageName), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.IsTransparencySupported), !inScreen && !fixedField);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.ImageWidth), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.ImageHeight), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.ImageOriginalWidth), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.ImageOriginalHeight), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.FixedField), !inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.TextAlign), inScreen);
                    PropertyTools.SetBrowsableAttributeProperty(typeof(PitBoardPresetElementViewModel), nameof(PitBoardPresetElementViewModel.Text), fixedField);
                }
                // The four SelectedItem properties read through CurrentElement, so they are raised
                // here to refresh their bindings.
                OnPropertyChanged(nameof(CurrentElement));
                OnPropertyChanged(nameof(SelectedItemTop));
                OnPropertyChanged(nameof(SelectedItemLeft));
                OnPropertyChanged(nameof(SelectedItemWidth));
                OnPropertyChanged(nameof(SelectedItemHeight));

                //when select item for preview
                SelectedItemId = m_CurrentElement?.Id;
            }
        }
    }

    public ObservableCollection<PitBoardPresetViewModel>? Data
    {
        get
        {
            lock (m_LockData)
            {
                return m_Data;
            }
        }
        set
        {
            lock (m_LockData)
            {
                m_Data = value;
            }

            OnPropertyChanged(nameof(Data));
        }
    }

    public string? CurrentSelectedProperty
    {
        get => m_CurrentSelectedProperty;
        set
        {
            if (m_CurrentSelectedProperty != value)
            {
                m_CurrentSelectedProperty = value;
                OnPropertyChanged(nameof(CurrentSelectedProperty));
            }
        }
    }

    public int PreviewWidth
    {
        get => m_PreviewWidth;
        set
        {
            if (m_PreviewWidth != value)
            {
                m_PreviewWidth = value;
                OnPropertyChanged(nameof(PreviewWidth));
            }
        }
    }

    public int PreviewHeight
    {
        get => m_PreviewHeight;
        set
        {
            if (m_PreviewHeight != value)
            {
                m_PreviewHeight = value;
                OnPropertyChanged(nameof(PreviewHeight));
            }
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each command is created on first read and then reused. Save and Cancel need unsaved changes,
    /// preset-level commands need none, element commands need a selection, and no command runs
    /// while IsWorking is set.
    /// </summary>
    public ICommand CmdSave => m_CmdSave ??= new RelayCommand(OnSave, CanSave);
    public ICommand CmdCancel => m_CmdCancel ??= new RelayCommand(OnCancel, CanCancel);
    public ICommand CmdCreatePreset => m_CmdCreatePreset ??= new RelayCommand(CreatePreset, CanCreatePreset);
    public ICommand CmdDuplicatePreset => m_CmdDuplicatePreset ??= new RelayCommand(DuplicatePreset, CanDuplicatePreset);
    public ICommand CmdDeletePreset => m_CmdDeletePreset ??= new RelayCommand(DeletePreset, CanDeletePreset);
    public ICommand CmdAddText => m_CmdAddText ??= new RelayCommand(AddText, CanAddText);
    public ICommand CmdAddImage => m_CmdAddImage ??= new RelayCommand(AddImage, CanAddImage);
    public ICommand CmdAddFixedField => m_CmdAddFixedField ??= new RelayCommand(AddFixedField, CanAddFixedField);
    public ICommand CmdDuplicateElement => m_CmdDuplicateElement ??= new RelayCommand(DuplicateElement, CanDuplicateElement);
    public ICommand CmdDeleteElement => m_CmdDeleteElement ??= new RelayCommand(DeleteElement, CanDeleteElement);
    public ICommand CmdBringForward => m_CmdBringForward ??= new RelayCommand(BringForwardElement, CanBringForwardElement);
    public ICommand CmdSendBackward => m_CmdSendBackward ??= new RelayCommand(SendBackwardElement, CanSendBackwardElement);

    #endregion

    #region Override from PresenterBaseWpf

    /// <summary>
    /// Unhooks the selected element, then asks for all presets; the answer arrives as
    /// AllPitBoardPresetsSet and reloads Data.
    /// </summary>
    public override void Refresh()
    {
        RevokePropertyChangedWatching();
        m_SrvPitBoard.AskAllPresets();
    }

    /// <summary>
    /// Every case runs inside one try block, so a failure in any handler is logged as a warning and
    /// that message is dropped.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object? args)
    {
        try
        {
            switch (message)
            {
                case MsgBroker.AllPitBoardPresetsSet:
                case MsgBroker.UpdateData:
                    LoadPitBoardPresets();
                    break;
                // Only a config change that reports PitBoardHasChanged resizes the preview; other
                // ClientConfigChanged messages match no case and do nothing.
                case MsgBroker.ClientConfigChanged when args is LorroRixClientConfigArg { PitBoardHasChanged: true }:
                {
                    UpdateSize();
                    break;
                }
                case MsgBroker.SetPitBoardPresetsResults:
                    if (args is WcfMsgSetPitBoardPresets.Results resultsSetPresets)
                    {
                        // The flags are cleared only for a result of this instance's own request
                        // made while IsWorking; results of other clients' requests still have
                        // their presets merged below.
                        if (resultsSetPresets.InstanceId == m_SrvRpcClient.InstanceId && IsWorking)
                        {
                            HasChanges = false;
                            IsWorking = false;
                            // new long[1] holds a single 0, so this removes the first preset in
                            // Data with Id 0, the unsaved local one, before the saved copy
                            // returned in Presets is merged in.
                            PurgeDeletedPresets(new long[1]);
                        }

                        // Set by TryToSave when a lap slot moved; the broadcast UpdateData makes
                        // every subscriber reload, this presenter included.
                        if (m_UpdateAtlasClient)
                        {
                            SendMvpMsg(MsgBroker.UpdateData);
                        }

                        // Returned presets are merged by Id: known ones are updated in place and
                        // new ones are added.
                        if (resultsSetPresets.Presets is not null)
                        {
                            LoadPitBoardPresets(resultsSetPresets.Presets);
                        }
                    }
                    break;
                case MsgBroker.DeletePitBoardPresetsResults:
                    if (args is WcfMsgDeletePitBoardPresets.Results resultsDeletePresets)
                    {
                        // As for saves, only this instance's own pending request clears its flags,
                        // while removal of the deleted Ids applies to every client.
                        if (resultsDeletePresets.InstanceId == m_SrvRpcClient.InstanceId && IsWorking)
                        {
                            HasChanges = false;
                            IsWorking = false;
                        }

                        if (resultsDeletePresets.PresetIds is not null)
                        {
                            PurgeDeletedPresets(resultsDeletePresets.PresetIds);
                        }
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(GetType().Name + ": " + ex.Message);
        }
    }

    public override void CloseView()
    {
        // The confirmation callback may set this flag. The close is stopped only when the answer
        // was yes and TryToSave returned false, as it does on a validation failure.
        bool cancelCloseView = false;
        if (HasChanges)
        {
            View.ShowConfirmationMessage("Des changements non sauvegardés ont été apportés\r\nVoulez-vous les sauver avant de fermer la fenêtre?",
                result =>
                {
                    if (result)
                    {
                        cancelCloseView = !TryToSave();
                    }
                    else
                    {
                        // No discards the edits by reloading every preset from the service.
                        LoadPitBoardPresets();
                    }
                })
            ;
        }
        if (cancelCloseView)
        {
            return;
        }

        // Unhooks the selected element before the base class closes the view.
        RevokePropertyChangedWatching();
        base.CloseView();
    }

    #endregion

    #region Implements from IPresenterEditPitBoard

    /// <summary>
    /// Lets the view run the same name checks a save uses, with the same warning messages.
    /// </summary>
    public bool ViewAskValidatePreset()
    {
        return ValidatePreset();
    }

    #endregion

    #region Private Method

    private void LoadPitBoardPresets()
    {
        try
        {
            // A full reload clears the flag, so a later save result does not broadcast UpdateData
            // unless TryToSave sets it again.
            m_UpdateAtlasClient = false;
            var data = m_SrvPitBoard.GetAllPresetViewModels();
            if (data is not null)
            {
                // Data is fetched on the calling thread; the collection is then rebuilt on the
                // view dispatcher.
                View.ViewDispatcher.InvokeAsync(() =>
                {
                    Data?.Clear();
                    // Presets are listed by name. The selection goes to the master view if one
                    // exists, else to the first preset in the order the service returned, not the
                    // sorted order, or to null for an empty list.
                    foreach (var pres in data.OrderBy(static pres => pres.Name))
                    {
                        Data?.Add(pres);
                    }

                    CurrentPreset = data.FirstOrDefault(s => s.IsMasterView)
                               ?? data.FirstOrDefault();
                });
            }
        }
        catch (Exception ex)
        {
            Logger.Error("LoadPitBoardPresets: " + ex.Message);
        }
    }

    private void UpdateSize()
    {
        // The preview is the pit board size times a whole scale that fits it to about 320 by 360.
        // For 64 by 32, scaleX is round(5) = 5 and scaleY is round(11.25) = 11, so the scale is 5
        // and the preview is 320 by 160.
        var size = m_SrvPitBoard.PitBoardSize;
        var screenWidth = size.Width;
        var screenHeight = size.Height;
        m_MasterWidth = screenWidth;
        m_MasterHeight = screenHeight;
        // Math.Round rounds halves to even here, so a width of 128 gives 2.5 and then 2. A board
        // 640 or more wide gives 0, which, like a scale of 1, leaves the size unscaled.
        var scaleX = (int)Math.Round(320d / screenWidth);
        var scaleY = (int)Math.Round(360d / screenHeight);
        var finalScale = Math.Min(scaleX, scaleY);
        if (finalScale > 1)
        {
            screenWidth *= finalScale;
            screenHeight *= finalScale;
        }
        PreviewWidth = screenWidth;
        PreviewHeight = screenHeight;
    }

    private void LoadPitBoardPresets(PitBoardPreset[]? data)
    {
        if (data is null)
        {
            return;
        }

        try
        {
            // Runs through m_DoUpdateWork, whose IsUpdating flag HasPropertiesChanged checks, so
            // property notifications raised by CopyValueFrom here are ignored while that flag is
            // set.
            m_DoUpdateWork.DoWorkIfNotUpdating(() =>
            {
                foreach (var addPreset in data)
                {
                    // Presets match by Id. A preset missing from Data is built as a new view model
                    // by the service; any other is overwritten in place, so bindings keep the same
                    // object.
                    var currentPresetUpdated = Data?.FirstOrDefault(p => p.Id == addPreset.Id);
                    if (currentPresetUpdated is null)
                    {
                        //ajoute le preset
                        Data?.Add(m_SrvPitBoard.GetPresetViewModel(addPreset));
                    }
                    else
                    {
                        currentPresetUpdated.CopyValueFrom(addPreset);
                    }
                }

                // A preset is selected here only when none is selected yet, with the master view
                // first, then the first preset.
                if (CurrentPreset is null)
                {
                    CurrentPreset = Data?.FirstOrDefault(s => s.IsMasterView)
                               ?? Data?.FirstOrDefault();
                }
            });
        }
        catch (Exception ex)
        {
            Logger.Error("ImportPresets: " + ex.Message);
        }
    }

    private void PurgeDeletedPresets(long[]? presetIds)
    {
        if (presetIds is null)
        {
            return;
        }

        try
        {
            m_DoUpdateWork.DoWorkIfNotUpdating(() =>
            {
                foreach (var preId in presetIds)
                {
                    // Ids with no matching preset in Data are skipped.
                    var currentPresetUpdated = Data?.FirstOrDefault(p => p.Id == preId);
                    if (currentPresetUpdated is not null)
                    {
                        Data?.Remove(currentPresetUpdated);
                    }
                }
            });
        }
        catch (Exception ex)
        {
            Logger.Error("PurgeDeletedPresets: " + ex.Message);
        }
    }

    private void UpdateChildClients()
    {
        // The whole preview is rebuilt from the current preset's content on each call; with no
        // preset, null content is passed to the service.
        View.SetPreview(m_SrvPitBoard.GetImageRendererFromPresetContent(CurrentPreset?.Content));
    }

    /// <summary>
    /// permet de créer un événement sur les propriétés du preset
    /// </summary>
    private void WatchForPropertyChanged()
    {
        if (m_CurrentElement is not null)
        {
            // Added only in the CurrentElement setter, right after the previous element was
            // unhooked.
            m_CurrentElement.PropertyChanged += HasPropertiesChanged;
        }
    }

    /// <summary>
    /// Révoque la création d'un événement sur les propriétés du preset
    /// </summary>
    private void RevokePropertyChangedWatching()
    {
        if (m_CurrentElement is not null)
        {
            // Removing a handler that is not attached does nothing, so this can run more than
            // once, as Refresh and CloseView do.
            m_CurrentElement.PropertyChanged -= HasPropertiesChanged;
        }
    }

    private void HasPropertiesChanged(object? sender, PropertyChangedEventArgs e)
    {
        //on ne veut pas entendre les propriétés de notifs si nous sommes l'auteur en train de modifier les valeurs
        if (m_DoUpdateWork.IsUpdating)
        {
            return;
        }

        // Any property change of the selected element marks the preset as changed and redraws the
        // preview; other elements are not watched.
        HasChanges = true;
        UpdateChildClients();
    }

    private bool TryToSave()
    {
        try
        {
            // With no unsaved changes nothing is sent, and the call still returns true.
            if (m_HasChanges)
            {
                if (!ValidatePreset())
                {
                    return false;
                }
                //event HasChanges to false is done after execution of the command
                IsWorking = true;
                // IsWorking stays set until this instance's SetPitBoardPresetsResults arrives, or
                // is cleared below on an exception.
                var preset = m_SrvPitBoard.GetPresetFromViewModel(m_CurrentPreset);
                m_UpdateAtlasClient = false;
                // Lap slots are updated only for presets that already have an Id, since a new
                // preset still has Id 0. For each of the three slots, a flagged preset takes the
                // slot, and an unflagged preset that holds the slot sets it to 0. For example, a
                // preset with Id 7 that drops IsLastLapPreset while LastLapPitPoardPreset is 7
                // sets it to 0 and sets m_UpdateAtlasClient.
                if (m_CurrentPreset!.Id > 0L)
                {
                    if (m_CurrentPreset.IsSecondToLastLapPreset && m_SrvPitBoard.SecondToLastLapPitPoardPreset != m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.SecondToLastLapPitPoardPreset = m_CurrentPreset.Id;
                        m_UpdateAtlasClient = true;
                    }
                    else if (!m_CurrentPreset.IsSecondToLastLapPreset && m_SrvPitBoard.SecondToLastLapPitPoardPreset == m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.SecondToLastLapPitPoardPreset = 0L;
                        m_UpdateAtlasClient = true;
                    }

                    if (m_CurrentPreset.IsLastLapPreset && m_SrvPitBoard.LastLapPitPoardPreset != m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.LastLapPitPoardPreset = m_CurrentPreset.Id;
                        m_UpdateAtlasClient = true;
                    }
                    else if (!m_CurrentPreset.IsLastLapPreset && m_SrvPitBoard.LastLapPitPoardPreset == m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.LastLapPitPoardPreset = 0L;
                        m_UpdateAtlasClient = true;
                    }

                    if (m_CurrentPreset.IsOtherLapsPreset && m_SrvPitBoard.OtherLapsPitPoardPreset != m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.OtherLapsPitPoardPreset = m_CurrentPreset.Id;
                        m_UpdateAtlasClient = true;
                    }
                    else if (!m_CurrentPreset.IsOtherLapsPreset && m_SrvPitBoard.OtherLapsPitPoardPreset == m_CurrentPreset.Id)
                    {
                        m_SrvPitBoard.OtherLapsPitPoardPreset = 0L;
                        m_UpdateAtlasClient = true;
                    }
                }

                // Only the current preset is sent. The selection is cleared afterwards, which also
                // unhooks the selected element.
                m_SrvPitBoard.AskSetPresets(new List<PitBoardPreset>() { preset });
                CurrentSelectedProperty = string.Empty;
                CurrentElement = null;
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.Error("TryToSave: " + e.Message);
            IsWorking = false;
            return false;
        }
    }


    private void CreatePreset()
    {
        // Clears HasChanges first, so the later CurrentPreset switch raises no save prompt;
        // nothing else happens when no preset is selected.
        HasChanges = false;
        if (m_CurrentPreset is not null)
        {
            RevokePropertyChangedWatching();
            // The Id is captured now, so the dispatched delegate looks up the preset that was
            // current when CreatePreset was called.
            var id = m_CurrentPreset.Id;
            View.ViewDispatcher.InvokeAsync(() =>
            {
                CurrentElement = null;
                // The source is the master view if there is one, else the preset that was current,
                // else an empty view model.
                var source = Data?.FirstOrDefault(s => s.IsMasterView)
                          ?? Data?.FirstOrDefault(s => s.Id == id)
                          ?? new PitBoardPresetViewModel { IsMasterView = (Data is null || Data.Count == 0) };
                // A new view model is filled from the source's stored form, and then Id 0 and an
                // empty name make it a new, unsaved preset. It is the master view only when the
                // list is empty.
                var viewModel = new PitBoardPresetViewModel { IsMasterView = (Data is null || Data.Count == 0) };
                viewModel.CopyValueFrom(m_SrvPitBoard.GetPresetFromViewModel(source));
                viewModel.Name = "";
                viewModel.Id = 0;
                InitializeNewPreset(viewModel);
            });
        }
    }

    /// <summary>
    /// Adds a blank preset with a placeholder name and copies no content.
    /// </summary>
    private void AddNewCustomPresetFromMasterView()
    {
        var preset = new PitBoardPresetViewModel
        {
            Name = "Nom de l'affichage",
        };
        InitializeNewPreset(preset);
    }

    private void DuplicatePreset()
    {
        try
        {
            if (m_CurrentPreset is null)
            {
                return;
            }

            // Copied through its stored form with a " Duplicate" suffix on the name. Id 0 marks
            // the copy as unsaved, and ValidatePreset rejects it on save if that name is already
            // taken.
            var preset = new PitBoardPresetViewModel();
            preset.CopyValueFrom(m_SrvPitBoard.GetPresetFromViewModel(m_CurrentPreset));
            preset.Name = m_CurrentPreset.Name + " Duplicate";
            preset.Id = 0;
            InitializeNewPreset(preset);
        }
        catch (Exception ex)
        {
            Logger.Error("DuplicatePreset: " + ex.Message);
            IsWorking = false;
        }
    }
    
    /// <summary>
    /// Adds the preset to Data and selects it on the view dispatcher; nothing is sent to the server
    /// until a save.
    /// </summary>
    private void InitializeNewPreset(PitBoardPresetViewModel preset)
    {
        View.ViewDispatcher.InvokeAsync(() =>
       {
           Data?.Add(preset);
           CurrentPreset = preset;
       });
    }

    private void DeletePreset()
    {
        try
        {
            if (m_CurrentPreset is null)
            {
                return;
            }

            bool validate = false;
            // The callback writes validate, and validate is read as soon as the call returns; the
            // delete is requested only when it is true by then.
            View.ShowConfirmationMessage("Voulez-vous vraiment supprimer cet affichage?",
                    result => validate = result);

            if (validate)
            {
                var presetId = m_CurrentPreset.Id;
                // IsWorking is cleared by this instance's DeletePitBoardPresetsResults, and the
                // preset leaves Data when that result lists its Id.
                IsWorking = true;
                m_SrvPitBoard.AskDeletePresets(new List<long> { presetId });
            }
        }
        catch (Exception ex)
        {
            Logger.Error("DeletePreset: " + ex.Message);
            IsWorking = false;
        }
    }

    private void AddText()
    {        if (m_CurrentPreset is null)
        {
            return;
        }

        // Text elements start at 40 by 15 with placeholder text; a non-null Text is what makes
        // CurrentElement treat them as text elements.
        var element = new PitBoardPresetElementViewModel
        {
            Text = "Entrez votre texte",
            Width = 40,
            Height = 15,
        };
        AddElement(element);
    }

    private void AddImage()
    {        if (m_CurrentPreset is null)
        {
            return;
        }

        // Image elements start at 20 by 20 with no Text.
        var element = new PitBoardPresetElementViewModel
        {
            Width = 20,
            Height = 20,
        };
        AddElement(element);
    }

    private void AddFixedField()
    {        if (m_CurrentPreset is null)
        {
            return;
        }
        // FixedField starts at its default value, with the same 40 by 15 size as a text element.
        var element = new PitBoardPresetElementViewModel
        {
            FixedField = default(FixedField),
            Width = 40,
            Height = 15,
        };
        AddElement(element);
    }

    private void DuplicateElement()
    {
        try
        {
            if (m_CurrentPreset is null || CurrentElement is null)
            {
                return;
            }

            var element = new PitBoardPresetElementViewModel();
            // The element is copied through its stored form. Giving it a new Id and moving it to
            // the top-left corner keeps the copy from matching the original by Id.
            element.CopyValueFrom(m_SrvPitBoard.GetPresetItemsFromViewModel(new[] { CurrentElement }).First());
            element.Id = Guid.NewGuid();
            element.Top = 0;
            element.Left = 0;
            AddElement(element);
        }
        catch (Exception ex)
        {
            Logger.Error("DuplicatePreset: " + ex.Message);
        }
    }

    private void AddElement(PitBoardPresetElementViewModel element)
    {
        // Runs on the view dispatcher: the new element is inserted at index 0 of Content,
        // selected, drawn, and counted as a change.
        View.ViewDispatcher.InvokeAsync(() =>
        {
            m_CurrentPreset?.Content.Insert(0, element);
            CurrentElement = element;
            UpdateChildClients();
            HasChanges = true;
        });
    }

    private void DeleteElement()
    {
        try
        {
            if (m_CurrentPreset is null || CurrentElement is null)
            {
                return;
            }

            bool validate = false;
            // As in DeletePreset, the element is removed only when the callback has set validate
            // to true by the time the call returns.
            View.ShowConfirmationMessage("Voulez-vous vraiment supprimer cet élément?",
                    result => validate = result);

            if (validate)
            {
                m_CurrentPreset.Content.Remove(CurrentElement);
                // Clearing the selection unhooks the removed element and refreshes the Left, Top,
                // Width and Height bindings.
                CurrentElement = null;
                UpdateChildClients();
                HasChanges = true;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("DeleteElement: " + ex.Message);
        }
    }


    private void BringForwardElement()
    {
        try
        {
            if (m_CurrentPreset is null || CurrentElement is null)
            {
                return;
            }

            // Only ZOrder values change, not the element's place in Content, so the preview is
            // redrawn to show the new order.
            ChangeElementOrder(CurrentElement, true);
            UpdateChildClients();
        }
        catch (Exception ex)
        {
            Logger.Error("SetElementOrder: " + ex.Message);
        }
    }
    private void SendBackwardElement()
    {
        try
        {
            if (m_CurrentPreset is null || CurrentElement is null)
            {
                return;
            }

            ChangeElementOrder(CurrentElement, false);
            UpdateChildClients();
        }
        catch (Exception ex)
        {
            Logger.Error("SetElementOrder: " + ex.Message);
        }
    }
    /// <summary>
    /// Renumbers every element from 0 in its current ZOrder order, putting the moved one first when
    /// bringForward is true and last otherwise. For A=0, B=1, C=2, moving C with true gives C=0,
    /// A=1, B=2, and moving A with false gives B=0, C=1, A=2.
    /// </summary>
    private void ChangeElementOrder(PitBoardPresetElementViewModel element, bool bringForward)
    {
        int i = 0;
        if (bringForward)
        {
            element.ZOrder = i++;
        }
        if (!m_CurrentPreset!.Content.IsNullOrEmpty())
        {
            foreach (var item in m_CurrentPreset.Content.OrderBy(static e => e.ZOrder))
            {
                if (item.Id != element.Id)
                {
                    item.ZOrder = i++;
                }
            }
        }
        if (!bringForward)
        {
            element.ZOrder = i++;
        }
    }

    private bool ValidatePreset()
    {
        if (m_CurrentPreset is null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(m_CurrentPreset.Name))
        {
            View.DisplayMessage("Erreur de validation", "Le nom du preset ne peux pas être vide.", ViewMessageType.Warning);
            return false;
        }
        // Names must be non-empty and, ignoring case, differ from those of the service's presets
        // with another Id; for a new preset with Id 0, every preset with a non-zero Id counts.
        if (m_SrvPitBoard.GetAllPresets().Any(pre => pre.Id != m_CurrentPreset.Id && pre.Name.Equals(m_CurrentPreset.Name, StringComparison.InvariantCultureIgnoreCase)))
        {
            View.DisplayMessage("Erreur de validation", "Le nom du preset doit être unique.", ViewMessageType.Warning);
            return false;
        }

        return true;
    }

    private bool IsMatchingCurrentItem(PitBoardPresetElementViewModel itemInView)
    {
        // A null selection matches no element, because element Ids are compared with the nullable
        // selected Id.
        return itemInView.Id == m_SelectedItemId;
    }

    #endregion

    #region Messages Event Handling

    /// <summary>
    /// Answer to the prompt raised when presets are switched with unsaved changes: yes saves
    /// m_CurrentPreset as it stands when this runs, and no calls CreatePreset, which clears
    /// HasChanges and adds a new unsaved preset.
    /// </summary>
    private void OnMessageConfirmAfterChangePreset(bool confirm)
    {
        if (confirm)
        {
            TryToSave();
        }
        else
        {
            CreatePreset();
        }
    }

    #endregion

    #region Commands Predicate And Execute

    private void OnSave(object? parameter)
    {
        TryToSave();
    }

    private bool CanSave(object? parameter)
    {
        return m_HasChanges && !IsWorking;
    }

    /// <summary>
    /// Cancel does not restore the edited preset; it runs CreatePreset, which clears HasChanges and
    /// selects a new unsaved copy.
    /// </summary>
    private void OnCancel(object? parameter)
    {
        CreatePreset();
    }

    private bool CanCancel(object? parameter)
    {
        return m_HasChanges && !IsWorking;
    }

    /// <summary>
    /// The Create command adds a blank preset, unlike the parameterless CreatePreset, which copies
    /// the master view.
    /// </summary>
    private void CreatePreset(object? parameter)
    {
        AddNewCustomPresetFromMasterView();
    }

    /// <summary>
    /// Preset-level commands stay disabled while there are unsaved changes, so only one preset is
    /// edited at a time.
    /// </summary>
    private bool CanCreatePreset(object? parameter)
    {
        return !m_HasChanges && !IsWorking;
    }

    private void DuplicatePreset(object? parameter)
    {
        DuplicatePreset();
    }

    private bool CanDuplicatePreset(object? parameter)
    {
        return !m_HasChanges && !IsWorking;
    }

    private void DeletePreset(object? parameter)
    {
        DeletePreset();
    }

    private bool CanDeletePreset(object? parameter)
    {
        return !m_HasChanges && !IsWorking;
    }

    private void AddText(object? parameter)
    {
        AddText();
    }

    private bool CanAddText(object? parameter)
    {
        // Element commands need a selected preset, and the duplicate, delete and order commands
        // below also need a selected element.
        return CurrentPreset is not null && !IsWorking;
    }

    private void AddImage(object? parameter)
    {
        AddImage();
    }

    private bool CanAddImage(object? parameter)
    {
        return CurrentPreset is not null && !IsWorking;
    }

    private void AddFixedField(object? parameter)
    {
        AddFixedField();
    }

    private bool CanAddFixedField(object? parameter)
    {
        return CurrentPreset is not null && !IsWorking;
    }

    private void DuplicateElement(object? parameter)
    {
        DuplicateElement();
    }

    private bool CanDuplicateElement(object? parameter)
    {
        return CurrentPreset is not null && CurrentElement is not null && !IsWorking;
    }

    private void DeleteElement(object? parameter)
    {
        DeleteElement();
    }

    private bool CanDeleteElement(object? parameter)
    {
        return CurrentPreset is not null && CurrentElement is not null && !IsWorking;
    }

    private void BringForwardElement(object? parameter)
    {
        BringForwardElement();
    }

    private bool CanBringForwardElement(object? parameter)
    {
        return CurrentPreset is not null && CurrentElement is not null && !IsWorking;
    }

    private void SendBackwardElement(object? parameter)
    {
        SendBackwardElement();
    }

    private bool CanSendBackwardElement(object? parameter)
    {
        return CurrentPreset is not null && CurrentElement is not null && !IsWorking;
    }

    #endregion
}
