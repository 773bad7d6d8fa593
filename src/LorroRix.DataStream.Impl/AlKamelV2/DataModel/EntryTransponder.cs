using Newtonsoft.Json;
using System.Dynamic;

namespace LorroRix.DataStream.Impl.AlKamelV2.DataModel;

/// <summary>
/// Participant with a unique transponder code.
/// </summary>
public class EntryTransponder
{
	///<summary>
	///Transponder code.
	///</summary>
	public string Code { get; set; }
}
