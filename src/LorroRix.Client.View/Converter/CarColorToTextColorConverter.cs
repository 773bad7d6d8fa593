/*
 * Works out a readable text colour for a car colour, given either a brush or a colour string, and
 * leaves the contrast choice to CarColorHelper.GetForeColor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using DevExpress.Xpf.Editors.Helpers;

using LorroRix.Client.ObjectData.Helpers;

namespace LorroRix.Client.View.Converter
{
    public class CarColorToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // With no value, the ConverterParameter is passed through as the fallback
                // foreground.
                if (value == null)
                    return parameter;

                // A brush input returns a brush, but a string input below returns a bare Color, so
                // the result type follows the input type.
                if (value is Brush)
                    return new SolidColorBrush(CarColorHelper.GetForeColor(((Brush)value).ToSolidColorBrush().Color));

                string colorString = value as string;
                if (string.IsNullOrEmpty(colorString))
                    return value;

                return CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(colorString));
            }
            catch (Exception) { }

            // Colour strings that do not parse, and other failures, hand the original value back
            // unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            try
            {
                // Only a boxed Color converts back, and it becomes its "#AARRGGBB" text. Anything
                // else gives null.
                var color = (Color)value;
                return color.ToString();
            }
            catch (Exception) { }

            return null;
        }
    }
}
