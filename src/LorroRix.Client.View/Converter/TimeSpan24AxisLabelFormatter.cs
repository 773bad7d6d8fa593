/*
 * Formats DevExpress chart axis labels, reading double axis values as milliseconds and rendering
 * them through AtomConverter.TimeSpan24ToString with the "mm:ss.ff" pattern.
 */
using System;

using Atom.Core;

using DevExpress.Xpf.Charts;

namespace LorroRix.Client.View.Converter
{
    public class TimeSpan24AxisLabelFormatter : IAxisLabelFormatter
    {
        public string GetAxisLabelText(object axisValue)
        {
            if (axisValue == null)
                return string.Empty;

            if (axisValue is double)
            {
                var axisValueDouble = (double)axisValue;
                return AtomConverter.TimeSpan24ToString(TimeSpan.FromMilliseconds(axisValueDouble), "mm:ss.ff");
            }

            // Values of other types, including non-double numbers, fall back to their own ToString
            // text.
            return axisValue.ToString();

        }
    }
}
