/*
 * Lets callers hide, show or lock a property of a type at run time by putting a description
 * provider in front of the type's existing one. The setters store override attributes by property
 * name in that type's provider. Each descriptor it hands out rebuilds the property list, wrapping
 * overridden properties with the stored attributes, so anything reading properties through
 * TypeDescriptor sees the change.
 */
using System.Collections.Concurrent;
using System.ComponentModel;

namespace Atom.Core.Editors
{
    /// <summary>
    /// Shows / hides properties in the property editors, or makes them read-only, at run time. The
    /// change holds for every object of the type (it goes through the type's description).
    /// </summary>
    public static class PropertyTools
    {
        /// <summary>
        /// One provider per type, created on first use; this class has no way to remove one, so
        /// overrides stay for the rest of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, OverrideProvider> Providers = new();

        public static void SetBrowsableAttributeProperty(Type type, string propertyName, bool browsable)
        {
            // The suffix keeps a property's Browsable and ReadOnly overrides apart; a new call
            // replaces the earlier value, e.g. hiding then showing leaves Browsable(true).
            GetProvider(type).Overrides[propertyName + "|B"] = new BrowsableAttribute(browsable);
        }

        public static void SetReadOnlyAttributeProperty(Type type, string propertyName, bool readOnly)
        {
            GetProvider(type).Overrides[propertyName + "|R"] = new ReadOnlyAttribute(readOnly);
        }

        private static OverrideProvider GetProvider(Type type)
        {
            return Providers.GetOrAdd(type, t =>
            {
                // The new provider wraps whatever provider the type had, so the descriptions it
                // does not change still come from there.
                var provider = new OverrideProvider(TypeDescriptor.GetProvider(t));
                TypeDescriptor.AddProvider(provider, t);
                return provider;
            });
        }

        private sealed class OverrideProvider : TypeDescriptionProvider
        {
            public readonly ConcurrentDictionary<string, Attribute> Overrides = new();

            public OverrideProvider(TypeDescriptionProvider parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Every call builds a new descriptor over the parent's, sharing this provider's
            /// overrides, so descriptors requested after a setter call see the change.
            /// </summary>
            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
                => new OverrideDescriptor(base.GetTypeDescriptor(objectType, instance), this);

            public Attribute[] GetAttributes(string propertyName)
            {
                var list = new List<Attribute>();
                // Browsable comes first, then ReadOnly; an empty array means the property has no
                // override.
                if (Overrides.TryGetValue(propertyName + "|B", out var b)) list.Add(b);
                if (Overrides.TryGetValue(propertyName + "|R", out var r)) list.Add(r);
                return list.ToArray();
            }
        }

        private sealed class OverrideDescriptor : CustomTypeDescriptor
        {
            private readonly OverrideProvider _provider;

            public OverrideDescriptor(ICustomTypeDescriptor parent, OverrideProvider provider)
                : base(parent)
            {
                _provider = provider;
            }

            public override PropertyDescriptorCollection GetProperties() => Apply(base.GetProperties());

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                // Filtering (e.g. on Browsable) must see the overridden attributes.
                var all = Apply(base.GetProperties());
                if (attributes == null || attributes.Length == 0)
                    return all;
                // A property is kept only if its attributes contain each requested one, e.g.
                // asking for Browsable(true) drops a property overridden to Browsable(false).
                return new PropertyDescriptorCollection(all.Cast<PropertyDescriptor>()
                    .Where(p => attributes.All(a => p.Attributes.Contains(a))).ToArray());
            }

            private PropertyDescriptorCollection Apply(PropertyDescriptorCollection properties)
            {
                var result = properties.Cast<PropertyDescriptor>().Select(p =>
                {
                    Attribute[] extra = _provider.GetAttributes(p.Name);
                    // Properties without an override pass through unchanged; the others get a new
                    // descriptor from CreateProperty that adds the extra attributes to their own.
                    return extra.Length == 0 ? p : TypeDescriptor.CreateProperty(p.ComponentType, p, extra);
                });
                return new PropertyDescriptorCollection(result.ToArray());
            }
        }
    }
}
