/*
 * Parses colour text into a Color and formats a Color back to text. Empty text, text that does not
 * parse and values of the wrong type give null in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LorroRix.Client.View.Converter
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string strValue = value as string;
                if (string.IsNullOrEmpty(strValue))
                    return null;

                // ColorConverter accepts named colours and hex forms such as "#FF0000", and the
                // result is returned as a boxed Color.
                return (Color)ColorConverter.ConvertFromString(strValue);
            }
            catch (Exception) { }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            try
            {
                var color = (Color)value;
                // A colour parsed from "#FF0000" comes back as "#FFFF0000", because the alpha
                // channel is included.
                return color.ToString();
            }
            catch (Exception) { }

            return null;
        }
    }
}
