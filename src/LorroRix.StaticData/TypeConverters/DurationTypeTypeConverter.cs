/*
 * Converter for DurationType in property editors. It limits the choices to the values the edited
 * object supplies, and it shows each value by its Display name. Standard values are supported when
 * context.Instance implements IValuesProviderForTypeConverter<DurationType>. The list is
 * exclusive, and conversion to string reads the attribute through reflection.
 */
using Atom.Core.Editors;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace LorroRix.StaticData.TypeConverters
{
    public class DurationTypeTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (context.Instance is IValuesProviderForTypeConverter<DurationType>)
                return true;

            return base.GetStandardValuesSupported(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext context)
        {
            // Null when the instance is not a provider or GetValues returns null.
            DurationType[]? values = (context.Instance as IValuesProviderForTypeConverter<DurationType>)?.GetValues()?.ToArray();
            return new StandardValuesCollection(values);
        }

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            // Declaring string as a supported target lets editors call ConvertTo to get display
            // text.
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        //Override the ConvertTo method of TypeConverter.
        public override object? ConvertTo(ITypeDescriptorContext? context,
                                    CultureInfo? culture,
                                    object value,
                                    Type destinationType)
        {
            // Only string targets are handled here. Every other type goes to the base
            // TypeConverter.
            if (destinationType == typeof(string))
            {
                // Get the name from the Display attribute.

                DisplayAttribute[] attributes = (DisplayAttribute[])value.GetType().
                          GetField(value.ToString()).
                          GetCustomAttributes(typeof(DisplayAttribute), false);

                // Example: Distance yields "Distance (laps)". A member with no Display attribute
                // falls back to its member name.
                if (attributes.Length > 0)
                    return attributes[0].Name;
                else
                    return value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
