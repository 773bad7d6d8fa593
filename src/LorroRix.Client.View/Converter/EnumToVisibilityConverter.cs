/*
 * Shows an element only when a bound enum value equals the member named by the ConverterParameter
 * string, and collapses it otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace LorroRix.Client.View.Converter
{
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string enumValue = parameter as string;
                if (enumValue == null)
                    return DependencyProperty.UnsetValue;

                // Values that are not a defined member of their enum type, such as combined flags,
                // give UnsetValue, so the binding falls back.
                if (!Enum.IsDefined(value.GetType(), value))
                    return DependencyProperty.UnsetValue;

                // The parameter is parsed against the value's own enum type. A name that is not a
                // member makes Enum.Parse throw, and the catch absorbs it.
                return Enum.Parse(value.GetType(), enumValue).Equals(value) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception) { }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
