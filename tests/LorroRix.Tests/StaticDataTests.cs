/*
 * Checks two enum type converters through a minimal ITypeDescriptorContext whose Instance is the
 * object being edited. The duration converter is expected to render a display name and to take its
 * standard values from the instance when that instance is a values provider. The track section
 * converter is expected to list every section value once, and to offer nothing when the instance
 * is not a provider.
 */
using System.ComponentModel;
using Atom.Core.Editors;
using LorroRix.StaticData;
using LorroRix.StaticData.TypeConverters;
using Xunit;

namespace LorroRix.Tests;

public class StaticDataTests
{
    /// <summary>
    /// Only Instance carries data here, while the container, the descriptor and the service lookup
    /// are all null, so the converters can learn nothing else from the context.
    /// </summary>
    private sealed class Context(object instance) : ITypeDescriptorContext
    {
        public object Instance => instance;
        public IContainer Container => null;
        public PropertyDescriptor PropertyDescriptor => null;
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => null;
    }

    private sealed class RaceSetup : IValuesProviderForTypeConverter<DurationType>
    {
        public ICollection<DurationType> GetValues() => new[] { DurationType.Distance, DurationType.Duration };
    }

    /// <summary>
    /// Declares no members of its own, yet the test expects it to be offered every TrackSectionType
    /// value.
    /// </summary>
    private sealed class Section : IValuesProviderForTypeConverter<TrackSectionType>
    {
    }

    [Fact]
    public void DurationConverter_ShowsDisplayNames_AndOffersTheObjectsValues()
    {
        var converter = new DurationTypeTypeConverter();
        var context = new Context(new RaceSetup());

        Assert.Equal("Distance (laps)", converter.ConvertTo(context, null, DurationType.Distance, typeof(string)));
        Assert.True(converter.GetStandardValuesSupported(context));
        // The order must match RaceSetup.GetValues, Distance then Duration, because Assert.Equal
        // compares the sequences item by item.
        Assert.Equal(new object[] { DurationType.Distance, DurationType.Duration }, converter.GetStandardValues(context).Cast<object>());
    }

    [Fact]
    public void TrackSectionConverter_OffersEachSectionTypeOnce_AndNothingForOtherObjects()
    {
        var converter = new TrackSectionTypeConverter();
        var values = converter.GetStandardValues(new Context(new Section())).Cast<TrackSectionType>().ToList();

        // Distinct collapses enum names that share one value, so the expected list holds each
        // value once.
        Assert.Equal(Enum.GetValues<TrackSectionType>().Distinct(), values);
        Assert.False(converter.GetStandardValuesSupported(new Context("not a provider")));
    }
}
