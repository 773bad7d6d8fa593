/*
 * Selects the item in a GhostIconItem collection whose Value matches a bound GhostIcon. values[0]
 * holds the icon and values[1] the collection, and the selected item writes the icon back.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

using Atom.Core;

using LorroRix.Client.View.Controls;
using LorroRix.StaticData;

namespace LorroRix.Client.View.Converter
{
    public class GhostIconToItemMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two inputs give null. So does a second input that is not an
            // ObservableCollection<GhostIconItem>, or one for which IsNullOrEmpty holds.
            if (value.Length < 2)
                return null;

            var source = value[1] as ObservableCollection<GhostIconItem>;
            if (source.IsNullOrEmpty())
                return null;

            object iconValue = value[0];

            GhostIcon enumValue;
            // A non-GhostIcon value falls back to the first item, and so does an icon that no item
            // matches.
            if (iconValue is GhostIcon)
                enumValue = (GhostIcon)iconValue;
            else
                return source[0];

            foreach (var item in source)
                if (item.Value == enumValue)
                    return item;

            return source[0];
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // Only the icon binding is written back. A null or non-GhostIconItem selection writes
            // GhostIcon.None.
            var item = value as GhostIconItem;
            return new object[] { item?.Value ?? GhostIcon.None };

        }
    }
}
