using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Atom.Core.Attributes;

namespace Atom.Core
{
    public static class EnumTools
    {
        /// <summary>
        /// Description of an enum member: its Description, else its Display name, else its name.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            return GetAttribute<DescriptionAttribute>(value)?.Description
                   ?? GetAttribute<DisplayAttribute>(value)?.Name
                   ?? value.ToString();
        }

        /// <summary>
        /// The [Value] of an enum member, or null when it has none.
        /// </summary>
        public static object GetEnumValue(Enum value)
        {
            return GetAttribute<ValueAttribute>(value)?.Value;
        }

        // An enum may give one value several names; the attribute is taken from the name that has it.
        private static T GetAttribute<T>(Enum value) where T : Attribute
        {
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), value))
                .Select(f => f.GetCustomAttribute<T>())
                .FirstOrDefault(a => a != null);
        }

        public static object GetEnumValue<T>(this T value) where T : Enum => GetEnumValue((Enum)value);

        /// <summary>
        /// Every member of the enum with its description.
        /// </summary>
        public static List<PairStringKey<T>> EnumToList<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().Select(v => new PairStringKey<T>(v, GetEnumDescription(v))).ToList();
        }

        /// <summary>
        /// Converts a member to the member of <typeparamref name="T"/> its [ConvertToEnum] names.
        /// </summary>
        public static T ConvertTo<T>(this Enum value) where T : Enum
        {
            object target = GetAttribute<ConvertToEnumAttribute>(value)?.Target;
            if (target is T t)
                return t;
            throw new InvalidCastException($"{value.GetType().Name}.{value} has no conversion to {typeof(T).Name}");
        }

        /// <summary>
        /// Finds the member of <typeparamref name="T"/> whose [ConvertToEnum] names the given value.
        /// </summary>
        public static T ConvertBackTo<T>(this Enum value) where T : Enum
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Equals(field.GetCustomAttribute<ConvertToEnumAttribute>()?.Target, value))
                    return (T)field.GetValue(null);
            }
            throw new InvalidCastException($"{value.GetType().Name}.{value} has no conversion from {typeof(T).Name}");
        }
    }
}
