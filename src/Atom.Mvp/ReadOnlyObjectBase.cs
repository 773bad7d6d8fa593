using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Atom.Mvp
{
    /// <summary>
    /// Class ReadOnlyObjectBase
    /// </summary>
    [DataContract()]
    public abstract class ReadOnlyObjectBase : IReadOnlyObjectBase, ICloneable
    {
        protected bool _isReadOnly = false;

        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        #region Constructor & destructors

        protected ReadOnlyObjectBase()
        {
        }

        #endregion

        #region IReadOnlyObjectBase Membres
        /// <summary>
        /// Gets a value indicating whether [is read only].
        /// </summary>
        /// <value><c>true</c> if [is read only]; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool IsReadOnly { get { return _isReadOnly; } }

        /// <summary>
        /// Creates a read/write copy of the object.
        /// </summary>
        /// <returns></returns>
        public virtual T CreateWritableCopy<T>() where T : class, new()
        {
            // This relies on Clone returning a ReadOnlyObjectBase; if it does not, this line
            // throws. The result is null when the copy is not of type T.
            ReadOnlyObjectBase temp = Clone() as ReadOnlyObjectBase;
            temp._isReadOnly = false;

            return temp as T;
        }

        /// <summary>
        /// Creates a read only copy of the object.
        /// </summary>
        /// <returns></returns>
        public virtual object CreateReadOnlyCopy()
        {
            // Only the copy is made read-only; this object keeps its current state.
            ReadOnlyObjectBase temp = Clone() as ReadOnlyObjectBase;
            temp._isReadOnly = true;

            return temp;
        }

        /// <summary>
        /// Sets the read only.
        /// </summary>
        /// <param name="caller">The caller.</param>
        public virtual void SetReadOnly(IReadOnlyDataManager caller)
        {
            // A null caller leaves the state unchanged and raises no error.
            if (caller != null)
            {
                _isReadOnly = true;
            }
        }

        /// <summary>
        /// Sets the writable.
        /// </summary>
        /// <param name="caller">The caller.</param>
        public virtual void SetWritable(IReadOnlyDataManager caller)
        {
            if (caller != null)
            {
                _isReadOnly = false;
            }
        }

        #endregion

        /// <summary>
        /// Retourne l'exception qui s'affiche quand on tente de modifier un objet en lecture seule
        /// </summary>
        public Exception GetNoEditableException()
        {
            // Callers throw this exception themselves; it is only returned here.
            return new Exception("Objet en lecture seul ne peux etre modifie");
        }
    }
}
