/*
 * Exposes one chosen car's identity and visibility as bindable properties, and builds from them
 * the item that stores the choice in a saved report. The view binds to the notifying setters;
 * CreatePersistenceData reads their current values when the report is saved.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;

namespace LorroRix.Client.ObjectData.ViewModel
{
  /// <summary>
  /// The car picked for speed analysis, identified by car, session, lap and lap-time ids. Setters
  /// raise a notification only when the value changes.
  /// </summary>
  public class SelectedInstantSpeedCarViewModel: ViewModelBase
  {
    private long _carId;
    private long _sessionId;
    private int _lapNumber;
    private long _lapTimeId;
    private string _name;
    public long CarId
    {
      get { return _carId; }
      set
      {
        if (_carId != value)
        {
          _carId = value;
          OnPropertyChanged(nameof(CarId));
        }
      }
    }
    public long SessionId
    {
      get { return _sessionId; }
      set
      {
        if (_sessionId != value)
        {
          _sessionId = value;
          OnPropertyChanged(nameof(SessionId));
        }
      }
    }
    public int LapNumber
    {
      get { return _lapNumber; }
      set
      {
        if (_lapNumber != value)
        {
          _lapNumber = value;
          OnPropertyChanged(nameof(LapNumber));
        }
      }
    }
    public long LapTimeId
    {
      get { return _lapTimeId; }
      set
      {
        if (_lapTimeId != value)
        {
          _lapTimeId = value;
          OnPropertyChanged(nameof(LapTimeId));
        }
      }
    }
    public string Name
    {
      get { return _name; }
      set
      {
        // String comparison is by value, so assigning an equal string raises nothing, while
        // changing null to empty counts as a change.
        if (_name != value)
        {
          _name = value;
          OnPropertyChanged(nameof(Name));
        }
      }
    }
    /// <summary>
    /// The car starts visible until it is hidden explicitly.
    /// </summary>
    private bool _isVisible = true;
    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        if (_isVisible != value)
        {
          _isVisible = value;
          OnPropertyChanged(nameof(IsVisible));
        }
      }
    }

    /// <summary>
    /// CarNumber and DataType are plain auto-properties, so changing them raises no notification.
    /// </summary>
    public string CarNumber { get; set; }

    public Entities.InstantSpeedDataType DataType { get; set; }

    /// <summary>
    /// Only car, session, lap number, lap-time id and name are copied; IsVisible, CarNumber and
    /// DataType are not part of the persisted item.
    /// </summary>
    public PersistenceData.Reports.InstantSpeedCarItemPersistenceData CreatePersistenceData() => new()
    {
      CarId = CarId, SessionId = SessionId, LapNumber = LapNumber, LapTimeId = LapTimeId, Name = Name
    };
  }
}
