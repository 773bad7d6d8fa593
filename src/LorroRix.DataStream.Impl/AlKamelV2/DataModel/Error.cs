/*
 * Two optional text fields, reason and advise, mapped to and from JSON.
 */
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

public class Error
{
	[JsonProperty(PropertyName = "reason")]
	public string? Reason
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "advise")]
	public string? Advise
	{
		get;
		set;
	}
}
