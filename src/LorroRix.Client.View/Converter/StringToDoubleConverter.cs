/*
 * Parses text into a double for two-way binding and formats a double back as text, in both
 * directions using the current culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class StringToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double dbl;
                // A failed parse leaves dbl at 0, so null, empty or non-numeric input shows as 0.
                double.TryParse(value != null ? value.ToString() : null, out dbl);
                return dbl;
            }
            catch (Exception) { }

            return (double)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            try
            {
                // Only a boxed double converts back. Other types fail the cast and give null.
                var dbl = (double)value;
                return dbl.ToString();
            }
            catch (Exception) { }

            return null;
        }
    }
}
