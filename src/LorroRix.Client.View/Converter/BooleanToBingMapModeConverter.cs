/*
 * Picks the Bing Maps display mode for a map control from a boolean binding: true gives aerial
 * mode and anything else gives Mercator mode, one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Microsoft.Maps.MapControl.WPF;

namespace LorroRix.Client.View.Converter
{
    public class BooleanToBingMapModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return new MercatorMode();

                // A new mode object is created on every call. Null, false, any non-bool value or a
                // thrown exception all end in MercatorMode.
                if (value is bool)
                {
                    var b = (bool)value;
                    return b ? (object)new AerialMode(false) : new MercatorMode();
                }
            }
            catch (Exception) { }

            return new MercatorMode();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
