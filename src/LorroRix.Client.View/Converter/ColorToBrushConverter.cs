/*
 * Wraps a Color in a SolidColorBrush so it can bind to brush properties, and returns null for null
 * or any non-Color value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LorroRix.Client.View.Converter
{
    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                // A new brush is created on every conversion. Conversion back always returns null.
                if (value is Color)
                    return new SolidColorBrush((Color)value);
            }
            catch (Exception) { }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
