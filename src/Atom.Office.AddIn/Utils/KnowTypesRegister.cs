using System;
using System.Collections.Generic;

namespace Atom.Office.AddIn.Utils
{
    /// <summary>
    /// Represents a register for known types in the Atom.Office.AddIn.Utils namespace.
    /// </summary>
    public sealed class KnowTypesRegister
    {
        /// <summary>
        /// Lazy gives thread-safe creation of the single instance on first use.
        /// </summary>
        private static readonly Lazy<KnowTypesRegister> _lazy =
            new(() => new KnowTypesRegister());

        private List<Type> _knownTypes;

        private KnowTypesRegister()
        {
            _knownTypes = new List<Type>();
        }

        /// <summary>
        /// Gets the singleton instance of the KnowTypesRegister class.
        /// </summary>
        public static KnowTypesRegister Instance => _lazy.Value;

        /// <summary>
        /// Gets the collection of known types.
        /// </summary>
        public IEnumerable<Type> KnownTypes => _knownTypes;

        /// <summary>
        /// Adds a known type to the list of registered types.
        /// </summary>
        /// <param name="type">The type to add.</param>
        public void AddKnownType(Type type)
        {
            // Null is ignored; duplicates are kept, and adding is not synchronized.
            if (type != null)
                _knownTypes.Add(type);
        }
    }
}
