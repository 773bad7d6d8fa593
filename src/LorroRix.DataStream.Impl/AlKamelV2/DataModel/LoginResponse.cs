/*
 * Reply to a login, read from JSON; PingRate and Timeout are plain integers and read 0 when the
 * payload omits them, while the text fields stay null.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

public class LoginResponse
{
    [JsonProperty(PropertyName = "name")]
    public string? Name
    {
        get;
        set;
    }

    [JsonProperty(PropertyName = "ver")]
    public string? Ver
    {
        get;
        set;
    }

    [JsonProperty(PropertyName = "min_ver")]
    public string? Min_ver
    {
        get;
        set;
    }

    [JsonProperty(PropertyName = "pingRate")]
    public int PingRate
    {
        get;
        set;
    }

    [JsonProperty(PropertyName = "timeout")]
    public int Timeout
    {
        get;
        set;
    }
}
