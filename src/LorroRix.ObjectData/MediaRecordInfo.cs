/*
 * Holds one recorded media sequence of a stream as a data-contract entity whose twelve private
 * fields, ordered 1 to 12, form the serialized state. Each public setter goes through Set, which
 * throws while IsReadOnly is set and otherwise notifies the change by property name. Key and
 * IsNewEntity expose Id to generic entity code. ParentId returns SessionId, so records pair by
 * session and id. Clone writes the fields straight into a new instance, without Set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

/// <summary>
/// One recorded sequence of a media stream within a session, with the folder holding its files.
/// Every setter throws while IsReadOnly is set.
/// </summary>
[DataContract]
public class MediaRecordInfo : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
{
    /// <summary>
    /// Order fixes each field's place in the serialized form; a new field takes number 13 rather
    /// than shifting the existing ones.
    /// </summary>
    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _carId;
    [DataMember(Order = 3)] private long _sessionId;
    [DataMember(Order = 4)] private Guid _streamId;
    [DataMember(Order = 5)] private string _streamName;
    [DataMember(Order = 6)] private string _streamUri;
    [DataMember(Order = 7)] private int _raceStartTime;
    [DataMember(Order = 8)] private MediaStreamType _streamType;
    [DataMember(Order = 9)] private Guid _sequenceId;
    [DataMember(Order = 10)] private DateTime _startTime;
    /// <summary>
    /// Nullable, unlike StartTime, so a record can exist without an end time.
    /// </summary>
    [DataMember(Order = 11)] private DateTime? _endTime;
    [DataMember(Order = 12)] private string _filesPath;

    /// <summary>
    /// CallerMemberName supplies the property name, such as "FilesPath", for the change
    /// notification.
    /// </summary>
    private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        // Checked before the assignment, so a refused write leaves the field unchanged.
        if (IsReadOnly) throw GetNoEditableException();
        field = value;
        OnPropertyChanged(name);
    }

    public long Id { get => _id; set => Set(ref _id, value); }
    public long CarId { get => _carId; set => Set(ref _carId, value); }
    public long SessionId { get => _sessionId; set => Set(ref _sessionId, value); }
    public Guid StreamId { get => _streamId; set => Set(ref _streamId, value); }
    public string StreamName { get => _streamName; set => Set(ref _streamName, value); }
    public string StreamUri { get => _streamUri; set => Set(ref _streamUri, value); }
    public int RaceStartTime { get => _raceStartTime; set => Set(ref _raceStartTime, value); }
    public MediaStreamType StreamType { get => _streamType; set => Set(ref _streamType, value); }
    public Guid SequenceId { get => _sequenceId; set => Set(ref _sequenceId, value); }
    public DateTime StartTime { get => _startTime; set => Set(ref _startTime, value); }
    public DateTime? EndTime { get => _endTime; set => Set(ref _endTime, value); }
    public string FilesPath { get => _filesPath; set => Set(ref _filesPath, value); }

    [Browsable(false), IgnoreDataMember]
    public object Key
    {
        get => Id;
        set
        {
            // A null key is ignored; any other value must be a boxed long, or the cast throws.
            if (value is null) return;
            Id = (long)value;
        }
    }

    /// <summary>
    /// Id 0, the default, or any negative id marks a record as new.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Records are grouped under their session.
    /// </summary>
    [Browsable(false), IgnoreDataMember]
    public long ParentId => SessionId;

    [Browsable(false), IgnoreDataMember]
    public long ItemId => Id;

    public override object Clone()
    {
        // Copies the backing fields directly, so no change notifications fire and the source's
        // read-only state does not matter. A new field needs adding here, or the copy keeps its
        // default value.
        return new MediaRecordInfo
        {
            _id = _id, _carId = _carId, _sessionId = _sessionId, _streamId = _streamId, _streamName = _streamName,
            _streamUri = _streamUri, _raceStartTime = _raceStartTime, _streamType = _streamType,
            _sequenceId = _sequenceId, _startTime = _startTime, _endTime = _endTime, _filesPath = _filesPath,
        };
    }
}
