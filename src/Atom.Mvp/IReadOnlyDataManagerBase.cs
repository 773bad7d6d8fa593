namespace Atom.Mvp
{
    /// <summary>
    /// A data manager that holds read-only objects; only such a manager may switch them between
    /// read-only and writable.
    /// </summary>
    public interface IReadOnlyDataManager
    {
    }
}
