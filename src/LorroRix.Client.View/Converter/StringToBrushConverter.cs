/*
 * Converts colour strings to SolidColorBrush objects and caches each brush by its text in a static
 * dictionary shared by every instance. Init must run before any conversion, because only Init
 * creates the cache and seeds the transparent brush that empty input and failures return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LorroRix.Client.View.Converter
{
    public class StringToBrushConverter : IValueConverter
    {
        private static Dictionary<string, SolidColorBrush> _brushes;

        public static void Init()
        {
            _brushes = new Dictionary<string, SolidColorBrush>(StringComparer.InvariantCultureIgnoreCase)
            {
                { Colors.Transparent.ToString(), new SolidColorBrush(Colors.Transparent) }
            };
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string strValue = value as string;
                // Null, empty or non-string values all map to the cached transparent brush.
                if (string.IsNullOrEmpty(strValue))
                    return _brushes[Colors.Transparent.ToString()];

                // Keys ignore case, so "Red" and "red" return the same brush object.
                if (_brushes.TryGetValue(strValue, out SolidColorBrush existingBrush))
                    return existingBrush;

                var newBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(strValue));
                // Only strings that parse are stored, so text that fails is parsed again on every
                // call.
                _brushes[strValue] = newBrush;
                return newBrush;
            }
            catch (Exception) { }

            return _brushes[Colors.Transparent.ToString()];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            try
            {
                // For a SolidColorBrush this gives its colour as "#AARRGGBB" text. A non-Brush
                // value fails the cast and returns null.
                var color = (Brush)value;
                return color.ToString();
            }
            catch (Exception) { }

            return null;
        }
    }
}
