using System.Runtime.Serialization;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData;

/// <summary>
/// The log text written by the recorder of a stream for one record.
/// </summary>
[DataContract]
public class MediaRecordLog : IEntity
{
    [DataMember(Order = 1)] public long Id { get; set; }
    [DataMember(Order = 2)] public Guid StreamId { get; set; }
    [DataMember(Order = 3)] public long RecordId { get; set; }
    [DataMember(Order = 4)] public string Logs { get; set; }

    [IgnoreDataMember]
    public object Key
    {
        get => Id;
        set
        {
            if (value is null) return;
            Id = (long)value;
        }
    }

    [IgnoreDataMember]
    public bool IsNewEntity => Id <= 0;
}
