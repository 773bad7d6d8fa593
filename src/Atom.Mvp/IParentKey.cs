namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour les clés parentes multiples
    /// </summary>
    public interface IParentKey
    {
        /// <summary>
        /// Multiple parent keys are combined according to ParentKeyCondition.
        /// </summary>
        ParentKey ParentKeys { get; }
    }
}
