/*
 * Formats a passing time, held as a nullable long of milliseconds after
 * AtomConverter.EpochDateTimeStart, as "yy-MM-dd HH:mm:ss,fff" text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Atom.Core;

namespace LorroRix.Client.View.Converter
{
    public class PassingTimeToFormatedTimespanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null) return null;
                // The cast needs a boxed long. Other numeric types throw, and the catch returns
                // null.
                var passingTime = (long?)value;
                if (passingTime.HasValue)
                {
                    var rtc = passingTime.Value;
                    var d = AtomConverter.EpochDateTimeStart;
                    // Values at or above this limit are not added, so they show the epoch start
                    // itself.
                    if (rtc < 250000000000000)
                        d = d.AddMilliseconds(rtc);
                    // Any non-null ConverterParameter switches the output to local time through
                    // UtcToLocal.
                    var shownTime = parameter == null ? d : d.UtcToLocal();
                    return shownTime.ToString("yy-MM-dd HH:mm:ss,fff");
                }
                return null;
            }
            catch (Exception) { }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
