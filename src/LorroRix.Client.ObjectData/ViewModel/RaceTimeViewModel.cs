/*
 * Holds the playback position of a race timeline and shows it to a WPF view as clock, session and
 * remaining time, with commands that seek and that play or pause. Every ClockTime change raises
 * notifications and calls RefreshSessionTime. That asks the owned SessionTimeCalculator for a
 * session time, and the calculator in turn reads ClockTime, UserIsMoving and SessionTime back from
 * this object. The begin, end and to-time commands and MoveToRaceTime set UserIsMoving while they
 * write ClockTime. They then clear it and post a RaceTimeValueChangedByUser message on a
 * thread-pool task.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.StaticData;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class RaceTimeViewModel : ViewModelBase
  {
    /// <summary>
    /// Guards reads and writes of _clockTime and the LastUpdateClockTime stamp; no other field is
    /// accessed under this lock.
    /// </summary>
    private object _padlock = new object();
    /// <summary>
    /// Length of the race timeline in milliseconds; the end and forward seeks clamp the clock to
    /// it.
    /// </summary>
    private double _raceTime = 0;
    private TimeSpan _sessionTime = new TimeSpan(0);
    private RaceTimeState _raceTimeState = RaceTimeState.Paused;
    private TimeSpan _clockTime = new TimeSpan(0);
    private string _formatedClockTimeEditable = string.Empty;
    private bool _hasEstimatedDuration = false;
    private TimeSpan _estimatedDuration = new TimeSpan(0);
    private SessionTimeCalculator _sessionTimeCalculator;
    /*
     * UI properties
     */
    private bool _playChecked = false;
    private bool _isLive;
    private bool _isReplayingLogs;
    private bool _controlEnabled;
    private TimeSpan? _sessionStartTime;
    /*
     * Commands
     */
    private ICommand _cmdStateChanged = null;
    private ICommand _cmdValueChangedByUser = null;
    private ICommand _cmdUserIsMoving = null;
    private ICommand _cmdMoveBack = null;
    private ICommand _cmdMoveForward = null;
    private ICommand _cmdMoveToTime = null;
    /*
     * Constructor
     */
    public RaceTimeViewModel()
    {
      // The calculator keeps this back-reference and reads ClockTime, UserIsMoving and SessionTime
      // through it, so it is created with this instance.
      _sessionTimeCalculator = new SessionTimeCalculator(this);
    }
    /*
     * Public members
     */
    public SessionTimeCalculator SessionTimeCalculator
    {
      get { return _sessionTimeCalculator; }
    }
    public double RaceTime
    {
      get { return _raceTime; }
      set
      {
        if (_raceTime != value)
        {
          _raceTime = value;
          OnPropertyChanged(nameof(RaceTime));
        }
      }
    }
    public RaceTimeState RaceTimeState
    {
      get { return _raceTimeState; }
      set
      {
        _raceTimeState = value;
        /* UI */
        OnPropertyChanged(nameof(RaceTimeState));
        // PlayChecked writes _raceTimeState directly rather than this property, so the two setters
        // do not call each other. This setter raises its notification even when the value is
        // unchanged.
        PlayChecked = _raceTimeState == RaceTimeState.Started;
      }
    }
    public TimeSpan ClockTime
    {
      get
      {
        lock (_padlock)
        {
          return _clockTime;
        }
      }
      set
      {
        // The comparison goes through the locking getter; the notifications and RefreshSessionTime
        // run after the lock is released, so binding handlers run without holding it.
        if (ClockTime != value) 
        {
          lock (_padlock)
          {
            _clockTime = value;
            LastUpdateClockTime = DateTime.UtcNow;
          }
          OnPropertyChanged(nameof(ClockTime));
          OnPropertyChanged(nameof(FormatedClockTime));
          OnPropertyChanged(nameof(ClockTimeMilliseconds));
          // Recomputes session time from the new clock position; while UserIsMoving is true the
          // calculator returns the current SessionTime, so the displayed session time stays where
          // it was.
          RefreshSessionTime();
        }
      }
    }
    public double ClockTimeMilliseconds
    {
      get { return ClockTime.TotalMilliseconds; }
      set
      {
        // Writes from the bound control are applied only when paused or while the user is
        // dragging; during playback they are silently dropped.
        if (RaceTimeState == RaceTimeState.Paused || UserIsMoving)
        {
          ClockTime = TimeSpan.FromMilliseconds(value);
        }
      }
    }
    public string FormatedClockTime
    {
      get
      {
        return AtomConverter.TimeSpan24ToString(ClockTime, "hh\\:mm\\:ss", false);
      }
    }
    public string FormatedClockTimeEditable
    {
      get { return _formatedClockTimeEditable; }
      set
      {
        if (_formatedClockTimeEditable != value)
        {
          _formatedClockTimeEditable = value;
          OnPropertyChanged(nameof(FormatedClockTimeEditable));
        }
      }
    }
    public string FormatedLocalTimeNow
    {
      get
      {
        // In a replay, or when not live, and with a known start, the time of day is the session
        // start plus the clock position: start 14:00:00 and clock 00:05:30 give 14:05:30.
        // Otherwise it is the current local wall time. Only the SessionStartTime setter raises
        // this property's notification here.
        if ((_isReplayingLogs || !_isLive) && _sessionStartTime.HasValue)
        {
          var time = _sessionStartTime.Value.Add(_clockTime);
          return time.ToString("hh\\:mm\\:ss");
        }
        else
        {
          return DateTimeHelper.UtcToLocal(DateTime.UtcNow).TimeOfDay.ToString("hh\\:mm\\:ss");
        }
      }
    }
    public DateTime LastUpdateClockTime { get; set; }
    public bool HasEstimatedDuration
    {
      get { return _hasEstimatedDuration; }
      set
      {
        if (_hasEstimatedDuration != value)
        {
          _hasEstimatedDuration = value;
          OnPropertyChanged(nameof(HasEstimatedDuration));
        }
      }
    }
    public TimeSpan EstimatedDuration
    {
      get { return _estimatedDuration; }
      set
      {
        if (_estimatedDuration != value)
        {
          _estimatedDuration = value;
          OnPropertyChanged(nameof(EstimatedDuration));
          OnPropertyChanged(nameof(FormatedRemainingTime));
        }
      }
    }
    public string FormatedRemainingTime
    {
      get
      {
        // With a 01:00:00 estimate, session time 00:59:59.400 leaves 0.6 s, which becomes 1.6 s
        // after the added second. Session time 00:00:00 gives 01:00:01, which the clamp brings
        // back to 01:00:00. Session time past the estimate gives zero.
        TimeSpan remain = _estimatedDuration - _sessionTime;
        if (remain.TotalMilliseconds < 0) remain = new TimeSpan(0);
        else
        {
          // Ceil to the next second so that UI tick(0) shows 1 second
          remain = remain.Add(TimeSpan.FromSeconds(1));
          if (remain > _estimatedDuration)
          {
            remain = _estimatedDuration;
          }
        }
        return AtomConverter.TimeSpan24ToString(remain, "hh\\:mm\\:ss", false);
      }
    }
    public TimeSpan SessionTime
    {
      get { return _sessionTime; }
    }
    public string FormatedSessionTime
    {
      get
      {
        return AtomConverter.TimeSpan24ToString(_sessionTime, "hh\\:mm\\:ss", false);
      }
    }
    public bool CanMove
    {
      // Equivalent to !IsLive || !PlayChecked: seeking is blocked only while a live session is
      // playing.
      get { return !IsLive || (IsLive && !PlayChecked); }
    }
    /// <summary>
    /// True while a seek or a drag is in progress; it lets ClockTimeMilliseconds accept writes
    /// during playback and makes SessionTimeCalculator.GetSessionTime return the current
    /// SessionTime unchanged.
    /// </summary>
    public bool UserIsMoving { get; set; } = false;

    // -------------------------------------------------------------
    // UI
    // -------------------------------------------------------------
    public bool PlayChecked
    {
      get { return _playChecked; }
      set
      {
        if (_playChecked != value)
        {
          _playChecked = value;
          // The state field is written directly, so no RaceTimeState notification is raised from
          // here.
          _raceTimeState = value ? RaceTimeState.Started : RaceTimeState.Paused;
          OnPropertyChanged(nameof(PlayChecked));
          OnPropertyChanged(nameof(CanMove));
        }
      }
    }
    public bool IsLive
    {
      get { return _isLive; }
      set
      {
        if (_isLive != value)
        {
          _isLive = value;
          OnPropertyChanged(nameof(IsLive));
          OnPropertyChanged(nameof(CanMove));
        }
      }
    }
    public bool IsReplayingLogs
    {
      get { return _isReplayingLogs; }
      set
      {
        if (_isReplayingLogs != value)
        {
          _isReplayingLogs = value;
          OnPropertyChanged(nameof(IsReplayingLogs));
        }
      }
    }
    public bool ControlEnabled
    {
      get { return _controlEnabled; }
      set
      {
        if (_controlEnabled != value)
        {
          _controlEnabled = value;
          OnPropertyChanged(nameof(ControlEnabled));
        }
      }
    }
    public TimeSpan? SessionStartTime
    {
      get { return _sessionStartTime; }
      set
      {
        if (_sessionStartTime != value)
        {
          _sessionStartTime = value;
          OnPropertyChanged(nameof(SessionStartTime));
          OnPropertyChanged(nameof(FormatedLocalTimeNow));
        }
      }
    }
    /*
     * Commands
     */
    public ICommand CmdStateChanged
    {
      get
      {
        if(_cmdStateChanged == null) {
          _cmdStateChanged = new RelayCommand((o) =>
          {
            // The state is read from _playChecked when the command runs and captured before the
            // task is queued, so the message carries the value at that moment even if the toggle
            // changes again.
            RaceTimeState state = _playChecked ? RaceTimeState.Started : RaceTimeState.Paused;
            Task.Run(() => {
              MvpMsgManager.Instance.Send("RaceTimeStatusChanged", state);
            });
          });
        }
        return _cmdStateChanged;
      }
    }
    public ICommand CmdMovetoBegin
    {
      get
      {
        // A new command object is built on each read of this property, unlike the cached commands
        // further down; it can execute only when CanMove holds and the clock is past zero.
        return new RelayCommand(
        (o) =>
        {
          try
          {
            UserIsMoving = true;
            ClockTime = TimeSpan.FromMilliseconds(0);
          }
          finally
          {
            // The finally block posts the message even if setting ClockTime threw. The task reads
            // _raceTime when it runs, so the payload is the race length rather than the new clock
            // position.
            Task.Run(() =>
            {
              MvpMsgManager.Instance.Send("RaceTimeValueChangedByUser", _raceTime);
            });
            UserIsMoving = false;
          }
        },
        (canExecute) => {
          return CanMove && ClockTime.TotalMilliseconds > 0;
        });
      }
    }
    public ICommand CmdMovetoEnd
    {
      get
      {
        return new RelayCommand(
        (o) =>
        {
          try
          {
            UserIsMoving = true;
            // Jumps to the end of the timeline at RaceTime milliseconds; can-execute turns false
            // once the clock has reached that point.
            ClockTime = TimeSpan.FromMilliseconds(_raceTime);
          }
          finally
          {
            Task.Run(() =>
            {
              MvpMsgManager.Instance.Send("RaceTimeValueChangedByUser", _raceTime);
            });
            UserIsMoving = false;
          }
        },
        (canExecute) => {
          return CanMove && ClockTime.TotalMilliseconds < _raceTime;
        });
      }
    }
    public ICommand CmdValueChangedByUser
    {
      get
      {
        if(_cmdValueChangedByUser == null)
        {
          _cmdValueChangedByUser = new RelayCommand((o) => {
            // Clears the drag flag set by CmdUserIsMoving and announces the change; it does not
            // write ClockTime itself.
            UserIsMoving = false;
            Task.Run(() =>
            {
              MvpMsgManager.Instance.Send("RaceTimeValueChangedByUser", _raceTime);
            });
          });
        }
        return _cmdValueChangedByUser;
      }
    }
    public ICommand CmdUserIsMoving
    {
      get
      {
        if(_cmdUserIsMoving == null)
        {
          _cmdUserIsMoving = new RelayCommand((o) => {
            // Set when a drag begins so that ClockTimeMilliseconds accepts writes during playback;
            // CmdValueChangedByUser clears it.
            UserIsMoving = true;
          });
        }
        return _cmdUserIsMoving;

      }
    }
    public ICommand CmdMoveBack
    {
      get
      {
        if (_cmdMoveBack == null)
        {
          _cmdMoveBack = new RelayCommand(
            (o) =>
            {
              // Steps back 10 seconds and clamps at zero, so 00:00:07 becomes 00:00:00.
              // UserIsMoving is not set before the write, so session time is recomputed from the
              // new position, and no RaceTimeValueChangedByUser message is sent.
              TimeSpan newTime = ClockTime.Add(TimeSpan.FromSeconds(-10));
              if (newTime.TotalMilliseconds < 0)
              {
                newTime = TimeSpan.FromSeconds(0);
              }
              ClockTime = newTime;
              UserIsMoving = false;
            },
            (o) =>
            {
              return ClockTime.TotalMilliseconds > 0;
            }
          );
        }
        return _cmdMoveBack;
      }
    }
    public ICommand CmdMoveForward
    {
      get
      {
        if (_cmdMoveForward == null)
        {
          _cmdMoveForward = new RelayCommand(
            (o) =>
            {
              // Steps forward 10 seconds and clamps to RaceTime: clock 120 s with RaceTime 125000
              // ms lands on 125 s. Neither the back nor the forward command checks CanMove.
              TimeSpan newTime = ClockTime.Add(TimeSpan.FromSeconds(10));
              if (newTime.TotalMilliseconds > _raceTime)
              {
                newTime = TimeSpan.FromMilliseconds(_raceTime);
              }
              ClockTime = newTime;
              UserIsMoving = false;
            },
            (o) =>
            {
              return ClockTime.TotalMilliseconds < _raceTime;
            }
          );
        }
        return _cmdMoveForward;
      }
    }
    public ICommand CmdMoveToTime
    {
      get
      {
        if (_cmdMoveToTime == null)
        {
          _cmdMoveToTime = new RelayCommand(
             (o) =>
             {
               bool clockTargeted = false;
               try
               {
                 UserIsMoving = true;
                 // Splits FormatedClockTimeEditable on colons; any part count other than three
                 // returns early, and the finally block still clears UserIsMoving.
                 string[] time = _formatedClockTimeEditable.Split(':');
                 if(time == null || time.Length != 3)
                 {
                   return;
                 }
                 if(Int32.TryParse(time[0], out var hour) && Int32.TryParse(time[1], out var minute) && Int32.TryParse(time[2], out var second))
                 {
                  // The parts are combined arithmetically, so minutes or seconds above 59 carry
                  // over: "00:90:00" gives 01:30:00. A target beyond RaceTime is clamped, so
                  // "02:00:00" against RaceTime 5400000 ms lands on 01:30:00.
                  TimeSpan newTime = new TimeSpan(hour, minute, second);
                   // Entering the current position leaves clockTargeted false, so no message is
                   // sent.
                   if(newTime != ClockTime)
                   {
                     clockTargeted = true;
                     if (newTime.TotalMilliseconds <= _raceTime)
                     {
                       ClockTime = newTime;
                     }
                     else
                     {
                       ClockTime = TimeSpan.FromMilliseconds(_raceTime);
                     }
                   }
                 }
               }
               catch(Exception)
               {
               }
               finally
               {
                 // Exceptions from parsing or the TimeSpan constructor are swallowed by the empty
                 // catch; the message goes out only when a new target was applied.
                 if(clockTargeted)
                 {
                   Task.Run(() =>
                   {
                     MvpMsgManager.Instance.Send("RaceTimeValueChangedByUser", _raceTime);
                   });
                 }
                 UserIsMoving = false;
               }
             }
          );
        }
        return _cmdMoveToTime;
      }
    }
    public void RefreshSessionTime()
    {
      // Only the session-time and remaining-time strings are notified, and the remaining time is
      // skipped when no estimated duration is set.
      _sessionTime = _sessionTimeCalculator.GetSessionTime();
      OnPropertyChanged(nameof(FormatedSessionTime));
      if (_hasEstimatedDuration)
      {
        OnPropertyChanged(nameof(FormatedRemainingTime));
      }
    }
    public void MoveToRaceTime(double racetime)
    {
      // Public seek that is ignored while a live session is playing; the target is not clamped to
      // RaceTime here.
      if (CanMove)
      {
        try
        {
          UserIsMoving = true;
          ClockTime = TimeSpan.FromMilliseconds(racetime);
        }
        finally
        {
          Task.Run(() =>
          {
            MvpMsgManager.Instance.Send("RaceTimeValueChangedByUser", _raceTime);
          });
          UserIsMoving = false;
        }
      }
    }

  }
}
