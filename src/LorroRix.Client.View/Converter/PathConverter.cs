/*
 * Builds path-geometry text whose vertical start is the index of the selected item in a list. It
 * returns itself as a markup extension, so it can be used inline in XAML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class PathConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IList items = (IList)values[0];
            object selectedItem = values[1];

            // values[0] must implement IList. With the selected item at index 2 the result is
            // "M0,2L5,", and an item missing from the list gives index -1.
            return $"M0,{items.IndexOf(selectedItem)}L5,";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
