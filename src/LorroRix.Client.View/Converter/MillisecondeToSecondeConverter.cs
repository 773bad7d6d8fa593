/*
 * Divides a numeric value by 1000, turning milliseconds into seconds, one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class MillisecondeToSecondeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                double valueMs = 0;
                // The value goes through ToString and is parsed with the current culture, so 1500
                // gives 1.5. Text that does not parse is returned unchanged.
                if (double.TryParse(value.ToString(), out valueMs))
                    return (valueMs / 1000);

                return value;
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
