/*
 * Holds one intermediate time of a car on a lap as a data-contract entity. Its fields are
 * serialized directly in a fixed order, while every public setter goes through Set, which refuses
 * writes on a locked instance and raises a change notice. Key, ParentId and ItemId expose the id
 * and car id to generic entity and grouping code. The Is... flags classify the entry by inclusive
 * TimeType ranges, and Clone copies the fields into a new instance.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

/// <summary>
/// An intermediate (sector, loop or extra section) time of a car on a lap; TimeType tells which
/// one. Every setter throws while IsReadOnly is set.
/// </summary>
[DataContract]
public class InterTime : ReadOnlyViewModelBase, IEntity, ITimeObject, IObjectWithContext, IParentIdItemId<long, long>
{
    /// <summary>
    /// The Order values fix the serialized layout, so renumbering changes stored or exchanged data.
    /// The serializer fills these fields directly, without going through the setters.
    /// </summary>
    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _carId;
    [DataMember(Order = 3)] private long _sessionId;
    [DataMember(Order = 4)] private TimeType _timeType;
    [DataMember(Order = 5)] private int _lapNumber;
    [DataMember(Order = 6)] private double _intermediaryTime;
    [DataMember(Order = 7)] private long _passingTime;
    [DataMember(Order = 8)] private double _raceTime;
    [DataMember(Order = 9)] private string _externalId;
    [DataMember(Order = 10)] private long _receivedTime;
    [DataMember(Order = 11)] private long _driverId;

    /// <summary>
    /// CallerMemberName fills name with the calling property, so each notice names its own
    /// property. The read-only check runs before the assignment, so a locked instance is left
    /// unchanged when it throws. A notice is raised even when the new value equals the old one.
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
    /// <summary>
    /// Duration of the intermediate in seconds.
    /// </summary>
    public double IntermediaryTime { get => _intermediaryTime; set => Set(ref _intermediaryTime, value); }
    public long PassingTime { get => _passingTime; set => Set(ref _passingTime, value); }
    public double RaceTime { get => _raceTime; set => Set(ref _raceTime, value); }
    public string ExternalId { get => _externalId; set => Set(ref _externalId, value); }
    public long ReceivedTime { get => _receivedTime; set => Set(ref _receivedTime, value); }
    public long DriverId { get => _driverId; set => Set(ref _driverId, value); }

    [Browsable(false), IgnoreDataMember]
    public object Key
    {
        get => Id;
        set
        {
            if (value is null) return;
            // Goes through the Id setter, so the read-only check applies and the notice names Id.
            // A value that is not a boxed long throws InvalidCastException on the unboxing cast.
            Id = (long)value;
        }
    }

    [Browsable(false), IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Intermediates are grouped under their car.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public long ParentId => CarId;

    [Browsable(false), IgnoreDataMember]
    public long ItemId => Id;

    /// <summary>
    /// Kind of intermediate by TimeType: sector I1..I20 (101-120), loop L1..L49 (151-199), speed
    /// acquisition loop of the 400 to 422 block, extra section XTRAFEED_I1..I10 (501-510).
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsSector => TimeType >= TimeType.I1 && TimeType <= TimeType.I20;

    /// <summary>
    /// Both bounds are inclusive and compare the enum's numeric values. For example, L1 and L49
    /// both count as loops.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsLoop => TimeType >= TimeType.L1 && TimeType <= TimeType.L49;

    [Browsable(false), IgnoreDataMember]
    public bool IsSpeedAcceleration => TimeType >= TimeType.A18_2 && TimeType <= TimeType.A18_1;

    [Browsable(false), IgnoreDataMember]
    public bool IsXtraSectionTime => TimeType >= TimeType.XTRAFEED_I1 && TimeType <= TimeType.XTRAFEED_I10;

    /// <summary>
    /// Copies every field; the clone starts writable.
    /// </summary>
    public override object Clone()
    {
        // Assigns the fields directly, so no change notices are raised while the copy is built.
        // The external id string is shared, which is harmless because strings cannot change.
        return new InterTime
        {
            _id = _id, _carId = _carId, _sessionId = _sessionId, _timeType = _timeType, _lapNumber = _lapNumber,
            _intermediaryTime = _intermediaryTime, _passingTime = _passingTime, _raceTime = _raceTime,
            _externalId = _externalId, _receivedTime = _receivedTime, _driverId = _driverId,
        };
    }
}
