/*
 * Copies between List<string> and List<object> in both directions. A string list can then bind
 * where an object list is expected, and edits come back as strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class ListStringToListObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only an actual List<string> is copied, and other values, including null, give an
                // empty list. The copy is a new list, so changes to it do not reach the source
                // list.
                if (value is List<string> lst)
                {
                    var newLst = new List<object>(lst.Count);
                    foreach (var item in lst)
                        newLst.Add(item);
                    return newLst;
                }
                return new List<object>();
            }
            catch (Exception) { }

            return new List<object>();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return new List<string>();

            try
            {
                // Each element is turned back into text with ToString, and null elements stay
                // null. Any value that is not a List<object> becomes an empty list.
                if (value is List<object> lst)
                {
                    var newLst = new List<string>(lst.Count);
                    foreach (var item in lst)
                        newLst.Add(item?.ToString());
                    return newLst;
                }
                return new List<string>();
            }
            catch (Exception) { }

            return new List<string>();
        }
    }
}
