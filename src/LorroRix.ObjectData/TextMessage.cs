/*
 * Stores a text message tied to a session and optionally a car, with its text, start time,
 * nullable end time, record id, sender, urgent and follow flags, and tags. Its properties are
 * plain field accessors with no read-only check and no change notification. Key and IsNewEntity
 * work on Id, ParentId returns the session, and Clone copies all eleven fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData;

[DataContract]
public class TextMessage : ReadOnlyViewModelBase, IEntity, IParentIdItemId<long, long>
{
    #region Private field

    [DataMember(Order = 1)] private long _id;
    [DataMember(Order = 2)] private long _sessionId;
    [DataMember(Order = 3)] private long _carId;
    [DataMember(Order = 4)] private string _text;
    [DataMember(Order = 5)] private DateTime _startTime;
    /// <summary>
    /// A null end time means no end was set.
    /// </summary>
    [DataMember(Order = 6)] private DateTime? _endTime;
    [DataMember(Order = 7)] private long _recordId;
    [DataMember(Order = 8)] private string _from;
    [DataMember(Order = 9)] private bool _isUrgent;
    [DataMember(Order = 10)] private bool _isFollow;
    [DataMember(Order = 11)] private string _tags;

    #endregion

    public TextMessage()
    {
    }

    public long Id
    {
        get => _id;
        // These setters store the value directly, so they work even when IsReadOnly is true and
        // bound views are not notified.
        set => _id = value;
    }

    public long SessionId
    {
        get => _sessionId;
        set => _sessionId = value;
    }

    public long CarId
    {
        get => _carId;
        set => _carId = value;
    }

    public string Text
    {
        get => _text;
        set => _text = value;
    }

    public DateTime StartTime
    {
        get => _startTime;
        set => _startTime = value;
    }

    public DateTime? EndTime
    {
        get => _endTime;
        set => _endTime = value;
    }

    public long RecordId
    {
        get => _recordId;
        set => _recordId = value;
    }

    public string From
    {
        get => _from;
        set => _from = value;
    }

    public bool IsUrgent
    {
        get => _isUrgent;
        set => _isUrgent = value;
    }

    public bool IsFollow
    {
        get => _isFollow;
        set => _isFollow = value;
    }

    public string Tags
    {
        get => _tags;
        set => _tags = value;
    }

    [Browsable(false)]
    [IgnoreDataMember]
    public object Key
    {
        get => Id;
        set
        {
            if (value is null) return;
            // Null is ignored; any boxed type other than long throws InvalidCastException on the
            // cast.
            Id = (long)value;
        }
    }

    [Browsable(false)]
    [IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;

    [Browsable(false)]
    [IgnoreDataMember]
    public long ParentId => SessionId;

    [Browsable(false)]
    [IgnoreDataMember]
    public long ItemId => Id;

    public override object Clone()
    {
        // A field-by-field copy; EndTime is a nullable value, so the copy holds its own value.
        return new TextMessage
        {
            _id = _id,
            _sessionId = _sessionId,
            _carId = _carId,
            _text = _text,
            _startTime = _startTime,
            _endTime = _endTime,
            _recordId = _recordId,
            _from = _from,
            _isUrgent = _isUrgent,
            _isFollow = _isFollow,
            _tags = _tags
        };
    }
}
