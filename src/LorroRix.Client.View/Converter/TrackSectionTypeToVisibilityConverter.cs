/*
 * Shows an element only for the KotRefComplete track section type and collapses it for every other
 * type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using LorroRix.Client.View.Converter;
using LorroRix.StaticData;

namespace LorroRix.Client.View.Converter
{
    public class TrackSectionTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return Visibility.Collapsed;

                // Null, and any value that fails the cast and is caught, also give Collapsed.
                // Conversion back returns null.
                return ((TrackSectionType)value == TrackSectionType.KotRefComplete) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception) { }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
