/*
 * Returns one of two labels, depending on whether the bound value is a byte array, taking the
 * labels from a comma-separated string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    public class ByteArrayToStringConverter : IValueConverter
    {
        /// <summary>
        /// Label list used when the binding's ConverterParameter is not a string.
        /// </summary>
        public object Parameter { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string p = parameter as string;
                if (p == null)
                    p = Parameter as string;

                // For example, "Photo,NoPhoto" gives "Photo" for any byte[] and "NoPhoto" for null
                // or any other value. A single label gets "OtherValue" as its second entry.
                string[] strings = p?.Split(',');
                if (strings == null || strings.Length == 0)
                    strings = new string[] { "SelectedValue", "OtherValue" };
                else if (strings.Length == 1)
                    strings = new string[] { strings[0], "OtherValue" };

                return value is byte[] ? strings[0] : strings[1];
            }
            catch (Exception) { }

            return "OtherValue";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
