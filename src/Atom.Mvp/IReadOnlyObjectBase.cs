namespace Atom.Mvp
{
    /// <summary>
    /// Interface pour les objets au comportement ReadOLnly.
    /// </summary>
    public interface IReadOnlyObjectBase : System.ICloneable
    {
        bool IsReadOnly { get; }

        /// <summary>
        /// The caller is passed so that a manager can be told apart from other code.
        /// </summary>
        void SetReadOnly(IReadOnlyDataManager caller);

        void SetWritable(IReadOnlyDataManager caller);

        /// <summary>
        /// Création d'une copie en lecture seule.
        /// </summary>
        /// <returns></returns>
        object CreateReadOnlyCopy();

        /// <summary>
        /// Création d'une copie typé accessible en écriture.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T CreateWritableCopy<T>() where T : class, new();
    }
}
