namespace Atom.Mvp
{
    /// <summary>
    /// Marks the services of an MVP application.
    /// </summary>
    public interface IService
    {
    }
}
