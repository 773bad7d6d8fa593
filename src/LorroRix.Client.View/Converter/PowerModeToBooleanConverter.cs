/*
 * Reports whether a bound value and the ConverterParameter name the same TimeType member, one-way
 * only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using LorroRix.StaticData;

namespace LorroRix.Client.View.Converter
{
    public class PowerModeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null)
                    return false;

                // Both sides are parsed from their ToString text, so an enum value, its member
                // name or its numeric text all match one another. Null or text that does not parse
                // on either side gives false.
                if (!Enum.TryParse(parameter.ToString(), out TimeType powerModeParameter))
                    return false;

                if (!Enum.TryParse(value.ToString(), out TimeType powerModeValue))
                    return false;

                return powerModeValue == powerModeParameter;
            }
            catch (Exception) { }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
