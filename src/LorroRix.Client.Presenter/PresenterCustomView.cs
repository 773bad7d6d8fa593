/*
 * Drives a WPF panel that shows the fields of one chosen custom view for a chosen car and lap, and
 * writes the user's edits back as custom values. Refresh checks the license, then on a background
 * task rebuilds DisplayItems from the view's item definitions on the view dispatcher. It then
 * fills the items either from the lap's CustomValues or from values stored per event, session, car
 * and car-session. Bus messages about laps, custom values, views, cars and context keep the
 * selection, LapNumber and shown values current, optionally following the lap grid's selection.
 * Property changes on display items come back through OnDisplayItemPropertyChanged, which builds
 * or updates a CustomValue and sends it to the custom field service, while the IsWorking flag and
 * _isUpdatingDisplay keep refreshes and self-made writes from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData.ViewModel.DisplayItem;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System.Windows.Input;
using Newtonsoft.Json;

namespace LorroRix.Client.Presenter;

/// <summary>
/// IsWorking, inherited from PresenterBaseWpf, is the busy flag that RefreshViewItems and
/// RefreshViewValues hold and that Refresh and RefreshValuesIfIdle check before starting background
/// work.
/// </summary>
public class PresenterCustomView : PresenterBaseWpf<IViewCustomView>, IPresenterCustomView
{
    private readonly IServiceContextSelector _srvContext;
    private readonly IServiceCarDriver _srvCar;
    private readonly IServiceRpcClient _srvClient;
    private readonly IServiceCustomView _srvCustomView;
    private readonly IServiceCustomFieldValue _srvCustomFieldValue;
    private readonly IServiceTimes _srvTimes;
    /// <summary>
    /// Id of the shown custom view; 0 or less means none, which empties the items and stops value
    /// refreshes.
    /// </summary>
    private long _selectedCustomView;
    /// <summary>
    /// Id of the car whose values are shown; 0 or less means none, and RefreshAll then skips
    /// loading values.
    /// </summary>
    private long _selectedCar;
    /// <summary>
    /// Lap whose lap-level values are shown; 0 when no lap matched.
    /// </summary>
    private int _lapNumber;
    private ObservableCollection<DisplayItemBase> _displayItems;
    /// <summary>
    /// True only while SetDisplayValue writes into an item, so OnDisplayItemPropertyChanged can
    /// tell those writes from user edits.
    /// </summary>
    private bool _isUpdatingDisplay;
    /// <summary>
    /// When set, the lap and car come from the selected row of the lap grid instead of the car's
    /// latest lap.
    /// </summary>
    private bool _followLapHistorySelection;
    /// <summary>
    /// Starts true, so edits in the display items are not saved until the view clears it.
    /// </summary>
    private bool _isReadOnly = true;

    /// <summary>
    /// Subscribes to the messages handled in OnMvpMsgreceived; each string here must match a case
    /// label there for the message to be acted on.
    /// </summary>
    public PresenterCustomView(IViewCustomView aView, IServiceContextSelector srvContext, IServiceCarDriver srvCar,
        IServiceRpcClient srvClient, IServiceCustomView srvCustomView, IServiceCustomFieldValue srvCustomFieldValue,
        IServiceTimes srvTime) : base(aView)
    {
        _srvContext = srvContext;
        _srvCar = srvCar;
        _srvClient = srvClient;
        _srvCustomView = srvCustomView;
        _srvCustomFieldValue = srvCustomFieldValue;
        _srvTimes = srvTime;
        _displayItems = new ObservableCollection<DisplayItemBase>();
        SubscribeMvpMsg("mMsgGuiActiveLicenseChanged", MsgPriority.Before);
        SubscribeMvpMsg("mMsgGuiNewContextEvent", MsgPriority.Before);
        SubscribeMvpMsg("mMsgGuiNewContextSession", MsgPriority.Before);
        SubscribeMvpMsg(ModelMetier.Service.ServiceMsg.MsgAddCustomValues, MsgPriority.Before);
        SubscribeMvpMsg("mMsgDbEvtSetCustomViews", MsgPriority.Before);
        SubscribeMvpMsg("mMsgDbEvtDeleteCustomViews", MsgPriority.Before);
        SubscribeMvpMsg("mMsgDbEvtDeleteCars", MsgPriority.Before);
        SubscribeMvpMsg("mMsgGuiLapHistorySelectionChanged", MsgPriority.Before);
        SubscribeMvpMsg(ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_ADDED, MsgPriority.Normal);
        SubscribeMvpMsg(ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_UPDATED, MsgPriority.Normal);
        SubscribeMvpMsg("mMsgGuiAllCustomFieldValuesRGBChanged", MsgPriority.Normal);
        SubscribeMvpMsg("mMsgGuiTimingNewSetCarMessage", MsgPriority.Normal);
        SubscribeMvpMsg("mMsgGuiCarIdSelected", MsgPriority.Normal);
    }

    /// <summary>
    /// Setting a view, including 0, runs a full Refresh, which rebuilds the items and then the
    /// values.
    /// </summary>
    public long SelectedCustomView
    {
        get => _selectedCustomView;
        set
        {
            _selectedCustomView = value;
            OnPropertyChanged("SelectedCustomView");
            Refresh();
        }
    }

    /// <summary>
    /// Changing the car reloads only the values, and only when a view is selected (see
    /// StartRefreshValues).
    /// </summary>
    public long SelectedCar
    {
        get => _selectedCar;
        set
        {
            _selectedCar = value;
            OnPropertyChanged("SelectedCar");
            StartRefreshValues();
        }
    }

    /// <summary>
    /// The setter only notifies and does not refresh, so callers that change just the lap start a
    /// value refresh themselves.
    /// </summary>
    public int LapNumber
    {
        get => _lapNumber;
        set
        {
            _lapNumber = value;
            OnPropertyChanged("LapNumber");
        }
    }

    /// <summary>
    /// Items built from the selected view; their membership changes only on the view dispatcher in
    /// RefreshViewItems.
    /// </summary>
    public ObservableCollection<DisplayItemBase> DisplayItems
    {
        get => _displayItems;
        set => _displayItems = value;
    }

    /// <summary>
    /// Re-reads all cars of the current event on each get and sorts them by CarNumber with
    /// AlphanumComparator; null when the service returns null.
    /// </summary>
    public IEnumerable<Car>? CarList
    {
        get
        {
            var all = _srvCar.GetAllCars(_srvContext.CurrentEventId);
            return all?.OrderBy(c => c.CarNumber, new AlphanumComparator())?.ToArray();
        }
    }

    /// <summary>
    /// Re-read on each get; Refresh raises its change so the view fetches it again.
    /// </summary>
    public IEnumerable<CustomView>? CustomViewList => _srvCustomView.GetAllViews(_srvContext.CurrentEventId);

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            OnPropertyChanged("IsReadOnly");
        }
    }

    public bool FollowLapHistorySelection
    {
        get => _followLapHistorySelection;
        set
        {
            _followLapHistorySelection = value;
            OnPropertyChanged("FollowLapHistorySelection");
        }
    }

    /// <summary>
    /// A new RelayCommand is built on each read of these two properties.
    /// </summary>
    public ICommand CmdRefresh => new RelayCommand(ExecuteRefresh);

    public ICommand FollowLapsHistoCmd => new RelayCommand(ExecuteFollowLapsHisto);

    public override void Refresh()
    {
        try
        {
            // Without the pages-bundle permission the view is closed and nothing else in Refresh
            // runs.
            if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.PagesBundle))
            {
                CloseView();
                return;
            }
            base.Refresh();
            OnPropertyChanged("CarList");
            OnPropertyChanged("CustomViewList");
            // LoadOptions and the lap history sync write these fields without notice.
            OnPropertyChanged("SelectedCustomView");
            OnPropertyChanged("SelectedCar");
            OnPropertyChanged("FollowLapHistorySelection");
            OnPropertyChanged("LapNumber");
            // RefreshAll is skipped, not queued, while another background refresh holds IsWorking.
            if (!base.IsWorking)
                Task.Run(RefreshAll);
        }
        catch (Exception ex)
        {
            // Failures here are only logged as warnings; the view stays as it was.
            base.Logger.Warn($"{GetType().Name} - Refresh Error: {ex.Message}");
        }
    }

    /// <summary>
    /// Each case checks the args type and returns quietly on a mismatch; any exception is logged
    /// and not rethrown.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            switch (message)
            {
                case "mMsgGuiLapHistorySelectionChanged":
                {
                    // Acts only while following the lap grid with a view selected; the first row
                    // of the selection decides.
                    if (FollowLapHistorySelection && SelectedCustomView > 0L)
                    {
                        if (!(args is IList<LaptimeViewModel> source))
                            break;
                        LaptimeViewModel? laptimeViewModel = source.FirstOrDefault();
                        if (laptimeViewModel == null)
                            break;
                        // LapNumber is set before SelectedCar because the car setter starts the
                        // value refresh, which must see the new lap. Moving from car 3 lap 10 to
                        // car 5 lap 4 sets lap 4, then car 5, and the refresh reads lap 4 of car
                        // 5.
                        if (SelectedCar != laptimeViewModel.CarId)
                        {
                            LapNumber = laptimeViewModel.LapNumber;
                            SelectedCar = laptimeViewModel.CarId;
                        }
                        else if (LapNumber != laptimeViewModel.LapNumber)
                        {
                            // Same car, other lap: the LapNumber setter does not refresh, so the
                            // refresh is started here.
                            LapNumber = laptimeViewModel.LapNumber;
                            StartRefreshValues();
                        }
                    }
                    break;
                }
                case "mMsgGuiActiveLicenseChanged":
                    // The view setter already calls Refresh; the explicit call repeats the
                    // permission check, and its RefreshAll is skipped if IsWorking is set by then.
                    SelectedCustomView = 0L;
                    Refresh();
                    break;
                // Context changes and new custom values reload the values of the current items,
                // not the items themselves.
                case "mMsgGuiNewContextEvent":
                case "mMsgGuiNewContextSession":
                case ModelMetier.Service.ServiceMsg.MsgAddCustomValues:
                    StartRefreshValues();
                    break;
                case "mMsgDbEvtSetCustomViews":
                {
                    if (!(args is WcfMsgSetCustomViews.Results results) || results.Views == null)
                        break;
                    // A full refresh runs only when the changed views include the selected one;
                    // changes to other views are ignored.
                    if (results.Views.Any(IsSelectedView))
                    {
                        Refresh();
                        break;
                    }
                    break;
                }
                case "mMsgDbEvtDeleteCustomViews":
                {
                    if (!(args is WcfMsgDeleteCustomViews.Results results) || results == null)
                        break;
                    // Deleting the selected view clears the selection; the setter's Refresh then
                    // empties DisplayItems.
                    if (results.CustomViewIds != null && SelectedCustomView > 0L &&
                        results.CustomViewIds.Contains(SelectedCustomView))
                    {
                        SelectedCustomView = 0L;
                        break;
                    }
                    break;
                }
                case "mMsgDbEvtDeleteCars":
                {
                    if (!(args is WcfMsgDeleteCars.Results results) || results == null)
                        break;
                    // Deleting the selected car sets it to 0; the setter then reloads values with
                    // no car selected.
                    if (results.CarIds != null && SelectedCar > 0L && results.CarIds.Contains(SelectedCar))
                    {
                        SelectedCar = 0L;
                        break;
                    }
                    break;
                }
                case ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_ADDED:
                {
                    // Needs both a car and a view, and args must be a List of LaptimeViewModel,
                    // not any other list type.
                    if (SelectedCar <= 0L || SelectedCustomView <= 0L)
                        break;
                    if (!(args is List<LaptimeViewModel> source))
                        break;
                    if (source.IsNullOrEmpty())
                        break;
                    for (int index = 0; index < source.Count; ++index)
                    {
                        LaptimeViewModel laptimeViewModel = source[index];
                        // Without following, accepts a non-extrapolated lap of the selected car
                        // newer than LapNumber; when following, only the lap already shown.
                        // LapNumber is raised inside the loop, so later entries are compared to
                        // the new value: with LapNumber 5 and laps 6 then 7 the display ends on
                        // lap 7, while with 7 then 6, lap 6 is skipped.
                        if (laptimeViewModel.CarId == SelectedCar && (!FollowLapHistorySelection &&
                                                                      laptimeViewModel.LapNumber > LapNumber &&
                                                                      !laptimeViewModel.IsExtrapolatedLap ||
                                                                      FollowLapHistorySelection &&
                                                                      laptimeViewModel.LapNumber == LapNumber))
                        {
                            LapNumber = laptimeViewModel.LapNumber;
                            // A matching lap without custom values ends the loop, leaving
                            // LapNumber on that lap and later laps in the list unprocessed.
                            if (laptimeViewModel.CustomValues.IsNullOrEmpty())
                                break;
                            SetDisplayValues(laptimeViewModel);
                        }
                    }

                    break;
                }
                case ModelMetier.Service.LaptimeViewModelMessages.LAPTIMES_UPDATED:
                {
                    if (SelectedCar <= 0L || SelectedCustomView <= 0L)
                        break;
                    if (!(args is List<LaptimeViewModel> source))
                        break;
                    if (source.IsNullOrEmpty())
                        break;
                    for (int index = 0; index < source.Count; ++index)
                    {
                        LaptimeViewModel laptimeViewModel = source[index];
                        // Like LAPTIMES_ADDED but with >=, so an update to the shown lap counts;
                        // only the first match is used.
                        if (laptimeViewModel.CarId == SelectedCar && (!FollowLapHistorySelection &&
                                                                      laptimeViewModel.LapNumber >= LapNumber &&
                                                                      !laptimeViewModel.IsExtrapolatedLap ||
                                                                      FollowLapHistorySelection &&
                                                                      laptimeViewModel.LapNumber == LapNumber))
                        {
                            // When following, the lap is fixed by the grid selection and is not
                            // moved here.
                            if (!FollowLapHistorySelection)
                                LapNumber = laptimeViewModel.LapNumber;
                            if (!laptimeViewModel.CustomValues.IsNullOrEmpty())
                                SetDisplayValues(laptimeViewModel);
                            break;
                        }
                    }

                    break;
                }
                case "mMsgGuiAllCustomFieldValuesRGBChanged":
                case "mMsgGuiTimingNewSetCarMessage":
                case "mMsgGuiCarIdSelected":
                {
                    // These messages only patch items already on screen, so they need a car, a
                    // view and built items.
                    if (SelectedCar <= 0L || SelectedCustomView <= 0L || DisplayItems.IsNullOrEmpty())
                        break;
                    if (!(args is List<ICustomValue> source))
                        break;
                    if (source.IsNullOrEmpty())
                        break;
                    long currentEventId = _srvContext.CurrentEventId;
                    long currentSessionId = _srvContext.CurrentSessionId;
                    var dictionary = new Dictionary<long, CustomValueViewModel>();
                    for (int index = 0; index < source.Count; ++index)
                    {
                        // Keeps values of the current event whose session, car and lap are each
                        // either unset (0 or less) or equal to the current one. With session 4,
                        // car 7 and lap 12, a value with session 0, car 7, lap 0 is kept and one
                        // with car 8 is dropped; a later value for the same ParentColumnId
                        // replaces an earlier one.
                        if (source[index] is CustomValueViewModel customValueViewModel &&
                            customValueViewModel.EventId == currentEventId &&
                            (customValueViewModel.SessionId <= 0L || customValueViewModel.SessionId == currentSessionId) &&
                            (customValueViewModel.CarId <= 0L || customValueViewModel.CarId == SelectedCar) &&
                            (customValueViewModel.LapNumber <= 0 ||
                             customValueViewModel.LapNumber == LapNumber))
                            dictionary[customValueViewModel.ParentColumnId] = customValueViewModel;
                    }

                    // Items are matched by CustomFieldId against the ParentColumnId keys; items
                    // without a match keep their value.
                    for (int index = 0; index < DisplayItems.Count; ++index)
                    {
                        if (DisplayItems[index] is DisplayCustomFieldBase displayCustomFieldBase &&
                            dictionary.TryGetValue(displayCustomFieldBase.CustomFieldId, out CustomValueViewModel? customValue))
                            SetDisplayValue(displayCustomFieldBase, customValue);
                    }

                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("PresenterCustomView.OnMvpMsgreceived: " + ex.Message);
        }
    }

    /// <summary>
    /// Restores the saved view, follow flag and car into the fields without notifications; Refresh
    /// later raises them and loads the data.
    /// </summary>
    public override void LoadOptions(AtomPersistenceData persistenceData)
    {
        if (!(persistenceData is ViewCustomViewPersistenceData viewPerscistenceData))
            return;
        _selectedCustomView = viewPerscistenceData.SelectedCustomViewId;
        _followLapHistorySelection = viewPerscistenceData.FollowLapHistorySelection;
        // When following, car and lap come from the lap grid's selection, not from the saved car.
        if (_followLapHistorySelection)
            SyncWithLapHistorySelection(false);
        // The car is saved by number and mapped back to an id within the current event; an unknown
        // number leaves _selectedCar as it was.
        if (_followLapHistorySelection || string.IsNullOrEmpty(viewPerscistenceData.SelectedCarNumber))
            return;
        IList<Car>? allCars = _srvCar.GetAllCars(_srvContext.CurrentEventId);
        if (allCars == null)
            return;
        Car? car = allCars.FirstOrDefault(x => x.CarNumber == viewPerscistenceData.SelectedCarNumber);
        if (car == null)
            return;
        _selectedCar = car.Id;
    }

    /// <summary>
    /// Returns null when no car is selected or the car manager has no car with that id.
    /// </summary>
    public string? GetCurrentCarNumber() => _selectedCar <= 0L ? null : _srvCar.CarMng.GetValue(_selectedCar)?.CarNumber;

    /// <summary>
    /// Runs on a background task and holds IsWorking for its whole run, releasing it in finally
    /// even on the early returns.
    /// </summary>
    private void RefreshViewItems()
    {
        try
        {
            base.IsWorking = true;
            // Handlers are removed before the items are replaced, so discarded items no longer
            // send edits.
            UnsubscribeDisplayItems();
            if (_selectedCustomView > 0L)
            {
                CustomView? value = _srvCustomView.ViewMgr.GetValue(_selectedCustomView);
                if (value == null)
                {
                    // The selected id no longer names a view, so the items are cleared.
                    base.View.ViewDispatcher.Invoke(ClearDisplayItemsOnMissingView);
                    return;
                }
                // Items are deserialized from the view's JSON only when the view has none yet.
                if (value.Items.IsNullOrEmpty())
                    value.DeserializeItemsFromJSON();
                IReadOnlyCollection<DisplayItemInformation> items = value.Items;
                // A view with no items returns here without changing DisplayItems.
                if (items.IsNullOrEmpty())
                    return;
                // DisplayItems is bound to the view, so it is rebuilt on the view's dispatcher;
                // Invoke waits, so a value load that follows sees the new items.
                base.View.ViewDispatcher.Invoke(() =>
                {
                    DisplayItems.Clear();
                    foreach (DisplayItemInformation item in items)
                    {
                        // Each item gets its field's enum values for combo choices; the factory
                        // may return null, and those items are left out.
                        DisplayItemBase displayItemBase = DisplayItemFactory.CreateViewItem(item, GetEnumValues(item));
                        if (displayItemBase == null)
                            continue;
                        // Subscribing makes user edits in this item reach
                        // OnDisplayItemPropertyChanged.
                        displayItemBase.PropertyChanged += OnDisplayItemPropertyChanged;
                        DisplayItems.Add(displayItemBase);
                    }
                });
            }
            else
                base.View.ViewDispatcher.Invoke(ClearDisplayItems);
        }
        catch (Exception ex)
        {
            base.Logger.Error("PresenterCustomView.RefreshViewItems: " + ex.Message);
        }
        finally
        {
            base.IsWorking = false;
        }
    }

    /// <summary>
    /// Picks the lap to show, then gives each custom field item a value: from the lap's
    /// CustomValues when it has them, else from values stored for the event, session, car or
    /// car-session. Items whose field is found in neither get defaults through SetDisplayValue with
    /// null.
    /// </summary>
    private void RefreshViewValues()
    {
        try
        {
            base.IsWorking = true;
            // Nothing to fill before RefreshViewItems has built items.
            if (DisplayItems.IsNullOrEmpty())
                return;
            LaptimeViewModel? laptimeViewModel = null;
            IEnumerable<LaptimeViewModel> laptimeViewModelsForCar =
                _srvTimes.GetLaptimeViewModelsForCar(SelectedCar) ?? new LaptimeViewModel[0];
            // Without following, walks the car's laps in the order the service returns them and
            // keeps the last one before the first extrapolated lap: for laps 1, 2, 3
            // (extrapolated), 4, lap 2 is chosen.
            if (!FollowLapHistorySelection)
            {
                foreach (LaptimeViewModel lap in laptimeViewModelsForCar)
                {
                    if (lap.IsExtrapolatedLap)
                        break;
                    laptimeViewModel = lap;
                }
            }
            else
            {
                // When following, the lap with the current LapNumber is used, or none if the car
                // has no such lap.
                foreach (LaptimeViewModel lap in laptimeViewModelsForCar)
                {
                    if (lap.LapNumber == LapNumber)
                    {
                        laptimeViewModel = lap;
                        break;
                    }
                }
            }

            // LapNumber becomes 0 when no lap matched, and OnDisplayItemPropertyChanged then
            // refuses new lap-level values.
            LapNumber = laptimeViewModel != null ? laptimeViewModel.LapNumber : 0;
            Dictionary<long, CustomField>? customFieldDictionary = null;
            Dictionary<long, CustomValue>? eventValues = null;
            Dictionary<long, CustomValue>? sessionValues = null;
            Dictionary<long, CustomValue>? carValues = null;
            Dictionary<long, CustomValue>? carSessionValues = null;
            // Stored values are loaded only when there is no lap or the lap has no CustomValues.
            // Each dictionary is keyed by id; ToDictionary throws on a duplicate key, and the
            // catch below then logs it before any item is touched.
            if (laptimeViewModel?.CustomValues == null)
            {
                IList<CustomField>? customFields = _srvCustomFieldValue.GetAllCustomFields(_srvContext.CurrentEventId);
                if (customFields != null)
                {
                    customFieldDictionary = customFields.ToDictionary(f => f.Id);
                    eventValues = _srvCustomFieldValue.GetCustomValuesByEvent(_srvContext.CurrentEventId,
                        customFields.Where(f => f.ParentType == CustomFieldParentType.Event).ToList()).ToDictionary(
                        v => v.CustomFieldId);
                    sessionValues = _srvCustomFieldValue.GetCustomValuesBySession(_srvContext.CurrentSessionId,
                        customFields.Where(f => f.ParentType == CustomFieldParentType.Session).ToList()).ToDictionary(
                        v => v.CustomFieldId);
                    carValues = _srvCustomFieldValue.GetCustomValuesByCar(SelectedCar,
                        customFields.Where(f => f.ParentType == CustomFieldParentType.Car).ToList()).ToDictionary(
                        v => v.CustomFieldId);
                    carSessionValues = _srvCustomFieldValue.GetCustomValuesByCarSession(_srvContext.CurrentSessionId, SelectedCar,
                        customFields.Where(f => f.ParentType == CustomFieldParentType.CarSession).ToList()).ToDictionary(
                        v => v.CustomFieldId);
                }
            }

            foreach (DisplayItemBase displayItem in DisplayItems)
            {
                if (displayItem is DisplayCustomFieldBase displayCustomFieldBase)
                {
                    // A lap value that is not a CustomValueViewModel leaves the item unchanged.
                    if (laptimeViewModel?.CustomValues != null &&
                        laptimeViewModel.CustomValues.TryGetValue(displayCustomFieldBase.CustomFieldId,
                            out ICustomValue? customValue))
                    {
                        if (customValue is CustomValueViewModel valueViewModel)
                            SetDisplayValue(displayCustomFieldBase, valueViewModel);
                    }
                    else if (customFieldDictionary != null &&
                             customFieldDictionary.TryGetValue(displayCustomFieldBase.CustomFieldId,
                                 out CustomField? customField))
                    {
                        CustomValue? storedValue = null;
                        // Lap fields and other parent types have no stored lookup here, so
                        // storedValue stays null for them before the view model is built.
                        switch (customField.ParentType)
                        {
                            case CustomFieldParentType.Event:
                                eventValues?.TryGetValue(displayCustomFieldBase.CustomFieldId,
                                    out storedValue);
                                break;
                            case CustomFieldParentType.Car:
                                carValues?.TryGetValue(displayCustomFieldBase.CustomFieldId,
                                    out storedValue);
                                break;
                            case CustomFieldParentType.Session:
                                sessionValues?.TryGetValue(displayCustomFieldBase.CustomFieldId,
                                    out storedValue);
                                break;
                            case CustomFieldParentType.CarSession:
                                carSessionValues?.TryGetValue(displayCustomFieldBase.CustomFieldId,
                                    out storedValue);
                                break;
                        }

                        SetDisplayValue(displayCustomFieldBase,
                            new CustomValueViewModel(storedValue));
                    }
                    else
                        SetDisplayValue(displayCustomFieldBase, null);
                }
            }
        }
        catch (Exception ex)
        {
            base.Logger.Error("PresenterCustomView.RefreshViewItems: " + ex.Message);
        }
        finally
        {
            base.IsWorking = false;
        }
    }

    /// <summary>
    /// Writes the lap's values into matching items; items whose field the lap lacks keep their
    /// current value, whereas RefreshViewValues resets them to defaults.
    /// </summary>
    private void SetDisplayValues(LaptimeViewModel? aItem)
    {
        if (aItem == null || DisplayItems.IsNullOrEmpty())
            return;
        try
        {
            for (int index = 0; index < DisplayItems.Count; ++index)
            {
                if (DisplayItems[index] is DisplayCustomFieldBase displayCustomFieldBase &&
                    aItem.CustomValues.TryGetValue(displayCustomFieldBase.CustomFieldId, out ICustomValue? customValue))
                {
                    CustomValueViewModel? valueViewModel = customValue as CustomValueViewModel;
                    if (customValue != null)
                        SetDisplayValue(displayCustomFieldBase, valueViewModel);
                }
            }
        }
        catch (Exception ex)
        {
            base.Logger.Error("PresenterCustomView.RefreshViewItems: " + ex.Message);
        }
    }

    /// <summary>
    /// The values a combo field chooses from: its custom field's JsonEnumValues, a JSON array of
    /// strings. A missing field, empty or malformed JSON gives an empty list.
    /// </summary>
    private IEnumerable<string> GetEnumValues(DisplayItemInformation aItem)
    {
        try
        {
            // Only DisplayFieldInformation items carry a CustomFieldId; other items get no values,
            // and a JSON literal null also ends as an empty list.
            string? json = aItem is DisplayFieldInformation field ? _srvCustomFieldValue.FieldMng.GetCustomField(field.CustomFieldId)?.JsonEnumValues : null;
            return string.IsNullOrEmpty(json) ? new string[0] : JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
        }
        catch (JsonException)
        {
            return new string[0];
        }
    }

    /// <summary>
    /// Copies a value, or the field's default when aValue is null, into the item according to its
    /// ViewItemType, and records the value's Id in CustomValueId, 0 when there is none. That id
    /// decides in OnDisplayItemPropertyChanged whether an edit updates a stored value or creates
    /// one; items whose field is unknown are left alone.
    /// </summary>
    private void SetDisplayValue(DisplayCustomFieldBase? aItem, CustomValueViewModel? aValue)
    {
        try
        {
            if (aItem == null)
                return;
            CustomField? customField = _srvCustomFieldValue.FieldMng.GetCustomField(aItem.CustomFieldId);
            if (customField == null)
                return;
            // Set after the lookups and cleared in finally, so every property change raised by the
            // assignments below is ignored as an edit.
            _isUpdatingDisplay = true;
            switch (aItem.ViewItemType)
            {
                case ViewItemType.StringSingle:
                case ViewItemType.StringMulti:
                    var textItem = aItem as DisplayCustomFieldWithValueBase<string>;
                    // Text items show the value's ToString; with aValue null they show the field's
                    // default, numbers and timespans as plain number text such as "90.5".
                    // Enumeration has no case here, so only CustomValueId changes for it.
                    switch (customField.ValueType)
                    {
                        case CustomFieldValueType.String:
                        case CustomFieldValueType.RGB:
                            textItem.Value = aValue != null ? aValue.Value?.ToString() :
                                customField.DefaultStringValue;
                            break;
                        case CustomFieldValueType.Number:
                            double? numberValue;
                            string? numberText;
                            if (aValue == null)
                            {
                                numberValue = customField.DefaultNumberValue;
                                numberText = numberValue.HasValue ? numberValue.GetValueOrDefault().ToString() : null;
                            }
                            else
                                numberText = aValue.Value?.ToString();

                            textItem.Value = numberText;
                            break;
                        case CustomFieldValueType.Timespan:
                            double? timespanValue;
                            string? timespanText;
                            if (aValue == null)
                            {
                                timespanValue = customField.DefaultTimespanValue;
                                timespanText = timespanValue.HasValue ? timespanValue.GetValueOrDefault().ToString() : null;
                            }
                            else
                                timespanText = aValue.Value?.ToString();

                            textItem.Value = timespanText;
                            break;
                    }

                    aItem.CustomValueId = aValue != null ? aValue.Id : 0L;
                    break;
                case ViewItemType.Timespan:
                    // A value that is not a boxed TimeSpan counts as missing, and the default in
                    // seconds is used instead, so 90.5 becomes 00:01:30.5; with no default the
                    // item is set to null.
                    TimeSpan? timespan = aValue?.Value as TimeSpan?;
                    if (!timespan.HasValue)
                    {
                        double? timespanValue = customField.DefaultTimespanValue;
                        if (timespanValue.HasValue)
                        {
                            timespanValue = customField.DefaultTimespanValue;
                            timespan = TimeSpan.FromSeconds(timespanValue.Value);
                        }
                    }

                    (aItem as DisplayTimespanItem).Value = timespan;
                    (aItem as DisplayTimespanItem).CustomValueId =
                        aValue != null ? aValue.Id : 0L;
                    break;
                case ViewItemType.Numeric:
                    DisplayNumericItem numericItem = aItem as DisplayNumericItem;
                    // Numeric, linear and circular items take the value only if it is a boxed
                    // double; anything else shows as null.
                    numericItem.Value = aValue != null
                        ? aValue.Value as double?
                        : customField.DefaultNumberValue;
                    numericItem.CustomValueId = aValue != null ? aValue.Id : 0L;
                    break;
                case ViewItemType.LinearModel:
                    DisplayLinearModelItem linearModelItem = aItem as DisplayLinearModelItem;
                    linearModelItem.Value =
                        aValue != null ? aValue.Value as double? : customField.DefaultNumberValue;
                    linearModelItem.CustomValueId = aValue != null ? aValue.Id : 0L;
                    break;
                case ViewItemType.CircularModel:
                    DisplayCircularModelItem circularModelItem = aItem as DisplayCircularModelItem;
                    circularModelItem.Value =
                        aValue != null ? aValue.Value as double? : customField.DefaultNumberValue;
                    circularModelItem.CustomValueId = aValue != null ? aValue.Id : 0L;
                    break;
                case ViewItemType.Combobox:
                    DisplayComboxItem displayComboxItem = aItem as DisplayComboxItem;
                    // Combo items take the value only if it is a string.
                    displayComboxItem.Value =
                        aValue != null ? aValue.Value as string : customField.DefaultStringValue;
                    displayComboxItem.CustomValueId = aValue != null ? aValue.Id : 0L;
                    break;
            }
        }
        finally
        {
            _isUpdatingDisplay = false;
        }
    }

    /// <summary>
    /// Value refreshes need a selected view; they run on a background task and are dropped when the
    /// presenter is busy.
    /// </summary>
    private void StartRefreshValues()
    {
        if (_selectedCustomView <= 0L)
            return;
        Task.Run(RefreshValuesIfIdle);
    }

    /// <summary>
    /// Detaches the edit handler from every current item, skipping null entries; RefreshViewItems
    /// calls it before rebuilding.
    /// </summary>
    private void UnsubscribeDisplayItems()
    {
        if (!DisplayItems.IsNullOrEmpty())
        {
            for (int index = 0; index < DisplayItems.Count; ++index)
            {
                DisplayItemBase displayItemBase = DisplayItems[index];
                if (displayItemBase != null)
                    displayItemBase.PropertyChanged -= OnDisplayItemPropertyChanged;
            }
        }
    }

    /// <summary>
    /// Turns an edit in a display item into a CustomValue and sends it with AskSetCustomValues. It
    /// reacts to any property change of the item and ignores changes while read-only, while
    /// SetDisplayValue is writing, or without a current event.
    /// </summary>
    private void OnDisplayItemPropertyChanged(object? aSender, PropertyChangedEventArgs aArgs)
    {
        CustomValue editedValue = null;
        DisplayCustomFieldWithValueBase<string> textItem;
        CustomField customField = null;
        var displayCustomFieldBase = aSender as DisplayCustomFieldBase;
        long currentEventId = _srvContext.CurrentEventId;
        long aCarId = 0L;
        long aSessionId = 0L;
        int aLapNumber = 0;
        try
        {
            if (_isReadOnly || _isUpdatingDisplay || _srvContext.CurrentEventId <= 0L)
                return;
            if (displayCustomFieldBase != null)
            {
                customField = _srvCustomFieldValue.FieldMng.GetCustomField(displayCustomFieldBase.CustomFieldId);
                if (customField == null)
                    return;
                // An item already bound to a stored value works on the object CreateWritableCopy
                // returns for it; if that stored value is gone, a new one is built below.
                if (displayCustomFieldBase.CustomValueId > 0L)
                {
                    CustomValue? storedValue = _srvCustomFieldValue.ValueMng.GetCustomValue(displayCustomFieldBase.CustomValueId);
                    if (storedValue != null)
                        editedValue = storedValue.CreateWritableCopy<CustomValue>();
                }

                if (editedValue == null)
                {
                    // A new value is scoped by the field's parent type and refused when the needed
                    // context is missing. For a lap field with LapNumber 12, session 3 and car 7
                    // it becomes CustomValue(0, event, 3, 7, 12, field id, ...), while an event
                    // field gets session, car and lap 0.
                    switch (customField.ParentType)
                    {
                        case CustomFieldParentType.Event:
                            break;
                        case CustomFieldParentType.Car:
                            if (SelectedCar <= 0L)
                                return;
                            aCarId = SelectedCar;
                            break;
                        case CustomFieldParentType.Session:
                            if (_srvContext.CurrentSessionId <= 0L)
                                return;
                            aSessionId = _srvContext.CurrentSessionId;
                            break;
                        case CustomFieldParentType.CarSession:
                            if (_srvContext.CurrentSessionId <= 0L || SelectedCar <= 0L)
                                return;
                            aCarId = SelectedCar;
                            aSessionId = _srvContext.CurrentSessionId;
                            break;
                        case CustomFieldParentType.Lap:
                            if (LapNumber <= 0 || _srvContext.CurrentSessionId <= 0L || SelectedCar <= 0L)
                                return;
                            aCarId = SelectedCar;
                            aSessionId = _srvContext.CurrentSessionId;
                            aLapNumber = LapNumber;
                            break;
                        default:
                            return;
                    }

                    // Id 0 marks a value not yet stored; its three value slots start null.
                    editedValue = new CustomValue(0L, currentEventId, aSessionId, aCarId, aLapNumber, customField.Id,
                        null, null, null, DateTime.UtcNow);
                }

                string? aStringValue = null;
                double? numberValue = new double?();
                double? timespanSeconds = new double?();
                if (displayCustomFieldBase is DisplayCustomFieldWithValueBase<string> matchedTextItem)
                    textItem =
                        matchedTextItem;
                else
                    textItem = null;

                var numberItem =
                    displayCustomFieldBase as DisplayCustomFieldWithValueBase<double?>;
                var timespanItem =
                    displayCustomFieldBase as DisplayCustomFieldWithValueBase<TimeSpan?>;
                // The item's value is read by the field's value type, not the item type; a number
                // field shown as text is parsed with double.TryParse, and text that does not parse
                // throws, which the catch below handles.
                switch (customField.ValueType)
                {
                    case CustomFieldValueType.RGB:
                        if (textItem == null)
                            throw new Exception(
                                "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                        aStringValue = textItem.Value;
                        break;
                    case CustomFieldValueType.Enumeration:
                    case CustomFieldValueType.String:
                        // String and Enumeration fields share this path and store the display text
                        // (for a combo, the chosen text) unchanged in StringValue.
                        if (textItem == null)
                            throw new Exception(
                                "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                        aStringValue = textItem.Value;
                        break;
                    case CustomFieldValueType.Number:
                        if (numberItem == null)
                        {
                            if (textItem?.Value == null)
                                throw new Exception(
                                    "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                            double result;
                            if (double.TryParse(textItem.Value, out result))
                                numberValue = result;
                            else
                                throw new Exception(
                                    "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                        }
                        else
                            numberValue = numberItem.Value;
                        break;
                    // Timespans are stored as total seconds. Text that is a plain number is read as
                    // seconds, as the default is shown; for example "90.5" and "00:01:30.5" both
                    // parse to 90.5. A cleared TimeSpan item is stored as null.
                    case CustomFieldValueType.Timespan:
                        TimeSpan? itemValue;
                        if (timespanItem == null)
                        {
                            if (textItem?.Value == null)
                                throw new Exception(
                                    "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                            TimeSpan result;
                            double seconds;
                            if (double.TryParse(textItem.Value, out seconds))
                                timespanSeconds = seconds;
                            else if (TimeSpan.TryParse(textItem.Value, out result))
                                timespanSeconds = result.TotalSeconds;
                            else
                                throw new Exception(
                                    "PresenterCustomView.SetWriteableCustomValue(CustomField calc) - unknown conversion to display item");
                        }
                        else
                        {
                            if (!timespanItem.Value.HasValue)
                            {
                                timespanSeconds = new double?();
                            }
                            else
                            {
                                itemValue = timespanItem.Value;
                                TimeSpan timeSpan = itemValue.Value;
                                timespanSeconds = new double?(timeSpan.TotalSeconds);
                            }
                        }

                        break;
                    // Other value types are not written.
                    default:
                        return;
                }

                // All three slots are set, so the two that do not match the value type are cleared
                // to null.
                editedValue.BeginUpdate();
                editedValue.NumberValue = numberValue;
                editedValue.TimespanValue = timespanSeconds;
                editedValue.StringValue = aStringValue;
                editedValue.EndUpdate();
                // Values are saved one at a time; a non-empty return is an error text shown in the
                // view.
                string errorText = _srvCustomFieldValue.AskSetCustomValues(new List<CustomValue> { editedValue }, false);
                if (!string.IsNullOrEmpty(errorText))
                    base.View.DisplayMessage("SetSelectedCustomView", errorText, ViewMessageType.Error);
            }
        }
        catch (Exception ex)
        {
            // On any failure the item is reset to what is stored under editedValue.Id, or, when
            // nothing is stored, to a value built from the field's defaults; SetDisplayValue
            // guards the reset so it does not trigger another save.
            base.Logger.Error("PresenterCustomView.SetWriteableCustomValue: " + ex.Message);
            if (displayCustomFieldBase == null)
                return;
            CustomValue storedValue = null;
            if (editedValue != null)
                storedValue = _srvCustomFieldValue.ValueMng.GetCustomValue(editedValue.Id);
            if (storedValue == null)
                storedValue = new CustomValue(0L, currentEventId,
                    aSessionId, aCarId, aLapNumber, customField.Id,
                    customField.DefaultNumberValue, customField.DefaultTimespanValue, customField.DefaultStringValue,
                    DateTime.UtcNow);
            var aValue = new CustomValueViewModel(storedValue);
            SetDisplayValue(displayCustomFieldBase, aValue);
        }
    }

    /// <summary>
    /// Copies lap and car from the first selected row of the first lap-grid presenter that has a
    /// selection. With aSetSameCar the car goes through the setter, which notifies and reloads
    /// values; without it only the field is written, as LoadOptions needs before Refresh runs. If
    /// no grid has a selected row, or the lookup throws, lap and car are reset to 0 through the
    /// setter.
    /// </summary>
    private void SyncWithLapHistorySelection(bool aSetSameCar)
    {
        try
        {
            if (!_followLapHistorySelection)
                return;
            IList<IPresenter>? allPresenter = base.ViewManager?.GetAllPresenter();
            if (allPresenter != null)
            {
                foreach (IPresenter presenter in allPresenter)
                {
                    if (presenter is IPresenterGridLaps gridLapsPresenter)
                    {
                        LaptimeViewModel? laptimeViewModel = gridLapsPresenter.SelectedRows?.FirstOrDefault();
                        if (laptimeViewModel != null)
                        {
                            // _lapNumber is written directly and before the car, so a refresh
                            // started by the car setter reads the new lap.
                            _lapNumber = laptimeViewModel.LapNumber;
                            if (aSetSameCar)
                                SelectedCar = laptimeViewModel.CarId;
                            else
                                _selectedCar = laptimeViewModel.CarId;
                            return;
                        }
                    }
                }
            }

            _lapNumber = 0;
            SelectedCar = 0L;
        }
        catch (Exception)
        {
            _lapNumber = 0;
            SelectedCar = 0L;
        }
    }

    private void ExecuteRefresh(object? ap) => Refresh();

    /// <summary>
    /// When following, the sync has already set SelectedCar through its setter, which starts a
    /// value refresh when a view is selected; otherwise the sync does nothing and a full Refresh
    /// runs.
    /// </summary>
    private void ExecuteFollowLapsHisto(object? ap)
    {
        SyncWithLapHistorySelection(true);
        if (_followLapHistorySelection)
            return;
        Refresh();
    }

    /// <summary>
    /// Items first, then values; values are skipped while the times service is still initializing
    /// or no car is selected.
    /// </summary>
    private void RefreshAll()
    {
        RefreshViewItems();
        if (_srvTimes.IsInitializingData || SelectedCar <= 0L)
            return;
        RefreshViewValues();
    }

    private bool IsSelectedView(CustomView aView) => aView.Id == _selectedCustomView;

    private void ClearDisplayItemsOnMissingView() => DisplayItems.Clear();

    private void ClearDisplayItems() => DisplayItems.Clear();

    /// <summary>
    /// Returns without retrying while lap times are still initializing or another refresh holds
    /// IsWorking.
    /// </summary>
    private void RefreshValuesIfIdle()
    {
        if (_srvTimes.IsInitializingData || base.IsWorking)
            return;
        RefreshViewValues();
    }
}
