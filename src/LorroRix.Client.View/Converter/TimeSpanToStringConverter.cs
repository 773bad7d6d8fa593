/*
 * Formats a TimeSpan as compact text whose pattern depends on the largest non-zero unit, checked
 * from days down to milliseconds.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Atom.Core;

namespace LorroRix.Client.View.Converter
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                // A non-TimeSpan value fails this cast, and the catch returns null.
                TimeSpan? time = (TimeSpan?)value;

                // Spans of one day or more are formatted by AtomConverter with the day count in
                // front.
                if (time.Value.Days >= 1)
                    return AtomConverter.TimeSpan24ToString(time.Value, @"d\:hh\:mm\:ss");
                // Because the checks run from the largest unit down, smaller units are cut off:
                // 1:05:03 gives "01:05:03", while 0:02:07.5 gives "02:07". Under a minute, 10
                // seconds or more print two digits and fewer than 10 print one.
                if (time.Value.Hours != 0)
                    return time.Value.ToString(@"hh\:mm\:ss");
                else if (time.Value.Minutes != 0)
                    return time.Value.ToString(@"mm\:ss");
                else if (time.Value.Seconds != 0)
                    if (time.Value.Seconds > 9)
                        return time.Value.ToString(@"ss\:fff");
                    else
                        return time.Value.ToString(@"\:s\:fff");
                else if (time.Value.Milliseconds != 0)
                    return @"\:\:" + time.Value.ToString(@"\:fff");

                // Reached only when hours, minutes, seconds and milliseconds are all zero and days
                // is below one, as for a zero span.
                return @"::\:000";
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
