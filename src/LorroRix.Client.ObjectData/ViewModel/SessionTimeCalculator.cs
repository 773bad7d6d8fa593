/*
 * Works out the elapsed session time that RaceTimeViewModel shows from race items and the view
 * model's clock. UpdateSessionTime folds each item of the current session into four values: a
 * running flag, a start passing time, the last pause passing time and a total stopped time. It
 * calls back RefreshSessionTime only when one of them changes, and the view model then calls
 * GetSessionTime. Passing times are used directly as milliseconds, while the total stopped time is
 * multiplied by 1000.
 */
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class SessionTimeCalculator
  {
    private bool _isSessionRunning = true;
    private long _sessionStartPassingTime = 0;
    private double _stoppedTotalTime = 0;
    private long _lastStoppedPassingTime = 0;
    private RaceTimeViewModel _raceTimeViewModel;
    public SessionTimeCalculator(RaceTimeViewModel raceTimeViewModel)
    {
      _raceTimeViewModel = raceTimeViewModel;
    }
    /**
     * Public members
     */
    public bool IsSessionRunning
    {
      get { return _isSessionRunning; }
    }
    public long SessionStartPassingTime
    {
      get { return _sessionStartPassingTime; }
    }
    public double StoppedTotalTime
    {
      get { return _stoppedTotalTime; }
    }
    public long LastStoppedPassingTime
    {
      get { return _lastStoppedPassingTime; }
    }
    /// <summary>
    /// Returns to the constructor state: running, with all times at zero.
    /// </summary>
    public void Reset()
    {
      _isSessionRunning = true;
      _sessionStartPassingTime = 0;
      _stoppedTotalTime = 0;
      _lastStoppedPassingTime = 0;
    }
    /// <summary>
    /// Update private members with the RaceItem instance
    /// </summary>
    /// <param name="raceItem"></param>
    public void UpdateSessionTime(Session session, RaceItem raceItem)
    {
      if (session == null)
      {
        return;
      }
      // Items with no session match, or with no view model to refresh, are ignored.
      if (raceItem == null || _raceTimeViewModel == null || raceItem.SessionId != session.Id)
      {
        return;
      }
      bool mustBeRefreshed = false;
      switch (raceItem.ItemType)
      {
        case ItemType.ActiveSession:
          _sessionStartPassingTime = raceItem.PassingTime;
          _isSessionRunning = true;
          mustBeRefreshed = true;
          break;
        case ItemType.LiveTimingSop:
        case ItemType.FullCourseYellow:
        case ItemType.SafetyCar:
        case ItemType.RedFlag:
        case ItemType.GreenFlag:
        case ItemType.Warmup:
        case ItemType.VisualWarmup:
        case ItemType.LeaderInactiv:
        case ItemType.StatusOther:
        case ItemType.SessionEndingOther:
        case ItemType.ClassificationOther:
        case ItemType.RecordingStatus:
        case ItemType.DynamicRaceTiming:
        case ItemType.Other:
          if (!_isSessionRunning)
          {
            mustBeRefreshed = true;
          }
          _isSessionRunning = true;
          break;
        case ItemType.RacePaused:
          // A new pause time is recorded and triggers a refresh, and a repeated one refreshes only
          // if the session was still running. Only race sessions stop the clock on a pause.
          if (_lastStoppedPassingTime != raceItem.PassingTime)
          {
            _lastStoppedPassingTime = raceItem.PassingTime;
            mustBeRefreshed = true;
          }
          else if (_isSessionRunning)
          {
            mustBeRefreshed = true;
          }
          if (session.SessionType == SessionType.Race)
          {
            _isSessionRunning = false;
          }
          break;
        case ItemType.CarEvent:
        case ItemType.CarEnterPits:
        case ItemType.CarLeavePits:
        case ItemType.TrackInaccuracy:
          return; // no need to verify total time
        default:
          return;
      }
      // A zero total is never stored, so once a positive stopped time is held, only another
      // positive value replaces it.
      if (raceItem.TotalStoppedTime > 0 && _stoppedTotalTime != raceItem.TotalStoppedTime)
      {
        // there is a stop of total time
        _stoppedTotalTime = raceItem.TotalStoppedTime;
        mustBeRefreshed = true;
      }
      if (mustBeRefreshed)
      {
        _raceTimeViewModel.RefreshSessionTime();
      }
    }
    //------------------------------------------------------------------------------------------
    public TimeSpan GetSessionTime()
    {
      if (_raceTimeViewModel == null)
      {
        return TimeSpan.FromSeconds(0);
      }
      // During a seek the current value is returned unchanged, so session time holds still while
      // the clock moves.
      if (_raceTimeViewModel.UserIsMoving)
      {
        return _raceTimeViewModel.SessionTime;
      }
      double sessionTimeMilliSeconds = 0;
      if(_isSessionRunning)
      {
        // While running, clock 00:10:00 (600000 ms) with 30 s stopped gives 570000 ms, or
        // 00:09:30. While paused, a pause at passing time 900000 with a start at 100000 and 60 s
        // stopped gives 740000 ms.
        sessionTimeMilliSeconds = _raceTimeViewModel.ClockTime.TotalMilliseconds - (_stoppedTotalTime * 1000);
      }
      else
      {
        sessionTimeMilliSeconds = _lastStoppedPassingTime - _sessionStartPassingTime - (_stoppedTotalTime * 1000);
      }
      return TimeSpan.FromMilliseconds(sessionTimeMilliSeconds);
    }
  }
}
