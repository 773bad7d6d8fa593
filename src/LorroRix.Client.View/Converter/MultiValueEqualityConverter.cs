/*
 * Returns true when every value in the multi-binding equals the first one. It returns false
 * otherwise, or when fewer than two values arrive.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class MultiValueEqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retVal;
            try
            {
                if (values == null || values.Length < 2)
                    return false;

                bool isEqual = true;
                object first = values[0];

                for (int i = 1; i < values.Length; i++)
                {
                    var current = values[i];

                    // Two nulls count as equal, but null against non-null does not. Otherwise the
                    // first value's Equals decides, so boxed numbers compare by value: 3, 3, 4
                    // returns false at the third value.
                    if (current == null && first != null || (first == null && current != null) || (current != null && first != null && !first.Equals(current)))
                        return false;
                }

                retVal = isEqual;
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
