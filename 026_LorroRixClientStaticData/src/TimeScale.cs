using System.ComponentModel;

namespace LorroRix.Client.StaticData
{
	/// <summary>
	/// Ordered from coarsest to finest scale; the Description text is the display label.
	/// </summary>
	public enum TimeScale
	{
		[Description("Hour")]
		Hour,
		[Description("30 min")]
		Minutes30,
		[Description("15 min")]
		Minutes15,
		[Description("10 min")]
		Minutes10,
		[Description("5 min")]
		Minutes5,
		[Description("2 min")]
		Minutes2,
		[Description("1 min")]
		Minutes1,
		// Names the scheduler uses for the same scales.
		TS_01H = Hour, TS_30M = Minutes30, TS_15M = Minutes15, TS_10M = Minutes10, TS_05M = Minutes5, TS_02M = Minutes2,
		TS_01M = Minutes1, Minute = Minutes1, Minutes = Minutes1,
	}
}
