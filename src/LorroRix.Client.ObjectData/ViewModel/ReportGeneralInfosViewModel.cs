/*
 * Holds the event name, session name and local session date for a report header; each setter
 * raises its notification on every assignment, even when the value is unchanged.
 */
using Atom.Mvp.Wpf;
using System;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class ReportGeneralInfosViewModel : ViewModelBase
  {
    private string _eventName;
    private string _sessionName;
    /// <summary>
    /// Holds the date exactly as assigned; no time-zone conversion is done here.
    /// </summary>
    private DateTime _sessionDateLocale;
    public string EventName
    {
      get { return _eventName; }
      set
      {
        _eventName = value;
        OnPropertyChanged(nameof(EventName));
      }
    }
    public string SessionName
    {
      get { return _sessionName; }
      set
      {
        _sessionName = value;
        OnPropertyChanged(nameof(SessionName));
      }
    }
    public DateTime SessionDateLocale
    {
      get { return _sessionDateLocale; }
      set
      {
        _sessionDateLocale = value;
        OnPropertyChanged(nameof(SessionDateLocale));
      }
    }
  }
}
