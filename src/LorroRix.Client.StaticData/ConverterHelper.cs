/*
 * Formats a nullable millisecond count as a compact time string that drops leading zero units;
 * null input or any exception gives null, and zero gives " - ".
 */
using System;

namespace LorroRix.Client.StaticData
{
	public static class ConverterHelper
	{
		public static string ConvertMillisecondToFormatedTimespan(double? value)
		{
			try
			{
				if (!value.HasValue) return null;
				double milliseconds;
				if (!double.TryParse(value.ToString(), out milliseconds)) return value.ToString();
					
				var timespan = TimeSpan.FromMilliseconds(milliseconds);
				// The largest nonzero unit picks the format: 75250 ms gives "01:15.250", 3200 ms
				// gives "3.200" and 450 ms gives "0.450".
				if (timespan.Hours != 0) return timespan.ToString("hh\\:mm\\:ss\\.fff");
				if (timespan.Minutes != 0) return timespan.ToString("mm\\:ss\\.fff");
				if (timespan.Seconds != 0)
				{
					if (timespan.Seconds > 9) return timespan.ToString("ss\\.fff");
					return timespan.ToString("s\\.fff");
				}

				if (timespan.Milliseconds != 0) return "0." + timespan.ToString("fff");

				return " - ";
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
