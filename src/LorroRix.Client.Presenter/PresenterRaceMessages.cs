/*
 * Shows the race messages held by the message service and tracks the one with the latest
 * PassingTime. A single selected message can be used to move the race time view. Refresh binds
 * Data to the service's list and scans it for the latest message. DataRefreshed messages trigger
 * Refresh, added-message broadcasts replace LastMessage directly, and the refresh command only
 * broadcasts a data request.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.IService.Service;

namespace LorroRix.Client.Presenter
{
  public class PresenterRaceMessages : PresenterBaseWpf<IViewRaceMessages>, IPresenterRaceMessages
  {
    #region Private Variables 

    private readonly IServiceRaceMessage mSrvMsg;
    private readonly IServiceRaceTime mSrvRaceTime;
    private CrossThreadBindingList<RaceMessageViewModel> mData;
    private RaceMessageViewModel mLastMessage;

    #endregion

    public PresenterRaceMessages(IViewRaceMessages view, IServiceRaceMessage srvMessages, IServiceRaceTime srvRaceTime) : base(view)
    {
      mSrvMsg = srvMessages;
      mSrvRaceTime = srvRaceTime;

      SubscribeMvpMsg(MvpMessages.ModelMetier_RaceMessageAdded, MsgPriority.Before);
      // Subscribed under the nameof string; OnMvpMsgreceived compares against the same nameof, so
      // both must change together.
      SubscribeMvpMsg(nameof(MvpMessages.DataRefreshed), MsgPriority.Major);      
    }

    #region Props

    public CrossThreadBindingList<RaceMessageViewModel> Data
    {
      get { return mData; }
      set
      {
        mData = value;
        OnPropertyChanged(nameof(Data));
      }
    }

    public RaceMessageViewModel LastMessage
    {
      get { return mLastMessage; }
      set
      {
        mLastMessage = value;
        OnPropertyChanged(nameof(LastMessage));
      }
    }

    public ObservableCollection<RaceMessageViewModel> SelectedRows { get; } = new ObservableCollection<RaceMessageViewModel>();
    #endregion

    #region MVP

    private ICommand CommandJumpToRacetime;

    public ICommand CmdJumpToRacetime => CommandJumpToRacetime ?? (CommandJumpToRacetime = new RelayCommand(CommandJumpToRacetime_Executed, CommandJumpToRacetime_CanExecute));

    private ICommand CommandRefresh;

    public ICommand CmdRefresh => CommandRefresh ?? (CommandRefresh = new RelayCommand(CommandRefresh_Executed));
    #endregion

    #region Methoden

    public override void Refresh()
    {
      try
      {
        base.Refresh();
        // The list comes from the service and is not copied.
        mData = mSrvMsg.ViewModelMessages;
        OnPropertyChanged(nameof(Data));
        if (mData != null)
        {
          mLastMessage = null;
          // The scan runs over an array snapshot rather than the live list. The strict comparison
          // keeps the first of equal times: PassingTimes 10, 30, 30 select the first 30.
          RaceMessageViewModel[] messages = mData.ToArray();
          foreach (RaceMessageViewModel message in messages)
          {
            if (mLastMessage == null)
            {
              mLastMessage = message;
            }
            else
            {
              if (mLastMessage.PassingTime < message.PassingTime)
              {
                mLastMessage = message;
              }
            }
          }
          // With a null list, LastMessage keeps its previous value and only Data is notified.
          OnPropertyChanged(nameof(LastMessage));
        }
      }
      catch (Exception ex)
      {
        Logger.Warn($"{nameof(PresenterRaceMessages)} ({nameof(Refresh)}): " + ex.Message);
      }
      
    }
    

    public override void OnMvpMsgreceived(string message, object args)
    {
      try
      {
        if (message == nameof(MvpMessages.DataRefreshed))
        {
          Refresh();
        }        
        if (message == MvpMessages.ModelMetier_RaceMessageAdded)
        {
          RaceMessageViewModel vm = args as RaceMessageViewModel;
          // No PassingTime check is made here. An args value that is not a RaceMessageViewModel
          // sets LastMessage to null.
          LastMessage = vm;
        }
      }
      catch (Exception ex)
      {
        Logger.Warn($"Anomaly {nameof(PresenterRaceMessages)} ({nameof(OnMvpMsgreceived)}): " + ex.Message);
      }
    }

    private void JumpToRacetime()
    {
      if (SelectedRows != null && SelectedRows.Count == 1)
      {
        RaceMessageViewModel message = SelectedRows[0];
        if(message != null)
        {
          if (message.RaceTime.HasValue)
          {
            // The TimeSpan is passed as total milliseconds. A message without RaceTime leaves the
            // race time unchanged.
            mSrvRaceTime.RaceTimeViewModel.MoveToRaceTime(message.RaceTime.Value.TotalMilliseconds);
          }
        }
      }
    }

    private void CommandJumpToRacetime_Executed(object obj)
    {
      JumpToRacetime();
    }

    private bool CommandJumpToRacetime_CanExecute(object arg)
    {
      // Exactly one selected row is required, matching the check in JumpToRacetime.
      return SelectedRows != null && SelectedRows.Count == 1;
    }

    private void CommandRefresh_Executed(object obj)
    {
      // Only broadcasts the request; the list is reloaded when a DataRefreshed message comes back.
      SendMvpMsg(nameof(MvpMessages.RaceDataRequested));
    }

    #endregion
  }
}
