/*
 * Limits a property editor for TrackSectionType to the section kinds that the edited object
 * supplies. Standard values are supported when context.Instance implements
 * IValuesProviderForTypeConverter<TrackSectionType>. The list is always exclusive, so only its
 * entries can be picked.
 */
using Atom.Core.Editors;
using System.ComponentModel;
using System.Linq;

namespace LorroRix.StaticData.TypeConverters
{
    public class TrackSectionTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (context.Instance is IValuesProviderForTypeConverter<TrackSectionType>)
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
            TrackSectionType[]? values = (context.Instance as IValuesProviderForTypeConverter<TrackSectionType>)?.GetValues()?.ToArray();
            return new StandardValuesCollection(values);
        }
    }
}
