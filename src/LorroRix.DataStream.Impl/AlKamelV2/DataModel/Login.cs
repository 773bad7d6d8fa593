/*
 * Login payload serialized with lowercase and underscore JSON names; Protocol starts with a fixed
 * default string, while every other property stays null until assigned.
 */
using Newtonsoft.Json;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

public class Login
{
	[JsonProperty(PropertyName = "user")]
	public string User
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "password")]
	public string Password
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "app")]
	public string App
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "app_ver")]
	public string App_ver
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "protocol_ver")]
	public string Protocol_ver
	{
		get;
		set;
	}

	[JsonProperty(PropertyName = "protocol")]
	public string Protocol
	{
		get;
		set;
	} = "AKS V2 Protocol";
}
