using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

public class Driver
{
	/// <summary>
	/// The JSON name "country" is read into Country, so a "country" value in the payload fills this
	/// property.
	/// </summary>
	[JsonProperty(PropertyName = "country")]
	public string? Country
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "dbId")]
	public int DbId
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "firstName")]
	public string? FirstName
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "homeTown")]
	public string? HomeTown
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "lastName")]
	public string? LastName
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "license")]
	public string? License
	{
		get;
		set;
	}

	/// <summary>
	/// Serialized as an int; a missing value deserializes to 0.
	/// </summary>
	[JsonProperty(PropertyName = "number")]
	public int Number
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "shortName")]
	public string? ShortName
	{
		get;
		set;
	}
}
