/*
 * Records a speed reading for one car in a session, with its lap number, speed type and value,
 * passing and race times, an external id and a received time. Every public setter refuses changes
 * while IsReadOnly is true and raises a notification for the changed property. Key, ParentId and
 * ItemId map the record onto the shared entity and parent/item interfaces, with the car as parent.
 * Clone copies all ten serialized fields.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class SpeedAc : ReadOnlyViewModelBase, IEntity, ITimeObject, IParentIdItemId<long, long>
{
    #region Private field

    /// <summary>
    /// These fields carry the DataMember order used for serialization, so loading data writes them
    /// directly and skips the setters' read-only checks.
    /// </summary>
    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _carId;
    [DataMember(Order = 3)] private long _sessionId;
    [DataMember(Order = 4)] private int _lapNumber;
    [DataMember(Order = 5)] private SpeedType _speedAcType;
    [DataMember(Order = 6)] private float _speedAcInfo;
    [DataMember(Order = 7)] private long _passingTime;
    [DataMember(Order = 8)] private double _raceTime;
    [DataMember(Order = 9)] private string _externalId;
    [DataMember(Order = 10)] private long _receivedTime;

    #endregion

    public SpeedAc()
    {
    }

    public long Id
    {
        get => _id;
        set
        {
            // Each setter in this class checks IsReadOnly first, so a read-only instance throws
            // and keeps its value.
            if (IsReadOnly) throw GetNoEditableException();
            _id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    public long CarId
    {
        get => _carId;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _carId = value;
            OnPropertyChanged(nameof(CarId));
        }
    }

    public long SessionId
    {
        get => _sessionId;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _sessionId = value;
            OnPropertyChanged(nameof(SessionId));
        }
    }

    public int LapNumber
    {
        get => _lapNumber;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _lapNumber = value;
            OnPropertyChanged(nameof(LapNumber));
        }
    }

    public SpeedType SpeedAcType
    {
        get => _speedAcType;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _speedAcType = value;
            OnPropertyChanged(nameof(SpeedAcType));
        }
    }

    public float SpeedAcInfo
    {
        get => _speedAcInfo;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _speedAcInfo = value;
            OnPropertyChanged(nameof(SpeedAcInfo));
        }
    }

    public long PassingTime
    {
        get => _passingTime;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _passingTime = value;
            OnPropertyChanged(nameof(PassingTime));
        }
    }

    public double RaceTime
    {
        get => _raceTime;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _raceTime = value;
            OnPropertyChanged(nameof(RaceTime));
        }
    }

    public string ExternalId
    {
        get => _externalId;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _externalId = value;
            OnPropertyChanged(nameof(ExternalId));
        }
    }

    public long ReceivedTime
    {
        get => _receivedTime;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _receivedTime = value;
            OnPropertyChanged(nameof(ReceivedTime));
        }
    }

    [Browsable(false)]
    [IgnoreDataMember]
    public object Key
    {
        get => Id;
        // Writes through Id, so the read-only check applies and the notification is raised for Id,
        // not Key.
        set
        {
            if (value is null) return;
            // The unboxing cast accepts only a boxed long; another boxed type such as int throws
            // InvalidCastException.
            Id = (long)value;
        }
    }

    [Browsable(false)]
    [IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    [Browsable(false)]
    [IgnoreDataMember]
    public long ParentId => CarId;

    [Browsable(false)]
    [IgnoreDataMember]
    public long ItemId => Id;

    public override object Clone()
    {
        // Sets fields directly, so the copy is built without read-only checks or notifications.
        return new SpeedAc
        {
            _id = _id,
            _carId = _carId,
            _sessionId = _sessionId,
            _lapNumber = _lapNumber,
            _passingTime = _passingTime,
            _raceTime = _raceTime,
            _speedAcInfo = _speedAcInfo,
            _speedAcType = _speedAcType,
            _externalId = _externalId,
            _receivedTime = _receivedTime
        };
    }
}
