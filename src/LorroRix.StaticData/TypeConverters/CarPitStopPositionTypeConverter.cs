/*
 * Limits a property editor for CarPitStopPosition to the positions that the edited object
 * supplies. Standard values are supported when context.Instance implements
 * IValuesProviderForTypeConverter<CarPitStopPosition>. The list is always exclusive, so only its
 * entries can be picked.
 */
using Atom.Core.Editors;
using System.ComponentModel;
using System.Linq;

namespace LorroRix.StaticData.TypeConverters
{
    public class CarPitStopPositionTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (context.Instance is IValuesProviderForTypeConverter<CarPitStopPosition>)
                return true;

            return base.GetStandardValuesSupported(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext context)
        {
            // If the instance is not a provider, or its GetValues returns null, values stays null.
            CarPitStopPosition[]? values = (context.Instance as IValuesProviderForTypeConverter<CarPitStopPosition>)?.GetValues()?.ToArray();
            return new StandardValuesCollection(values);
        }
    }
}
