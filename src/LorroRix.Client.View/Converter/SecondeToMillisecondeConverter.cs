/*
 * Multiplies a seconds value by 1000 to give milliseconds, one-way only, so 2.5 becomes 2500.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class SecondeToMillisecondeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // For a null value the ConverterParameter is used instead, but it must be a boxed
                // double. A string parameter fails the cast, and the catch returns null.
                if (value == null)
                    if (parameter != null)
                        return ((double)parameter * 1000);
                        else return null;

                double valueMs = 0;
                // Text that does not parse as a double under the current culture also gives null.
                if (double.TryParse(value.ToString(), out valueMs))
                    return (valueMs * 1000);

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
