using System.Runtime.Serialization;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

/// <summary>
/// Maps a timing loop of the feed (ProviderId, LoopName) to the loop time type it is stored
/// under; a track keeps the list as JSON in LoopsMapping.
/// </summary>
[DataContract]
public class LoopTimeInfo
{
	[DataMember(Order = 1)]
	public string ProviderId { get; set; }

	[DataMember(Order = 2)]
	public string LoopName { get; set; }

	[DataMember(Order = 3)]
	public TimeType TimeType { get; set; }
}
