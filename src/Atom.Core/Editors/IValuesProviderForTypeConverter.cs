namespace Atom.Core.Editors
{
    /// <summary>
    /// An edited object that gives the choices a type converter offers for one of its properties;
    /// by default every value of the enum.
    /// </summary>
    public interface IValuesProviderForTypeConverter<T>
    {
        ICollection<T> GetValues() => typeof(T).IsEnum ? Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToList() : new List<T>();
    }
}
