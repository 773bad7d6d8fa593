/*
 * Loads an SVG image for a GhostIcon value from the resources assembly's Icons/Ghost/Final folder,
 * and returns null for any other value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Atom.Core;

using DevExpress.Xpf.Core;

using LorroRix.StaticData;

namespace LorroRix.Client.View.Converter
{
    public class GhostIconToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GhostIcon)
            {
                var itemModel = (GhostIcon)value;

                try
                {
                    // The path has no extension of its own, so the text from
                    // EnumTools.GetEnumValue must be the full file name of a resource in that
                    // folder.
                    string fileName = $"pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/{EnumTools.GetEnumValue(itemModel)}";
                    // A bad URI or image load is swallowed and also ends in null. ConvertBack
                    // throws NotImplementedException, so bindings must be one-way.
                    return new SvgImageSourceExtension { Uri = new Uri(fileName, UriKind.Absolute), AutoSize = true }.ProvideValue(null);
                }
                catch (Exception) { }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
