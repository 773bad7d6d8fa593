using System.Runtime.Serialization;
using Atom.Core;
using Atom.Media;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData;

/// <summary>
/// One media file of a record (RecordId), with its place in the sequence (StartTime and Duration
/// in seconds) and the audio levels found in it.
/// </summary>
[DataContract]
public class MediaRecordFile : IEntity, ICloneable
{
    [DataMember(Order = 1)] public long Id { get; set; }
    [DataMember(Order = 2)] public long RecordId { get; set; }
    [DataMember(Order = 3)] public string FileName { get; set; }
    [DataMember(Order = 4)] public double StartTime { get; set; }
    [DataMember(Order = 5)] public double Duration { get; set; }
    [DataMember(Order = 6)] public sbyte[] RawAudioLevels { get; set; }
    [DataMember(Order = 7)] public ListCloneable<AudioLevel> AudioLevels { get; set; }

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

    public object Clone()
    {
        var ret = (MediaRecordFile)MemberwiseClone();
        ret.RawAudioLevels = (sbyte[])RawAudioLevels?.Clone();
        ret.AudioLevels = (ListCloneable<AudioLevel>)AudioLevels?.Clone();
        return ret;
    }
}
