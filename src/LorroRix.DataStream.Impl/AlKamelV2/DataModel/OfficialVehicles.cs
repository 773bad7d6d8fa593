/*
 * Dictionary of OfficialVehicle by string key; a JSON object deserializes straight into it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

public class OfficialVehicles : Dictionary<string, OfficialVehicle>
{
}
