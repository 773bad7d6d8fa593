/*
 * Keeps an editable list of race items for the selected session, plus one working copy of the
 * selected row that the user edits. Refresh loads the session's items from the race item service
 * into Data on the view dispatcher. Server broadcasts of changed or deleted items are then merged
 * into that list by id. Selecting a row stores a copy in CurrentItem and subscribes to its
 * PropertyChanged, so the first edit sets HasChanges. Save validates that copy and sends it
 * through AskSetRaceItems, and cancel reloads it. HasChanges and IsWorking gate the commands, and
 * results carrying this client's InstanceId clear both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Atom;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter
{
  public class PresenterRaceItems : PresenterBaseWpf<IViewRaceItems>, IPresenterRaceItems
  {
    #region Private Variables 

    private readonly IServiceRaceItem mSrvRaceItem;
    private readonly IServiceContextSelector mSrvContextSelector;
    private readonly IServiceRpcClient mSrvClient;
    private readonly IServiceRaceTime mSrvRaceTime;
    /// <summary>
    /// Shared by incoming changes, deletes and reverts; ViewModel_PropertyChanged reads its
    /// IsUpdating flag before marking HasChanges.
    /// </summary>
    private readonly DoUpdateWork mDoUpdateWork = new DoUpdateWork();
    private bool mHasChanges;
    private ObservableCollection<RaceItemViewModel> mData = new ObservableCollection<RaceItemViewModel>();
    private RaceItemViewModel mCurrentItem;
    private string mCurrentSelectedProperty;
    private object mLockObject = new object();

    #endregion

    public PresenterRaceItems(IViewRaceItems view, IServiceRaceItem srvRaceItem, IServiceContextSelector srvContextSelector, IServiceRpcClient srvClient, IServiceRaceTime srvRaceTime) : base(view)
    {
      mSrvRaceItem = srvRaceItem;
      mSrvContextSelector = srvContextSelector;
      mSrvClient = srvClient;
      mSrvRaceTime = srvRaceTime;

      SubscribeMvpMsg(MvpMessages.SelectedContextChanged, MsgPriority.Major);
      SubscribeMvpMsg(MvpMessages.ModelMetier_RaceItemsChanged, MsgPriority.Before);
      SubscribeMvpMsg(MvpMessages.ModelMetier_RaceItemsDeleted, MsgPriority.Before);
    }


    public bool HasChanges
    {
      get { return mHasChanges; }
      set 
      { 
        mHasChanges = value;
        OnPropertyChanged(nameof(HasChanges));
      }
    }

    public RaceItemViewModel CurrentItem
    {
      get { return mCurrentItem; }
      set
      {
        // Unsubscribing the outgoing item first means a replaced item can no longer set
        // HasChanges.
        CurrentItem_Clean();
        // The field holds the result of CreateWritableCopy rather than the passed instance, so
        // CurrentItem need not be the same object as the row in Data.
        mCurrentItem = value == null ? null : value.CreateWritableCopy<RaceItemViewModel>();
        CurrentItem_Prepare();
        OnPropertyChanged(nameof(CurrentItem));
      }
    }

    public ObservableCollection<RaceItemViewModel> Data
    {
      get { return mData; }
      set
      {
        mData = value;
        OnPropertyChanged(nameof(Data));
      }
    }

    public string CurrentSelectedProperty
    {
      get { return mCurrentSelectedProperty; }
      set
      {
        mCurrentSelectedProperty = value;
        OnPropertyChanged(nameof(CurrentSelectedProperty));
      }
    }

    /// <summary>
    /// A new two-entry collection is built on each read; it holds the same two types IsValid
    /// accepts.
    /// </summary>
    public ObservableCollection<ItemType> AvailableTypes
    {
      get
      {
        return new ObservableCollection<ItemType>
        {
          ItemType.RelativeTime,
          ItemType.Gap
        };
      }
    }

    #region MVP Wpf

    private ICommand CommandSave;

    private ICommand CommandCancel;

    private ICommand CommandCreateItem;

    private ICommand CommandDeleteItem;

    private ICommand CommandJumpToRacetime;

    /// <summary>
    /// Each command is created on first access and cached in its private field, so the view always
    /// binds the same instance.
    /// </summary>
    public ICommand CmdSave => CommandSave ?? (CommandSave = new RelayCommand(CommandSave_Executed, CommandSave_CanExecuted));

    public ICommand CmdCancel => CommandCancel ?? (CommandCancel = new RelayCommand(CommandCancel_Executed, CommandCancel_CanExecuted));

    public ICommand CmdCreateItem => CommandCreateItem ?? (CommandCreateItem = new RelayCommand(CommandCreateItem_Executed, CommandCreateItem_CanExecuted));

    public ICommand CmdDeleteItem => CommandDeleteItem ?? (CommandDeleteItem = new RelayCommand(CommandDeleteItem_Executed, CommandDeleteItem_CanExecuted));

    public ICommand CmdJumpToRacetime => CommandJumpToRacetime ?? (CommandJumpToRacetime = new RelayCommand(CommandJumpToRacetime_Executed, CommandJumpToRacetime_CanExecuted));

    #endregion

    #region Methoden

    /// <summary>
    /// Drops the working item's subscription and clears it without a property notification, then
    /// reloads the list from the service.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();
      CurrentItem_Clean();
      // Invoke waits for the dispatcher, so the field is null before the reload starts.
      View.ViewDispatcher.Invoke(() =>
      {
        mCurrentItem = null;
      });
      TryGetDataFromDatabase();
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
      try
      {
        if (message == MvpMessages.SelectedContextChanged)
        {
          Refresh();
        }
        if (message == MvpMessages.ModelMetier_RaceItemsChanged)
        {
          WcfMsgSetRaceItems.Results results = args as WcfMsgSetRaceItems.Results;
          if (results == null)
          {
            return;
          }
          // Results carrying this client's InstanceId answer this client's own request; only those
          // clear HasChanges and IsWorking.
          if (results.InstanceId == mSrvClient.InstanceId && IsWorking)
          {
            HasChanges = false;
            IsWorking = false;
          }
          if (results.InstanceId == mSrvClient.InstanceId)
          {
            // Unsaved drafts (Id <= 0) are dropped, and the returned items are then merged by id.
            // ToList takes a snapshot because removing from Data during the Where would break the
            // enumeration.
            foreach (RaceItemViewModel draft in Data.Where(x => x.Id <= 0).ToList())
            {
              Data.Remove(draft);
            }
          }
          if (results.RaceItems != null)
          {
            RaceItem_IncomingChange(results.RaceItems);
          }
        }
        if (message == MvpMessages.ModelMetier_RaceItemsDeleted)
        {
          WcfMsgDeleteRaceItems.Results results = args as WcfMsgDeleteRaceItems.Results;
          if (results == null)
          {
            return;
          }
          if (results.InstanceId == mSrvClient.InstanceId && IsWorking)
          {
            HasChanges = false;
            IsWorking = false;
          }
          if (results.RaceitemIds != null)
          {
            RaceItem_IncomingDelete(results.RaceitemIds);
          }
        }
      }
      catch (Exception ex)
      {
        // Failures are logged as warnings and not rethrown, so one bad message does not stop later
        // ones.
        Logger.Warn(GetType().Name + $" > {nameof(OnMvpMsgreceived)}: {ex.Message}");
      }
    }

    public override void CloseView()
    {
      // cancel is read right after ShowConfirmationMessage returns, so only an answer given
      // through the callback before that return can stop the close.
      bool cancel = false;
      if (mHasChanges)
      {
        View.ShowConfirmationMessage("You have unsaved changes\nDiscard changes and close the view?",
          shouldClose =>
        {
          if (!shouldClose)
          {
            cancel = true;
          }
        }, ConfirmationMessageButtons.YesNo, "Confirmation");
      }

      if (cancel)
      {
        return;
      }

      CurrentItem_Clean();
      base.CloseView();
    }

    private void TryGetDataFromDatabase()
    {
      try
      {
        // The list is cleared first, so an empty or null result leaves it empty.
        IEnumerable<RaceItem> raceItems = mSrvRaceItem.GetAllRaceItems(mSrvContextSelector.CurrentSessionId);
        // The query runs on the calling thread; only the clear and the merge are queued to the
        // dispatcher, which owns Data.
        View.ViewDispatcher.InvokeAsync(() =>
        {
          Data.Clear();
          if (!raceItems.IsNullOrEmpty())
          {
            RaceItem_IncomingChange(raceItems.ToArray());
          }
        });
      }
      catch (Exception ex)
      {
        Logger.Error($"Error {nameof(TryGetDataFromDatabase)}: {ex.Message}");
      }
    }

    /// <summary>
    /// Copies the stored fields into a new view model that takes Id and SessionId through its
    /// constructor.
    /// </summary>
    private RaceItemViewModel ViewModel_Create(RaceItem raceItem)
    {
      RaceItemViewModel viewModel = new RaceItemViewModel(raceItem.Id, raceItem.SessionId)
      {
        Name = raceItem.Name,
        ItemType = raceItem.ItemType,
        PassingTime = raceItem.PassingTime,        
        RaceTime = raceItem.RaceTime,
        ReceivedTime = raceItem.ReceivedTime,
        SectorId = raceItem.SectorId,
        TotalStoppedTime = raceItem.TotalStoppedTime,
        ValueDouble = raceItem.ValueDouble
      };
      return viewModel;
    }

    /// <summary>
    /// Merges a batch into Data by Id. Unknown ids are added only when they belong to the session
    /// read once before the loop, so items from other sessions are ignored. Known ids have their
    /// fields overwritten in place. The loop runs through mDoUpdateWork, whose IsUpdating flag
    /// ViewModel_PropertyChanged checks.
    /// </summary>
    private void RaceItem_IncomingChange(RaceItem[] raceItems)
    {
      if (raceItems == null)
      {
        return;
      }

      try
      {
        long currentSessionId = mSrvContextSelector.CurrentSessionId;

        mDoUpdateWork.DoWorkIfNotUpdating(() =>
        {
          foreach (RaceItem raceItem in raceItems)
          {
            RaceItemViewModel foundItem = Data.FirstOrDefault(x => x.Id == raceItem.Id);
            if (foundItem == null)
            {
              if (raceItem.SessionId == currentSessionId)
              {
                RaceItemViewModel viewModel = ViewModel_Create(raceItem);
                viewModel.ViewDispatcher = this.View.ViewDispatcher;
                Data.Add(viewModel);

                // check if it is the currently selected item and fix reference
                if (CurrentItem != null && CurrentItem.Id == raceItem.Id)
                {
                  // The setter takes a fresh copy of the new row and moves the subscription to it.
                  CurrentItem = viewModel;
                }
                // In Single mode ViewBindingSelectedItem writes CurrentItem, so each added row
                // becomes current in turn. For example, a batch adding ids 5 and 6 leaves a copy
                // of 6 selected.
                if (ViewSelectionType == SelectionTypeMvp.Single)
                {
                  ViewBindingSelectedItem = viewModel;
                }
                else
                {
                  BindingSelectedItems.Add(viewModel);
                }
              }
            }
            else
            {
              // The saved fields of an existing row are refreshed.
              foundItem.Name = raceItem.Name;
              foundItem.ItemType = raceItem.ItemType;
              foundItem.PassingTime = raceItem.PassingTime;
              foundItem.RaceTime = raceItem.RaceTime;
              foundItem.ReceivedTime = raceItem.ReceivedTime;
              foundItem.SectorId = raceItem.SectorId;
              foundItem.TotalStoppedTime = raceItem.TotalStoppedTime;
              foundItem.ValueDouble = raceItem.ValueDouble;
            }
          }
        });
      }
      catch (Exception ex)
      {
        Logger.Error($"Error {nameof(RaceItem_IncomingChange)}: {ex.Message}");
      }
    }

    /// <summary>
    /// Matches are gathered first and removed afterwards, because removing from Data inside its own
    /// foreach would throw. Ids not present in Data are ignored.
    /// </summary>
    private void RaceItem_IncomingDelete(long[] raceItemIds)
    {
      if (raceItemIds == null)
      {
        return;
      }
      try
      {
        mDoUpdateWork.DoWorkIfNotUpdating(() =>
        {
          List<RaceItemViewModel> itemsToDelete = new List<RaceItemViewModel>();
          foreach (RaceItemViewModel item in Data)
          {
            if (raceItemIds.Contains(item.Id))
            {
              itemsToDelete.Add(item);
              // check if it is the currently selected item and deselect it
              if (CurrentItem != null && CurrentItem.Id == item.Id)
              {
                // Assigning null through the setter also removes the handler from the deleted
                // item.
                CurrentItem = null;
              }
            }
          }

          foreach (var item in itemsToDelete)
          {
            Data.Remove(item);
          }
        });
        
      }
      catch (Exception ex)
      {
        Logger.Error($"Error {nameof(RaceItem_IncomingDelete)}: {ex.Message}");
      }
    }

    /// <summary>
    /// Any property of the subscribed working item marks unsaved changes, unless the change comes
    /// from an update run by mDoUpdateWork.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!mDoUpdateWork.IsUpdating)
      {
        HasChanges = true;
      }
    }

    #region Command methodes

    /// <summary>
    /// Returns true when nothing changed or the request was sent. Returns false when validation
    /// fails or an exception is logged.
    /// </summary>
    private bool SaveItem()
    {
      try
      {
        if (mHasChanges)
        {
          if (!IsValid())
          {
            return false;
          }
          IsWorking = true;
          // RaceTime is derived from the session's first Threshold item. For example, PassingTime
          // 125000 with a threshold PassingTime of 120000 gives RaceTime 5000. Without a Threshold
          // item, the RaceTime already on the copy is sent.
          RaceItem previousRaceItem = mSrvRaceItem.GetAllRaceItems(mCurrentItem.SessionId, true).FirstOrDefault(x => x.ItemType == ItemType.Threshold);
          if (previousRaceItem != null)
          {            
            mCurrentItem.RaceTime = mCurrentItem.PassingTime - previousRaceItem.PassingTime;
          }
          // The request carries the working copy's Id, so a draft is sent with its non-positive
          // id.
          RaceItem newRaceItem = new RaceItem
          {
            Id = mCurrentItem.Id,
            SessionId = mCurrentItem.SessionId,
            Name = mCurrentItem.Name,
            ItemType = mCurrentItem.ItemType,
            PassingTime = mCurrentItem.PassingTime,
            RaceTime = mCurrentItem.RaceTime,
            ReceivedTime = mCurrentItem.ReceivedTime,
            SectorId = mCurrentItem.SectorId,
            TotalStoppedTime = mCurrentItem.TotalStoppedTime,
            ValueDouble = mCurrentItem.ValueDouble
          };
          mSrvRaceItem.AskSetRaceItems(new List<RaceItem> { newRaceItem });
        }
        return true;
      }
      catch (Exception e)
      {
        Logger.Error($"Error {nameof(CommandSave_Executed)}: {e.Message}");
        return false;
      }
      finally
      {
        // AskSetRaceItems waits for the server result, which is handled by then, so IsWorking is
        // cleared here on every path.
        IsWorking = false;
      }
    }

    /// <summary>
    /// Does nothing for no selection or a read-only item. Otherwise it asks for confirmation and
    /// reads the answer once ShowConfirmationMessage returns. IsWorking stays set until a
    /// RaceItemsDeleted result for this instance arrives, or an exception clears it.
    /// </summary>
    private void DeleteItem()
    {
      try
      {
        bool result = false;
        if (mCurrentItem == null)
        {
          return;
        }

        if (mCurrentItem.IsReadOnly)
        {
          return;
        }

        View.ShowConfirmationMessage("Are you sure to delete this message?",
          choice => { result = choice; }, ConfirmationMessageButtons.YesNo,
          "Confirmation");

        if (result)
        {
          long idToDelete = mCurrentItem.Id;
          IsWorking = true;
          mSrvRaceItem.AskDeleteRaceItems(new List<long> { idToDelete });          
        }
      }
      catch (Exception ex)
      {
        Logger.Error($"Error {nameof(CommandCancel_Executed)}: {ex.Message}");
        IsWorking = false;
      }
    }

    /// <summary>
    /// Checks run in order, and the first failure shows its message and stops. ValueDouble bounds
    /// are inclusive: 100 passes, 100.5 fails.
    /// </summary>
    private bool IsValid()
    {
      if (mCurrentItem == null)
      {
        return false;
      }
      if (string.IsNullOrWhiteSpace(mCurrentItem.Name))
      {
        View.DisplayMessage("Error", "The name of the race item must not be null or empty!");
        return false;
      }
      if (mCurrentItem.ItemType != ItemType.RelativeTime && mCurrentItem.ItemType != ItemType.Gap)
      {
        View.DisplayMessage("Error", "The type of the race item must be RelTime or Gap!");
        return false;
      }
      if (mCurrentItem.ValueDouble < 0 || mCurrentItem.ValueDouble > 100)
      {
        View.DisplayMessage("Error", "The value of the race message must be between 0 and 100!");
        return false;
      }
      return true;
    }

    private void CurrentItem_Clean()
    {
      if (mCurrentItem != null)
      {
        mCurrentItem.PropertyChanged -= ViewModel_PropertyChanged;
      }
    }

    private void CurrentItem_Prepare()
    {
      if (mCurrentItem != null)
      {
        mCurrentItem.PropertyChanged += ViewModel_PropertyChanged;
      }
    }   

    private void JumpToRacetime()
    {
      
      if (CurrentItem != null)
      {
        mSrvRaceTime.RaceTimeViewModel.MoveToRaceTime(CurrentItem.RaceTime);
      }
    }

    private void CommandSave_Executed(object obj)
    {
      SaveItem();
    }

    private void CommandCancel_Executed(object obj)
    {
      // HasChanges is cleared at once. The handler is removed before the revert is queued, so the
      // revert's own property changes cannot set it again.
      HasChanges = false;
      if (CurrentItem != null)
      {
        CurrentItem_Clean();
        View.ViewDispatcher.InvokeAsync(CurrentItem_Revert);
      }
    }

    /// <summary>
    /// Either discards a draft or replaces the working copy with the stored item from RaceItemMng.
    /// When that lookup returns null, the edited copy stays unsubscribed.
    /// </summary>
    private void CurrentItem_Revert()
    {
      CurrentSelectedProperty = string.Empty;
      // An Id of zero or less marks a row that was never saved, so there is nothing to reload and
      // the draft rows are removed.
      if (CurrentItem.Id <= 0)
      {
        HasChanges = false;
        foreach (RaceItemViewModel draft in Data.Where(x => x.Id <= 0).ToList())
        {
          Data.Remove(draft);
        }
        CurrentItem = null;
        return;
      }
      RaceItem raceItem = mSrvRaceItem.RaceItemMng.GetRaceItem(mCurrentItem.Id);
      if (raceItem != null)
      {
        mDoUpdateWork.DoWorkIfNotUpdating(() =>
        {
          // The setter copies the rebuilt view model and subscribes to it, so later edits mark
          // changes again.
          CurrentItem = ViewModel_Create(raceItem);
        });
      }
    }

    private void CommandDeleteItem_Executed(object obj)
    {
      DeleteItem();
    }

    private void CommandJumpToRacetime_Executed(object obj)
    {
      JumpToRacetime();
    }

    #endregion

    #region CanExecute

    private bool CommandSave_CanExecuted(object obj)
    {
      return mHasChanges && !IsWorking;
    }

    private bool CommandCancel_CanExecuted(object obj)
    {
      return mHasChanges && !IsWorking;
    }

    private bool CommandCreateItem_CanExecuted(object obj)
    {
      // Creating is limited to Admin users, with no pending edits and no request in flight.
      return mSrvClient.UserLevel == MvpUserLevel.Admin && !mHasChanges && !IsWorking;
    }

    /// <summary>
    /// How the view selects rows: one item (bound to CurrentItem) or several.
    /// </summary>
    public SelectionTypeMvp ViewSelectionType { get; set; } = SelectionTypeMvp.Single;

    /// <summary>
    /// Alias for CurrentItem, so selecting in the view goes through the same copy-and-subscribe
    /// setter.
    /// </summary>
    public RaceItemViewModel ViewBindingSelectedItem { get => CurrentItem; set => CurrentItem = value; }

    public ObservableCollection<RaceItemViewModel> BindingSelectedItems { get; } = new();

    private bool CommandDeleteItem_CanExecuted(object obj)
    {
      // Delete also needs a selected item that is not read-only.
      return mSrvClient.UserLevel == MvpUserLevel.Admin && mCurrentItem != null && !mCurrentItem.IsReadOnly && !mHasChanges && !IsWorking;
    }

    private bool CommandJumpToRacetime_CanExecuted(object obj)
    {
      return CurrentItem != null;
    }
    #endregion

    /// <summary>
    /// ReceivedTime stores the current UTC time as Unix epoch milliseconds. The item is added and
    /// selected on the dispatcher, and selecting it subscribes its copy, so the first edit enables
    /// Save.
    /// </summary>
    private void CommandCreateItem_Executed(object obj)
    {
      RaceItemViewModel newItem = new RaceItemViewModel
      {
        SessionId = mSrvContextSelector.CurrentSessionId,
        ItemType = ItemType.RelativeTime,
        Name = "New item",
        PassingTimeDateTime = DateTime.UtcNow,
        ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow)
      };
      View.ViewDispatcher.InvokeAsync(() =>
      {
        Data.Add(newItem);
        CurrentItem = newItem;
      });
    }

    #endregion
  }
}
