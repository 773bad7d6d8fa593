/*
 * Time scales from one hour down to one minute, each with a Description attribute giving its
 * display text.
 */
using System.ComponentModel;

namespace LorroRix.Client.StaticData
{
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
	}
}
