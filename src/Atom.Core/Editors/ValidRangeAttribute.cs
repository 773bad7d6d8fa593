namespace Atom.Core.Editors
{
    /// <summary>
    /// Range of the values the property editors accept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidRangeAttribute : Attribute
    {
        public ValidRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }

        public double Max { get; }
    }
}
