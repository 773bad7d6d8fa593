/*
 * Chart axis label formatter that reads double axis values as milliseconds and prints them with
 * AtomConverter.TimeSpan24ToString as hh:mm:ss. A null value gives empty text.
 */
namespace LorroRix.Client.Report.Formats
{
    using Atom.Core;
    using DevExpress.Charts.Native;
    using DevExpress.XtraCharts;
    using System;

    [Serializable]
    public class TimeSpan24AxisLabelFormatter : IAxisLabelFormatter, IAxisLabelFormatterCore {
        public string GetAxisLabelText(object axisValue) {
            if (axisValue == null)
                return string.Empty;
            // Only a boxed double matches; an int or float axis value takes the plain ToString
            // path.
            if (axisValue is double) {
                double d = (double)axisValue;
                return AtomConverter.TimeSpan24ToString(TimeSpan.FromMilliseconds(d), @"hh\:mm\:ss", false);
            }
            return axisValue.ToString();
        }
    }
}
