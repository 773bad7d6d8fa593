using System;
using Atom.Core;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents an abstract base class for managing data using generics and synchronization.
    /// </summary>
    /// <typeparam name="T">The type of data to be managed.</typeparam>
    public abstract class DataManager<T> : MvpObject, IDataManager<T> where T : class, ICloneable, new()
    {
        #region Variables

        private T value;

        /// <summary>
        /// Represents an object used for synchronization purposes.
        /// </summary>
        protected readonly object Lock;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the DataManager class.
        /// </summary>
        protected DataManager()
        {
            // Value starts as a fresh T, never null, unless a subclass assigns null later.
            value = new T();
            Lock = new object();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of the DataManager.
        /// </summary>
        /// <remarks>This property is thread-safe.</remarks>
        protected T Value
        {
            get
            {
                lock (Lock)
                {
                    return value;
                }
            }
            set
            {
                lock (Lock)
                {
                    this.value = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the value of the DataManager.
        /// </summary>
        /// <returns>A clone of the value if it is not null; otherwise, the default value for type T.</returns>
        /// <remarks>This method is thread-safe.</remarks>
        public virtual T GetValue()
        {
            lock (Lock)
            {
                // Returning a clone keeps callers from mutating the stored instance without going
                // through SetValue.
                return Value is not null ? (T)Value.Clone() : default;
            }
        }

        /// <summary>
        /// Sets the value of the data manager.
        /// </summary>
        /// <param name="value">The value to be set.</param>
        /// <remarks>This method is thread-safe.</remarks>
        public virtual void SetValue(T value)
        {
            // Cloning happens before taking the lock to keep the critical section short; a null
            // value throws here before anything changes.
            T clone = (T)value.Clone();
            lock (Lock)
            {
                Value = clone;
            }
        }

        #endregion
    }
}
