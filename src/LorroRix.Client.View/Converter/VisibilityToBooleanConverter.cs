/*
 * Converts a Visibility to a bool for two-way bindings: Visible becomes true, and any other value
 * or null becomes false. On the way back, false or null becomes Collapsed, or Hidden when
 * ConvertBackFalseToHidden is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace LorroRix.Client.View.Converter
{
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public bool ConvertBackFalseToHidden { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return false;

            // The value is unboxed directly, so a non-null value that is not a Visibility throws
            // InvalidCastException instead of returning false.
            if ((Visibility)value == Visibility.Visible)
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return ConvertBackFalseToHidden ? Visibility.Hidden : Visibility.Collapsed;

            if ((bool)value)
                return Visibility.Visible;

            return ConvertBackFalseToHidden ? Visibility.Hidden : Visibility.Collapsed;
        }
    }
}
