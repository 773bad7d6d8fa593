/*
 * Binds a time span to a DateTime editor by adding it to today's date, and reads back only the
 * time part.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class TimeSpanToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            try
            {
                if (value == null)
                    return DateTime.Today.Date;
                // A non-TimeSpan value fails the cast, and the catch returns today at midnight. A
                // span of 26 hours lands at 02:00 tomorrow.
                TimeSpan? startTime = (TimeSpan?)value;
                if (!startTime.HasValue)
                    return DateTime.Today.Date;

                return (DateTime.Today.Date).Add(startTime.Value);
            }
            catch (Exception) { }

            return DateTime.Today.Date;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // TimeOfDay drops the date, so only the clock time is written back, whatever date the
            // editor holds.
            return ((DateTime)value).TimeOfDay;
        }
    }
}
