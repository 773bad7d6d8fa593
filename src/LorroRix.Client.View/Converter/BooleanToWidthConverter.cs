/*
 * Turns a boolean into a width: true gives NaN, which WPF treats as automatic sizing, and false
 * gives the MinWidth set on the converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class BooleanToWidthConverter : IValueConverter
    {
        public double MinWidth { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws for null or non-bool input, and the catch then returns
                // NaN, so such values also size automatically.
                if ((bool)value)
                    return double.NaN;
                return MinWidth;
            }
            catch (Exception) { }

            return double.NaN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
