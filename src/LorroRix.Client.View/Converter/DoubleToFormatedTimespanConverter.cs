/*
 * Formats a numeric duration as text by passing the value and four converter properties to
 * AtomConverter.DoubleToFormatedTimespan, which does all the work.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Atom.Core;

namespace LorroRix.Client.View.Converter
{
    public class DoubleToFormatedTimespanConverter : IValueConverter
    {
        /// <summary>
        /// All four properties are read on each call, so changing one affects only later
        /// conversions. This one defaults to "+ - " and is forwarded unchanged.
        /// </summary>
        public string TimespanZeroDisplayFormat { get; set; } = "+ - ";

        public bool HideFrontZero { get; set; }

        public bool IsValueInSeconds { get; set; }

        public bool HideMilliseconds { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AtomConverter.DoubleToFormatedTimespan(value, IsValueInSeconds, HideFrontZero, TimespanZeroDisplayFormat, HideMilliseconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
