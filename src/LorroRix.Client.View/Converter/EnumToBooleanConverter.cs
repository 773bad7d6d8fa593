using System;
using System.Globalization;
using System.Windows.Data;

namespace LorroRix.Client.View.Converter
{
    /// <summary>
    /// True when the bound enum equals the member named by the parameter string; a checked value
    /// converts back to that member, an unchecked one changes nothing. Used by option radio buttons.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is true && parameter != null)
                return Enum.Parse(targetType, parameter.ToString());

            return Binding.DoNothing;
        }
    }
}
