namespace Atom.Core.Attributes
{
    /// <summary>
    /// Value tied to an enum member (a file name, a culture, a rate...), read by EnumTools.GetEnumValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ValueAttribute : Attribute
    {
        public ValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
