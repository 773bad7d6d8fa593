/*
 * Holds one lap of a car as a data-contract entity. Its serialized state is the eighteen private
 * fields, ordered 1 to 18. Every public property setter goes through Set, which refuses writes
 * while IsReadOnly is set and otherwise raises a property-changed notification. The computed
 * members are excluded from serialization and from property grids: IsInProgress, the text forms,
 * Key, IsNewEntity, ParentId and ItemId. Key and IsNewEntity expose Id to generic entity code, and
 * ParentId with ItemId pair the car with the lap id.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

/// <summary>
/// One lap of a car in a session, as the timing stream gives it, with the flags the user edits
/// (IsUsed, retirement, tyre change, comment). Every setter throws while IsReadOnly is set.
/// </summary>
[DataContract]
public class LapTime : ReadOnlyViewModelBase, IEntity, ITimeObject, IObjectWithContext, IParentIdItemId<long, long>
{
    /// <summary>
    /// Order sets each field's position in the serialized form, so a new field takes the next
    /// number after 18 rather than shifting the existing ones.
    /// </summary>
    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _sessionId;
    [DataMember(Order = 3)] private long _carId;
    [DataMember(Order = 4)] private long? _driverId;
    [DataMember(Order = 5)] private int _lapNumber;
    /// <summary>
    /// Zero or below here makes IsInProgress true.
    /// </summary>
    [DataMember(Order = 6)] private double _laptime;
    [DataMember(Order = 7)] private long _passingTime;
    [DataMember(Order = 8)] private LapType _lapType;
    [DataMember(Order = 9)] private TimeType _timeType;
    [DataMember(Order = 10)] private bool _isUsed;
    [DataMember(Order = 11)] private double _raceTime;
    [DataMember(Order = 12)] private bool _isRetired;
    [DataMember(Order = 13)] private int _isRetiredLapNumber;
    [DataMember(Order = 14)] private string _externalId;
    [DataMember(Order = 15)] private long _receivedTime;
    [DataMember(Order = 16)] private bool _isManualTyreChange;
    [DataMember(Order = 17)] private bool _isTyreChanged;
    [DataMember(Order = 18)] private string _comment;

    /// <summary>
    /// CallerMemberName fills name with the calling property, so a write through the Laptime setter
    /// reports "Laptime" without the setter passing it.
    /// </summary>
    private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        // The check comes before the assignment, so a rejected write leaves the field as it was.
        if (IsReadOnly) throw GetNoEditableException();
        field = value;
        // Raised on every successful write, even when the new value equals the old one, since no
        // comparison is made.
        OnPropertyChanged(name);
    }

    public long Id { get => _id; set => Set(ref _id, value); }
    public long SessionId { get => _sessionId; set => Set(ref _sessionId, value); }
    public long CarId { get => _carId; set => Set(ref _carId, value); }
    public long? DriverId { get => _driverId; set => Set(ref _driverId, value); }
    public int LapNumber { get => _lapNumber; set => Set(ref _lapNumber, value); }
    /// <summary>
    /// Lap duration in milliseconds.
    /// </summary>
    public double Laptime { get => _laptime; set => Set(ref _laptime, value); }
    public long PassingTime { get => _passingTime; set => Set(ref _passingTime, value); }
    public LapType LapType { get => _lapType; set => Set(ref _lapType, value); }
    public TimeType TimeType { get => _timeType; set => Set(ref _timeType, value); }
    public bool IsUsed { get => _isUsed; set => Set(ref _isUsed, value); }
    public double RaceTime { get => _raceTime; set => Set(ref _raceTime, value); }
    public bool IsRetired { get => _isRetired; set => Set(ref _isRetired, value); }
    public int IsRetiredLapNumber { get => _isRetiredLapNumber; set => Set(ref _isRetiredLapNumber, value); }
    public string ExternalId { get => _externalId; set => Set(ref _externalId, value); }
    public long ReceivedTime { get => _receivedTime; set => Set(ref _receivedTime, value); }
    public bool IsManualTyreChange { get => _isManualTyreChange; set => Set(ref _isManualTyreChange, value); }
    public bool IsTyreChanged { get => _isTyreChanged; set => Set(ref _isTyreChanged, value); }
    public string Comment { get => _comment; set => Set(ref _comment, value); }

    /// <summary>
    /// A lap with no time yet is still being driven.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsInProgress => _laptime <= 0;

    /// <summary>
    /// The lap time as text ("1:23.456"), and the lap number before it ("12 - 1:23.456").
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public string StrLaptime => _laptime.DoubleToFormatedTimespan(hideFrontZero: true);

    [Browsable(false), IgnoreDataMember]
    public string LapNumAndLapTime => $"{LapNumber} - {StrLaptime}";

    /// <summary>
    /// Boxes Id as object for code that handles entities generically.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public object Key
    {
        get => Id;
        set
        {
            // A null key leaves Id unchanged. Any other value must be a boxed long, or the cast
            // throws InvalidCastException; a boxed int throws too.
            if (value is null) return;
            // Goes through the Id setter, so this also throws while read-only.
            Id = (long)value;
        }
    }

    /// <summary>
    /// A lap built with the default Id of 0 counts as new, and so does any negative id.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Laps are grouped under their car.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public long ParentId => CarId;

    /// <summary>
    /// Together with ParentId, this keys a lap by car id and lap id.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public long ItemId => Id;

    /// <summary>
    /// Copies every field; the clone starts writable.
    /// </summary>
    public override object Clone()
    {
        // Assigns the backing fields directly in an object initializer, bypassing Set. The copy
        // therefore raises no property-changed events and does no read-only check. A field added
        // to the class must be added here too, or the clone keeps its default value.
        return new LapTime
        {
            _id = _id, _sessionId = _sessionId, _carId = _carId, _driverId = _driverId, _lapNumber = _lapNumber,
            _laptime = _laptime, _passingTime = _passingTime, _lapType = _lapType, _timeType = _timeType,
            _isUsed = _isUsed, _raceTime = _raceTime, _isRetired = _isRetired, _isRetiredLapNumber = _isRetiredLapNumber,
            _externalId = _externalId, _receivedTime = _receivedTime, _isManualTyreChange = _isManualTyreChange,
            _isTyreChanged = _isTyreChanged, _comment = _comment,
        };
    }
}
