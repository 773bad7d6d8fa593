/*
 * Pairs an extra section name with its TimeType and SpeedType as a plain data contract, without a
 * read-only guard or change notification.
 */
using System.Runtime.Serialization;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class XtraSectionInfo
{
	[DataMember(Order = 1)]
	public string XtraSectionName { get; set; }

	[DataMember(Order = 2)]
	public TimeType TimeType { get; set; }

	[DataMember(Order = 3)]
	public SpeedType SpeedType { get; set; }
}
