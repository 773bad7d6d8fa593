using Atom.Mvp;

namespace LorroRix.IService.DataManager
{
    /// <summary>
    /// Holds the server configuration in memory and keeps it in its XML file.
    /// </summary>
    public interface ILorroRixConfigManager<T> : IDataManager<T>, IDataManagerXml<T> where T : class, ICloneable, new()
    {
    }
}
