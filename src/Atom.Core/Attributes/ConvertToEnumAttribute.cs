namespace Atom.Core.Attributes
{
    /// <summary>
    /// Member of another enum that this enum member converts to (EnumTools.ConvertTo / ConvertBackTo).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConvertToEnumAttribute : Attribute
    {
        public ConvertToEnumAttribute(object target)
        {
            Target = target;
        }

        public object Target { get; }
    }
}
