/*
 * Pit passing record whose private fields form the serialized contract. Each of its properties
 * funnels through Set, which applies the read-only check and sends the change notice. Key,
 * ParentId and ItemId map the entity and parent-item interfaces onto Id and CarId.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

/// <summary>
/// A pit in or pit out passing of a car (TimeType IN or OUT, or a timing passing), with the time
/// spent in InOut_Time. Every setter throws while IsReadOnly is set.
/// </summary>
[DataContract]
public class InOutTime : ReadOnlyViewModelBase, IEntity, ITimeObject, IObjectWithContext, IParentIdItemId<long, long>
{
    /// <summary>
    /// The contract members are these fields, named as declared and ordered 1 to 10, so renaming a
    /// field changes the serialized form. A new field takes the next Order.
    /// </summary>
    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _carId;
    [DataMember(Order = 3)] private long _sessionId;
    [DataMember(Order = 4)] private TimeType _timeType;
    [DataMember(Order = 5)] private int _lapNumber;
    [DataMember(Order = 6)] private double _inOutTime;
    [DataMember(Order = 7)] private long _passingTime;
    [DataMember(Order = 8)] private double _raceTime;
    [DataMember(Order = 9)] private string _externalId;
    [DataMember(Order = 10)] private long _receivedTime;

    /// <summary>
    /// The read-only check runs before the write, so a refused set leaves the field unchanged. The
    /// change is raised even when the new value equals the old.
    /// </summary>
    private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        if (IsReadOnly) throw GetNoEditableException();
        field = value;
        OnPropertyChanged(name);
    }

    public long Id { get => _id; set => Set(ref _id, value); }
    public long CarId { get => _carId; set => Set(ref _carId, value); }
    public long SessionId { get => _sessionId; set => Set(ref _sessionId, value); }
    public TimeType TimeType { get => _timeType; set => Set(ref _timeType, value); }
    public int LapNumber { get => _lapNumber; set => Set(ref _lapNumber, value); }
    public double InOut_Time { get => _inOutTime; set => Set(ref _inOutTime, value); }
    public long PassingTime { get => _passingTime; set => Set(ref _passingTime, value); }
    public double RaceTime { get => _raceTime; set => Set(ref _raceTime, value); }
    public string ExternalId { get => _externalId; set => Set(ref _externalId, value); }
    public long ReceivedTime { get => _receivedTime; set => Set(ref _receivedTime, value); }

    [Browsable(false), IgnoreDataMember]
    public object Key
    {
        get => Id;
        // A null set is ignored. Any other value is unboxed to long, so a boxed int such as 5
        // throws InvalidCastException. The write goes through Id, so it also refuses a read-only
        // object.
        set
        {
            if (value is null) return;
            Id = (long)value;
        }
    }

    /// <summary>
    /// True for Id 0 or any negative Id.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Passings are grouped under their car.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public long ParentId => CarId;

    [Browsable(false), IgnoreDataMember]
    public long ItemId => Id;

    /// <summary>
    /// Copies every field; the clone starts writable.
    /// </summary>
    public override object Clone()
    {
        // The initializer sets the private fields and not the properties, so a read-only source
        // clones without an exception and no PropertyChanged is raised.
        return new InOutTime
        {
            _id = _id, _carId = _carId, _sessionId = _sessionId, _timeType = _timeType, _lapNumber = _lapNumber,
            _inOutTime = _inOutTime, _passingTime = _passingTime, _raceTime = _raceTime,
            _externalId = _externalId, _receivedTime = _receivedTime,
        };
    }
}
