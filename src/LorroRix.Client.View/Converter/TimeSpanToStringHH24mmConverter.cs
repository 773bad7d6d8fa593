/*
 * Shows a TimeSpan as hours and minutes through AtomConverter.TimeSpan24ToString with the "HH:mm"
 * pattern, one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Atom.Core;

namespace LorroRix.Client.View.Converter
{
    public class TimeSpanToStringHH24mmConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                // The unboxing cast needs a TimeSpan. Any other type is caught and gives null, as
                // a null value does.
                return AtomConverter.TimeSpan24ToString((TimeSpan)value, "HH:mm");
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
