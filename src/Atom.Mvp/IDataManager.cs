namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour le DataManager.
    /// Manager = Cache + appel circonstancié au fournisseur de données + Service de persistance optionnelle. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDataManager<T> where T : class, System.ICloneable, new()
    {
        /// <summary>
        /// The constraint requires T to be cloneable with a parameterless constructor.
        /// </summary>
        T GetValue();
        void SetValue(T value);
    }
}
